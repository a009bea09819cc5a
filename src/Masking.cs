/*
 * Fades the alpha of the first child UIRect over a duration measured in unscaled time, so a zero
 * timeScale does not stop it. dark2Clear fades from 1 to 0 and then destroys this object, while
 * clear2Dark fades from 0 to 1 and keeps it.
 */
using System.Collections;
using UnityEngine;

public class Masking : MonoBehaviour
{
	public void dark2Clear(float duration)
	{
		StartCoroutine(_Fade(1f, 0f, duration, true));
	}

	public void clear2Dark(float duration)
	{
		StartCoroutine(_Fade(0f, 1f, duration, false));
	}

	private IEnumerator _Fade(float from, float to, float duration, bool destroyAtEnd)
	{
		UIRect rect = GetComponentInChildren<UIRect>();
		for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
		{
			if (rect != null)
				rect.alpha = Mathf.Lerp(from, to, t / duration);
			yield return null;
		}
		if (rect != null)
			rect.alpha = to;
		if (destroyAtEnd)
			Destroy(gameObject);
	}
}
