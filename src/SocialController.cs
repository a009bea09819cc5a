/*
 * Runs the social section of the menu scene. It binds the section's buttons to menu content ids
 * and builds fixed option lists for the language, friend, game-info and contact-us pages. It also
 * turns server replies for friends, friend requests, rewards and mail into row data for the shared
 * VerticalGridController grid. Most pages work in two steps: an ...API method fetches or prepares
 * data and calls MenuController.MoveInViewPart3, then a matching Show... method passes the
 * prepared list to gridView.Init. Accepting, rejecting and removing friends is deferred through
 * _nextApiCall, which the next ...API call runs instead of a fresh fetch. Mail state is shared
 * between mailDataList, the counters behind mailCountLabel, mailContentDataList and
 * MailContentController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MH;
using UnityEngine.UI;

using TriggerType = UnityEngine.EventSystems.EventTriggerType;

/// <summary>
/// Reached from other menu code through MenuSceneSingleton&lt;SocialController&gt;.GetInstance().
/// The public UI fields are read here but never assigned in this class. The row lists below are
/// handed to the grid by reference, so changing a list changes what the grid shows on its next Init
/// or Refresh.
/// </summary>
public class SocialController : MenuSceneSingleton<SocialController> {
	public UIPanel socialMainPanel;

	public UIPanel socialScrollPanel;

	/// <summary>
	/// Supplies the scroll bar, the panel clip region and SetHeight. ShowSocialPage moves and
	/// resizes its mhScrollBar, and QuitSocialPage hides the bar and stops its scroll view.
	/// </summary>
	public MHScrollViewSetter socialScrollSetter;

	public GameObject socialScrollHolder;

	/// <summary>
	/// Start sets its width to the MenuController container width. ShowSocialPage sets its height
	/// to the scroll clip height minus 100.
	/// </summary>
	public UIWidget socialScrollBound;

	/// <summary>
	/// Start also uses the width of this button's first sprite as the width of all three top
	/// buttons when it spaces them.
	/// </summary>
	public SimpleButton rewardPageBtn;

	public SimpleButton friendBtn;

	public SimpleButton mailBoxBtn;

	public SimpleButton settingBtn;

	public SimpleButton tipsBtn;

	public SimpleButton gameInfoBtn;

	public SimpleButton contactUsBtn;

	public SimpleButton profolioBtn;

	public SimpleButton developerBtn;

	/// <summary>
	/// Shows the sum of the new normal and new mission reward counts while rewardIcon is active.
	/// </summary>
	public UILabel rewardLabel;

	/// <summary>
	/// Shows the new-friend count plus the new-request count, or "99+" once that sum reaches 100.
	/// </summary>
	public UILabel fdRequestLabel;

	public UISprite rewardIcon;

	/// <summary>
	/// ShowSocialPage moves this icon to fdRequestLabel's position when the label is hidden and the
	/// icon is active.
	/// </summary>
	public UISprite newFdIcon;

	/// <summary>
	/// Shows the new-message count, or "99+" from 100 up, inside newMailIcon.
	/// </summary>
	public UILabel newMailLabel;

	public UISprite newMailIcon;

	/// <summary>
	/// Copied from YPData.userData.newReward and newMissionReward each time ShowSocialPage runs;
	/// these are not kept up to date between visits.
	/// </summary>
	public int newRewardCount = 0;
	public int newMissionRewardCount = 0;

	List<OptionData> _optionList1;
	/// <summary>
	/// _optionList2 (language rows), _optionList3 (friend menu), _gameInfoMainList and
	/// _contactUsMainList are built once by _CreateButtonContent. _urlWalkthroughList is taken from
	/// YPData in URLWalkthroughPageAPI.
	/// </summary>
	List<OptionData> _optionList2;
	List<OptionData> _optionList3;
	List<OptionData> _urlWalkthroughList;
	List<OptionData> _gameInfoMainList;
	List<OptionData> _contactUsMainList;

	/// <summary>
	/// Pending friend requests. Start seeds it from up to four friends. SetFriendConfirmList
	/// replaces its contents, and accept or reject success removes the handled entry.
	/// </summary>
	public List<HelperButtonData> friendConfirmDataList = new List<HelperButtonData>();
	/// <summary>
	/// The friend list. LoadFriendDataSuccess rebuilds it, RemoveFriendData removes from it, and
	/// friendCount counts only its isFriend entries.
	/// </summary>
	public List<HelperButtonData> helperButtonDataList = new List<HelperButtonData>();
	/// <summary>
	/// One row per mail conversation. SortMailList replaces this reference with the sorted list and
	/// gives that same list to the grid, so later edits to the rows show up on refresh.
	/// </summary>
	public List<HelperButtonData> mailDataList = new List<HelperButtonData>();

	/// <summary>
	/// Messages of the open conversation, oldest first after SetMailContentList. SendMail appends
	/// the local sender's messages at the end.
	/// </summary>
	public List<MailContentData> mailContentDataList = new List<MailContentData>();

	/// <summary>
	/// Normal reward rows. The claim handler in _RewardRow removes a row here once it is claimed.
	/// </summary>
	List<OptionData> _normalRewardDataList = new List<OptionData>();

	/// <summary>
	/// Mission reward rows. These stay in the list after claiming and are only marked isClaimed.
	/// </summary>
	List<OptionData> _missionRewardDataList = new List<OptionData>();

	/// <summary>
	/// Rebuilt by _ShowRewardRows as a fresh list: normal rows first, then mission rows.
	/// </summary>
	List<OptionData> optionDataList = new List<OptionData>();

	/// <summary>
	/// Run at the start of ShowGetRewardPage when it is not null.
	/// </summary>
	SimpleCallback _callBack;

	bool _pauseUpdateView = false;
	
	/// <summary>
	/// _commonCallBack clears _pauseUpdateView and calls BackAction(false). _commonCallBack2 sets
	/// the flag and shifts to the same content id that rewardPageBtn opens.
	/// </summary>
	SimpleCallback _commonCallBack;
	SimpleCallback _commonCallBack2;
	/// <summary>
	/// The single pending deferred friend action. Callers store a callback here and then shift
	/// content. ShowFriendListViewAPI and ShowFriendConfirmListAPI run it in place of a list
	/// request. Its success and dialog-close paths reset it to null so the next visit fetches
	/// normally. A second assignment before it runs replaces the first.
	/// </summary>
	public SimpleCallback _nextApiCall;

	/// <summary>
	/// The conversation partner whose uid GetMailContentAPI and SendMail send to the server. It is
	/// also the key used to find the matching row in mailDataList.
	/// </summary>
	public MailData selectedMailOpponentData;

	/// <summary>
	/// _newMailCount and _mailCount are the two halves of mailCountLabel's "new/total" text; for
	/// example 2 unread conversations out of 5 shows "2/5".
	/// </summary>
	int _newMailCount;
	int _mailCount;

	public UILabel mailCountLabel;

	public SimpleButton mailListToFriendListButton;

	int _friendCount;

	/// <summary>
	/// Recounted on every read by walking helperButtonDataList and counting rows with isFriend set.
	/// A null list gives 0; for example five rows with three flagged gives 3. The backing field
	/// only holds the last result.
	/// </summary>
	int friendCount
	{
		get
		{
			_friendCount = 0;
			if (helperButtonDataList != null)
			{
				foreach (HelperButtonData item in helperButtonDataList)
				{
					if (item.isFriend)
					{
						_friendCount++;
					}
				}
			}
			return _friendCount;
		}
	}

	/// <summary>
	/// Keeps the first instance registered; a later duplicate leaves _instance pointing at the
	/// first.
	/// </summary>
	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	/// <summary>
	/// Order matters here: seed pending requests, build the option lists, create the shared
	/// callbacks, bind every top button, then resize and place the three wide buttons from the
	/// container width.
	/// </summary>
	void Start()
	{
    if(YPData.userData.friendList.Count > 0)
    {
      // Takes at most four entries, stopping early on shorter lists; with two friends, two rows
      // are added. These rows use layoutIndex 4, while rows later built by SetFriendConfirmList
      // use 1.
      for (int i = 0; i < 4 && i < YPData.userData.friendList.Count; i++)
      {
        HelperButtonData helperButtonData = new HelperButtonData();
        FriendData itemData = YPData.userData.friendList[i];
        helperButtonData.layoutIndex = 4;
        helperButtonData.friendData = itemData;
        friendConfirmDataList.Add(helperButtonData);
      }
    }
    // Must run before any Show... method that passes an option list to the grid, since those list
    // fields stay null until it runs.
    _CreateButtonContent();
		_commonCallBack = GameTools.CreateCallback(delegate
		{
			_pauseUpdateView = false;
			MenuSceneSingleton<MenuController>.GetInstance().BackAction(false);
		});
		_commonCallBack2 = GameTools.CreateCallback(delegate
		{
			_pauseUpdateView = true;
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(23);
		});
		// Each button gets a click callback, a localized caption and the PointerClick trigger. The
		// callbacks look up MenuController when clicked rather than caching it.
		settingBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(12);
		}), LM.Text("LABEL_G_SETTING", TranslationTable.MCSV), TriggerType.PointerClick);
		rewardPageBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(23);
		}), LM.Text("LABEL_REWARD", TranslationTable.MCSV), TriggerType.PointerClick);
		mailBoxBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(43);
		}), LM.Text("LABEL_MAILBOX", TranslationTable.MCSV), TriggerType.PointerClick);
		friendBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(28);
		}), LM.Text("LABEL_FRIEND", TranslationTable.MCSV), TriggerType.PointerClick);
		tipsBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(45);
		}), LM.Text("LABEL_SOCIALWEB", TranslationTable.MCSV), TriggerType.PointerClick);
		gameInfoBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(46);
		}), LM.Text("LABEL_GAMEINFO", TranslationTable.MCSV), TriggerType.PointerClick);
		contactUsBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(47);
		}), LM.Text("LABEL_CONTACTUS", TranslationTable.MCSV), TriggerType.PointerClick);
		developerBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(48);
		}), LM.Text("LABEL_CREDITS", TranslationTable.MCSV), TriggerType.PointerClick);
		profolioBtn.Init(GameTools.CreateCallback(delegate {
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(41);
		}), LM.Text("LABEL_ACINFO", TranslationTable.MCSV), TriggerType.PointerClick);

		// Makes the scroll bound as wide as the menu container, so the scroll area spans the full
		// width on any screen size.
		socialScrollBound.width = (int)MenuSceneSingleton<MenuController>.GetInstance().container.width;
		// The main panel starts hidden; ShowSocialPage switches it back on.
		socialMainPanel.gameObject.SetActive(false);

		{
				// Widens each of the three top buttons by 41 units for every 128 units of
				// container width past 640. For width 768: widthDiff 128, basis 1, so each button
				// grows by 41. At exactly 640 nothing changes, and narrower containers give a
				// negative value that shrinks the buttons.
				float widthDiff = MenuSceneSingleton<MenuController>.GetInstance().container.width - 640;
				float basis = widthDiff / 128;
				int btn2toBtn3Diff = (int)(basis * 41);
				rewardPageBtn.uiSpriteArr[0].width  = rewardPageBtn.uiSpriteArr[0].width + btn2toBtn3Diff;
				friendBtn.uiSpriteArr[0].width = friendBtn.uiSpriteArr[0].width + btn2toBtn3Diff;
				mailBoxBtn.uiSpriteArr[0].width = mailBoxBtn.uiSpriteArr[0].width + btn2toBtn3Diff;

				//re arrange the Position
				float blankWidth = (MenuSceneSingleton<MenuController>.GetInstance().container.width - rewardPageBtn.uiSpriteArr[0].width * 3)/4f;

				// Places rewardPageBtn and mailBoxBtn mirror-wise about friendBtn, each center 10
				// units closer in than an exact gap layout. With the numbers above, x = -(11.25 +
				// 241 - 10) = -242.25 and +242.25. mailBoxBtn copies rewardPageBtn's y and z so
				// both sit on the same row.
				rewardPageBtn.transform.localPosition = new Vector3(-(blankWidth + rewardPageBtn.uiSpriteArr[0].width - 10) , rewardPageBtn.transform.localPosition.y , rewardPageBtn.transform.localPosition.z );
				mailBoxBtn.transform.localPosition = new Vector3(blankWidth + rewardPageBtn.uiSpriteArr[0].width - 10 , rewardPageBtn.transform.localPosition.y , rewardPageBtn.transform.localPosition.z );
		}
		// Opens the same content id as the friend-list row in _optionList3.
		mailListToFriendListButton.Init(GameTools.CreateCallback(delegate
		{
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(30);
		}), LM.Text("LABEL_FRIEND_LIST", TranslationTable.MCSV), TriggerType.PointerClick);
    }

	/// <summary>
	/// Coroutine that waits one frame, since yielding a plain value pauses a Unity coroutine until
	/// the next frame, and then hides the main panel.
	/// </summary>
	public IEnumerator _Start()
	{
		yield return 1;
		socialMainPanel.gameObject.SetActive(false);
	}

	public void Update()
	{
	}

	/// <summary>
	/// Builds the option rows for the language, friend-menu, game-info and contact-us pages. Rows
	/// built here are reused on each visit, so their callbacks must look up singletons when clicked
	/// rather than at build time.
	/// </summary>
	void _CreateButtonContent()
	{
		_optionList2 = new List<OptionData>();
		// Three language rows. Tapping the language already in use returns early, so no change or
		// analytics entry happens. Otherwise LanguageManager switches and ButtonLanguageChangeLog
		// gets the row index 0, 1 or 2.
		for (int i = 0; i < 3; i++)
		{
			OptionData optionData = new OptionData();
			optionData.optionDataType = OptionDataType.Special;
			optionData.isSpecialView = true;
			optionData.specialSpriteName = "icon_setting";
			switch (i)
			{
				case 0:
					optionData.text = "中文(香港)";
					optionData.callback = GameTools.CreateCallback(delegate
					{
						if (LanguageManager.currentLanguage == UserLanguage.zh_HK)
						{
							return;
						}
						LanguageManager.GetInstance().ChangeLanguage(UserLanguage.zh_HK);
						AnalyticsManager.ButtonLanguageChangeLog(0);
					});
					break;
				case 1:
					optionData.text = "中文(台灣)";
					optionData.callback = GameTools.CreateCallback(delegate
					{
						if (LanguageManager.currentLanguage == UserLanguage.zh_TW)
						{
							return;
						}
						LanguageManager.GetInstance().ChangeLanguage(UserLanguage.zh_TW);
						AnalyticsManager.ButtonLanguageChangeLog(1);
					});
					break;
				case 2:
					optionData.text = "ENGLISH";
					optionData.callback = GameTools.CreateCallback(delegate
					{
						if (LanguageManager.currentLanguage == UserLanguage.en_US)
						{
							return;
						}
						LanguageManager.GetInstance().ChangeLanguage(UserLanguage.en_US);
					 	AnalyticsManager.ButtonLanguageChangeLog(2);
					});
					break;
			}
			_optionList2.Add(optionData);
		}

		// Three friend-menu rows, each opening its own content id: search, friend list and pending
		// requests. isNewFd is set only on the list row and isFdRequest only on the request row.
		_optionList3 = new List<OptionData>();
		for (int i = 0; i < 3; i++)
		{
			OptionData optionData = new OptionData();
			optionData.isSpecialView = true;
			optionData.optionDataType = OptionDataType.Special;
			switch (i)
			{
				case 0:
					optionData.text = LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV);
					optionData.iconSpriteName = "FRIEND_SEARCH";
					optionData.specialSpriteName = "icon_searchID";
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(35);
					});
					break;
				case 1:
					optionData.text = LM.Text("LABEL_FRIEND_LIST", TranslationTable.MCSV);
					optionData.iconSpriteName = "FRIEND_LIST";
					optionData.specialSpriteName = "icon_frdlist";
					optionData.isNewFd = true;
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(30);
					});
					break;
				case 2:
					optionData.text = LM.Text("LABEL_FRIEND_CONFIRM", TranslationTable.MCSV);
					optionData.iconSpriteName = "FRIEND_CONFIRM";
					optionData.specialSpriteName = "icon_frdconfirm";
					optionData.isFdRequest = true;
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(33);
					});
					break;
				case 3:
					optionData.text = LM.Text("LABEL_INVITE", TranslationTable.MCSV) + " FB " + LM.Text("LABEL_FRIEND", TranslationTable.MCSV);
					optionData.specialSpriteName = "icon_fbinvite";
					break;
			}
			_optionList3.Add(optionData);
		}

		// Three game-info rows. A tap shifts to content 52, then sets that page's title to the
		// row's own text key. Its moveInAction calls ShowSubGameInfoDepth1 with the row index, so
		// the sub-list is built when the new content moves in, not at tap time.
		_gameInfoMainList = new List<OptionData>();
		for (int i = 0; i < 3; i++)
		{
			OptionData optionData = new OptionData();
			optionData.optionDataType = OptionDataType.Special;
			optionData.isSpecialView = true;
			optionData.specialSpriteName = "icon_gameguide";
			switch (i)
			{
				case 0:
					optionData.callback = GameTools.CreateCallback(delegate
					{
						// The shift comes first and nextMCO is written afterwards, so the title
						// and moveInAction land on whatever nextMCO the shift leaves in place.
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(52);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE1", TranslationTable.MCSV);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.moveInAction = GameTools.CreateCallback(delegate
							{
						ShowSubGameInfoDepth1(0);
							});
					});
					optionData.isWithIcon = false;
					optionData.text = LM.Text("LABEL_GAMEINFO_TITLE1", TranslationTable.MCSV);
					break;
				case 1:
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(52);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE2", TranslationTable.MCSV);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.moveInAction = GameTools.CreateCallback(delegate
							{
						ShowSubGameInfoDepth1(1);
							});
					});
					optionData.isWithIcon = false;
					optionData.text = LM.Text("LABEL_GAMEINFO_TITLE2", TranslationTable.MCSV);
					break;
				case 2:
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(52);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE3", TranslationTable.MCSV);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.moveInAction = GameTools.CreateCallback(delegate
							{
						ShowSubGameInfoDepth1(2);
							});
					});
					optionData.isWithIcon = false;
					optionData.text = LM.Text("LABEL_GAMEINFO_TITLE3", TranslationTable.MCSV);
					break;
			}
			_gameInfoMainList.Add(optionData);
		}

		// Five contact-us rows. Rows 0, 1, 3 and 4 shift to content 52 and build
		// ShowContactUsDepth1 with the same number on move-in. Their titles use keys TITLE1,
		// TITLE2, TITLE5 and TITLE6.
		_contactUsMainList = new List<OptionData>();
		for (int i = 0; i < 5; i++)
		{
			OptionData optionData = new OptionData();
			optionData.optionDataType = OptionDataType.Special;
			optionData.isSpecialView = true;
			optionData.specialSpriteName = "icon_contactus";
			switch (i)
			{
				case 0:
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(52);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACTUS_TITLE1", TranslationTable.MCSV);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.moveInAction = GameTools.CreateCallback(delegate
							{
						ShowContactUsDepth1(0);
							});
					});
					optionData.isWithIcon = false;
					optionData.text = LM.Text("LABEL_CONTACTUS_TITLE1", TranslationTable.MCSV);
					break;
				case 1:
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(52);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACTUS_TITLE2", TranslationTable.MCSV);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.moveInAction = GameTools.CreateCallback(delegate
							{
						ShowContactUsDepth1(1);
							});
					});
					optionData.isWithIcon = false;
					optionData.text = LM.Text("LABEL_CONTACTUS_TITLE2", TranslationTable.MCSV);
					break;
				case 2:
					optionData.callback = GameTools.CreateCallback(delegate
					{
						// Row 2 works differently: it starts ContactUsController with "3" and
						// BanACQuery and shifts to content 49. On move-in it builds
						// ShowSubGameInfoDepth2(4) rather than a contact-us list.
						ContactUsController.GetInstance().Init("3", ContactUsType.BanACQuery);
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.moveInAction = GameTools.CreateCallback(delegate
							{
						ShowSubGameInfoDepth2(4);
							});
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACTUS_TITLE3", TranslationTable.MCSV);
					});
					optionData.isWithIcon = false;
					optionData.text = LM.Text("LABEL_CONTACTUS_TITLE3", TranslationTable.MCSV);
					break;
				case 3:
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(52);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACTUS_TITLE5", TranslationTable.MCSV);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.moveInAction = GameTools.CreateCallback(delegate
							{
						ShowContactUsDepth1(3);
							});
					});
					optionData.isWithIcon = false;
					optionData.text = LM.Text("LABEL_CONTACTUS_TITLE5", TranslationTable.MCSV);
					break;
				case 4:
					optionData.callback = GameTools.CreateCallback(delegate
					{
						MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(52);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACTUS_TITLE6", TranslationTable.MCSV);
						MenuSceneSingleton<MenuController>.GetInstance().nextMCO.moveInAction = GameTools.CreateCallback(delegate
							{
						ShowContactUsDepth1(4);
						});
					});
					optionData.isWithIcon = false;
					optionData.text = LM.Text("LABEL_CONTACTUS_TITLE6", TranslationTable.MCSV);
					break;
			}
			_contactUsMainList.Add(optionData);
		}
	}

	/// <summary>
	/// Opens the social home page. It shows the grid cover and main panel, sizes and places the
	/// scroll area and its bar for the current UI root, then sets the reward, friend and mail
	/// badges from YPData.userData. Last, it asks MenuMainController to refresh its social
	/// reminder.
	/// </summary>
	public void ShowSocialPage()
	{
		MenuSceneSingleton<MenuController>.GetInstance().gridViewCover.gameObject.SetActive(true);
		socialMainPanel.gameObject.SetActive(true);
		// The scroll panel starts fully visible and the main panel transparent;
		// AnimationHelper.FadeUIPanel then starts the scroll panel's fade.
		socialScrollPanel.alpha = 1f;
		socialMainPanel.alpha = 0f;
		socialScrollSetter.mhScrollBar.gameObject.SetActive(true);
		// SetHeight(1) is called once before and once after the holder and bound are moved, so the
		// setter also runs against the new sizes.
		socialScrollSetter.SetHeight(1);

		// Puts the holder near the top of the clip area: half the clip height minus 5. A clip
		// height of 800 gives y = 395.
		socialScrollHolder.transform.localPosition = new Vector3(0f, socialScrollPanel.baseClipRegion.w/2 - 5, 0f);
		// Bound height is the clip height less 100; with 800 that is 700.
		socialScrollBound.height = (int)socialScrollSetter.panel.baseClipRegion.w - 100;
		
		socialScrollSetter.SetHeight(1);

		AnimationHelper.FadeUIPanel(socialScrollPanel, 9f/10f, 1f, 0.1f, 0f, EaseType.Default);
		// Bar y is derived from the UI root's design height. With manualHeight 1136 and
		// remainHeight 0: 568 - 20 - 0 = 548, or 498 when the status bar is shown.
		float posY = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualHeight/2f - 20f - (MenuSceneSingleton<MenuController>.GetInstance().remainHeight/2f);
		if(MenuSceneSingleton<MenuController>.GetInstance().isStatusBarShow)
		{
			posY -= 50f;
		}
		// Keeps the bar 15 units inside the right edge; a manualWidth of 640 gives x = 305.
		float posX = MenuSceneSingleton<MenuController>.GetInstance().uiroot.manualWidth/2f - 15f;

		// The constants add up to a fixed offset of -176, so posY 548 puts the bar at y = 372.
		socialScrollSetter.mhScrollBar.transform.localPosition = new Vector3(posX, posY + 31 - 125 - 50 - 32, 0);
		socialScrollSetter.mhScrollBar.foreground.width = 6;
		socialScrollSetter.mhScrollBar.background.width = 6;
		Debug.Log("YPData.notifications.friendRequestMessage == "+ YPData.notifications.friendRequestMessage);
		// Badge counts are read fresh from the user data on every visit.
		newRewardCount = YPData.userData.newReward;
		newMissionRewardCount = YPData.userData.newMissionReward;
		// Only a positive sum sets the label text; for example 2 normal plus 3 mission rewards
		// shows "5". A zero or negative sum hides both icon and label.
		if (newRewardCount + newMissionRewardCount > 0)
		{
			rewardIcon.gameObject.SetActive(true);
			rewardLabel.text = (newRewardCount + newMissionRewardCount).ToString();
		}
		else
		{
			rewardIcon.gameObject.SetActive(false);
			rewardLabel.gameObject.SetActive(false);
		}

		int newFriendCount = YPData.userData.newFriend;
		int newFdRequestCount = YPData.userData.newFdRequest;
		int newFdCount = newFriendCount + newFdRequestCount;
		// Adds new friends and new requests before choosing the text. 1 to 99 shows the number; 60
		// + 45 = 105 shows "99+". Zero or a negative sum hides the label.
		if (newFdCount > 0 && newFdCount < 100)
		{
			fdRequestLabel.text = newFdCount.ToString();
			fdRequestLabel.gameObject.SetActive(true);
		}
		else if(newFdCount >= 100)
		{
			fdRequestLabel.text = "99+";
			fdRequestLabel.gameObject.SetActive(true);
		}
		else
		{
			fdRequestLabel.gameObject.SetActive(false);
		}

		// When the count label is hidden but newFdIcon is visible, the icon takes the label's
		// place. Otherwise it goes back to its fixed spot at (24.1, 75, 0).
		if (!fdRequestLabel.gameObject.activeSelf && newFdIcon.gameObject.activeSelf)
		{
			newFdIcon.gameObject.transform.localPosition = fdRequestLabel.gameObject.transform.localPosition;
		}
		else
		{
			newFdIcon.gameObject.transform.localPosition = new Vector3(24.1f,75,0);
		}

		// Same ranges as the friend badge: 1 to 99 shows the number, 100 or more shows "99+", and
		// anything else hides the icon.
		int newMailCount = YPData.userData.newMessage;
		if (newMailCount > 0 && newMailCount <100)
		{
			newMailIcon.gameObject.SetActive(true);
			newMailLabel.text = newMailCount.ToString();
		}
    else if(newMailCount >= 100)
    {
      newMailIcon.gameObject.SetActive(true);
      newMailLabel.text = "99+";
    }
    else
		{
			newMailIcon.gameObject.SetActive(false);
		}
		// Called after the badge counts are read so the main menu reminder matches the same user
		// data.
		MenuSceneSingleton<MenuMainController>.GetInstance().UpdateSocialReminder();
	}

	/// <summary>
	/// Hides the scroll bar and zeroes the scroll view's momentum so the list stops moving.
	/// Switching off the bar's GameObject is handed to GameTools.DoAction with 0.4f rather than
	/// done at once. The grid cover is then switched off.
	/// </summary>
	public void QuitSocialPage()
	{
		socialScrollSetter.ShowScrollBar(false);
		socialScrollSetter.scrollView.currentMomentum = Vector3.zero;
		GameTools.DoAction(delegate
		{
			socialScrollSetter.mhScrollBar.gameObject.SetActive(false);
		}, 0.4f);
		MenuSceneSingleton<MenuController>.GetInstance().gridViewCover.gameObject.SetActive(false);
	}

	public void QuitSocialPageCompleted()
	{
	}

	public void ShowFriendView()
	{
		// Shows the three friend-menu rows built by _CreateButtonContent.
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, _optionList3);
	}

	/// <summary>
	/// Data step for the friend-list page. A pending _nextApiCall (set by RemoveFriendData) runs
	/// instead of the list request. Otherwise apiFriendList is requested and LoadFriendDataSuccess
	/// handles the reply.
	/// </summary>
	public void ShowFriendListViewAPI()
	{
		if (_nextApiCall != null)
			_nextApiCall.SendCallback();
		else
			API.Request<ReturnJSONData.FriendListData>(APIEntry.apiFriendList, null, LoadFriendDataSuccess);
	}

	/// <summary>
	/// Shows the friend list in the grid and reuses InventoryController's bottom bar for it. The
	/// card counter holder is switched on and moved, the sell, handbook and confirm controls are
	/// hidden, and the space button is turned off. The counter is then filled with the friend
	/// count.
	/// </summary>
	public void ShowFriendListView()
	{
		MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, helperButtonDataList);
		MenuSceneSingleton<InventoryController>.GetInstance().goCardCountHolder.SetActive(true);
		MenuSceneSingleton<InventoryController>.GetInstance().goMidBottomBtnHolder.transform.localPosition = new Vector3(90f, -18f, 0f);
		MenuSceneSingleton<InventoryController>.GetInstance().sellCardPageBtn.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().handbookPageBtn.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().confirmSellCardBtn.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().AddSpaceButtonToggle(false);
		// The add-slot button appears only while the player's friendCapacity is below the global
		// friendsCapacity. For example, 30 against a limit of 50 shows it with AddFriendSpace as
		// its action; at 50 it is hidden.
		if (YPData.userData.friendCapacity < YPData.globalSettings.friendsCapacity)
		{
			MenuSceneSingleton<InventoryController>.GetInstance().AddFreindSpaceButtonToggle(true, GameTools.CreateCallback(delegate
			{
				AddFriendSpace();
			}));
		}
		else
		{
			MenuSceneSingleton<InventoryController>.GetInstance().AddFreindSpaceButtonToggle(false);
		}
		MenuSceneSingleton<InventoryController>.GetInstance().handbookLock.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().handbookPageBtn.uiLabel.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().confirmSellCardBtn.uiLabel.gameObject.SetActive(false);
		MenuSceneSingleton<InventoryController>.GetInstance().goSellCardHolder.gameObject.SetActive(false);

		UpdateFriendCount();
	}

	void AddFriendSpace()
	{
		// Opens the add-slot dialog; once it reports back, the counter label is rewritten from the
		// current capacity.
		DialogManager.GetInstance().ShowAddFriendSlotDialog(null, GameTools.CreateCallback(delegate
			{
				UpdateFriendCount();
			}));
	}


	void UpdateFriendCount()
	{
		// Writes "friends / capacity", for example "12 / 30". The left number is the local count
		// of isFriend rows, not YPData.userData.friendCount.
		MenuSceneSingleton<InventoryController>.GetInstance().cardCountLabel.text = friendCount + " / " + YPData.userData.friendCapacity;	
	}

	public void LoadFriendDataSuccess(ReturnJSONData.FriendListData data = null)
	{
		// A null reply keeps the existing rows but still moves the view in and runs the empty
		// check. A reply replaces every row, giving each layoutIndex 4 and buttonLayoutIndex 1.
		if (data != null)
		{
			APIReturnProcessHelper.UserDetailData(data.user);
			helperButtonDataList.Clear();
			for (int i = 0; i < data.friends.Length; i++)
			{
				HelperButtonData helperButtonData = new HelperButtonData();
				FriendData itemData = new FriendData(data.friends[i]);
				helperButtonData.friendData = itemData;
				helperButtonData.layoutIndex = 4;
				helperButtonData.buttonLayoutIndex = 1;
				// The server's numeric friendType is cast straight to BattleHelperType, so its
				// values must match that enum.
				itemData.type = (BattleHelperType)data.friends[i].friendType;
				helperButtonDataList.Add(helperButtonData);
			}
		}
		// Moves the page in first, then schedules the no-friend dialog if the list is empty.
		MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
		CheckFriendListIsEmpty();
	}

	/// <summary>
	/// Data step for the pending-request page. A pending accept or reject in _nextApiCall runs
	/// instead. Otherwise the request list is fetched, user details are applied, rows are rebuilt
	/// and the page moves in. The error handler returns false for every error.
	/// </summary>
	public void ShowFriendConfirmListAPI()
	{
		if (_nextApiCall != null)
			_nextApiCall.SendCallback();
		else
			APICallHelper.FriendRequestList(delegate(ReturnJSONData.FriendListData rtnData)
			{
				APIReturnProcessHelper.UserDetailData(rtnData.user);
				SetFriendConfirmList(rtnData.friends);
				MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
			}, (ReturnJSONData.BaseData rtnData) => false);
	}

	/// <summary>
	/// Replaces all pending-request rows with new ones using layoutIndex 1 and buttonLayoutIndex 1.
	/// Rows seeded in Start are discarded here.
	/// </summary>
	public void SetFriendConfirmList(JSONData.FriendData[] friends)
	{
		friendConfirmDataList.Clear();
		friends.ForEach(delegate(JSONData.FriendData friendData)
		{
			HelperButtonData helperButtonData = new HelperButtonData();
			FriendData itemData = new FriendData(friendData);
			helperButtonData.layoutIndex = 1;
			helperButtonData.buttonLayoutIndex = 1;
			helperButtonData.friendData = itemData;
			friendConfirmDataList.Add(helperButtonData);
		});
	}

	/// <summary>
	/// Sets newFdRequest to 0 before refreshing the reminder, so the request badge clears as the
	/// page opens. An empty list schedules the no-request dialog.
	/// </summary>
	public void ShowFriendConfirmList()
	{
		YPData.userData.newFdRequest = 0;
		MenuSceneSingleton<MenuMainController>.GetInstance().UpdateSocialReminder();
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, friendConfirmDataList);

		if (friendConfirmDataList.Count == 0)
		{			
			CheckConfirmFriendListIsEmpty();
			return;
		}
	}

	/// <summary>
	/// Queues an accept for one request and shifts to content 33. That page's
	/// ShowFriendConfirmListAPI then runs the queued call instead of refetching.
	/// </summary>
	public void ConfirmFriendRequest(HelperButtonData helperData)
	{
		// Checked against local user data: with 30 friends and capacity 30, no accept request is
		// sent and the queued action only shows the slot-full dialog.
		if (YPData.userData.friendCount < YPData.userData.friendCapacity)
		{
			_nextApiCall = new SimpleCallback(delegate
			{
				APICallHelper.FriendRequestAccept(helperData.friendData.friendId, delegate
				{
					// The row is removed by reference, so it must be the same HelperButtonData
					// instance that is in friendConfirmDataList.
					friendConfirmDataList.Remove(helperData);
					VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, friendConfirmDataList);
					_nextApiCall = null;
					MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
				}, delegate(ReturnJSONData.BaseData rtnData)
				{
					// Shared close action for every handled error: it closes the dialog and
					// rebuilds the grid from the unchanged list, so the request stays. It then
					// clears the pending call and moves the page in.
					SimpleCallback cb = new SimpleCallback(delegate
					{
						DialogManager.GetInstance().CloseDialog();
						VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, friendConfirmDataList);
						_nextApiCall = null;
						MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
					});
					// Subcodes 1 to 4 each show a dialog with its own message and return true. A
					// null reply or any other subcode returns false, and no close action is set up
					// for those cases.
					if (rtnData != null)
					{
						if (rtnData.errorDetail.subcode == 1)
						{
							DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV), LM.Text("LABEL_SEARCH_ID_NOT_EXIST", TranslationTable.MCSV), cb);
							return true;
						}
						if (rtnData.errorDetail.subcode == 2)
						{
							DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV), LM.Text("LABEL_SEARCH_ID_SLOT_FULL", TranslationTable.MCSV), cb);
							return true;
						}
						if (rtnData.errorDetail.subcode == 3)
						{
							DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV), LM.Text("LABEL_SEARCH_ID_ALREADY_SENT", TranslationTable.MCSV), cb);
							return true;
						}
						if (rtnData.errorDetail.subcode == 4)
						{
							DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV), LM.Text("LABEL_SEARCH_ID_SLOT_FULL2", TranslationTable.MCSV), cb);
							return true;
						}
					}
					return false;
				});
			});
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(33);
		}
		else
		{
			// Same as the handled-error path above, but reached without any server call. It goes
			// through GetInstance, which here is this same singleton.
			MenuSceneSingleton<SocialController>.GetInstance()._nextApiCall = new SimpleCallback(delegate
			{
				SimpleCallback cb = new SimpleCallback(delegate
				{
					DialogManager.GetInstance().CloseDialog();
					VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, MenuSceneSingleton<SocialController>.GetInstance().friendConfirmDataList);
					MenuSceneSingleton<SocialController>.GetInstance()._nextApiCall = null;
					MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
				});
				DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV), LM.Text("LABEL_SEARCH_ID_SLOT_FULL", TranslationTable.MCSV), cb);
			});
			MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(33);
		}
	}

	/// <summary>
	/// Queues a reject for one request and shifts to content 33. On success the row is removed, the
	/// grid rebuilt, the pending call cleared and the page moved in. Live2DManager then plays the
	/// "stare" expression in dark red.
	/// </summary>
	public void DeleteFriendRequest(HelperButtonData helperData)
	{

		_nextApiCall = new SimpleCallback(delegate
		{
			APICallHelper.FriendRequestReject(helperData.friendData.friendId, delegate
			{
				friendConfirmDataList.Remove(helperData);
				VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, friendConfirmDataList);
				_nextApiCall = null;
				MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
				
				Live2DManager.GetInstance().PlayL2DExpression("stare", L2DExpressionColor.DarkRed);
			}, (ReturnJSONData.BaseData rtnData) => false);
		});
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(33);
	}

	/// <summary>
	/// Queues removal of a friend and shifts to content 30, whose ShowFriendListViewAPI runs the
	/// queued call. On success the row is dropped and the page refreshed before the pending call is
	/// cleared. If the list becomes empty, the no-friend dialog is scheduled.
	/// </summary>
	public void RemoveFriendData(HelperButtonData helpBtnData)
	{
		_nextApiCall = new SimpleCallback(delegate
		{
			APICallHelper.FriendRemove(helpBtnData.friendData.friendId, delegate
			{
				helperButtonDataList.Remove(helpBtnData);
				RefreshFriendPage();
				_nextApiCall = null;
				Live2DManager.GetInstance().PlayL2DExpression("stare", L2DExpressionColor.DarkRed);
				MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
			}, (ReturnJSONData.BaseData rtnData) => false);
		});
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(30);
	}

	/// <summary>
	/// Rebuilds the grid from helperButtonDataList and schedules the no-friend dialog when it is
	/// empty.
	/// </summary>
	public void RefreshFriendPage()
	{
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, helperButtonDataList);
		CheckFriendListIsEmpty();
	}

	/// <summary>
	/// Clears the user's raw reward lists when the reward page has moved out. _normalRewardDataList
	/// and _missionRewardDataList keep their rows until GetRewardListAPI rebuilds them.
	/// </summary>
	public void MoveOutRewardPageCompleted()
	{
		YPData.userData.rewardList.Clear();
		YPData.userData.missionRewardList.Clear();
		MenuSceneSingleton<MenuController>.GetInstance().UpdateGridViewCover();
	}

	void CheckRewardIsEmpty()
	{
		// When both reward lists are empty, a dialog with the no-reward text as both title and
		// body is shown through GameTools.DoAction with 0.2f. Confirming it calls
		// BackAction(true).
		if (_normalRewardDataList.Count + _missionRewardDataList.Count == 0)
		{
			SimpleCallback cb = GameTools.CreateCallback(delegate
			{
				MenuSceneSingleton<MenuController>.GetInstance().BackAction(true);
			});
			GameTools.DoAction(delegate
			{
				DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_NO_REWARD", TranslationTable.MCSV), LM.Text("LABEL_NO_REWARD", TranslationTable.MCSV), cb);
			}, 0.2f);
		}
	}

	public void CheckConfirmFriendListIsEmpty()
	{
		// Same pattern for pending requests: the no-request text as title and body, queued through
		// DoAction with 0.2f, and BackAction(true) on confirm.
		if (friendConfirmDataList.Count == 0)
		{
			SimpleCallback cb = GameTools.CreateCallback(delegate
			{
				MenuSceneSingleton<MenuController>.GetInstance().BackAction(true);
			});
			GameTools.DoAction(delegate
			{
				DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_NOFDREQUEST", TranslationTable.MCSV), LM.Text("LABEL_NOFDREQUEST", TranslationTable.MCSV), cb);
			}, 0.2f);
		}
	}

	public void CheckFriendListIsEmpty()
	{
		// Same pattern for the friend list, using the no-friend text.
		if (helperButtonDataList.Count == 0)
		{
			SimpleCallback cb = GameTools.CreateCallback(delegate
			{
				MenuSceneSingleton<MenuController>.GetInstance().BackAction(true);
			});
			GameTools.DoAction(delegate
			{
				DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_NOFRIEND", TranslationTable.MCSV), LM.Text("LABEL_NOFRIEND", TranslationTable.MCSV), cb);
			}, 0.2f);
		}
	}

	public void ShowGetRewardPage()
	{
		// Runs _callBack if one is set, then shows the current reward rows, then checks whether
		// there are none.
		if (_callBack != null)
		{
			_callBack.SendCallback();
		}
		_ShowRewardRows();
		CheckRewardIsEmpty();
	}

	/// <summary>
	/// Fetches the reward list, stores both raw lists in user data, rebuilds the normal and mission
	/// row lists, and then moves the page in. ShowGetRewardPage later shows the prepared rows.
	/// </summary>
	public void GetRewardListAPI()
	{
		API.Request<ReturnJSONData.RewardListData>(APIEntry.apiUserRewardList, null, delegate(ReturnJSONData.RewardListData rtnData)
		{
			APIReturnProcessHelper.UserDetailData(rtnData.user);
			// A missing items1 or items2 array becomes an empty list, so the loops below and Clear
			// in MoveOutRewardPageCompleted never see null.
			YPData.userData.rewardList = new List<JSONData.RewardItemData>(rtnData.items1 ?? new JSONData.RewardItemData[0]);
			YPData.userData.missionRewardList = new List<JSONData.MissionRewardItemData>(rtnData.items2 ?? new JSONData.MissionRewardItemData[0]);
			_normalRewardDataList.Clear();
			_missionRewardDataList.Clear();
			foreach (JSONData.RewardItemData gift in YPData.userData.rewardList)
			{
				// Normal rewards carry only id and name here; _RewardRow adds the amount, type and
				// icon.
				RewardData reward = new RewardData { category = RewardCategory.BonusReward, rewardId = gift.id, rewardName = gift.name };
				_normalRewardDataList.Add(_RewardRow(reward, gift.rewardType, gift.rewardValue));
			}
			foreach (JSONData.MissionRewardItemData mission in YPData.userData.missionRewardList)
			{
				// Mission rewards also carry group title, target and current progress, end and
				// reward timestamps, and completion. isClaimed is true only when claimedDate is
				// above 0.
				RewardData reward = new RewardData { category = RewardCategory.MissionReward, missionRewardId = mission.missionRewardId, rewardName = mission.missionTitle,
					groupTitle = mission.missionGroupTitle, targetRewardValue = mission.criterialValue, currentRewardValue = mission.currentProgress, endTimestamp = mission.endDate,
					isCompleted = mission.isCompleted, isClaimed = mission.claimedDate > 0, rewardTimestamp = mission.rewardDate };
				OptionData row = _RewardRow(reward, mission.prizeType, mission.prizeValue);
				// Only mission rows get a progress bar.
				row.isHasProgressBar = true;
				_missionRewardDataList.Add(row);
			}
			MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
		});
	}

	/// <summary>
	/// Turns one reward into a grid row. prizeType maps to RewardType: 1 gives MagicStone, 3 gives
	/// Card, 9 gives MultipleType, and any other value gives Gold. The icon is chosen separately: 1
	/// "icon_stone", 2 "icon_coin", 3 "icon_card", everything else "icon_reward". So type 2 is Gold
	/// with a coin icon, while type 7 is Gold with the generic icon.
	/// </summary>
	OptionData _RewardRow(RewardData reward, int prizeType, int prizeValue)
	{
		reward.amount = prizeValue;
		reward.rewardType = prizeType == 1 ? RewardType.MagicStone : prizeType == 3 ? RewardType.Card : prizeType == 9 ? RewardType.MultipleType : RewardType.Gold;
		OptionData row = new OptionData();
		row.optionDataType = OptionDataType.Reward;
		row.isWithIcon = true;
		row.iconSpriteName = prizeType == 1 ? "icon_stone" : prizeType == 2 ? "icon_coin" : prizeType == 3 ? "icon_card" : "icon_reward";
		row.rewardData = reward;
		// The callback captures this row and reward. Tapping opens the claim dialog with the
		// amount formatted with commas, for example 12000 as "12,000".
		row.callback = GameTools.CreateCallback(delegate
		{
			DialogManager.GetInstance().ShowGetRewardDialog(row, row.iconSpriteName, PublicString.ToCommaString(reward.amount), null, delegate(ReturnJSONData.RewardClaimData rtnData, OptionData claimed, SimpleCallback unblock)
			{
				// After a claim, a mission reward stays listed with isClaimed set, while a normal
				// reward is removed from its list.
				if (reward.category == RewardCategory.MissionReward)
				{
					reward.isClaimed = true;
				}
				else
				{
					_normalRewardDataList.Remove(row);
				}
				// The shop block overlay is hidden and the dialog's unblock callback sent before
				// the rows are rebuilt and the grid refreshed.
				MenuSceneSingleton<ShopController>.GetInstance().block.gameObject.SetActive(false);
				unblock.SendCallback();
				_ShowRewardRows();
				VerticalGridController.GetInstance().gridView.Refresh(false);
			}, null);
		});
		return row;
	}

	void _ShowRewardRows()
	{
		// A new list is built each time, so the grid never holds a list that the reward lists are
		// later changed through.
		optionDataList = new List<OptionData>(_normalRewardDataList);
		optionDataList.AddRange(_missionRewardDataList);
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, optionDataList);
	}

	public void ShowChangeLanguage()
	{
		// Shows the three language rows.
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, _optionList2);
	}

	/// <summary>
	/// Fetches the mail box, rebuilds the conversation rows and updates the counters and label,
	/// then moves the page in.
	/// </summary>
	public void GetMailListAPI()
	{
		APICallHelper.MailBoxList(delegate(ReturnJSONData.SocialMailBoxData rtnData)
		{
			// A null or empty reply only sets _newMailCount to 0. mailDataList, _mailCount and
			// mailCountLabel keep their earlier values.
			if (rtnData.mails == null || rtnData.mails.Length <= 0)
			{
				_newMailCount = 0;
			}
			else
			{
				SetMailList(rtnData.mails);
				int newMailCount = 0;
				// Counts conversations with any unread messages, not the messages themselves.
				// newCount values 2, 0 and 5 over three mails give "2/3".
				rtnData.mails.ForEach(delegate (JSONData.MailData mail)
				{
					if (mail.newCount > 0)
					{
						newMailCount++;
					}
				});
				mailCountLabel.text = newMailCount.ToString() + "/" + rtnData.mails.Length;
				_mailCount = rtnData.mails.Length;
				_newMailCount = newMailCount;
			}
			MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
		});
	}

	/// <summary>
	/// Refreshes user data, sorts the rows and shows them. With no conversations, MenuController's
	/// no-content dialog shows the no-mail text.
	/// </summary>
	public void ShowMailList()
	{
		MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
		SortMailList();
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.HelperOption, null, mailDataList);

		if (mailDataList.Count == 0)
		{
			MenuSceneSingleton<MenuController>.GetInstance().SetNoContentDialog(true, LM.Text("LABEL_NOMAIL", TranslationTable.MCSV));
			return;
		}
	}

	public void CloseMailList()
	{
	}

	/// <summary>
	/// Rebuilds one row per mail with layoutIndex 4 and buttonLayoutIndex 2. A null or empty array
	/// leaves the list empty.
	/// </summary>
	public void SetMailList(JSONData.MailData[] mails)
	{
		mailDataList.Clear();
		if (mails!= null && mails.Length > 0)
		{
			mails.ForEach(delegate(JSONData.MailData mailData)
			{
				HelperButtonData helperButtonData = new HelperButtonData();
				helperButtonData.layoutIndex = 4;
				helperButtonData.buttonLayoutIndex = 2;
				helperButtonData.mailData = new MailData(mailData);
				// friendData is set only when the mail carries opponent user data; otherwise it is
				// left unset.
				if (mailData.opponentUserData != null)
				{
					helperButtonData.friendData = new FriendData(mailData.opponentUserData);
				}
				mailDataList.Add(helperButtonData);
			});
		}
		else
		{
		}
	}

	public void SortMailList()
	{
		// The sorted result replaces mailDataList, and that same list becomes the grid's helper
		// list before Refresh and RestrictGridView run.
		mailDataList = MenuSceneSingleton<FilterSortingController>.GetInstance().sortToFriendList(mailDataList, SortType.MailSendTime, SortTypeFor.Mail);
		VerticalGridController.GetInstance().gridView.gridHelperList = mailDataList;
		VerticalGridController.GetInstance().gridView.Refresh(false);
		VerticalGridController.GetInstance().gridView.RestrictGridView();
	}

	public void GetMailContentAPI()
	{
		// Needs selectedMailOpponentData set first, as both GoToMailContentPage overloads do. A
		// loading dialog covers the request and is closed on success and on failure.
		DialogManager.GetInstance().ShowLoadingDialog();
		APICallHelper.MailContent(selectedMailOpponentData.uid, delegate(ReturnJSONData.SocialMailContentData rtnData)
		{
			if (mailDataList != null)
			{
				// Marks the open conversation as read in the list. Only a conversation that had
				// unread messages lowers the count, by one and never below 0: "2/5" becomes "1/5",
				// and "0/5" stays "0/5".
				HelperButtonData helperButtonData = mailDataList.Find((HelperButtonData x) => x.mailData.uid == selectedMailOpponentData.uid);
				if (helperButtonData != null)
				{
					MailData mailData = helperButtonData.mailData;
					if (mailData.newCount > 0)
					{
						mailData.newCount = 0;
						_newMailCount = Mathf.Max(_newMailCount - 1, 0);
						mailCountLabel.text = _newMailCount + "/" + _mailCount;
					}
					// Sorts again even when nothing was unread, so the grid matches the current
					// rows.
					SortMailList();
				}
			}
			// Order: store the messages, close the loading dialog, open the conversation view,
			// then refresh the main menu reminder.
			SetMailContentList(rtnData.mails);
			DialogManager.GetInstance().CloseDialog();
			ShowMailContent();
			MenuSceneSingleton<MenuMainController>.GetInstance().UpdateSocialReminder();
		}, delegate
		{
			DialogManager.GetInstance().CloseDialog();
			return false;
		});
	}

	public void GoToMailContentPage(FriendData opponentData)
	{
		// Builds a minimal MailData from a friend's card, level, name and id, so a conversation
		// can be opened from the friend list.
		MailData mailData = new MailData();
		mailData.friendCard = opponentData.friendCard;
		mailData.lv = opponentData.lv;
		mailData.name = opponentData.friendName;
		mailData.uid = opponentData.friendId;
		GoToMailContentPage(mailData);
	}

	public void GoToMailContentPage(MailData opponentData)
	{
		// Stores the partner before the request, since GetMailContentAPI, SendMail and the row
		// lookups all read it.
		selectedMailOpponentData = opponentData;
		MenuSceneSingleton<SocialController>.GetInstance().GetMailContentAPI();
	}

	public void ShowMailContent(bool isSystemMail = false)
	{
		// When no MailContentController instance is found, the last child of the UI root is
		// switched on before Init is called on GetInstance's result.
		if (MenuSceneSingleton<MailContentController>.GetInstance() == null)
		{
			MenuSceneSingleton<MenuController>.GetInstance().uiroot.transform.GetChild(MenuSceneSingleton<MenuController>.GetInstance().uiroot.transform.childCount - 1).gameObject.SetActive(true);
		}
		MenuSceneSingleton<MailContentController>.GetInstance().Init(mailContentDataList, isSystemMail, selectedMailOpponentData);
	}

	public void CloseMailContent()
	{
		MenuSceneSingleton<MailContentController>.GetInstance().End();
	}

	public void SetMailContentList(JSONData.MailContentData[] mails)
	{
		// Replaces all messages and sorts them by date ascending. A null or empty array leaves an
		// empty conversation.
		mailContentDataList.Clear();
		if (mails != null && mails.Length > 0)
		{
			mails.ForEach(delegate(JSONData.MailContentData mailData)
			{
				MailContentData mailContentData = new MailContentData(mailData);
				mailContentDataList.Add(mailContentData);
			});
			mailContentDataList.Sort((MailContentData x, MailContentData y) => x.date.CompareTo(y.date));
		}
	}

	/// <summary>
	/// Shows the local user's message at once, then sends it. The bubble first holds a placeholder:
	/// "[img]" for images, otherwise the localized sending text. The real content replaces it when
	/// the server answers. Passing oldDialog skips creating a new bubble, and isSend false shows
	/// the bubble without a request.
	/// </summary>
	public void SendMail(string content, MailContentDialog oldDialog = null, bool isSend = true, bool isImage = false)
	{
		MailContentData mailContentData = new MailContentData();
		mailContentData.name = YPData.userData.displayName;
		mailContentData.isOpponent = false;
		if (isImage)
		{
			mailContentData.content = "[img]";
		}
		else
		{
			mailContentData.content = LM.Text("LABEL_MAIL_SENDING", TranslationTable.MCSV);
		}
		// Stamps the bubble with the local current time, shown as "HH:mm", for example 14:05.
		mailContentData.date = ServerTime.getLocalTimeZoneCurrentDateTime();
		mailContentData.dateTime = mailContentData.date.ToString("HH:mm");

		if (oldDialog == null)
		{
			// A date header is shown only when the new message falls on a later calendar day than
			// the last one. A last message at 23:50 and a send at 00:05 next day gives a day
			// difference of 1, so the header shows. An empty conversation shows no header.
			bool showDate = false;
			if (mailContentDataList.Count > 0)
			{
				DateTime currentDate = ServerTime.getLocalTimeZoneCurrentDateTime();
				DateTime lastDate = mailContentDataList.Last().date;
				showDate = (currentDate.Date.Subtract(lastDate.Date).Days > 0);
			}
			mailContentDataList.Add(mailContentData);
			oldDialog = MenuSceneSingleton<MailContentController>.GetInstance().AddContent(mailContentData);
			oldDialog.ShowDate(showDate);
		}
		// Scrolls before the request so the placeholder is visible at once.
		MenuSceneSingleton<MailContentController>.GetInstance().ScrollToBottom();

		if (isSend)
		{
			APICallHelper.MailSend(selectedMailOpponentData.uid, content, delegate(ReturnJSONData.SocialMailSendMsgData rtnData)
			{
				// On success the placeholder becomes the sent text. After AssignData, the bubble's
				// collider and anchors are refreshed through DoAction with 0f. A nested DoAction
				// then repositions the table and scrolls to the bottom. The null check guards the
				// bubble, which may be gone by then.
				oldDialog.data.content = content;
				oldDialog.AssignData(oldDialog.data, delegate
				{
					GameTools.DoAction(delegate
					{
						if (oldDialog != null)
						{
							oldDialog.content.ResizeCollider();
							oldDialog.BroadcastMessage("ResetAndUpdateAnchors", SendMessageOptions.DontRequireReceiver);
						}
						GameTools.DoAction(delegate
						{
							MenuSceneSingleton<MailContentController>.GetInstance().table.Reposition();
							MenuSceneSingleton<MailContentController>.GetInstance().ScrollToBottom();
						});
					}, 0f);
				});
				// Updates the matching conversation row with the server timestamp, the sent text
				// and zero unread, then sorts again so it moves to its new place.
				if (mailDataList != null)
				{
					HelperButtonData helperButtonData = mailDataList.Find((HelperButtonData x) => x.mailData.uid == selectedMailOpponentData.uid);
					if (helperButtonData != null)
					{
						MailData mailData = helperButtonData.mailData;
						mailData.lastMessageTime = ServerTime.getCurrentTimeStamp();
						mailData.message = content;
						mailData.newCount = 0;
						SortMailList();
					}
				}
			});
		}
	}

	public void ViewCommunityWeb()
	{

		// Opens a fixed address in MenuController's web view.
		MenuSceneSingleton<MenuController>.GetInstance().OpenWebView("http://www.google.com");
	}

	/// <summary>
	/// No server request: the walkthrough rows are taken straight from YPData.walkthroughOptionData
	/// before the page moves in.
	/// </summary>
	public void URLWalkthroughPageAPI()
	{
		_urlWalkthroughList = YPData.walkthroughOptionData;
		MenuSceneSingleton<MenuController>.GetInstance().MoveInViewPart3();
	}

	public void ShowURLWalkthroughView()
	{
		// Init and then Refresh, so the grid redraws rows it may already hold.
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, _urlWalkthroughList);
		VerticalGridController.GetInstance().gridView.Refresh(false);
	}

	public void ShowMainGameInfoView()
	{
		// Shows the three game-info rows built by _CreateButtonContent.
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, _gameInfoMainList);
		VerticalGridController.GetInstance().gridView.Refresh(false);
	}

	public void ShowMainContactUsView()
	{
		// Shows the five contact-us rows built by _CreateButtonContent.
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, _contactUsMainList);
		VerticalGridController.GetInstance().gridView.Refresh(false);
	}

	//Sub Page Depth 1
	public void ShowSubGameInfoDepth1(int caseNo)
	{
		// Builds the game-info sub-list for the main row tapped: caseNo 0 gives 6 rows, 1 gives 3,
		// 2 gives 5. Any other value shows an empty grid. Each row passes its key ("1.1", "2.3"
		// and so on) to GameInfoController.Init, shifts to content 54 and sets the title from the
		// same key as its text.
		List<OptionData> optionDataList = new List<OptionData>();
		switch (caseNo)
		{
			case 0:
				for (int i = 0; i < 6; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								// GameInfoController is initialised before the shift, so its
								// content is set when content 54 opens. The title goes onto
								// nextMCO after the shift.
								GameInfoController.GetInstance().Init("1.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.3", TranslationTable.MCSV);
							break;
						case 3:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.4");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.4", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.4", TranslationTable.MCSV);
							break;
						case 4:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.5");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.5", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.5", TranslationTable.MCSV);
							break;
						case 5:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.6");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.6", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.6", TranslationTable.MCSV);
							break;
						case 6:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.7");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.7", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.7", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}

				break;
			// Second main topic: three rows with keys "2.1" to "2.3".
			case 1:
				for (int i = 0; i < 3; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.3", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			// Third main topic: five rows, starting at key "3.1".
			case 2:
				for (int i = 0; i < 5; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("3.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_3.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_3.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("3.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_3.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_3.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("3.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_3.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_3.3", TranslationTable.MCSV);
							break;
						case 3:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("3.4");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_3.4", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_3.4", TranslationTable.MCSV);
							break;
						case 4:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("3.5");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_3.5", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_3.5", TranslationTable.MCSV);
							break;
						case 5:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("3.6");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_3.6", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_3.6", TranslationTable.MCSV);
							break;
						case 6:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("3.7");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_3.7", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_3.7", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
		}
		// Shared ending for every caseNo: the grid takes the freshly built list and redraws.
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, optionDataList);
		VerticalGridController.GetInstance().gridView.Refresh(false);
	}
	//Sub Page Depth 2
	public void ShowSubGameInfoDepth2(int caseNo)
	{
		// Deeper game-info lists with three-part keys. Row counts by caseNo: 0→1, 1→5, 2→7, 3→4,
		// 4→5, 5→3, 6→3. Other values give an empty grid. Rows behave like the depth-1 rows: Init
		// with the key, shift to content 54, then set the title.
		List<OptionData> optionDataList = new List<OptionData>();
		switch (caseNo)
		{
			case 0:
				for (int i = 0; i < 1; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.1.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.1.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.1.1", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 1:
				for (int i = 0; i < 5; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.2.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.2.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.2.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.2.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.2.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.2.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.2.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.2.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.2.3", TranslationTable.MCSV);
							break;
						case 3:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.2.4");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.2.4", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.2.4", TranslationTable.MCSV);
							break;
						case 4:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.2.5");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.2.5", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.2.5", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 2:
				for (int i = 0; i < 7; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.3.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.3.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.3.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.3.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.3.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.3.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.3.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.3.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.3.3", TranslationTable.MCSV);
							break;
						case 3:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.3.4");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.3.4", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.3.4", TranslationTable.MCSV);
							break;
						case 4:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.3.5");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.3.5", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.3.5", TranslationTable.MCSV);
							break;
						case 5:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.3.6");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.3.6", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.3.6", TranslationTable.MCSV);
							break;
						case 6:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.3.7");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.3.7", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.3.7", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 3:
				for (int i = 0; i < 4; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.4.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.4.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.4.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.4.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.4.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.4.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.4.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.4.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.4.3", TranslationTable.MCSV);
							break;
						case 3:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.4.4");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.4.4", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.4.4", TranslationTable.MCSV);
							break;
						case 4:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.4.5");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.4.5", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.4.5", TranslationTable.MCSV);
							break;
						case 5:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("1.4.6");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_1.4.6", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_1.4.6", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			// Rows with keys "2.1.1" to "2.1.5"; contact-us row 2 builds this list on move-in.
			case 4:
				for (int i = 0; i < 5; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.1.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.1.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.1.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.1.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.1.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.1.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.1.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.1.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.1.3", TranslationTable.MCSV);
							break;
						case 3:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.1.4");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.1.4", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.1.4", TranslationTable.MCSV);
							break;
						case 4:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.1.5");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.1.5", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.1.5", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 5:
				for (int i = 0; i < 3; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.2.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.2.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.2.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.2.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.2.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.2.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.2.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.2.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.2.3", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 6:
				for (int i = 0; i < 3; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_gameguide";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.3.1");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.3.1", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.3.1", TranslationTable.MCSV);
							break;
						case 1:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.3.2");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.3.2", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.3.2", TranslationTable.MCSV);
							break;
						case 2:
							optionData.callback = GameTools.CreateCallback(delegate
							{
								GameInfoController.GetInstance().Init("2.3.3");
								MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(54);
								MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_GAMEINFO_TITLE_2.3.3", TranslationTable.MCSV);
							});
							optionData.text = LM.Text("LABEL_GAMEINFO_TITLE_2.3.3", TranslationTable.MCSV);
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
		}
		// The grid takes the new list and redraws, as in the depth-1 list.
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, optionDataList);
		VerticalGridController.GetInstance().gridView.Refresh(false);
	}
	//Sub Page Depth 1
	public void ShowContactUsDepth1(int caseNo)
	{
		// Builds the contact-us topic list for caseNo. 0 has 5 StoneQuery rows, 1 has 8
		// AccountQuery rows, 2 has 1 BanACQuery row, 3 has 2 RewardQuery rows, and 4 and 5 have 8
		// OtherQuery rows each. Rows start ContactUsController with their key and type and shift
		// to content 49. Any other caseNo gives an empty grid.
		List<OptionData> optionDataList = new List<OptionData>();
		switch (caseNo)
		{
			case 0:
				for (int i = 0; i < 5; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_contactus";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									// ContactUsController is initialised before the shift, and the
									// title is written to nextMCO after it, the same order as the
									// game-info rows.
									ContactUsController.GetInstance().Init("1.1", ContactUsType.StoneQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_1.1", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_1.1", TranslationTable.MCSV);
							}
							break;
						case 1:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("1.2", ContactUsType.StoneQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_1.2", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_1.2", TranslationTable.MCSV);
							}
							break;
						case 2:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("1.3", ContactUsType.StoneQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_1.3", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_1.3", TranslationTable.MCSV);
							}
							break;
						case 3:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("1.4", ContactUsType.StoneQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_1.4", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_1.4", TranslationTable.MCSV);
							}
							break;
						case 4:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("1.5", ContactUsType.StoneQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_1.5", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_1.5", TranslationTable.MCSV);
							}
							break;
                        case 5:
                            {
                                optionData.callback = GameTools.CreateCallback(delegate
                                {
                                    ContactUsController.GetInstance().Init("1.6", ContactUsType.StoneQuery);
                                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
                                    MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_1.6", TranslationTable.MCSV);
                                });
                                optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_1.6", TranslationTable.MCSV);
                            }
                            break;
                        case 6:
                            {
                                optionData.callback = GameTools.CreateCallback(delegate
                                {
                                    ContactUsController.GetInstance().Init("1.7", ContactUsType.StoneQuery);
                                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
                                    MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_1.7", TranslationTable.MCSV);
                                });
                                optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_1.7", TranslationTable.MCSV);
                            }
                            break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 1:
				for (int i = 0; i < 8; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_contactus";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									// Account topics use keys "2.1" to "2.8" with AccountQuery.
									ContactUsController.GetInstance().Init("2.1", ContactUsType.AccountQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_2.1", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_2.1", TranslationTable.MCSV);
							}
							break;
						case 1:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("2.2", ContactUsType.AccountQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_2.2", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_2.2", TranslationTable.MCSV);
							}
							break;
						case 2:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("2.3", ContactUsType.AccountQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_2.3", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_2.3", TranslationTable.MCSV);
							}
							break;
						case 3:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("2.4", ContactUsType.AccountQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_2.4", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_2.4", TranslationTable.MCSV);
							}
							break;
						case 4:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("2.5", ContactUsType.AccountQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_2.5", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_2.5", TranslationTable.MCSV);
							}
							break;
						case 5:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("2.6", ContactUsType.AccountQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_2.6", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_2.6", TranslationTable.MCSV);
							}
							break;
						case 6:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("2.7", ContactUsType.AccountQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_2.7", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_2.7", TranslationTable.MCSV);
							}
							break;
						case 7:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("2.8", ContactUsType.AccountQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_2.8", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_2.8", TranslationTable.MCSV);
							}
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 2:
				for (int i = 0; i < 1; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_contactus";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("3.1", ContactUsType.BanACQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_3.1", TranslationTable.MCSV);
							}
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 3:
				for (int i = 0; i < 2; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_contactus";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									// Reward topics start at key "4.1" with RewardQuery.
									ContactUsController.GetInstance().Init("4.1", ContactUsType.RewardQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_4.1", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_4.1", TranslationTable.MCSV);
							}
							break;
						case 1:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("4.2", ContactUsType.RewardQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_4.2", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_4.2", TranslationTable.MCSV);
							}
							break;
                        case 2:
                            {
                                optionData.callback = GameTools.CreateCallback(delegate
                                {
                                    ContactUsController.GetInstance().Init("4.3", ContactUsType.RewardQuery);
                                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
                                    MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_4.3", TranslationTable.MCSV);
                                });
                                optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_4.3", TranslationTable.MCSV);
                            }
                            break;
                        case 3:
                            {
                                optionData.callback = GameTools.CreateCallback(delegate
                                {
                                    ContactUsController.GetInstance().Init("4.4", ContactUsType.RewardQuery);
                                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
                                    MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_4.4", TranslationTable.MCSV);
                                });
                                optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_4.4", TranslationTable.MCSV);
                            }
                            break;
                        case 4:
                            {
                                optionData.callback = GameTools.CreateCallback(delegate
                                {
                                    ContactUsController.GetInstance().Init("4.5", ContactUsType.RewardQuery);
                                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
                                    MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_4.5", TranslationTable.MCSV);
                                });
                                optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_4.5", TranslationTable.MCSV);
                            }
                            break;
                        case 5:
                            {
                                optionData.callback = GameTools.CreateCallback(delegate
                                {
                                    ContactUsController.GetInstance().Init("4.6", ContactUsType.RewardQuery);
                                    MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
                                    MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_4.6", TranslationTable.MCSV);
                                });
                                optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_4.6", TranslationTable.MCSV);
                            }
                            break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 4:
				for (int i = 0; i < 8; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_contactus";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							{
                                optionData.callback = GameTools.CreateCallback(delegate
								{
									// Both caseNo 4 ("5.x" keys) and caseNo 5 ("6.x" keys) use
									// OtherQuery; only the key and title tell them apart.
									ContactUsController.GetInstance().Init("5.1", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_5.1", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_5.1", TranslationTable.MCSV);
							}
							break;
						case 1:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("5.2", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_5.2", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_5.2", TranslationTable.MCSV);
							}
							break;
						case 2:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("5.3", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_5.3", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_5.3", TranslationTable.MCSV);
							}
							break;
						case 3:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("5.4", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_5.4", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_5.4", TranslationTable.MCSV);
							}
							break;
						case 4:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("5.5", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_5.5", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_5.5", TranslationTable.MCSV);
							}
							break;
						case 5:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("5.6", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_5.6", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_5.6", TranslationTable.MCSV);
							}
							break;
						case 6:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("5.7", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_5.7", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_5.7", TranslationTable.MCSV);
							}
							break;
						case 7:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("5.8", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_5.8", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_5.8", TranslationTable.MCSV);
							}
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
			case 5:
				for (int i = 0; i < 8; i++)
				{
					OptionData optionData = new OptionData();
					optionData.optionDataType = OptionDataType.Special;
					optionData.isSpecialView = true;
					optionData.specialSpriteName = "icon_contactus";
					optionData.isWithIcon = false;
					switch (i)
					{
						case 0:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("6.1", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_6.1", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_6.1", TranslationTable.MCSV);
							}
							break;
						case 1:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("6.2", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_6.2", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_6.2", TranslationTable.MCSV);
							}
							break;
						case 2:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("6.3", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_6.3", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_6.3", TranslationTable.MCSV);
							}
							break;
						case 3:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("6.4", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_6.4", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_6.4", TranslationTable.MCSV);
							}
							break;
						case 4:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("6.5", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_6.5", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_6.5", TranslationTable.MCSV);
							}
							break;
						case 5:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("6.6", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_6.6", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_6.6", TranslationTable.MCSV);
							}
							break;
						case 6:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("6.7", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_6.7", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_6.7", TranslationTable.MCSV);
							}
							break;
						case 7:
							{
								optionData.callback = GameTools.CreateCallback(delegate
								{
									ContactUsController.GetInstance().Init("6.8", ContactUsType.OtherQuery);
									MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(49);
									MenuSceneSingleton<MenuController>.GetInstance().nextMCO.title = LM.Text("LABEL_CONTACT_US_TITLE_6.8", TranslationTable.MCSV);
								});
								optionData.text = LM.Text("LABEL_CONTACT_US_TITLE_6.8", TranslationTable.MCSV);
							}
							break;
					}
					optionDataList.Add(optionData);
				}
				break;
		}
		// The grid takes the list built above and redraws.
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, optionDataList);
		VerticalGridController.GetInstance().gridView.Refresh(false);
	}

	//Sub Page Depth 2
	public void ShowSubContactUsDepth2(int caseNo)
	{
		List<OptionData> optionDataList = new List<OptionData>();
		switch (caseNo)
		{
			case 0:
				break;
			case 1:
				break;
			case 2:
				break;
		}
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, optionDataList);
		VerticalGridController.GetInstance().gridView.Refresh(false);
	}
}
