using System;
using Xunit;

[CollectionDefinition("GameServer", DisableParallelization = true)]
public class GameServerCollection
{
}

// The game's own API calls (APICallHelper, API, the RSA bodies) against the server stand-in in stubs/GameServer.
[Collection("GameServer")]
public class GameServerTests : IDisposable
{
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
		YPData.userData.loginType = "guest";
		YPData.userData.loginToken = "test-device";
		ReturnJSONData.LoginData registered = Await<ReturnJSONData.LoginData>(done => APICallHelper.Register("Tester", 140, API.Mode.FORCE_SLIENT, done));
		Assert.True(registered.isNewUser);
		Assert.Equal(registered.user.uid, YPData.userData.uid);

		ReturnJSONData.LoginData login = Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		Assert.False(login.isNewUser);
		Assert.Equal(5, YPData.userData.cardDic.Count);
		Assert.NotNull(MonsterDB.GetMonsterDataDic(138));

		FriendData[] helpers = Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(1, 0, helpers[0], done));
		Assert.Equal(1, YPData.curFloorData.floorId);
		Assert.Equal(2, YPData.curFloorData.battleData.WaveDataList.Count);

		ReturnJSONData.FloorEndReturnData end = Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(1, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		Assert.Equal(20, end.gainExp);
		Assert.Equal(20, YPData.userData.exp);
		Assert.Contains(1, YPData.floors.completedFloorIdList);
	}
}
