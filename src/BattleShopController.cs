/*
 * Shows an in-battle shop of diamond products and, when it closes, hides its panel and opens the
 * revive dialog. GetProductListFromAPI requests the server's diamond list behind a loading dialog,
 * keeps only entries whose productIdentifier matches a local IAPProductData, and hands them to
 * _Show, which builds one button per product. Each button asks for purchase confirmation and, once
 * the purchase callback runs, refreshes the stone label. The close button, a failed request and an
 * empty list all end in _Close.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleShopController : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; later instances leave it as it is, and only the instance
	/// it points to clears it on destroy.
	/// </summary>
	private static BattleShopController _instance;

	public GameObject panel;
	public UIGrid productGrid;
	public SimpleButton productButtonPrefab;
	public SimpleButton closeButton;
	public UILabel stoneLabel;

	public static BattleShopController GetInstance()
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

	void Start()
	{
		closeButton.Init(GameTools.CreateCallback(_Close), LM.Text("LABEL_CLOSE", TranslationTable.MCSV));
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void GetProductListFromAPI()
	{
		DialogManager.GetInstance().ShowLoadingDialog();
		API.Request<ReturnJSONData.DiamondListData>(APIEntry.apiUserDiamondList, null, delegate(ReturnJSONData.DiamondListData rtnData)
		{
			DialogManager.GetInstance().CloseDialog();
			List<IAPProductData> products = new List<IAPProductData>();
			foreach (ReturnJSONData.DiamondListData.DiamondItem item in rtnData.items)
			{
				// Matched entries are the objects held in YPData.productDataArr, so itemId and
				// productCount are written onto them. A null array matches nothing.
				IAPProductData offered = System.Array.Find(YPData.productDataArr ?? new IAPProductData[0], p => p.productId == item.productIdentifier);
				if (offered != null)
				{
					offered.itemId = item.itemId;
					offered.productCount = item.diamonds;
					products.Add(offered);
				}
			}
			_Show(products);
		}, delegate(ReturnJSONData.BaseData rtnData)
		{
			DialogManager.GetInstance().CloseDialog();
			_Close();
			return false;
		});
	}

	void _Show(List<IAPProductData> products)
	{
		if (products.Count == 0)
		{
			DialogManager.GetInstance().CustomSimpleDialog(LM.Text("LABEL_BUY_STONE", TranslationTable.MCSV), LM.Text("LABEL_SHOP_UNAVAILABLE", TranslationTable.MCSV), GameTools.CreateCallback(delegate
			{
				DialogManager.GetInstance().CloseDialog();
				_Close();
			}));
			return;
		}
		panel.SetActive(true);
		stoneLabel.text = PublicString.ToCommaString(YPData.userData.stone);
		NGUITools.DestroyChildren(productGrid.transform);
		foreach (IAPProductData product in products)
		{
			// Copied per iteration so each button's callbacks capture their own product.
			IAPProductData p = product;
			SimpleButton button = GameTools.AddChild(productGrid.gameObject, productButtonPrefab.gameObject).GetComponent<SimpleButton>();
			button.Init(GameTools.CreateCallback(() => DialogManager.GetInstance().ConfirmPurchaseDiamond(p.productCount, GameTools.CreateCallback(delegate
			{
				ShopController.PurchaseProduct(p, GameTools.CreateCallback(() => stoneLabel.text = PublicString.ToCommaString(YPData.userData.stone)));
			}))), p.productTilte + "\n" + p.productPrice);
		}
		productGrid.Reposition();
	}

	void _Close()
	{
		panel.SetActive(false);
		BaseSingleton<Battle2DGui>.GetInstance().ShowReviveDialog();
	}
}
