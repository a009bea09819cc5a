using System;
using System.Collections;
using UnityEngine;

// Typewriter for a label: shows one more character of the text at a time (NGUI [..] tags come in whole) and calls back
// after each step; IsFinish is set on the last one. The full text stays in original.
public class EasyTypeEffect : MonoBehaviour
{
	private const float CHARS_PER_SECOND = 30f;

	public string original;

	public bool IsFinish { get; private set; }

	// speed: characters per second (NaN: the default speed).
	public static void ByFadeIn(UILabel label, string text, float speed = float.NaN, Action<EasyTypeEffect> onProcess = null)
	{
		EasyTypeEffect effect = label.GetComponent<EasyTypeEffect>();
		if (effect == null)
			effect = label.gameObject.AddComponent<EasyTypeEffect>();
		effect.StopAllCoroutines();
		effect.enabled = true;
		effect.original = text ?? string.Empty;
		effect.IsFinish = false;
		effect.StartCoroutine(effect._Type(label, float.IsNaN(speed) ? CHARS_PER_SECOND : speed, onProcess));
	}

	private IEnumerator _Type(UILabel label, float speed, Action<EasyTypeEffect> onProcess)
	{
		float shown = 0f;
		while (!IsFinish)
		{
			shown += speed * Time.deltaTime;
			int left = Mathf.FloorToInt(shown);
			int end = 0;
			while (end < original.Length && (left > 0 || _TagLength(end) > 0))
			{
				int tag = _TagLength(end);
				if (tag == 0)
					left--;
				end += Mathf.Max(tag, 1);
			}
			IsFinish = end >= original.Length;
			label.text = original.Substring(0, end);
			if (onProcess != null)
				onProcess(this);
			if (!IsFinish)
				yield return null;
		}
	}

	// Length of the NGUI markup tag ("[FF0000]", "[-]", "[b]", "[url=..]") that starts at index, or 0.
	private int _TagLength(int index)
	{
		if (original[index] != '[')
			return 0;
		for (int i = index + 1; i < original.Length; i++)
		{
			char c = original[i];
			if (c == ']')
				return i > index + 1 ? i - index + 1 : 0;
			if (c == '[' || char.IsWhiteSpace(c))
				return 0;
		}
		return 0;
	}
}
