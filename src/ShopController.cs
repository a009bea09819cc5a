/*
 * Builds the summon page from the login data's lucky draw machines, adding one button per machine
 * that is default or inside its time window. Pressing a button opens the confirmation dialog for
 * that machine's cost type. When drawn cards arrive, OnDrawCardServerCallFinish adds them to the
 * user's card dictionary, blocks the page and starts a fresh LuckyDrawManager. EndDrawCard then
 * rebuilds the page and lists a multi-card result. The diamond shop fills the shared vertical grid
 * from the product list, and each product's purchase goes through PurchaseProduct.
 */
using System.Collections.Generic;
using LuckyDraw;
using UnityEngine;

public class ShopController : MenuSceneSingleton<ShopController>
{
	/// <summary>
	/// Copy of one machine's fields taken when the page is built; currentSummonData holds the one
	/// pressed last.
	/// </summary>
	public class SummonData
	{
		public int id;
		public int drawGroup;
		public LuckyDrawType type;
		public int typeValue;
		public int typeCount;
	}

	public GameObject content;
	public UIWidget block;
	public UIWidget drawCardMask;
	public UIGrid panelGrid;
	public SimpleButton drawPanelPrefab;
	public UILabel stoneLabel;
	public UILabel friendPointLabel;

	public SummonData currentSummonData = new SummonData();

	private List<SimpleButton> _drawPanels = new List<SimpleButton>();
	private Card[] _lastCards = new Card[0];
	private LuckyDrawType _lastType;

