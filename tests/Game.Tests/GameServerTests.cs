using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

[CollectionDefinition("GameServer", DisableParallelization = true)]
public class GameServerCollection
{
}

// The game's own API calls (APICallHelper, API, the RSA bodies) against the server stand-in in stubs/GameServer.
[Collection("GameServer")]
public class GameServerTests : IDisposable
{
	/// <summary>
	/// Every test gets a new rig, and Dispose ends it.
	/// </summary>
	private readonly NetRig _rig = new NetRig().WithGameServer();

	public void Dispose()
	{
		_rig.Dispose();
	}

	private static T Await<T>(Action<Action<T>> call) where T : class
	{
		return NetRig.Await(call);
	}

	[Fact]
	public void RegisterLogInAndWinTheFirstFloor()
	{
		// Register reads the login type and token, so both are set before the call.
		YPData.userData.loginType = "guest";
		YPData.userData.loginToken = "test-device";
		ReturnJSONData.LoginData registered = Await<ReturnJSONData.LoginData>(done => APICallHelper.Register("Tester", 140, API.Mode.FORCE_SLIENT, done));
		Assert.True(registered.isNewUser);
		Assert.Equal(registered.user.uid, YPData.userData.uid);

		// A second login with the same token finds the registered account and is not a new user.
		ReturnJSONData.LoginData login = Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		Assert.False(login.isNewUser);
		Assert.Equal(5, YPData.userData.cardDic.Count);
		Assert.NotNull(MonsterDB.GetMonsterDataDic(138));

		FriendData[] helpers = Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(1, 0, helpers[0], done));
		Assert.Equal(1, YPData.curFloorData.floorId);
		Assert.Equal(2, YPData.curFloorData.battleData.WaveDataList.Count);

		// the clear completes the mission "First steps": its message goes to the menu's MissionMessageManager
		new UnityEngine.GameObject("MissionMessageManager").AddComponent<MissionMessageManager>();
		// The floor hash comes from the enter's reply in curFloorData.
		ReturnJSONData.FloorEndReturnData end = Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(1, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		Assert.Equal(20, end.gainExp);
		Assert.Equal(20, YPData.userData.exp);
		Assert.Contains(1, YPData.floors.completedFloorIdList);
	}

	// The profile's top fives count the monsters of the team at each floor enter (the leaders apart), the most used
	// first, each as its monster id and the times.
	[Fact]
	public void TheProfilesTopFivesCountTheTeamsOfTheFloorsEntered()
	{
		_rig.LoggedIn();
		// the first team: Aqua Knight 3 twice, Flame Knight 6, Wind Archer 9, Thunder Mage 12; then 9 leading 6, and 9 alone
		Dictionary<int, int> team = YPData.userData.teamList[0];
		// Teams are separated by '|' and card ids by ','; a 0 is an empty place. Team 1 is slot 3
		// leading slot 2, and team 2 is slot 3 alone.
		string teams = string.Join(",", Enumerable.Range(0, 5).Select(p => team[p])) + "|" + team[3] + "," + team[2] + ",0,0,0|" + team[3] + ",0,0,0,0";
		Await<ReturnJSONData.UserSyncData>(done => API.Request(APIEntry.apiUserTeamSave, new Dictionary<string, object> { { "teamList", teams } }, done));
		FriendData[] helpers = Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		// Team 0 once, team 1 twice and team 2 once. Monster 9 is in all four entries (4), 6 in
		// three (3), 3 twice in team 0 (2) and 12 once. As leader, 9 leads three entries and 3
		// leads one.
		foreach (int index in new[] { 0, 1, 1, 2 })
			Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(1, index, helpers[0], done));
		ReturnJSONData.UserPortfolioData profile = Await<ReturnJSONData.UserPortfolioData>(done => APICallHelper.GetProfolioData(YPData.userData.uid, done));
		Assert.Equal(new[] { new[] { 9, 4 }, new[] { 6, 3 }, new[] { 3, 2 }, new[] { 12, 1 } }, profile.top5UsedMonster);
		Assert.Equal(new[] { new[] { 9, 3 }, new[] { 3, 1 } }, profile.top5LeaderMonster);
	}

	// A material of the card's monster gives it one skill exp, and its skill level is the one that exp reaches by the
	// game's table (CardView: level 2 from 1, level 3 from 3); the guide lends its card at skill level 5 with 10 exp.
	[Fact]
	public void MergesOfTheSameMonsterRaiseTheSkillExpAndLevelByTheTable()
	{
		_rig.LoggedIn();
		// the first Aqua Knight 3 alone in the teams, so the second and those of a friend draw are materials
		int knight = YPData.userData.teamList[0][0];
		// The same one-card team is saved as all three teams, so no other card is in a team and
		// all of them may be materials.
		string team = knight + ",0,0,0,0";
		Await<ReturnJSONData.UserSyncData>(done => API.Request(APIEntry.apiUserTeamSave, new Dictionary<string, object> { { "teamList", team + "|" + team + "|" + team } }, done));
		Await<Card[]>(done => APICallHelper.FriendPointDraw(2, 0, 10, done));
		// The materials are every other card of monster 3.
		int[] materials = YPData.userData.cardDic.Values.Where(c => c.monsterId == 3 && c.cardId != knight).Select(c => c.cardId).ToArray();
		// Two materials give 2 exp, which is level 2; one more gives 3 exp, which is level 3.
		Await<ReturnJSONData.CardMergeData>(done => APICallHelper.UpgradeMerge(knight, materials.Take(2).ToArray(), done));
		Assert.Equal(new[] { 2, 2 }, new[] { YPData.userData.cardDic[knight].activeSkillExp, YPData.userData.cardDic[knight].activeSkillLevel });
		Await<ReturnJSONData.CardMergeData>(done => APICallHelper.UpgradeMerge(knight, new[] { materials[2] }, done));
		Assert.Equal(new[] { 3, 3 }, new[] { YPData.userData.cardDic[knight].activeSkillExp, YPData.userData.cardDic[knight].activeSkillLevel });
		// The last helper offered is the guide.
		Assert.Equal(10, Await<FriendData[]>(done => APICallHelper.ChooseHelper(done)).Last().friendCard.activeSkillExp);
	}

	// A ranked floor's clear (the event floor 80) answers its rank data, whose score is the clear's on the leaderboard.
	[Fact]
	public void ARankedFloorsClearAnswersItsRankDataItsScoreTheLeaderboards()
	{
		_rig.LoggedIn();
		FriendData[] helpers = Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(80, 0, helpers[0], done));
		ReturnJSONData.FloorEndReturnData end = Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(80, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		ReturnJSONData.LeaderBoardData board = Await<ReturnJSONData.LeaderBoardData>(done => APICallHelper.GetLeaderBoard(80, done, null));
		Assert.Equal("S", end.rankData.rank);
		Assert.Equal(end.rankData.score, board.topUsers[0].score);
	}
}
