/*
 * Plain data holder pairing an item id with an in-app purchase product's id, title, price text and
 * count.
 */
using UnityEngine;

public class IAPProductData
{
public int itemId ;
public string productId ;//this is IAP Id
public string productTilte;
public string productPrice;
public int productCount;
	public IAPProductData()
	{}
}
