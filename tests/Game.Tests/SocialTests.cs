using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The scene and prefab objects the dialogs, social, shop, settings and Live2D screens read, the server stand-in and a
// registered player: shared by LuckyDrawTests, SocialTests, Live2DTests and SettingsTests.
public static class SocialRig
{
	// The exceptions the player loop caught and logged (scripts, coroutines) since Start, and every line logged.
	public static readonly List<string> Errors = new List<string>();
	public static readonly List<string> Logs = new List<string>();

	// A fresh world and a server stand-in with a newly registered, logged-in player; dispose to stop the server.
	public static IDisposable Start()
	{
		TestEngine.Fresh();
		Errors.Clear();
		Logs.Clear();
		Application.logMessageReceived += (text, stack, type) =>
		{
			Logs.Add(text);
			if (type == LogType.Exception)
				Errors.Add(text + "\n" + stack);
		};
		IDisposable server = GameServer.Server.Start(new Uri(APIConfig.serverUrl).Port);
		// what the boot leaves: the keeper of the lasting objects, the sound, the game's data
		new GameObject("LogForDontDestroy").AddComponent<LogForDontDestroy>();
		AudioManager.GetInstance();
		YPData.Init();
		Register("device-1");
		return server;
	}

	// Registers a new player on the server (the client then plays as that player) and returns its uid.
	public static string Register(string token)
	{
		YPData.userData.loginType = "guest";
		YPData.userData.loginToken = token;
		ReturnJSONData.LoginData login = Await<ReturnJSONData.LoginData>(done => APICallHelper.Register("Player " + token, 140, API.Mode.FORCE_SLIENT, done));
		return login.user.uid;
	}

	// Plays as the player registered with the token again.
	public static void LogIn(string uid, string token)
	{
		YPData.userData.uid = uid;
		YPData.userData.loginToken = token;
		Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
	}

	// Runs frames (in real time, for the server's replies) until done() holds.
	public static void Until(Func<bool> done)
	{
		for (int i = 0; i < 3000 && !done(); i++)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	// No script or coroutine failed on the way.
	public static void NoErrors()
	{
		Assert.True(Errors.Count == 0, string.Join("\n", Errors));
	}

	// Waits until the calls sent have their answers handled.
	public static void Settle()
	{
		Until(() => !API._isRunning);
		TestEngine.Frames(5);
	}

	public static T Await<T>(Action<Action<T>> call) where T : class
	{
		T result = null;
		call(r => result = r);
		Until(() => result != null);
		return result;
	}

	// The first floor played and cleared on the server; with enterNext the second entered too (its stamina spent).
	public static void ClearFirstFloor(bool enterNext)
	{
		FriendData[] helpers = Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(1, 0, helpers[0], done));
		Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(1, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		if (enterNext)
			Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(2, 0, helpers[0], done));
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	private static readonly Dictionary<Type, Component> _scene = new Dictionary<Type, Component>();

	public static T Get<T>() where T : Component
	{
		return (T)_scene[typeof(T)];
	}

	// The menu scene with the given controllers (and the dialogs and the Live2D assistant every screen asks about), set up
	// while inactive as a loading scene is, then started.
	public static void Scene(params Type[] controllers)
	{
		_scene.Clear();
		_prefabs = new GameObject("Prefabs");
		_prefabs.SetActive(false);
		GameObject root = new GameObject("MenuScene");
		root.SetActive(false);
		_scene[typeof(UIRoot)] = root.AddComponent<UIRoot>();
		foreach (Type t in new[] { typeof(DialogManager), typeof(Live2DManager) }.Concat(controllers))
			_scene[t] = Child(root, t.Name).AddComponent(t);
		foreach (Component c in _scene.Values.ToList())
			Fill(c);
		DialogManager dm = Get<DialogManager>();
		dm.maskCollider.gameObject.AddComponent<MHPlaySound>();
		Tween(dm.closeTweenPlayer, dm, "OnCloseCompleted");
		foreach (DialogType type in Enum.GetValues(typeof(DialogType)))
		{
			// the dialog's script (the loading dialog has none of its own)
			Type script = typeof(DialogManager).Assembly.GetType(type.ToString());
			if (script == null || !typeof(BaseDialog).IsAssignableFrom(script))
				script = typeof(BaseDialog);
			BaseDialog dialog = (BaseDialog)Prefab("Dialogs/" + type, script);
			dialog.type = type;
			Add<UIPanel>(dialog.gameObject, "Clip");
			Tween(dialog.showTweenPlayer, dialog, "OnShowCompleted");
		}
		// the mail thread waits inactive as the root's last child (SocialController.ShowMailContent wakes it)
		if (_scene.ContainsKey(typeof(MailContentController)))
			Get<MailContentController>().gameObject.SetActive(false);
		root.SetActive(true);
	}

	// Fields the prefab leaves empty (the code loads or finds what they point at).
	private static readonly HashSet<string> _unset = new HashSet<string>
	{
		"Live2DManager.qnAPage", "Live2DManager.qaScript", "Live2DManager.topQuestionLabel", "Live2DManager.backButton",
		"Live2DManager.qnAButtonPrefab", "Live2DManager.qnAScrollView", "Live2DManager.topTextScript", "L2DQnAQ.parentQ", "L2DQnAQ.follow",
	};

	// The child at the path under root, made as needed.
	public static GameObject Path(GameObject root, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform next = root.transform.Find(name);
			root = next != null ? next.gameObject : Child(root, name);
		}
		return root;
	}

