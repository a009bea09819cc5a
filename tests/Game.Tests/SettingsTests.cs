using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// Bundles fetched from the settings page, settings and language, the dialog service, purchases and
// diamond uses, sharing, the debug data builders.
[Collection("GameServer")]
public class SettingsTests : IDisposable
{
	private readonly IDisposable _server = SocialRig.Start();

	public void Dispose()
	{
		_server.Dispose();
		// The server is stopped before the player loop is reset for the next test's world.
		PlayerLoop.Reset();
	}

	// The volumes the player sets go to the server as the settings are sent, and its answer sets the sound: the
	// music and effect channels carry them, the assistant's voice lowers the music, a pause pauses it, a stop fades it out.
	[Fact]
	public void VolumeSettingsReachTheSoundChannels()
	{
		// Only the scene is needed here, not the home page.
		SocialRig.Scene();
		// a minute of home music (no clip file here)
		object music = typeof(ResourcesManager).GetField("bgmDic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ResourcesManager.GetInstance());
		((Dictionary<BGMusic, AudioClip>)music)[BGMusic.HOME_BGM] = AudioClip.Create("home", 44100 * 60, 1, 44100, false);
		AudioManager sound = AudioManager.GetInstance();
		sound.PlayBGMusic(BGMusic.HOME_BGM);
		// The volumes are set on the client's settings. The sound follows the server's answer to
		// them, not the fields themselves.
		YPData.setting.MusicVolume = 0.5f;
		YPData.setting.SFXVolume = 0.25f;
		SocialRig.Await<ReturnJSONData.UserSyncData>(done => APICallHelper.PreferenceSetting(YPData.setting.ServerSettingData(), done, null));
		// One frame lets the answer reach the channels.
		TestEngine.Frames(1);
		AudioSource[] channels = sound.GetComponents<AudioSource>();
		// Channel 0 is the music. Every later channel is an effect channel.
		Assert.Equal(0.5f, channels[0].volume);
		Assert.All(channels.Skip(1), c => Assert.Equal(0.25f, c.volume));
		Live2DManager.GetInstance().PlayDailyVoiceVO();
		TestEngine.Frames(30);
		// 0.15 is 0.3 of the 0.5 music volume. After 30 frames the lowering has settled, and the
		// check is to 3 decimals because the volume is a float.
		Assert.Equal(0.15f, channels[0].volume, 3);
		sound.PauseMusic();
		Assert.False(channels[0].isPlaying);
		sound.ResumeMusic();
		Assert.True(channels[0].isPlaying);
		sound.StopMusic(1f);
		TestEngine.Frames(15);
		// Halfway through the fade the music is below the lowered 0.15 but not yet silent. Thirty
		// more frames end it.
		Assert.InRange(channels[0].volume, 0.01f, 0.14f);
		TestEngine.Frames(30);
		Assert.False(channels[0].isPlaying);
		SocialRig.NoErrors();
	}

	// "Download all" on the settings page fetches again a bundle whose file differs from the bundle list's hash (a
	// bundle the list has changed since the file was fetched).
	[Fact]
	public void DownloadAllFetchesABundleWhoseHashChanged()
	{
		SocialRig.Menu();
		string site = Path.Combine(Application.persistentDataPath, "site");
		// The site holds the new bundle ("version 2"). The device holds the old one ("version 1").
		ApiTests.Zip(Path.Combine(site, "b1.zip"), "b1.unity3d", "version 2");
		File.WriteAllText(AssetsBundleHelper.BundlePath("b1"), "version 1");
		YPData.assetsBundleDownloadPath = "file://" + site;
		// The list's hash is that of "version 2", so the stored "version 1" file no longer matches
		// it.
		ABLoader.StoreJson(LitJson.JsonMapper.ToObject("{\"b1\":\"" + ApiTests.Sha1("version 2") + "|3|b1\"}"));
		SocialRig.Page(MenuContent.SettingMenu1);
		VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>().First(o => o.optionData.text == "DIALOG_DL_AUTO").OnClick();
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null);
		// A confirm dialog comes before the download starts.
		SocialRig.Current<SmallDialog>().OnConfirmButtonClicked();
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null && SocialRig.Current<SmallDialog>().titleLabel.text == "DIALOG_DL_COMPLETED");
		Assert.Equal("version 2", File.ReadAllText(AssetsBundleHelper.BundlePath("b1")));
		SocialRig.NoErrors();
	}

	// Between the server's replies its clock runs with the game's own clock, not the device's: when the device's
	// clock moves on (a second of it with no frame of the game, as a changed date moves it) a news line about to end still
	// runs.
	[Fact]
	public void ServerClockRunsWithTheGamesClockNotTheDevices()
	{
		SocialRig.Menu();
		long now = ServerTime.getCurrentTimeStamp();
		// The timestamps are in seconds: the line started a minute ago and ends one second from
		// now.
		MarqueeMessage.QueueMessages(new[] { new MarqueeMessageData { id = 1, startTimestamp = (int)now - 60, endTimestamp = (int)now + 1, message = "Double coins end soon" } });
		// 1.1 s of device time passes with no frame, which puts the device's clock past the end.
		// The game's clock has hardly moved.
		Thread.Sleep(1100);
		MarqueeMessage marquee = SocialRig.Get<MarqueeMessage>();
		marquee.ShowMessage();
		Assert.True(marquee.isShow);
		SocialRig.NoErrors();
	}

	// Dialogs queue and show one at a time; a button calls its callback and the next dialog follows.
	[Fact]
	public void DialogQueueShowsOneAtATimeAndButtonsCallBack()
	{
		SocialRig.Scene();
		bool confirmed = false;
		DialogManager.GetInstance().ShowMessageDialog("First", "one", GameTools.CreateCallback(() => confirmed = true));
		// The second dialog is queued while the first still shows.
		DialogManager.GetInstance().CustomSimpleDialog("Second", "two");
		TestEngine.Frames(10);
		Assert.Equal("First", SocialRig.Current<SmallDialog>().titleLabel.text);
		SocialRig.Current<SmallDialog>().OnConfirmButtonClicked();
		// The callback runs on the click itself, before any frame.
		Assert.True(confirmed);
		// The frames let the first dialog close and the second come in.
		TestEngine.Frames(20);
		Assert.Equal("two", SocialRig.Current<SmallDialog>().messageLabel.text);
		SocialRig.NoErrors();
	}

	// The back key (or a tap beside a message) answers it as its own buttons would: a one-button message confirms,
	// a two-button one cancels; a message that must be answered stays.
	[Theory]
	[InlineData(DialogButtonType.OneButton, true, "confirm")]
	[InlineData(DialogButtonType.TwoButtons, true, "cancel")]
	[InlineData(DialogButtonType.TwoButtons, false, "")]
	public void BackAnswersTheMessageAsItsButtonsWould(DialogButtonType buttons, bool closeAnywhere, string answer)
	{
		SocialRig.Menu();
		string answered = "";
		DialogManager dialogs = DialogManager.GetInstance();
		// With closeAnywhere false, a two-button message ignores Back: no callback runs and the
		// answer stays "".
		dialogs.ShowMessageDialog("Title", "text", "OK", "Cancel", 0, 0, closeAnywhere, GameTools.CreateCallback(() => answered = "confirm"), GameTools.CreateCallback(() => answered = "cancel"), buttons);
		// Back is sent only once the dialog has finished coming in.
		SocialRig.Until(() => !dialogs.isTweening);
		dialogs.BackAction();
		TestEngine.Frames(10);
		Assert.Equal(answer, answered);
		// An answered message has closed. An empty answer means it still shows.
		Assert.Equal(answer == "", dialogs.IsShowingDialog(DialogTypeDetail.MessageSmallDialog));
		SocialRig.NoErrors();
	}

	// The store answers unpaid: it offers no products, so the diamond page (where "not enough stones" sends the
	// player) has nothing to buy.
	[Fact]
	public void StoreOffersNothingToBuy()
	{
		SocialRig.Menu();
		// The store is set up before the page opens, so the page reads its (empty) product list.
		IAPManager.GetInstance().InitIAP();
		SocialRig.Page(MenuContent.Shop2);
		Assert.Empty(YPData.productDataArr);
		Assert.True(SocialRig.Get<MenuController>().noContentLabel.gameObject.activeSelf);
		Assert.Equal("LABEL_SHOP_UNAVAILABLE", SocialRig.Get<MenuController>().noContentLabel.text);
		SocialRig.NoErrors();
	}

	// A stamina refill costs the server's price in stones and fills the stamina.
	[Fact]
	public void StaminaRefillSpendsAStoneOnTheServer()
	{
		SocialRig.Menu();
		// Entering the second floor spends stamina, so the refill does not start from full
		// stamina.
		SocialRig.ClearFirstFloor(true);
		int stamina = YPData.userData.stamina, stones = YPData.userData.stone;
		DialogManager.GetInstance().ShowRestoreStaminaDialog();
		SocialRig.Until(() => SocialRig.Current<SmallIconDialog>() != null);
		SocialRig.Current<SmallIconDialog>().OnConfirmButtonClicked();
		SocialRig.Until(() => DialogManager.GetInstance().IsShowingDialog(DialogTypeDetail.RewardStaminaDialog));
		Assert.Equal(stones - YPData.globalSettings.stoneForStaminaRestore, YPData.userData.stone);
		// A refill adds a whole maximum to what is left.
		Assert.Equal(stamina + YPData.userData.maxStamina, YPData.userData.stamina);
		SocialRig.NoErrors();
	}

	// Each diamond use goes to the server; when the player has no stones there (whatever the client believed), the
	// server refuses and the "not enough stones" dialog shows, and nothing changes.
	[Theory]
	[InlineData("friend slots")]
	[InlineData("inventory slots")]
	public void DiamondUseWithoutStonesShowsNotEnoughStones(string use)
	{
		SocialRig.Menu();
		Dictionary<string, object> ten = new Dictionary<string, object> { { "qty", 10 } };
		// Two extensions of 10 slots use up the new player's stones on the server.
		for (int i = 0; i < 2; i++)
			SocialRig.Await<ReturnJSONData.UserSyncData>(done => API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserDiamondExtendInventory, ten, done));
		// The capacities are read after the extensions, which changed the inventory size.
		int friends = YPData.userData.friendCapacity, inventory = YPData.userData.maxInventorySize;
		// The client believes it has 20 stones, so its own check lets the request through to the
		// server.
		YPData.userData.stone = 20;
		if (use == "friend slots")
		{
			DialogManager.GetInstance().ShowAddFriendSlotDialog();
			SocialRig.Until(() => SocialRig.Current<SmallIconDialog>() != null);
			SocialRig.Current<SmallIconDialog>().OnConfirmButtonClicked();
		}
		else
		{
			DialogManager.GetInstance().ShowAddInventorySlotDialog();
			SocialRig.Until(() => SocialRig.Current<ThreeButtonDialog>() != null);
			SocialRig.Current<ThreeButtonDialog>().OnFunctionBtn1Clicked();
		}
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null);
		Assert.Equal("ERROR_NOT_ENOUGH_MAGICSTONE", SocialRig.Current<SmallDialog>().messageLabel.text);
		// Neither capacity changes on a refusal.
		Assert.Equal(new[] { friends, inventory }, new[] { YPData.userData.friendCapacity, YPData.userData.maxInventorySize });
		SocialRig.NoErrors();
	}

	// On the language page the Hong Kong Chinese option switches the game's texts at once (labels with a text key
	// read their table again) and the server's answer keeps the choice.
	[Fact]
	public void LanguageOptionSwitchesTheTextsAndKeepsTheChoice()
	{
		string resources = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
		// A fresh folder for each run keeps it from clashing with another run's texts.
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"), "Resources");
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "Localization"));
		// The key column comes first, then one column per language.
		System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Localization", "MCSV.csv"), "KEY,en_US,zh_HK,zh_TW,zh_CN\nLABEL_SETTING,Settings,設定,設定,设置\n");
		// The old value is kept in resources and restored in finally, even if the test fails.
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", folder);
		try
		{
			SocialRig.Menu();
			// A label with a text key shows whether the switch reaches labels already on screen.
			MHLabel title = SocialRig.Child(SocialRig.Get<MenuController>().gameObject, "Title").AddComponent<MHLabel>();
			title.keyID = "LABEL_SETTING";
			SocialRig.Page(MenuContent.Social6);
			NormalOptionButton[] options = VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>();
			Assert.Equal(new[] { "中文(香港)", "中文(台灣)", "ENGLISH" }, options.Select(o => o.optionData.text));
			// The first option is Hong Kong Chinese, as the order above shows.
			options[0].OnClick();
			SocialRig.Until(() => title.text == "設定" && YPData.userData.languageInUse == "zh_HK");
			// Settle lets the answer be handled before the saved preference is read.
			SocialRig.Settle();
			Assert.Equal("zh_HK", MH.MPlayerPrefs.LoadPref<string>("languageInUse", string.Empty));
			Assert.Equal("設定", LM.Text("LABEL_SETTING"));
			SocialRig.NoErrors();
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_RESOURCES", resources);
			// English is loaded back for later tests. MoveNext runs the reload coroutine up to its
			// first yield, outside the player loop.
			LanguageManager.GetInstance().ReloadCSV(UserLanguage.en_US).MoveNext();
		}
	}

	// The team page's share button shares the full team (only a full team): there is no Facebook here, so the
	// share is logged and nothing is posted.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TeamShareIsLoggedNotPosted(bool fullTeam)
	{
		SocialRig.Menu();
		if (!fullTeam)
			YPData.userData.currentTeam.Remove(4);
		// The team text is built after the removal, in the team's own order.
		string team = string.Join(",", YPData.userData.currentTeam.Values);
		SocialRig.Get<TeamEditController>().ShareTeam();
		// A full team logs exactly one share line. Any other team logs none.
		Assert.Equal(fullTeam ? 1 : 0, SocialRig.Logs.Count(l => l == "ShareManager: not posted to FacebookSDK: team of cards " + team));
		SocialRig.NoErrors();
	}

	// The debug harness's test stage 998 is one wave of four of its monster (a monster smaller than 4x4 fills the
	// four places), and its dummy team is a leader, four members and an ally.
	[Fact]
	public void DebugHarnessBuildsTheTestStageAndTeam()
	{
		StageManager.GetInstance().CreateDummyStageData(998);
		BattleData.WaveData wave = Assert.Single(YPData.curFloorData.battleData.WaveDataList);
		// The four places are 0 to 3, one monster in each.
		Assert.Equal(new[] { 0, 1, 2, 3 }, wave.enemyDataList.Select(e => e.PositionIndex));
		Assert.All(wave.enemyDataList, e => Assert.Equal(10061, e.Id));
		StageManager.GetInstance().CreateDummyTeamData();
		Assert.Equal(new[] { TeamMemberType.Leader, TeamMemberType.Normal, TeamMemberType.Normal, TeamMemberType.Normal, TeamMemberType.Normal, TeamMemberType.Ally },
			YPData.curTeamData.Values.Select(t => t.Type));
	}
}
