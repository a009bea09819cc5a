using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The menu scene as host builds it, a logged-in player (the server stand-in in-process), and frames driven until a screen
// has done what its button asked.
public class MenuRig : IDisposable
{
	public readonly List<string> errors = new List<string>();
	private readonly IDisposable _server;
	private readonly GameObject _boot;

	public MenuRig()
	{
		TestEngine.Fresh();
		_server = GameServer.Server.Start(new Uri(APIConfig.serverUrl).Port);
		// Hooked before the boot objects are built, so errors raised while building them are
		// caught too.
		Application.logMessageReceived += _OnLog;
		// what the boot scene leaves: the keeper of the lasting objects, the sound, the boot's prefabs, its dialog layer (until
		// the menu scene comes) and game manager (with the assistant), the game's data
		new GameObject("LogForDontDestroy").AddComponent<LogForDontDestroy>();
		AudioManager.GetInstance();
		Host.Scenes.LoadBootPrefabs();
		Host.Scenes.LoadDialogLayer(_boot = new GameObject("UI Root"));
		new GameObject("GameManager").AddComponent<GameManager>();
		// a floor cleared before the menu is built sends its mission's message to the menu's manager
		new GameObject("MissionMessageManager").AddComponent<MissionMessageManager>();
		YPData.Init();
		YPData.gameState = GameState.Started;
		YPData.curFloorData = null;
		YPData.userData = new UserData();
		YPData.userData.loginType = "guest";
		// A new token each time, so every rig registers a new player on the server.
		YPData.userData.loginToken = "device-" + Guid.NewGuid().ToString("N");
		Await<ReturnJSONData.LoginData>(done => APICallHelper.Register("Tester", 3, API.Mode.FORCE_SLIENT, done));
	}

	public void Dispose()
	{
		Application.logMessageReceived -= _OnLog;
		_server.Dispose();
		// the game manager hooks the cheat detector's static events for the app's life: unhook them as the app would end
		TestEngine.ClearStaticEvents(typeof(AntiCheatTools.CheatDetection.CheatDetector));
		PlayerLoop.Reset();
	}

	void _OnLog(string text, string stack, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error)
			errors.Add(text + "\n" + stack);
	}

	// Runs frames until the call's callback has come (the server answers on its own thread).
	public T Await<T>(Action<Action<T>> call) where T : class
	{
		T result = null;
		call(r => result = r);
		// On timeout, the errors logged so far go into the failure message.
		Assert.True(Run(() => result != null), "no answer from the server\n" + string.Join("\n", errors));
		return result;
	}

	public static bool Run(Func<bool> done, int maxFrames = 600)
	{
		// At most maxFrames frames of 0.05 s. The default of 600 frames is 30 s of game time.
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			PlayerLoop.Step(0.05f);
			// The sleep gives the server's thread time to answer between frames.
			Thread.Sleep(2);
		}
		// Checked once more, so a condition met by the last frame still counts.
		return done();
	}

	public void NoErrors()
	{
		// Distinct collapses an error logged on every frame into one line.
		Assert.True(errors.Count == 0, string.Join("\n", errors.Distinct()));
	}

	// Waits until the menu shows that page and has stopped moving.
	public void WaitPage(MenuContent content)
	{
		MenuController menu = Get<MenuController>();
		// The menu has to be off its animation too, since buttons pressed mid-slide may not act.
		Assert.True(Run(() => menu.currentView == content && menu.currrentState != MenuState.Animation), "page " + menu.currentView + " instead of " + content + "\n" + string.Join("\n", errors));
	}

	// Home, then the team page, then its member choice (the grid of the player's cards).
	public TeamEditController OpenTeamMembers()
	{
		WaitPage(MenuContent.Quest1);
		Get<MenuController>().ShiftMiddleContent(MenuContent.Team1);
		WaitPage(MenuContent.Team1);
		Get<TeamEditController>().SelectMembers();
		WaitPage(MenuContent.Team2);
		return Get<TeamEditController>();
	}

	// Home, the world map, the first stage, its first floor: the helper choice for it.
	public void OpenHelperChoice()
	{
		WaitPage(MenuContent.Quest1);
		Get<MenuController>().ShiftMiddleContent(MenuContent.Quest2);
		WaitPage(MenuContent.Quest2);
		Get<WorldMapController>().stageGrid.GetComponentsInChildren<StageButton>()[0].OnClick();
		WaitPage(MenuContent.Quest3);
		VerticalGridController.GetInstance().gridView.GetComponentsInChildren<FloorOptionButton2>()[0].OnClick();
		WaitPage(MenuContent.Quest4);
	}

	// Home, the inventory, the profile of that card (tapped in the grid), ready for its buttons.
	public MonsterProfileController OpenProfile(Card card)
	{
		WaitPage(MenuContent.Quest1);
		Get<MenuController>().ShiftMiddleContent(MenuContent.Inventory1);
		WaitPage(MenuContent.Inventory1);
		GridButton(c => c.cardId == card.cardId).OnClick();
		MonsterProfileController profile = Get<MonsterProfileController>();
		// The profile is ready only once it shows and its close button is enabled.
		Assert.True(Run(() => profile.isShowing && profile.closeButton.isEnable));
		return profile;
	}

	// A tap as NGUI delivers it.
	public static void Click(Component button)
	{
		button.gameObject.SendMessage("OnClick");
	}

	// The card grid's button of that card (the one a player taps).
	public CardButton GridButton(Func<Card, bool> which)
	{
		// Only active buttons holding a card. First throws when no card matches, which fails the
		// test at the search.
		return CardGridController.GetInstance().gridView.cardButtonList.First(b => b.gameObject.activeSelf && b.buttonData != null && b.buttonData.card != null && which(b.buttonData.card));
	}

	public T Get<T>() where T : Component
	{
		return Host.MenuScene.Get<T>();
	}

	// Builds host's menu scene in place of the boot's dialog layer (as loading the scene does): inactive while its fields are
	// set, as a loading scene is, then started.
	public MenuRig BuildMenu()
	{
		// The boot's dialog layer is destroyed first, so only the menu scene's own layer is left.
		if (_boot != null)
			UnityEngine.Object.DestroyImmediate(_boot);
		Host.MenuScene.Load();
		return this;
	}

	// A prefab loaded from Resources with its script, as host builds it.
	public Component Prefab(string path, Type type)
	{
		return Host.MenuScene.wiring.Prefab(path, type);
	}
}

