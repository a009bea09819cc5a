using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The boot scene's objects the network code reaches (host's dialog layer with its prefabs, an idle Live2D manager),
// fresh game data, and a server on APIConfig's address: the stand-in or a scripted one.
public class NetRig : IDisposable
{
	public DialogManager dialogs;
	public ScriptedServer script;
	public GameServer.Server server;
	/// <summary>
	/// Holds whichever server was started last, and Dispose closes only that one, so a rig starts
	/// one server at most.
	/// </summary>
	private IDisposable _server;

	public NetRig()
	{
		TestEngine.Fresh();
		new GameObject("LogForDontDestroy").AddComponent<LogForDontDestroy>();
		// the boot scene's dialog layer and prefabs, and the assistant there but idle (its Start builds its pages, which the
		// network jobs do not show)
		Host.Scenes.LoadBootPrefabs();
		dialogs = Host.Scenes.LoadDialogLayer(new GameObject("UI Root"));
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Live2D/Live2DManager")).GetComponent<Live2DManager>().enabled = false;
		YPData.Init();
		// Replaced after YPData.Init, so every rig starts from a blank UserData whatever Init left
		// there.
		YPData.userData = new UserData();
		YPData.userData.Init();
	}

	public static int Port
	{
		// Both servers listen on the port the game calls. A server URL with no port gives the
		// scheme's default, 80 for http.
		get { return new Uri(APIConfig.serverUrl).Port; }
	}

	public NetRig WithGameServer()
	{
		_server = server = GameServer.Server.Start(Port);
		return this;
	}

	public NetRig WithScript(params string[] replies)
	{
		_server = script = new ScriptedServer(Port, replies);
		return this;
	}

	// A new player on the stand-in, logged in.
	public NetRig LoggedIn()
	{
		YPData.userData.loginType = "guest";
		// A new token on each run, so register never meets an account already made with the same
		// token.
		YPData.userData.loginToken = "device-" + Guid.NewGuid().ToString("N");
		Await<ReturnJSONData.LoginData>(done => APICallHelper.Register("Tester", 3, API.Mode.FORCE_SLIENT, done));
		Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		return this;
	}

	public void Dispose()
	{
		if (_server != null)
			_server.Dispose();
		PlayerLoop.Reset();
	}

	public SmallDialog Dialog
	{
		get { return dialogs.GetCurrentDialog<SmallDialog>(); }
	}

	// Runs frames (0.05 s each) until done holds. While a call is out, frames keep to real time: the server answers on its
	// own threads, and its reply gets the game's 15 s before the timeout.
	public static bool Run(Func<bool> done, int maxFrames = 1500)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			PlayerLoop.Step(0.05f);
			// 50 ms of sleep per 0.05 s frame keeps the game clock at real time while a call is
			// out. Otherwise 2 ms only yields to the server threads. At the default 1500 frames
			// this is 75 s of game time, and the 15 s timeout is 300 frames.
			Thread.Sleep(API._isRunning ? 50 : 2);
		}
		// Checked once more, so a condition met on the last frame still counts.
		return done();
	}

	public static T Await<T>(Action<Action<T>> call) where T : class
	{
		// null stands for "no answer yet", so a call that answers null looks like a timeout.
		T result = null;
		call(r => result = r);
		Assert.True(Run(() => result != null), "no answer from the server");
		return result;
	}

	// Waits for the dialog's button to come alive and presses it, as the player does.
	public void PressConfirm()
	{
		// The button stays dead through the dialog's countdown, so this waits that long first.
		Assert.True(Run(() => Dialog != null && Dialog.confirmButton.isEnabled), "the dialog's button never came alive");
		Dialog.OnConfirmButtonClicked();
	}
}

// A server of one test on the game's address: answers the calls in turn with its replies ("hold": no answer, a number:
// that HTTP status, "garbage": 256 bytes that are no RSA block of the client's key), then with OK; "#phash" stands for the call's phash. It keeps every call's path and body (decrypted).
public sealed class ScriptedServer : IDisposable
{
	/// <summary>
	/// Filled from the listener's thread. Lock on it when reading it, as Last does.
	/// </summary>
	public readonly List<JObject> received = new List<JObject>();
	private readonly Queue<string> _replies;
	/// <summary>
	/// Held calls are never answered. Dispose aborts them, and until then the client only sees its
	/// own timeout.
	/// </summary>
	private readonly List<HttpListenerContext> _held = new List<HttpListenerContext>();
	private readonly HttpListener _listener = new HttpListener();
	private readonly System.Security.Cryptography.RSA _key = System.Security.Cryptography.RSA.Create();

