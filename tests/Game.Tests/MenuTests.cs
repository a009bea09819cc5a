using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The menu scene as its prefab holds it: the controllers with the objects their fields point at, a logged-in player
// (the server stand-in in-process), and frames driven until a screen has done what its button asked.
public class MenuRig : IDisposable
{
	public readonly List<string> errors = new List<string>();
	private readonly IDisposable _server;
	private readonly Dictionary<Type, Component> _scene = new Dictionary<Type, Component>();
	private GameObject _prefabs;
	private UIAtlas _atlas;
	// Fields that hold a prefab (kept out of the scene, as an asset is) besides those named so.
	private static readonly string[] _prefabFields = { "announcementItem" };
	// The component a prefab held in a GameObject field carries.
	private static readonly Dictionary<string, Type> _prefabTypes = new Dictionary<string, Type>
	{
		{ "stageButtonPrefab", typeof(StageButton) }, { "newFloorBtnPrefab", typeof(NewFloorButton) }, { "limitItemPrefab", typeof(FloorInfoListItem) },
		{ "videoItemPrefab", typeof(FloorInfoListVideo) }, { "cardButtonPrefab", typeof(CardButton) },
	};
	// How many objects the scene puts in a list or array field (none for those not named).
	private static readonly Dictionary<string, int> _counts = new Dictionary<string, int>
	{
		{ "cardButtonHolderList", 5 }, { "monsterInfoArr", 5 }, { "editTeamCardList", 5 }, { "page1PartList", 1 }, { "uiSpriteArr", 1 },
		{ "onPressSpriteArr", 1 }, { "onUpSpriteArr", 1 }, { "filterBtnList", 11 }, { "buttons", 6 }, { "buttonLabels", 6 },
		{ "updateMaterialBtnList", 5 }, { "miniIconArr", 5 }, { "materialButtons", 5 }, { "statToggles", 3 }, { "statLabels", 3 },
	};
	// What a prefab has beyond its fields (children found by name or index).
	private readonly Dictionary<Type, Action<Component>> _shapes;

	// Parts of other areas that the menu only asks a flag or two of: their own objects are left unset.
	private static readonly Type[] _shallow = { typeof(Live2DManager) };

