/*
 * Routes a tapped grid card to whichever menu page is currently open, and can set the player's
 * helper card through the server. One instance is kept in a static field: the first one to wake
 * claims it, and the field is cleared only when that same instance is destroyed.
 */
using UnityEngine;

public class CardGridController : GridControllerBase
{
	private static CardGridController _instance;

	public static CardGridController GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void GridCardSelected(CardButtonData data)
	{
		InventoryController inventory = MenuSceneSingleton<InventoryController>.GetInstance();
		TeamEditController team = MenuSceneSingleton<TeamEditController>.GetInstance();
		MonsterProfileController profile = MenuSceneSingleton<MonsterProfileController>.GetInstance();
		// Each menu view decides the action. Views not listed here only open the monster profile,
		// and only for a Monster button that has a card.
		switch (MenuSceneSingleton<MenuController>.GetInstance().currentView)
		{
		case MenuContent.Inventory1:
			inventory.SelectCard(data.card);
			break;
		case MenuContent.Team2:
			team.SelectedCard(data.card);
			break;
		case MenuContent.Team3:
			if (data.type == CardButtonType.Remove)
				team.SetCardIsNone();
			else
				profile.ShowMonsterProfile(data.card, GameTools.CreateCallback(() => team.SelectCardInPage3(data.card.cardId)));
			break;
		case MenuContent.Inventory3:
			// A material slot index of 0 or more means one slot is picked, so the tap fills that
			// slot; otherwise the card goes through the general material selection.
			if (inventory.selectedMatIndex >= 0)
				inventory.SelectSingleMaterial(data);
			else
				inventory.SelectMaterial(data.card);
			break;
		case MenuContent.Inventory7:
			inventory.SelectCardInSellCardView(data.card);
			break;
		case MenuContent.Inventory9:
			inventory.SelectCardInAmplify(data.card);
			break;
		case MenuContent.ChangeHelper:
			profile.ShowMonsterProfile(data.card, GameTools.CreateCallback(() => _SetHelper(data.card)));
			break;
		default:
			if (data.card != null && data.type == CardButtonType.Monster)
				profile.ShowMonsterProfile(data.card);
			break;
		}
	}

	/// <summary>
	/// Sends the chosen card id to the helper-set API. Only in the success callback does it apply
	/// the returned user data, store the new helper id, mark the main menu as changed and go back
	/// one page.
	/// </summary>
	void _SetHelper(Card card)
	{
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object>();
		param.Add("helperCardId", card.cardId);
		API.Request<ReturnJSONData.UserSyncData>(APIEntry.apiUserHelperSet, param, delegate(ReturnJSONData.UserSyncData rtnData)
		{
			APIReturnProcessHelper.UserExtendData(rtnData.user);
			YPData.userData.helperCardId = card.cardId;
			MenuSceneSingleton<MenuMainController>.GetInstance().isChangeHelper = true;
			MenuSceneSingleton<MenuController>.GetInstance().BackAction(false);
		}, null);
	}

	public void StopCardTweening()
	{
		for (int i = 0; i < gridView.cardButtonList.Count; i++)
		{
			gridView.cardButtonList[i].StopTweening();
		}
	}
}