	public ScriptedServer(int port, string[] replies)
	{
		_replies = new Queue<string>(replies);
		_key.ImportFromPem(GameServer.Server.SERVER_PRIVATE_KEY);
		_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		_listener.Start();
		// The listener is already started when the constructor returns, so a call made right after
		// it is not refused.
		Task.Run(Listen);
	}

	public JObject Last(string path)
	{
		lock (received)
			return received.FindLast(r => ((string)r["path"]).EndsWith(path));
	}

	private async Task Listen()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await _listener.GetContextAsync();
			}
			catch (Exception)
			{
				// Close in Dispose makes the pending wait throw, and that ends the loop.
				return;
			}
			MemoryStream body = new MemoryStream();
			context.Request.InputStream.CopyTo(body);
			byte[] raw = body.ToArray();
			MemoryStream plain = new MemoryStream();
			// whole RSA blocks that decrypt are an encrypted body (its first byte may be anything); else plain JSON
			try
			{
				// The key's blocks are 256 bytes, so only a body of whole blocks is tried: a
				// 512-byte body is two blocks. An empty body skips the loop.
				for (int i = 0; raw.Length % 256 == 0 && i < raw.Length; i += 256)
					plain.Write(_key.Decrypt(new ArraySegment<byte>(raw, i, 256).ToArray(), RSAEncryptionPadding.OaepSHA1));
			}
			catch (CryptographicException)
			{
				// Drops blocks already decrypted, so the body is read as plain JSON. A JSON body
				// that happens to be a multiple of 256 bytes ends here too.
				plain.SetLength(0);
			}
			JObject call = JObject.Parse(plain.Length > 0 ? Encoding.UTF8.GetString(plain.ToArray()) : raw.Length > 0 ? Encoding.UTF8.GetString(raw) : "{}");
			// Written over any "path" or "encrypted" field the body had.
			call["path"] = context.Request.Url.AbsolutePath;
			call["encrypted"] = plain.Length > 0;
			string reply;
			lock (received)
			{
				received.Add(call);
				// Taken under the same lock as the add, so the replies go to the calls in the
				// order the calls were recorded. After the last one, every call gets OK with its
				// own phash.
				reply = _replies.Count > 0 ? _replies.Dequeue() : "{\"respond\":1,\"phash\":\"#phash\"}";
			}
			// Each answer closes its connection, so the next call opens a new one.
			context.Response.KeepAlive = false;
			if (reply == "hold")
			{
				_held.Add(context);
				continue;
			}
			if (reply == "garbage")
				reply = new string('x', 256);
			int status;
			// A number gives only that status, with an empty body.
			if (int.TryParse(reply, out status))
				context.Response.StatusCode = status;
			else
			{
				// A call without a phash has the marker removed, because Replace with a null value
				// deletes what it matches.
				byte[] bytes = Encoding.UTF8.GetBytes(reply.Replace("#phash", (string)call["phash"]));
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		// Held calls are aborted before the listener closes, so their clients see the connection
		// drop.
		_held.ForEach(c => c.Response.Abort());
		_listener.Close();
	}
}

/// <summary>
/// Shared with LogTests so the two classes never run at once: both bind the same port.
/// </summary>
[Collection("GameServer")]
public class ApiTests : IDisposable
{
	private NetRig _rig;

	public void Dispose()
	{
		_rig.Dispose();
	}

