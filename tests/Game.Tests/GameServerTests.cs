using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[CollectionDefinition("GameServer", DisableParallelization = true)]
public class GameServerCollection
{
}

// The game's own API calls (APICallHelper, API, the RSA bodies) against the server stand-in in stubs/GameServer.
[Collection("GameServer")]
public class GameServerTests : IDisposable
{
	private readonly IDisposable _server;

	public GameServerTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), "GameServerTests-" + Guid.NewGuid().ToString("N")));
		// APIConfig reads the address once: a free port unless a run has set it already.
		if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port);
			probe.Stop();
		}
		PlayerLoop.Reset();
		_server = GameServer.Server.Start(new Uri(APIConfig.serverUrl).Port);
	}

	public void Dispose()
	{
		_server.Dispose();
		PlayerLoop.Reset();
	}

	// Runs frames until the call's callback has come.
	private static T Await<T>(Action<Action<T>> call) where T : class
	{
		T result = null;
		call(r => result = r);
		for (int i = 0; i < 3000 && result == null; i++)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(5);
		}
		Assert.NotNull(result);
		return result;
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
