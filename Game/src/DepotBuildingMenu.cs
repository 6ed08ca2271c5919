/*
 * Runs a rewards-box menu with two panels: a scrolling list built from the "Group_RewardsBoxes"
 * group, and a results panel that shows what an opened box awarded. Each row reads a per-box
 * cooldown from Client, stored as DateTime ticks under "RewardsBoxNextCanOpenTime_" plus the box
 * ID, and shows either an open button or a timer with a speed-up button. Opening a box goes
 * through PlayRewardAnimation, an optional purchase confirmation, the row's DepotBuildingItem
 * animation, OnAnimationFinish and then GetRewardButton, which saves the next cooldown, grants the
 * rewards and swaps in the results panel. The public animated flag blocks opening, closing and
 * speeding up while it is true, and this class itself only ever sets it to false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class DepotBuildingMenu : MenuScript
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static DepotBuildingMenu Ref;

    public bool animated;

    /// <summary>
    /// Raised after a box is opened, with the box and the GiveRewards results; the results may be
    /// null.
    /// </summary>
    public static Action<ViewableItem, List<SerializableSortedStrings>> OnOpenedRewardsBox;

    Transform uiMain;
    Transform uiAwardedItems;

    UIDraggablePanel dragPanelUiMain;
    /// <summary>
    /// Captured in Start so that SetupItems can put the scroll panel back at this position on every
    /// rebuild.
    /// </summary>
    Vector3 dragPanelOrigPosUiMain;

    Transform itemTemplateUiMain;
    Transform itemTemplateAwardedItems;

    /// <summary>
    /// Clones made from the two templates, kept so they can be destroyed before a rebuild or when
    /// their panel closes.
    /// </summary>
    List<GameObject> uiItemsUiMain = new List<GameObject>();
    List<GameObject> uiItemsUiAwardedItems = new List<GameObject>();


    /// <summary>
    /// Finds the panel roots and templates by name and uses the results without null checks, so the
    /// hierarchy must contain uiMain, uiAwardedItems, ItemPanel and a Template under each panel.
    /// </summary>
    private void Awake()
    {
        Ref = this;
        uiMain = transform.FindRecursive("uiMain");
        uiAwardedItems = transform.FindRecursive("uiAwardedItems");

        dragPanelUiMain = uiMain.FindRecursive("ItemPanel").GetComponent<UIDraggablePanel>();
        itemTemplateUiMain = uiMain.FindRecursive("Template");

        itemTemplateAwardedItems = uiAwardedItems.FindRecursive("Template");
    }

    protected override void Start()
    {
        animated = false;
        dragPanelOrigPosUiMain = dragPanelUiMain.gameObject.transform.localPosition;
        base.Start();
    }

    void SetupItems()
    {
        dragPanelUiMain.gameObject.transform.localPosition = dragPanelOrigPosUiMain;

        // Destroy only takes effect at the end of the frame, so each clone is also deactivated to
        // hide it at once.
        foreach (var itemObj in uiItemsUiMain)
        {
            itemObj.SetActive(false);
            Destroy(itemObj);
        }
        uiItemsUiMain.Clear();
        dragPanelUiMain.repositionClipping = true;

        // Each ViewableItem in the group becomes one cloned row; an empty group shows LabelNoItems
        // instead.
        List<ViewableItem> toolItems = GenericEditor.GetGroup("Group_RewardsBoxes");
        transform.FindRecursive("LabelNoItems").SetActive(toolItems.Count == 0);
        // The template is active only while cloning, so the copies start active while the template
        // itself stays hidden; the grid then repositions the new rows.
        itemTemplateUiMain.SetActive(true);
        foreach (ViewableItem toolItem in toolItems)
        {
            Transform objCopy = itemTemplateUiMain.CopyNGUI();
            uiItemsUiMain.Add(objCopy.gameObject);
            SetupItem(objCopy, toolItem);
        }
        itemTemplateUiMain.SetActive(false);
        itemTemplateUiMain.transform.parent.GetComponent<UIGrid>().repositionNow = true;
    }


    /// <summary>
    /// Builds one row: the GetReward button carries the item as data, all four state panels are
    /// hidden, and then exactly one of HasCost or Free and one of uiLocked or uiUnLocked is shown.
    /// </summary>
    void SetupItem(Transform newObj, ViewableItem toolItem)
    {
        ObmeliaBtn btn = newObj.FindRecursive("GetReward").GetComponent<ObmeliaBtn>();
        btn.data = toolItem;
        btn.OnClickCallback = PlayRewardAnimation;

        Transform uiLocked = newObj.FindRecursive("uiLocked");
        Transform uiUnLocked = newObj.FindRecursive("uiUnLocked");
        Transform uiHasCost = newObj.FindRecursive("HasCost");
        Transform uiFree = newObj.FindRecursive("Free");

        uiLocked.SetActive(false);
        uiUnLocked.SetActive(false);
        uiFree.SetActive(false);
        uiHasCost.SetActive(false);

        newObj.FindRecursive("Name").SetText(toolItem["Display Name"]);
        newObj.FindRecursive("Desc").SetText(toolItem["Desc"]);

        int cost = ToolHelper.GetItemCost(toolItem);
        MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(toolItem);
        UISprite currencyIcon = newObj.FindRecursive("CurrencyIcon").sprite();
        Transform priceText = newObj.FindRecursive("PriceText");

        // The price text is set even for free boxes; a positive cost shows HasCost, where an Event
        // Currency name on the item overrides the item's currency type when choosing the icon.
        priceText.SetText(cost);
        if (cost > 0)
        {
            uiHasCost.SetActive(true);

            if (!string.IsNullOrEmpty(toolItem["Event Currency"]))
            {
                currencyIcon.spriteName = ToolHelper.GetCurrencyIconNameFromCurrencyType(toolItem["Event Currency"]);
                currencyIcon.MakePixelPerfect();
            }
            else
            {
                currencyIcon.spriteName = ToolHelper.GetCurrencyIconNameFromCurrencyType(currencyType);
                currencyIcon.MakePixelPerfect();
            }
        }
        else
        {
            uiFree.SetActive(true);
        }

        // The row icon uses the icon path with "_Close" appended, while DepotBuildingItem receives
        // the bare path.
        newObj.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(toolItem) + "_Close");
        newObj.FindRecursive("Icon").parent.gameObject.GetComponent<DepotBuildingItem>().data = ToolHelper.GetIconPathWithName(toolItem);

        // A box is unlocked when it has no stored key or when the stored time is not later than
        // InternetChecker.dateTimeNow.
        bool rewardUnlocked = true;
        DateTimeWrapper cooldownTime = null;
        if (Client.HasKey("RewardsBoxNextCanOpenTime_" + toolItem.ID))
        {
            cooldownTime = new DateTimeWrapper(new DateTime(long.Parse(Client.GetString("RewardsBoxNextCanOpenTime_" + toolItem.ID))));
            if (cooldownTime > InternetChecker.dateTimeNow)
            {
                rewardUnlocked = false;
            }
        }
        if (rewardUnlocked)
        {
            uiUnLocked.SetActive(true);
        }
        else
        {
            uiLocked.SetActive(true);
            TimerBarScript timerBar = uiLocked.FindRecursive("Timerbar").GetComponent<TimerBarScript>();
            // The timer receives the stored end time and the full cooldown in seconds; for
            // example, 30 Cooldown Minutes gives 1800.
            timerBar.SetupTimer(cooldownTime, toolItem["Cooldown Minutes"].Float() * 60f);

            ObmeliaBtn btnCompleteNow = newObj.FindRecursive("ButtonCompleteNow").GetComponent<ObmeliaBtn>();
            btnCompleteNow.OnClickCallback = bttn =>
            {
                if (!animated)
                {
                    TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(cooldownTime, min =>
                    {
                        // After the speed-up is paid, this writes back the ticks of the same
                        // cooldownTime object that was handed to OpenMenuDynamicPrices, then
                        // rebuilds every row and refreshes the Rewards Depot indicators.
                        Client.SetString("RewardsBoxNextCanOpenTime_" + toolItem.ID, cooldownTime.time.Ticks.ToString());
                        SetupItems();
                        ConcessionScript.buildingsOfEachType["Rewards Depot"].RefreshIndicators();
                        var completeNowData = TimerSpeedUpMenu.Ref.GetLastCompleteNow_MetricData();
                        // The string has eleven semicolon-separated fields: Gift Shop, the box
                        // name, five empty fields, 0, current XP, player level and Sink.
                        Plugins.m.sendStoreRGA("Complete_Now", "Gift Shop;" + toolItem["Display Name"] + ";;;;;;0;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";Sink",
                            completeNowData[0], completeNowData[1], completeNowData[2]);
                    }, null, MainControlScript.CurrencyTypes.SoftCurrency);
                }
            };
        }
    }

    /// <summary>
    /// Handles the GetReward button and does nothing while animated is true. A paid box animates
    /// only if PurchaseConfirmMenu reports a purchase; a free box animates at once.
    /// </summary>
    void PlayRewardAnimation(ObmeliaBtn btn)
    {
        if(animated)
        {
            return;
        }
        ViewableItem toolItem = btn.data as ViewableItem;
        int cost = ToolHelper.GetItemCost(toolItem);
        if (cost > 0)
        {
            PurchaseConfirmMenu.Ref.OpenMenu(toolItem.Properties, purchased =>
            {
                if (purchased)
                {
                    // Climbs two parents from the button to the row, which carries
                    // DepotBuildingItem, so a change to the row hierarchy breaks this chain.
                    btn.transform //item uiROot
                        .parent     //uiUnlocked
                        .parent     //uiItem
                        .gameObject
                        .GetComponent<DepotBuildingItem>()                        
                        .StartAnimation(OnAnimationFinish, btn);
                }
            }, 1, true);
        }
        else
        {
            btn.transform //item uiROot
                .parent     //uiUnlocked
                .parent     //uiItem
                .gameObject
                .GetComponent<DepotBuildingItem>()                
                .StartAnimation(OnAnimationFinish, btn);
        }
    }

    void OnAnimationFinish(object ob)
    {
        // The cast expects the button that PlayRewardAnimation passed to StartAnimation together
        // with this callback.
        ObmeliaBtn btn = (ObmeliaBtn)ob;
        GetRewardButton(btn);
    }   


    void GetRewardButton(ObmeliaBtn btn)
    {
        ViewableItem toolItem = btn.data as ViewableItem;

        Action OpenReward = () =>
            {
                Debug.Log("Rewards box GiveRewards " + toolItem.ToString());
                // The next-open time is saved before rewards are granted; for example, 60 Cooldown
                // Minutes locks the box until one hour after dateTimeNow.
                Client.SetString("RewardsBoxNextCanOpenTime_" + toolItem.ID, InternetChecker.dateTimeNow.AddMinutes(toolItem["Cooldown Minutes"].Float()).Ticks.ToString());

                List<SerializableSortedStrings> giveRewardresults = Rewards.GiveRewards(toolItem, false, true);
                if (MainControlScript.parkSceneController != null)
                {
                    MainControlScript.parkSceneController.RefreshHud();
                }
                // Only the first result is reported. Its metricType decides the XP earned and the
                // currency, with -1 meaning no currency; for example, HardCurrency with Amount 5
                // sends the enum value, 5 and the new hard-currency balance.
                if (giveRewardresults != null && giveRewardresults[0]!=null)
                {
                    string xpEarned = giveRewardresults[0]["metricType"] == "XP" ? giveRewardresults[0]["Amount"] : "0";
                    MainControlScript.CurrencyTypes currencyEarnIfAny =   giveRewardresults[0]["metricType"] == "HardCurrency" ? MainControlScript.CurrencyTypes.HardCurrency : MainControlScript.CurrencyTypes.SoftCurrency;
                    string amountCurrencyEarnIfAny = giveRewardresults[0]["metricType"] == "HardCurrency" || giveRewardresults[0]["metricType"] == "SoftCurrency" ? giveRewardresults[0]["Amount"] : "-1";
                    Plugins.m.sendStoreRGA("Gift_Shop_Reward", string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}",
                    toolItem["Display Name"], giveRewardresults[0]["Display Name"], giveRewardresults[0]["Amount"], string.Empty, string.Empty, string.Empty, string.Empty, xpEarned,
                    MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP), MainControlScript.Instance.PlayerLevel, "Source"),
                        amountCurrencyEarnIfAny == "-1" ? "-1" : ((int)currencyEarnIfAny).ToString() , amountCurrencyEarnIfAny, amountCurrencyEarnIfAny == "-1" ? "-1" : MainControlScript.Instance.GetCurrency(currencyEarnIfAny).ToString());
                }

                OpenUiAwardedItems(toolItem, giveRewardresults);

                ConcessionScript.buildingsOfEachType["Rewards Depot"].RefreshIndicators();
                if (OnOpenedRewardsBox != null)
                {
                    OnOpenedRewardsBox(toolItem, giveRewardresults);
                }
            };
        
        int cost = ToolHelper.GetItemCost(toolItem);
        if (cost>0)
        {    
            // Both branches open the reward; a free box also sends a Gift_Shop Buy entry
            // afterward.
            OpenReward();
        }
        else
        {
            OpenReward();
            Plugins.m.sendStoreRGA("Gift_Shop", "Buy;" + toolItem.Properties["Display Name"] + ";;;;;;0;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";Sink", "-1", "-1", "-1");
        }
    }


    /// <summary>
    /// Shows the list, tears down any results panel and rebuilds all rows.
    /// </summary>
    public void OpenUiMain()
    {
        uiMain.SetActive(true);
        CloseUiAwardedItems();
        animated = false;
        SetupItems();

    }
    /// <summary>
    /// Hides the list and destroys its rows; OpenUiAwardedItems calls this so that only one panel
    /// is visible at a time.
    /// </summary>
    void CloseUiMain()
    {
        uiMain.SetActive(false);

        foreach (var itemObj in uiItemsUiMain)
        {
            itemObj.SetActive(false);
            Destroy(itemObj);
        }
        uiItemsUiMain.Clear();
        animated = false;
    }
    void OpenUiAwardedItems(ViewableItem rewardsBox, List<SerializableSortedStrings> uiData)
    {
        uiAwardedItems.SetActive(true);
        CloseUiMain();

        uiAwardedItems.FindRecursive("TitleText").SetText("Unboxed " + rewardsBox["Display Name"]);

        itemTemplateAwardedItems.SetActive(true);
        // A null result from GiveRewards is shown as an empty list.
        foreach (SerializableSortedStrings data in uiData ?? new List<SerializableSortedStrings>())
        {
            Transform objCopy = itemTemplateAwardedItems.CopyNGUI();
            uiItemsUiAwardedItems.Add(objCopy.gameObject);

            // The amount is put before the name only when it is above 1; for example, Amount 3
            // with Coins gives "3 Coins".
            int amount = data["Amount"].Int();
            string description = data["Display Name"];
            if (amount > 1)
            {
                description = string.Format("{0} {1}", amount, description);
            }

            objCopy.FindRecursive("ItemName").SetText(description);
            objCopy.FindRecursive("Icon").SetIconKeepSizePreserveRatio(data["Icon Path"] + data["Icon"]);
        }
        itemTemplateAwardedItems.GetComponentInParent<UIGrid>().repositionNow = true;
        itemTemplateAwardedItems.SetActive(false);
    }
    void CloseUiAwardedItems()
    {
        uiAwardedItems.SetActive(false);
        foreach (var itemObj in uiItemsUiAwardedItems)
        {
            itemObj.SetActive(false);
            Destroy(itemObj);
        }
        uiItemsUiAwardedItems.Clear();
    }
 


    /// <summary>
    /// Refused while animated is true; otherwise it closes the base menu, calls
    /// TrySaveAndUpdate(true) and tears down both panels.
    /// </summary>
    public override void CloseButton()
    {
        if(animated)
        {
            return;
        }
        base.CloseButton();
        RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
        CloseUiMain();
        CloseUiAwardedItems();
        animated = false;
    }

    /// <summary>
    /// Opens only when no other entry in MenuRootsToCheck is active; null or destroyed entries
    /// convert to false and are skipped, and this menu's own root is ignored.
    /// </summary>
    public override void OpenMenu()
    {
        foreach (var menuRoot in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            if (!menuRoot)
            {
                continue;
            }
            if (menuRoot != this.menuRoot && menuRoot.activeInHierarchy)
            {
                return;
            }
        }
        base.OpenMenu();
        OpenUiMain();
        animated = false;
    }
}