	public static T Add<T>(GameObject root, string path) where T : Component
	{
		return Path(root, path).AddComponent<T>();
	}

	// The Live2D assistant's prefab: its pages under Content/UI, and the Q&A page's prefab (Resources Live2D/Live2DQnA,
	// saved inactive; the page shows it when it opens).
	static void ShapeLive2D(Live2DManager l2d)
	{
		l2d.gameObject.AddComponent<UIPanel>();
		l2d.content = Path(l2d.gameObject, "Content");
		GameObject ui = Path(l2d.content, "UI");
		ui.AddComponent<UIRoot>();
		l2d.uIFront = Path(ui, "Front");
		l2d.commonPage = Path(ui, "Front/CommonPage");
		l2d.commonPage.AddComponent<UIWidget>();
		Path(l2d.commonPage, "BottomAnchor");
		l2d.topCommonTextBlock = Add<UIWidget>(l2d.commonPage, "TopTextBoard");
		GameObject board = l2d.topCommonTextBlock.gameObject;
		board.AddComponent<L2DTopText>();
		board.AddComponent<TweenPosition>().enabled = false;
		Add<UIPanel>(board, "Text Area").gameObject.AddComponent<UIScrollView>();
		l2d.topCommonText = Add<UILabel>(board, "Text Area/TextContents");
		Add<UIScrollBar>(board, "ScrollBar/Scroll Bar").gameObject.AddComponent<UIWidget>();
		Add<UISprite>(board, "Frame");
		Add<UILabel>(board, "FB Share/Label");
		Path(board, "FB Share").AddComponent<UIWidget>();
		// what the pages' widgets hold besides (the components the code gets from them)
		foreach (Component w in new Component[] { l2d.dailyBoardImage, l2d.topDVAnchor, l2d.invRewardItem, l2d.confirmOption })
			w.gameObject.AddComponent<TweenAlpha>();
		foreach (Component w in new Component[] { l2d.topDVAnchor, l2d.invItemUseAdjScrollnConfirm, l2d.invCombPreviewScrollnConfirm, l2d.confirmOption })
			w.gameObject.AddComponent<UIPlayTween>();
		foreach (Component w in new Component[] { l2d.invItemUseAdjPlus, l2d.invItemUseAdjMinus, l2d.invCombPreviewPlus, l2d.invCombPreviewMinus })
			w.gameObject.AddComponent<MHPlaySound>();
		l2d.invItemUseAdjSendButton.gameObject.AddComponent<UIButton>();
		l2d.invCombPreviewCombineButton.gameObject.AddComponent<UIButton>();
		l2d.invItemUseAdjSliderBar.gameObject.AddComponent<BoxCollider>();
		l2d.invCombPreviewSliderBar.gameObject.AddComponent<BoxCollider>();
		l2d.topCommonAnchor.gameObject.AddComponent<UIWidget>();
		l2d.inventoryPage.AddComponent<UIWidget>();
		l2d.RegularRewardPage.AddComponent<UIWidget>();
		l2d.dailyVoiceMessage.gameObject.AddComponent<TypewriterEffect>();
		L2DInvSmallItemContainer box = Prefab<L2DInvSmallItemContainer>();
		box.smallItem.gameObject.AddComponent<UIWidget>();
		box.smallItem.gameObject.AddComponent<TweenAlpha>();
		box.smallItemQuantityFrame.gameObject.AddComponent<UIPlayTween>();
		l2d.l2DRRSmallItemContainer = box.gameObject;
		Add<UIWidget>(l2d.RegularRewardPage, "BoardContainer");
		Add<UIWidget>(l2d.inventoryPage, "BottomItemContainer");
		l2d.l2dStaticLabels = Enumerable.Range(0, 27).Select(i => Child(l2d.gameObject, "Label" + i).AddComponent<UILabel>()).ToArray();
		// the angel's model: each motion moves PARAM_ARM_R from 0 to 1 in two frames, each expression sets PARAM_MOUTH_FORM
		l2d.chatBot.mocFile = new TextAsset("moc");
		l2d.chatBot.motionFiles = Enum.GetNames(typeof(L2DMotion)).Select(m => new TextAsset("$fps=30\nPARAM_ARM_R=0,1")).ToArray();
		l2d.chatBot.expressionFiles = Enum.GetNames(typeof(L2DExpression)).Select((e, i) => new TextAsset("{\"params\":[{\"id\":\"PARAM_MOUTH_FORM\",\"val\":" + i + ",\"calc\":\"set\"}]}")).ToArray();

		GameObject qna = Resources.Load<GameObject>("Live2D/Live2DQnA");
		qna.transform.parent = _prefabs.transform;
		qna.SetActive(false);
		qna.AddComponent<UIWidget>();
		L2DQnARoot root = qna.AddComponent<L2DQnARoot>();
		GameObject page = Path(qna, "MiddleDialogueContainer/DialogueContainer");
		page.AddComponent<UIWidget>();
		Path(page, "Layer 0/Frame");
		GameObject view = Path(page, "Layer 1/Scroll View");
		view.AddComponent<UIPanel>();
		view.AddComponent<UIScrollView>();
		L2DQnACatalog catalog = Add<L2DQnACatalog>(view, "Catalog");
		catalog.root = root;
		Fill(catalog);
		Add<UIWidget>(page, "Layer 1/Scroll Bar");
		Fill(Add<SimpleButton>(page, "Layer 2/BackButton")).gameObject.AddComponent<UIWidget>().gameObject.AddComponent<UIButton>();
		Add<UIWidget>(page, "Layer 2/Catalog");
		Add<UILabel>(page, "Layer 2/Catalog/BackText");
		Add<UILabel>(page, "Layer 2/TopQuestionLabel");
		Add<UITexture>(page, "Layer 3/Fade Grouping/Answer Image");
		Add<UISprite>(page, "Layer 3/Fade Grouping/Border");
		Add<UITexture>(page, "Layer 3/Fade Grouping/Black");
		Fill(Fill(Add<L2DQnAButton>(page, "QnAButtonPrefab/QnAButton")).gameObject.AddComponent<L2DQnAQ>());
		root.qGroup = Add<UIWidget>(view, "Group").transform;
		root.cGroup = Add<UIWidget>(page, "Layer 1/CatalogGroup").transform;
		root.title = Add<UILabel>(page, "Layer 2/Title");
		root.magGroup = Add<UIWidget>(page, "Layer 3/Fade Grouping/Magnifier");
		root.imgMagnifier = Add<UISprite>(page, "Layer 3/Fade Grouping/Magnifier/Icon");
		root.imgMagOutline = Add<UISprite>(page, "Layer 3/Fade Grouping/Magnifier/Outline");
	}

