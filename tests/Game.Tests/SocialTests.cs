using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The menu scene of host (the dialogs, social, shop, settings and Live2D screens), the server stand-in and a registered
// player: shared by LuckyDrawTests, SocialTests, Live2DTests and SettingsTests.
public static class SocialRig
{
	// The exceptions the player loop caught and logged (scripts, coroutines) since Start, and every line logged.
	public static readonly List<string> Errors = new List<string>();
	public static readonly List<string> Logs = new List<string>();
	private static GameObject _boot;

	// A fresh world and a server stand-in with a newly registered, logged-in player; dispose to stop the server.
	public static IDisposable Start()
	{
		TestEngine.Fresh();
		Errors.Clear();
		Logs.Clear();
		// Logs takes every line. Errors takes only exceptions, with their stack.
		Application.logMessageReceived += (text, stack, type) =>
		{
			Logs.Add(text);
			if (type == LogType.Exception)
				Errors.Add(text + "\n" + stack);
		};
		// The server listens on the port of the client's own server address, so the client's calls
		// reach it.
		IDisposable server = GameServer.Server.Start(new Uri(APIConfig.serverUrl).Port);
		// what the boot leaves: the keeper of the lasting objects, the sound, its prefabs and dialog layer (until the menu
		// scene comes), the game manager (with the assistant), the game's data
		new GameObject("LogForDontDestroy").AddComponent<LogForDontDestroy>();
		AudioManager.GetInstance();
		Host.Scenes.LoadBootPrefabs();
		// The boot's root is kept so that Scene can remove it when the menu scene comes.
		_boot = new GameObject("UI Root");
		Host.Scenes.LoadDialogLayer(_boot);
		new GameObject("GameManager").AddComponent<GameManager>();
		// The game's data must exist before Register writes into userData.
		YPData.Init();
		Register("device-1");
		return server;
	}

	// Registers a new player on the server (the client then plays as that player) and returns its uid.
	public static string Register(string token)
	{
		YPData.userData.loginType = "guest";
		YPData.userData.loginToken = token;
		// The name is "Player " plus the token; tests look for "Player device-2".
		ReturnJSONData.LoginData login = Await<ReturnJSONData.LoginData>(done => APICallHelper.Register("Player " + token, 140, API.Mode.FORCE_SLIENT, done));
		return login.user.uid;
	}

	// Plays as the player registered with the token again.
	public static void LogIn(string uid, string token)
	{
		// The uid and token are set before the call, which logs in with them.
		YPData.userData.uid = uid;
		YPData.userData.loginToken = token;
		Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
	}

	// Runs frames (in real time, for the server's replies) until done() holds.
	public static void Until(Func<bool> done)
	{
		// At most 3000 steps: 60 s of game time (3000 × 0.02) and at least 15 s of real sleep
		// (3000 × 5 ms). The sleep gives the server's threads time to answer.
		for (int i = 0; i < 3000 && !done(); i++)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(5);
		}
		// The test fails here if done() never held.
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
		// No call still running, then five frames for the handlers to apply the answers.
		Until(() => !API._isRunning);
		TestEngine.Frames(5);
	}

	public static T Await<T>(Action<Action<T>> call) where T : class
	{
		T result = null;
		// A call that answers null never ends the wait, and Until fails.
		call(r => result = r);
		Until(() => result != null);
		return result;
	}

	// The first floor played and cleared on the server; with enterNext the second entered too (its stamina spent).
	public static void ClearFirstFloor(bool enterNext)
	{
		FriendData[] helpers = Await<FriendData[]>(done => APICallHelper.ChooseHelper(done));
		Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(1, 0, helpers[0], done));
		// The floor hash comes from the enter call's answer and must be sent back on completion.
		Await<ReturnJSONData.FloorEndReturnData>(done => APICallHelper.FloorComplete(1, YPData.curFloorData.floorHash, YPData.curTeamData, done));
		if (enterNext)
			Await<ReturnJSONData.FloorEnterReturnData>(done => APICallHelper.FloorEnter(2, 0, helpers[0], done));
	}

	public static GameObject Child(GameObject parent, string name)
	{
		return Host.Wiring.Child(parent, name);
	}

	public static T Get<T>() where T : Component
	{
		return Host.MenuScene.Get<T>();
	}

	// The menu scene as host builds it in place of the boot's dialog layer (as loading the scene does), set up while
	// inactive as a loading scene is, then started.
	public static void Scene()
	{
		if (_boot != null)
			UnityEngine.Object.DestroyImmediate(_boot);
		Host.MenuScene.Load();
	}

	// The menu scene with the screens of the social, shop and settings pages, on the home page.
	public static MenuController Menu()
	{
		Scene();
		MenuController menu = Get<MenuController>();
		// The page is in once the view is the home page and the move blocker is hidden.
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

	// The lucky draw's prefabs (Resources LuckyDraw/...: host's menu scene has them).
	public static void LuckyDraw()
	{
		Host.MenuScene.LoadPrefabs();
	}

	public static T Current<T>() where T : BaseDialog
	{
		return DialogManager.GetInstance().GetCurrentDialog<T>();
	}
}

