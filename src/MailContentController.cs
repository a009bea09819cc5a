/*
 * Shows one mail conversation as a scrolled table of dialog rows. Init rebuilds the rows from a
 * message list and scrolls to the newest one, AddContent appends a single row, and End clears the
 * rows and hides the view. Sending and closing go through the SocialController singleton. Tapping
 * an image opens a popup sized to the container's width.
 */
using System.Collections.Generic;
using UnityEngine;

public class MailContentController : MenuSceneSingleton<MailContentController>
{
	public UIPanel scrollViewPanel;
	public UIScrollView scrollView;
	public UIWidget container;
	public UITable table;
	public MailContentDialog dialogPrefab;
	public UILabel titleLabel;
	public GameObject inputHolder;
	public UIInput input;
	public GameObject popup;
	public UITexture popupImage;
	public bool imagePreviewMode = true;

	private bool _isSystemMail;

	/// <summary>
	/// Only the first instance becomes the shared instance, and a later duplicate leaves it
	/// unchanged. OnDestroy clears it only when it is this object.
	/// </summary>
	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void Init(List<MailContentData> mailContentList, bool isSystemMail, MailData opponent)
	{
		gameObject.SetActive(true);
		popup.SetActive(false);
		_isSystemMail = isSystemMail;
		titleLabel.text = opponent.name;
		inputHolder.SetActive(!isSystemMail);
		input.value = string.Empty;
		NGUITools.DestroyChildren(table.transform);
		for (int i = 0; i < mailContentList.Count; i++)
		{
			// Only the calendar day is compared, so messages at 09:00 and 21:00 on the same day
			// share one date header. The first message always gets a header.
			bool isNewDay = i == 0 || mailContentList[i].date.Date != mailContentList[i - 1].date.Date;
			AddContent(mailContentList[i]).ShowDate(isNewDay);
		}
		ScrollToBottom();
	}

	public MailContentDialog AddContent(MailContentData data)
	{
		MailContentDialog dialog = GameTools.AddChild(table.gameObject, dialogPrefab.gameObject).GetComponent<MailContentDialog>();
		dialog.isSystemMail = _isSystemMail;
		dialog.AssignData(data);
		return dialog;
	}

	public void ScrollToBottom()
	{
		table.Reposition();
		scrollView.InvalidateBounds();
		// The view scrolls only when the content is taller than the panel. A vertical drag amount
		// of 1 places the view at the end of the table, where the newest rows were added.
		if (scrollView.bounds.size.y > scrollViewPanel.height)
		{
			scrollView.SetDragAmount(0f, 1f, true);
		}
	}

	public void OnSendButtonClicked()
	{
		string text = input.value.Trim();
		if (text.Length == 0)
		{
			return;
		}
		input.value = string.Empty;
		MenuSceneSingleton<SocialController>.GetInstance().SendMail(text);
	}

	public void HandlePopup(UITexture image)
	{
		if (image.mainTexture == null)
		{
			return;
		}
		popupImage.mainTexture = image.mainTexture;
		// The ratio keeps the popup in proportion. For example, a 400x200 texture gives a ratio of
		// 2, so a 600-wide container yields a 600x300 popup.
		float ratio = (float)image.mainTexture.width / image.mainTexture.height;
		popupImage.width = Mathf.RoundToInt(container.width);
		popupImage.height = Mathf.RoundToInt(container.width / ratio);
		popup.SetActive(true);
	}

	public void ClosePopup()
	{
		popup.SetActive(false);
	}

	public void CloseBtnClick()
	{
		MenuSceneSingleton<SocialController>.GetInstance().CloseMailContent();
	}

	public void End()
	{
		popup.SetActive(false);
		NGUITools.DestroyChildren(table.transform);
		gameObject.SetActive(false);
	}
}