	// What a prefab or scene object holds besides its fields: arrays, children found by name, its model's data.
	private static readonly Dictionary<Type, Action<Component>> _shapes = new Dictionary<Type, Action<Component>>
	{
		{ typeof(SimpleButton), c => ((SimpleButton)c).uiSpriteArr = new[] { Child(c.gameObject, "Sprite").AddComponent<UISprite>() } },
		{ typeof(MenuController), c =>
			{
				((MenuController)c).titleMenu.AddComponent<UIPanel>();
				GameObject tutorial = ((MenuController)c).tutorialHolder;
				tutorial.AddComponent<UIWidget>();
				Fill(tutorial.AddComponent<TutorialMask>());
			}
		},
		{ typeof(MenuMainController), c => ((MenuMainController)c).dialog = Fill(Child(c.gameObject, "dialog").AddComponent<AnnouncementDialog>()).gameObject },
		{ typeof(MHScrollBar), c => c.gameObject.AddComponent<BoxCollider>() },
		// the filter panel's buttons: five elements, then the races
		{ typeof(FilterSortingController), c => ((FilterSortingController)c).filterBtnList.AddRange(Enumerable.Range(0, 11).Select(i =>
			{
				SimpleButton b = Fill(Child(c.gameObject, "Filter" + i).AddComponent<SimpleButton>());
				b.onPressSpriteArr = new string[1];
				b.onUpSpriteArr = new string[1];
				return b;
			})) },
		{ typeof(CardBackground), c => Child(((CardBackground)c).platform.gameObject, "Platform") },
		// the opening animations take two seconds
		{ typeof(LuckyDraw.LDTurnTable), c => ((LuckyDraw.LDTurnTable)c).self.AddComponent<Animation>().clip = new AnimationClip { name = "open", length = 2f } },
		{ typeof(LuckyDraw.LDCamera), c => ((LuckyDraw.LDCamera)c).cameraAnimationClip1.length = ((LuckyDraw.LDCamera)c).cameraAnimationClip2.length = 2f },
		{ typeof(SkeletonAnimation), c => c.gameObject.AddComponent<MeshRenderer>() },
		{ typeof(L2DQnAQ), c => c.gameObject.AddComponent<UIWidget>() },
		{ typeof(UIButton), c => c.gameObject.AddComponent<BoxCollider>() },
		{ typeof(MeshFilter), c => ((MeshFilter)c).sharedMesh = new Mesh { vertices = new Vector3[4] } },
		// the list grid takes its option and friend buttons from the pools
		{ typeof(VerticalGridController), c => ((VerticalGridController)c).gridView.isUsePool = true },
		{ typeof(ObjectPoolHelper), c =>
			{
				ObjectPoolHelper pools = (ObjectPoolHelper)c;
				pools.normalOptionBtnPool.AddComponent<ObjectPool>().prefab = Prefab<NormalOptionButton>().gameObject;
				pools.helperOptionBtnPool.AddComponent<ObjectPool>().prefab = Prefab<HelperOptionButton>().gameObject;
			}
		},
		{ typeof(AnnouncementItem), c =>
			{
				AnnouncementItem a = (AnnouncementItem)c;
				Child(a.tail.gameObject, "Left").AddComponent<UISprite>();
				Child(a.tail.gameObject, "Right").AddComponent<UISprite>();
				a.moreClickArea.gameObject.AddComponent<UIWidget>();
				a.headerBtn.gameObject.AddComponent<BoxCollider>();
			}
		},
		{ typeof(AnnouncementDialog), c =>
			{
				AnnouncementDialog a = (AnnouncementDialog)c;
				Child(c.gameObject, "Frame").AddComponent<UIWidget>();
				a.table.gameObject.AddComponent<UIWidget>();
				a.scrollViewSetterPanel.gameObject.AddComponent<UIScrollView>();
				a.closeLabel.transform.parent = Add<UIButton>(c.gameObject, "CloseButton").transform;
			}
		},
		{ typeof(Live2DManager), c => ShapeLive2D((Live2DManager)c) },
	};

