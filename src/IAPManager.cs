// The in-app purchase store: there is no store on this platform, so it answers as an unpaid store: no products are offered and nothing can be bought.
using UnityEngine;

public class IAPManager
{
	private static IAPManager _instance;

	public static IAPManager GetInstance()
	{
		if (_instance == null)
			_instance = new IAPManager();
		return _instance;
	}

	// Boot: the store is set up, then asked for the products the shop lists.
	public void InitIAP()
	{
		UnityEngine.Debug.Log("IAPManager: no store on this platform; payments are unavailable");
		RequestProductData();
	}

	// The store's product list becomes the shop's YPData.productDataArr; no store here lists none.
	public void RequestProductData()
	{
		YPData.productDataArr = new IAPProductData[0];
	}
}