	// A call the server turns back for now: its dialog counts down, then the player's retry sends the same call again
	// (same phash) and its answer reaches the caller.
	[Theory]
	[InlineData("{\"respond\":4,\"errorDetail\":{\"displayMessage\":\"Back at noon\",\"wait\":3}}", "LABEL_MAINTANCE_TITLE", "Back at noon", 3)]
	[InlineData("{\"respond\":2,\"errorDetail\":{\"displayMessage\":\"Busy\",\"wait\":2}}", "LABEL_RETRY_TITLE", "Busy", 2)]
	[InlineData("{\"respond\":0,\"errorDetail\":{\"subcode\":12,\"displayMessage\":\"\",\"wait\":1}}", "LABEL_API_ERROR_TITLE", "/user/sync, 12", 1)]
	[InlineData("{\"respond\":1,\"phash\":\"forged\"}", "LABEL_PROXY_ERROR_TITLE", "LABEL_PROXY_ERROR\r\n/user/sync", 10)]
	[InlineData("hold", "LABEL_CONNECTION_TIMEOUT_TITLE", "LABEL_CONNECTION_TIMEOUT\r\n/user/sync", 10)]
	[InlineData("garbage", "LABEL_API_RETURN_ERROR_TITLE", "LABEL_API_RETURN_ERROR\r\n/user/sync", 0)]
	public void TurnedBackCallIsRetriedAfterItsCountdown(string reply, string title, string message, int wait)
	{
		// The proxy and timeout rows expect a 10 s countdown and the garbage row none, although
		// those replies carry no wait of their own.
		_rig = new NetRig().WithScript(reply);
		ReturnJSONData.BaseData answer = null;
		API.Request<ReturnJSONData.BaseData>(APIEntry.apiUserSync, null, API.Mode.NORMAL, r => answer = r);

		Assert.True(NetRig.Run(() => _rig.Dialog != null), "no dialog");
		NetRig.Run(() => false, 1);
		Assert.Equal(title, _rig.Dialog.titleLabel.text);
		Assert.Equal(message, _rig.Dialog.messageLabel.text);
		// With a wait the label counts down and the button stays dead. Without one the button
		// works at once.
		Assert.Equal(wait > 0 ? "LABEL_RETRY (" + wait + ")" : "LABEL_RETRY", _rig.Dialog.confirmLabel.text);
		Assert.Equal(wait == 0, _rig.Dialog.confirmButton.isEnabled);
		_rig.PressConfirm();

		Assert.True(NetRig.Run(() => answer != null), "the retried call got no answer");
		// Exactly two calls: the first one and its retry. The retry is sent with the first call's
		// phash, not signed again.
		Assert.Equal(2, _rig.script.received.Count);
		Assert.Equal(_rig.script.received[0]["phash"], _rig.script.received[1]["phash"]);
	}

	// An answer that ends the call: the button quits the game (a DELETEPP wipes the saved account first), or closes, or
	// (an app update) only opens the store and stays.
	[Theory]
	[InlineData(6, "LABEL_BANNED_TITLE", true, false, false)]
	[InlineData(9, "LABEL_QUITAPP_TITLE", true, false, false)]
	[InlineData(7, "LABEL_DELETEPP_TITLE", true, true, false)]
	[InlineData(10, "LABEL_API_ERROR_TITLE", false, false, false)]
	[InlineData(5, "LABEL_APP_UPDATE_TITLE", false, false, true)]
	public void FinalAnswerEndsTheCall(int respond, string title, bool quits, bool wipes, bool stays)
	{
		_rig = new NetRig().WithScript("{\"respond\":" + respond + ",\"errorDetail\":{\"displayMessage\":\"\"}}");
		YPData.userData.uid = "100001";
		YPData.userData.SaveToMPlayerPref();
		bool answered = false;
		API.Request<ReturnJSONData.BaseData>(APIEntry.apiUserSync, null, API.Mode.NORMAL, r => answered = true);

		Assert.True(NetRig.Run(() => _rig.Dialog != null), "no dialog");
		Assert.Equal(title, _rig.Dialog.titleLabel.text);
		_rig.PressConfirm();
		// 40 frames, 2 s of game time, for the button's quit, wipe or store step to take effect.
		NetRig.Run(() => false, 40);

		Assert.Equal(quits, PlayerLoop.QuitRequested);
		Assert.Equal(stays, _rig.Dialog != null);
		// The saved uid tells a DELETEPP wipe from the other answers.
		Assert.Equal(wipes ? string.Empty : "100001", MH.MPlayerPrefs.LoadPref<string>("uid", string.Empty));
		Assert.False(answered);
		// A final answer is never retried.
		Assert.Single(_rig.script.received);
	}

