/*
 * Panel for amplifying one card with material cards. Setup must run first, because it sets the
 * target card that every point calculation reads. OnMaterialBoxClicked slides the panel out and
 * opens inventory selection. The chosen ids come back through SetMaterialList, and _Refresh
 * redraws the slots, total points and stat levels. _Confirm sends the target, materials and
 * selected stat to the server, then reloads the card from cardDic and clears the materials.
 */
using System.Collections.Generic;
using UnityEngine;

public class AmplificationUI : MonoBehaviour
{
	private static AmplificationUI _instance;

	public CardButton targetButton;
	public CardButton[] materialButtons;
	// hp, attack, recover: the order of CardAmplificationType
	public UIToggle[] statToggles;
	public UILabel pointLabel;
	public UILabel[] statLabels;
	public SimpleButton confirmButton;
	public SimpleButton closeButton;

	private Card _card;
	private List<int> _materialList = new List<int>();

	public static AmplificationUI GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		confirmButton.Init(GameTools.CreateCallback(_Confirm), LM.Text("LABEL_AMPLIFY", TranslationTable.MCSV));
		closeButton.Init(GameTools.CreateCallback(_Close), LM.Text("LABEL_CLOSE", TranslationTable.MCSV));
	}

	void OnDestroy()
	{
		// Clears the static reference only if it still points here, so a newer panel's
		// registration survives.
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Points are judged against the target card, so this needs Setup first: a material whose
	/// monster is in the target's direct-up list gives 5, one whose series is in apSeriesList gives
	/// 1, and any other gives 0.
	/// </summary>
	public int GetAmplifyPoint(Card card)
	{
		if (_card.monster.apDirectUpList.Contains(card.monsterId))
		{
			return 5;
		}
		return _card.monster.apSeriesList.Contains(card.monster.series) ? 1 : 0;
	}

	public int GetTotalAmplifyPoint(Card card, List<int> materialIdList)
	{
		int total = 0;
		// Ids no longer in cardDic add nothing.
		foreach (int id in materialIdList)
		{
			if (YPData.userData.cardDic.ContainsKey(id))
			{
				total += GetAmplifyPoint(YPData.userData.cardDic[id]);
			}
		}
		// Room is maxAP minus the AP already used. For example, maxAP 20 with 3+4+2+1 used leaves
		// room 10, so 12 material points show as 10; a negative room clamps to 0.
		int room = card.monster.maxAP - (card.hpAP + card.atkAP + card.recAP + card.unassignAP);
		return Mathf.Clamp(total, 0, Mathf.Max(0, room));
	}

	public bool IsAmplifyMaterial(Card card)
	{
		// The target card can never count as its own material.
		return card.cardId != _card.cardId && GetAmplifyPoint(card) > 0;
	}

	public void Setup(Card card)
	{
		_card = card;
		_materialList.Clear();
		MenuSceneSingleton<InventoryController>.GetInstance().selectedCard = card;
		targetButton.InitIconOnly(new CardButtonData(card));
		_Refresh();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		TweenPosition.Begin(gameObject, AnimationTime.MenuTransitionMoveIn, Vector3.zero);
	}

	void _Hide()
	{
		// Slides the panel off screen to x = -3000 instead of deactivating it, so Show can slide
		// it back to the origin.
		TweenPosition.Begin(gameObject, AnimationTime.MenuTransitionMoveOut, new Vector3(-3000f, 0f, 0f));
	}

	public void SetMaterialList(List<int> materialIdList)
	{
		_materialList = new List<int>(materialIdList);
		_Refresh();
	}

	public void OnMaterialBoxClicked()
	{
		_Hide();
		// Starts inventory with an empty list for the selection.
		MenuSceneSingleton<InventoryController>.GetInstance().amplifyCardIdList = new List<int>();
		MenuSceneSingleton<MenuController>.GetInstance().ShiftMiddleContent(MenuContent.Inventory9);
	}

	public void BackFromMaterialSelection()
	{
		MenuSceneSingleton<MenuController>.GetInstance().BackAction(false);
		Show();
	}

	void _Refresh()
	{
		// Slots past the material count, or holding ids missing from cardDic, show as Empty.
		for (int i = 0; i < materialButtons.Length; i++)
		{
			materialButtons[i].isAmplifyBtn = true;
			if (i < _materialList.Count && YPData.userData.cardDic.ContainsKey(_materialList[i]))
			{
				materialButtons[i].InitIconOnly(new CardButtonData(YPData.userData.cardDic[_materialList[i]]));
			}
			else
			{
				materialButtons[i].InitIconOnly(new CardButtonData(CardButtonType.Empty));
			}
		}
		pointLabel.text = LM.Text("LABEL_AMPLIFYPOINT", TranslationTable.MCSV) + ": " + PublicString.ToCommaString(GetTotalAmplifyPoint(_card, _materialList));
		statLabels[0].text = "HP +" + _card.apHpLevel;
		statLabels[1].text = "ATK +" + _card.apAttackLevel;
		statLabels[2].text = "REC +" + _card.apRecoverLevel;
		confirmButton.isEnable = _materialList.Count > 0;
	}

	void _Confirm()
	{
		if (_materialList.Count == 0)
		{
			return;
		}
		// FindIndex returns -1 when no toggle is on; Max(0, …) turns that into the first type, hp.
		int stat = System.Array.FindIndex(statToggles, t => t.value);
		APICallHelper.CardAmplify(_card.cardId, _materialList.ToArray(), (CardAmplificationType)Mathf.Max(0, stat), delegate(ReturnJSONData.CardMergeData rtnData)
		{
			// Re-reads the card because the server result updates cardDic; the old object is kept
			// if the id is gone.
			_card = YPData.userData.cardDic.ContainsKey(_card.cardId) ? YPData.userData.cardDic[_card.cardId] : _card;
			_materialList.Clear();
			targetButton.InitIconOnly(new CardButtonData(_card));
			_Refresh();
			MenuSceneSingleton<MenuMainController>.GetInstance().UpdateUserData();
		});
	}

	void _Close()
	{
		_Hide();
		// Destroy waits for the slide-out duration so the animation finishes first.
		GameTools.DoAction(() => Destroy(gameObject), AnimationTime.MenuTransitionMoveOut);
	}
}
