using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using FSTower;
using FSTower.Blocks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The battle as the game reaches it: the server stand-in, host's boot scene with a registered player, and the scenes host
// builds as the game loads them (LoadingScene, BattleInitScene, the menu the battle returns to).
public static class BattleRig
{
	static IDisposable _server;
	public static readonly List<string> Errors = new List<string>();

	// A fresh world with the server stand-in and a registered player on the menu's home page.
	public static void Start()
	{
		// A Start that follows a Start without a Stop tears the old world down first, which also
		// fails on any exception that world logged.
		if (_server != null)
			Stop();
		TestEngine.Fresh();
		// Cleared after the fresh world and before the log hook, so only this world's exceptions
		// reach Stop's assertion.
		Errors.Clear();
		Application.logMessageReceived += _Log;
		_server = GameServer.Server.Start(new Uri(APIConfig.serverUrl).Port);
		Boot();
		// The login type and token must be in place before Register, which sends them.
		YPData.userData.loginType = "guest";
		YPData.userData.loginToken = "battle-tests";
		Await<ReturnJSONData.LoginData>(done => APICallHelper.Register("Tester", 140, API.Mode.FORCE_SLIENT, done));
		GameManager.GetInstance().StartGame();
		Assert.True(RunUntil(() => MenuController.GetInstance() != null && MenuController.GetInstance().currentView == MenuContent.Quest1
			&& MenuController.GetInstance().currrentState != MenuState.Animation));
	}

	// host's boot scene up to its title.
	static void Boot()
	{
		Host.Scenes.LoadBootScene();
		Assert.True(RunUntil(() => LandingSceneController.GetInstance() != null));
	}

	// The game is killed and started again on the same save: the boot offers to resume the floor left behind, and the player
	// confirms.
	public static void Restart()
	{
		// Resetting the loop stands for the kill; what survives is the save on disk that the boot
		// then offers to resume.
		PlayerLoop.Reset();
		Host.Scenes.LoadBootScene();
		Assert.True(RunUntil(() => DialogManager.GetInstance().GetCurrentDialog<SmallDialog>() != null));
		DialogManager.GetInstance().GetCurrentDialog<SmallDialog>().confirmButton.SendMessage("OnClick");
	}

	// What the game does at the end of each battle (GameManager.EndBattleCoroutine) is done for a battle left running; no
	// script or coroutine failed on the way.
	public static void Stop()
	{
		// RoundTimeController is only torn down when a battle exists; a test that never reached
		// the battle skips it.
		if (Battle != null)
			RoundTimeController.GetInstance().Destroy();
		SceneManager.sceneLoaded -= Host.Scenes.OnSceneLoaded;
		Application.logMessageReceived -= _Log;
		_server.Dispose();
		_server = null;
		// Static events outlive the world, so the cheat detector's handlers are cleared here or
		// they would fire into the next test.
		TestEngine.ClearStaticEvents(typeof(AntiCheatTools.CheatDetection.CheatDetector));
		// The errors are asserted last, so a failing test still leaves the next Start a clean
		// world and a free port.
		PlayerLoop.Reset();
		Assert.True(Errors.Count == 0, string.Join("\n", Errors));
	}

	static void _Log(string message, string stack, LogType type)
	{
		// Only exceptions fail a test; errors and warnings the game logs do not.
		if (type == LogType.Exception)
			Errors.Add(message + "\n" + stack);
	}