	// Each retry of a call that keeps failing waits 10 s longer than the one before.
	[Fact]
	public void RepeatedErrorWaitsLonger()
	{
		string error = "{\"respond\":0,\"errorDetail\":{\"subcode\":3,\"displayMessage\":\"Try later\",\"wait\":2}}";
		_rig = new NetRig().WithScript(error, error);
		API.Request<ReturnJSONData.BaseData>(APIEntry.apiUserSync, null, API.Mode.NORMAL, r => { });
		// Waits out the first dialog's 2 s countdown before pressing.
		_rig.PressConfirm();
		Assert.True(NetRig.Run(() => _rig.script.received.Count == 2 && _rig.Dialog != null && _rig.Dialog.confirmLabel.text.StartsWith("LABEL_RETRY (")), "no second dialog");
		// 12 = the server's wait of 2 plus 10 for the second failure in a row.
		Assert.Equal("LABEL_RETRY (12)", _rig.Dialog.confirmLabel.text);
	}

	// A caller that handles the error itself gets it, and no dialog shows.
	[Fact]
	public void ErrorTheCallerHandlesShowsNoDialog()
	{
		_rig = new NetRig().WithScript("{\"respond\":0,\"errorDetail\":{\"subcode\":1,\"displayMessage\":\"Not enough stones\"}}");
		ReturnJSONData.BaseData failed = null;
		// The error callback returns true to take the error, so no dialog should open.
		API.Request<ReturnJSONData.BaseData>(APIEntry.apiUserSync, null, API.Mode.NORMAL, r => { }, r => { failed = r; return true; });
		Assert.True(NetRig.Run(() => failed != null), "the caller got no error");
		Assert.Equal(1, failed.errorDetail.subcode);
		// 30 frames, 1.5 s of game time, give a dialog time to open if one were going to.
		NetRig.Run(() => false, 30);
		Assert.Null(_rig.Dialog);
	}

