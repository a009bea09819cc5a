using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The cards: the inventory, enhancement and the grids' filter and sort, through the menu scene of MenuRig.
public class CardTests : IDisposable
{
	/// <summary>
	/// A new rig for each test, since xUnit creates the class once per test; Dispose tears it down.
	/// </summary>
	private readonly MenuRig _rig = new MenuRig();

	public void Dispose()
	{
		_rig.Dispose();
	}

	// The inventory lists the player's cards; a card's profile marks it favourite and top; leaving the inventory
	// sends the marks to the server.
	[Fact]
	public void InventoryProfileMarksFavouriteAndTopOnTheServer()
	{
		Card golem = YPData.userData.cardDic.Values.First(c => c.monsterId == 9);
		MonsterProfileController profile = _rig.BuildMenu().OpenProfile(golem);
		Assert.Equal("5 / 50", _rig.Get<InventoryController>().cardCountLabel.text);
		Assert.Contains("No.9", profile.monsterNameLabel.text);
		profile.favorBtn.OnClick();
		profile.topBtn.OnClick();
		profile.closeButton.OnClick();
		Assert.True(MenuRig.Run(() => !profile.isShowing));
		// Leaving the inventory sends the marks; the login afterwards reloads the cards, so the
		// asserts read the server's marks and not local ones.
		_rig.Get<MenuController>().BackAction(false);
		_rig.WaitPage(MenuContent.Quest1);
		_rig.Await<ReturnJSONData.LoginData>(done => APICallHelper.Login(API.Mode.FORCE_SLIENT, done));
		Assert.True(YPData.userData.cardDic[golem.cardId].isFavor);
		Assert.True(YPData.userData.cardDic[golem.cardId].isTop);
		_rig.NoErrors();
	}

	// From a card's profile, "strengthen" opens the enhancement page; the chosen materials preview their exp, and
	// "OK" merges them into the card on the server (the materials gone, the card's exp up, the coins paid).
	[Fact]
	public void EnhanceMergesTheChosenMaterialsIntoTheCard()
	{
		Card[] drawn = _rig.Await<Card[]>(done => APICallHelper.FriendPointDraw(2, 0, 2, done));
		Card leader = YPData.userData.cardDic[YPData.userData.currentTeam[0]];
		MenuRig.Click(_rig.BuildMenu().OpenProfile(leader).buttons[1]);
		_rig.WaitPage(MenuContent.Inventory3);
		InventoryController inventory = _rig.Get<InventoryController>();
		foreach (Card material in drawn)
			_rig.GridButton(c => c.cardId == material.cardId).OnClick();
		// A material of the card's own element counts 1.5 times, truncated: mergeExp 15 gives 22.
		int preview = drawn.Sum(m => m.attribute == leader.attribute ? (int)(m.mergeExp * 1.5f) : m.mergeExp);
		Assert.Equal(preview + " EXP", inventory.mergeExpLabel.text);
		int gold = YPData.userData.gold;
		inventory.confirmUpgradeBtn.OnClick();
		Assert.True(MenuRig.Run(() => !YPData.userData.cardDic.ContainsKey(drawn[0].cardId)), string.Join("\n", _rig.errors));
		Assert.False(YPData.userData.cardDic.ContainsKey(drawn[1].cardId));
		// exactly the materials' exp, or 1.5 or 2 times it for a lucky merge
		Assert.Contains(YPData.userData.cardDic[leader.cardId].exp - leader.exp, new[] { preview, preview * 3 / 2, preview * 2 });
		// 100 coins per material per leader level for the two materials; a level 3 leader pays
		// 600.
		Assert.Equal(gold - 2 * 100 * leader.level, YPData.userData.gold);
		_rig.NoErrors();
	}