// Friends and requests, mail, help and contact.
[Collection("GameServer")]
public class SocialTests : IDisposable
{
	private readonly IDisposable _server = SocialRig.Start();

	public void Dispose()
	{
		_server.Dispose();
		PlayerLoop.Reset();
	}

	// A player found by id gets a friend request; that player accepts it on the request page and each is in the
	// other's friend list.
	[Fact]
	public void FriendRequestSentBySearchIsAcceptedAndBothAreFriends()
	{
		string a = YPData.userData.uid;
		// Register leaves the client playing as the new player, so the first one logs back in.
		string b = SocialRig.Register("device-2");
		SocialRig.LogIn(a, "device-1");
		SocialRig.Menu();
		// no request waits and there is no daily message: the news panel has neither row
		Assert.DoesNotContain(News(), i => i.headerLabel.text == "LABEL_ANNOUCEMENT_FRIEND" || i.headerLabel.text == "LABEL_ANNOUCEMENT_INFORMATION");
		SocialRig.Page(MenuContent.FriendRequest);
		SmallInputDialog search = SocialRig.Current<SmallInputDialog>();
		// The search is by uid.
		search.input.value = b;
		search.OnConfirmButtonClicked();
		SocialRig.Until(() => SocialRig.Current<FriendRequestDialog>() != null);
		Assert.Equal("Player device-2", SocialRig.Current<FriendRequestDialog>().friendName.text);
		SocialRig.Current<FriendRequestDialog>().OnRequestButtonClicked();
		// Settle lets the request reach the server before the client switches players.
		SocialRig.Settle();

		SocialRig.LogIn(b, "device-2");
		SocialController social = SocialRig.Get<SocialController>();
		// Social9 is the request page. Social8, below, is the friend list.
		SocialRig.Page(MenuContent.Social9);
		Assert.Equal(a, Assert.Single(social.friendConfirmDataList).friendData.friendId);
		social.ConfirmFriendRequest(social.friendConfirmDataList[0]);
		SocialRig.Until(() => social.friendConfirmDataList.Count == 0);
		SocialRig.Page(MenuContent.Social8);
		Assert.Equal(a, Assert.Single(social.helperButtonDataList).friendData.friendId);
		SocialRig.NoErrors();
	}