	// What the server receives: the body encrypted with its key and signed (phash = MD5 of ptime, the shared secret and
	// pstring) with the player's session; a floor enter's phash goes along as lastphash with the calls after it.
	[Fact]
	public void CallsAreEncryptedSignedAndCarryTheLastFloorEnter()
	{
		// With no replies queued, every call is answered OK with its own phash.
		_rig = new NetRig().WithScript();
		YPData.userData.uid = "100001";
		YPData.userData.session = "s1";
		NetRig.Await<ReturnJSONData.BaseData>(done => API.Request<ReturnJSONData.BaseData>(APIEntry.apiFloorEnter, new Dictionary<string, object> { { "floorId", 7 } }, API.Mode.FORCE_SLIENT, done));
		NetRig.Await<ReturnJSONData.BaseData>(done => API.Request<ReturnJSONData.BaseData>(APIEntry.apiUserSync, null, API.Mode.FORCE_SLIENT, done));

		JObject enter = _rig.script.received[0];
		Assert.True((bool)enter["encrypted"]);
		Assert.Equal("/api/floor/enter", (string)enter["path"]);
		Assert.Equal(7, (int)enter["floorId"]);
		Assert.Equal("100001", (string)enter["uid"]);
		Assert.Equal("s1", (string)enter["session"]);
		// Convert.ToHexString gives upper-case hex, hence the case-blind compare.
		string signed = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes((string)enter["ptime"] + APIConfig.proxySecret + (string)enter["pstring"])));
		Assert.Equal(signed, (string)enter["phash"], ignoreCase: true);
		// The call after the floor enter carries that enter's phash.
		Assert.Equal((string)enter["phash"], (string)_rig.script.received[1]["lastphash"]);
	}

	// A call with a session the server no longer knows (a new day, another device) is answered DAILYUPDATE: its dialog's
	// button logs the player in again, and the calls after it go through with the new session.
	[Fact]
	public void StaleSessionLogsThePlayerInAgain()
	{
		_rig = new NetRig().WithGameServer().LoggedIn();
		YPData.userData.session = "stale";
		APICallHelper.UserSync(r => { });

		Assert.True(NetRig.Run(() => _rig.Dialog != null), "no dialog");
		Assert.Equal("LABEL_RELOGIN_TITLE", _rig.Dialog.titleLabel.text);
		Assert.Equal("LABEL_RELOGIN_BUTTON", _rig.Dialog.confirmLabel.text);
		_rig.PressConfirm();

		// Login has replaced the session, so the sync below runs with the new one.
		Assert.True(NetRig.Run(() => YPData.userData.session != "stale"), "no new login");
		Assert.NotNull(NetRig.Await<ReturnJSONData.UserSyncData>(done => APICallHelper.UserSync(done)).user);
	}

	// A login whose master-data hashes match the server's gets no lists: the game keeps the ones register saved.
	[Fact]
	public void LoginWithCurrentHashesKeepsTheSavedMasterData()
	{
		_rig = new NetRig().WithGameServer();
		YPData.userData.loginType = "guest";
		YPData.userData.loginToken = "device-" + Guid.NewGuid().ToString("N");
		NetRig.Await<ReturnJSONData.LoginData>(done => APICallHelper.Register("Tester", 3, API.Mode.FORCE_SLIENT, done));
		// Counted after register, which saved the master data the login below should leave alone.
		int[] counts = { MonsterDB.GetMonsterDataDic().Count, MonsterDB.activeSkills.Count, MonsterDB.leaderSkills.Count, FeverSkillManager.skillParams.Count, YPData.floors.floorDic.Count };

		ReturnJSONData.LoginData login = NetRig.Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		Assert.Null(login.monsters);
		Assert.Null(login.floors);
		Assert.Equal(counts, new[] { MonsterDB.GetMonsterDataDic().Count, MonsterDB.activeSkills.Count, MonsterDB.leaderSkills.Count, FeverSkillManager.skillParams.Count, YPData.floors.floorDic.Count });
		// Every count must be above zero, or the equality above could hold with nothing loaded.
		Assert.All(counts, n => Assert.True(n > 0));
	}

	// Bundles: with the stand-in's empty list the update finishes and a full download calls back at once.
	[Fact]
	public void BundleUpdateWithNothingListedFinishesAndCallsBack()
	{
		_rig = new NetRig().WithGameServer();
		ABLoader loader = ABLoader.GetInstance();
		loader.UpdateAssetsBundle();
		Assert.True(NetRig.Run(() => !loader.isLoading), "the bundle check never ended");
		Assert.False(loader.isDownloading);
		bool done = false;
		loader.DownloadAll(new SimpleCallback(() => done = true));
		// Checked with no frames run, so the callback must come inside DownloadAll.
		Assert.True(done);
	}

	// The update fetches the listed shared bundles missing on the device from the config's address and unpacks them;
	// one already on the device (with the list's hash) is not fetched again, and monster bundles wait until a monster needs them.
	[Fact]
	public void BundleUpdateFetchesOnlyMissingSharedBundles()
	{
		// texB is listed with the SHA1 of the file already on the device, so it must not be
		// fetched. Every zip holds "from the site", so a fetch of texB would show in its contents.
		_rig = new NetRig().WithScript("{\"csvA\":\"" + Sha1("from the site") + "|1|10\",\"texB\":\"" + Sha1("on the device") + "|3|11\",\"mon5\":\"h3|0|5\"}");
		string site = Path.Combine(Application.persistentDataPath, "site");
		foreach (string name in new[] { "csvA", "texB", "mon5" })
			Zip(Path.Combine(site, name + ".zip"), name + ".unity3d", "from the site");
		File.WriteAllText(AssetsBundleHelper.BundlePath("texB"), "on the device");
		// A file URL makes the download read the zips written above. It is cleared in finally
		// because YPData is static and would carry over into other tests.
		YPData.assetsBundleDownloadPath = "file://" + site;
		try
		{
			ABLoader loader = ABLoader.GetInstance();
			loader.UpdateAssetsBundle();
			Assert.True(NetRig.Run(() => !loader.isLoading && !loader.isDownloading), "the update never ended");
		}
		finally
		{
			YPData.assetsBundleDownloadPath = string.Empty;
		}
		Assert.Equal("from the site", File.ReadAllText(AssetsBundleHelper.BundlePath("csvA")));
		Assert.Equal("on the device", File.ReadAllText(AssetsBundleHelper.BundlePath("texB")));
		// mon5 is listed but must still be missing.
		Assert.False(File.Exists(AssetsBundleHelper.BundlePath("mon5")));
	}

	// A bundle site's zip of one entry holding the text.
	public static void Zip(string path, string entry, string text)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.Open(path, System.IO.Compression.ZipArchiveMode.Create))
		using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open()))
			writer.Write(text);
	}

	// A bundle list's hash of a file holding the text: its SHA1 in lower-case hex.
	public static string Sha1(string text)
	{
		byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
		// BitConverter gives "AB-CD-…". With the dashes dropped and the letters lowered, a 20-byte
		// SHA1 becomes 40 lower-case hex characters.
		return BitConverter.ToString(hash).Replace("-", "").ToLower();
	}
}

