/*
 * Drives one row of a helper, friend or mail list, filling its labels, sprites and a pooled card
 * button from a HelperButtonData that holds either friend data or mail data. Init picks the friend
 * or mail path from whether mail data is present and must run before Update, the label methods or
 * OnClick read buttonData. In the Quest4 view the row subscribes ChangeLvOnlineLabel to
 * AnimationHelper.globalAlphaDelegate, and Update fades the label with the global alpha, so the
 * text swaps in step with the shared fade. Reset hands the card button back to the pool, and
 * OnDisable unsubscribes the delegate.
 */
using System;
using UnityEngine;

public class HelperOptionButton : MonoBehaviour
{
	public HelperButtonData buttonData;

	public string helperId;

	/// <summary>
	/// Used when a Facebook helper or friend needs its picture shown. Init otherwise parks the
	/// picture at x = -3000, off screen.
	/// </summary>
	private Vector3 _fbPicturePos = new Vector3(-148f, 30f, 0f);

	public GameObject cardHolder;

	public UISprite monsterIcon;

	public UISprite elementBall;

	public UILabel monsterLvLabel;

	public MHLabel cardLvCdLabel;

	public MHLabel helperLvOnlineFrdPtLabel;

	public UILabel lblApLevel;

	public UISprite mainPart;

	public UISprite lowerBar;

	public UILabel helperNameLabel;

	public UISprite rightFrame;

	public UISprite helperNewSprite;

	public UILabel helperStatusLabel;

	public UILabel helperMailLabel;

	public UITexture fbPicture;

	public UITexture fbPicture2;

	public CardButton cardButton;

	public UIDragScrollView dsv;

	public HelperNewTag newTag;

	/// <summary>
	/// Guards the globalAlphaDelegate subscription so that Init and OnEnable add this handler at
	/// most once. OnDisable clears it when it removes the handler.
	/// </summary>
	private bool _isAddedDelegate;

	public bool isMailData;

	public bool isSystemMail;

	public string txtLV = string.Empty;

	public string txtFP = string.Empty;

	public string txtOL = string.Empty;

	/// <summary>
	/// When true, ChangeLvOnlineLabel alternates the label between friend points and login time on
	/// each call, and Update ties the label's alpha to the shared fade.
	/// </summary>
	public bool filpLabel;

	public int filpIndex;

	private void Awake()
	{
		helperNameLabel.transform.localPosition = GameTools.V3(helperNameLabel.transform.localPosition.x, helperNameLabel.transform.localPosition.y, helperNameLabel.transform.localPosition.z);
	}

	public void Update()
	{
		// Mail rows and unset rows keep their alpha unchanged.
		if (!(buttonData != null) || buttonData.friendData == null)
		{
			return;
		}
		MenuContent currentView = MenuSceneSingleton<MenuController>.GetInstance().currentView;
		if (currentView == MenuContent.Quest4)
		{
			if (filpLabel)
			{
				helperLvOnlineFrdPtLabel.alpha = AnimationHelper.globalAlpha;
			}
			else
			{
				helperLvOnlineFrdPtLabel.alpha = 1f;
			}
		}
	}

