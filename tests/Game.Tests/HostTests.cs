using System;
using System.Collections.Generic;
using System.Threading;
using AntiCheatTools.CheatDetection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start (host/): the boot scene as host builds it, played in real time with a run's input, against the server stand-in.
public class HostTests : IDisposable
{
	private IDisposable _server;

	public HostTests()
	{
		TestEngine.Fresh();
		// the game's static data outlives a test: a device that has not played yet
		YPData.userData = new UserData();
		YPData.userData.Init();
		YPData.configData = null;
		YPData.curFloorData = null;
		// a Restore made while the last world was torn down outlives PlayerLoop.Reset with that world's save: drop it
		UnityEngine.Object.DestroyImmediate(Restore.GetInstance().gameObject);
	}

	public void Dispose()
	{
		if (_server != null)
			_server.Dispose();
		// host and the boot's managers hook static events that outlive the world: unhook them as their app would end
		SceneManager.sceneLoaded -= Host.Scenes.OnSceneLoaded;
		if (BaseSingleton<LogManager>.GetInstance() != null)
			BaseSingleton<LogManager>.GetInstance().gameObject.SetActive(false);
		TestEngine.ClearStaticEvents(typeof(CheatDetector));
		PlayerLoop.Reset();
	}

	private void StartServer()
	{
		_server = GameServer.Server.Start(new Uri(APIConfig.serverUrl).Port);
	}

	private static int Play(params string[] args)
	{
		return Host.Program.Play(Host.Options.Parse(args));
	}

	private static bool Shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	[Fact]
	public void BootFetchesTheConfigAndTheTitleWaitsForATap()
	{
		StartServer();
		Assert.Equal(120, Host.Program.Run(Host.Options.Parse(new[] { "--frames", "120" })));

		Assert.Equal("en_US", YPData.configData.defaultLang);
		Assert.Equal("en_US", YPData.userData.languageInUse);
		Assert.NotNull(LandingSceneController.GetInstance());
		Assert.True(Shown("TapToContinue"));
	}

	[Fact]
	public void ANewPlayerRegistersFromTheTitleAndGoesToTheFirstFloor()
	{
		StartServer();
		Host.Program.Run(Host.Options.Parse(new[] { "--frames", "120" }));
		Play("--frames", "120", "--tap", "0", "--text", "10:NameInput=Tester", "--tap", "20:Starter2", "--tap", "30:ConfirmButton");

		Assert.False(string.IsNullOrEmpty(YPData.userData.uid));
		Assert.Equal("Tester", YPData.userData.displayName);
		Assert.Equal(1, YPData.curFloorData.floorId);
		Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void WithoutTheServerTheConfigCallOffersARetryThatGoesOnOnceItAnswers()
	{
		Host.Scenes.LoadBootScene();
		Play("--frames", "45");
		SmallDialog error = DialogManager.GetInstance().GetCurrentDialog<SmallDialog>();
		Assert.Equal("LABEL_SYSTEM_ERROR_TITLE", error.titleLabel.text);
		Assert.Null(YPData.configData);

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
		for (DateTime end = DateTime.Now.AddSeconds(20); login == null && DateTime.Now < end; Thread.Sleep(5))
			PlayerLoop.Step(1f / 30f);
		Assert.NotNull(login);
		// the app is closed: a new start reads the account from the save (as the constructor's fresh device does)
		PlayerLoop.Reset();
		YPData.userData = new UserData();
		YPData.userData.Init();
		UnityEngine.Object.DestroyImmediate(Restore.GetInstance().gameObject);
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
		Assert.Equal(new[] { "system/config", "user/login", "card/setTopFav", "friend/list", "draw/diamond" }, calls);
		Assert.Empty(errors);
	}
}