public class MenuTests : IDisposable
{
	private readonly MenuRig _rig = new MenuRig();

	public void Dispose()
	{
		_rig.Dispose();
	}

	// Back home after entering a floor, the top panel shows the player's coins, stones, level and exp, the stamina
	// left with the time to the next point (counting down), and the helper card.
	[Fact]
	public void HomeScreenShowsCurrenciesStaminaTimerAndHelper()
	{
		// These calls run before BuildMenu, so the menu is built from the state after one floor
		// cleared and the next one entered.
		FriendData[] helpers = _rig.Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		_rig.Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(1, 0, helpers[0], done));
		_rig.Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(1, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		_rig.Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(2, 0, helpers[0], done));
		_rig.BuildMenu();
		// Thirty frames let the home page fill its labels before they are read.
		MenuRig.Run(() => false, 30);
		MenuMainController home = _rig.Get<MenuMainController>();
		// 5000 at the start, 100 for the floor, 50 dropped; one stone for the first clear; 20 of 100 exp to level 2
		Assert.Equal("5,150", home.goldLabel.text);
		Assert.Equal("21", home.stoneLabel.text);
		Assert.Equal("1", home.levelLabel.text);
		Assert.Equal("20%", home.expLabel.text);
		Assert.Equal("18/21", home.lblStamina.text);
		string timer = home.staminaTimeLabel.text;
		// Just entered a floor, so the time to the next point is a few seconds under 10:00.
		Assert.Matches("^(09:5[0-9]|10:00)$", timer);
		// Sixty frames at 0.05 s is 3 s of game time.
		MenuRig.Run(() => false, 60);
		// In mm:ss form, ordinal order is time order, so a lower string means the timer has
		// counted down.
		Assert.True(string.CompareOrdinal(home.staminaTimeLabel.text, timer) < 0, home.staminaTimeLabel.text + " after " + timer);
		Assert.Equal(YPData.userData.helperCard.monsterId.ToString(), home.helperCardButton.monsterIcon.spriteName);
		_rig.NoErrors();
	}

	// The helper card of the home page opens the player's profile; "change" lists the cards, and the one picked and
	// selected there becomes the helper on the server and on the home page.
	[Fact]
	public void ChangeHelperFromTheCardGridIsSavedOnTheServer()
	{
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		MenuMainController home = _rig.Get<MenuMainController>();
		MonsterProfileController profile = _rig.Get<MonsterProfileController>();
		home.helperCardButton.OnClick();
		Assert.True(MenuRig.Run(() => profile.isShowing && profile.closeButton.isEnable));
		// buttons[1] is the profile's "change"; buttons[0] below selects the card.
		MenuRig.Click(profile.buttons[1]);
		_rig.WaitPage(MenuContent.ChangeHelper);
		Card archer = YPData.userData.cardDic.Values.First(c => c.monsterId == 9);
		_rig.GridButton(c => c.cardId == archer.cardId).OnClick();
		Assert.True(MenuRig.Run(() => profile.isShowing && profile.closeButton.isEnable));
		MenuRig.Click(profile.buttons[0]);
		_rig.WaitPage(MenuContent.Quest1);
		// A fresh login reads the helper back from the server, not from the client's copy.
		_rig.Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		Assert.Equal(archer.cardId, YPData.userData.helperCardId);
		Assert.True(MenuRig.Run(() => home.helperCardButton.monsterIcon.spriteName == "9"));
		_rig.NoErrors();
	}

	// A member taken out on the team page and confirmed is saved to the server when the player leaves the team pages.
	[Fact]
	public void TeamEditSavesTheChangedTeamToTheServer()
	{
		TeamEditController team = _rig.BuildMenu().OpenTeamMembers();
		int second = YPData.userData.currentTeam[1];
		_rig.GridButton(c => c.cardId == second).OnClick();
		team.ConfirmChange();
		_rig.WaitPage(MenuContent.Team1);
		Assert.Equal(CardButtonType.Empty, team.cardButtonList[1].buttonData.type);
		_rig.Get<MenuController>().BackAction(false);
		_rig.WaitPage(MenuContent.Quest1);
		// A login after leaving the team pages shows that the leaving saved the team.
		_rig.Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		Assert.False(YPData.userData.teamList[0].ContainsValue(second));
		Assert.Equal(4, YPData.userData.teamList[0].Count);
		_rig.NoErrors();
	}

	// The world map shows the zone's stages; a stage shows the floors open to the player (a new player: the first
	// only); a floor goes on to the helper choice for it.
	[Fact]
	public void WorldMapLeadsFromStageToFloorToHelperChoice()
	{
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		MenuController menu = _rig.Get<MenuController>();
		WorldMapController map = _rig.Get<WorldMapController>();
		menu.ShiftMiddleContent(MenuContent.Quest2);
		_rig.WaitPage(MenuContent.Quest2);
		StageButton[] stages = map.stageGrid.GetComponentsInChildren<StageButton>();
		// Every stage of the zone is listed, in this order.
		Assert.Equal(new[] { "Green Forest", "Old Ruins", "Golem Raid", "Tower of Trials", "Hidden Grove" }, stages.Select(b => b.stageTypeLabel.text));
		stages[0].OnClick();
		_rig.WaitPage(MenuContent.Quest3);
		FloorOptionButton2[] floors = VerticalGridController.GetInstance().gridView.GetComponentsInChildren<FloorOptionButton2>();
		// A new player sees only the first floor.
		Assert.Equal(new[] { "First Battle" }, floors.Select(b => b.floorLabel.text));
		floors[0].OnClick();
		_rig.WaitPage(MenuContent.Quest4);
		Assert.Equal(1, map.selectFloorInfo.floorId);
		_rig.NoErrors();
	}

	// A helper picked from the offered list goes with the team to the battle preview (back from it leads to the list
	// again); "battle" enters the floor on the server with that helper and opens the door to the battle.
	[Fact]
	public void HelperChoiceAndPreviewEnterTheFloorWithTheHelper()
	{
		_rig.BuildMenu().OpenHelperChoice();
		// The button is looked up anew at each use, as the list is shown again after going back.
		Func<HelperOptionButton> guide = () => VerticalGridController.GetInstance().gridView.GetComponentsInChildren<HelperOptionButton>().First(b => b.gameObject.activeSelf);
		Assert.Equal("Guide", guide().buttonData.friendData.friendName);
		MenuRig.Click(guide());
		_rig.WaitPage(MenuContent.Quest5);
		_rig.Get<MenuController>().BackAction(false);
		_rig.WaitPage(MenuContent.Quest4);
		MenuRig.Click(guide());
		_rig.WaitPage(MenuContent.Quest5);
		Assert.Equal(YPData.userData.currentTeam[0], _rig.Get<TeamEditController>().cardButtonList[0].buttonData.card.cardId);
		MenuRig.Click(_rig.Get<WorldMapController>().enterBattleBtn);
		// The test only continues once the floor has been entered and the game state is Battling.
		Assert.True(MenuRig.Run(() => YPData.gameState == GameState.Battling), string.Join("\n", _rig.errors));
		// the server entered floor 1 and sent the helper's card back as the sixth member
		Assert.Equal(1, YPData.curFloorData.floorId);
		Assert.Equal(138, YPData.curTeamData[5].Card.monsterId);
		_rig.NoErrors();
	}

	// The news panel of the home screen lists the login's daily message and the events running now (not those over).
	[Fact]
	public void NewsPanelListsTheDailyMessageAndTheRunningEvents()
	{
		// The events are timed around the server's clock, not the machine's.
		long now = ServerTime.getCurrentTimeStamp();
		ReturnJSONData.LoginData.LoginDataNotification news = YPData.notifications;
		news.dailyMessage = "The forest is waiting.";
		news.loginAdsEvents = new[]
		{
			new ReturnJSONData.LoginData.LoginAdsEvent { type = ReturnJSONData.LoginData.LoginAdsType.Bonus, title = "Double coins", content = "All week.", startTimestamp = now - 3600, endTimestamp = now + 3600 },
			new ReturnJSONData.LoginData.LoginAdsEvent { type = ReturnJSONData.LoginData.LoginAdsType.Bonus, title = "Old event", content = "Over.", startTimestamp = now - 7200, endTimestamp = now - 3600 },
		};
		YPData.notifications = news;
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		string[] titles = _rig.Get<AnnouncementDialog>().table.GetComponentsInChildren<AnnouncementItem>(true).Select(i => i.title.text).ToArray();
		Assert.Contains("The forest is waiting.", titles);
		Assert.Contains("Double coins", titles);
		Assert.DoesNotContain("Old event", titles);
		_rig.NoErrors();
	}

	// Entering the menu, the home page shows the banners of the login's main-menu events running now.
	[Fact]
	public void HomePageShowsTheRunningEventBanners()
	{
		long now = ServerTime.getCurrentTimeStamp();
		string image = System.IO.Path.Combine(Application.persistentDataPath, "banner.png");
		// A local file is used as the banner picture, so no download takes place.
		System.IO.File.WriteAllBytes(image, new byte[8]);
		ReturnJSONData.LoginData.LoginDataNotification news = YPData.notifications;
		news.loginAdsEvents = new[] { new ReturnJSONData.LoginData.LoginAdsEvent { type = ReturnJSONData.LoginData.LoginAdsType.MainMenu, title = "Spring event",
			imageUrl = "file://" + image, startTimestamp = now - 3600, endTimestamp = now + 3600 } };
		YPData.notifications = news;
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		EventBannerRoot banner = _rig.Get<MenuController>().eventBanner;
		// The banner is waited for, since its picture loads over frames.
		Assert.True(MenuRig.Run(() => banner.widget.gameObject.activeSelf && banner.banner.mainTexture != null));
		Assert.Equal("Spring event", Assert.Single(banner.events).title);
		_rig.NoErrors();
	}

	// The login's events of gamedata.json whose time holds now show on the home page: the banner with the server's
	// picture, and the news line's message.
	[Fact]
	public void HomePageShowsTheServersBannerAndNewsLine()
	{
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		EventBannerRoot banner = _rig.Get<MenuController>().eventBanner;
		MarqueeMessage marquee = BaseSingleton<MarqueeMessage>.GetInstance();
		Assert.True(MenuRig.Run(() => banner.widget.gameObject.activeSelf && banner.banner.mainTexture != null));
		Assert.Equal("The Old Ruins", Assert.Single(banner.events).title);
		// The width shows that the server's picture was loaded and not some other texture.
		Assert.Equal(320, banner.banner.mainTexture.width);
		Assert.True(MenuRig.Run(() => marquee.messageLabel.text == "Half stamina in the Old Ruins, and golems raid the forest!"));
		_rig.NoErrors();
	}

	// A mission completed (told in a server reply) is shown on the home page in the mission dialog, once.
	[Fact]
	public void MissionCompleteIsToldOnTheHomePage()
	{
		YPData.userData.isDailyFirstLogin = false;
		_rig.BuildMenu();
		// The message is added after the menu is built but before the home page is reached, and is
		// shown on arrival there.
		MissionMessageManager.GetInstance().AddMessage(new MissionMessage { missionId = 7, missionName = "Win a battle" });
		_rig.WaitPage(MenuContent.Quest1);
		MissionCompleteDialog shown = DialogManager.GetInstance().GetCurrentDialog<MissionCompleteDialog>();
		Assert.NotNull(shown);
		Assert.Equal("Win a battle", shown.messageLabel.text);
		// Once shown, the message is not offered again.
		Assert.False(MissionMessageManager.GetInstance().CanShowMessage());
		_rig.NoErrors();
	}

	// The news line runs the server's messages over the home page; one read is not run again when a later reply
	// lists it (the read list is kept), one out of its time is not run.
	[Fact]
	public void MarqueeRunsEachMessageOnce()
	{
		int now = (int)ServerTime.getCurrentTimeStamp();
		MarqueeMessageData[] reply = { new MarqueeMessageData { id = 1, startTimestamp = now - 60, endTimestamp = now + 3600, message = "Server maintenance at noon" },
			new MarqueeMessageData { id = 2, startTimestamp = now + 3600, endTimestamp = now + 7200, message = "Later" } };
		MarqueeMessage.QueueMessages(reply);
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		MarqueeMessage marquee = BaseSingleton<MarqueeMessage>.GetInstance();
		Assert.True(marquee.isShow);
		Assert.True(MenuRig.Run(() => marquee.messageLabel.text == "Server maintenance at noon"));
		// Up to 3000 frames (150 s) for the line to run to its end.
		Assert.True(MenuRig.Run(() => !marquee.isShow, 3000));
		Assert.Equal(new List<int> { 1 }, MarqueeMessage.GetReadIdList());
		// A later reply lists message 1 again; the read list keeps it from running a second time.
		MarqueeMessage.QueueMessages(new[] { new MarqueeMessageData { id = 1, startTimestamp = now - 60, endTimestamp = now + 3600, message = "Server maintenance at noon" } });
		marquee.ShowMessage();
		Assert.False(marquee.isShow);
		Assert.Equal(new List<int> { 1 }, MarqueeMessage.GetReadIdList());
		_rig.NoErrors();
	}

	// A team without its leader is not taken: confirming asks for a leader, the page and the team stay.
	[Fact]
	public void TeamWithoutLeaderIsNotConfirmed()
	{
		TeamEditController team = _rig.BuildMenu().OpenTeamMembers();
		int leader = YPData.userData.currentTeam[0];
		_rig.GridButton(c => c.cardId == leader).OnClick();
		team.ConfirmChange();
		// The leader check answers within thirty frames with a small message dialog.
		Assert.True(MenuRig.Run(() => DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.MessageSmallDialog), 30));
		Assert.Equal(MenuContent.Team2, _rig.Get<MenuController>().currentView);
		Assert.Equal(leader, YPData.userData.currentTeam[0]);
	}

	// A floor chosen from the list is entered only with the stamina it takes and the stage's daily count
	// not used up: otherwise the preview's "battle" offers the stamina refill or says the count is used up, and nothing is entered.
	[Theory]
	[InlineData(2, false, "RestoreStaminaDialog")]
	[InlineData(21, true, "CustomSimpleDialog")]
	public void FloorEnterChecksStaminaAndDailyLimit(int stamina, bool dailyUsedUp, string outcome)
	{
		// the first floor cleared: the list's first floor is the second, which takes 3 stamina
		FriendData[] helpers = _rig.Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		_rig.Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(1, 0, helpers[0], done));
		_rig.Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(1, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		_rig.BuildMenu().OpenHelperChoice();
		Assert.Equal(2, _rig.Get<WorldMapController>().selectFloorInfo.floorId);
		MenuRig.Click(VerticalGridController.GetInstance().gridView.GetComponentsInChildren<HelperOptionButton>().First(b => b.gameObject.activeSelf));
		_rig.WaitPage(MenuContent.Quest5);
		// The fill time is the missing points times the seconds per point, which leaves exactly
		// `stamina` points now. Stamina equal to the maximum gives 0: full.
		YPData.userData.fillStaminaInSecond = (YPData.userData.maxStamina - stamina) * YPData.userData.rechargeStaminaInSecond;
		if (dailyUsedUp)
		{
			// Stage 1 gets a limit of one play a day, and one play is already recorded.
			YPData.floors.zoneLevelDic[1].stageType = StageType.DAILY_LIMIT;
			YPData.floors.zoneLevelDic[1].dailyLimit = 1;
			YPData.userData.dailyPlayedStageIds[1] = 1;
		}
		MenuRig.Click(_rig.Get<WorldMapController>().enterBattleBtn);
		MenuRig.Run(() => false, 30);
		Assert.True(DialogManager.GetInstance().IsShowingDialog((DialogTypeDetail)Enum.Parse(typeof(DialogTypeDetail), outcome)));
		// The floor was not entered, and the preview page stays.
		Assert.NotEqual(GameState.Battling, YPData.gameState);
		Assert.Equal(MenuContent.Quest5, _rig.Get<MenuController>().currentView);
	}
}
