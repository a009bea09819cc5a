using System;
using System.Linq;
using LuckyDraw;
using UnityEngine;
using Xunit;

// The lucky draw machines, their confirm dialogs, the server's cards and the brick reveal.
[Collection("GameServer")]
public class LuckyDrawTests : IDisposable
{
	/// <summary>
	/// The shared game server lives for this class's tests only; the "GameServer" collection keeps
	/// xUnit from running them alongside other tests that use it.
	/// </summary>
	private readonly IDisposable _server = SocialRig.Start();

	public void Dispose()
	{
		_server.Dispose();
		// Disposal runs per test, so each test starts from an empty player loop.
		PlayerLoop.Reset();
	}

	// On the draw page a machine's button asks to confirm; the draw's card, decided by the server, joins the
	// player's cards for the machine's price (the first stone draw is free) and the lucky draw reveals it.
	[Theory]
	[InlineData(0)]
	[InlineData(2)]
	public void DrawGivesTheServersCardForItsPriceAndRevealsIt(int machine)
	{
		SocialRig.Menu();
		SocialRig.LuckyDraw();
		SocialRig.Page(MenuContent.DrawCard1);
		int cards = YPData.userData.cardDic.Count;
		// Indexed by machine. The friend machine's slot is 0 in both this and the price, so its
		// check is always 0 − 0 = 0. Its cost is tested with the ten draws.
		int[] wallet = { YPData.userData.stone, 0, YPData.userData.itemData.GetUserItemFromId(13).count };
		SocialRig.Get<ShopController>().panelGrid.GetComponentsInChildren<SimpleButton>()[machine].OnClick();
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null);
		MenuRig.Click(SocialRig.Current<SmallDialog>().confirmButton);
		SocialRig.Until(() => LuckyDrawManager.GetInstance() != null);
		// One confirmed draw gives exactly one card; Single fails on none or more.
		Card drawn = LuckyDrawManager.GetInstance().settings.drawCards.Single();
		Assert.Equal(cards + 1, YPData.userData.cardDic.Count);
		// The player's cards are keyed by card id, so this finds the server's card itself and not
		// just any card of the same monster.
		Assert.Equal(drawn.monsterId, YPData.userData.cardDic[drawn.cardId].monsterId);
		// Stone machine: 0, as the first stone draw is free. Item machine: one item 13 per draw.
		// For example, 5 items before leaves 4.
		int[] price = { 0, 0, 1 };
		Assert.Equal(wallet[machine] - price[machine], new[] { YPData.userData.stone, 0, YPData.userData.itemData.GetUserItemFromId(13).count }[machine]);

		// the bricks fall; the tapped one turns into the drawn card's brick and the card view shows the card
		LuckyDrawBrickController bricks = LuckyDrawManager.GetInstance().brickControl;
		SocialRig.Until(() => bricks.state == LDBrickControllerState.WaitTouch);
		// The stone machine's tower has 9 bricks and the item machine's has 10. A change in either
		// count fails here before the tap below.
		Assert.Equal(machine == 0 ? 9 : 10, bricks.towerBricks.Count);
		// The tap is given only once the bricks wait for a touch; earlier, the controller is not
		// in the state that takes it.
		bricks.SelectedBrickIndex(bricks.towerBricks[3]);
		SocialRig.Until(() => bricks.state == LDBrickControllerState.ShowCard);
		// At least one brick must have left gray for the reveal to count.
		Assert.Contains(bricks.towerBricks, b => b.type != LuckyDrawBrickType.Gray);
		Assert.True(CardView.GetInstance().isShowing);
		Assert.Equal(drawn.monsterId, CardView.GetInstance().id);

