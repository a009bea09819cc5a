using System.Collections.Generic;
using UnityEngine;

// The mail thread with one player (or the system): the messages as chat bubbles (MailContentDialog) in a table,
// an input to send a new one (SocialController.SendMail; none for system mail) and a full-screen view of a sent picture.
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
	// Pictures first come as thumbnails; a tap downloads the full one.
	public bool imagePreviewMode = true;

	private bool _isSystemMail;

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
			// A date head above the first message of each day.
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

	// The newest message shows (when the thread is taller than the view).
	public void ScrollToBottom()
	{
		table.Reposition();
		scrollView.InvalidateBounds();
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

	// A tapped picture opens full screen, fitted to the container.
	public void HandlePopup(UITexture image)
	{
		if (image.mainTexture == null)
		{
			return;
		}
		popupImage.mainTexture = image.mainTexture;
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
