// Stand-in for Prime31's Google In-App Billing plug-in (not the real plug-in): billing is reported supported, the
// inventory holds no purchases and no products, and every purchase fails (unpaid). Only a test may set
// GoogleIAB.testPurchasesSucceed to make purchases and consumes succeed. Events arrive on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public static class GoogleIAB
{
	public static bool testPurchasesSucceed;	// for tests only; the game never sets it

	public static void init(string publicKey)
	{
		Debug.Log("[GoogleIAB] init");
		P31Dispatcher.Later(GoogleIABManager.OnBillingSupported);
	}

	public static void queryInventory(string[] skus) { P31Dispatcher.Later(GoogleIABManager.OnInventory); }

	public static void purchaseProduct(string sku)
	{
		Debug.Log("[GoogleIAB] purchaseProduct " + sku);
		bool ok = testPurchasesSucceed;
		P31Dispatcher.Later(() => GoogleIABManager.OnPurchase(sku, ok));
	}

	public static void consumeProduct(string sku)
	{
		bool ok = testPurchasesSucceed;
		P31Dispatcher.Later(() => GoogleIABManager.OnConsume(sku, ok));
	}
}

public static class GoogleIABManager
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

	internal static void OnBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void OnInventory() { queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>()); }
	internal static void OnPurchase(string sku, bool ok)
	{
		if (ok) purchaseSucceededEvent?.Invoke(new GooglePurchase(sku));
		else purchaseFailedEvent?.Invoke("Billing unavailable: purchase not completed");
	}
	internal static void OnConsume(string sku, bool ok)
	{
		if (ok) consumePurchaseSucceededEvent?.Invoke(new GooglePurchase(sku));
		else consumePurchaseFailedEvent?.Invoke("Item not owned");
	}
}

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }
	public string orderId, productId, developerPayload, purchaseToken;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;

	public GooglePurchase(string sku) { productId = sku; orderId = "test." + sku; purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	public override string ToString() { return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, state: {2}", productId, orderId, purchaseState); }
}

public class GoogleSkuInfo
{
	public string productId, price, priceCurrencyCode;
}