		// past the reveal: a white flash at the brick, the draw's end; the card view's close button leads back to the machines,
		// where the stone machine draws again
		SocialRig.Until(() => bricks.state == LDBrickControllerState.Disable && CardView.GetInstance().closeButton.isEnabled);
		UICamera.Click(CardView.GetInstance().closeButton.gameObject, Vector2.zero);
		SocialRig.Until(() => !CardView.GetInstance().isShowing);
		// Three buttons means the three machines are back on the page.
		Assert.Equal(3, SocialRig.Get<ShopController>().panelGrid.GetComponentsInChildren<SimpleButton>().Length);
		// No dialog may be left over from the draw.
		Assert.Null(SocialRig.Current<BaseDialog>());
		StoneDrawShowsItsCard();
		SocialRig.NoErrors();
	}

	// A stone draw in the same visit to the draw page: the last draw's manager has gone, a new one reveals the card.
	private static void StoneDrawShowsItsCard()
	{
		LuckyDrawManager last = LuckyDrawManager.GetInstance();
		SocialRig.Get<ShopController>().panelGrid.GetComponentsInChildren<SimpleButton>()[0].OnClick();
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null);
		MenuRig.Click(SocialRig.Current<SmallDialog>().confirmButton);
		// The manager is compared with the previous instance so that one left from the last draw
		// is not taken for the new one.
		SocialRig.Until(() => LuckyDrawManager.GetInstance() != null && LuckyDrawManager.GetInstance() != last);
		Card drawn = LuckyDrawManager.GetInstance().settings.drawCards.Single();
		LuckyDrawBrickController bricks = LuckyDrawManager.GetInstance().brickControl;
		SocialRig.Until(() => bricks.state == LDBrickControllerState.WaitTouch);
		bricks.SelectedBrickIndex(bricks.towerBricks[3]);
		SocialRig.Until(() => bricks.state == LDBrickControllerState.ShowCard);
		Assert.Equal(drawn.monsterId, CardView.GetInstance().id);
	}

	// With enough friend points the friend machine offers ten draws; the server's ten cards come for ten prices, the bricks
	// reveal them and the draw ends in the result dialog, a card for each; its back button leads to the machines, where a stone
	// draw shows its card.
	[Fact]
	public void TenFriendPointDrawsEndInTheResultDialogWithTheirCards()
	{
		SocialRig.Menu();
		SocialRig.LuckyDraw();
		SocialRig.Page(MenuContent.DrawCard1);
		int cards = YPData.userData.cardDic.Count, points = YPData.userData.friendPoint;
		SocialRig.Get<ShopController>().panelGrid.GetComponentsInChildren<SimpleButton>()[1].OnClick();
		// The ten-draw option is waited for until enabled, because it is enabled only with enough
		// friend points.
		SocialRig.Until(() => SocialRig.Current<ThreeButtonDialog>() != null && SocialRig.Current<ThreeButtonDialog>().function2.enabled);
		MenuRig.Click(SocialRig.Current<ThreeButtonDialog>().function2);
		SocialRig.Until(() => LuckyDrawManager.GetInstance() != null);
		Card[] drawn = LuckyDrawManager.GetInstance().settings.drawCards;
		Assert.Equal(10, drawn.Length);
		Assert.Equal(cards + 10, YPData.userData.cardDic.Count);
		// Ten draws at 200 points each: the balance falls by 2000.
		Assert.Equal(points - 10 * 200, YPData.userData.friendPoint);

		LuckyDrawBrickController bricks = LuckyDrawManager.GetInstance().brickControl;
		SocialRig.Until(() => bricks.state == LDBrickControllerState.WaitTouch);
		bricks.SelectedBrickIndex(bricks.towerBricks[3]);
		// A ten-card draw ends in the result dialog rather than the card view.
		SocialRig.Until(() => SocialRig.Current<RewardCardDialog>() != null);
		// Only active grids count. Inactive ones are unused slots and must not be counted as
		// cards.
		Assert.Equal(10, SocialRig.Current<RewardCardDialog>().cardGrids.Count(b => b.gameObject.activeSelf));
		// the dialog's back button leads to the machines again
		MenuRig.Click(SocialRig.Child(SocialRig.Current<RewardCardDialog>().gameObject, "BackButton").transform);
		// Going back also waits until no dialog is left over, so the next stone draw starts on a
		// clean page.
		SocialRig.Until(() => SocialRig.Current<BaseDialog>() == null && SocialRig.Get<MenuController>().currentView == MenuContent.DrawCard1);
		StoneDrawShowsItsCard();
		SocialRig.NoErrors();
	}

	// A touch on the bricks that the system cancels (a call comes in) leaves them to the next touch, which reveals the card to the
	// draw's end.
	[Fact]
	public void ACancelledTouchLeavesTheBricksToTheNextTouch()
	{
		SocialRig.Menu();
		SocialRig.LuckyDraw();
		SocialRig.Page(MenuContent.DrawCard1);
		SocialRig.Get<ShopController>().panelGrid.GetComponentsInChildren<SimpleButton>()[0].OnClick();
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null);
		MenuRig.Click(SocialRig.Current<SmallDialog>().confirmButton);
		SocialRig.Until(() => LuckyDrawManager.GetInstance() != null);
		LuckyDrawBrickController bricks = LuckyDrawManager.GetInstance().brickControl;
		SocialRig.Until(() => bricks.state == LDBrickControllerState.WaitTouch);
		// The tap lands on brick 3's screen point, taken through the lucky draw's own camera.
		Vector2 at = UnityEngine.Object.FindObjectOfType<LDCamera>().cameraInstance.WorldToScreenPoint(bricks.towerBricks[3].transform.position);
		// the first finger's touch is cancelled; a second finger touches the brick
		foreach (Touch touch in new[] { new Touch { fingerId = 1, phase = TouchPhase.Began }, new Touch { fingerId = 1, phase = TouchPhase.Canceled },
			new Touch { fingerId = 2, phase = TouchPhase.Began }, new Touch { fingerId = 2, phase = TouchPhase.Ended } })
		{
			// One phase per frame, each at 0.02 s, so the controller sees every phase on its own.
			Input.SetTouches(new Touch { fingerId = touch.fingerId, position = at, phase = touch.phase });
			PlayerLoop.Step(0.02f);
		}
		// With no touches set, nothing is held after the sequence, and no later frame replays the
		// last touch.
		Input.SetTouches();
		SocialRig.Until(() => bricks.state == LDBrickControllerState.ShowCard);
		SocialRig.Until(() => bricks.state == LDBrickControllerState.Disable && CardView.GetInstance().closeButton.isEnabled);
		SocialRig.NoErrors();
	}

	// A machine's button with too little of its currency says so and draws nothing (the client's check, before the server).
	[Theory]
	[InlineData(0, "ERROR_NOT_ENOUGH_MAGICSTONE2")]
	[InlineData(1, "ERROR_NT_ENOUGH_FD_PT")]
	[InlineData(2, "ERROR_NT_ENOUGH_ITEM")]
	public void MachineWithoutEnoughCurrencyDrawsNothing(int machine, string message)
	{
		SocialRig.Menu();
		SocialRig.LuckyDraw();
		SocialRig.Page(MenuContent.DrawCard1);
		// Each of the three currencies is emptied, so every machine finds too little.
		YPData.userData.stone = 0;
		// Set to 1 so the stone machine's free first draw is used up and its price applies.
		YPData.userData.totalDiamondDrawCard = 1;
		YPData.userData.friendPoint = 0;
		YPData.userData.itemData.userItems.Clear();
		int cards = YPData.userData.cardDic.Count;
		SocialRig.Get<ShopController>().panelGrid.GetComponentsInChildren<SimpleButton>()[machine].OnClick();
		SocialRig.Until(() => SocialRig.Current<SmallDialog>() != null);
		Assert.Equal(message, SocialRig.Current<SmallDialog>().messageLabel.text);
		SocialRig.Current<SmallDialog>().OnConfirmButtonClicked();
		// Thirty frames give a wrongly started draw time to show up as a manager.
		TestEngine.Frames(30);
		Assert.True(LuckyDrawManager.GetInstance() == null);
		Assert.Equal(cards, YPData.userData.cardDic.Count);
		SocialRig.NoErrors();
	}

	// LDBrickRandomTable: the scripted merge sequence for a drawn rarity ends in that rarity's brick, and its bricks are all
	// coloured (the table's placeholders 0..4 become attribute bricks 1..4).
	[Theory]
	[InlineData(LuckyDrawBrickType.Silver)]
	[InlineData(LuckyDrawBrickType.Gold)]
	[InlineData(LuckyDrawBrickType.Diamond)]
	public void RevealSequenceEndsInTheDrawnRarity(LuckyDrawBrickType rarity)
	{
		// Twenty runs per rarity, as each call picks a random sequence.
		for (int i = 0; i < 20; i++)
		{
			LuckyDrawRandomData data = LDBrickRandomTable.GetARandomData(rarity);
			Assert.Equal((int)rarity, data.finalType);
			Assert.All(data.brickList, b => Assert.InRange(b, 1, 9));
		}
	}
}