	/// <summary>
	/// Runs from Init and then on each globalAlphaDelegate call in Quest4, so each fade cycle can
	/// swap the text.
	/// </summary>
	public void ChangeLvOnlineLabel()
	{
		if (buttonData.mailData != null)
		{
			txtLV = LM.Text("LABEL_LEVEL", TranslationTable.MCSV) + ": " + buttonData.mailData.lv;
			helperLvOnlineFrdPtLabel.text = txtLV;
		}
		else if (buttonData.friendData != null)
		{
			int num = 0;
			num = buttonData.friendData.friendPoint;
			txtLV = LM.Text("LABEL_LEVEL", TranslationTable.MCSV) + ": " + buttonData.friendData.lv;
			txtFP = LM.Text("LABEL_FRIEND_POINT", TranslationTable.MCSV) + " + " + num;
			long remainingTimeMS = ServerTime.getCurrentTimeStamp(-buttonData.friendData.lastLoginTimeStamp);
			txtOL = LM.Text("LABEL_LOGINTIME", TranslationTable.MCSV) + ": " + ServerTime.getRemainingTimeInString(remainingTimeMS, false);
			// Layout 0 alternates the label, layout 1 always shows the login time, and any other
			// layout hides it.
			if (buttonData.buttonLayoutIndex == 0)
			{
				helperLvOnlineFrdPtLabel.gameObject.SetActive(true);
				// The swap only happens when the friend-point value is positive. Otherwise
				// flipping is switched off, so Update holds alpha at 1 and only the login time
				// shows.
				if (num > 0)
				{
					if (filpLabel)
					{
						// This toggles 0 to 1 to 0. Init resets filpIndex to 0 before calling
						// here, so the first call moves it to 1 and shows the login time first,
						// and the next call shows the friend points.
						filpIndex = (filpIndex + 1) % 2;
					}
					else
					{
						filpIndex = 0;
					}
					switch (filpIndex)
					{
					case 0:
					default:
						helperLvOnlineFrdPtLabel.text = txtFP;
						break;
					case 1:
						helperLvOnlineFrdPtLabel.text = txtOL;
						break;
					}
				}
				else
				{
					filpLabel = false;
					helperLvOnlineFrdPtLabel.text = txtOL;
				}
			}
			else if (buttonData.buttonLayoutIndex == 1)
			{
				helperLvOnlineFrdPtLabel.gameObject.SetActive(true);
				helperLvOnlineFrdPtLabel.text = txtOL;
			}
			else
			{
				helperLvOnlineFrdPtLabel.gameObject.SetActive(false);
			}
		}
		else
		{
			helperLvOnlineFrdPtLabel.gameObject.SetActive(false);
		}
		// Mail rows never show this label's text, whatever the branch above set.
		if (isMailData)
		{
			helperLvOnlineFrdPtLabel.text = string.Empty;
		}
	}

	public void ChangeNameLabel()
	{
		// A friend with a status message shows the status or the name depending on
		// AnimationHelper.globalBool. A mail row, or a friend with no status, always shows the
		// plain name at full alpha.
		if (string.IsNullOrEmpty((!isMailData) ? buttonData.friendData.statusMessage : buttonData.mailData.message))
		{
			helperNameLabel.alpha = 1f;
			helperNameLabel.text = ((!isMailData) ? buttonData.friendData.friendName : buttonData.mailData.name);
		}
		else if (!isMailData)
		{
			if (AnimationHelper.globalBool)
			{
				helperNameLabel.text = buttonData.friendData.statusMessage;
			}
			else
			{
				helperNameLabel.text = buttonData.friendData.friendName;
			}
		}
		else
		{
			helperNameLabel.text = buttonData.mailData.name;
		}
	}

