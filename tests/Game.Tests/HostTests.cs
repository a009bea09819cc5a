using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AntiCheatTools.CheatDetection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start (host/): the boot scene as host builds it, played in real time with a run's input, against the server stand-in.
public class HostTests : IDisposable
{
	/// <summary>
	/// Only tests that start the server set this, and Dispose ends it only when it is set.
	/// </summary>
	private IDisposable _server;

	public HostTests()
	{
		TestEngine.Fresh();
		NewProcess();
	}

	public void Dispose()
	{
		// The server is stopped before End unhooks the game.
		if (_server != null)
			_server.Dispose();
		End();
	}

	// host and the game hook static events that outlive the world: unhook them as their app would end
	private static void End()
	{
		SceneManager.sceneLoaded -= Host.Scenes.OnSceneLoaded;
		if (BaseSingleton<LogManager>.GetInstance() != null)
			BaseSingleton<LogManager>.GetInstance().gameObject.SetActive(false);
		// The round clock is destroyed only where a battle was built.
		if (BaseSingleton<BattleController>.GetInstance() != null)
			RoundTimeController.GetInstance().Destroy();
		// CheatDetector's static events outlive the world and would reach handlers from this
		// test's objects.
		TestEngine.ClearStaticEvents(typeof(CheatDetector));
		PlayerLoop.Reset();
	}

