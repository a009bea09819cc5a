/*
 * Drives page-to-page navigation in the menu scene. ShiftMiddleContent and BackAction choose the
 * next page object and start a coroutine. That coroutine hides the current page and waits for its
 * grid to slide out, then hands off through MoveInViewPart2 and MoveInViewPart3, which record
 * history, show the new page and slide its grid in. _MoveInFinish clears the moving flag and
 * starts any page requested in the meantime. Some pages resume a part themselves after a server
 * call, so those parts are public and check _isMoving. Start picks the first page from the game
 * state, and the remaining helpers handle battle results, the mask, web views and team cost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MH;

public class MenuController : MenuSceneSingleton<MenuController>
{
	public class State
	{
		public const MenuState MENU = MenuState.MENU;
		public const MenuState FLOOR_MAP = MenuState.FLOOR_MAP;
	}

	public class MiddleBackgroundType
	{
		public const int GetCard = (int)MenuContent.DrawCard1;
	}

	public UIRoot uiroot;
	public UIWidget container;
	public UIWidget topBar;
	public UIWidget bottomBar;
	public ParticleSystem psBubbleHolder;
	public UIWidget gridViewCover;
	public UIWidget moveViewBlock;
	public UIWidget mask;
	public GameObject tutorialHolder;
	public GameObject titleMenu;
	public UILabel titleLabel;
	public UILabel functionButtonLabel;
	public UILabel noContentLabel;
	public SimpleButton guiderButton;
	public GameObject goTopPanelHolder;
	public GameObject goMiddleHolder;
	public GameObject goBottomHolder;
	public GameObject goWorldMapCardButton;
	public GameObject goBattleResult;
	public BattleResultController battleResultController;
	public EventBannerRoot eventBanner;

	/// <summary>
	/// These atlases are keyed by sprite sheet number. _LoadMonsterIcons fills them for every sheet
	/// up to the one holding the highest monster or floor icon id.
	/// </summary>
	public Dictionary<int, UIAtlas> listViewMonsterIconDic = new Dictionary<int, UIAtlas>();
	public Dictionary<int, UIAtlas> longMonsterIconDic = new Dictionary<int, UIAtlas>();
	public Dictionary<int, UIAtlas> floorViewMonsterIconDic = new Dictionary<int, UIAtlas>();
	public List<int> kingBossIDList = new List<int>();

	/// <summary>
	/// This is the height left for the middle content after the status bar, top bar and bottom bar
	/// are taken off. Start sets it once.
	/// </summary>
	public float remainHeight;
	public float topBoundHeight;
	public bool isTutorial;
	public bool isStatusBarShow;
	public bool isStageDisplayReady;
	public float timestampIntoMenu;
	/// <summary>
	/// The state starts as MENU. It becomes Animation while a transition runs and is recomputed in
	/// _MoveInFinish.
	/// </summary>
	public MenuState currrentState = State.MENU;

	/// <summary>
	/// Start is the value before any page has been shown. MoveInViewPart3 keeps this field equal to
	/// currentMCO.content.
	/// </summary>
	public MenuContent currentView = MenuContent.Start;
	public MenuContentObject nextMCO;
	public MenuContentObject currentMCO;
	public MenuContentObject lastMCO;

	/// <summary>
	/// This is the back stack of page objects. MoveInViewPart3 pushes the outgoing page on a
	/// forward move, BackAction pops from the end, and reaching Quest1 empties it.
	/// </summary>
	private List<MenuContentObject> _mcoRecordList = new List<MenuContentObject>();
	/// <summary>
	/// This flag is true from the start of _MoveOutCurrentView until _MoveInFinish. While it is
	/// set, page requests wait in _pendingContent and back presses are ignored.
	/// </summary>
	private bool _isMoving;
	private bool _isBack;
	/// <summary>
	/// When set, both page shifts and back presses are dropped rather than queued.
	/// </summary>
	private bool _isBlocked;
	private bool _isBackBlocked;
	/// <summary>
	/// A value of -1 means nothing is pending. Each request made during a transition overwrites the
	/// previous one, so only the latest is kept.
	/// </summary>
	private int _pendingContent = -1;
	/// <summary>
	/// This limits the home page's dialog and event banner check to its first showing for this
	/// controller.
	/// </summary>
	private bool _isHomeShown;

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void Start()
	{
		timestampIntoMenu = Time.time;
		_LoadMonsterIcons();
		isStatusBarShow = YPData.setting != null && YPData.setting.isShowStatusBar;
		// The status bar's height is reserved at the top only when the setting says the bar is
		// shown. Missing settings count as hidden.
		topBoundHeight = isStatusBarShow ? GameTools.GetStatusBarHeight() : 0f;
		remainHeight = container.height - topBoundHeight - topBar.height - bottomBar.height;
		// A win, or a loss or quit on a cycle floor, goes to Result2. Any other loss or quit goes
		// to MenuSceneState.Floor, which has Quest3's value. Every other state goes to the home
		// page.
		bool isBattleOver = YPData.gameState == GameState.LoseBattle || YPData.gameState == GameState.QuitBattle;
		if (YPData.gameState == GameState.WinBattle || (isBattleOver && YPData.IsCycleFloor()))
		{
			// in before the floor's reply: the result's card buttons read the page
			ShiftMiddleContent((int)MenuContent.Result2);
			GameManager.GetInstance().EndGoToMainMenuTransition();
		}
		else if (isBattleOver)
		{
			ShiftMiddleContent((int)MenuSceneState.Floor);
		}
		else
		{
			EnterMainMenu();
		}
	}

	/// <summary>
	/// The highest id starts at 0 and grows with every monster id and floor icon id. Every sheet
	/// from 0 up to that id's sheet is then loaded, so each known icon id has its atlas.
	/// </summary>
	void _LoadMonsterIcons()
	{
		int last = 0;
		foreach (int monsterId in MonsterDB.monsterIdList)
			last = Mathf.Max(last, monsterId);
		foreach (FloorData floor in YPData.floors.floorDic.Values)
			last = Mathf.Max(last, floor.monsterIconId);
		// For each sheet, three local atlases load synchronously into the dictionaries, and a
		// ResourcesManager coroutine is started on this behaviour.
		for (int sheet = 0; sheet <= GameMaths.GetMonsterSpriteSheetId(last); sheet++)
		{
			listViewMonsterIconDic[sheet] = Resources.Load<UIAtlas>("MonsterIcons/ListView/MonsterIcon" + sheet);
			longMonsterIconDic[sheet] = Resources.Load<UIAtlas>("MonsterIcons/Long/MonsterIcon" + sheet);
			floorViewMonsterIconDic[sheet] = Resources.Load<UIAtlas>("MonsterIcons/FloorView/MonsterIcon" + sheet);
			StartCoroutine(ResourcesManager.GetInstance().LoadMonsterIconAtlasToDic(sheet));
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void ShiftMiddleContent(MenuContent content)
	{
		ShiftMiddleContent((int)content);
	}

	/// <summary>
	/// A blocked request is dropped, and a request made during a transition is queued for
	/// _MoveInFinish. For example, if Social8 and then MailBox are requested during one transition,
	/// only MailBox runs afterwards.
	/// </summary>
	public void ShiftMiddleContent(int contentId)
	{
		if (_isBlocked)
		{
			return;
		}
		if (_isMoving)
		{
			_pendingContent = contentId;
			return;
		}
		// A false _isBack makes MoveInViewPart3 record the current page in the history.
		_isBack = false;
		nextMCO = _CreateMCO((MenuContent)contentId);
		StartCoroutine(_MoveOutCurrentView());
	}

	/// <summary>
	/// isForce overrides only SetBackCommandBlocking; a running transition or BlockMenuController
	/// still stops the back press. With an empty history it goes home, unless the home page is
	/// already showing.
	/// </summary>
	public void BackAction(bool isForce)
	{
		if (_isMoving || _isBlocked || (_isBackBlocked && !isForce))
		{
			return;
		}
		if (_mcoRecordList.Count == 0)
		{
			if (currentView != MenuContent.Quest1)
			{
				EnterMainMenu();
			}
			return;
		}
		_isBack = true;
		// The popped object is reused as it is, so it keeps the title and sort settings it was
		// built with.
		nextMCO = _mcoRecordList[_mcoRecordList.Count - 1];
		_mcoRecordList.RemoveAt(_mcoRecordList.Count - 1);
		StartCoroutine(_MoveOutCurrentView());
	}

	/// <summary>
	/// StopAllCoroutines ends any transition in progress, and the flags are cleared so that the
	/// shift to Quest1 is neither queued nor dropped. The history is cleared because home is the
	/// root page.
	/// </summary>
	public void EnterMainMenu()
	{
		StopAllCoroutines();
		_isMoving = false;
		_isBlocked = false;
		ClearMCORecordList();
		ShiftMiddleContent((int)MenuContent.Quest1);
	}

	public void ClearMCORecordList()
	{
		_mcoRecordList.Clear();
	}

	IEnumerator _MoveOutCurrentView()
	{
		_isMoving = true;
		currrentState = MenuState.Animation;
		moveViewBlock.gameObject.SetActive(true);
		// the caller sets nextMCO's title and moveInAction meanwhile
		yield return null;
		if (currentMCO != null)
		{
			_PageHide(currentMCO.content);
			// A page with a grid waits for the grid's Out move to call back. A page without one
			// waits a fixed MenuTransitionMoveOut time.
			GridControllerBase grid = _GridOf(currentMCO);
			if (grid != null)
			{
				bool done = false;
				grid.Move(InOrOut.Out, GameTools.CreateCallback(() => done = true));
				while (!done)
				{
					yield return null;
				}
			}
			else
			{
				yield return new WaitForSeconds(AnimationTime.MenuTransitionMoveOut);
			}
			_PageOutDone(currentMCO.content);
			// Leaving the coroutine here keeps _isMoving set and the block widget shown until
			// MoveInViewPart2 is called from elsewhere.
			if (_PageOutAPI(currentMCO.content))
			{
				yield break;
			}
		}
		// With no current page, as on first entry, the move goes straight to the move-in.
		MoveInViewPart2();
	}

	/// <summary>
	/// The guard makes a call outside a transition, or one with no page waiting, do nothing.
	/// </summary>
	public void MoveInViewPart2()
	{
		if (!_isMoving || nextMCO == null)
		{
			return;
		}
		if (!_PageInAPI(nextMCO.content))
		{
			MoveInViewPart3();
		}
	}

	public void MoveInViewPart3()
	{
		if (!_isMoving || nextMCO == null)
		{
			return;
		}
		// a page shown again is not recorded twice; the result's page is not gone back to
		bool isOtherPage = currentMCO != null && currentMCO.content != MenuContent.Result2 && (currentMCO.content != nextMCO.content
			|| (nextMCO.content == MenuContent.Inventory3 && MenuSceneSingleton<InventoryController>.GetInstance().selectedMatIndex >= 0));
		// For example, Inventory1 to Inventory3 records Inventory1. Inventory3 to Inventory3
		// records only while a material index is selected. Leaving Result2 records nothing, and a
		// back move never records.
		if (!_isBack && isOtherPage && nextMCO.content != MenuContent.Quest1)
		{
			_mcoRecordList.Add(currentMCO);
		}
		// Going home resets the history, so a back press from home never returns to an earlier
		// page.
		if (nextMCO.content == MenuContent.Quest1)
		{
			_mcoRecordList.Clear();
		}
		// lastMCO lets _PageShow tell an Inventory3 page reshown from Inventory3 apart from a
		// fresh entry.
		lastMCO = currentMCO;
		currentMCO = nextMCO;
		currentView = currentMCO.content;
		if (titleLabel != null)
		{
			titleLabel.text = currentMCO.title;
		}
		SetNoContentDialog(false, string.Empty);
		_PageShow(currentMCO.content);
		// moveInAction runs after _PageShow and before the grid refresh and In move.
		if (currentMCO.moveInAction != null)
		{
			currentMCO.moveInAction.SendCallback();
		}
		GridControllerBase grid = _GridOf(currentMCO);
		// Card grids refresh themselves. Other grids refresh their view and are told whether the
		// sort can change.
		if (grid != null && currentMCO.type == ViewType.CardGrid)
		{
			grid.Refresh();
		}
		else if (grid != null)
		{
			grid.gridView.Refresh(currentMCO.couldChangeSort);
		}
		// _MoveInFinish runs when the grid's In move reports that it is done, or at once when the
		// page has no grid.
		if (grid != null)
		{
			grid.Move(InOrOut.In, GameTools.CreateCallback(_MoveInFinish));
		}
		else
		{
			_MoveInFinish();
		}
		UpdateGridViewCover();
	}

	void _MoveInFinish()
	{
		_isMoving = false;
		_isBack = false;
		moveViewBlock.gameObject.SetActive(false);
		// Quest2, Quest3 and the event zone count as the floor map; every other page counts as
		// menu.
		currrentState = currentView == MenuContent.Quest2 || currentView == MenuContent.Quest3 || (int)currentView == ArthurEventZone ? State.FLOOR_MAP : State.MENU;
		MissionMessageManager missions = MissionMessageManager.GetInstance();
		if (missions != null && missions.CanShowMessage(currentView))
		{
			missions.ShowMessage();
		}
		// The slot is reset before shifting, so each pending request runs only once. _isMoving is
		// already false here, so the shift starts at once.
		if (_pendingContent >= 0)
		{
			int content = _pendingContent;
			_pendingContent = -1;
			ShiftMiddleContent(content);
		}
	}

	/// <summary>
	/// This value is beyond the last MenuContent member (55), so it is matched by int comparisons
	/// instead of switch cases.
	/// </summary>
	const int ArthurEventZone = 56;

	/// <summary>
	/// The defaults are a plain Grid view with no grid, no sort change, CreatedTime order and an
	/// empty title. Each case overrides what its page needs, and unlisted pages keep every default.
	/// </summary>
	MenuContentObject _CreateMCO(MenuContent content)
	{
		ViewType type = ViewType.Grid;
		bool hasGrid = false;
		bool sort = false;
		SortType sortType = SortType.CreatedTime;
		string title = string.Empty;
		switch (content)
		{
		case MenuContent.Team1: title = "LABEL_EDITTEAM"; break;
		case MenuContent.Team2:
		case MenuContent.Team3: title = "LABEL_EDITTEAM"; type = ViewType.CardGrid; hasGrid = sort = true; break;
		case MenuContent.Inventory1:
		case MenuContent.ChangeHelper: title = "LABEL_TOINVENTORY"; type = ViewType.CardGrid; hasGrid = sort = true; break;
		case MenuContent.Inventory3: title = "LABEL_ENHANCEMENT"; type = ViewType.CardGrid; hasGrid = sort = true; break;
		case MenuContent.Inventory4: title = "LABEL_EVOLUTION"; break;
		case MenuContent.Inventory7: title = "LABEL_SELL"; type = ViewType.CardGrid; hasGrid = sort = true; break;
		case MenuContent.Inventory8: title = "LABEL_BESTIARY"; type = ViewType.CardGrid; hasGrid = true; sortType = SortType.MonsterId; break;
		case MenuContent.Inventory9: title = "LABEL_AMPLIFY"; type = ViewType.CardGrid; hasGrid = sort = true; break;
		case MenuContent.Quest2:
		case MenuContent.Quest3:
		// Quest2 shows the world map without a grid, while Quest3 and Quest7 use one.
		case MenuContent.Quest7: type = ViewType.WorldMap; hasGrid = content != MenuContent.Quest2; break;
		case MenuContent.Quest4: title = "LABEL_FRIEND"; hasGrid = sort = true; sortType = SortType.LoginTime; break;
		case MenuContent.Quest5: title = "LABEL_READYBATTLE"; break;
		case MenuContent.Social4: title = "LABEL_FRIEND"; hasGrid = true; break;
		case MenuContent.Social8: title = "LABEL_FRIEND_LIST"; hasGrid = sort = true; sortType = SortType.LoginTime; break;
		case MenuContent.Social9: title = "LABEL_FRIEND_CONFIRM"; hasGrid = true; sortType = SortType.LoginTime; break;
		case MenuContent.FriendRequest: title = "LABEL_FDREQUEST"; break;
		case MenuContent.MailBox: title = "LABEL_MAILBOX"; hasGrid = true; sortType = SortType.MailSendTime; break;
		case MenuContent.RewardPage: title = "LABEL_REWARD"; hasGrid = true; break;
		case MenuContent.SettingMenu1: title = "LABEL_G_SETTING"; hasGrid = true; break;
		case MenuContent.SettingMenu2: title = "LABEL_SETTING"; break;
		case MenuContent.Social6: title = "LABEL_CNGLANG"; hasGrid = true; break;
		case MenuContent.Social12: title = "LABEL_SOCIALWEB"; hasGrid = true; break;
		case MenuContent.GameInfo: title = "LABEL_GAMEINFO"; hasGrid = true; break;
		case MenuContent.ContactUs: title = "LABEL_CONTACTUS"; hasGrid = true; break;
		case MenuContent._subInfoDepth1: hasGrid = true; break;
		case MenuContent.Shop2: title = "LABEL_BUY_STONE"; hasGrid = true; break;
		case MenuContent.Credits: title = "LABEL_CREDITS"; break;
		case MenuContent.Social11: title = "LABEL_ACINFO"; break;
		case MenuContent.Social13: title = "LABEL_FRIENDINFO"; break;
		}
		// The event zone has no case, so its world-map view type is set here. Quest7 already has
		// that type from its case.
		if (content == MenuContent.Quest7 || (int)content == ArthurEventZone)
		{
			type = ViewType.WorldMap;
		}
		if (sort)
		{
			// Only sortable pages read a saved order, keyed by the page name, such as
			// "Inventory1.Sort". The case's sortType is the fallback when nothing is saved.
			sortType = (SortType)MPlayerPrefs.LoadPref<int>(content.ToString() + ".Sort", (int)sortType);
		}
		// Titles are translation keys, and an empty key stays empty without a lookup.
		return new MenuContentObject(content, type, title.Length > 0 ? LM.Text(title, TranslationTable.MCSV) : title, hasGrid, sort, sortType);
	}

	/// <summary>
	/// A page without a grid gets null. CardGrid pages share the card grid singleton, and every
	/// other gridded page uses the vertical grid singleton.
	/// </summary>
	GridControllerBase _GridOf(MenuContentObject mco)
	{
		if (!mco.isHasScrollBar)
		{
			return null;
		}
		if (mco.type == ViewType.CardGrid)
		{
			return CardGridController.GetInstance();
		}
		return VerticalGridController.GetInstance();
	}

	/// <summary>
	/// Runs each page's own setup call. Several page controllers are fetched before the switch even
	/// when the chosen case uses none of them.
	/// </summary>
	void _PageShow(MenuContent content)
	{
		TeamEditController team = MenuSceneSingleton<TeamEditController>.GetInstance();
		InventoryController inventory = MenuSceneSingleton<InventoryController>.GetInstance();
		SocialController social = MenuSceneSingleton<SocialController>.GetInstance();
		WorldMapController worldMap = MenuSceneSingleton<WorldMapController>.GetInstance();
		switch (content)
		{
		case MenuContent.Quest1:
			MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
			MenuSceneSingleton<MenuMainController>.GetInstance().ChangeHelperButton();
			if (!_isHomeShown)
			{
				_isHomeShown = true;
				MenuSceneSingleton<MenuMainController>.GetInstance().InvokeShowDialog();
				eventBanner.CheckEvent();
			}
			goTopPanelHolder.SetActive(true);
			if (BaseSingleton<MarqueeMessage>.GetInstance() != null && !BaseSingleton<MarqueeMessage>.GetInstance().isShow)
			{
				BaseSingleton<MarqueeMessage>.GetInstance().ShowMessage();
			}
			break;
		case MenuContent.Team1:
			team.LoadTeamEdit();
			team.StartCoroutine(team.Page1Move(InOrOut.In));
			break;
		case MenuContent.Team2: team.LoadTeamEdit2(); break;
		case MenuContent.Team3: team.LoadChangeMember(); break;
		case MenuContent.Inventory1: inventory.ShowInventory(); break;
		case MenuContent.ChangeHelper: MenuSceneSingleton<MenuMainController>.GetInstance().ShowChangeHelper(); break;
		// Inventory3 has three entries. With a material index selected, it shows single selection.
		// Reshown right after Inventory3, it rebuilds the grid and bottom bar. Otherwise it shows
		// the full upgrade selection.
		case MenuContent.Inventory3:
			if (inventory.selectedMatIndex >= 0)
				inventory.ShowSingleUpgradeSelection();
			else if (lastMCO != null && lastMCO.content == MenuContent.Inventory3)
			{
				inventory.InitUpgradeGridView();
				inventory.SetBottomBarContent();
			}
			else
				inventory.ShowUpgradeSelection();
			break;
		case MenuContent.Inventory4: inventory.LoadEvolMonsterPage(); break;
		case MenuContent.Inventory7: inventory.ShowSellCardView(); break;
		case MenuContent.Inventory8: inventory.ShowHandbook(); break;
		case MenuContent.Inventory9: inventory.ShowAmplify(); break;
		case MenuContent.Quest2: worldMap.ShowWorldMap(); break;
		case MenuContent.Quest3:
		case MenuContent.Quest7: worldMap.ShowFloorList(); break;
		case MenuContent.Quest4: worldMap.ShowHelperList(); break;
		case MenuContent.Quest5:
			team.LoadTeamEdit();
			worldMap.ShowBattlePreview();
			break;
		case MenuContent.Social1: social.ShowSocialPage(); break;
		case MenuContent.Social4: social.ShowFriendView(); break;
		case MenuContent.Social8: social.ShowFriendListView(); break;
		case MenuContent.Social9: social.ShowFriendConfirmList(); break;
		case MenuContent.FriendRequest: _ShowUidSearch(); break;
		case MenuContent.MailBox: social.ShowMailList(); break;
		case MenuContent.RewardPage: social.ShowGetRewardPage(); break;
		case MenuContent.SettingMenu1: MenuSceneSingleton<SettingMenuController>.GetInstance().ShowSettingMenuPage(); break;
		case MenuContent.SettingMenu2: DialogManager.GetInstance().ShowSettingsDialog(); break;
		case MenuContent.Social6: social.ShowChangeLanguage(); break;
		case MenuContent.Social12: social.ShowURLWalkthroughView(); break;
		case MenuContent.GameInfo: social.ShowMainGameInfoView(); break;
		case MenuContent.ContactUs: social.ShowMainContactUsView(); break;
		case MenuContent.Social11: MenuSceneSingleton<UserProfolioController>.GetInstance().ShowUserProfolio(); break;
		case MenuContent.Social13: FriendShowcase.GetInstance().moveInAction(); break;
		case MenuContent.DrawCard1:
		case MenuContent.DrawCard2: MenuSceneSingleton<ShopController>.GetInstance().InitSummonPageData(); break;
		case MenuContent.Shop2: MenuSceneSingleton<ShopController>.GetInstance().ShowDiamondShop(); break;
		default:
			// The event zone has no enum member, so it is matched in the default branch.
			if ((int)content == ArthurEventZone)
				worldMap.eventArthur.MoveIn();
			break;
		}
	}

	/// <summary>
	/// This runs while currentMCO is still the outgoing page and nextMCO is already set, so cases
	/// can depend on where the move goes.
	/// </summary>
	void _PageHide(MenuContent content)
	{
		TeamEditController team = MenuSceneSingleton<TeamEditController>.GetInstance();
		InventoryController inventory = MenuSceneSingleton<InventoryController>.GetInstance();
		SocialController social = MenuSceneSingleton<SocialController>.GetInstance();
		switch (content)
		{
		case MenuContent.Quest1: goTopPanelHolder.SetActive(false); break;
		case MenuContent.Team1:
			team.Page1MoveOut();
			team.TeamEdit1ReturnObject();
			team.RemoveEmptyTeam();
			break;
		case MenuContent.Team2:
		case MenuContent.Team3: team.RemoveEmptyTeam(); break;
		case MenuContent.Inventory1: inventory.isInventory1Show = false; break;
		// Leaving Inventory3 for another page moves the upgrade page out. A back move, or any move
		// to another page, clears the selected material. A forward Inventory3-to-Inventory3 move
		// keeps it, so MoveInViewPart3 and _PageShow can see it.
		case MenuContent.Inventory3:
			if (nextMCO.content != MenuContent.Inventory3)
				inventory.MoveOutUpgradeMonsterPage();
			if (_isBack || nextMCO.content != MenuContent.Inventory3)
				inventory.selectedMatIndex = -1;
			break;
		case MenuContent.Inventory4:
			inventory.MoveOutEvolMonsterPage();
			inventory.MoveOutEvolMonsterPage2();
			break;
		case MenuContent.Quest2:
		case MenuContent.Quest3:
		case MenuContent.Quest7: MenuSceneSingleton<WorldMapController>.GetInstance().HideWorldMap(); break;
		case MenuContent.Quest5:
			MenuSceneSingleton<WorldMapController>.GetInstance().HideWorldMap();
			team.RemoveEmptyTeam();
			break;
		case MenuContent.Social1: social.QuitSocialPage(); break;
		case MenuContent.MailBox: social.CloseMailList(); break;
		case MenuContent.Social11: MenuSceneSingleton<UserProfolioController>.GetInstance().CloseUserProfolio(); break;
		case MenuContent.Social13: FriendShowcase.GetInstance().moveOutAction(); break;
		case MenuContent.DrawCard1:
		case MenuContent.DrawCard2: MenuSceneSingleton<ShopController>.GetInstance().HideUI(); break;
		default:
			if ((int)content == ArthurEventZone)
				MenuSceneSingleton<WorldMapController>.GetInstance().eventArthur.MoveOut();
			break;
		}
	}

	/// <summary>
	/// Runs after the out move has finished and before any page API call.
	/// </summary>
	void _PageOutDone(MenuContent content)
	{
		switch (content)
		{
		case MenuContent.Social1: MenuSceneSingleton<SocialController>.GetInstance().QuitSocialPageCompleted(); break;
		case MenuContent.RewardPage: MenuSceneSingleton<SocialController>.GetInstance().MoveOutRewardPageCompleted(); break;
		case MenuContent.ChangeHelper: MenuSceneSingleton<MenuMainController>.GetInstance().MoveOutChangeHelperCompleted(); break;
		}
	}

	// true: the page calls MoveInViewPart2 itself
	bool _PageOutAPI(MenuContent content)
	{
		// The team pages and Quest5 sync the team, and two inventory pages make their own calls.
		// Each of them resumes the transition later.
		switch (content)
		{
		case MenuContent.Team1:
		case MenuContent.Team2:
		case MenuContent.Team3:
		case MenuContent.Quest5:
			MenuSceneSingleton<TeamEditController>.GetInstance().SyncTeamToServer();
			return true;
		case MenuContent.Inventory1:
			MenuSceneSingleton<InventoryController>.GetInstance().MoveOutInventoryAPI();
			return true;
		case MenuContent.Inventory4:
			MenuSceneSingleton<InventoryController>.GetInstance().EvolAPI();
			return true;
		}
		return false;
	}

	// true: the page calls MoveInViewPart3 itself
	bool _PageInAPI(MenuContent content)
	{
		SocialController social = MenuSceneSingleton<SocialController>.GetInstance();
		// Pages that load data first stop here, and every other page goes straight on to part 3.
		switch (content)
		{
		case MenuContent.Quest4: MenuSceneSingleton<WorldMapController>.GetInstance().ChooseHelperAPI(); return true;
		case MenuContent.Social8: social.ShowFriendListViewAPI(); return true;
		case MenuContent.Social9: social.ShowFriendConfirmListAPI(); return true;
		case MenuContent.MailBox: social.GetMailListAPI(); return true;
		case MenuContent.RewardPage: social.GetRewardListAPI(); return true;
		case MenuContent.Social12: social.URLWalkthroughPageAPI(); return true;
		case MenuContent.Social11: MenuSceneSingleton<UserProfolioController>.GetInstance().GetUserProfolioDataAPI(); return true;
		case MenuContent.Social13: FriendShowcase.GetInstance().moveInAPI(); return true;
		}
		return false;
	}

	/// <summary>
	/// The dialog closes before the empty check, so an empty entry only closes it. A found user
	/// opens a friend request dialog, and a failed search shows a not-found message.
	/// </summary>
	void _ShowUidSearch()
	{
		DialogManager.GetInstance().ShowInputDialogTwoButtons(LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV), LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV), string.Empty, delegate(string uid)
		{
			DialogManager.GetInstance().CloseDialog();
			if (string.IsNullOrEmpty(uid))
			{
				return;
			}
			APICallHelper.UidSearch(uid, delegate(ReturnJSONData.UserSearchData data)
			{
				DialogManager.GetInstance().CustomFriendRequestDialog(data.name, data.level.ToString(), data.statusCaption, data.lastLogin.ToString(), new Card(data.helperCard), data.uid);
			}, delegate(ReturnJSONData.BaseData rtnData)
			{
				DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_FDREQUEST", TranslationTable.MCSV), LM.Text("LABEL_SEARCH_ID_NOT_EXIST", TranslationTable.MCSV), null);
				return true;
			});
		});
	}

	/// <summary>
	/// Even when everything is activated, the top panel appears only on the home page.
	/// </summary>
	public void MainContentSetActive(bool isActive)
	{
		goMiddleHolder.SetActive(isActive);
		goBottomHolder.SetActive(isActive);
		goTopPanelHolder.SetActive(isActive && currentView == MenuContent.Quest1);
	}

	/// <summary>
	/// The block widget stays up while a transition runs, even after unblocking.
	/// </summary>
	public void BlockMenuController(bool isBlock)
	{
		_isBlocked = isBlock;
		moveViewBlock.gameObject.SetActive(isBlock || _isMoving);
	}

	public void SetBackCommandBlocking(bool isBlock)
	{
		_isBackBlocked = isBlock;
	}

	public void UpdateGridViewCover()
	{
		gridViewCover.gameObject.SetActive(currentMCO != null && currentMCO.isHasScrollBar);
	}

	public void SetNoContentDialog(bool isShow, string text)
	{
		if (noContentLabel == null)
		{
			return;
		}
		noContentLabel.text = text;
		noContentLabel.gameObject.SetActive(isShow);
	}

	public void SetFunctionButtonString(string text)
	{
		if (functionButtonLabel != null)
		{
			functionButtonLabel.text = text;
		}
	}

	/// <summary>
	/// In fades the mask to opaque and leaves it active. Out fades it to clear and deactivates it
	/// after the same duration.
	/// </summary>
	public void MaskFade(InOrOut inOrOut)
	{
		mask.gameObject.SetActive(true);
		float to = inOrOut == InOrOut.In ? 1f : 0f;
		TweenAlpha.Begin(mask.gameObject, AnimationTime.MenuTransitionFadeOut, to);
		if (inOrOut == InOrOut.Out)
		{
			GameTools.DoAction(() => mask.gameObject.SetActive(false), AnimationTime.MenuTransitionFadeOut);
		}
	}

	/// <summary>
	/// Adds teamSize for each card in the current team that is still in the owned card dictionary
	/// and skips missing ids. For example, cards of size 10 and 15 against a maximum of 20 give 25,
	/// which is overcost.
	/// </summary>
	public bool CheckOvercost()
	{
		int cost = 0;
		foreach (int cardId in YPData.userData.currentTeam.Values)
		{
			if (YPData.userData.cardDic.ContainsKey(cardId))
			{
				cost += YPData.userData.cardDic[cardId].teamSize;
			}
		}
		return cost > YPData.userData.maxTeamSize;
	}

	/// <summary>
	/// Opens the system browser when the prefab or its WebViewRoot is missing, and in the second
	/// case destroys the new object first. An empty title shows the URL instead.
	/// </summary>
	public void OpenWebView(string url, string title = null, Action closeCallback = null)
	{
		GameObject prefab = Resources.Load<GameObject>("WebView/Web");
		if (prefab == null)
		{
			Application.OpenURL(url);
			return;
		}
		GameObject go = NGUITools.AddChild(uiroot.gameObject, prefab);
		WebViewRoot root = go.GetComponent<WebViewRoot>();
		if (root == null)
		{
			Destroy(go);
			Application.OpenURL(url);
			return;
		}
		root.Show(url, string.IsNullOrEmpty(title) ? url : title, closeCallback);
	}

	public void DummyShare()
	{
		Debug.Log("MenuController.DummyShare");
	}

	public void StartBattleResultAnimation()
	{
		goBattleResult.SetActive(true);
		battleResultController = goBattleResult.GetComponent<BattleResultController>();
		battleResultController.Init();
		battleResultController.resultRewardData = new ResultLootData();
		// The changed flag is read once before the call, so the same value is sent with the
		// request and checked in the reply to reset it.
		bool isSettingChanged = YPData.setting != null && YPData.setting.isChanged;
		APICallHelper.FloorComplete(YPData.curFloorData.floorId, YPData.curFloorData.floorHash, YPData.curTeamData, delegate(ReturnJSONData.FloorEndReturnData rtnData)
		{
			Restore.GetInstance().ClearFloor();
			if (isSettingChanged)
			{
				YPData.setting.isChanged = false;
			}
			battleResultController.resultRewardData.coin = rtnData.gainCoin;
			battleResultController.resultRewardData.exp = rtnData.gainExp;
			// A reply without card ids gives an empty list.
			battleResultController.resultRewardData.newCardIdList = new List<int>(rtnData.cardIds ?? new int[0]);
			battleResultController.LoadResult(rtnData);
			battleResultController.StartCoroutine(battleResultController.StartAnimation());
		}, isSettingChanged);
	}

	/// <summary>
	/// Stops the result's coroutines before hiding it, then shows the menu content again.
	/// </summary>
	public void RemoveBattleResult()
	{
		if (battleResultController != null)
		{
			battleResultController.StopAllCoroutines();
		}
		goBattleResult.SetActive(false);
		battleResultController = null;
		MainContentSetActive(true);
		// the result's clean-up that calls this stops with the result: the menu's textures come back here
		ResourcesManager.GetInstance().SwitchTextureReleaseBattle(true);
	}
}
