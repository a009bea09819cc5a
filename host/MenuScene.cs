// The menu scene ("LoadingScene2", "MenuScene") as Unity would load it: under the UI root the menu's scripts, each on its
// object with the parts its fields point at, the buttons the scene binds, and the prefabs the menu's flows load from
// Resources; the dialogs' and the Live2D assistant's prefabs (boot prefabs, shared with the boot scene).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class MenuScene
	{
		// The menu's scripts, one object each under the UI root.
		static readonly Type[] _scripts =
		{
			typeof(DialogManager), typeof(MenuController), typeof(MenuMainController), typeof(AnnouncementDialog), typeof(WorldMapController),
			typeof(VerticalGridController), typeof(CardGridController), typeof(ObjectPoolHelper), typeof(InventoryController), typeof(FilterSortingController),
			typeof(MonsterProfileController), typeof(CardView), typeof(QACardView), typeof(SkillDialogController), typeof(TeamEditController),
			typeof(ShopController), typeof(SocialController), typeof(FriendRequestManager), typeof(FriendShowcase), typeof(MailContentController),
			typeof(SettingMenuController), typeof(GameInfoController), typeof(ContactUsController), typeof(UserProfolioController), typeof(CreditsController),
			typeof(Piece.RewardManager), typeof(MissionMessageManager), typeof(MarqueeMessage), typeof(L2DMessage), typeof(StoryManager), typeof(LuckyDraw.LuckyDrawResultPanel),
			typeof(FloorLeaderboard),
		};

		// How many objects the scene puts in an array or list field (arrays of objects not named: three; lists: none).
		static readonly Dictionary<string, int> _counts = new Dictionary<string, int>
		{
			{ "cardButtonHolderList", 5 }, { "monsterInfoArr", 5 }, { "editTeamCardList", 5 }, { "page1PartList", 1 }, { "uiSpriteArr", 1 },
			{ "onPressSpriteArr", 1 }, { "onUpSpriteArr", 1 }, { "filterBtnList", 11 }, { "buttons", 6 }, { "buttonLabels", 6 },
			{ "updateMaterialBtnList", 5 }, { "miniIconArr", 5 }, { "materialButtons", 5 }, { "statToggles", 3 }, { "statLabels", 3 },
			{ "holderArr", 4 }, { "monsterIconHolderArr", 5 }, { "top5LeaderHolderArr", 5 }, { "top5HelperHolderArr", 5 }, { "top5usedLabelArr", 5 },
			{ "top5LeaderLabelArr", 5 }, { "top5HelperLabelArr", 5 }, { "cardGrids", 11 }, { "showRing", 8 }, { "stages", 0 },
			{ "sptMonsterIcons", 6 }, { "sptMonsterIconFrames", 6 }, { "sptEmptyIcons", 6 }, { "evolMaterialHolderList", 5 },
			{ "mainFireBallArr", 5 }, { "emptyIconArr", 5 }, { "onCardEffectArr", 5 }, { "materialCardArr", 5 }, { "userRankBoxList", 1 },
			{ "charIcons", 5 }, { "charBkIcons", 5 }, { "charLvLabels", 5 }, { "charExpLabels", 5 }, { "expBars", 5 },
		};

		// The pages the bottom menu's buttons open (MenuController.ShiftMiddleContent, bound by the scene).
		static readonly KeyValuePair<string, MenuContent>[] _pages =
		{
			new KeyValuePair<string, MenuContent>("HomeButton", MenuContent.Quest1), new KeyValuePair<string, MenuContent>("QuestButton", MenuContent.Quest2),
			new KeyValuePair<string, MenuContent>("TeamButton", MenuContent.Team1), new KeyValuePair<string, MenuContent>("InventoryButton", MenuContent.Inventory1),
			new KeyValuePair<string, MenuContent>("DrawCardButton", MenuContent.DrawCard1), new KeyValuePair<string, MenuContent>("SocialButton", MenuContent.Social1),
		};

		public static readonly Wiring wiring = new Wiring();

		static MenuScene()
		{
			Func<FieldInfo, int> three = wiring.count;
			wiring.count = f => _counts.ContainsKey(f.Name) ? _counts[f.Name] : three(f);
			// a singleton not in the scene is not a part: the scene's own (or the boot's) is the one
			wiring.isPart = t => t.GetMethod("GetInstance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy) == null;
			wiring.isAsset = f => f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name == "announcementItem" || f.Name == "pfStage";
			// a grid's own children are its buttons: what its fields point at sits beside it; the assistant's parts are in its content
			wiring.place = c => c is MHGridView ? c.transform.parent : c is Live2DManager && ((Live2DManager)c).content != null ? ((Live2DManager)c).content.transform : c.transform;
			foreach (string field in new[] { "Live2DManager.qnAPage", "Live2DManager.qaScript", "Live2DManager.topQuestionLabel", "Live2DManager.backButton", "Live2DManager.qnAButtonPrefab",
				"Live2DManager.qnAScrollView", "Live2DManager.topTextScript", "L2DQnAQ.parentQ", "L2DQnAQ.follow", "MenuMainController.dialog", "ArthurStage.arthur" })
				wiring.unset.Add(field);
			wiring.scripts["stageButtonPrefab"] = typeof(StageButton);
			wiring.scripts["newFloorBtnPrefab"] = typeof(NewFloorButton);
			wiring.scripts["limitItemPrefab"] = typeof(FloorInfoListItem);
			wiring.scripts["videoItemPrefab"] = typeof(FloorInfoListVideo);
			wiring.scripts["cardButtonPrefab"] = typeof(CardButton);
			wiring.scripts["goBattleResult"] = typeof(BattleResultController);
			wiring.scripts["pfStage"] = typeof(ArthurStage);
			// the assistant's merge preview: the item, the other material and the result, each in an item box, as each result of the merge's result box
			foreach (string box in new[] { "invCombPreviewUpperBox", "invCombPreviewLowerBox", "invCombPreviewMiddleBox", "invRewardItemBoxPrefab" })
				wiring.scripts[box] = typeof(L2DInvSmallItemContainer);
			Dictionary<Type, Action<Component>> s = wiring.shapes;
			// sprites are cut from the menu's atlas; a button is hit by its collider; models have a mesh
			s[typeof(UISprite)] = c => ((UISprite)c).atlas = Resources.Load<UIAtlas>("(host)/MenuAtlas");
			s[typeof(UIButton)] = c => Wiring.Collider(c);
			s[typeof(SimpleButton)] = c => { if (c.GetComponent<UISprite>() == null) c.gameObject.AddComponent<UISprite>(); Wiring.Collider(c); };
			s[typeof(MHScrollBar)] = c => Wiring.Collider(c);
			s[typeof(MeshFilter)] = c => ((MeshFilter)c).sharedMesh = new Mesh { vertices = new Vector3[4] };
			s[typeof(SkeletonAnimation)] = c => c.gameObject.AddComponent<MeshRenderer>();
			s[typeof(MHGridView)] = c => ((MHGridView)c).isUsePool = true;
			s[typeof(DialogManager)] = c =>
			{
				DialogManager d = (DialogManager)c;
				d.maskCollider.gameObject.AddComponent<MHPlaySound>();
				Wiring.Tween(d.closeTweenPlayer, d, "OnCloseCompleted");
			};
			s[typeof(BaseDialog)] = c =>
			{
				BaseDialog d = (BaseDialog)c;
				Wiring.Add<UIPanel>(c.gameObject, "Clip");
				Wiring.Tween(d.showTweenPlayer, d, "OnShowCompleted");
				Wiring.Taps(c, "confirmButton:OnConfirmButtonClicked", "cancelButton:OnCancelButtonClicked", "shareButton:OnShareButtonClicked", "closeButton:OnCloseButtonClicked");
			};
			s[typeof(BagFullDialog)] = c => Wiring.Taps(c, "bagButton:OnBagButtonClicked");
			s[typeof(FriendRequestDialog)] = c => Wiring.Taps(c, "requestButton:OnRequestButtonClicked");
			s[typeof(ThreeButtonDialog)] = c => Wiring.Taps(c, "function1:OnFunctionBtn1Clicked", "function2:OnFunctionBtn2Clicked", "cancel:OnCancelBtnClicked");
			s[typeof(RewardCardDialog)] = c => Wiring.Taps(c, "confirmBtn:OnConfirmButtonClicked", "detailBtn:OnDetailButtonClicked", "shareBtn:OnShareButtonClicked",
				"continueBtn:OnContinueButtonClicked", "moveOnButton:OnMoveOnButtonClicked", "drawAgainButton:DrawAgainButton", "backButton:BackPage");
			s[typeof(NewCardDialog)] = c => Wiring.Taps(c, "detailBtn:OnDetailButtonClicked", "shareBtn:OnShareButtonClicked", "continueBtn:OnContinueButtonClicked",
				"moveOnButton:OnMoveOnButtonClicked", "skipButton:OnSkipButtonClicked");
			s[typeof(MenuController)] = c =>
			{
				MenuController menu = (MenuController)c;
				menu.titleMenu.AddComponent<UIPanel>();
				menu.tutorialHolder.AddComponent<UIWidget>();
				wiring.Wire(menu.tutorialHolder.AddComponent<TutorialMask>());
				foreach (KeyValuePair<string, MenuContent> page in _pages)
				{
					MenuContent content = page.Value;
					Wiring.Collider(Wiring.Add<UIButton>(menu.goBottomHolder, page.Key)).onClick.Add(new EventDelegate(() => menu.ShiftMiddleContent(content)));
				}
				Wiring.Collider(Wiring.Add<UIButton>(menu.titleMenu, "BackButton")).onClick.Add(new EventDelegate(() => menu.BackAction(false)));
				// the title's function button (its label the sort) opens the sorts and filters, the inventory's set (0); the guide button the assistant
				UIButton function = Wiring.Collider(Wiring.Add<UIButton>(menu.titleMenu, "FunctionButton"));
				menu.functionButtonLabel.transform.parent = function.transform;
				function.onClick.Add(new EventDelegate(() => Get<FilterSortingController>().Show(0)));
				menu.guiderButton.Init(GameTools.CreateCallback(() => Live2DManager.GetInstance().Show()));
			};
			// the event banner's page dots
			s[typeof(EventBannerRoot)] = c =>
			{
				EventBannerRoot e = (EventBannerRoot)c;
				for (int i = 0; i < e.balls.Length; i++)
					e.balls[i] = Wiring.Add<UISprite>(e.ballGrid.gameObject, "Ball" + i);
			};
			// the news panel (its frame first: the home page measures it; its close button holds its label) comes down over the home page
			s[typeof(MenuMainController)] = c => ((MenuMainController)c).dialog = Get<AnnouncementDialog>().gameObject;
			s[typeof(AnnouncementDialog)] = c =>
			{
				AnnouncementDialog a = (AnnouncementDialog)c;
				Wiring.Add<UIWidget>(c.gameObject, "Frame").transform.SetAsFirstSibling();
				a.table.gameObject.AddComponent<UIWidget>();
				a.scrollViewSetterPanel.gameObject.AddComponent<UIScrollView>();
				a.closeLabel.transform.parent = Wiring.Add<UIButton>(c.gameObject, "CloseButton").transform;
				Wiring.Taps(c, "closeButton:OnCloseButtonClicked", "btnNext:OnNextButtonClicked", "rewardButton:GoToReward", "friendRequestButton:GoToFriendRequest");
			};
			s[typeof(AnnouncementItem)] = c =>
			{
				AnnouncementItem a = (AnnouncementItem)c;
				Wiring.Add<UISprite>(a.tail.gameObject, "Left");
				Wiring.Add<UISprite>(a.tail.gameObject, "Right");
				a.moreClickArea.gameObject.AddComponent<UIWidget>();
				Wiring.Collider(a.headerBtn);
				Wiring.Taps(c, "likeButton:LikeBtnClick");
			};
			s[typeof(MailContentController)] = c => Wiring.Taps(c, "sendButton:OnSendButtonClicked", "closeButton:CloseBtnClick", "popup:ClosePopup");
			// the card view's rarity words, one a rarity (the evolution shows the new card's)
			s[typeof(CardView)] = c =>
			{
				Wiring.Taps(c, "closeButton:OnCloseButtonClicked", "cardInfoButton:OnSkillInfoButtonClicked", "playAttackButton:OnPlayAttackButtonClicked",
					"chatBotButton:OnChatBotButtonClicked");
				foreach (string rarity in Enum.GetNames(typeof(RARITY_LEVEL)))
					Wiring.Child(((CardView)c).goRarityObj, rarity);
			};
			s[typeof(L2DMessage)] = c => Wiring.Taps(c, "content:OnClicked");
			s[typeof(L2DInvSmallItemContainer)] = c => Wiring.Taps(c, ":OnItemClicked");
			s[typeof(FriendRequestButtons)] = c => Wiring.Taps(c, "groupAccept:OnClickLeft", "groupReject:OnClickRight");
			s[typeof(TeamEditController)] = c => Wiring.Taps(c, "selectMembersButton:SelectMembers", "shiftInfoButton:ShiftInfo");
			s[typeof(SocialController)] = c => Wiring.Taps(c, "communityWebButton:ViewCommunityWeb");
			s[typeof(CardBackground)] = c => Wiring.Child(((CardBackground)c).platform.gameObject, "Platform");
			s[typeof(ObjectPoolHelper)] = c =>
			{
				ObjectPoolHelper h = (ObjectPoolHelper)c;
				Pool(h.normalOptionBtnPool, typeof(NormalOptionButton));
				Pool(h.cardBtnPool, typeof(CardButton));
				Pool(h.floorOptionBtnPool, typeof(FloorOptionButton2));
				Pool(h.helperOptionBtnPool, typeof(HelperOptionButton));
				Wiring.Add<UISprite>(Pool(h.teamMiniIconPool, typeof(UISprite)), "Race");
				Pool(h.lightCardBtnPool, typeof(LightCardButton));
			};
			// the enhancement page's animation works on the page's own card, buttons and labels
			s[typeof(InventoryController)] = c =>
			{
				InventoryController i = (InventoryController)c;
				UpgradeAnimation a = i.upgradeAnimation;
				a.selectCardBtn = i.selectCardButton;
				a.confirmBtn = i.confirmUpgradeBtn;
				a.cardBtnArr = i.updateMaterialBtnList.ToArray();
				foreach (FieldInfo f in typeof(UpgradeAnimation).GetFields())
				{
					FieldInfo same = typeof(InventoryController).GetField(f.Name);
					if (same != null && same.FieldType == f.FieldType && typeof(Component).IsAssignableFrom(f.FieldType))
						f.SetValue(a, same.GetValue(i));
				}
				// each result's words play their animation; the evolve button's label blinks its warning
				foreach (GameObject w in a.completeWordings)
					Wiring.Add<Animator>(w, "Wording");
				i.confirmEvolBtn.uiLabel = (UILabel)wiring.Part(i.confirmEvolBtn, "MhLabel", typeof(MHLabel));
			};
			// the news line's ends
			s[typeof(MarqueeMessage)] = c =>
			{
				((MarqueeMessage)c).positionLeft.localPosition = new Vector3(-300f, 0f, 0f);
				((MarqueeMessage)c).positionRight.localPosition = new Vector3(300f, 0f, 0f);
				Wiring.Taps(c, "closeButton:OnCloseButtonClicked");
			};
			// the lucky draw's opening animations take two seconds and leave the camera before the turntable (the game puts the
			// camera 1000 to the right of it); a brick is touched by its collider
			s[typeof(LuckyDraw.LDTurnTable)] = c => ((LuckyDraw.LDTurnTable)c).self.AddComponent<Animation>().clip = new AnimationClip { name = "open", length = 2f };
			s[typeof(LuckyDraw.LDCamera)] = c =>
			{
				LuckyDraw.LDCamera camera = (LuckyDraw.LDCamera)c;
				camera.cameraAnimationClip1.length = camera.cameraAnimationClip2.length = 2f;
				camera.cameraInstance.transform.localPosition = new Vector3(-1000f, 3f, -8f);
			};
			s[typeof(LuckyDraw.LDBrick)] = c => ((LuckyDraw.LDBrick)c).colliderObject.AddComponent<BoxCollider>().size = new Vector3(1.1f, 0.385f, 1f);
			s[typeof(L2DQnAQ)] = c => c.gameObject.AddComponent<UIWidget>();
			// the result's buttons: the retry (the floor's battle page) and the quit (the floor list); a tap on its background skips the counting
			s[typeof(BattleResultController)] = c =>
			{
				((BattleResultController)c).bottomPanel.gameObject.AddComponent<UIScrollView>();
				Wiring.Taps(c, "retryButton:Retry", "quitButton:Quit", "goBg:Skip");
			};
			// the event world: its entrance on the world map; the mirror's floor list scrolls by its bar; a floor's info and the
			// leaderboard show their parts in their frame and panel; the battle button is on the battle's preview
			s[typeof(WorldMapController)] = c =>
			{
				WorldMapController map = (WorldMapController)c;
				Wiring.Collider(Wiring.Add<ArthurEntrance>(map.goWorldMap, "ArthurEntrance"));
				map.enterBattleBtn.transform.SetParent(map.goBattlePreview.transform, false);
			};
			s[typeof(MirrorArthur)] = c =>
			{
				MirrorArthur m = (MirrorArthur)c;
				m.viewer.gameObject.AddComponent<UIPanel>();
				m.viewer.verticalScrollBar = m.scroll;
				m.scroll.backgroundWidget = Wiring.Add<UISprite>(m.scroll.gameObject, "Background");
				m.scroll.foregroundWidget = Wiring.Add<UISprite>(m.scroll.gameObject, "Foreground");
			};
			s[typeof(NewFloorButton)] = c => { c.gameObject.AddComponent<UIDragScrollView>(); ((NewFloorButton)c).btnMask.AddComponent<UISprite>(); };
			s[typeof(FloorInfoRoot)] = c => Under(c, ((FloorInfoRoot)c).frame);
			// the leaderboard's rows wrap in its scroll view. The wrap content reads the widget of each row, which the game sets up
			// while the leaderboard's panel is hidden and hides past the ranking's last (MHUIWrapContent.UpdateItem): one row (the
			// wrap content moves it along the ranking), the scroll view beside the panel, no row culled out of the view
			s[typeof(FloorLeaderboard)] = c =>
			{
				Func<string, FieldInfo> field = n => typeof(FloorLeaderboard).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance);
				UIScrollView view = (UIScrollView)field("scrollView").GetValue(c);
				Transform rows = ((Component)field("wrapContent").GetValue(c)).transform;
				field("scrollViewPanel").SetValue(c, view.gameObject.AddComponent<UIPanel>());
				rows.SetParent(view.transform, false);
				((MHUIWrapContent)field("wrapContent").GetValue(c)).cullContent = false;
				((List<UserRankBox>)field("userRankBoxList").GetValue(c))[0].transform.SetParent(rows, false);
				Under(c, (UIPanel)field("panel").GetValue(c));
				view.transform.SetParent(c.transform, false);
			};
			s[typeof(Live2DManager)] = c => ShapeLive2D((Live2DManager)c);
			// the enhancement's 3D camera: its mask darkens the card
			s[typeof(UpgradeEffectStarter)] = c => (((UpgradeEffectStarter)c).mask = Wiring.Add<MeshRenderer>(c.gameObject, "Mask")).material = new Material((Shader)null);
		}

		public static T Get<T>() where T : Component
		{
			return (T)wiring.scene.Find(c => c is T);
		}

		// The script's parts hang in its holder (shown and hidden with it).
		static void Under(Component c, Component holder)
		{
			foreach (Transform part in Enumerable.Range(0, c.transform.childCount).Select(c.transform.GetChild).ToList())
				if (part != holder.transform) part.SetParent(holder.transform, false);
		}

		// A pool of the menu's buttons: the prefab it copies from.
		static GameObject Pool(GameObject pool, Type button)
		{
			return pool.AddComponent<ObjectPool>().prefab = wiring.Prefab("(host)/Pools/" + button.Name, button).gameObject;
		}

		// The Live2D assistant's prefab: its pages under Content/UI, its model's data, and the Q&A page's prefab (Resources
		// Live2D/Live2DQnA, saved inactive; the page shows it when it opens).
		static void ShapeLive2D(Live2DManager l2d)
		{
			l2d.gameObject.AddComponent<UIPanel>();
			GameObject ui = Wiring.Child(l2d.content, "UI");
			ui.AddComponent<UIRoot>();
			l2d.uIFront = Wiring.Child(ui, "Front");
			l2d.commonPage = Wiring.Child(ui, "Front/CommonPage");
			l2d.commonPage.AddComponent<UIWidget>();
			l2d.commInventoryButton.transform.SetParent(l2d.commonPage.transform, false);
			Wiring.Child(l2d.commonPage, "BottomAnchor");
			l2d.topCommonTextBlock = Wiring.Add<UIWidget>(l2d.commonPage, "TopTextBoard");
			GameObject board = l2d.topCommonTextBlock.gameObject;
			board.AddComponent<L2DTopText>();
			board.AddComponent<TweenPosition>().enabled = false;
			Wiring.Add<UIPanel>(board, "Text Area").gameObject.AddComponent<UIScrollView>();
			l2d.topCommonText = Wiring.Add<UILabel>(board, "Text Area/TextContents");
			Wiring.Add<UIScrollBar>(board, "ScrollBar/Scroll Bar").gameObject.AddComponent<UIWidget>();
			Wiring.Add<UISprite>(board, "Frame");
			Wiring.Add<UILabel>(board, "FB Share/Label");
			Wiring.Child(board, "FB Share").AddComponent<UIWidget>();
			// what the pages' widgets hold besides (the components the code gets from them)
			foreach (Component w in new Component[] { l2d.dailyBoardImage, l2d.topDVAnchor, l2d.invRewardItem, l2d.confirmOption })
				w.gameObject.AddComponent<TweenAlpha>();
			foreach (Component w in new Component[] { l2d.topDVAnchor, l2d.invItemUseAdjScrollnConfirm, l2d.invCombPreviewScrollnConfirm, l2d.confirmOption })
				w.gameObject.AddComponent<UIPlayTween>();
			// the potion's give/confirm panel and the merge's combine/confirm panel turn, then take touches again; the gift flies with the item's icon
			Wiring.Tween(l2d.invItemUseAdjScrollnConfirm.GetComponent<UIPlayTween>(), l2d, "InvItemUseAdjBoxColliderEnable");
			Wiring.Tween(l2d.invCombPreviewScrollnConfirm.GetComponent<UIPlayTween>(), l2d, "InvCombPreviewBoxColliderEnable");
			GameObject gift = Wiring.Child(Wiring.Asset("Live2D/Effect/Live2D_Gift"), "Icon");
			if (gift.GetComponent<UISprite>() == null) gift.AddComponent<UISprite>();
			// the merge's effect shows the two materials' icons and the result's
			GameObject combine = Wiring.Asset("Live2D/Effect/Live2D_CombineItem_animation");
			for (int i = combine.transform.childCount; i < 3; i++)
				Wiring.Add<UISprite>(combine, "Icon" + i);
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
			L2DInvSmallItemContainer box = wiring.Prefab<L2DInvSmallItemContainer>("Prefabs/L2DInvSmallItemContainer");
			box.smallItem.gameObject.AddComponent<UIWidget>();
			box.smallItem.gameObject.AddComponent<TweenAlpha>();
			box.smallItemQuantityFrame.gameObject.AddComponent<UIPlayTween>();
			l2d.l2DRRSmallItemContainer = box.gameObject;
			Wiring.Add<UIWidget>(l2d.RegularRewardPage, "BoardContainer");
			Wiring.Add<UIWidget>(l2d.inventoryPage, "BottomItemContainer");
			l2d.l2dStaticLabels = Enumerable.Range(0, 27).Select(i => Wiring.Add<UILabel>(l2d.gameObject, "Label" + i)).ToArray();
			// the angel's model: each motion moves PARAM_ARM_R from 0 to 1 in two frames, each expression sets PARAM_MOUTH_FORM
			l2d.chatBot.mocFile = new TextAsset("moc");
			l2d.chatBot.motionFiles = Enum.GetNames(typeof(L2DMotion)).Select(m => new TextAsset("$fps=30\nPARAM_ARM_R=0,1")).ToArray();
			l2d.chatBot.expressionFiles = Enum.GetNames(typeof(L2DExpression)).Select((e, i) => new TextAsset("{\"params\":[{\"id\":\"PARAM_MOUTH_FORM\",\"val\":" + i + ",\"calc\":\"set\"}]}")).ToArray();
			Wiring.Taps(l2d, "Content/CloseButton:OnCloseButtonClicked", "Content/HelpButton:OnHelpButtonClicked", "soundButtonToggle:OnSoundButtonToggle", "commRewardEn:OnRewardButtonClicked",
				"getOption:RR_OnGetButtonClicked", "confirmOption:RR_OnConfirmButtonClicked", "invItemUseAdjSendButton:InvOnItemUseAdjSendClicked",
				"invLeftArrow:InvOnLeftArrowClicked", "invRightArrow:InvOnRightArrowClicked", "commInventoryButton:OnInventoryButtonClicked", "invItemUseAdjBoxColliderConfirm:InvOnItemUseAdjConfirmClicked",
				"invCombPreviewCombineButton:InvOnCombPreviewMergeClicked", "invCombPreviewBoxColliderConfirm:InvOnCombPreviewConfirmClicked");

			GameObject qna = Wiring.Asset("Live2D/Live2DQnA");
			if (qna.GetComponent<L2DQnARoot>() != null) return;
			qna.SetActive(false);
			qna.AddComponent<UIWidget>();
			L2DQnARoot root = qna.AddComponent<L2DQnARoot>();
			GameObject page = Wiring.Child(qna, "MiddleDialogueContainer/DialogueContainer");
			page.AddComponent<UIWidget>();
			Wiring.Child(page, "Layer 0/Frame");
			GameObject view = Wiring.Child(page, "Layer 1/Scroll View");
			view.AddComponent<UIPanel>();
			view.AddComponent<UIScrollView>();
			L2DQnACatalog catalog = Wiring.Add<L2DQnACatalog>(view, "Catalog");
			catalog.root = root;
			wiring.Wire(catalog);
			view.GetComponent<UIScrollView>().verticalScrollBar = Wiring.Add<UIScrollBar>(page, "Layer 1/Scroll Bar");
			Wiring.Child(page, "Layer 1/Scroll Bar").AddComponent<UIWidget>();
			wiring.Wire(Wiring.Add<SimpleButton>(page, "Layer 2/BackButton")).gameObject.AddComponent<UIWidget>().gameObject.AddComponent<UIButton>();
			Wiring.Add<UIWidget>(page, "Layer 2/Catalog");
			Wiring.Add<UILabel>(page, "Layer 2/Catalog/BackText");
			Wiring.Add<UILabel>(page, "Layer 2/TopQuestionLabel");
			Wiring.Add<UITexture>(page, "Layer 3/Fade Grouping/Answer Image");
			Wiring.Add<UISprite>(page, "Layer 3/Fade Grouping/Border");
			Wiring.Add<UITexture>(page, "Layer 3/Fade Grouping/Black");
			wiring.Wire(wiring.Wire(Wiring.Add<L2DQnAButton>(page, "QnAButtonPrefab/QnAButton")).gameObject.AddComponent<L2DQnAQ>());
			root.qGroup = Wiring.Add<UIWidget>(view, "Group").transform;
			root.cGroup = Wiring.Add<UIWidget>(page, "Layer 1/CatalogGroup").transform;
			root.title = Wiring.Add<UILabel>(page, "Layer 2/Title");
			root.magGroup = Wiring.Add<UIWidget>(page, "Layer 3/Fade Grouping/Magnifier");
			root.imgMagnifier = Wiring.Add<UISprite>(page, "Layer 3/Fade Grouping/Magnifier/Icon");
			root.imgMagOutline = Wiring.Add<UISprite>(page, "Layer 3/Fade Grouping/Magnifier/Outline");
		}

		// The boot's prefabs that the dialogs and the assistant use everywhere: every dialog of DialogType (Resources
		// Dialogs/<type>, with its script: the new-card dialog is a RewardCardDialog, the battle's special one a NewCardDialog;
		// the loading dialog has none of its own) and the Live2D assistant (Resources Live2D/Live2DManager).
		public static void LoadDialogs()
		{
			foreach (DialogType type in Enum.GetValues(typeof(DialogType)))
			{
				Type script = type == DialogType.NewCardDialog ? typeof(RewardCardDialog) : type == DialogType.NewCardDialogSP ? typeof(NewCardDialog) : typeof(DialogManager).Assembly.GetType(type.ToString());
				if (script == null || !typeof(BaseDialog).IsAssignableFrom(script))
					script = typeof(BaseDialog);
				((BaseDialog)wiring.Prefab("Dialogs/" + type, script)).type = type;
			}
			wiring.Prefab<Live2DManager>("Live2D/Live2DManager");
		}

		// The prefabs the menu's flows load: the menu's button, the amplify screen, the lucky draw's scene, machines, bricks
		// and effects, the monsters (the cards' models) and the card background scene.
		public static void LoadPrefabs()
		{
			wiring.Prefab<SimpleButton>("Prefabs/Buttons/Button3");
			wiring.Prefab<AmplificationUI>("Prefabs/Amplification/AmplificationUI");
			wiring.Prefab<UpgradeEffectStarter>("Prefabs/UpgradeEffAni/3DCamera");
			// the enhancement's effects: the front flash's three words, the exp bar's glow and its tip
			foreach (string part in new[] { "UI_part3_C_Front/0", "UI_part3_C_Front/1", "UI_part3_C_Front/2", "UI_part5_bar/0", "UI_part5_bar/1" })
				Wiring.Child(Wiring.Asset("Prefabs/UpgradeEffAni/" + part.Split('/')[0]), part.Split('/')[1]);
			wiring.Prefab<LuckyDraw.LuckyDrawManager>("LuckyDraw/LuckyDrawScene");
			wiring.Prefab<CardBackground>("Scenes/Scene901");
			// the ten brick models (LuckyDrawBrickType 0..9), quads
			List<Mesh> meshes = Resources.Load<LuckyDraw.LDBrickMeshes>("LuckyDraw/LDBrickMeshes").meshes;
			if (meshes.Count == 0)
				meshes.AddRange(Enumerable.Range(0, 10).Select(i => new Mesh { vertices = new Vector3[4], uv = new Vector2[4] }));
			BattleScene.LoadMonsters();
			foreach (string kind in new[] { "diamond", "friendPoint" })
			{
				wiring.Prefab<LuckyDraw.LDCamera>("LuckyDraw/" + kind + "Camera");
				wiring.Prefab<LuckyDraw.LDTurnTable>("LuckyDraw/" + kind + "TurnTable");
			}
			wiring.Prefab<LuckyDraw.LuckyDrawBGParticle>("LuckyDraw/TurnTableBGParticle");
			wiring.Prefab<LuckyDraw.LuckyDrawFriendPointTrail>("LuckyDraw/FP_trail");
			wiring.Prefab<LuckyDraw.LDBrick>("LuckyDraw/LDBrick");
			wiring.Prefab<LuckyDraw.LuckyDrawFPShowAllBricks>("LuckyDraw/fpShowAllBricks");
			wiring.Prefab<LuckyDraw.LuckyDrawFPShowAllBricks>("LuckyDraw/fp10ShowAllBricks");
			wiring.Prefab<LuckyDraw.LDCard>("LuckyDraw/LuckyDrawCard");
			wiring.Prefab<LuckyDraw.LDDiamondMergeEffect>("LuckyDraw/LDDiamondMergedEffect");
			// the white flash: the effect moves its child to the tapped brick
			Wiring.Child(Wiring.Asset("LuckyDraw/LDScreenWhiteEffect"), "Flash");
		}

		// Scene "LoadingScene2" / "MenuScene": the UI root with its camera (the battle result finds it) and the menu's scripts,
		// wired while inactive (as a loading scene is), then started.
		public static void Load()
		{
			Scenes.LoadBootPrefabs();
			LoadPrefabs();
			wiring.scene.Clear();
			GameObject root = new GameObject("UI Root");
			root.SetActive(false);
			wiring.scene.Add(root.AddComponent<UIRoot>());
			GameObject camera = Wiring.Child(root, "OrthCamera");
			UICamera.currentCamera = camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();
			foreach (Type t in _scripts)
				wiring.scene.Add(Wiring.Child(root, t.Name).AddComponent(t));
			if (Live2DManager.GetInstance() != null)
				wiring.scene.Add(Live2DManager.GetInstance());
			foreach (Type t in _scripts)
				wiring.Wire(wiring.scene.Find(t.IsInstanceOfType));
			// the mail thread waits inactive as the root's last child (SocialController.ShowMailContent wakes it)
			Get<MailContentController>().transform.SetAsLastSibling();
			Get<MailContentController>().gameObject.SetActive(false);
			root.SetActive(true);
		}
	}
}
