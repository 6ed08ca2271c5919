/*
 * Bridges GoogleIABManager billing events to Plugins.m while this component is enabled. When
 * billing is supported, it records the product IDs from Plugins.m.IAP_IDs and queries the
 * inventory. A successful query sorts the purchases already owned into lists, sets iapReady,
 * notifies Plugins and caches SKUs for price lookups. A successful purchase is consumed, and only
 * a successful consume reaches Plugins.m.iapVerify; failures go to
 * Plugins.m.callBackPurchaseFailed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GoogleIABEventListener : MonoBehaviour
{
	/// <summary>
	/// Found lazily through FindObjectOfType on first access. Separately, m is set in Awake, so the
	/// two can refer to different instances only if more than one listener exists.
	/// </summary>
	private static GoogleIABEventListener refptr;
	private List<string> AndroidPurchaseIDSList = new List<string>();
	private List<string> NonConsumablesIDList = new List<string>();
	
	public static bool AndriodBillingSupported = false;
	public static bool TestComsumeBeforePurchase = false;
	public static List<string> IdsWeNeedToComsumeOnMainMenu = new List<string>();
	public static string TestComsumeProductID;
	public static List<GoogleSkuInfo> Myskus = new List<GoogleSkuInfo>();
	public static List<string> IDThatWehavePurchasedButMightNotHaveLocaly = new List<string>();
	
	public static GoogleIABEventListener RefPtr
	{
		get
		{
			if (refptr == null)
			{
				refptr = FindObjectOfType(typeof(GoogleIABEventListener)) as GoogleIABEventListener;
			}
			return refptr;
		}
	}
	
	public static GoogleIABEventListener m;
	public bool iapReady;

	/// <summary>
	/// Returns the price of the first cached SKU with that ID, or an empty string before the
	/// inventory arrives or for an unknown ID.
	/// </summary>
	public string GetIAPCost( string id )
	{
		foreach(GoogleSkuInfo s in Myskus)
		{
			if (s.productId  == id )
				return s.price;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Appends without clearing, so each call adds the full ID list again. Contains checks still
	/// work with the duplicates.
	/// </summary>
	public void showIABlist()
	{
		int n =  Plugins.m.IAP_IDs.Length;
		Debug.Log("showIABlist(), numIAP="+n);
		for (int i = 0; i < n; i++)
		{
			AndroidPurchaseIDSList.Add(Plugins.m.IAP_IDs[i]);
			Debug.Log("  ...purchaseList item [i]=" + Plugins.m.IAP_IDs[i]);
		}
	}
	
	void Awake()
	{
		m = this;		
	}

	/// <summary>
	/// The handlers are attached to static events while the component is enabled and detached in
	/// OnDisable, so a disabled or destroyed listener is not called.
	/// </summary>
	void OnEnable()
	{
		// Listen to all events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;		
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;		
	}
	

	/// <summary>
	/// Sets AndriodBillingSupported only after starting the inventory query. The query result
	/// arrives later through queryInventorySucceededEvent or queryInventoryFailedEvent.
	/// </summary>
	void billingSupportedEvent()
	{
		Debug.Log("PPPPPPPPPPPPP billingSupportedEvent(), purchaseList count=" + AndroidPurchaseIDSList.Count);
		Debug.Log("............. so doing queery inventory next (after showing list of products) ...");
		showIABlist();

		Debug.Log("  .....GoogleIAB.queryInventory()  num=" + Plugins.m.IAP_IDs.Length + "  waiting for callback...");		
		GoogleIAB.queryInventory( Plugins.m.IAP_IDs );
		AndriodBillingSupported = true;
	}
	
	void billingNotSupportedEvent( string error )
	{
		Debug.Log("PPPPPPPPPPPPP !!!!!! billingNotSupportedEvent !!!!!!: " + error );
	}
	
	/// <summary>
	/// Each product already owned is recorded either for restoring or for consuming later. Plugins
	/// is notified before the SKUs are stored, and Myskus is static and never cleared, so repeated
	/// queries add duplicate SKUs.
	/// </summary>
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log("PPPPPPPPPPPPP queryInventorySucceededEvent() IAB purchases (in progress or active) count is " + purchases.Count);
		Debug.Log("....num skus " + skus.Count);
		foreach(GooglePurchase purchase in purchases)
		{
				if (NonConsumablesIDList.Contains(purchase.productId))
				{
					IDThatWehavePurchasedButMightNotHaveLocaly.Add(purchase.productId);
					continue;
				}
				else // automatically need to comsume these... do later...
				{
					IdsWeNeedToComsumeOnMainMenu.Add(purchase.productId);
					continue;
				}			
		}
		
		iapReady = true;
		Plugins.m.callbackGotProductsOK();
		foreach (GoogleSkuInfo sku in skus )
		{
			Debug.Log("   received sku = " + sku.productId );
			Myskus.Add(sku);
		}
		Debug.Log("PPPPPPPPPPPPP  queryInventorySucceededEvent, iapReady = TRUE !!!!  ");
	}
	
	void queryInventoryFailedEvent( string error )
	{
		Debug.Log("PPPPPPPPPPPPP  !!!!!!!!!!!!!  IAB queryInventoryFailedEvent: " + error );
	}
	
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log(" PPPPPPPPPPPPPPPPPP  purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	/// <summary>
	/// Only products listed by showIABlist are consumed. Verification waits for
	/// consumePurchaseSucceededEvent rather than happening here.
	/// </summary>
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log(Time.realtimeSinceStartup + "\t   PPPPPPPPPPPPPPPPPP  purchaseSucceededEvent: " + purchase );
		if (AndroidPurchaseIDSList.Contains(purchase.productId))
		{
			GoogleIAB.consumeProduct( purchase.productId );   // so we can re-buy after the purchase is returned
			return;
		}
	}

	/// <summary>
	/// Compares in lower case, so "Item Already Owned" also matches. On that path the failure
	/// callback is not fired, and nothing happens at all when WillBrought is null.
	/// </summary>
	void purchaseFailedEvent( string error )
	{
		Debug.Log( "PPPPPPPPPPPPP purchaseFailedEvent: " + error );
		if (error.ToLower().Contains("already owned") ||  error.ToLower().Contains("already been purchased") )		
		{
			// hmmm this is the case where a purchase was made BEFORE we had a chance to consume it.
			// fix: comsume then try again
			if( Plugins.m.WillBrought != null )
			{
				Debug.Log("purchaseFailedEvent consumeProduct " + Plugins.m.WillBrought);
				GoogleIAB.consumeProduct(Plugins.m.WillBrought);
				Plugins.m.WillBrought = null;
			}
		}
		else
		{
			Plugins.m.callBackPurchaseFailed(error);
		}
	}
	
	/// <summary>
	/// Removes one pending entry when present. Every consumed purchase is passed to iapVerify,
	/// including those from the pending list.
	/// </summary>
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "   **PPPPPPPPPPPPPPPPPP   consumePurchaseSucceededEvent: " + purchase );
		if (IdsWeNeedToComsumeOnMainMenu.Contains( purchase.productId ))
		{
			Debug.Log("removing from pending list...");
			IdsWeNeedToComsumeOnMainMenu.Remove(purchase.productId);
		}
		Plugins.m.iapVerify( purchase );
	}

	/// <summary>
	/// Reports a consume failure through the same purchase-failed callback, prefixed with "consume
	/// Fail:".
	/// </summary>
	void consumePurchaseFailedEvent( string error)
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
		Plugins.m.callBackPurchaseFailed("consume Fail:" + error);
	}		
}