	public void Init(HelperButtonData data)
	{
		// Rows are reused, so any Facebook icon held for the previous data is released before new
		// data goes in.
		ReturnFBPicture();
		MenuController instance = MenuSceneSingleton<MenuController>.GetInstance();
		if (instance != null && instance.currentMCO != null && instance.currentMCO.isHasScrollBar)
		{
			// Shifts the row 5 units left when the current content has a scroll bar.
			mainPart.transform.localPosition = new Vector3(-5f, mainPart.transform.localPosition.y, 0f);
		}
		else
		{
			mainPart.transform.localPosition = new Vector3(0f, mainPart.transform.localPosition.y, 0f);
		}
		// From here on, isMailData decides at each fork whether the friend fields or the mail
		// fields are read.
		if (data.mailData != null)
		{
			isMailData = true;
		}
		else
		{
			isMailData = false;
		}
		buttonData = data;
		helperId = ((!isMailData) ? data.friendData.friendId : data.mailData.uid);
		// The card button comes from pool slot 1 only when the row has none. Reset returns it and
		// nulls the field, so the next Init fetches a new one.
		if (cardButton == null)
		{
			GameObject @object = MenuSceneSingleton<ObjectPoolHelper>.GetInstance().GetObject(1, cardHolder, true);
			@object.transform.localScale = Vector3.one;
			cardButton = @object.GetComponent<CardButton>();
		}
		SimpleCallback callback = GameTools.CreateCallback(new Action(ShowFriendProfile));
		CardButtonData cardData = new CardButtonData((!isMailData) ? data.friendData.friendCard : data.mailData.friendCard, false);
		cardData.type = CardButtonType.ListView;
		cardButton.Init(cardData, callback, false, true, false);
		cardLvCdLabel.gameObject.SetActive(true);
		helperLvOnlineFrdPtLabel.gameObject.SetActive(true);
		cardButton.DisableCardView(false);
		isSystemMail = false;
		// System mail swaps the monster icon for the system mail icon and disables the card view.
		// Setting isSystemMail also stops ShowFriendProfile from opening a profile.
		if (isMailData && data.mailData.isSystemMail)
		{
			cardButton.monsterIcon.gameObject.SetActive(false);
			cardButton.systemMailIcon.gameObject.SetActive(true);
			cardLvCdLabel.gameObject.SetActive(false);
			helperLvOnlineFrdPtLabel.text = string.Empty;
			cardButton.DisableCardView(true);
			isSystemMail = true;
		}
		if (lblApLevel != null)
		{
			lblApLevel.gameObject.SetActive(false);
		}
		int num = (int)((!isMailData) ? data.friendData.friendCard.attribute : data.mailData.friendCard.attribute);
		// The attribute is clamped so it cannot index outside the sprite array. For example, with
		// four sprite names an attribute of 6 becomes 3 and a negative one becomes 0.
		num = Mathf.Clamp(num, 0, PublicString.elementIconBallString2.Length - 1);
		elementBall.spriteName = PublicString.elementIconBallString2[num];
		monsterLvLabel.alpha = 1f;
		monsterLvLabel.gameObject.SetActive(true);
		helperNewSprite.alpha = 0f;
		helperNewSprite.gameObject.SetActive(false);
		fbPicture.transform.localPosition = new Vector3(-3000f, fbPicture.transform.localPosition.y, 0f);
		// Mail and friend entries get the type8 sprites, while other helpers get type9. Only
		// Facebook-linked types move the picture back on screen and request the icon.
		if (isMailData || data.friendData.type == BattleHelperType.Friend || data.friendData.type == BattleHelperType.FacebookAndFriend)
		{
			// Mail rows with no friend data are labelled as system mail here.
			if (data.friendData == null)
			{
				monsterLvLabel.text = LM.Text("LABEL_SYSTEMMAIL", TranslationTable.MCSV);
			}
			else if (data.friendData.type == BattleHelperType.Friend)
			{
				monsterLvLabel.text = LM.Text("LABEL_FRIEND", TranslationTable.MCSV);
			}
			else
			{
				monsterLvLabel.text = "FB " + LM.Text("LABEL_FRIEND", TranslationTable.MCSV);
				fbPicture.transform.localPosition = _fbPicturePos;
				LoadOrDownloadFBPic();
			}
			mainPart.spriteName = "listview_type8";
			lowerBar.spriteName = "listview_frame_info_type8";
		}
		else
		{
			if (data.friendData.type == BattleHelperType.Player)
			{
				monsterLvLabel.text = LM.Text("LABEL_PLYTITLE", TranslationTable.MCSV);
			}
			else
			{
				monsterLvLabel.text = LM.Text("LABEL_FBTITLE", TranslationTable.MCSV);
				fbPicture.transform.localPosition = _fbPicturePos;
				LoadOrDownloadFBPic();
			}
			mainPart.spriteName = "listview_type9";
			lowerBar.spriteName = "listview_frame_info_type9";
		}
		if (isMailData)
		{
			cardLvCdLabel.text = "CD: " + data.mailData.friendCard.activeSkillCoolDownString(0) + "\nLv." + data.mailData.friendCard.level;
			helperNameLabel.text = data.mailData.name;
		}
		else if (buttonData.friendData != null)
		{
			Card friendCard = buttonData.friendData.friendCard;
			// Max level shows as "MAX". With a cooldown string of "5" and level 30, the text reads
			// "CP:5", a newline, then "Lv.30"; with no cooldown it reads "Lv.30". AfterSort at the
			// end of Init may overwrite this text.
			string text = ((!friendCard.isLvMax) ? friendCard.level.ToString() : "MAX");
			int num2 = friendCard.activeSkillCoolDown(0);
			if (num2 > 0)
			{
				cardLvCdLabel.text = string.Format("CP:{0}{2}Lv.{1}", friendCard.activeSkillCoolDownString(0), text, Environment.NewLine);
			}
			else
			{
				cardLvCdLabel.text = "Lv." + text;
			}
			helperNameLabel.text = data.friendData.friendName;
			newTag.enabled = false;
		}
		if (isMailData && cardButton != null)
		{
			cardButton.collider.enabled = false;
		}
		helperMailLabel.text = string.Empty;
		helperMailLabel.gameObject.SetActive(false);
		// OnEnable re-adds this subscription when a pooled row is shown again in Quest4.
		if (MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Quest4 && !_isAddedDelegate)
		{
			_isAddedDelegate = true;
			AnimationHelper.globalAlphaDelegate += ChangeLvOnlineLabel;
		}
		if (!helperStatusLabel.gameObject.activeSelf)
		{
			helperStatusLabel.gameObject.SetActive(true);
		}
		if (helperNewSprite.gameObject.activeSelf)
		{
			helperNewSprite.gameObject.SetActive(false);
		}
		// Flip state is reset so each Init starts from the same label cycle.
		filpLabel = false;
		filpIndex = 0;
		switch (data.buttonLayoutIndex)
		{
		// This layout, which includes layout 0, is the only one that turns flipping on, so its
		// Lv/friend-point label animates.
		default:
			monsterLvLabel.gameObject.SetActive(true);
			monsterLvLabel.alpha = 1f;
			helperStatusLabel.text = buttonData.friendData.statusMessage;
			filpLabel = true;
			ChangeLvOnlineLabel();
			break;
		case 1:
			helperStatusLabel.text = buttonData.friendData.statusMessage;
			monsterLvLabel.gameObject.SetActive(false);
			helperNewSprite.gameObject.SetActive(false);
			monsterLvLabel.gameObject.SetActive(true);
			monsterLvLabel.alpha = 1f;
			filpLabel = false;
			ChangeLvOnlineLabel();
			break;
		// In the mail layout, the time shows as "hh:mm tt" when the last message falls on the
		// current server date, and as "yyyy/MM/dd" otherwise.
		case 2:
		{
			monsterLvLabel.gameObject.SetActive(true);
			monsterLvLabel.alpha = 1f;
			DateTime dateTime = ServerTime.addLocalTimeZone(ServerTime.getRelativeDateTime(data.mailData.lastMessageTime));
			monsterLvLabel.text = ((!(dateTime.Date == ServerTime.getCurrentDateTime(0L).Date)) ? dateTime.ToString("yyyy/MM/dd") : dateTime.ToString("hh:mm tt"));
			// Unread mail shows the new sprite in place of the time label.
			if (isMailData && buttonData.mailData.newCount > 0)
			{
				helperNewSprite.gameObject.SetActive(true);
				monsterLvLabel.gameObject.SetActive(false);
				helperNewSprite.alpha = 1f;
			}
			else
			{
				helperNewSprite.gameObject.SetActive(false);
				monsterLvLabel.gameObject.SetActive(true);
				monsterLvLabel.alpha = 1f;
			}
			helperMailLabel.text = buttonData.mailData.message;
			helperMailLabel.gameObject.SetActive(true);
			ChangeLvOnlineLabel();
			// System mail is restyled with the type9 sprites, overriding the choice made earlier
			// in Init.
			if (data.mailData.isSystemMail)
			{
				mainPart.spriteName = "listview_type9";
				lowerBar.spriteName = "listview_frame_info_type9";
			}
			else
			{
				mainPart.spriteName = "listview_type8";
				lowerBar.spriteName = "listview_frame_info_type8";
			}
			helperStatusLabel.gameObject.SetActive(false);
			break;
		}
		}
		helperNameLabel.alpha = 1f;
		// The level label is refreshed to match the active sort whenever a sorting controller
		// exists.
		if (MenuSceneSingleton<FilterSortingController>.GetInstance() != null)
		{
			FilterSortingController instance2 = MenuSceneSingleton<FilterSortingController>.GetInstance();
			AfterSort(instance2.currentSortType);
		}
	}