	// The game's static data outlives a test: a new process of the game on the device.
	private static void NewProcess()
	{
		// _inited is set by its name so that the next YPData.Init runs again; a rename of the
		// field breaks this.
		typeof(YPData).GetField("_inited", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		YPData.userData = new UserData();
		YPData.userData.Init();
		YPData.configData = null;
		YPData.curFloorData = null;
		YPData.curFriendData = null;
		// a Restore made while the last world was torn down outlives PlayerLoop.Reset with that world's save: drop it
		UnityEngine.Object.DestroyImmediate(Restore.GetInstance().gameObject);
	}

	private void StartServer()
	{
		_server = GameServer.Server.Start(new Uri(APIConfig.serverUrl).Port);
	}

	private static int Play(params string[] args)
	{
		return Host.Program.Play(Host.Options.Parse(args));
	}

	// A start of host in a process of its own, as after the app was killed, until it prints the line wanted.
	private static bool RunUntil(string wanted, IEnumerable<string> args)
	{
		// ReadLine waits on the child, so this returns only on the wanted line or at the end of
		// its output. The child is killed on the first line that matches.
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		foreach (string arg in args)
			start.ArgumentList.Add(arg);
		using (Process run = Process.Start(start))
		{
			for (string line; (line = run.StandardOutput.ReadLine()) != null;)
				if (line.Contains(wanted))
				{
					run.Kill();
					return true;
				}
			return false;
		}
	}

	private static bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	// Plays on (in steps of ten frames) until done holds.
	private static void Until(Func<bool> done)
	{
		// This plays at most 300 steps of ten frames. The assert checks done once more, so the
		// last step also counts.
		for (int i = 0; i < 300 && !done(); i++)
			Play("--frames", "10");
		Assert.True(done());
	}

	// The README's new player: the title tapped, a name typed, a first monster and the register dialog's confirm; then the tutorial
	// floor up to the hint of the brick to drag.
	private static void NewPlayerToTheFirstFloor()
	{
		// The start goes through Run and each later step through Play. Tap, text and drag times
		// count frames from the start of their own call.
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "120" }));
		Play("--frames", "120", "--tap", "0", "--text", "10:NameInput=Tester", "--tap", "20:Starter2", "--tap", "30:ConfirmButton");
		Until(() => Shown("GoMask"));
	}

	// The tutorial floor played by the bricks its hints show, up to the menu's result and its buttons.
	private static void FirstFloorToTheResult()
	{
		Play("--frames", "30", "--drag", "0:GoMask");
		Until(() => HintOnWave(1));
		Play("--frames", "30", "--drag", "0:GoMask");
		Until(ResultShown);
	}

	private static bool ResultShown()
	{
		return MenuController.GetInstance() != null && MenuController.GetInstance().battleResultController != null
			&& MenuController.GetInstance().battleResultController.State == BattleResultState.ShowButton;
	}

	// The tutorial's hint shows the brick to drag on that wave.
	private static bool HintOnWave(int wave)
	{
		// The null check comes first: outside a battle there is no controller to read.
		return BattleController.GetInstance() != null && BattleController.GetInstance().CurrentWave == wave && Shown("GoMask");
	}

	private static string Battle()
	{
		// A snapshot of the wave, the team's hp and each enemy's place, hp and cooldown, compared
		// before and after a restore.
		return BattleController.GetInstance().CurrentWave + " " + TeamController.GetInstance().Hp + " "
			+ string.Join(",", BattleEnemyController.GetInstance().waveEnemyDic.Values.Select(e => e.PositionIndex + ":" + e.Hp + ":" + e.currentCd));
	}

	[Fact]
	public void BootFetchesTheConfigAndTheTitleWaitsForATap()
	{
		StartServer();
		// Run answers the number of frames it played.
		Assert.Equal(120, Host.Program.Run(Host.Options.Parse(new[] { "--frames", "120" })));

		Assert.Equal("en_US", YPData.configData.defaultLang);
		Assert.Equal("en_US", YPData.userData.languageInUse);
		Assert.NotNull(LandingSceneController.GetInstance());
		Assert.True(Shown("TapToContinue"));
	}

	// The README's new player registers, plays the tutorial floor by dragging the bricks its hints show, and comes to the result
	// on the menu. The clear completes the mission "First steps", whose message waits past the day's first login for the next start.
	[Fact]
	public void ANewPlayerRegistersAndPlaysTheFirstFloorToTheMenu()
	{
		StartServer();
		NewPlayerToTheFirstFloor();
		Assert.Equal("Tester", YPData.userData.displayName);
		Assert.Equal(1, YPData.curFloorData.floorId);
		FirstFloorToTheResult();
		Assert.Contains(1, YPData.floors.completedFloorIdList);
		Assert.Null(DialogManager.GetInstance().GetCurrentDialog<MissionCompleteDialog>());
		// End and NewProcess stand for the app closed and started again; the mission's message
		// shows only at that next start.
		End();
		NewProcess();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "100", "--tap", "90" }));
		Until(() => DialogManager.GetInstance().GetCurrentDialog<MissionCompleteDialog>() != null);
		Assert.Equal("First steps", DialogManager.GetInstance().GetCurrentDialog<MissionCompleteDialog>().messageLabel.text);
	}

	// A run killed in the middle of the floor: the next run on its save offers to resume, the dialog's confirm button brings the
	// battle back as it was, and the floor plays on from there to its end.
	[Fact]
	public void AFloorLeftInTheMiddleResumesAsItWasFromTheRestoreDialog()
	{
		StartServer();
		NewPlayerToTheFirstFloor();
		Play("--frames", "30", "--drag", "0:GoMask");
		Until(() => HintOnWave(1));
		// The snapshot is taken 30 frames into the second wave's hint and is compared with the
		// battle after the restore.
		Play("--frames", "30");
		string before = Battle();
		End();
		NewProcess();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "60" }));
		Assert.Equal("LABEL_RESTORE", DialogManager.GetInstance().GetCurrentDialog<SmallDialog>().titleLabel.text);
		Play("--frames", "1", "--tap", "0:ConfirmButton");
		Until(() => HintOnWave(1));
		Assert.Equal(before, Battle());

		// killed again: a new process draws new keys for the protected values, and the floor goes on from the save to its end
		End();
		Assert.True(RunUntil("api/floor/complete", new[] { "--seconds", "80", "--tap", "60:ConfirmButton" }
			.Concat(Enumerable.Range(2, 30).SelectMany(i => new[] { "--drag", i * 60 + ":GoMask" }))));
	}

	// A run killed after the floor's enter and before its battle was first saved: the next start shows the title, not the restore
	// question, and so does the start after it.
	[Fact]
	public void AFloorEnteredButNeverSavedIsNotOfferedAtTheNextStarts()
	{
		StartServer();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "120" }));
		// 31 frames rather than 120, then single frames, so the run stops at the first frame that
		// has an uncleared floor, before its battle is saved.
		Play("--frames", "31", "--tap", "0", "--text", "10:NameInput=Tester", "--tap", "20:Starter2", "--tap", "30:ConfirmButton");
		for (int i = 0; i < 600 && !Restore.GetInstance().haveUnclearedFloor; i++)
			Play("--frames", "1");
		Assert.True(Restore.GetInstance().haveUnclearedFloor);
		Assert.False(Restore.GetInstance().isInitBattle);
		// Two starts in a row: the second shows the first did not keep the floor for later.
		for (int start = 0; start < 2; start++)
		{
			End();
			NewProcess();
			Host.Program.Run(Host.Options.Parse(new[] { "--frames", "90" }));
			Assert.Null(DialogManager.GetInstance().GetCurrentDialog<SmallDialog>());
			Assert.True(Shown("TapToContinue"));
		}
	}

	[Fact]
	public void WithoutTheServerTheConfigCallOffersARetryThatGoesOnOnceItAnswers()
	{
		// No server is started, so the config call fails.
		Host.Scenes.LoadBootScene();
		Play("--frames", "45");
		SmallDialog error = DialogManager.GetInstance().GetCurrentDialog<SmallDialog>();
		Assert.Equal("LABEL_SYSTEM_ERROR_TITLE", error.titleLabel.text);
		Assert.Null(YPData.configData);

		// The server comes up before the retry tap, so the retry gets an answer.
		StartServer();
		Play("--frames", "75", "--tap", "0:ConfirmButton");
		Assert.Equal("en_US", YPData.configData.defaultLang);
		Assert.True(Shown("TapToContinue"));
	}

	// A player registered on this device (the save holds the account) whose app is then closed.
	private static void Registered()
	{
		new GameObject("LogForDontDestroy").AddComponent<LogForDontDestroy>();
		YPData.Init();
		YPData.userData.loginType = "guest";
		YPData.userData.loginToken = "host-tests";
		ReturnJSONData.LoginData login = null;
		APICallHelper.Register("Tester", 3, API.Mode.FORCE_SLIENT, r => login = r);
		// The server answers in real time, so frames of 1/30 s are stepped, with a 5 ms pause,
		// until the reply arrives or 20 seconds pass.
		for (DateTime end = DateTime.Now.AddSeconds(20); login == null && DateTime.Now < end; Thread.Sleep(5))
			PlayerLoop.Step(1f / 30f);
		Assert.NotNull(login);
		// the app is closed: a new start reads the account from the save
		PlayerLoop.Reset();
		NewProcess();
	}

	// A registered player logs in from the title to the menu; the menu's buttons tapped by name open the card inventory (a
	// card marked favourite there is saved when the player leaves it), the friends page (its friend list) and the lucky draw
	// (a machine's draw), each page's call in the log.
	[Fact]
	public void ARegisteredPlayerLogsInAndOpensTheMenusPagesByTheirButtons()
	{
		StartServer();
		Registered();
		List<string> calls = new List<string>(), errors = new List<string>();
		// From "Start API: 'api/user/login'" the call kept is "user/login": the text after "api/"
		// up to the next quote.
		Application.logMessageReceived += (text, stack, type) =>
		{
			if (text.Contains("Start API: 'api/")) calls.Add(text.Substring(text.IndexOf("api/") + 4).Split('\'')[0]);
			if (type == LogType.Exception) errors.Add(text + stack);
		};
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "540", "--tap", "100",
			"--tap", "160:InventoryButton", "--tap", "190:CardButton_1", "--tap", "220:FavorBtn", "--tap", "230:MonsterProfileController/CloseButton",
			"--tap", "260:HomeButton", "--tap", "300:SocialButton", "--tap", "330:FriendBtn", "--tap", "360:NormalOptionButton_1",
			"--tap", "400:SmallDialog(Clone)/ConfirmButton", "--tap", "430:DrawCardButton", "--tap", "460:DrawPanelPrefab(Clone)",
			"--tap", "490:SmallDialog(Clone)/ConfirmButton" }));
		// The order matters: each call belongs to the tap that opened its page.
		Assert.Equal(new[] { "system/config", "user/login", "card/setTopFav", "friend/list", "draw/diamond" }, calls);
		Assert.Empty(errors);
	}

	// The event world: on the world map the event entrance opens the mirror (page 56), its floor's button (the player's best rank of
	// it) the floor's info; the info's leaderboard button shows the floor's ranking (the player's own clear of it, played on the server
	// beforehand), its enter button leads through the helper choice and the battle preview into the floor's battle.
	[Fact]
	public void TheEventEntranceOpensTheMirrorsFloorItsLeaderboardAndItsBattle()
	{
		StartServer();
		Registered();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "200", "--tap", "100", "--tap", "160:QuestButton" }));
		ReturnJSONData.BaseData cleared = null;
		// The floor is cleared by direct calls before the taps, so the floor's button and the
		// leaderboard have a clear to show.
		APICallHelper.ChooseHelper(h => APICallHelper.FloorEnter(80, 0, h[0],
			e => APICallHelper.FloorComplete(80, YPData.curFloorData.floorHash, YPData.curTeamData, c => cleared = c)));
		Until(() => cleared != null);

		Play("--frames", "60", "--tap", "0:ArthurEntrance", "--tap", "40:NewFloorBtnPrefab(Clone)");
		Assert.Equal("Rank: S", GameObject.Find("NewFloorBtnPrefab(Clone)").GetComponent<NewFloorButton>().rankLabel.text);
		FloorInfoRoot info = MenuSceneSingleton<WorldMapController>.GetInstance().eventArthur.floorInfo;
		Assert.True(info.isShow);
		Assert.Equal("Knight in the Mirror", info.floorNameLabel.text);
		Assert.Equal("Mirror of Arthur", info.stageNameLabel.text);
		Play("--frames", "60", "--tap", "0:EventArthur/FloorInfo/Frame/LeaderboardButton");
		Assert.True(FloorLeaderboard.GetInstance().isShowed);
		Assert.Equal("Tester", GameObject.Find("SelfDataBox/LblName").GetComponent<UILabel>().text);
		Assert.Equal("Tester", GameObject.Find("UserRankBoxList0/LblName").GetComponent<UILabel>().text);

		Play("--frames", "150", "--tap", "30:EventArthur/FloorInfo/Frame/EnterButton", "--tap", "90:HelperOptionButton_0", "--tap", "140:EnterBattleBtn");
		Until(() => BattleController.GetInstance() != null && Shown("TextHp"));
		Assert.Equal(80, YPData.curFloorData.floorId);
		Assert.Equal(8, YPData.curFloorData.zoneId);
	}

	// The exceptions the game logs from here on.
	private static List<string> Exceptions()
	{
		// Only exceptions logged after this call are collected.
		List<string> errors = new List<string>();
		Application.logMessageReceived += (text, stack, type) =>
		{
			if (type == LogType.Exception) errors.Add(text + stack);
		};
		return errors;
	}

	// The README's enhancement: a card drawn at the lucky draw is merged into the first card from its profile's enhance button;
	// the server's merge raises the card's level and the page's animation plays to its end.
	[Fact]
	public void AnEnhancedCardRisesInLevelAndItsAnimationPlaysToTheEnd()
	{
		StartServer();
		Registered();
		List<string> errors = Exceptions();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "250", "--tap", "100",
			"--tap", "160:DrawCardButton", "--tap", "190:DrawPanelPrefab(Clone)", "--tap", "220:SmallDialog(Clone)/ConfirmButton" }));
		// the drawn card's view is closed once the draw's bricks have fallen
		Until(() => CardView.GetInstance().closeButton.isEnabled);
		Play("--frames", "420", "--tap", "180:CardView/CloseButton", "--tap", "240:InventoryButton", "--tap", "280:CardButton_0", "--tap", "310:Buttons1",
			"--tap", "360:CardButton_10", "--tap", "390:ConfirmUpgradeBtn");
		InventoryController inventory = InventoryController.GetInstance();
		// Both conditions: the server's merge has raised the level, and the page's animation has
		// run to its continue label.
		Until(() => YPData.userData.cardDic[1].level > 1 && inventory.confirmUpgradeBtn.uiLabel.text == "LABEL_CONTINUE");
		Assert.Equal(5, YPData.userData.cardDic.Count);
		Assert.Empty(errors);
	}

	// The README's evolution: the profile's evolve button opens the evolve page with the card, what it becomes and its materials.
	[Fact]
	public void TheEvolveButtonOpensTheEvolvePage()
	{
		StartServer();
		Registered();
		List<string> errors = Exceptions();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "280", "--tap", "100", "--tap", "160:InventoryButton", "--tap", "190:CardButton_0", "--tap", "220:Buttons2" }));
		InventoryController inventory = InventoryController.GetInstance();
		Assert.Equal(MenuContent.Inventory4, MenuController.GetInstance().currentView);
		Assert.Equal("[B0B0B0]No.4[-] MonsterName_4", inventory.cardBNameLabel.text);
		Assert.Equal(5, inventory.evolMaterialBtnList.Count);
		Assert.Empty(errors);
	}

	// The README's sort and filter: the inventory's function button opens them; the fire filter leaves the fire card, whose
	// profile the first card button then opens.
	[Fact]
	public void TheInventorysFunctionButtonOpensTheSortsAndAFilter()
	{
		StartServer();
		Registered();
		List<string> errors = Exceptions();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "340", "--tap", "100", "--tap", "160:InventoryButton", "--tap", "200:FunctionButton",
			"--tap", "230:ChangeFilterBtn", "--tap", "250:FilterBtnList1", "--tap", "280:FilterSortingController/ConfirmBtn", "--tap", "310:CardButton_0" }));
		Assert.Equal(9, FilterSortingController.GetInstance().sortBtnDic.Count);
		Assert.Equal(new[] { AttributeType.Fire }, CardGridController.GetInstance().gridView.gridCardList.Select(c => c.card.attribute));
		Assert.Equal(6, InventoryController.GetInstance().selectedCard.monsterId);
		Assert.Empty(errors);
	}

	// The README's assistant: a player who spent stamina on the second floor opens the assistant by the guide button, her item
	// page by her inventory button, and gives her a stamina potion: the server's item/use restores the stamina.
	[Fact]
	public void TheAssistantsItemPageGivesAStaminaPotion()
	{
		StartServer();
		Registered();
		List<string> errors = Exceptions();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "150", "--tap", "100" }));
		// the first floor cleared and the second entered on the server (its stamina spent), as run 9 does from the world map
		SocialRig.ClearFirstFloor(true);
		int stamina = YPData.userData.stamina;
		Play("--frames", "240", "--tap", "0:GuiderButton", "--tap", "90:CommInventoryButton", "--tap", "150:L2DInvSmallItemContainer(Clone)",
			"--tap", "180:InvItemUseAdjSendButton", "--tap", "210:InvItemUseAdjBoxColliderConfirm");
		// One potion used leaves two.
		Until(() => YPData.userData.itemData.GetUserItemFromId(12).count == 2);
		Assert.Equal(stamina + 10, YPData.userData.stamina);
		Assert.Empty(errors);
	}

	// README's run 23: the assistant's item page, the core item (a new player's), its merge preview's combine and confirm: the
	// server's item/merge takes both materials by the recipe (two cores and three components) and gives a stamina potion.
	[Fact]
	public void TheAssistantsItemPageMergesTheCoreItem()
	{
		StartServer();
		Registered();
		List<string> errors = Exceptions();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "150", "--tap", "100" }));
		Play("--frames", "150", "--tap", "0:GuiderButton", "--tap", "90:CommInventoryButton");
		Until(() => Shown("L2DInvSmallItemContainer(Clone)"));
		Play("--frames", "60", "--tap", "0:L2DInvSmallItemContainer(Clone)#2", "--tap", "30:InvCombPreviewCombineButton", "--tap", "50:InvCombPreviewBoxColliderConfirm");
		Until(() => YPData.userData.itemData.GetUserItemFromId(12).count == 4);
		Assert.Equal(3, YPData.userData.itemData.GetUserItemFromId(14).count);
		Assert.Equal(4, YPData.userData.itemData.GetUserItemFromId(11).count);
		Assert.Empty(errors);
	}

	// README's run 10: past the first floor, the player goes from the world map to the second floor (the battle button is on the
	// preview, not there before it), drags its bricks by their place in the tower (the bottom one too) to the floor's end, and
	// comes to the result, whose quit leads back to the menu and the world map. The clear gives the team's cards its exp, which the
	// result shows with their new levels (and the player's new level's dialog), and unlocks the fifth stage, whose button did nothing
	// before: the result's unlock dialog.
	[Fact]
	public void ThePlayerDragsTheSecondFloorsBricksToItsEnd()
	{
		StartServer();
		NewPlayerToTheFirstFloor();
		FirstFloorToTheResult();
		List<string> errors = Exceptions();
		// Stage 5 is still locked here, so tapping its button leaves another stage current.
		Play("--frames", "40", "--tap", "0:QuestButton", "--tap", "20:EnterBattleBtn", "--tap", "30:StageButtonPrefab(Clone)#5");
		Assert.NotEqual(5, MenuSceneSingleton<WorldMapController>.GetInstance().currentStageId);
		Play("--frames", "180", "--tap", "0:StageButtonPrefab(Clone)", "--tap", "30:FloorOptionButton2_0", "--tap", "90:HelperOptionButton_0", "--tap", "150:EnterBattleBtn");
		Until(() => BattleController.GetInstance() != null && BattleController.GetInstance().state == BattleState.WaitDrag);
		Assert.Equal(2, YPData.curFloorData.floorId);
		FSTower.FSTowerController tower = FSTower.FSTowerController.GetInstance();
		FSTower.FSTowerBlock bottom = tower.towerBlocks[0];
		// "#1" names the bottom brick; dragging it out puts another brick at the bottom.
		Play("--frames", "10", "--drag", "0:GoBlockHolder/BlockPrefab(Clone)#1");
		Assert.NotSame(bottom, tower.towerBlocks[0]);
		// At most 1200 drags, stopping once floor 2 is cleared.
		for (int i = 0; i < 1200 && !YPData.floors.completedFloorIdList.Contains(2); i++)
			DragTowardsAMerge(i);
		string unlock = null;
		// Every step dismisses the level-up and unlock dialogs, which can show in either order,
		// and keeps the unlock dialog's title.
		Until(() =>
		{
			StageUnlockDialog dialog = DialogManager.GetInstance().GetCurrentDialog<StageUnlockDialog>();
			if (dialog != null)
				unlock = dialog.titleLabel.text;
			Play("--frames", "5", "--tap", "0:CharacterLevelUpDialog(Clone)/CancelButton", "--tap", "1:StageUnlockDialog(Clone)/ConfirmButton");
			return ResultShown();
		});
		Assert.Contains(2, YPData.floors.completedFloorIdList);
		Assert.Equal("LABEL_UNLOCK_STAGE_TITLE", unlock);
		Assert.False(YPData.floors.zoneLevelDic[5].isLocked);
		// curTeamData still holds the cards' levels from before the clear, so this finds the first
		// teammate whose level rose.
		int up = Enumerable.Range(0, 5).First(i => YPData.userData.cardDic[YPData.curTeamData[i].Card.cardId].level > YPData.curTeamData[i].Card.level);
		Assert.Equal("Lv. " + YPData.userData.cardDic[YPData.curTeamData[up].Card.cardId].level, MenuController.GetInstance().battleResultController.charLvLabels[up].text);
		// the result's quit, then the world map: the third floor (the top one of the stage's list, new buttons of the pool) is entered
		// in the same run
		Play("--frames", "300", "--tap", "0:QuitButton", "--tap", "60:QuestButton", "--tap", "110:StageButtonPrefab(Clone)", "--tap", "160:FloorOptionButton2_3",
			"--tap", "210:HelperOptionButton_0", "--tap", "260:EnterBattleBtn");
		Until(() => BattleController.GetInstance() != null && BattleController.GetInstance().state == BattleState.WaitDrag);
		Assert.Equal(3, YPData.curFloorData.floorId);
		Assert.Empty(errors);
	}

	// The player drags a brick between two of one colour when the tower has one, else the next one up.
	private static void DragTowardsAMerge(int i)
	{
		FSTower.FSTowerController tower = FSTower.FSTowerController.GetInstance();
		List<BlockType> t = tower != null ? tower.towerBlocks.ConvertAll(b => b.property.type) : new List<BlockType>();
		// k is the first tower index whose neighbours share a type, with a third of that type next
		// to one of them, so removing k leaves three in a row. For [W, F, W, W], k = 1. A tower of
		// fewer than three bricks gives no candidates, and k = 0 then means none.
		int k = Enumerable.Range(1, Math.Max(0, t.Count - 2)).FirstOrDefault(j => t[j - 1] == t[j + 1] && (j > 1 && t[j - 2] == t[j - 1] || j + 2 < t.Count && t[j + 2] == t[j + 1]));
		// Brick names count from 1, so tower index k is "#k+1". With no merge in reach the drags
		// cycle through #2 to #9.
		Play("--frames", "15", "--drag", "0:GoBlockHolder/BlockPrefab(Clone)#" + (k > 0 ? k + 1 : i % 8 + 2));
	}

	// README's run 20: the cycle stage's floor (the world map's fourth stage) played until its golems beat the team: no revive but the
	// cycle's game-over dialog, whose OK completes the floor; the result counts the reply's cycle score (one wave beaten).
	[Fact]
	public void TheCycleFloorsFallenTeamEndsInTheResultsCycleScore()
	{
		StartServer();
		Registered();
		List<string> errors = Exceptions();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "330", "--tap", "100", "--tap", "160:QuestButton", "--tap", "200:StageButtonPrefab(Clone)#4",
			"--tap", "240:FloorOptionButton2_0", "--tap", "280:HelperOptionButton_0", "--tap", "320:EnterBattleBtn" }));
		Until(() => BattleController.GetInstance() != null && BattleController.GetInstance().state == BattleState.WaitDrag);
		Assert.Equal(8, YPData.curFloorData.floorId);
		// At most 1200 drags, stopping once a small dialog shows.
		for (int i = 0; i < 1200 && DialogManager.GetInstance().GetCurrentDialog<SmallDialog>() == null; i++)
			DragTowardsAMerge(i);
		Assert.Equal("DIALOG_CYCLE_GAMEOVER_TITLE", DialogManager.GetInstance().GetCurrentDialog<SmallDialog>().titleLabel.text);
		Play("--frames", "10", "--tap", "0:SmallDialog(Clone)/ConfirmButton");
		Until(() =>
		{
			// The tap repeats every frame, because the stage-complete dialog can show at any step
			// before the result.
			Play("--frames", "1", "--tap", "0:StageCompleteDialog(Clone)/CancelButton");
			return ResultShown();
		});
		Assert.Equal("100", MenuController.GetInstance().battleResultController.finiteCycleScore.text);
		Assert.Empty(errors);
	}

	// README's run 13: in the battle the leader's icon, named by its place in the team as the game reads it, is tapped: its charged
	// skill asks to be confirmed, and the confirm casts it (its cooldown starts over).
	[Fact]
	public void TheLeadersIconCastsItsChargedSkillAfterTheConfirm()
	{
		StartServer();
		NewPlayerToTheFirstFloor();
		List<string> errors = Exceptions();
		TeammateData leader = TeamController.GetInstance().GetTeammate(0);
		// The cooldown is set to its longest, so the leader's skill is charged.
		leader.CurrentSkillCD = leader.LongestSkillCD;
		Play("--frames", "30", "--tap", "0:Battle2DGui/0");
		Assert.True(Battle2DGui.GetInstance().skillConfirmDialog.goDialog.activeInHierarchy);
		Play("--frames", "30", "--tap", "0:GoDialog/ConfirmButton");
		Assert.Equal(0, leader.CurrentSkillCD);
		Assert.Empty(errors);
	}

	// README's run 8: the friend machine's ten draws; a finger touches a brick of the draw's tower, seen by the draw's camera, and
	// the reveal ends in the result dialog with the ten cards.
	[Fact]
	public void ATouchedBrickOfTheLuckyDrawRevealsTheTenCards()
	{
		StartServer();
		Registered();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "300", "--tap", "100", "--tap", "160:DrawCardButton", "--tap", "200:DrawPanelPrefab(Clone)#2",
			"--tap", "260:ThreeButtonDialog(Clone)/Function2" }));
		Until(() => LuckyDraw.LuckyDrawManager.GetInstance() != null && LuckyDraw.LuckyDrawManager.GetInstance().brickControl.state == LuckyDraw.LDBrickControllerState.WaitTouch);
		// A touch rather than a tap: the draw's bricks are seen by the draw's own camera.
		Play("--frames", "2", "--touch", "0:LDBrick(Clone)#4");
		Until(() => DialogManager.GetInstance().GetCurrentDialog<RewardCardDialog>() != null);
		Assert.Equal(10, DialogManager.GetInstance().GetCurrentDialog<RewardCardDialog>().cardGrids.Count(b => b.gameObject.activeSelf));
	}

	// README's run 18: the profile's change-name button, a name typed and confirmed: the server keeps it (the profile's data has
	// it); a blank name is refused with the server's message.
	[Fact]
	public void TheProfilesChangeNameButtonChangesThePlayersName()
	{
		StartServer();
		Registered();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "400", "--tap", "100", "--tap", "160:SocialButton", "--tap", "190:ProfolioBtn",
			"--tap", "250:ChangeNameBtn", "--text", "290:Input=Brick", "--tap", "320:SkillDialogController/ConfirmButton" }));
		ReturnJSONData.UserPortfolioData profile = null;
		APICallHelper.GetProfolioData(YPData.userData.uid, r => profile = r);
		Until(() => profile != null);
		Assert.Equal("Brick", profile.user.name);
		// A single space as the name counts as blank.
		Play("--frames", "90", "--tap", "0:ChangeNameBtn", "--text", "30:Input= ", "--tap", "60:SkillDialogController/ConfirmButton");
		Assert.Equal("Give a name.", DialogManager.GetInstance().GetCurrentDialog<SmallDialog>().messageLabel.text);
	}

	// A bronze brick dragged out to the left starts the leader's eliminate skill (the starter's: the tower falls faster), not the
	// helper's on the right.
	[Fact]
	public void ABronzeBrickDraggedOutToTheLeftStartsTheLeadersEliminateSkill()
	{
		StartServer();
		Registered();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "330", "--tap", "100", "--tap", "160:QuestButton", "--tap", "200:StageButtonPrefab(Clone)#3",
			"--tap", "240:FloorOptionButton2_0", "--tap", "280:HelperOptionButton_0", "--tap", "320:EnterBattleBtn" }));
		for (int i = 0; i < 600 && (BattleController.GetInstance() == null || BattleController.GetInstance().state != BattleState.PrepareBattle); i++)
			Play("--frames", "1");
		// the tower's first brick is a bronze one
		FSTower.FSTowerController.GetInstance().blockDropHandler.insertDropList.Add(TowerBlockProperty.CreateFromType(BlockType.Bronze));
		Until(() => BattleController.GetInstance().state == BattleState.WaitDrag);
		// ":left" drags the brick out to the left side.
		Play("--frames", "10", "--drag", "0:GoBlockHolder/BlockPrefab(Clone)#1:left");
		EliminateSkillManager skills = EliminateSkillManager.GetInstance();
		Until(() => skills.leftEliminateSkill.isSkillActive);
		Assert.False(skills.rightEliminateSkill.isSkillActive);
	}

	// README's run 14: the first card at its maximum level with two Slimes (set up on the server: the seeded draws of the friend and
	// rune machines, merged into it but for two of the four Slimes), its profile's evolve button and the evolve page's: the
	// animation plays to its end, and the card view's close button brings the page back (the team), the card No.4 at Lv 1.
	[Fact]
	public void AnEvolvedCardsAnimationPlaysToItsEndAndThePageComesBack()
	{
		StartServer();
		Registered();
		List<string> errors = Exceptions();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "150", "--tap", "100" }));
		SocialRig.Await<Card[]>(done => APICallHelper.FriendPointDraw(2, 0, 10, done));
		SocialRig.Await<Card[]>(done => APICallHelper.ItemDraw(3, 0, 5, done));
		SocialRig.Await<ReturnJSONData.CardMergeData>(done => APICallHelper.UpgradeMerge(1, new[] { 9, 12, 18, 19, 7 }, done));
		SocialRig.Await<ReturnJSONData.CardMergeData>(done => APICallHelper.UpgradeMerge(1, new[] { 8, 11, 13 }, done));
		Play("--frames", "120", "--tap", "0:InventoryButton", "--tap", "30:CardButton_0", "--tap", "60:Buttons2", "--tap", "110:ConfirmEvolBtn");
		bool started = false;
		// started stays true once the animation is seen. Without that, a check made before the
		// animation begins would pass at once.
		Until(() => (started |= CardView.GetInstance().isEvolAnimation) && !CardView.GetInstance().isEvolAnimation);
		Play("--frames", "30", "--tap", "0:CardView/CloseButton");
		Assert.Equal(MenuContent.Team1, MenuController.GetInstance().currentView);
		Assert.Equal(4, YPData.userData.cardDic[1].monsterId);
		Assert.Equal(1, YPData.userData.cardDic[1].level);
		Assert.Empty(errors);
	}

	// README's run 22: the mirror's floor has a story and a conversation on the server. The story's picture, fetched from the
	// server, shows before the battle and a tap goes on to the door; the first wave's lines go on by taps, and the choice at its end
	// goes on to the next wave and with the clear to the server, which logs it; the result's quit shows the second story.
	[Fact]
	public void TheMirrorsFloorTellsItsStoryAndItsConversationsChoiceGoesWithTheClear()
	{
		StartServer();
		Registered();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "430", "--tap", "100", "--tap", "160:QuestButton", "--tap", "200:ArthurEntrance", "--tap", "260:NewFloorBtnPrefab(Clone)",
			"--tap", "300:EventArthur/FloorInfo/Frame/EnterButton", "--tap", "360:HelperOptionButton_0", "--tap", "420:EnterBattleBtn" }));
		// the story's picture (the menu scene's, a new one after the battle)
		Func<Texture> picture = () => StoryManager.GetInstance().storyTexture.mainTexture;
		Until(() => picture() != null);
		Assert.Equal(320, picture().width);
		Play("--frames", "1", "--tap", "0");
		Until(() => Shown("ConversationManager"));
		Assert.Equal("A knight steps out of the mirror!", ConversationManager.GetInstance().textLabel.text);
		Play("--frames", "2", "--tap", "0:ConversationManager", "--tap", "1:ConversationManager");
		StringWriter server = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(server);
		try
		{
			// each wave's enemies at their last hp, a merge of the three lowest bricks and a drag; the first wave's end asks the choice
			foreach (string choice in new[] { "ChoiceLabels1", null })
			{
				Until(() => BattleController.GetInstance().state == BattleState.WaitDrag);
				// Enemies at 1 hp, so one merge ends each wave.
				BattleRig.Enemies.ForEach(e => e.Hp = 1);
				// The three lowest bricks become water, which makes them a merge.
				BattleRig.Tower.blockOpHelper.ChangeBlock(BattleRig.Tower.towerBlocks.GetRange(0, 3).ToArray(), BlockType.Water, false);
				Play("--frames", "30");
				BattleRig.DragOut(BattleRig.Tower.towerBlocks[BattleRig.Tower.towerBlocks.Count - 1]);
				if (choice != null)
				{
					Until(() => Shown(choice));
					Play("--frames", "1", "--tap", "0:" + choice);
				}
			}
			// the cleared stage's dialog: its OK answers 2 s after it shows
			Until(() => DialogManager.GetInstance().GetCurrentDialog<StageCompleteDialog>() != null);
			// The tap falls on the call's last frame.
			Play("--frames", "90", "--tap", "89:StageCompleteDialog(Clone)/CancelButton");
			Until(ResultShown);
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Contains("floor 80, conversation choices 0#1#0#1", server.ToString());
		Play("--frames", "1", "--tap", "0:QuitButton");
		// The second story's picture is 480 wide, where the first was 320.
		Until(() => picture() != null && picture().width == 480);
	}
}
