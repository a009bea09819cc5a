// No store on this platform: no products, nothing can be bought.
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

	public void InitIAP()
	{
		UnityEngine.Debug.Log("IAPManager: no store on this platform; payments are unavailable");
		RequestProductData();
	}

	public void RequestProductData()
	{
		YPData.productDataArr = new IAPProductData[0];
	}
}