	public void LoadOrDownloadFBPic()
	{
		fbPicture.gameObject.SetActive(true);
		fbPicture2.gameObject.SetActive(true);
		// The picture component on fbPicture2 loads the icon from the Facebook uid. With
		// DontRequireReceiver, nothing fails if no component handles the message.
		fbPicture2.gameObject.SendMessage("SetFBIcon", buttonData.friendData.fbUid, SendMessageOptions.DontRequireReceiver);
	}

	public void Reset()
	{
		if (cardButton != null)
		{
			// The card is returned to pool slot 1, matching the slot Init took it from, and its
			// scale and UI are restored for the next user.
			MenuSceneSingleton<ObjectPoolHelper>.GetInstance().ReturnObject(cardButton.gameObject, 1, true);
			cardButton.gameObject.transform.localScale = Vector3.one;
			cardButton.ResetUI();
			cardButton = null;
			buttonData = null;
		}
		fbPicture2.gameObject.SendMessage("ReleaseFBIcon", SendMessageOptions.DontRequireReceiver);
	}

	public void ShowFriendProfile()
	{
		if (buttonData != null && buttonData.friendData != null && !isSystemMail)
		{
			MenuContent currentView = MenuSceneSingleton<MenuController>.GetInstance().currentView;
			// In the Social9 view, tapping the card opens the friend application dialog instead of
			// the profile.
			if (currentView != MenuContent.Social9)
			{
				MenuSceneSingleton<MonsterProfileController>.GetInstance().ShowFriendProfile(buttonData);
			}
			else
			{
				DialogManager.GetInstance().ShowFriendApplicationDialog(buttonData);
			}
		}
	}

