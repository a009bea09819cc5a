using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The Live2D assistant, its Q&A page, its item inventory and regular reward.
[Collection("GameServer")]
public class Live2DTests : IDisposable
{
	private readonly IDisposable _server = SocialRig.Start();

	public void Dispose()
	{
		_server.Dispose();
		PlayerLoop.Reset();
	}

	// Opens the assistant over the menu (on the page she was last left on) and waits until her page is in.
	static Live2DManager Open(string lastPage = null)
	{
		// With null the saved page is left as it was, so she opens on whatever page the previous
		// run left.
		if (lastPage != null)
			PlayerPrefs.SetString("LIVE2DINTSTAGE", lastPage);
		SocialRig.Menu();
		Live2DManager l2d = Live2DManager.GetInstance();
		l2d.Show();
		// The content turns active before her page has loaded, so both conditions are needed.
		SocialRig.Until(() => l2d.content.activeSelf && !l2d.isLoading);
		return l2d;
	}

	// The angel opens over the menu (which she blocks meanwhile) on her page with her face and motion; closing
	// gives the menu back.
	[Fact]
	public void AssistantOpensOverTheMenuAndClosesBackToIt()
	{
		Live2DManager l2d = Open();
		MenuController menu = SocialRig.Get<MenuController>();
		Assert.True(l2d.isShowing);
		Assert.True(l2d.chatBot.gameObject.activeSelf);
		Assert.False(menu.goBottomHolder.activeSelf);
		TestEngine.Frames(60);
		l2d.OnCloseButtonClicked();
		SocialRig.Until(() => !l2d.content.activeSelf);
		TestEngine.Frames(30);
		Assert.False(l2d.isShowing);
		Assert.False(l2d.chatBot.gameObject.activeSelf);
		Assert.True(menu.goBottomHolder.activeSelf);
	}

	// On the day's first login (a player who has drawn with stones) the news come down over the home page at its first
	// showing, with the angel's daily voice: she opens with the server's message of the day.
	[Fact]
	public void DailyFirstLoginOpensTheAngelWithTheDaysMessage()
	{
		Dictionary<string, object> draw = new Dictionary<string, object> { { "machine", 1 }, { "drawGroup", 1 }, { "quantity", 1 } };
		// The draw goes first, and its returned user is applied locally, so the player counts as
		// having drawn with stones before the daily update is asked for.
		APIReturnProcessHelper.UserExtendData(SocialRig.Await<ReturnJSONData.DrawCardData>(done => API.Request<ReturnJSONData.DrawCardData>(APIEntry.apiUserDiamondDraw, draw, done)).user);
		string message = SocialRig.Await<ReturnJSONData.GuidanceDailyUpdateData>(done => APICallHelper.GuidanceDailyUpdate(done)).responseText;
		Assert.True(YPData.userData.isDailyFirstLogin);
		SocialRig.Menu();
		Live2DManager l2d = Live2DManager.GetInstance();
		SocialRig.Until(() => l2d.dvStatus == L2DDVStatus.HasData && l2d.isShowing);
		Assert.Equal(message, l2d.dailyVoiceMessage.text);
		TestEngine.Frames(100);
		SocialRig.NoErrors();
	}

	// The regular reward page's button claims the timed reward from the server: the player gets it and the page
	// names it.
	[Fact]
	public void RegularRewardIsClaimedFromTheServer()
	{
		Live2DManager l2d = Open("RegularReward");
		Assert.True(l2d.RegularRewardPage.activeSelf);
		int[] before = { YPData.userData.gold, YPData.userData.friendPoint, YPData.userData.stone, YPData.userData.itemData.GetUserItemFromId(12).count };
		l2d.RR_OnGetButtonClicked();
		SocialRig.Until(() => l2d.rrRewardItemNameText.text.Length > 0);
		int[] after = { YPData.userData.gold, YPData.userData.friendPoint, YPData.userData.stone, YPData.userData.itemData.GetUserItemFromId(12).count };
		// Exactly one of the four balances (gold, friend points, stones, item 12) must grow,
		// whichever the server's reward turns out to be.
		Assert.Single(Enumerable.Range(0, 4).Where(i => after[i] > before[i]));
		// The next claim must lie more than an hour (3600 seconds) past the current server time.
		Assert.True(YPData.userData.nextRegularRewardTime > ServerTime.getCurrentTimeStamp() + 3600);
		SocialRig.NoErrors();
	}

	// A stamina potion picked in the item inventory and given to the angel restores stamina on the server and
	// leaves one potion less.
	[Fact]
	public void StaminaPotionGivenToTheAngelRestoresStamina()
	{
		SocialRig.Menu();
		SocialRig.ClearFirstFloor(true);
		int stamina = YPData.userData.stamina;
		PlayerPrefs.SetString("LIVE2DINTSTAGE", "ItemSystem");
		Live2DManager l2d = Live2DManager.GetInstance();
		l2d.Show();
		SocialRig.Until(() => l2d.content.activeSelf && !l2d.isLoading);
		l2d.InvOnSmallItemBoxClicked(YPData.userData.itemData.GetUserItemFromId(12));
		// These frames let the use dialog open before it is confirmed.
		TestEngine.Frames(20);
		l2d.InvOnItemUseAdjConfirmClicked();
		SocialRig.Until(() => YPData.userData.itemData.GetUserItemFromId(12).count == 2);
		Assert.Equal(stamina + 10, YPData.userData.stamina);
		SocialRig.NoErrors();
	}

	// The Q&A page asks the server for the questions of the screen under it (the home page) and lists them; a question
	// tapped shows its answer on the text board, and so does the next one.
	[Fact]
	public void QnAListsTheServersQuestionsOfTheScreenAndAnswersThemInARow()
	{
		Live2DManager l2d = Open("QnA");
		Assert.True(l2d.qnAPage.activeSelf);
		// the questions fade in once the page is in: a question tapped before loses its answer, as the page forgets it then
		SocialRig.Until(() => l2d.qnABtnDict.Count > 0 && l2d.qnABtnDict.Values.Last().widget.alpha == 1);
		Assert.False(l2d.qaAPIerror);
		Assert.Equal(new[] { "How does stamina come back?", "How do bricks merge?", "Where do I find new monsters?" }, l2d.qnABtnDict.Values.Select(b => b.uiLabel.text));
		foreach (string answer in new[] { "One point comes back every ten minutes, and all of it at a new level.", "Summon them with magic stones, friend points or rune coins." })
		{
			// Answers are matched by position: the one starting with "One" taps question 0 and the
			// other taps question 2, so question 1 is never tapped.
			UICamera.Click(l2d.qnABtnDict.Values.ElementAt(answer.StartsWith("One") ? 0 : 2).gameObject, Vector2.zero);
			SocialRig.Until(() => l2d.topCommonText.text == answer);
		}
		SocialRig.NoErrors();
	}

	// Without the server the page lists no question and the angel says on her text board that the network failed.
	[Fact]
	public void QnAWithoutTheServerSaysTheNetworkFailed()
	{
		// The server is stopped before the page opens, so the page's question request fails.
		_server.Dispose();
		Live2DManager l2d = Open("QnA");
		SocialRig.Until(() => l2d.qaAPIerror);
		SocialRig.Until(() => l2d.topCommonText.text == "LABEL_L2D_NETWORKFAIL");
		Assert.Empty(l2d.qnABtnDict);
		SocialRig.NoErrors();
	}
}