// Logging: what the game logs reaches the server's watchdog.
[Collection("GameServer")]
public class LogTests : IDisposable
{
	private NetRig _rig;
	private LogManager _log;

	// Each test is a new run of the game: no error logged yet (after one, a full log takes no more messages).
	public LogTests()
	{
		NewRun();
	}

	public void Dispose()
	{
		// disabled first, as leaving the scene would: it lets go of the engine's log event
		if (_log != null)
			_log.enabled = false;
		_rig.Dispose();
		// Cleared again, so whatever runs after this class also starts with no error logged.
		NewRun();
	}

	private static void NewRun()
	{
		// _haveError is static and lives as long as the process, so it is reset by reflection
		// between tests.
		typeof(LogManager).GetField("_haveError", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	// An error is saved with the report header as it happens, and the next login sends the saved report to the server.
	[Fact]
	public void ErrorIsSavedAndSentWithTheNextLogin()
	{
		_rig = new NetRig().WithGameServer().LoggedIn();
		_log = new GameObject("LogManager").AddComponent<LogManager>();
		// Reaches LogManager through the engine's log event, which it holds while it is enabled.
		UnityEngine.Debug.LogError("Boom at the merge");

		Assert.Contains("Boom at the merge", LogManager.LoadSavedReportLog());
		Assert.Equal(1, PlayerPrefs.GetInt(LogManager.REPORT_LOG_HAVE_ERROR_KEY));
		NetRig.Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		// The report goes out after the login answer, so this waits for it.
		Assert.True(NetRig.Run(() => _rig.server.Reports.Count > 0), "no report reached the server");
		JObject report = _rig.server.Reports[0];
		Assert.Equal("report", (string)report["type"]);
		Assert.Contains("===Report===", (string)report["logmessage"]);
		Assert.Contains("Boom at the merge", (string)report["logmessage"]);
		// The flag is back to 0 once the report has been sent.
		Assert.Equal(0, PlayerPrefs.GetInt(LogManager.REPORT_LOG_HAVE_ERROR_KEY));
	}

	// SendLogToServer sends the report header and the messages logged so far.
	[Fact]
	public void SentLogCarriesTheHeaderAndTheLoggedMessages()
	{
		_rig = new NetRig().WithGameServer().LoggedIn();
		LogManager.Log("card view opened");
		LogManager.SendLogToServer(string.Empty, null);

		Assert.True(NetRig.Run(() => _rig.server.Reports.Count > 0), "no report reached the server");
		string log = (string)_rig.server.Reports[0]["logmessage"];
		Assert.Contains("===Report===", log);
		Assert.Contains("[R] [Log]", log);
		Assert.Contains("card view opened", log);
	}

	// A call that fails on the wire is reported to the watchdog (type APIError, with the call), then retried by the player.
	[Fact]
	public void FailedCallIsReportedAndRetried()
	{
		// Only the first call gets 500. The watchdog report and the retry both get the default OK.
		_rig = new NetRig().WithScript("500");
		ReturnJSONData.BaseData answer = null;
		API.Request<ReturnJSONData.BaseData>(APIEntry.apiUserSync, null, API.Mode.NORMAL, r => answer = r);

		Assert.True(NetRig.Run(() => _rig.Dialog != null), "no dialog");
		Assert.Equal("LABEL_SYSTEM_ERROR_TITLE", _rig.Dialog.titleLabel.text);
		// Found by path, because the watchdog report and the retry reach the same server and their
		// order is not fixed.
		Assert.True(NetRig.Run(() => _rig.script.Last("/system/watchdog") != null), "no report reached the server");
		JObject report = _rig.script.Last("/system/watchdog");
		Assert.Equal("APIError", (string)report["type"]);
		Assert.Contains("api/user/sync", (string)report["logmessage"]);
		_rig.PressConfirm();
		Assert.True(NetRig.Run(() => answer != null), "the retried call got no answer");
	}
}