	public MenuRig()
	{
		_shapes = new Dictionary<Type, Action<Component>>
		{
			{ typeof(AnnouncementItem), c => { AnnouncementItem a = (AnnouncementItem)c; Child(a.tail.transform, "Left").AddComponent<UISprite>(); Child(a.tail.transform, "Right").AddComponent<UISprite>(); a.moreClickArea.gameObject.AddComponent<UIWidget>(); a.headerBtn.gameObject.AddComponent<BoxCollider>(); } },
			{ typeof(ObjectPoolHelper), c => { ObjectPoolHelper h = (ObjectPoolHelper)c; _Pool(h.normalOptionBtnPool, typeof(NormalOptionButton)); _Pool(h.cardBtnPool, typeof(CardButton));
				_Pool(h.floorOptionBtnPool, typeof(FloorOptionButton2)); _Pool(h.helperOptionBtnPool, typeof(HelperOptionButton)); Child(_Pool(h.teamMiniIconPool, typeof(UISprite)).transform, "Race").AddComponent<UISprite>(); _Pool(h.lightCardBtnPool, typeof(LightCardButton)); } },
			// the enhancement page's animation works on the page's own card, buttons and labels
			{ typeof(InventoryController), c => { InventoryController i = (InventoryController)c; UpgradeAnimation a = i.upgradeAnimation;
				a.selectCardBtn = i.selectCardButton; a.confirmBtn = i.confirmUpgradeBtn; a.cardBtnArr = i.updateMaterialBtnList.ToArray();
				foreach (FieldInfo f in typeof(UpgradeAnimation).GetFields())
				{
					FieldInfo same = typeof(InventoryController).GetField(f.Name);
					if (same != null && same.FieldType == f.FieldType && typeof(Component).IsAssignableFrom(f.FieldType))
						f.SetValue(a, same.GetValue(i));
				} } },
			// the news line's ends
			{ typeof(MarqueeMessage), c => { MarqueeMessage m = (MarqueeMessage)c; m.positionLeft.localPosition = new Vector3(-300f, 0f, 0f); m.positionRight.localPosition = new Vector3(300f, 0f, 0f); } },
			// a button is a sprite with a collider
			{ typeof(SimpleButton), c => { c.gameObject.AddComponent<UISprite>(); c.gameObject.AddComponent<BoxCollider>(); } },
			{ typeof(MHScrollBar), c => c.gameObject.AddComponent<BoxCollider>() },
			{ typeof(MHGridView), c => ((MHGridView)c).isUsePool = true },
			// the dialogs' mask sound, and the closing fade whose end lets the next dialog come
			{ typeof(DialogManager), c => { DialogManager d = (DialogManager)c; d.maskCollider.gameObject.AddComponent<MHPlaySound>();
				TweenAlpha fade = d.closeTweenPlayer.gameObject.AddComponent<TweenAlpha>(); fade.duration = 0.1f; fade.enabled = false;
				EventDelegate.Add(d.closeTweenPlayer.onFinished, d.OnCloseCompleted); } },
			// the assistant stays idle (its own area): it is there for the flags the menu reads
			{ typeof(Live2DManager), c => ((Live2DManager)c).enabled = false },
			{ typeof(AnnouncementDialog), c => { AnnouncementDialog a = (AnnouncementDialog)c; a.table.gameObject.AddComponent<UIWidget>(); a.scrollViewSetterPanel.gameObject.AddComponent<UIScrollView>(); } },
			// the event banner's page dots
			{ typeof(EventBannerRoot), c => { EventBannerRoot e = (EventBannerRoot)c; for (int i = 0; i < e.balls.Length; i++) e.balls[i] = Child(e.ballGrid.transform, "Ball" + i).AddComponent<UISprite>(); } },
		};
		TestEngine.Fresh();
		_server = GameServer.Server.Start(new Uri(APIConfig.serverUrl).Port);
		Application.logMessageReceived += _OnLog;
		// what the boot scene leaves: the keeper of the lasting objects, the game manager, the dialogs, the assistant, the game's data
		_prefabs = new GameObject("Prefabs");
		_prefabs.SetActive(false);
		Build("Boot", typeof(LogForDontDestroy), typeof(GameManager), typeof(DialogManager), typeof(Live2DManager), typeof(AudioManager), typeof(MarqueeMessage), typeof(MissionMessageManager));
		YPData.Init();
		YPData.gameState = GameState.Started;
		YPData.curFloorData = null;
		YPData.userData = new UserData();
		YPData.userData.loginType = "guest";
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
		Assert.True(Run(() => result != null), "no answer from the server\n" + string.Join("\n", errors));
		return result;
	}