	// The amplify screen (opened on the card as the amplify button of its profile opens it) takes a material that
	// its monster's server lists name from the amplify page (a card of a listed series gives 1 AP, a listed monster 5);
	// confirmed for attack, the server adds those points to the card's attack and takes the material.
	[Fact]
	public void AmplifyTakesTheMaterialsTheServersListsName()
	{
		Card material = _rig.Await<Card[]>(done => APICallHelper.FriendPointDraw(2, 0, 1, done))[0];
		AmplificationUI template = (AmplificationUI)_rig.Prefab("Prefabs/Amplification/AmplificationUI", typeof(AmplificationUI));
		// The first team card whose amplify lists name the material's series or monster; First
		// throws when there is none.
		Card target = YPData.userData.currentTeam.Values.Select(id => YPData.userData.cardDic[id]).First(c => c.monster.apSeriesList.Contains(material.monster.series) || c.monster.apDirectUpList.Contains(material.monsterId));
		// A monster listing wins over a series listing: 5 points, not 1.
		int points = target.monster.apDirectUpList.Contains(material.monsterId) ? 5 : 1;
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		AmplificationUI ui = GameTools.AddChild(_rig.Get<MenuController>().uiroot.gameObject, template.gameObject, true).GetComponent<AmplificationUI>();
		ui.Setup(target);
		ui.Show();
		ui.OnMaterialBoxClicked();
		_rig.WaitPage(MenuContent.Inventory9);
		_rig.GridButton(c => c.cardId == material.cardId).OnClick();
		// The material page is confirmed with the sell page's button.
		_rig.Get<InventoryController>().confirmSellCardBtn.OnClick();
		_rig.WaitPage(MenuContent.Quest1);
		Assert.EndsWith(": " + points, ui.pointLabel.text);
		ui.statToggles[1].value = true;
		ui.confirmButton.OnClick();
		Assert.True(MenuRig.Run(() => !YPData.userData.cardDic.ContainsKey(material.cardId)), string.Join("\n", _rig.errors));
		Assert.Equal(points, YPData.userData.cardDic[target.cardId].atkAP);
		Assert.Equal(0, YPData.userData.cardDic[target.cardId].hpAP);
		_rig.NoErrors();
	}

	// The filter panel of the inventory: the water and wind filters leave those cards, the attack sort orders them.
	[Fact]
	public void InventoryFilterAndSortShowTheChosenCardsInOrder()
	{
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		_rig.Get<MenuController>().ShiftMiddleContent(MenuContent.Inventory1);
		_rig.WaitPage(MenuContent.Inventory1);
		FilterSortingController panel = _rig.Get<FilterSortingController>();
		panel.Show(0);
		panel.filterBtnList[(int)AttributeType.Water].OnClick();
		panel.filterBtnList[(int)AttributeType.Wind].OnClick();
		panel.sortBtnDic[SortType.Attack].OnClick();
		List<Card> shown = CardGridController.GetInstance().gridView.gridCardList.Select(d => d.card).ToList();
		// the helper card first, then by attack: the wind archer (120) before the other aqua knight (100)
		Assert.Equal(new[] { 3, 9, 3 }, shown.Select(c => c.monsterId));
		Assert.Equal(YPData.userData.helperCardId, shown[0].cardId);
		_rig.NoErrors();
	}

	// The filter on the page that changes a team member keeps the page's "remove" button first.
	[Fact]
	public void TeamMemberFilterKeepsTheRemoveButton()
	{
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		_rig.Get<MenuController>().ShiftMiddleContent(MenuContent.Team1);
		_rig.WaitPage(MenuContent.Team1);
		_rig.Get<TeamEditController>().SelectMemberInPage1(1);
		_rig.WaitPage(MenuContent.Team3);
		FilterSortingController panel = _rig.Get<FilterSortingController>();
		panel.Show(0);
		panel.filterBtnList[(int)AttributeType.Water].OnClick();
		List<CardButtonData> shown = CardGridController.GetInstance().gridView.gridCardList;
		Assert.Equal(CardButtonType.Remove, shown[0].type);
		Assert.All(shown.Skip(1), d => Assert.Equal(AttributeType.Water, d.card.attribute));
		_rig.NoErrors();
	}