	// The floor is entered as the world map's battle button does it (the floors before it cleared): apiFloorEnter, then the
	// door to the loading scene.
	public static void Enter(int floorId)
	{
		FriendData[] helpers = Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		// The last helper offered goes with the team.
		YPData.curFriendData = helpers[helpers.Length - 1];
		// Floors 1 to floorId - 1 are entered and completed in order to unlock floorId; for floor
		// 1 the loop does nothing.
		for (int id = 1; id < floorId; id++)
		{
			// The lambda captures the loop's single id, but Await invokes it at once, so each call
			// gets its own iteration's floor. FloorComplete then needs the hash that this
			// FloorEnter left in curFloorData.
			Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(id, YPData.userData.currentTeamIndex, YPData.curFriendData, done));
			Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(id, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		}
		Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(floorId, YPData.userData.currentTeamIndex, YPData.curFriendData, done));
		// The state is set before the door closes, as the battle button sets it.
		YPData.gameState = GameState.Battling;
		GameManager.GetInstance().StartGoToBattleTransition(GameTools.CreateCallback(() => GameManager.LoadScene("LoadingScene")));
	}

	// Enters the floor and plays up to the first drag; the given bricks are the tower's first from the bottom up, then the ones that
	// drop in as bricks leave it (the rest are random).
	public static void ToFirstDrag(int floorId, params BlockType[] bricks)
	{
		Enter(floorId);
		PlayToFirstDrag(bricks);
	}

	public static void PlayToFirstDrag(params BlockType[] bricks)
	{
		Assert.True(TestEngine.RunUntil(() => Battle != null && Battle.state == BattleState.PrepareBattle));
		// The bricks must join the drop list while the battle is preparing and before the tower
		// reaches WaitDrag; only then are they the tower's first.
		foreach (BlockType type in bricks)
			Tower.blockDropHandler.insertDropList.Add(TowerBlockProperty.CreateFromType(type));
		Assert.True(TestEngine.RunUntil(() => Battle.state == BattleState.WaitDrag && Tower.state == TowerState.WaitDrag));
	}

	// Frames while the server may be answering.
	public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
	{
		// Each frame is 1/30 s of game time plus 1 ms of real sleep for the server threads, so the
		// default 3000 frames are 100 s of game time. The result is done() checked once more after
		// the last frame.
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			PlayerLoop.Step(1f / 30f);
			Thread.Sleep(1);
		}
		return done();
	}

	public static BattleController Battle { get { return BaseSingleton<BattleController>.GetInstance(); } }

	/// <summary>
	/// A copy of the current wave: it can be iterated while enemies die, and the enemies it holds
	/// stay in it after they leave the dictionary.
	/// </summary>
	public static List<BattleEnemy> Enemies { get { return new List<BattleEnemy>(BattleEnemyController.GetInstance().waveEnemyDic.Values); } }

	public static FSTowerController Tower { get { return BaseSingleton<FSTowerController>.GetInstance(); } }

	// The player's finger on the tower's screen: down on the brick, quickly sideways out of the tower, up.
	public static void DragOut(FSTowerBlock brick)
	{
		Vector2 point = brick.GetScreenPoint();
		// Seven frames: Began at i = 0, Moved at 1 to 5, Ended at 6, each 60 px further right, so
		// the finger ends 360 px from the brick.
		for (int i = 0; i <= 6; i++)
		{
			Input.SetTouches(new Touch { fingerId = 1, position = point + new Vector2(60f * i, 0f), phase = i == 0 ? TouchPhase.Began : i == 6 ? TouchPhase.Ended : TouchPhase.Moved });
			TestEngine.Frames(1);
		}
		// No touches afterwards, so the finger counts as lifted on the next frame.
		Input.SetTouches();
	}

	public static T Scene<T>() where T : Component { return Host.BattleScene.Get<T>(); }

	// Runs frames until the call's callback has come (the server answers on its own threads).
	public static T Await<T>(Action<Action<T>> call) where T : class
	{
		// T is a class, so null means no answer yet; a call that answers null fails as if it had
		// timed out.
		T result = null;
		call(r => result = r);
		// A 30 s wall-clock limit, with 0.02 s game frames and 5 ms sleeps so the server's threads
		// can answer.
		for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end && result == null; )
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(5);
		}
		Assert.NotNull(result);
		return result;
	}
}

/// <summary>
/// Tests in one collection never run in parallel; they share the rig's statics and the server's
/// port.
/// </summary>
[Collection("GameServer")]
public class BattleTests : IDisposable
{
	/// <summary>
	/// N is wind.
	/// </summary>
	static readonly BlockType W = BlockType.Water, F = BlockType.Fire, N = BlockType.Wind, T = BlockType.Thunder;

