/*
 * Shows a popup that shortens one or more countdown timers in one of three ways: spending an owned
 * speed-up item, watching a rewarded video, or paying a price based on the time left. OpenMenu and
 * OpenMenuDynamicPrices store the timers in a shared field, open the popup and register a close
 * handler. Buttons record a choice in Popup.Answer and close the popup, and the close handler
 * reads that answer, applies the effect, saves, then calls the caller's callbacks. SetupItems
 * rebuilds the item rows from a template. Update closes the menu once every timer has finished and
 * keeps the dynamic price current, while a static table caches the price ranges for each currency.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static GPC_Class_Extenders;
using System.Collections;

public class TimerSpeedUpMenu : MenuScript
{
    /// <summary>
    /// Built on the first price calculation and shared by all instances. It maps a currency type
    /// name, as written in each cost group's "Currency Type" field, to that currency's list of
    /// minute ranges and costs. Once built it is never refreshed.
    /// </summary>
    private static Dictionary<string, List<ViewableItem>> completeTimerNowCosts;
    
    #region Inspector Variables
    
    public UIDraggablePanel ScrollParent;
    
    /// <summary>
    /// Captured in Start so SetupItems can scroll back to the top before rebuilding the rows.
    /// </summary>
    private Vector3 ScrollParentOrgPos;
    
    public GameObject ItemTemplate;
    
    /// <summary>
    /// ID of a speed-up item to show first in the list; if no item has this ID, the order is left
    /// unchanged.
    /// </summary>
    internal string firstItemId;
    
    #endregion
    
    private float PanelOrgXCenter;
    /// <summary>
    /// Copies of ItemTemplate made by the last SetupItems call; each rebuild deactivates and
    /// destroys them before making new ones.
    /// </summary>
    internal List<GameObject> uiItems = new List<GameObject>();
    
    /// <summary>
    /// Item chosen through UseSpeedUp; the OpenMenu close handler reads it to decide what to apply,
    /// so it is cleared each time the menu opens.
    /// </summary>
    private ViewableItem speedupToUse;
    
    /// <summary>
    /// Timers the open menu acts on. Both OpenMenu variants set it, CloseButton clears it, and
    /// Update checks it every frame to close the menu once all timers are done.
    /// </summary>
    private DateTimeWrapper[] timersToSpeedUp;
    
    private UILabel dynamicPriceLabel;
    
    /// <summary>
    /// Currency charged by the dynamic price and reported by the metric methods.
    /// </summary>
    internal MainControlScript.CurrencyTypes dynamicPriceCurrencyType = MainControlScript.CurrencyTypes.HardCurrency;
    
    private Transform uiSpeedUpItems;
    
    private Transform uiDynamicPrice;
    
    #region Metrics
    
    /// <summary>
    /// Price computed by the last dynamic-price close; it is recorded even when the currency charge
    /// fails.
    /// </summary>
    internal int lastCompleteNowCost;
    
    internal ViewableItem lastSpeedUpUsed;
    
    #endregion
    
    /// <summary>
    /// Single live instance, set in Awake; any later instance destroys itself.
    /// </summary>
    public static TimerSpeedUpMenu Ref = null;

    /// <summary>
    /// Returns 0 for a timer that has already finished. Otherwise it looks up the given currency's
    /// ranges and returns the cost of the range whose [lower, upper) minute bounds contain the time
    /// left.
    /// </summary>
    public static int CalculateDynamicSpeedUpPrice(DateTime finishTime, MainControlScript.CurrencyTypes currencyType)
    {
        if(finishTime < InternetChecker.dateTimeNow)
            return 0;
        
        int cost = 9999;
        
        // The first call reads every cost group and the range group named after that group's ID. A
        // group whose currency is already present is logged and skipped, and a group with no range
        // group is logged and left out.
        if(completeTimerNowCosts == null)
        {
            List<ViewableItem> costGroups = GenericEditor.GetGroup("Group_CompleteTimerNowCosts");
            completeTimerNowCosts = new Dictionary<string, List<ViewableItem>>();
            foreach(ViewableItem costGroup in costGroups)
            {
                if(completeTimerNowCosts.ContainsKey(costGroup["Currency Type"]))
                {
                    Debug.LogError(string.Format("completeTimerNowCosts already has key {0}", costGroup["Currency Type"]));
                    continue;
                }
                
                List<ViewableItem> ranges = GenericEditor.GetGroup("Group_CompleteTimerNowCostRange_" + costGroup.ID);
                if(ranges == null)
                    Debug.LogError(string.Format("Item does not have any cost range data {0}", costGroup));
                else
                    completeTimerNowCosts.Add(costGroup["Currency Type"], ranges);
            }
        }
        
        List<ViewableItem> costRanges = null;
        // Keys are the enum names, so a currency's "Currency Type" text in the data must equal
        // currencyType.ToString() exactly for any of its ranges to be found.
        if(completeTimerNowCosts.TryGetValue(currencyType.ToString(), out costRanges))
        {
            float minutesLeft = (float)(finishTime - InternetChecker.dateTimeNow).TotalMinutes;
            ViewableItem range = costRanges.FirstOrDefault(entry => {
                float[] bounds = entry["Range In Minutes"].FloatRange();
                // An upper bound of 0 means open-ended. Example: with ranges 0–30, 30–120 and
                // 120–0, a timer with 45 minutes left picks the second range; 500 minutes left
                // picks the third, because its upper bound becomes float.MaxValue.
                if(bounds[1] == 0f)
                    bounds[1] = float.MaxValue;
                return minutesLeft >= bounds[0] && minutesLeft < bounds[1];
            });
            
            // When no range contains the time left, the last listed range is used.
            if(range == null)
                range = costRanges[costRanges.Count - 1];
            
            if(range != null)
                cost = range["Cost"].Int();
        }
        
        // A cost of 0 in the data, or a currency with no ranges, yields 9999 rather than a free
        // completion; only finished timers return 0.
        if(cost == 0)
            cost = 9999;
            
        return cost;
    }
    
    void Awake()
    {
        // Keeps a single instance: a duplicate destroys its GameObject and does not register
        // itself.
        if(Ref != null)
        {
            Destroy(gameObject);
            return;
        }
        Ref = this;
        
        // Cached once. The open callbacks switch between these two panels, and Update writes the
        // live dynamic price into the Cost label.
        uiSpeedUpItems = transform.FindRecursive("uiSpeedUpItems");
        uiDynamicPrice = transform.FindRecursive("uiDynamicPrice");
        dynamicPriceLabel = transform.FindRecursive("Cost").GetComponent<UILabel>();
    }
    
    protected override void Start()
    {
        base.Start();
        ScrollParentOrgPos = ScrollParent.gameObject.transform.localPosition;
    }
    
    public void RefreshItems()
    {
        // SetupItems resets the scroll to its original position, so the current position is saved
        // and restored here to keep the view where the player left it.
        var scrollPos = ScrollParent.gameObject.transform.localPosition;
        SetupItems();
        ScrollParent.gameObject.transform.localPosition = scrollPos;
    }
    
    private void SetupItems()
    {
        ScrollParent.gameObject.transform.localPosition = ScrollParentOrgPos;
        // Each copy is deactivated before Destroy so it disappears at once, since Destroy only
        // takes effect at the end of the frame.
        foreach(var item in uiItems)
        {
            item.SetActive(false);
            Destroy(item);
        }
        uiItems.Clear();
        
        List<ViewableItem> group = GenericEditor.GetGroup("Group_TimerSpeedUps");
        if(group == null)
            return;
            
        //remove any hidden items from the list
        group = group.Where(entry => entry.Properties.overrideGetValue == null || entry["OnSale"].Bool()).ToList();
        //alter the order of our list of group items
        if(!string.IsNullOrEmpty(firstItemId))
        {
            // Moving the matching item to index 0 puts it at the top of the grid; the other items
            // keep their relative order.
            ViewableItem first = group.FirstOrDefault(entry=>entry.ID == firstItemId);
            if(first != null)
            {
                group.Remove(first);
                group.Insert(0, first);
            }
        }
        
        // The template is active only while copies are made, so each copy starts active; it is
        // hidden again after the loop.
        ItemTemplate.SetActive(true);
        foreach(ViewableItem item in group)
        {
            // The video-based item is left out entirely on devices that cannot show ads.
            if(!AdsManager.IsDeviceCapableToShowAds() && item["Display Name"]=="Skip Timer") continue;

            Transform b = ItemTemplate.transform.CopyNGUI();
            uiItems.Add(b.gameObject);
            
            RGPricingToolImplementation.ApplyUiStickers(item.Properties, b.FindRecursive("Sales Icons"));
            
            b.FindRecursive("Name").SetText(item["Display Name"]);
            
            // Set Icons...
            string iconPath = ToolHelper.GetIconPathWithName(item);
            b.FindRecursive("Icon").SetIconKeepSizePreserveRatio(iconPath, true);
            MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(item);
            // Hard currency uses the keys icon with a size suffix appended; every other currency
            // uses the coins icon.
            string iconNameAndPath = (currencyType == MainControlScript.CurrencyTypes.HardCurrency ?
                                      "Icons/Items/icon-keys" : "Icons/Items/icon-coins");
            if (currencyType == MainControlScript.CurrencyTypes.HardCurrency)
            {
                iconNameAndPath += "256x256";
                
            }
            b.FindRecursive("CurrencyIcon").SetIcon(iconNameAndPath, true);
            
            int cost = ToolHelper.GetItemCost(item);
            b.FindRecursive("PriceText").SetText(cost.ToString());
            
            // The owned quantity is shown in the description and decides below which use button is
            // visible.
            int qty = Inventory.GetItemQuantity(item.ID);
            b.FindRecursive("Desc").SetText(string.Format("Speeds up timer by\n{0}\nYou Own: {1}", GameUtil.FormatTimeSpan(item["Speed Up Minutes"].Float()), qty));
            
            // Each button carries the item in data and its UI copy in data2, so the shared
            // handlers know which row was pressed.
            var uiBtn = b.FindRecursive("UseSpeedUp").GetComponent<GpcBtn>();
            uiBtn.OnClickCallback = UseSpeedUp;
            uiBtn.data = item;
            uiBtn.data2 = b;    // keep a reference to the copy for the speed-up we're refreshing the prices on
            
            var uiBtnDisabled = b.FindRecursive("UseSpeedUpDisabled");

            var uiPurchaseButton = b.FindRecursive("PurchaseButton").GetComponent<GpcBtn>();

            // The item whose display name is "Skip Timer" stands for a rewarded video. Its Speed
            // Up Minutes value is shown and applied as a percentage of the time left, and its
            // purchase button calls UseSpeedUp instead of buying.
            if(item["Display Name"]=="Skip Timer")
            {
                //timer Speed up with ads
                var label = b.FindRecursive("Label").GetComponent<UILabel>();
                label.SetText("Watch Video\nTo Speed Up!");
                Vector3 pos1 = label.transform.localPosition;
                pos1.y = 54.8f;
                label.transform.localPosition = pos1;
                
                b.FindRecursive("Desc").SetText(string.Format("Speeds up timer by\n{0}%",(int)item["Speed Up Minutes"].Float()));
                b.FindRecursive("PriceText").SetText("WATCH");
                b.FindRecursive("CurrencyIcon").SetIcon("Icons/Items/video_icon", true);
                b.FindRecursive("CurrencyIcon").parent.transform.localScale = new Vector3(0.2f,0.2f,1);
                UIImageButton ImgBtn = b.FindRecursive("PurchaseButton").GetComponent<UIImageButton>();
                // When no video is loaded, the row stays visible, but its button is greyed out and
                // its collider is disabled so it cannot be pressed.
                if (item["Display Name"]=="Skip Timer" && !RGMainMenuAdSDK.isVideoAdAvail)
                {
                    b.FindRecursive("Label").GetComponent<UILabel>().SetText("Please Try Later");
                    b.FindRecursive("Desc").SetText("Currenly No Ads Available");
                    b.FindRecursive("CurrencyIcon").SetIcon("Icons/Items/video_icon_off", true);


                    ImgBtn.normalSprite = "button-off-stretchy-grey-32x32-tiles";
                    ImgBtn.hoverSprite = "button-off-stretchy-grey-32x32-tiles";
                    ImgBtn.pressedSprite = "button-off-stretchy-grey-32x32-tiles";
                    ImgBtn.GetComponent<BoxCollider>().enabled = false;
                    ImgBtn.transform.FindRecursive("ButtonImage").GetComponent<UISprite>().spriteName = "button-off-stretchy-grey-32x32-tiles";
                }

                uiPurchaseButton.OnClickCallback = UseSpeedUp;
                uiPurchaseButton.data = item;
                uiPurchaseButton.data2 = b;
            }
            else
            {
                // All other items open the purchase confirmation from the purchase button.
                uiPurchaseButton.OnClickCallback = BuySpeedUp;
                uiPurchaseButton.data = item;
                uiPurchaseButton.data2 = b;
                
            }

            // When none are owned, a disabled placeholder replaces the use button.
            if (qty > 0)
            {
                uiBtnDisabled.SetActive(false);
                uiBtn.SetActive(true);
            }
            else
            {
                uiBtnDisabled.SetActive(true);
                uiBtn.SetActive(false);
            }

            // The video row acts only through its purchase button, so both use buttons are hidden
            // whatever the quantity.
            if (item["Display Name"]=="Skip Timer")
            {
                // AD ENABLED
                uiBtnDisabled.SetActive(false);
                uiBtn.SetActive(false);
            }
        }
        ItemTemplate.SetActive(false);
        // Asks the grid to lay out the new copies.
        ItemTemplate.transform.parent.GetComponent<UIGrid>().repositionNow = true;
    }
    
    /// <summary>
    /// Records the chosen item and closes the popup with the answer "UseSpeedUp"; the close handler
    /// registered in OpenMenu applies the effect.
    /// </summary>
    void UseSpeedUp(GpcBtn btn)
    {
        speedupToUse = btn.data as ViewableItem;
        lastSpeedUpUsed = speedupToUse;
        Popup.Answer = "UseSpeedUp";
        Popup.Close();
    }
    
    /// <summary>
    /// Hides this menu and stops Escape from closing it while the purchase confirmation is open.
    /// When that menu reports back, whether or not anything was bought, this menu reappears and
    /// rebuilds its rows so new quantities show. The Escape setting is restored through InvokeGPC
    /// with zero delay rather than directly.
    /// </summary>
    void BuySpeedUp(GpcBtn btn)
    {
        ViewableItem item = btn.data as ViewableItem;
        gameObject.SetActive(false);
        closeOnGetEscapeKeyUp = false;
        PurchaseConfirmMenu.Ref.OpenMenu(item.Properties, (bool didBuy)=>{
            this.InvokeGPC(0f, ()=>{
                closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                });
            gameObject.SetActive(true);
            RefreshItems();
        });
    }
    
    void ConfirmDynamicPurchase()
    {
        // This answer is the one that the OpenMenuDynamicPrices close handler treats as a
        // confirmed purchase.
        Popup.Answer = "ConfirmDynamicPurchase";
        Popup.Close();
    }
    
    public override void CloseButton()
    {
        // The answer "Cancel" matches no case in either close handler, so closing this way applies
        // nothing. Clearing the timers also keeps Update from reading them.
        timersToSpeedUp = null;
        Popup.Answer = "Cancel";
        Popup.Close();
    }
    
    /// <summary>
    /// Allows a speedup from the lists to complete an unlockable BEFORE the speedup timer tries to
    /// </summary>
    /// <param name="TimerToSpeedUp"></param>
    /// <param name="OnSpeedupUsed"></param>
    /// 
    /// <param name="OnClosedCallback"></param>
    public void OpenMenu(DateTimeWrapper TimerToSpeedUp, System.Action<float, bool> OnSpeedupUsed, System.Action  OnClosedCallback=null)
    {
        // Wraps the single timer in an array and uses the list-based overload.
        OpenMenu (new DateTimeWrapper[]{TimerToSpeedUp}, OnSpeedupUsed, OnClosedCallback);
    }

    /// <summary>
    /// The close handler applies the chosen item or video to every timer and calls OnSpeedupUsed
    /// with the minutes removed, passing true for a video or false for an item. It then saves,
    /// closes the menu and calls OnClosedCallback. Any answer other than "UseSpeedUp" only closes.
    /// </summary>
    public void OpenMenu(DateTimeWrapper[] TimersToSpeedUp, System.Action<float, bool> OnSpeedupUsed, System.Action OnClosedCallback = null)
    {
        // Cleared so that a choice made during an earlier opening cannot be applied again.
        speedupToUse = null;
        lastSpeedUpUsed = null;
        
        timersToSpeedUp = TimersToSpeedUp;
        Popup.Open("TimerSpeedUpMenu", (Transform obj) => {
            base.OpenMenu();
            uiDynamicPrice.SetActive(false);
            uiSpeedUpItems.SetActive(true);
            ScrollParent.ResetPosition();
            SetupItems();
        },
        obj =>  {
            switch(Popup.Answer)
            {
                case "UseSpeedUp":
                {
                    if (timersToSpeedUp != null && speedupToUse != null)
                    {
                        // With no loaded video, nothing is applied. Without internet, the player
                        // is told a connection is required and the timers are left alone.
                        if (speedupToUse["Display Name"] == "Skip Timer")
                        {
                            if (RGMainMenuAdSDK.isVideoAdAvail)
                            {
                                if (!InternetChecker.m.hasInternet)
                                {
                                    MainMenu.Ref.DisplayInternetConnectionRequired();
                                }
                                else
                                {
                                    AdsManager.SetFyberToastNotification(false);
                                    // The reward is applied only inside the callback, and only
                                    // when the result's placement, trimmed and lower-cased, equals
                                    // the speed-up placement.
                                    RGAdWaterfall.RGAdMediationManager.ShowVideoRewardAd(AdsManager.SPEED_UP_TASK, (result => {
                                        if (result.IsSuccess)
                                        {
                                            for(int i = 0; i < timersToSpeedUp.Length; i++)
                                            {
                                                string logMessage = "SPEED_UP_TASK : Success : Placement : " + result.Placement + " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString() + " CurrencyName : " + result.CurrencyName + " Amount : " + result.RewardAmount;
                                                Debug.Log("success Call back......" + logMessage + " >>" + (result.Placement.ToLower().Trim() == AdsManager.SPEED_UP_TASK));
                                                if (result.Placement.ToLower().Trim() == AdsManager.SPEED_UP_TASK)
                                                {
                                                    Debug.Log("success Call back +++++++++");
                                                    // Integer division truncates the remaining time to
                                                    // whole minutes before the percentage is taken.
                                                    // Example: 90 minutes 40 seconds left and a value of
                                                    // 50 give 90 * 50 / 100 = 45 minutes removed.
                                                    long ticks = timersToSpeedUp[i].time.Ticks - InternetChecker.dateTimeNow.Ticks;
                                                    float minutes1 = (ticks / TimeSpan.TicksPerMinute);
                                                    float minutes = minutes1 * speedupToUse["Speed Up Minutes"].Float() / 100;
                                                    timersToSpeedUp[i].SubtractMinutes(minutes);
                                                    // In this path the callback runs once per timer,
                                                    // with that timer's own minutes; the item path calls
                                                    // it once for all timers.
                                                    if (OnSpeedupUsed != null) OnSpeedupUsed(minutes, true);
                                                    MainControlScript.Save();
                                                    Debug.Log("success Call back --------------");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            string logMessage = "SPEED_UP_TASK : Failure : Placement : " + result.Placement + " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString();
                                            Debug.Log("fail Call back......" + logMessage);
                                        }

                                        // A new video is preloaded after every result, whether it
                                        // succeeded or failed.
                                        RGMainMenuAdSDK.PreloadVideoAd();
            }));
                                }
                            }
                        }
                        else
                        {
                            // WE HAVE A SPEED UP ITEM..?
                            Inventory.IncrementItemQuantity(speedupToUse.ID, -1);
                            // After the single item is consumed above, each timer loses the item's
                            // full Speed Up Minutes.
                            for(int i = 0; i < timersToSpeedUp.Length; i++)
                                timersToSpeedUp[i].SubtractMinutes(speedupToUse["Speed Up Minutes"].Float());

                            if(OnSpeedupUsed != null) OnSpeedupUsed(speedupToUse["Speed Up Minutes"].Float(), false);
                            MainControlScript.Save();
                        }

                    }
                    else
                    {
                        // Logged when the popup closed with "UseSpeedUp" but either the timer list
                        // or the chosen item was null.
                        Debug.LogError(string.Format("ERROR in speed up timer. {0}\n{1}", (timersToSpeedUp != null ? string.Empty : "No date times to speed up"),
                            (speedupToUse != null ? string.Empty : "No speed up item selected")));
                    }

                    break;
                }
            }

            // Runs after the switch for every answer, so the menu always closes and
            // OnClosedCallback is always invoked.
            base.CloseButton();
            if(OnClosedCallback != null) OnClosedCallback();
    });
    }

    /// <summary>
    /// Displays the timer menu but with a dynamic price based on how long is left on the timer
    /// </summary>
    /// <param name="TimerToSpeedUp"></param>
    /// <param name="OnSpeedupUsed"></param>
    /// <param name="OnClosedCallback"></param>
    /// <param name="currencyType"></param>
    
    public void OpenMenuDynamicPrices(DateTimeWrapper TimerToSpeedUp, System.Action<float> OnSpeedupUsed, System.Action OnClosedCallback=null, MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.HardCurrency )
    {
        // Only one timer is handled here. The price is recomputed when the popup closes, so it
        // reflects the time left at confirmation rather than at opening.
        speedupToUse = null;
        
        timersToSpeedUp = new DateTimeWrapper[] { TimerToSpeedUp};

        dynamicPriceCurrencyType = currencyType;
         
        Popup.Open("TimerSpeedUpMenu", (Transform obj) => {
            uiDynamicPrice.SetActive(true);
            uiSpeedUpItems.SetActive(false);

            var sprite = ToolHelper.GetCurrencyIconNameFromCurrencyType(dynamicPriceCurrencyType, true);
                
            uiDynamicPrice.FindRecursive("CurrencyIcon").SetIconKeepSizePreserveRatio(sprite, true);
            
            // With hard currency and the spend-confirm option off, the popup closes at once as a
            // confirmed purchase and the menu is never shown. The currency icon is set first in
            // both cases.
            if(currencyType == MainControlScript.CurrencyTypes.HardCurrency && !Client.GetBool("Options_HardCurrencySpendConfirm"))
            {
                Popup.Answer = "ConfirmDynamicPurchase";
                Popup.Close();
            }
            else
            {
                base.OpenMenu();
            }
        },
        obj =>  {
            switch(Popup.Answer)
            {
                case "ConfirmDynamicPurchase":
                {
                    // The price is recomputed at close time and recorded for the metric methods
                    // even if the charge fails.
                    int dynamicPrice = CalculateDynamicSpeedUpPrice(TimerToSpeedUp, dynamicPriceCurrencyType);
                    lastCompleteNowCost = dynamicPrice;
                    
                    // A negative adjustment charges the price. If the charge fails and a park
                    // scene is present, a notice is shown and the store opens on that currency's
                    // tab.
                    if(MainControlScript.Instance.AdjustCurrency(-dynamicPrice, dynamicPriceCurrencyType))
                    {
                        // Completing sets the timer to now. OnSpeedupUsed receives the seconds
                        // removed, unlike OpenMenu's callback, which receives minutes.
                        float secondsDiff = Mathf.Abs((float)(InternetChecker.dateTimeNow - (DateTime)TimerToSpeedUp).TotalSeconds);
                        TimerToSpeedUp.time = InternetChecker.dateTimeNow;
                        if(OnSpeedupUsed != null) OnSpeedupUsed(secondsDiff);
                        MainControlScript.Save();
                    }
                    else if(MainControlScript.parkSceneController)
                    {
                        MainControlScript.parkSceneController.NoticeMenu.SetMessage(dynamicPriceCurrencyType);
                        MainControlScript.parkSceneController.StoreMenu.CloseAllOtherMenusAndOpenCurrencyTab(dynamicPriceCurrencyType);
                    }
                    break;
                }
            }

            base.CloseButton();
            if(OnClosedCallback != null) OnClosedCallback();
        });
    }
    
    /// <summary>
    /// Sets up the labels and prices for the Complete Now button.
    /// </summary>
    /// <param name="root"></param>
    /// <param name="finishTime"></param>
    public void SetupCompleteNowButton(Transform root, DateTimeWrapper finishTime, MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.HardCurrency)
    {
        // The coroutine runs on GameUtil.surrogateMono rather than on this menu, so it does not
        // depend on this menu's GameObject being active.
        GameUtil.surrogateMono.StartCoroutine(UpdateCompleteNowButtonCR(root, finishTime, currencyType));
    }
    
    /// <summary>
    /// After a one-frame wait, refreshes the label every 0.2 seconds while the label exists, is
    /// active in the hierarchy and the timer is unfinished. Once any of these stops holding, it
    /// writes "#".
    /// </summary>
    private IEnumerator UpdateCompleteNowButtonCR(Transform root, DateTimeWrapper finishTime, MainControlScript.CurrencyTypes currencyType)
    {
        UILabel cost = root.FindRecursive("Cost").label();
        yield return 0;
        while(cost != null && cost.gameObject.activeInHierarchy && finishTime != null && (DateTime)finishTime > InternetChecker.dateTimeNow)
        {
            cost.text = (CalculateDynamicSpeedUpPrice(finishTime, currencyType)).ToString();
            yield return new WaitForSeconds(0.2f);
        }
        if(cost != null) cost.text = "#"; 
        yield break;
    }

    //Returns Sink;currency type;amount spent;currency balance;currency type
    public string GetLastCompleteNowMetricData()
    {
        // Currency types are written as numeric enum values. The balance is read at call time, so
        // right after a purchase it is the balance after the charge.
        string[] parms = {
                           "Sink",
                           ((int)dynamicPriceCurrencyType).ToString(),
                           lastCompleteNowCost.ToString(),
                           MainControlScript.Instance.GetCurrency(dynamicPriceCurrencyType).ToString(),
                           ((int)dynamicPriceCurrencyType).ToString ()
                          };
                         
        return GameUtil.CombineStrings (";", parms); 
    }

    //Returns {currency type, amount spent, currency balance}
    public string[] GetLastCompleteNow_MetricData()
    {
        // Holds the same values as above without the "Sink" tag and the repeated currency type,
        // returned without joining.
        string[] parms = {
                           ((int)dynamicPriceCurrencyType).ToString(),
                           lastCompleteNowCost.ToString(),
                           MainControlScript.Instance.GetCurrency(dynamicPriceCurrencyType).ToString()
                          };

        return parms;
    }
        
    private void Update()
    {
        if(isOpen)
        {
            // While open, the menu closes itself once no timers are held or every timer is null or
            // already past; this also covers timers finished by other means.
            if( timersToSpeedUp == null || timersToSpeedUp.All(entry=>entry == null || InternetChecker.dateTimeNow > entry))
            {
                Debug.Log(string.Format(Time.realtimeSinceStartup + "\t[TimerSpeedUpMenu.Update] closing menu, {0}", (timersToSpeedUp == null ? "timersToSpeedUp == null" : "all timers finished")));
                CloseButton();
            }

            // Keeps the shown dynamic price live, based on the first timer. If CloseButton has
            // just cleared the timers above, this step is skipped.
            if(timersToSpeedUp != null && uiDynamicPrice.gameObject.activeSelf)
            {
                dynamicPriceLabel.text = CalculateDynamicSpeedUpPrice(timersToSpeedUp[0], dynamicPriceCurrencyType).ToString();
            }
        }
    }
}
