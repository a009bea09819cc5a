/*
 * Each frame, picks and sizes the badge sprite behind a number label from the length of the
 * label's text, and hides the badge while the label is inactive. Start disables the component when
 * either reference is missing.
 */
using UnityEngine;

public class NoticeNumIcon : MonoBehaviour
{
	public UILabel label;

	public UISprite icon;

	[Tooltip("Spritename when 1 digit")]
	public string oneDigit = "icon_1";

	[Tooltip("Spritename when 2 digit")]
	public string twoDigit = "icon_99";

	public bool show;

	public bool meLabel;

	private void Start()
	{
		if (label != null && icon != null)
		{
			// Records whether the label sits on this same object.
			meLabel = base.gameObject.GetInstanceID() == label.gameObject.GetInstanceID();
			Changed();
		}
		else
		{
			base.enabled = false;
		}
	}

	private void Update()
	{
		if (label != null && icon != null)
		{
			Changed();
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public void Changed()
	{
		show = label.gameObject.activeInHierarchy;
		if (show)
		{
			string processedText = label.processedText;
			// A single character uses the 36x36 sprite; "12" or longer text uses the wider 52x36
			// one.
			if (processedText.Length > 1)
			{
				icon.spriteName = twoDigit;
				icon.width = 52;
				icon.height = 36;
			}
			else
			{
				icon.spriteName = oneDigit;
				icon.width = 36;
				icon.height = 36;
			}
		}
		icon.gameObject.SetActive(show);
	}
}
