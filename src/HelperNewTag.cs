/*
 * Alternates a label and a new-tag sprite in time with AnimationHelper. While globalBool is true
 * the label shows at globalAlpha; otherwise the tag does. Reset runs on start, enable and disable,
 * making the label opaque and the tag transparent.
 */
using UnityEngine;

public class HelperNewTag : MonoBehaviour
{
	public UISprite newTag;

	public UILabel label;

	public float time;

	private void Start()
	{
		Reset();
	}

	private void Reset()
	{
		label.alpha = 1f;
		newTag.alpha = 0f;
		time = Time.time;
	}

	private void OnEnable()
	{
		Reset();
	}

	private void OnDisable()
	{
		Reset();
	}

	private void Update()
	{
		float globalAlpha = AnimationHelper.globalAlpha;
		if (AnimationHelper.globalBool)
		{
			label.gameObject.SetActive(true);
			label.alpha = Mathf.Clamp01(globalAlpha);
			label.effectColor = new Color(0f, 0f, 0f, globalAlpha);
			newTag.gameObject.SetActive(false);
		}
		else
		{
			label.gameObject.SetActive(false);
			newTag.gameObject.SetActive(true);
			newTag.alpha = Mathf.Clamp01(globalAlpha);
		}
	}
}
