/*
 * Shows a purchase confirmation popup for one store item, charges currency when the player
 * confirms, adds the item to the inventory and sends analytics. Start keeps one instance in the
 * static Ref and destroys any later copies. OpenMenu works out the cost and affordability once,
 * then passes two delegates to Popup.Open. The first fills in the popup's text and icon, or
 * confirms at once for hard-currency buys when the confirmation option is off. The second reads
 * Popup.Answer, charges the currency and reports success to the caller's callback.
 */
using UnityEngine;
using com.rg.iap;
public class PurchaseConfirmMenu : MenuScript
{
    public static PurchaseConfirmMenu Ref;
    public SerializableSortedStrings itemData;
    /// <summary>
    /// If an instance is already registered, this object destroys itself and skips base.Start.
    /// </summary>
    protected override void Start()
    {
        if (PurchaseConfirmMenu.Ref != null) {
            GameObject.Destroy(this.gameObject);
            return;
        }
        PurchaseConfirmMenu.Ref = this;
        base.Start();
    }

    public void PurchaseConfirmed() {
        // PurchaseConfirmed and CloseButton differ in the answer string they set before closing,
        // and OpenMenu's second delegate acts on that string. CloseButton also requests an
        // interstitial ad.
        Popup.Answer = "ConfirmPurchase";
        Popup.Close();
    }

    public override void CloseButton() {
        Popup.Answer = "CancelPurchase";
        Popup.Close();
        AdsManager.ShowInterstitialsAd(AdsManager.NOT_ENOUGH_SOFT_CURRENCY, null);
    }

