/*
 * Runs the contact form page. Init loads the title and text for a topic id, Update shows the
 * content only while the menu is on ContactUs2, and Send checks the input and posts a report. The
 * first instance to wake is kept in a static field until it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContactUsController : MonoBehaviour
{
	private static ContactUsController _instance;

	public GameObject content;
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UIInput emailInput;
	public UIInput messageInput;
	public SimpleButton sendButton;

	private string _id;
	private ContactUsType _type;

	public static ContactUsController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void Start()
	{
		sendButton.Init(GameTools.CreateCallback(Send), LM.Text("LABEL_SEND", TranslationTable.MCSV), UnityEngine.EventSystems.EventTriggerType.PointerClick);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void Init(string id, ContactUsType type)
	{
		_id = id;
		_type = type;
		titleLabel.text = LM.Text("LABEL_CONTACT_US_TITLE_" + id, TranslationTable.MCSV);
		descriptionLabel.text = LM.Text("LABEL_CONTACT_US_CONTENT_" + id, TranslationTable.MCSV);
		// Only the message is cleared, so an email already typed stays for the next form.
		messageInput.value = string.Empty;
	}

	void Update()
	{
		bool isShow = MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.ContactUs2;
		if (content.activeSelf != isShow)
		{
			content.SetActive(isShow);
		}
	}

	public void Send()
	{
		string title = LM.Text("LABEL_CONTACTUS", TranslationTable.MCSV);
		string email = emailInput.value.Trim();
		string message = messageInput.value.Trim();
		// The email needs an '@' after at least one character: "a@b" passes, while "@b" (index 0)
		// and "ab" (index -1) fail. The message must also be non-empty after trimming.
		if (email.IndexOf('@') <= 0 || message.Length == 0)
		{
			DialogManager.GetInstance().CustomSimpleDialog(title, LM.Text("LABEL_CONTACTUS_INCOMPLETE", TranslationTable.MCSV));
			return;
		}
		Dictionary<string, object> report = new Dictionary<string, object>();
		report.Add("uid", YPData.userData.uid);
		report.Add("email", email);
		report.Add("reportType", (int)_type);
		// The topic id becomes a prefix, so id 2 with the message "Hi" sends "[2] Hi".
		report.Add("content", "[" + _id + "] " + message);
		DialogManager.GetInstance().ShowLoadingDialog();
		APICallHelper.ContactUsReport(report, delegate(ReturnJSONData.BaseData rtnData)
		{
			DialogManager.GetInstance().CloseDialog();
			messageInput.value = string.Empty;
			DialogManager.GetInstance().CustomSimpleDialog(title, LM.Text("LABEL_CONTACTUS_SENT", TranslationTable.MCSV), GameTools.CreateCallback(delegate
			{
				DialogManager.GetInstance().CloseDialog();
				MenuSceneSingleton<MenuController>.GetInstance().BackAction(false);
			}));
		}, delegate(ReturnJSONData.BaseData rtnData)
		{
			// On failure only the loading dialog closes, and the typed text stays in place.
			DialogManager.GetInstance().CloseDialog();
			return false;
		});
	}
}