	public void OnClick()
	{
		switch (MenuSceneSingleton<MenuController>.GetInstance().currentView)
		{
		// Choosing a helper records its id in the world map controller and in user data, stores
		// its friend data as the current friend, then moves to middle content 8.
		case MenuContent.Quest4:
			MenuSceneSingleton<WorldMapController>.GetInstance().selectedFriendId = helperId;
			YPData.userData.lastFriendId = helperId;
			YPData.curFriendData = buttonData.friendData;
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(8);
			break;
		case MenuContent.Social4:
		case MenuContent.Social8:
			ShowFriendProfile();
			break;
		case MenuContent.Social9:
			DialogManager.GetInstance().ShowFriendApplicationDialog(buttonData);
			break;
		case MenuContent.MailBox:
			MenuSceneSingleton<SocialController>.GetInstance().selectedMailOpponentData = buttonData.mailData;
			// System mail content is already held locally and is shown at once. The API call runs
			// in parallel, and its callback clears the new marker and refreshes the social
			// reminder.
			if (buttonData.mailData.isSystemMail)
			{
				APICallHelper.MailContent(buttonData.mailData.uid, delegate(ReturnJSONData.SocialMailContentData dat)
				{
					helperNewSprite.gameObject.SetActive(false);
					monsterLvLabel.gameObject.SetActive(true);
					monsterLvLabel.alpha = 1f;
					if (MenuSceneSingleton<MenuMainController>.GetInstance() != null)
					{
						MenuSceneSingleton<MenuMainController>.GetInstance().UpdateSocialReminder();
					}
				}, null);
				MenuSceneSingleton<SocialController>.GetInstance().SetMailContentList(new JSONData.MailContentData[1] { buttonData.mailData.systemMailContentData });
				MenuSceneSingleton<SocialController>.GetInstance().ShowMailContent(true);
			}
			else
			{
				MenuSceneSingleton<SocialController>.GetInstance().GetMailContentAPI();
			}
			// The unread count is zeroed locally so the row no longer counts as new.
			buttonData.mailData.newCount = 0;
			break;
		}
		// The click sound plays in every view, including views with no case above.
		BaseSingleton<AudioManager>.GetInstance().PlaySfx(SFXUI.Click);
	}