	// What the scene's inspector sets: each empty object field gets an object of its type under the component (a component
	// of the game's own is set in turn; one the scene has, or one up the chain, is that one).
	public static T Fill<T>(T c) where T : Component
	{
		return Fill(c, new List<Component>());
	}

	static T Fill<T>(T c, List<Component> chain) where T : Component
	{
		chain.Add(c);
		// a grid's children are its buttons: what its fields point at sits beside it
		GameObject holder = c is MHGridView ? c.transform.parent.gameObject : c.gameObject;
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				object value = f.GetValue(c);
				if (f.IsInitOnly || f.Name.StartsWith("_") || _unset.Contains(t.Name + "." + f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null)))
					continue;
				if (ft.IsArray)
				{
					// an array of scene objects holds three; others are empty, as Unity serialises them
					Type et = ft.GetElementType();
					bool objects = et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et) && !et.IsAbstract;
					Array items = Array.CreateInstance(et, objects ? 3 : 0);
					for (int i = 0; i < items.Length; i++)
						items.SetValue(et == typeof(GameObject) ? (object)Child(holder, f.Name + i) : Child(holder, f.Name + i).AddComponent(et), i);
					f.SetValue(c, items);
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(c, Activator.CreateInstance(ft));
				else if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract))
				{
					// a prefab field points at an asset, out of play
					GameObject go = Child(_prefabs, f.Name);
					f.SetValue(c, ft == typeof(GameObject) ? (object)go : Fill(go.AddComponent(ft), chain));
				}
				else if (ft == typeof(GameObject))
					f.SetValue(c, Child(holder, f.Name));
				else if (ft == typeof(Transform))
					f.SetValue(c, Child(holder, f.Name).transform);
				else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(ft));
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
				{
					Component shared = _scene.Values.Concat(chain).FirstOrDefault(ft.IsInstanceOfType);
					Component made = shared ?? Child(holder, f.Name).AddComponent(ft);
					f.SetValue(c, made);
					if (shared == null && ft.Assembly == typeof(DialogManager).Assembly)
						Fill(made, chain);
					else if (shared == null && _shapes.ContainsKey(ft))
						_shapes[ft](made);
				}
			}
		}
		chain.RemoveAt(chain.Count - 1);
		Action<Component> shape;
		if (_shapes.TryGetValue(c.GetType(), out shape))
			shape(c);
		return c;
	}

	// The assets: prefabs kept out of play (under an inactive holder), as Resources or the inspector give them.
	private static GameObject _prefabs;

	// A prefab (Resources' template of the path) holding the script and what its fields point at.
	public static Component Prefab(string path, Type script)
	{
		GameObject template = Resources.Load<GameObject>(path);
		template.transform.parent = _prefabs.transform;
		return Fill(template.AddComponent(script));
	}

	public static T Prefab<T>() where T : Component
	{
		return (T)Prefab("Prefabs/" + typeof(T).Name, typeof(T));
	}

	// A tween player whose group ends at once (as the scene's short tweens do) and then calls method on target.
	static void Tween(UIPlayTween player, MonoBehaviour target, string method)
	{
		TweenAlpha tween = player.gameObject.AddComponent<TweenAlpha>();
		tween.duration = 0.05f;
		tween.enabled = false;
		player.onFinished.Add(new EventDelegate(target, method));
	}

	// The menu scene with the screens of the social, shop and settings pages, on the home page.
	public static MenuController Menu()
	{
		Scene(typeof(MenuController), typeof(MenuMainController), typeof(VerticalGridController), typeof(CardGridController), typeof(ObjectPoolHelper),
			typeof(InventoryController), typeof(FilterSortingController), typeof(SocialController), typeof(FriendRequestManager), typeof(ShopController),
			typeof(SettingMenuController), typeof(TeamEditController), typeof(MonsterProfileController), typeof(L2DMessage), typeof(MarqueeMessage), typeof(CardView), typeof(QACardView), typeof(ContactUsController), typeof(GameInfoController), typeof(MailContentController));
		MenuController menu = Get<MenuController>();
		Until(() => menu.currentView == MenuContent.Quest1 && !menu.moveViewBlock.gameObject.activeSelf);
		return menu;
	}

	// Moves the menu to the page and waits until it is in.
	public static void Page(MenuContent content)
	{
		MenuController menu = Get<MenuController>();
		menu.ShiftMiddleContent(content);
		Until(() => menu.currentView == content && !menu.moveViewBlock.gameObject.activeSelf);
	}

	// The lucky draw's prefabs (Resources LuckyDraw/...).
	public static void LuckyDraw()
	{
		Prefab("LuckyDraw/LuckyDrawScene", typeof(LuckyDraw.LuckyDrawManager));
		Prefab("Scenes/Scene901", typeof(CardBackground));
		// the ten brick models (LuckyDrawBrickType 0..9), quads
		Resources.Load<LuckyDraw.LDBrickMeshes>("LuckyDraw/LDBrickMeshes").meshes.AddRange(Enumerable.Range(0, 10).Select(i => new Mesh { vertices = new Vector3[4], uv = new Vector2[4] }));
		foreach (int monster in MonsterDB.GetMonsterDataDic().Keys)
			Prefab("Monsters/" + monster, typeof(MonsterPrefabData));
		foreach (string kind in new[] { "diamond", "friendPoint" })
		{
			Prefab("LuckyDraw/" + kind + "Camera", typeof(LuckyDraw.LDCamera));
			Prefab("LuckyDraw/" + kind + "TurnTable", typeof(LuckyDraw.LDTurnTable));
		}
		Prefab("LuckyDraw/TurnTableBGParticle", typeof(LuckyDraw.LuckyDrawBGParticle));
		Prefab("LuckyDraw/FP_trail", typeof(LuckyDraw.LuckyDrawFriendPointTrail));
		Prefab("LuckyDraw/LDBrick", typeof(LuckyDraw.LDBrick));
		Prefab("LuckyDraw/fpShowAllBricks", typeof(LuckyDraw.LuckyDrawFPShowAllBricks));
		Prefab("LuckyDraw/fp10ShowAllBricks", typeof(LuckyDraw.LuckyDrawFPShowAllBricks));
		Prefab("LuckyDraw/LuckyDrawCard", typeof(LuckyDraw.LDCard));
		Prefab("LuckyDraw/LDDiamondMergedEffect", typeof(LuckyDraw.LDDiamondMergeEffect));
	}

	public static T Current<T>() where T : BaseDialog
	{
		return DialogManager.GetInstance().GetCurrentDialog<T>();
	}
}