	// With the friend list full, accepting a request says so and the request waits on the server.
	[Fact]
	public void AcceptWithAFullFriendListKeepsTheRequest()
	{
		string a = YPData.userData.uid;
		SocialRig.Register("device-2");
		// This is sent as the device-2 player, whom Register left the client playing as.
		SocialRig.Await<ReturnJSONData.UserSyncData>(done => APICallHelper.FriendRequestSend(a, done));
		SocialRig.LogIn(a, "device-1");
		SocialRig.Menu();
		// the news panel tells of the waiting request
		Assert.Contains(News(), i => i.headerLabel.text == "LABEL_ANNOUCEMENT_FRIEND" && i.title.text == "There are 1 friend requests waiting.");
		SocialController social = SocialRig.Get<SocialController>();
		SocialRig.Page(MenuContent.Social9);
		// The capacity is cut after the page has loaded its data.
		YPData.userData.friendCapacity = 0;
		social.ConfirmFriendRequest(social.friendConfirmDataList[0]);
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null);
		Assert.Equal("LABEL_SEARCH_ID_SLOT_FULL", SocialRig.Current<SmallDialog>().messageLabel.text);
		// The request is still listed on the server.
		Assert.Single(SocialRig.Await<ReturnJSONData.FriendListData>(done => APICallHelper.FriendRequestList(done, null)).friends);
		SocialRig.NoErrors();
	}

	// The rows of the home page's news panel.
	static AnnouncementItem[] News()
	{
		return SocialRig.Get<MenuMainController>().dialog.GetComponentsInChildren<AnnouncementItem>(true);
	}

	// Makes the two players friends (a request of one, accepted by the other); the client plays as the first again.
	static void Befriend(string a, string tokenA, string b, string tokenB)
	{
		SocialRig.LogIn(b, tokenB);
		SocialRig.Await<ReturnJSONData.UserSyncData>(done => APICallHelper.FriendRequestSend(a, done));
		SocialRig.LogIn(a, tokenA);
		SocialRig.Await<ReturnJSONData.UserSyncData>(done => APICallHelper.FriendRequestAccept(b, done, null));
	}

	// A message written in the thread with a friend reaches the friend's mailbox as unread; opening the thread
	// shows it and marks it read.
	[Fact]
	public void MailSentToAFriendIsInTheirMailboxUntilRead()
	{
		string a = YPData.userData.uid;
		string b = SocialRig.Register("device-2");
		// The scene is built first. Befriend only changes the player the client plays as.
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

		// The same SocialController instance serves the second player.
		SocialRig.LogIn(b, "device-2");
		SocialRig.Page(MenuContent.MailBox);
		MailData mail = Assert.Single(social.mailDataList).mailData;
		// newCount 1 marks the message as unread.
		Assert.Equal(new object[] { a, "Hello there", 1 }, new object[] { mail.uid, mail.message, mail.newCount });
		social.GoToMailContentPage(mail);
		// Opening the thread brings newCount to 0.
		SocialRig.Until(() => social.mailContentDataList.Count == 1 && mail.newCount == 0);
		Assert.Equal("Hello there", social.mailContentDataList[0].content);
		Assert.True(social.mailContentDataList[0].isOpponent);
		SocialRig.NoErrors();
	}

	// A mail tapped in the mailbox opens its thread, and the loading dialog goes (Back and later dialogs are free).
	[Fact]
	public void MailTappedInTheMailboxOpensItsThreadAndTheLoadingDialogGoes()
	{
		string a = YPData.userData.uid;
		string b = SocialRig.Register("device-2");
		Befriend(a, "device-1", b, "device-2");
		// Sent by the first player, whom Befriend leaves the client playing as.
		SocialRig.Await<ReturnJSONData.SocialMailSendMsgData>(done => APICallHelper.MailSend(b, "Hello there", done));
		SocialRig.LogIn(b, "device-2");
		SocialRig.Menu();
		SocialRig.Page(MenuContent.MailBox);
		// Only an active row shows a mail.
		MenuRig.Click(VerticalGridController.GetInstance().gridView.GetComponentsInChildren<HelperOptionButton>().First(o => o.gameObject.activeSelf));
		MailContentController thread = SocialRig.Get<MailContentController>();
		SocialRig.Until(() => thread.gameObject.activeSelf);
		Assert.Equal("Hello there", thread.table.GetComponentInChildren<MailContentDialog>().data.content);
		// The loading dialog is gone once nothing shows.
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

	// Contact us: a question of the stone topic opens the form; sent with an email and a message, the report goes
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
		// Only the message is cleared after sending.
		Assert.Equal(string.Empty, form.messageInput.value);
		SocialRig.NoErrors();
	}

	// The game guide: a topic lists its entries; an entry opens its article in place of the list (the list goes out).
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
		// An alpha of 0 means the list has gone out.
		Assert.Equal(0f, VerticalGridController.GetInstance().panel.alpha);
		SocialRig.NoErrors();
	}

	// The social page's developer button opens the credits, whose text scrolls up.
	[Fact]
	public void DeveloperButtonShowsTheScrollingCredits()
	{
		SocialRig.Menu();
		SocialRig.Page(MenuContent.Social1);
		SocialRig.Get<SocialController>().developerBtn.OnClick();
		SocialRig.Until(() => SocialRig.Get<MenuController>().currentView == MenuContent.Credits);
		UILabel credits = SocialRig.Get<CreditsController>().creditsLabel;
		Assert.Equal("LABEL_CREDITS_CONTENT", credits.text);
		float y = credits.transform.localPosition.y;
		TestEngine.Frames(10);
		// A larger y means the text moved up.
		Assert.True(credits.transform.localPosition.y > y);
		SocialRig.NoErrors();
	}

	// The reward page's row of the prize with that name.
	static NormalOptionButton RewardRow(string name)
	{
		// Inactive rows are skipped.
		return VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>().First(o => o.gameObject.activeSelf && o.optionData.rewardData.rewardName == name);
	}

	// The news panel tells of the reward box and leads to the reward page; the completed mission's row, tapped and
	// confirmed in the reward dialog, is claimed on the server (the player has its stones) and shows as obtained.
	[Fact]
	public void MissionRewardConfirmedInTheRewardDialogIsClaimedOnTheServer()
	{
		// The floor is cleared before the menu opens, so the news panel sees the completed
		// mission.
		SocialRig.ClearFirstFloor(false);
		SocialRig.Menu();
		// One reward is waiting.
		Assert.Equal(1, YPData.userData.newMissionReward);
		AnnouncementItem news = SocialRig.Get<MenuMainController>().dialog.GetComponentsInChildren<AnnouncementItem>(true).First(i => i.title.text == YPData.notifications.rewardMessage);
		news.LikeBtnClick();
		SocialRig.Until(() => SocialRig.Get<MenuController>().currentView == MenuContent.RewardPage && !SocialRig.Get<MenuController>().moveViewBlock.gameObject.activeSelf);
		int stones = YPData.userData.stone;
		MenuRig.Click(RewardRow("Clear the First Battle floor"));
		SocialRig.Until(() => SocialRig.Current<SmallIconDialog>() != null);
		SocialRig.Current<SmallIconDialog>().OnConfirmButtonClicked();
		// The mission pays 3 stones.
		SocialRig.Until(() => YPData.userData.stone == stones + 3);
		Assert.Equal(0, YPData.userData.newMissionReward);
		SocialRig.Until(() => RewardRow("Clear the First Battle floor").rightFrameLabel.text == "[FFED00FF]LABEL_OBTAINED[-]");
		SocialRig.NoErrors();
	}

	// The social page's reward button opens the reward page with the reward box's gifts (to obtain) and the missions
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
		// The welcome gift and the mission remain, 2 rows out of 3.
		SocialRig.Until(() => VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>().Count(o => o.gameObject.activeSelf) == 2);
		Assert.DoesNotContain("Welcome coins", VerticalGridController.GetInstance().gridView.GetComponentsInChildren<NormalOptionButton>().Where(o => o.gameObject.activeSelf).Select(o => o.optionData.rewardData.rewardName));
		SocialRig.NoErrors();
	}
}