	public static bool Run(Func<bool> done, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			PlayerLoop.Step(0.05f);
			Thread.Sleep(2);
		}
		return done();
	}

	public void NoErrors()
	{
		Assert.True(errors.Count == 0, string.Join("\n", errors.Distinct()));
	}

	// Waits until the menu shows that page and has stopped moving.
	public void WaitPage(MenuContent content)
	{
		MenuController menu = Get<MenuController>();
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
		return CardGridController.GetInstance().gridView.cardButtonList.First(b => b.gameObject.activeSelf && b.buttonData != null && b.buttonData.card != null && which(b.buttonData.card));
	}

	public T Get<T>() where T : Component
	{
		return (T)_scene[typeof(T)];
	}

	// Builds the menu scene (inactive while its fields are set, as a loading scene is) and starts it.
	public MenuRig BuildMenu()
	{
		Prefab("Prefabs/Buttons/Button3", typeof(SimpleButton));
		Build("MenuScene", typeof(MenuController), typeof(ObjectPoolHelper), typeof(CardGridController), typeof(VerticalGridController),
			typeof(MenuMainController), typeof(TeamEditController), typeof(InventoryController), typeof(WorldMapController), typeof(FilterSortingController),
			typeof(MonsterProfileController), typeof(CardView), typeof(SkillDialogController), typeof(AnnouncementDialog));
		return this;
	}

	void Build(string name, params Type[] types)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		root.AddComponent<UIRoot>();
		// the UI camera that delivers the taps
		GameObject eye = Child(root.transform, "Camera");
		UICamera.currentCamera = eye.AddComponent<Camera>();
		eye.AddComponent<UICamera>();
		foreach (Type t in types)
		{
			GameObject go = Child(root.transform, t.Name);
			if (t == typeof(AnnouncementDialog))
				Child(go.transform, "Frame").AddComponent<UIWidget>();
			_scene[t] = go.AddComponent(t);
		}
		if (_scene.ContainsKey(typeof(MenuMainController)))
			Get<MenuMainController>().dialog = Get<AnnouncementDialog>().gameObject;
		foreach (Type t in types)
			Wire(_scene[t], new List<Component>());
		root.SetActive(true);
	}

	// Sets what the scene's inspector would: each object field gets an object of its type under the component.
	// A component of the game's own is set in turn; one of a type already being set (up the chain) is that same one.
	void Wire(Component c, List<Component> chain)
	{
		chain.Add(c);
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					continue;
				object value = f.GetValue(c);
				Type ft = f.FieldType;
				if (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null))
					continue;
				Type element = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				if (element != null)
				{
					int count;
					_counts.TryGetValue(f.Name, out count);
					Array items = Array.CreateInstance(element, count);
					for (int i = 0; i < count; i++)
						items.SetValue(Make(c.transform, f.Name + i, element, chain), i);
					f.SetValue(c, ft.IsArray ? items : Activator.CreateInstance(ft, items));
				}
				else
				{
					bool isPrefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || _prefabFields.Contains(f.Name);
					// a grid's own children are its buttons: what its fields point at sits beside it
					Transform parent = isPrefab ? _prefabs.transform : c is MHGridView ? c.transform.parent : c.transform;
					Type prefabType;
					object made = _prefabTypes.TryGetValue(f.Name, out prefabType) ? ((Component)Make(parent, f.Name, prefabType, chain)).gameObject : Make(parent, f.Name, ft, chain);
					if (made != null)
						f.SetValue(c, made);
				}
			}
		}
		chain.RemoveAt(chain.Count - 1);
		Action<Component> shape;
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			if (_shapes.TryGetValue(t, out shape))
				shape(c);
	}

	object Make(Transform parent, string name, Type type, List<Component> chain)
	{
		Component shared;
		if (_scene.TryGetValue(type, out shared))
			return shared;
		shared = chain.FirstOrDefault(type.IsInstanceOfType);
		if (shared != null)
			return shared;
		if (type == typeof(GameObject))
			return Child(parent, name);
		if (type == typeof(Transform))
			return Child(parent, name).transform;
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || (chain.Any(c => _shallow.Contains(c.GetType())) && type.Assembly == typeof(MenuController).Assembly))
			return null;
		Component made = Child(parent, name).AddComponent(type);
		// sprites are cut from the menu's atlas
		if (made is UISprite)
			((UISprite)made).atlas = _atlas ?? (_atlas = Child(_prefabs.transform, "MenuAtlas").AddComponent<UIAtlas>());
		if (type.Assembly == typeof(MenuController).Assembly || _shapes.ContainsKey(type))
			Wire(made, chain);

		return made;
	}

	// A prefab loaded from Resources: its template gets the component, set as the asset would be.
	public Component Prefab(string path, Type type)
	{
		Component c = Resources.Load<GameObject>(path).AddComponent(type);
		Wire(c, new List<Component>());
		return c;
	}

	// A pool of the menu's buttons: the prefab it copies from.
	GameObject _Pool(GameObject pool, Type button)
	{
		return pool.AddComponent<ObjectPool>().prefab = ((Component)Make(_prefabs.transform, button.Name, button, new List<Component>())).gameObject;
	}

	public static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		return go;
	}
}

public class MenuTests : IDisposable
{
	private readonly MenuRig _rig = new MenuRig();

	public void Dispose()
	{
		_rig.Dispose();
	}