    public void OpenMenu(SerializableSortedStrings item, System.Action<bool> ConfirmationCallback, int amount = 1, bool autoAddToInventory = true) {
        int itemCost = ToolHelper.GetItemCost(item, amount);
        // A negative cost is clamped to zero before it is displayed and checked.
        if (itemCost < 0) itemCost = 0;
        
		OBMELIA_NGUI_Extender.SetText(this.transform.FindRecursive("Cost"),itemCost.ToString());
		
        MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(item);
		bool canAfford = false;
		if (currencyType != MainControlScript.CurrencyTypes.EventCurrency)
        {
			canAfford = MainControlScript.Instance.CheckCurrency(itemCost, currencyType);
		}
		else
		{
			// Event-currency items are checked against the currency named in the item's "Event
			// Currency" field instead of a currency type.
			canAfford = MainControlScript.Instance.CheckCurrency(itemCost, item["Event Currency"]);
		}

        Popup.Open("PurchaseConfirm", delegate(Transform obj) {
            itemData = item;
            string itemName = item["Display Name"];
            // When the display name is empty, timer speed-ups build a name from their minutes.
            // Expansions always read "Land Expansion", whatever their display name. Other tags
            // keep the empty name.
            if (string.IsNullOrEmpty(itemName) || item["Tag"] == "Expansion") {
                switch (item["Tag"]) {
                    case "Timer Speed Up":
                        itemName = GameUtil.FormatTimeSpan(OBMELIA_Class_Extenders.Float(item["Speed Up Minutes"])) + " Timer Speed Up";
                        break;
                    case "Expansion":
                        itemName = "Land Expansion";
                        break;
                }
            }
            if (amount > 1) {
                itemName = GameUtil.Pluralize(itemName);
            }

            string message = string.Empty;
            if (canAfford) {
                switch (item["Tag"]) {
                    case "Expansion":
                        message = "Are you sure you want to buy this land expansion?";
                        break;
                    default:
                        message = string.Format("Are you sure you want to buy {0}?", itemName);
                        break;
                }
            }
            else {
                // If the player can't afford the item, the text names the currency from
                // GetCurrencyName instead of asking for confirmation.
                message = string.Format("Not have enough {0}! Would you like to get more?", ToolHelper.GetCurrencyName(2, currencyType));
            }
			OBMELIA_NGUI_Extender.SetText(obj.FindRecursive("Desc"), message);

            string currencyIcon = "Icons/Items/icon-keys";
            // The keys icon is used when the hard currency cost is positive; otherwise the coins
            // icon is used.
            if (OBMELIA_Class_Extenders.Int(item["Hard Currency Cost"]) <= 0) {
                currencyIcon = "Icons/Items/icon-coins";
            }
            OBMELIA_NGUI_Extender.SetIconKeepSizePreserveRatio(obj.FindRecursive("CurrencyIcon"), currencyIcon, true);

            // When Options_HardCurrencySpendConfirm is false, hard-currency buys set the confirm
            // answer and close before base.OpenMenu, so the prompt is never shown.
            if (currencyType == MainControlScript.CurrencyTypes.HardCurrency && !Client.GetBool("Options_HardCurrencySpendConfirm")) {
                Popup.Answer = "ConfirmPurchase";
                Popup.Close();
                return;
            }

			OBMELIA_Class_Extenders.SetActive(obj.FindRecursive("Sales Icons"),false);
			
            base.OpenMenu();
        }, delegate(Transform obj) {
            bool success = false;
			string guid = item["Guid"];
			int amountCopy = amount;
			int itemCostCopy = itemCost;
			string itemTag = item["Tag"];
            switch (Popup.Answer) {
            case "ConfirmPurchase":
                // success becomes true only when the player could afford the item and
                // AdjustSoftCurrency or AdjustHardCurrency returns true. The other currency types
                // leave it false.
                if (canAfford) {
                    switch (currencyType) {
                    case MainControlScript.CurrencyTypes.SoftCurrency:
                        success = MainControlScript.Instance.AdjustSoftCurrency(-itemCost);
                        break;
                    case MainControlScript.CurrencyTypes.HardCurrency:
                        success = MainControlScript.Instance.AdjustHardCurrency(-itemCost);
                        break;
                    case MainControlScript.CurrencyTypes.XP:
                        break;
                    case MainControlScript.CurrencyTypes.RealMoney:
                        break;
                    default:
                        break;
                    }
                }
                // A confirmed purchase that failed shows a notice, if a park scene controller
                // exists, and opens the store's tab for the missing currency. A cancel answer
                // skips this block and leaves success false.
                if (!success) {
                    if (MainControlScript.parkSceneController) {
                        MainControlScript.parkSceneController.NoticeMenu.SetMessage(currencyType, 3.0f, item["Event Currency"]);
                    }
                    StoreMenuScript.Ref.CloseAllOtherMenusAndOpenCurrencyTab(currencyType);
                }
                break;
            }
            // Only successful purchases are added to the inventory (when autoAddToInventory is
            // set), play the sound and send metrics.
            if (success) {
                if (autoAddToInventory) {
                    Inventory.IncrementItemQuantity(guid, amountCopy);
                }

                Sound.Play(Sounds.Purchase);
                string printType = itemTag;
                // The cost is computed again here without the zero clamp. The remaining balance is
                // read after the deduction, so it reports the balance after the purchase.
                int printCost = ToolHelper.GetItemCost(item, amountCopy);
                MainControlScript.CurrencyTypes printCurrencyType = ToolHelper.GetCurrencyType(item);
                int printCurrencyRemain = MainControlScript.Instance.GetCurrency(printCurrencyType);

                if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase) {
                    Debug.Log(Time.realtimeSinceStartup + "\t[PurchaseConfrimMenu.ConfirmedPurchase] " + (item != null ? item.ToString() : "null"), this);
                }
                
                // Metrics are routed on the item's Tag. "Item", spin wheel packages and rewards
                // boxes each have their own event, and all other tags use "Buy_VI". Items with an
                // event currency go to LogMetricGPC2 under "Event_Store", with the event's display
                // name.
                switch (printType) {
                case "Item":
                    string itemMetricAdd = "Unlocking Char";
                    // The source label is "Unlocking Char" unless ItemLocateMenu has a non-empty
                    // metricData_Buy_Item.
                    if (ItemLocateMenu.Ref != null && !string.IsNullOrEmpty(ItemLocateMenu.Ref.metricData_Buy_Item)) {
                        itemMetricAdd = ItemLocateMenu.Ref.metricData_Buy_Item;
                    }
                    if (string.IsNullOrEmpty(item["Event Currency"])) {
                        // The payload is separated by semicolons: name, amount, source label,
                        // empty fields, then XP, level and "Sink". The last three arguments are
                        // the currency type number, the cost and the remaining balance.
                        Plugins.m.sendStoreRGA
                            ("Buy_Item", item["Display Name"] + ";" + amountCopy + ";" + itemMetricAdd 
                             + ";;;;;0;" 
                             + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";"
                             + MainControlScript.Instance.PlayerLevel + ";Sink"
                             , ((int)printCurrencyType).ToString(), printCost.ToString(), printCurrencyRemain.ToString());
                    }
                    else {
                        Plugins.m.LogMetricGPC2("Event_Store", EventManager.m.GetEventFromCurrency(item["Event Currency"]).data["Display Name"], item["Display Name"], null, null, null, null, null, null,
                                                MainControlScript.Instance.PlayerXP.ToString(),
                                                MainControlScript.Instance.PlayerLevel.ToString(),
                                                "Sink", printCurrencyType, printCost, item["Event Currency"], printCurrencyRemain);
                    }
                    break;
                case "Elite Spin Wheel Package":
                    Plugins.m.sendStoreRGA
                        ("Spin_Wheel_Buy_More"
                         , item["Display Name"] + ";;;;;;;0;"
                         + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";"
                         + MainControlScript.Instance.PlayerLevel + ";Sink"
                         , ((int)printCurrencyType).ToString(), printCost.ToString(), printCurrencyRemain.ToString());
                    break;
                case "Rewards Box":
                    Plugins.m.sendStoreRGA
                        ("Gift_Shop",
                         "Buy" + ";" + item["Display Name"] + ";;;;;;0;"
                         + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";"
                         + MainControlScript.Instance.PlayerLevel + ";Sink"
                         , ((int)printCurrencyType).ToString(), printCost.ToString(), printCurrencyRemain.ToString());
                    break;
                default:
                    if (string.IsNullOrEmpty(item["Event Currency"])) {
                        Plugins.m.sendStoreRGA
                            ("Buy_VI", printType + ";" + item["Display Name"] + ";;;;;;0;"
                             + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";"
                             + MainControlScript.Instance.PlayerLevel + ";Sink"
                             , ((int)printCurrencyType).ToString(), printCost.ToString(), printCurrencyRemain.ToString());
                    }
                    else {
                        Plugins.m.LogMetricGPC2("Event_Store", EventManager.m.GetEventFromCurrency(item["Event Currency"]).data["Display Name"], item["Display Name"], null, null, null, null, null, null,
                                                MainControlScript.Instance.PlayerXP.ToString(),
                                                MainControlScript.Instance.PlayerLevel.ToString(),
                                                "Sink", printCurrencyType, printCost, item["Event Currency"], printCurrencyRemain);
                    }
                    break;
                }
            }

            // The menu closes for every answer, and then the callback receives success, which is
            // false for cancels and failed charges.
            base.CloseButton();
            if (ConfirmationCallback != null) {
                ConfirmationCallback(success);
            }
        });
    }
}