// Jobs 28-30: friends and requests, mail, help and contact.
[Collection("GameServer")]
public class SocialTests : IDisposable
{
	private readonly IDisposable _server = SocialRig.Start();

	public void Dispose()
	{
		_server.Dispose();
		PlayerLoop.Reset();
	}

	// Job 28: a player found by id gets a friend request; that player accepts it on the request page and each is in the
	// other's friend list.
	[Fact]
	public void FriendRequestSentBySearchIsAcceptedAndBothAreFriends()
	{
		string a = YPData.userData.uid;
		string b = SocialRig.Register("device-2");
		SocialRig.LogIn(a, "device-1");
		SocialRig.Menu();
		SocialRig.Page(MenuContent.FriendRequest);
		SmallInputDialog search = SocialRig.Current<SmallInputDialog>();
		search.input.value = b;
		search.OnConfirmButtonClicked();
		SocialRig.Until(() => SocialRig.Current<FriendRequestDialog>() != null);
		Assert.Equal("Player device-2", SocialRig.Current<FriendRequestDialog>().friendName.text);
		SocialRig.Current<FriendRequestDialog>().OnRequestButtonClicked();
		SocialRig.Settle();

		SocialRig.LogIn(b, "device-2");
		SocialController social = SocialRig.Get<SocialController>();
		SocialRig.Page(MenuContent.Social9);
		Assert.Equal(a, Assert.Single(social.friendConfirmDataList).friendData.friendId);
		social.ConfirmFriendRequest(social.friendConfirmDataList[0]);
		SocialRig.Until(() => social.friendConfirmDataList.Count == 0);
		SocialRig.Page(MenuContent.Social8);
		Assert.Equal(a, Assert.Single(social.helperButtonDataList).friendData.friendId);
		SocialRig.NoErrors();
	}

