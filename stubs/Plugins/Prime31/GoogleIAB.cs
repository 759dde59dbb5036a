// Stand-in for Prime31's Google IAB plug-in: billing answers unpaid; every call prints what it was asked; no purchase can succeed here.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
}

public static class GoogleIAB
{

	public static void queryInventory(string[] skus)
	{
		Debug.Log("GoogleIAB.queryInventory: " + string.Join(", ", skus));
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			skuInfos.Add(new GoogleSkuInfo { productId = sku, title = sku, price = sku + ": unpaid" });
		}
		// The listener runs during this call, getting no purchases and one made-up entry per SKU;
		// Prime31's plug-in answers later through its native callback, so a listener added only
		// after this call misses the answer here.
		GoogleIABManager.queryInventorySucceeded(new List<GooglePurchase>(), skuInfos);
	}

	public static void purchaseProduct(string sku)
	{
		purchaseProduct(sku, "");
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		Debug.Log("GoogleIAB.purchaseProduct: " + sku + ": not paid");
		// purchaseFailedEvent is likewise raised before purchaseProduct returns.
		GoogleIABManager.purchaseFailed("Purchase not made: this billing stand-in takes no payment");
	}

	public static void consumeProducts(string[] skus)
	{
		Debug.Log("GoogleIAB.consumeProducts: " + string.Join(", ", skus));
		foreach (string sku in skus)
		{
			GoogleIABManager.consumePurchaseFailed(sku + " is not owned");
		}
	}
}

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	// The receivers below stand for Prime31's native callbacks: the stand-in, the host or a test calls them to raise each event.
	public static void billingSupported()
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent();
	}

	public static void billingNotSupported(string error)
	{
		if (billingNotSupportedEvent != null)
			billingNotSupportedEvent(error);
	}

	public static void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	public static void queryInventoryFailed(string error)
	{
		if (queryInventoryFailedEvent != null)
			queryInventoryFailedEvent(error);
	}

	public static void purchaseCompleteAwaitingVerification(string purchaseData, string signature)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null)
			purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
	}

	public static void purchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	public static void purchaseFailed(string error)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error);
	}

	public static void consumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
			consumePurchaseSucceededEvent(purchase);
	}

	public static void consumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(error);
	}
}