	// The sell page offers only the cards outside the team; the chosen ones are sold on the server for their coins.
	[Fact]
	public void SellOffersSpareCardsAndSellsThemForCoins()
	{
		Card[] drawn = _rig.Await<Card[]>(done => APICallHelper.FriendPointDraw(2, 0, 2, done));
		DecomposeDialog dialog = (DecomposeDialog)_rig.Prefab("Dialogs/DecomposeDialog", typeof(DecomposeDialog));
		// The prefab is given its dialog type before the menu is built.
		dialog.type = DialogType.DecomposeDialog;
		_rig.BuildMenu().WaitPage(MenuContent.Quest1);
		_rig.Get<MenuController>().ShiftMiddleContent(MenuContent.Inventory1);
		_rig.WaitPage(MenuContent.Inventory1);
		InventoryController inventory = _rig.Get<InventoryController>();
		inventory.sellCardPageBtn.OnClick();
		_rig.WaitPage(MenuContent.Inventory7);
		// Compared sorted, since the grid's order is not asserted here.
		Assert.Equal(drawn.Select(c => c.cardId).OrderBy(id => id), CardGridController.GetInstance().gridView.gridCardList.Select(d => d.card.cardId).OrderBy(id => id));
		foreach (Card card in drawn)
			_rig.GridButton(c => c.cardId == card.cardId).OnClick();
		int coins = drawn.Sum(c => c.sellCoin);
		// "n0" uses the current culture's group separators, e.g. 1500 as "1,500".
		Assert.Equal(coins.ToString("n0"), inventory.leftBtnLabel2.text);
		int gold = YPData.userData.gold;
		inventory.confirmSellCardBtn.OnClick();
		Assert.True(MenuRig.Run(() => DialogManager.GetInstance().GetCurrentDialog<DecomposeDialog>() != null, 30), string.Join("\n", _rig.errors) + DialogManager.GetInstance().GetCurrentDialog<BaseDialog>());
		DialogManager.GetInstance().GetCurrentDialog<DecomposeDialog>().OnConfirmButtonClicked();
		Assert.True(MenuRig.Run(() => YPData.userData.gold == gold + coins), string.Join("\n", _rig.errors));
		Assert.False(drawn.Any(c => YPData.userData.cardDic.ContainsKey(c.cardId)));
		_rig.NoErrors();
	}

	// The sorts order the cards by their key, the stats highest first, ties by monster number; the helper card is
	// left out here (it is always first). The starting cards, given out of order: monsters 3, 6, 9, 12 of attack 100, 110, 120,
	// 130, life 400, 380, 350, 330, recovery 50, 45, 50, 55 and the elements water, fire, wind, thunder.
	[Theory]
	[InlineData(SortType.Attack, new[] { 12, 9, 6, 3 })]
	[InlineData(SortType.Life, new[] { 3, 6, 9, 12 })]
	[InlineData(SortType.Recover, new[] { 12, 3, 9, 6 })]
	[InlineData(SortType.Element, new[] { 3, 6, 9, 12 })]
	[InlineData(SortType.MonsterId, new[] { 3, 6, 9, 12 })]
	public void SortOrdersTheCardsByItsKey(SortType sort, int[] monsters)
	{
		// Put in out of order so the sort has to move them; the helper copy is excluded. In the
		// recovery sort 3 and 9 tie at 50, so 3 comes first: 12 (55), 3, 9, 6 (45).
		List<CardButtonData> cards = new[] { 9, 3, 12, 6 }.Select(m => new CardButtonData(YPData.userData.cardDic.Values.First(c => !c.isHelperCard && c.monsterId == m), false)).ToList();
		List<CardButtonData> sorted = new GameObject("Filter").AddComponent<FilterSortingController>().sortToList(cards, sort);
		Assert.Equal(monsters, sorted.Select(d => d.card.monsterId));
	}

	// The filter keeps the cards of any chosen element (0-4) and any chosen race (5 on: Human, ...), both when
	// both kinds are chosen.
	[Theory]
	[InlineData(new[] { 0 }, new[] { 3, 3 })]
	[InlineData(new[] { 1, 2 }, new[] { 6, 9 })]
	[InlineData(new[] { 5 }, new[] { 3, 3, 6, 9, 12 })]
	[InlineData(new[] { 3, 5 }, new[] { 12 })]
	[InlineData(new[] { 0, 8 }, new int[0])]
	public void FilterKeepsTheChosenElementsAndRaces(int[] chosen, int[] monsters)
	{
		// Eleven filter slots. With {3, 5} only the thunder card 12 is kept; with {0, 8} nothing
		// is, since no water card is of race 8. Race 5 alone keeps all five cards, helper
		// included.
		List<bool> filter = Enumerable.Range(0, 11).Select(i => chosen.Contains(i)).ToList();
		List<CardButtonData> cards = YPData.userData.cardDic.Values.Select(c => new CardButtonData(c, false)).ToList();
		List<CardButtonData> kept = new GameObject("Filter").AddComponent<FilterSortingController>().filterToList(cards, filter);
		Assert.Equal(monsters, kept.Select(d => d.card.monsterId).OrderBy(id => id));
	}
}