	// Job 28: with the friend list full, accepting a request says so and the request waits on the server.
	[Fact]
	public void AcceptWithAFullFriendListKeepsTheRequest()
	{
		string a = YPData.userData.uid;
		SocialRig.Register("device-2");
		SocialRig.Await<ReturnJSONData.UserSyncData>(done => APICallHelper.FriendRequestSend(a, done));
		SocialRig.LogIn(a, "device-1");
		SocialRig.Menu();
		SocialController social = SocialRig.Get<SocialController>();
		SocialRig.Page(MenuContent.Social9);
		YPData.userData.friendCapacity = 0;
		social.ConfirmFriendRequest(social.friendConfirmDataList[0]);
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null);
		Assert.Equal("LABEL_SEARCH_ID_SLOT_FULL", SocialRig.Current<SmallDialog>().messageLabel.text);
		Assert.Single(SocialRig.Await<ReturnJSONData.FriendListData>(done => APICallHelper.FriendRequestList(done, null)).friends);
		SocialRig.NoErrors();
	}

	// Makes the two players friends (a request of one, accepted by the other); the client plays as the first again.
	static void Befriend(string a, string tokenA, string b, string tokenB)
	{
		SocialRig.LogIn(b, tokenB);
		SocialRig.Await<ReturnJSONData.UserSyncData>(done => APICallHelper.FriendRequestSend(a, done));
		SocialRig.LogIn(a, tokenA);
		SocialRig.Await<ReturnJSONData.UserSyncData>(done => APICallHelper.FriendRequestAccept(b, done, null));
	}

	// Job 29: a message written in the thread with a friend reaches the friend's mailbox as unread; opening the thread
	// shows it and marks it read.
	[Fact]
	public void MailSentToAFriendIsInTheirMailboxUntilRead()
	{
		string a = YPData.userData.uid;
		string b = SocialRig.Register("device-2");
		SocialRig.Menu();
		Befriend(a, "device-1", b, "device-2");
		SocialController social = SocialRig.Get<SocialController>();
		SocialRig.Page(MenuContent.Social8);
		social.GoToMailContentPage(social.helperButtonDataList[0].friendData);
		MailContentController thread = SocialRig.Get<MailContentController>();
		SocialRig.Until(() => thread.gameObject.activeSelf);
		thread.input.value = "Hello there";
		thread.OnSendButtonClicked();
		SocialRig.Until(() => thread.table.GetComponentInChildren<MailContentDialog>().data.content == "Hello there");

		SocialRig.LogIn(b, "device-2");
		SocialRig.Page(MenuContent.MailBox);
		MailData mail = Assert.Single(social.mailDataList).mailData;
		Assert.Equal(new object[] { a, "Hello there", 1 }, new object[] { mail.uid, mail.message, mail.newCount });
		social.GoToMailContentPage(mail);
		SocialRig.Until(() => social.mailContentDataList.Count == 1 && mail.newCount == 0);
		Assert.Equal("Hello there", social.mailContentDataList[0].content);
		Assert.True(social.mailContentDataList[0].isOpponent);
		SocialRig.NoErrors();
	}

	// Issue 26: a mail tapped in the mailbox opens its thread, and the loading dialog goes (Back and later dialogs are free).
	[Fact]
	public void MailTappedInTheMailboxOpensItsThreadAndTheLoadingDialogGoes()
	{
		string a = YPData.userData.uid;
		string b = SocialRig.Register("device-2");
		Befriend(a, "device-1", b, "device-2");
		SocialRig.Await<ReturnJSONData.SocialMailSendMsgData>(done => APICallHelper.MailSend(b, "Hello there", done));
		SocialRig.LogIn(b, "device-2");
		SocialRig.Menu();
		SocialRig.Page(MenuContent.MailBox);
		MenuRig.Click(VerticalGridController.GetInstance().gridView.GetComponentsInChildren<HelperOptionButton>().First(o => o.gameObject.activeSelf));
		MailContentController thread = SocialRig.Get<MailContentController>();
		SocialRig.Until(() => thread.gameObject.activeSelf);
		Assert.Equal("Hello there", thread.table.GetComponentInChildren<MailContentDialog>().data.content);
		SocialRig.Until(() => !DialogManager.GetInstance().isShowing);
		SocialRig.NoErrors();
	}

	// Taps the option of the list page's grid with the text and waits until the page it opens is in.
	static void Tap(string text, MenuContent next)
	{
		NormalOptionButton option = VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>().First(o => o.optionData.text == text);
		option.OnClick();
		SocialRig.Until(() => SocialRig.Get<MenuController>().currentView == next && !SocialRig.Get<MenuController>().moveViewBlock.gameObject.activeSelf);
	}

	// Job 30: contact us: a question of the stone topic opens the form; sent with an email and a message, the report goes
	// to the server and the player is told it was sent.
	[Fact]
	public void ContactFormReportIsSentToTheServer()
	{
		SocialRig.Menu();
		SocialRig.Page(MenuContent.ContactUs);
		Tap("LABEL_CONTACTUS_TITLE1", MenuContent._subInfoDepth1);
		Tap("LABEL_CONTACT_US_TITLE_1.1", MenuContent.ContactUs2);
		ContactUsController form = SocialRig.Get<ContactUsController>();
		SocialRig.Until(() => form.content.activeSelf);
		Assert.Equal("LABEL_CONTACT_US_CONTENT_1.1", form.descriptionLabel.text);
		form.emailInput.value = "player@example.com";
		form.messageInput.value = "My stones are gone";
		form.sendButton.OnClick();
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null && SocialRig.Current<SmallDialog>().messageLabel.text == "LABEL_CONTACTUS_SENT");
		Assert.Equal(string.Empty, form.messageInput.value);
		SocialRig.NoErrors();
	}

	// Job 30: the game guide: a topic lists its entries; an entry opens its article in place of the list (the list goes out).
	[Fact]
	public void GameGuideEntryOpensItsArticleInPlaceOfTheList()
	{
		SocialRig.Menu();
		SocialRig.Page(MenuContent.GameInfo);
		Tap("LABEL_GAMEINFO_TITLE1", MenuContent._subInfoDepth1);
		Tap("LABEL_GAMEINFO_TITLE_1.1", MenuContent._subInfoDepth2);
		GameInfoController article = SocialRig.Get<GameInfoController>();
		SocialRig.Until(() => article.content.activeSelf);
		Assert.Equal("LABEL_GAMEINFO_CONTENT_1.1", article.contentLabel.text);
		Assert.Equal(0f, VerticalGridController.GetInstance().panel.alpha);
		SocialRig.NoErrors();
	}

	// The reward page's row of the prize with that name.
	static NormalOptionButton RewardRow(string name)
	{
		return VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>().First(o => o.gameObject.activeSelf && o.optionData.rewardData.rewardName == name);
	}

	// Job 6: the news panel tells of the reward box and leads to the reward page; the completed mission's row, tapped and
	// confirmed in the reward dialog, is claimed on the server (the player has its stones) and shows as obtained.
	[Fact]
	public void MissionRewardConfirmedInTheRewardDialogIsClaimedOnTheServer()
	{
		SocialRig.ClearFirstFloor(false);
		SocialRig.Menu();
		Assert.Equal(1, YPData.userData.newMissionReward);
		AnnouncementItem news = SocialRig.Get<MenuMainController>().dialog.GetComponentsInChildren<AnnouncementItem>(true).First(i => i.title.text == YPData.notifications.rewardMessage);
		news.LikeBtnClick();
		SocialRig.Until(() => SocialRig.Get<MenuController>().currentView == MenuContent.RewardPage && !SocialRig.Get<MenuController>().moveViewBlock.gameObject.activeSelf);
		int stones = YPData.userData.stone;
		MenuRig.Click(RewardRow("Clear the First Battle floor"));
		SocialRig.Until(() => SocialRig.Current<SmallIconDialog>() != null);
		SocialRig.Current<SmallIconDialog>().OnConfirmButtonClicked();
		SocialRig.Until(() => YPData.userData.stone == stones + 3);
		Assert.Equal(0, YPData.userData.newMissionReward);
		SocialRig.Until(() => RewardRow("Clear the First Battle floor").rightFrameLabel.text == "[FFED00FF]LABEL_OBTAINED[-]");
		SocialRig.NoErrors();
	}

	// Issue 26: the social page's reward button opens the reward page with the reward box's gifts (to obtain) and the missions
	// (one not done yet); a gift tapped and confirmed is claimed on the server (the player has its coins) and leaves the page.
	[Fact]
	public void RewardPageListsTheGiftsAndMissionsAndClaimsAGift()
	{
		SocialRig.Menu();
		SocialRig.Page(MenuContent.Social1);
		MenuRig.Click(SocialRig.Get<SocialController>().rewardPageBtn);
		SocialRig.Until(() => SocialRig.Get<MenuController>().currentView == MenuContent.RewardPage && !SocialRig.Get<MenuController>().moveViewBlock.gameObject.activeSelf);
		Assert.Equal("LABEL_OBTAIN", RewardRow("Welcome gift").rightFrameLabel.text);
		Assert.Equal("LABEL_OBTAIN", RewardRow("Welcome coins").rightFrameLabel.text);
		Assert.Equal("LABEL_NOT_COMPLETE", RewardRow("Clear the First Battle floor").rightFrameLabel.text);
		int gold = YPData.userData.gold;
		MenuRig.Click(RewardRow("Welcome coins"));
		SocialRig.Until(() => SocialRig.Current<SmallIconDialog>() != null);
		SocialRig.Current<SmallIconDialog>().OnConfirmButtonClicked();
		SocialRig.Until(() => YPData.userData.gold == gold + 1000);
		SocialRig.Until(() => VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>().Count(o => o.gameObject.activeSelf) == 2);
		Assert.DoesNotContain("Welcome coins", VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>().Where(o => o.gameObject.activeSelf).Select(o => o.optionData.rewardData.rewardName));
		SocialRig.NoErrors();
	}
}