	public BattleTests()
	{
		// xUnit makes a new instance for each test, so every test gets its own world and its own
		// Stop.
		BattleRig.Start();
	}

	public void Dispose()
	{
		BattleRig.Stop();
	}

	// From the floor's server data through the door, the loading scene and the battle scenes to the first drag: the first
	// wave's enemies stand at their places with the server's hp, and the tower is built.
	[Fact]
	public void EnteringAFloorLoadsTheBattleUpToTheFirstDrag()
	{
		BattleRig.Enter(2);
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle != null && BattleRig.Battle.state == BattleState.WaitDrag));
		// Keys sorted because the dictionary's order is not asserted.
		Assert.Equal(new[] { 0, 2 }, BattleEnemyController.GetInstance().waveEnemyDic.Keys.OrderBy(k => k));
		Assert.All(BattleRig.Enemies, e => Assert.Equal(400, e.Hp));
		Assert.Equal(10, BattleRig.Tower.towerBlocks.Count);
		Assert.Equal(FSTower.TowerState.WaitDrag, BattleRig.Tower.state);
	}

	// A round runs from the drag through the attacks back to the next drag; the enemies count down and attack the team (floor 2's
	// two slimes, 50 each).
	[Fact]
	public void ARoundEndsWithTheEnemiesCountingDownThenAttacking()
	{
		BattleRig.ToFirstDrag(2, W, F, N, T, W, F, N, T, W, F, N, T);
		int hp = TeamController.GetInstance().Hp;
		PlayRound();
		Assert.Equal(1, BattleStatController.GetTotalTurns());
		// One round only counts the enemies down (cd 1) without an attack, so the team's hp is
		// unchanged.
		Assert.All(BattleRig.Enemies, e => Assert.Equal(1, e.currentCd));
		Assert.Equal(hp, TeamController.GetInstance().Hp);
		PlayRound();
		// The second round lets both slimes hit: hp - 2 * 50 = hp - 100, and their countdowns
		// reset to 2.
		Assert.Equal(hp - 2 * 50, TeamController.GetInstance().Hp);
		Assert.All(BattleRig.Enemies, e => Assert.Equal(2, e.currentCd));
	}

	// A merge of five bricks is an attack on every enemy by the teammates of its colour (the leader and the Aqua Knight
	// here), the weaker one's charge going over to the stronger one first.
	[Fact]
	public void AMergeOfFiveAttacksEveryEnemy()
	{
		BattleRig.ToFirstDrag(2, W, F, N, T, W, F, N, T, W, F, N, T);
		// Taken before the round so that enemies which die in it are still checked.
		List<BattleEnemy> enemies = BattleRig.Enemies;
		// The five lowest bricks become water; the frames let the change settle before the drag.
		BattleRig.Tower.blockOpHelper.ChangeBlock(BattleRig.Tower.towerBlocks.GetRange(0, 5).ToArray(), W, false);
		TestEngine.Frames(30);
		PlayRound();
		Assert.All(enemies, e => Assert.True(e.Hp < 400));
	}

	// Killing a wave brings the next one; killing the last wave wins: the victory shows.
	[Fact]
	public void KillingTheLastWaveWinsTheFloor()
	{
		BattleRig.ToFirstDrag(4, W, F, N, T, W, F, N, T, W, F);
		Assert.Equal(new[] { 0, 1, 2 }, BattleEnemyController.GetInstance().waveEnemyDic.Keys.OrderBy(k => k));
		KillTheWave();
		Assert.Equal(1, BattleRig.Battle.CurrentWave);
		Assert.Equal(new[] { 0, 2 }, BattleEnemyController.GetInstance().waveEnemyDic.Keys.OrderBy(k => k));
		KillTheWave();
		Assert.Equal(BattleState.Gameover, BattleRig.Battle.state);
		Assert.Equal(GameState.WinBattle, YPData.gameState);
		Assert.True(TestEngine.RunUntil(() => BattleRig.Scene<Battle2DGui>().goVictory.activeSelf, 90));
	}

	// The won battle ends through the door to the menu (on the result's page), which reports the floor to the server and
	// plays the result: the player's new level, the slime card that floor 2's last wave drops in the result's new card display, the
	// stage that the clear unlocks.
	[Fact]
	public void AWonFloorIsReportedAndTheResultPlays()
	{
		BattleRig.ToFirstDrag(2, W, F, N, T, W, F, N, T, W, F);
		int exp = YPData.userData.exp;
		KillTheWave();
		KillTheWave();
		Assert.True(BattleRig.RunUntil(() => DialogManager.GetInstance().GetCurrentDialog<CharacterLevelUpDialog>() != null));
		TestEngine.Frames(70);
		DialogManager.GetInstance().GetCurrentDialog<CharacterLevelUpDialog>().OnCancelButtonClicked();
		Assert.True(BattleRig.RunUntil(() => DialogManager.GetInstance().GetCurrentDialog<NewCardDialog>() != null));
		Assert.True(BattleRig.RunUntil(() => DialogManager.GetInstance().GetCurrentDialog<StageUnlockDialog>() != null));
		DialogManager.GetInstance().GetCurrentDialog<StageUnlockDialog>().OnConfirmButtonClicked();
		BattleResultController result = MenuController.GetInstance().battleResultController;
		Assert.True(BattleRig.RunUntil(() => result.State == BattleResultState.ShowButton));
		Assert.Equal(1, result.cardButton[0].buttonData.card.monsterId);
		Assert.Contains(2, YPData.floors.completedFloorIdList);
		Assert.True(YPData.userData.exp > exp);
		Assert.Equal(1, YPData.userData.cardDic[Assert.Single(result.resultRewardData.newCardIdList)].monsterId);
		Assert.True(result.cardButton[0].gameObject.activeSelf);
		Assert.Equal(MenuContent.Result2, MenuController.GetInstance().currentView);
	}

	// The result's quit goes on to the floors when the floor's story after the result has no picture (story 0).
	[Fact]
	public void TheResultsQuitLeavesWhenTheFloorsEndStoryIsNone()
	{
		BattleRig.ToFirstDrag(2, W, F, N, T, W, F, N, T, W, F);
		KillTheWave();
		KillTheWave();
		Assert.True(BattleRig.RunUntil(() => DialogManager.GetInstance().GetCurrentDialog<CharacterLevelUpDialog>() != null));
		TestEngine.Frames(70);
		DialogManager.GetInstance().GetCurrentDialog<CharacterLevelUpDialog>().OnCancelButtonClicked();
		Assert.True(BattleRig.RunUntil(() => DialogManager.GetInstance().GetCurrentDialog<StageUnlockDialog>() != null));
		DialogManager.GetInstance().GetCurrentDialog<StageUnlockDialog>().OnConfirmButtonClicked();
		BattleResultController result = MenuController.GetInstance().battleResultController;
		Assert.True(BattleRig.RunUntil(() => result.State == BattleResultState.ShowButton));
		FloorData floor = YPData.curFloorData;
		// An end story with picture 0 shown after the result (order 1); Quit must pass it by.
		floor.Story.Add(0); floor.StoryShowOrder.Add(1); floor.StoryShowPosition.Add(0); floor.StoryShowTime.Add(0f); floor.StoryBgm.Add(0);
		result.Quit();
		// curFloorData is cleared once the floor is left.
		Assert.True(BattleRig.RunUntil(() => YPData.curFloorData == null));
	}

	// A floor's buffs (the server's floor data: category#type#percent#parameter) reach only the cards of their category: on floor 5 the
	// cards of series 6 have double hp and the card of monster 6 half as much attack again (a series buff is no monster id).
	[Fact]
	public void AFloorsBuffsReachTheCardsOfTheirCategory()
	{
		BattleRig.ToFirstDrag(5, W, F, N, T, W, F, N, T, W, F);
		PlayerBuffManager buffs = PlayerBuffManager.GetInstance();
		List<TeammateData> team = new List<TeammateData>(TeamController.GetInstance().teamData.Values);
		Assert.Contains(team, t => t.Card.monster.series == 6);
		Assert.Contains(team, t => t.Card.monster.id == 6);
		// The hp factor is series times monster: 2 for series 6 and 1 otherwise, so a monster 6
		// card of series 6 would also show 2.
		Assert.All(team, t => Assert.Equal(t.Card.monster.series == 6 ? 2f : 1f, buffs.GetHpBuffFactorWithSeries(t.Card.monster.series) * buffs.GetHpBuffFactorWithChar(t.Card.monster.id)));
		Assert.All(team, t => Assert.Equal(t.Card.monster.id == 6 ? 1.5f : 1f, buffs.GetAttackBuffFactor(t)));
	}

	// The enemies at their last hp, a merge of the three lowest bricks, and the round played out.
	static void KillTheWave()
	{
		// At 1 hp any hit kills, and three water bricks at the bottom make a merge.
		BattleRig.Enemies.ForEach(e => e.Hp = 1);
		FSTowerBlock[] bottom = { BattleRig.Tower.towerBlocks[0], BattleRig.Tower.towerBlocks[1], BattleRig.Tower.towerBlocks[2] };
		BattleRig.Tower.blockOpHelper.ChangeBlock(bottom, W, false);
		TestEngine.Frames(30);
		PlayRound();
	}

	// A floor's limits end the battle: turns, time, revives.
	[Theory]
	[InlineData("turns")]
	[InlineData("time")]
	[InlineData("revives")]
	public void AFloorLimitLosesTheBattle(string limit)
	{
		BattleRig.Enter(2);
		FloorLimitData limits = YPData.curFloorData.battleData.FloorLimit;
		// The limits are changed after Enter has filled the floor data and before the battle is
		// built from it.
		if (limit == "turns") limits.turnLimit = 1;
		if (limit == "time") limits.timeLimit = 2f;
		if (limit == "revives") limits.reviveTimes = 0;
		BattleRig.PlayToFirstDrag(W, F, N, T, W, F, N, T, W, F);
		if (limit == "revives")
			BattleRig.Enemies.ForEach(e => { e.Atk = 1000000; e.currentCd = 1; });
		if (limit != "time")
			PlayRound();
		Assert.True(TestEngine.RunUntil(() => YPData.gameState == GameState.LoseBattle));
		Assert.Equal(0, TeamController.GetInstance().Hp);
		// No dialog is left up; none of the three losses shows a revive offer.
		Assert.False(DialogManager.GetInstance().isShowing);
	}

	// A floor given up from the pause menu, or lost, ends with the server (apiFloorFail): back on the menu the door's loading
	// dialog closes and the floor's saved battle is gone, so the next start offers no resume. An action the battle waits on (the enemy
	// round's end) when it is given up ends with the battle's scene: no exception in the menu (BattleRig.Stop).
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AQuitOrLostFloorEndsWithTheServerAndIsNotResumed(bool quit)
	{
		BattleRig.Enter(2);
		YPData.curFloorData.battleData.FloorLimit.turnLimit = 1;
		BattleRig.PlayToFirstDrag(W, F, N, T, W, F, N, T, W, F);
		if (quit)
		{
			PauseMenuController.GetInstance().OpenPauseMenu();
			PauseMenuController.GetInstance().OpenConfirmQuitDialog("true");
			DialogManager.GetInstance().GetCurrentDialog<SmallDialog>().OnConfirmButtonClicked();
			// the enemy round ends in the last half second of the door's two (its end waits 0.5 s more)
			Assert.True(TestEngine.RunUntil(() => GameUtils.isGateMoving));
			TestEngine.Frames(50);
			EnemyAttackController.GetInstance().EndEnemyRound();
		}
		else
			PlayRound();
		Assert.True(BattleRig.RunUntil(() => MenuController.GetInstance() != null && DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.LoadingDialog)));
		Assert.True(BattleRig.RunUntil(() => !DialogManager.GetInstance().isShowing));
		Assert.False(Restore.GetInstance().haveUnclearedFloor);
		TestEngine.Frames(30);
	}

	// The team down, the game over offers a revive; the player pays the server's price in magic stones and the round starts again
	// with the team's hp full. Floor 7's three golems beat the new player's team in a few rounds.
	[Fact]
	public void AFallenTeamRevivesForMagicStones()
	{
		BattleRig.ToFirstDrag(7, W, F, N, T, W, F, N, T, W, F);
		int stones = YPData.userData.stone;
		// At most five rounds; the loop stops as soon as the game is over.
		for (int round = 0; round < 5 && BattleRig.Battle.state != BattleState.Gameover; round++)
			PlayRound();
		Assert.True(TestEngine.RunUntil(() => DialogManager.GetInstance().GetCurrentDialog<SmallDialog>() != null));
		Assert.Equal(BattleState.Gameover, BattleRig.Battle.state);
		DialogManager.GetInstance().GetCurrentDialog<SmallDialog>().OnConfirmButtonClicked();
		Assert.True(BattleRig.RunUntil(() => BattleRig.Battle.state == BattleState.WaitDrag));
		// The revive costs exactly one stone here.
		Assert.Equal(stones - 1, YPData.userData.stone);
		Assert.Equal(TeamController.GetInstance().TeamMaxHp, TeamController.GetInstance().Hp);
		// the drag left waiting, a finger shows a golem's skill (every 5 s the game picks one of five places, and may find none)
		Assert.True(TestEngine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ShowEnemyInfoFingerScript>() != null, 3000));
	}

	// With no stones left (all spent on inventory slots) the revive's confirm offers the battle's stone shop; the store
	// sells nothing, so the shop says so, and its OK brings the revive question back.
	[Fact]
	public void TheRevivesConfirmWithNoStonesOpensTheBattlesShop()
	{
		BattleRig.ToFirstDrag(7, W, F, N, T, W, F, N, T, W, F);
		// Extending the inventory by the player's whole stone count spends every stone; the
		// returned user is applied so the local count is 0 too.
		Dictionary<string, object> slots = new Dictionary<string, object> { { "qty", YPData.userData.stone } };
		APIReturnProcessHelper.UserDetailData(BattleRig.Await<ReturnJSONData.UserSyncData>(done => API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserDiamondExtendInventory, slots, done)).user);
		for (int round = 0; round < 5 && BattleRig.Battle.state != BattleState.Gameover; round++)
			PlayRound();
		Func<string, SmallDialog> shown = message =>
		{
			Assert.True(BattleRig.RunUntil(() => DialogManager.GetInstance().GetCurrentDialog<SmallDialog>() != null && DialogManager.GetInstance().GetCurrentDialog<SmallDialog>().messageLabel.text == message));
			return DialogManager.GetInstance().GetCurrentDialog<SmallDialog>();
		};
		shown("DIALOG_REVIVE_CONTENT").OnConfirmButtonClicked();
		shown("ERROR_NOT_ENOUGH_MAGICSTONE2").OnConfirmButtonClicked();
		shown("LABEL_SHOP_UNAVAILABLE").OnConfirmButtonClicked();
		shown("DIALOG_REVIVE_CONTENT");
	}

	// An enemy held shows its information until it is let go.
	[Fact]
	public void HoldingAnEnemyShowsItsInformation()
	{
		BattleRig.ToFirstDrag(2, W, F, N, T, W, F, N, T, W, F);
		GameObject panel = BattleRig.Scene<Battle2DGui>().goEnemyInformationPanel.GetComponent<EnemyInformationPanel>().goPanel;
		UICamera.Press(BattleRig.Enemies[0].gameObject, Vector2.zero);
		Assert.True(TestEngine.RunUntil(() => panel.activeSelf, 30));
		UICamera.Release(Vector2.zero);
		Assert.True(TestEngine.RunUntil(() => !panel.activeSelf, 30));
	}

	// A battle left at the drag resumes after a restart as it was (the wave, the enemies' hp and countdowns, the tower, the
	// bricks to come), and it draws the same new bricks as the interrupted one did.
	[Fact]
	public void AnInterruptedBattleResumesAsItWas()
	{
		BattleRig.ToFirstDrag(2, W, F, N, T, W, F, N, T, W, F);
		PlayRound();
		TestEngine.Frames(30);
		// A snapshot of the save after a full round, before the drag below changes it.
		string save = Path.Combine(Application.persistentDataPath, "Restore");
		Dictionary<string, byte[]> files = Directory.GetFiles(save).ToDictionary(f => f, File.ReadAllBytes);
		string before = Describe();
		string drawn = DragOutAndDraw();
		// The old save is written back, so the restart resumes the battle from before that drag.
		foreach (KeyValuePair<string, byte[]> file in files)
			File.WriteAllBytes(file.Key, file.Value);
		BattleRig.Restart();
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle != null && BattleRig.Battle.state == BattleState.WaitDrag && BattleRig.Tower.state == FSTower.TowerState.WaitDrag));
		Assert.Equal(before, Describe());
		// The same draw after the resume shows the random state was saved with the battle.
		Assert.Equal(drawn, DragOutAndDraw());
	}

	// A battle resumed on the event floor keeps its floor's stories whole, their show times and music with them (the
	// result's story reads them).
	[Fact]
	public void AResumedBattleKeepsItsFloorsStories()
	{
		// The first helper this time; the event floor is entered without clearing any floor before
		// it.
		YPData.curFriendData = BattleRig.Await<FriendData[]>(done => APICallHelper.ChooseHelper(done))[0];
		BattleRig.Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(80, YPData.userData.currentTeamIndex, YPData.curFriendData, done));
		YPData.gameState = GameState.Battling;
		GameManager.GetInstance().StartGoToBattleTransition(GameTools.CreateCallback(() => GameManager.LoadScene("LoadingScene")));
		Func<string> stories = () => string.Join(",", YPData.curFloorData.Story) + " " + string.Join(",", YPData.curFloorData.StoryShowTime) + " " + string.Join(",", YPData.curFloorData.StoryBgm);
		Func<bool> toDrag = () =>
		{
			// The floor's conversations are clicked through while waiting, so the wait can reach
			// the drag.
			if (ConversationManager.GetInstance() != null && ConversationManager.GetInstance().goRoot.activeSelf)
				ConversationManager.GetInstance().SendMessage("OnClick");
			return BattleRig.Battle != null && BattleRig.Battle.state == BattleState.WaitDrag && BattleRig.Tower.state == FSTower.TowerState.WaitDrag;
		};
		Assert.True(TestEngine.RunUntil(toDrag));
		PlayRound();
		// Stories 1 and 2, each shown for 5, both with bgm 0.
		Assert.Equal("1,2 5,5 0,0", stories());
		BattleRig.Restart();
		Assert.True(TestEngine.RunUntil(toDrag));
		Assert.Equal("1,2 5,5 0,0", stories());
	}

	static string Describe()
	{
		// Wave, then each enemy as place:hp:countdown, the tower's bricks from the bottom, and the
		// bricks to come.
		return BattleRig.Battle.CurrentWave + " " + string.Join(",", BattleRig.Enemies.Select(e => e.PositionIndex + ":" + e.Hp + ":" + e.currentCd)) + " "
			+ string.Join(",", BattleRig.Tower.towerBlocks.Select(b => b.property.type)) + " " + string.Join(",", BattleRig.Tower.blockDropHandler.tipBlockList.Select(b => b.type));
	}

	static string DragOutAndDraw()
	{
		BattleRig.DragOut(BattleRig.Tower.towerBlocks[BattleRig.Tower.towerBlocks.Count - 1]);
		// Ten bricks again once a new one has dropped in for the dragged one.
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle.state == BattleState.Dragging && BattleRig.Tower.towerBlocks.Count == 10));
		return string.Join(",", BattleRig.Tower.blockDropHandler.tipBlockList.Select(b => b.type));
	}

	static void PlayRound()
	{
		BattleRig.DragOut(BattleRig.Tower.towerBlocks[BattleRig.Tower.towerBlocks.Count - 1]);
		// First wait for the drag to leave WaitDrag, or the next wait would pass before the round
		// began.
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle.state != BattleState.WaitDrag));
		Assert.True(TestEngine.RunUntil(() => BattleRig.Battle.state == BattleState.WaitDrag || BattleRig.Battle.state == BattleState.Gameover));
	}
}