	void Awake()
	{
		// Only the first instance registers, and OnDestroy clears the reference only for that
		// instance, so a second shop object neither takes it over nor clears it.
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

	public void InitSummonPageData()
	{
		DeleteDrawPanels();
		content.SetActive(true);
		block.gameObject.SetActive(false);
		drawCardMask.gameObject.SetActive(false);
		stoneLabel.text = PublicString.ToCommaString(YPData.userData.stone);
		friendPointLabel.text = PublicString.ToCommaString(YPData.userData.friendPoint);
		if (YPData.luckydrawMachine == null)
		{
			// With no machine list, the page stays empty and ControlDrawButton is not called.
			return;
		}
		long now = ServerTime.getCurrentTimeStamp();
		foreach (ReturnJSONData.LoginData.LuckyDrawMachine machine in YPData.luckydrawMachine)
		{
			// Default machines always show; others show only while start <= now < end in server
			// time, so the end timestamp itself is excluded.
			if (machine.defaultMachine || (now >= machine.startTimestamp && now < machine.endTimestamp))
			{
				// data is declared inside the loop, so each button's callback keeps its own
				// machine.
				SummonData data = new SummonData();
				data.id = machine.id;
				data.drawGroup = (int)machine.drawGroup;
				data.type = machine.type;
				data.typeValue = machine.typeValue;
				data.typeCount = machine.typeCount;
				SimpleButton panel = GameTools.AddChild(panelGrid.gameObject, drawPanelPrefab.gameObject).GetComponent<SimpleButton>();
				panel.Init(GameTools.CreateCallback(() => _Draw(data)), machine.title + "\n" + _CostText(data));
				_drawPanels.Add(panel);
			}
		}
		panelGrid.Reposition();
		ControlDrawButton(true);
	}

	string _CostText(SummonData data)
	{
		switch (data.type)
		{
		case LuckyDrawType.Diamond: return data.typeCount + " " + LM.Text("LABEL_MAGICSTONE", TranslationTable.MCSV);
		case LuckyDrawType.FriendPoint: return data.typeCount + " " + LM.Text("LABEL_FRIEND_POINT", TranslationTable.MCSV);
		// Item costs name the item by typeValue: typeCount 3 with typeValue 12 reads "3 " plus the
		// LABEL_ITEM_12 text.
		default: return data.typeCount + " " + LM.Text("LABEL_ITEM_" + data.typeValue, TranslationTable.MCSV);
		}
	}

	void _Draw(SummonData data)
	{
		currentSummonData = data;
		switch (data.type)
		{
		case LuckyDrawType.Diamond:
			DialogManager.GetInstance().ConfirmDrawMagicCardDialog(data.id, data.drawGroup, data.typeCount);
			break;
		case LuckyDrawType.FriendPoint:
			DialogManager.GetInstance().ConfirmFriendDrawCardDialog(data.id, data.drawGroup, data.typeCount);
			break;
		default:
			DialogManager.GetInstance().ConfirmItemDrawCardDialog(data.id, data.drawGroup, data.typeValue, data.typeCount);
			break;
		}
	}

	public void ControlDrawButton(bool isEnable)
	{
		foreach (SimpleButton panel in _drawPanels)
		{
			panel.isEnable = isEnable;
		}
	}

	public void OnDrawCardServerCallFinish(Card[] cards, LuckyDrawType type)
	{
		// Kept for EndDrawCard, which lists the cards only when more than one was drawn.
		_lastCards = cards;
		_lastType = type;
		foreach (Card card in cards)
		{
			// Cards whose id is already known, repeats within this array included, keep the
			// existing entry.
			if (!YPData.userData.cardDic.ContainsKey(card.cardId))
			{
				YPData.userData.cardDic.Add(card.cardId, card);
			}
		}
		block.gameObject.SetActive(true);
		drawCardMask.gameObject.SetActive(true);
		// A single-card draw uses the single-draw template.
		LuckyDrawSettings settings = LuckyDrawSettings.CreateTemplate(cards.Length == 1, type);
		settings.drawCards = cards;
		// the last draw's manager stays after its end (its card view may still call it): the new draw loads a new one
		if (LuckyDrawManager.GetInstance() != null)
		{
			LuckyDrawManager.DestoryInstance();
		}
		LuckyDrawManager.LoadInstance().StartLuckyDraw(settings);
	}

	public void HideUI()
	{
		content.SetActive(false);
	}

	public void DeleteDrawPanels()
	{
		_drawPanels.Clear();
		NGUITools.DestroyChildren(panelGrid.transform);
	}

	public void EndDrawCard()
	{
		// Rebuilding the page hides block and mask again; _lastCards is emptied afterwards, so a
		// repeated call shows no dialog.
		InitSummonPageData();
		if (_lastCards.Length > 1)
		{
			DialogManager.GetInstance().ShowRewardCardDialog(new List<Card>(_lastCards), true, _lastType);
		}
		_lastCards = new Card[0];
	}

	public void ShowDiamondShop()
	{
		List<OptionData> options = new List<OptionData>();
		// A null product list counts as empty and leads to the no-content notice; p gives each
		// button's callbacks their own product.
		foreach (IAPProductData product in YPData.productDataArr ?? new IAPProductData[0])
		{
			IAPProductData p = product;
			OptionData option = new OptionData();
			option.optionDataType = OptionDataType.IAPProduct;
			option.isShopView = true;
			option.productData = p;
			option.isHasLowerRowRight = true;
			option.lowerRowRightText = p.productPrice;
			option.optEventType = OptEventType.FunctionButton;
			option.callback = GameTools.CreateCallback(() => DialogManager.GetInstance().ConfirmPurchaseDiamond(p.productCount, GameTools.CreateCallback(() => PurchaseProduct(p, null))));
			options.Add(option);
		}
		VerticalGridController.GetInstance().gridView.Init(MenuButtonType.Normal, null, null, null, options);
		VerticalGridController.GetInstance().gridView.Refresh(false);
		if (options.Count == 0)
		{
			MenuSceneSingleton<MenuController>.GetInstance().SetNoContentDialog(true, LM.Text("LABEL_SHOP_UNAVAILABLE", TranslationTable.MCSV));
		}
	}

	// IAPManager's store is unpaid: the purchase fails
	public static void PurchaseProduct(IAPProductData product, SimpleCallback callback)
	{
		DialogManager.GetInstance().CloseDialog();
		// Closes the current dialog first; the failure dialog's button closes itself and runs
		// callback if one is given (the shop passes none).
		DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_BUY_STONE", TranslationTable.MCSV), LM.Text("ERROR_PURCHASE_FAIL", TranslationTable.MCSV), GameTools.CreateCallback(delegate
		{
			DialogManager.GetInstance().CloseDialog();
			if (callback != null)
			{
				callback.SendCallback();
			}
		}));
	}
}