	private void OnEnable()
	{
		if (buttonData != null && !_isAddedDelegate && MenuSceneSingleton<MenuController>.GetInstance() != null && MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Quest4)
		{
			_isAddedDelegate = true;
			AnimationHelper.globalAlphaDelegate += ChangeLvOnlineLabel;
		}
	}

	public void OnDisable()
	{
		// Whether the handler was subscribed is captured before the flag is cleared. The Facebook
		// picture is returned only for a row that was subscribed while in Quest4.
		bool wasAdded = _isAddedDelegate;
		if (_isAddedDelegate)
		{
			_isAddedDelegate = false;
			AnimationHelper.globalAlphaDelegate -= ChangeLvOnlineLabel;
		}
		if (!(MenuSceneSingleton<MenuController>.GetInstance() == null) && MenuSceneSingleton<MenuController>.GetInstance().currentMCO != null && MenuSceneSingleton<MenuController>.GetInstance().currentView == MenuContent.Quest4 && wasAdded)
		{
			ReturnFBPicture();
		}
	}

	public void ReturnFBPicture()
	{
		// Does nothing while the row is inactive in the hierarchy.
		if (base.gameObject.activeInHierarchy)
		{
			fbPicture2.gameObject.SendMessage("ReleaseFBIcon", SendMessageOptions.DontRequireReceiver);
			fbPicture2.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		fbPicture.mainTexture = null;
	}

	public void AfterSort(SortType sort)
	{
		string text = string.Empty;
		if (buttonData.friendData != null)
		{
			Card friendCard = buttonData.friendData.friendCard;
			string text2 = Environment.NewLine;
			string text3 = "Lv." + (friendCard.isLvMax ? "MAX" : friendCard.level.ToString());
			string text4 = string.Empty;
			if (sort == SortType.Life)
			{
				// The [00FF00] and [-] tags are label colour markup, so the sorted stat shows in
				// green on the second line. With Attack sort, a max-level card with attack 1200
				// shows "Lv.MAX", a newline, then the green 1200.
				text4 = "[00FF00]" + friendCard.hp + "[-]";
			}
			else if (sort == SortType.Attack)
			{
				text4 = "[00FF00]" + friendCard.attack + "[-]";
			}
			else if (sort == SortType.Recover)
			{
				text4 = "[00FF00]" + friendCard.recover + "[-]";
			}
			else if (sort == SortType.Rare)
			{
				text4 = "[00FF00]" + friendCard.monster.star + "[-]";
			}
			else if (sort == SortType.UsedTime)
			{
				text4 = "[00FF00]" + buttonData.friendData.usedTime + "[-]";
			}
			else
			{
				// Other sorts show the skill level only when it is positive, and leave the second
				// line empty otherwise.
				int num = friendCard.activeSkillLevel;
				text4 = ((num <= 0) ? string.Empty : ("Skill Lv." + friendCard.activeSkillLevel));
			}
			text = text3 + text2 + text4;
		}
		// Mail rows have no friend data, so their label is cleared.
		cardLvCdLabel.text = text;
	}
}