	// Job 5: back home after entering a floor, the top panel shows the player's coins, stones, level and exp, the stamina
	// left with the time to the next point (counting down), and the helper card.
	[Fact]
	public void HomeScreenShowsCurrenciesStaminaTimerAndHelper()
	{
		FriendData[] helpers = _rig.Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		_rig.Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(1, 0, helpers[0], done));
		_rig.Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(1, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		_rig.Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(2, 0, helpers[0], done));
		_rig.BuildMenu();
		MenuRig.Run(() => false, 30);
		MenuMainController home = _rig.Get<MenuMainController>();
		// 5000 at the start, 100 for the floor, 50 dropped; one stone for the first clear; 20 of 100 exp to level 2
		Assert.Equal("5,150", home.goldLabel.text);
		Assert.Equal("21", home.stoneLabel.text);
		Assert.Equal("1", home.levelLabel.text);
		Assert.Equal("20%", home.expLabel.text);
		Assert.Equal("18/21", home.lblStamina.text);
		string timer = home.staminaTimeLabel.text;
		Assert.Matches("^(09:5[0-9]|10:00)$", timer);
		MenuRig.Run(() => false, 60);
		Assert.True(string.CompareOrdinal(home.staminaTimeLabel.text, timer) < 0, home.staminaTimeLabel.text + " after " + timer);
		Assert.Equal(YPData.userData.helperCard.monsterId.ToString(), home.helperCardButton.monsterIcon.spriteName);
		_rig.NoErrors();
	}

	// Job 5: the helper card of the home page opens the player's profile; "change" lists the cards, and the one picked and
	// selected there becomes the helper on the server and on the home page.
	[Fact]
	public void ChangeHelperFromTheCardGridIsSavedOnTheServer()
	{
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		MenuMainController home = _rig.Get<MenuMainController>();
		MonsterProfileController profile = _rig.Get<MonsterProfileController>();
		home.helperCardButton.OnClick();
		Assert.True(MenuRig.Run(() => profile.isShowing && profile.closeButton.isEnable));
		MenuRig.Click(profile.buttons[1]);
		_rig.WaitPage(MenuContent.ChangeHelper);
		Card archer = YPData.userData.cardDic.Values.First(c => c.monsterId == 9);
		_rig.GridButton(c => c.cardId == archer.cardId).OnClick();
		Assert.True(MenuRig.Run(() => profile.isShowing && profile.closeButton.isEnable));
		MenuRig.Click(profile.buttons[0]);
		_rig.WaitPage(MenuContent.Quest1);
		_rig.Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		Assert.Equal(archer.cardId, YPData.userData.helperCardId);
		Assert.True(MenuRig.Run(() => home.helperCardButton.monsterIcon.spriteName == "9"));
		_rig.NoErrors();
	}

	// Job 9: a member taken out on the team page and confirmed is saved to the server when the player leaves the team pages.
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
		_rig.Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		Assert.False(YPData.userData.teamList[0].ContainsValue(second));
		Assert.Equal(4, YPData.userData.teamList[0].Count);
		_rig.NoErrors();
	}

	// Job 7: the world map shows the zone's stages; a stage shows the floors open to the player (a new player: the first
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
		Assert.Equal(new[] { "Green Forest", "Old Ruins" }, stages.Select(b => b.stageTypeLabel.text));
		stages[0].OnClick();
		_rig.WaitPage(MenuContent.Quest3);
		FloorOptionButton2[] floors = VerticalGridController.GetInstance().gridView.GetComponentsInChildren<FloorOptionButton2>();
		Assert.Equal(new[] { "First Battle" }, floors.Select(b => b.floorLabel.text));
		floors[0].OnClick();
		_rig.WaitPage(MenuContent.Quest4);
		Assert.Equal(1, map.selectFloorInfo.floorId);
		_rig.NoErrors();
	}

	// Job 8: a helper picked from the offered list goes with the team to the battle preview (back from it leads to the list
	// again, issue 26); "battle" enters the floor on the server with that helper and opens the door to the battle.
	[Fact]
	public void HelperChoiceAndPreviewEnterTheFloorWithTheHelper()
	{
		_rig.BuildMenu().OpenHelperChoice();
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
		Assert.True(MenuRig.Run(() => YPData.gameState == GameState.Battling), string.Join("\n", _rig.errors));
		// the server entered floor 1 and sent the helper's card back as the sixth member
		Assert.Equal(1, YPData.curFloorData.floorId);
		Assert.Equal(138, YPData.curTeamData[5].Card.monsterId);
		_rig.NoErrors();
	}

	// Job 6: the news panel of the home screen lists the login's daily message and the events running now (not those over).
	[Fact]
	public void NewsPanelListsTheDailyMessageAndTheRunningEvents()
	{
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

	// Issue 26: entering the menu, the home page shows the banners of the login's main-menu events running now.
	[Fact]
	public void HomePageShowsTheRunningEventBanners()
	{
		long now = ServerTime.getCurrentTimeStamp();
		string image = System.IO.Path.Combine(Application.persistentDataPath, "banner.png");
		System.IO.File.WriteAllBytes(image, new byte[8]);
		ReturnJSONData.LoginData.LoginDataNotification news = YPData.notifications;
		news.loginAdsEvents = new[] { new ReturnJSONData.LoginData.LoginAdsEvent { type = ReturnJSONData.LoginData.LoginAdsType.MainMenu, title = "Spring event",
			imageUrl = "file://" + image, startTimestamp = now - 3600, endTimestamp = now + 3600 } };
		YPData.notifications = news;
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		EventBannerRoot banner = _rig.Get<MenuController>().eventBanner;
		Assert.True(MenuRig.Run(() => banner.widget.gameObject.activeSelf && banner.banner.mainTexture != null));
		Assert.Equal("Spring event", Assert.Single(banner.events).title);
		_rig.NoErrors();
	}

	// Job 6: a mission completed (told in a server reply) is shown on the home page in the mission dialog, once.
	[Fact]
	public void MissionCompleteIsToldOnTheHomePage()
	{
		YPData.userData.isDailyFirstLogin = false;
		MissionMessageManager.GetInstance().AddMessage(new MissionMessage { missionId = 7, missionName = "Win a battle" });
		MissionCompleteDialog dialog = (MissionCompleteDialog)_rig.Prefab("Dialogs/MissionCompleteDialog", typeof(MissionCompleteDialog));
		dialog.type = DialogType.MissionCompleteDialog;
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		MissionCompleteDialog shown = DialogManager.GetInstance().GetCurrentDialog<MissionCompleteDialog>();
		Assert.NotNull(shown);
		Assert.Equal("Win a battle", shown.messageLabel.text);
		Assert.False(MissionMessageManager.GetInstance().CanShowMessage());
		_rig.NoErrors();
	}

	// Job 6: the news line runs the server's messages over the home page; one read is not run again when a later reply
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
		Assert.True(MenuRig.Run(() => !marquee.isShow, 3000));
		MarqueeMessage.QueueMessages(new[] { new MarqueeMessageData { id = 1, startTimestamp = now - 60, endTimestamp = now + 3600, message = "Server maintenance at noon" } });
		marquee.ShowMessage();
		Assert.False(marquee.isShow);
		Assert.Equal(new List<int> { 1 }, MarqueeMessage.GetReadIdList());
		_rig.NoErrors();
	}

	// Job 9 rule: a team without its leader is not taken: confirming asks for a leader, the page and the team stay.
	[Fact]
	public void TeamWithoutLeaderIsNotConfirmed()
	{
		TeamEditController team = _rig.BuildMenu().OpenTeamMembers();
		int leader = YPData.userData.currentTeam[0];
		_rig.GridButton(c => c.cardId == leader).OnClick();
		team.ConfirmChange();
		Assert.True(MenuRig.Run(() => DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.MessageSmallDialog), 30));
		Assert.Equal(MenuContent.Team2, _rig.Get<MenuController>().currentView);
		Assert.Equal(leader, YPData.userData.currentTeam[0]);
	}

	// Job 7 rule (issue 26): a floor chosen from the list is entered only with the stamina it takes and the stage's daily count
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
		YPData.userData.fillStaminaInSecond = (YPData.userData.maxStamina - stamina) * YPData.userData.rechargeStaminaInSecond;
		if (dailyUsedUp)
		{
			YPData.floors.zoneLevelDic[1].stageType = StageType.DAILY_LIMIT;
			YPData.floors.zoneLevelDic[1].dailyLimit = 1;
			YPData.userData.dailyPlayedStageIds[1] = 1;
		}
		MenuRig.Click(_rig.Get<WorldMapController>().enterBattleBtn);
		MenuRig.Run(() => false, 30);
		Assert.True(DialogManager.GetInstance().IsShowingDialog((DialogTypeDetail)Enum.Parse(typeof(DialogTypeDetail), outcome)));
		Assert.NotEqual(GameState.Battling, YPData.gameState);
		Assert.Equal(MenuContent.Quest5, _rig.Get<MenuController>().currentView);
	}
}
