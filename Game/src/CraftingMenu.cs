/*
 * Shows the recipes for one building type as a scrolling list, with one row per recipe cloned from
 * a template, and drives crafting from those rows. OpenMenu records the building data and builds
 * the rows through SetupItems. Each row reads its saved CraftItem state and shows the matching
 * panel: requirements and Submit, a running timer, or the Use/Refuel button. Button handlers use
 * up items, spend currency, start timers or add collection bonuses, then call RefreshItems to
 * rebuild every row. The static firstItemId is set in OpenMenu, read by GetItems and cleared in
 * CloseButton, and inventory or task events rebuild the list while the menu is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class CraftingMenu : MenuScript
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static CraftingMenu Ref;

    /// <summary>
    /// Static because the static GetItems reads it; OpenMenu sets it before building rows and
    /// CloseButton clears it.
    /// </summary>
    private static string firstItemId;

    /// <summary>
    /// Invoked with the item after a "Recipe"-tagged row's use button is handled in
    /// OnClickedCompleteStateContextualBtn.
    /// </summary>
    public Action<CraftItem> OnConsumedRecipe;

    public Action<CraftItem> OnCraftItemTimerStateChanged;

    public UIDraggablePanel ScrollParent;

    public Transform ItemTemplate;

    /// <summary>
    /// When true, CloseButton returns at once, so the menu neither closes nor destroys its rows;
    /// Awake resets it to false.
    /// </summary>
    internal bool ignoreCloseButton;

    /// <summary>
    /// Rows created by SetupItems and owned by this menu; each rebuild and each close destroys and
    /// clears them.
    /// </summary>
    internal List<Transform> uiItems = new List<Transform>();

    /// <summary>
    /// Copied from the building's "Building Type" field; it picks the recipe filter in GetItems and
    /// the button wording in SetupItem.
    /// </summary>
    internal string menuType;

    /// <summary>
    /// Building entry passed to OpenMenu; its "Display Name" feeds the title and the metric strings
    /// built in the handlers.
    /// </summary>
    internal SerializableSortedStrings data;

    /// <summary>
    /// Scroll panel position captured in Awake; SetupItems returns to it so a fresh list starts at
    /// its first row.
    /// </summary>
    private Vector3 ScrollParentOrgPos;

    public CraftingMenu()
    {
    }

    /// <summary>
    /// Only "Kitchen" and "Potions" give a list, and any other type returns null, which makes
    /// SetupItems build no rows. Recipes are filtered from Group_Recipes by "Recipe Type". If
    /// firstItemId is set, its entry moves to the front. Example: [A, B, C] with firstItemId "C"
    /// becomes [C, A, B]; an id not in the list leaves the order as it is.
    /// </summary>
    public static List<ViewableItem> GetItems(string menuType)
    {
        List<ViewableItem> list = (List<ViewableItem>)null;
        if (menuType == "Kitchen" || menuType == "Potions")
        {
            string recipeType = menuType;
            list = ((IEnumerable<ViewableItem>)GenericEditor.GetGroup("Group_Recipes")).Where<ViewableItem>((Func<ViewableItem, bool>)(a => a["Recipe Type"] == recipeType)).ToList<ViewableItem>();
            if (list != null && !string.IsNullOrEmpty(CraftingMenu.firstItemId))
            {
                // Scans from the end and stops at the first hit, so with duplicate IDs the last
                // one found is the entry that moves.
                for (int index = list.Count - 1; index >= 0; --index)
                {
                    if (list[index].ID == CraftingMenu.firstItemId)
                    {
                        ViewableItem viewableItem = list[index];
                        list.RemoveAt(index);
                        list.Insert(0, viewableItem);
                        break;
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// ScrollParent must be assigned before this runs, because its starting position is read here.
    /// </summary>
    private void Awake()
    {
        CraftingMenu.Ref = this;
        MainControlScript.parkSceneController.OnTaskFinished += new Action<TaskData>(this.OnTaskFinished);
        Inventory.OnItemQuantityChanged += new Action<string, int>(this.OnItemQuantityChanged);
        this.ScrollParentOrgPos = this.ScrollParent.transform.localPosition;
        this.ignoreCloseButton = false;
    }

    private void OnDestroy()
    {
        // The inventory event is static, so removing the handler stops it from calling into a
        // destroyed menu.
        Inventory.OnItemQuantityChanged -= new Action<string, int>(this.OnItemQuantityChanged);
    }

    /// <summary>
    /// If any other root in MenuRootsToCheck is active in the hierarchy, this menu's root is hidden
    /// and nothing is opened. Otherwise the list panels are faded out at once, the rows are built,
    /// and the grid's reposition callback set in SetupItems fades them back in once the rows are
    /// laid out.
    /// </summary>
    public void OpenMenu(SerializableSortedStrings Data, string FirstItemId = null)
    {
        foreach (GameObject menuRootsToCheck in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            if ((UnityEngine.Object)menuRootsToCheck != (UnityEngine.Object)this.menuRoot && menuRootsToCheck.activeInHierarchy)
            {
                this.menuRoot.SetActive(false);
                return;
            }
        }
        GameUtil.FadePanelsRecursive((Component)this.ScrollParent, false, 0.0f);
        // Must be stored before SetupItems, since GetItems reads it to order the rows.
        CraftingMenu.firstItemId = FirstItemId;
        this.data = Data;
        OBMELIA_Class_Extenders.FindRecursive((Component)this.transform, "Title").SetText(this.data["Display Name"]);
        this.menuType = this.data["Building Type"];
        this.ScrollParent.repositionClipping = true;
        this.SetupItems();
        base.OpenMenu();
    }

    /// <summary>
    /// Calls the base close first, then clears firstItemId so a later open with no id keeps the
    /// default order, and destroys every row.
    /// </summary>
    public override void CloseButton()
    {
        if (this.ignoreCloseButton)
            return;
        base.CloseButton();
        CraftingMenu.firstItemId = (string)null;
        using (List<Transform>.Enumerator enumerator = this.uiItems.GetEnumerator())
        {
            while (enumerator.MoveNext())
                UnityEngine.Object.Destroy((UnityEngine.Object)enumerator.Current.gameObject);
        }
        this.uiItems.Clear();
    }

    /// <summary>
    /// While the crafting confirmation popup is showing, Escape closes only that popup and leaves
    /// this menu open.
    /// </summary>
    protected override void OnGetEscapeKeyUp()
    {
        if (!this.isOpen)
            return;
        if (Popup.IsOpen && Popup.Ref.ActivePopup.name == "CraftingMenu-Confirmation")
            Popup.Close();
        else
            base.OnGetEscapeKeyUp();
    }

    /// <summary>
    /// SetupItems resets the scroll to its origin, so the current position is saved here and
    /// restored afterwards; the player's place in the list survives a rebuild.
    /// </summary>
    public void RefreshItems()
    {
        Vector3 localPosition = this.ScrollParent.transform.localPosition;
        this.SetupItems();
        this.ScrollParent.transform.localPosition = localPosition;
    }

    /// <summary>
    /// Clears the old rows, then copies ItemTemplate once per recipe from GetItems and fills each
    /// copy through SetupItem. Finally it asks the parent grid to lay out the rows and fade the
    /// panels back in.
    /// </summary>
    private void SetupItems()
    {
        this.ScrollParent.transform.localPosition = this.ScrollParentOrgPos;
        using (List<Transform>.Enumerator enumerator = this.uiItems.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Transform current = enumerator.Current;
                // Deactivating first hides the old row at once, since Destroy only takes effect at
                // the end of the frame.
                OBMELIA_Class_Extenders.SetActive((Component)current, false);
                UnityEngine.Object.Destroy((UnityEngine.Object)current.gameObject);
            }
        }
        this.uiItems.Clear();
        List<ViewableItem> items = CraftingMenu.GetItems(this.menuType);
        // A null list leaves uiItems empty and skips the grid reposition below.
        if (items == null)
            return;
        // The template is active only while it is being copied, so the copies start active; it is
        // hidden again after the loop.
        this.ItemTemplate.SetActive(true);
        using (List<ViewableItem>.Enumerator enumerator = items.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                ViewableItem current = enumerator.Current;
                Transform copyNgui = this.ItemTemplate.CopyNGUI();
                this.uiItems.Add(copyNgui);
                this.SetupItem(copyNgui, current);
            }
        }
        this.ItemTemplate.SetActive(false);
        UIGrid component = this.ItemTemplate.transform.parent.GetComponent<UIGrid>();
        component.repositionNow = true;
        // Runs after the grid has positioned the rows and reverses the fade-out done in OpenMenu.
        component.OnPostReposition = (Action<UIGrid, List<Transform>>)((gridd, children) => GameUtil.FadePanelsRecursive((Component)this.ScrollParent, true, 0.0f));
    }

    /// <summary>
    /// Binds one row to one recipe. It looks up the saved CraftItem by ID or makes a new one that
    /// is not yet stored; OnClickedSubmit adds it later. It wires every button with either the
    /// CraftItem or the recipe entry as data, hides all state widgets, then shows the set for the
    /// item's state. Last, it sets wording that depends on the tag and the menu type.
    /// </summary>
    private void SetupItem(Transform ui, ViewableItem itemEntry)
    {
        ui.name = itemEntry["Display Name"];
        CraftItem craftItem = MainControlScript.Instance.craftItems.Where<CraftItem>(entry => entry.ID == itemEntry.ID).FirstOrDefault<CraftItem>();
        if (craftItem == null)
        {
            craftItem = new CraftItem();
            craftItem.ID = itemEntry.ID;
        }
        // Read below as a list of requirement entries, each with "ID", "Available", "Total" and
        // "Left" fields.
        List<SerializableSortedStrings> unlockData = UnlockItemHelper.GetUnlockData(itemEntry.ID);
        Transform itemToBeCrafted = ui.FindRecursive("ItemToBeCrafted");
        Transform stateComplete = ui.FindRecursive("uiStateCraftComplete");
        Transform stateInProgress = ui.FindRecursive("uiStateCraftInProgress");
        Transform stateNotStarted = ui.FindRecursive("uiStateNotStarted");
        Transform craftItemTemplate = ui.FindRecursive("CraftItemTemplate");
        ObmeliaBtn speedUpButton = ui.FindRecursive("ButtonSpeedUp").GetComponent<ObmeliaBtn>();
        ObmeliaBtn completeNowButton = ui.FindRecursive("ButtonCompleteNow").GetComponent<ObmeliaBtn>();
        ObmeliaBtn submitButton = ui.FindRecursive("SubmitButton").GetComponent<ObmeliaBtn>();
        ObmeliaBtn useOrRefuelButton = ui.FindRecursive("UseOrRefuelButton").GetComponent<ObmeliaBtn>();
        ObmeliaBtn itemButton = itemToBeCrafted.GetComponent<ObmeliaBtn>();
        TimerBarScript timerBar = ui.FindRecursive("Timerbar").GetComponent<TimerBarScript>();
        itemButton.data = (object)itemEntry;
        itemButton.OnClickCallback = new Action<ObmeliaBtn>(this.OnClickedItemInfo);
        speedUpButton.data = (object)craftItem;
        speedUpButton.OnClickCallback = new Action<ObmeliaBtn>(this.OnClickedSpeedUp);
        // Prices the complete-now button from the item's finishTime in hard currency.
        TimerSpeedUpMenu.Ref.SetupCompleteNowButton(completeNowButton.transform, craftItem.finishTime, MainControlScript.CurrencyTypes.HardCurrency);
        completeNowButton.OnClickCallback = (Action<ObmeliaBtn>)(completeBtn =>
        {
            // Escape must not close this menu while the speed-up menu is open over it; the close
            // callback restores the default through a zero-delay InvokeOBMELIA.
            this.closeOnGetEscapeKeyUp = false;
            TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(craftItem.finishTime, (Action<float>)(minutes =>
            {
                string[] metricDataLastCompleteNow = TimerSpeedUpMenu.Ref.GetLastCompleteNow_MetricData();
                Plugins.m.sendStoreRGA("Complete_Now", "Crafting;" + craftItem.data["Display Name"] + ";;;;;;0;" + (object)MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + (object)MainControlScript.Instance.PlayerLevel + ";Sink", metricDataLastCompleteNow[0], metricDataLastCompleteNow[1], metricDataLastCompleteNow[2]);
                // Rebuilds the rows after a completed purchase so this row shows the item's new
                // state.
                this.RefreshItems();
            }), (Action)(() => OBMELIA_Class_Extenders.InvokeOBMELIA((MonoBehaviour)this, 0.0f, (Action)(() => this.closeOnGetEscapeKeyUp = this.closeOnGetEscapeKeyUpDefault))), MainControlScript.CurrencyTypes.HardCurrency);
        });
        submitButton.data = (object)craftItem;
        submitButton.OnClickCallback = new Action<ObmeliaBtn>(this.OnClickedSubmit);
        useOrRefuelButton.data = (object)craftItem;
        useOrRefuelButton.OnClickCallback += new Action<ObmeliaBtn>(this.OnClickedCompleteStateContextualBtn);
        itemToBeCrafted.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(itemEntry), true);
        string displayName = itemEntry["Display Name"];
        // Everything starts hidden so that exactly one state branch below turns its own widgets
        // back on.
        stateNotStarted.SetActive(false);
        stateInProgress.SetActive(false);
        stateComplete.SetActive(false);
        submitButton.SetActive(false);
        speedUpButton.SetActive(false);
        useOrRefuelButton.SetActive(false);
        timerBar.SetActive(false);
        timerBar.inverseFillDirection = false;
        // A "Weapon" with no unlock data is shown as Complete; it skips the requirement list and
        // offers the use button.
        switch (itemEntry["Tag"])
        {
            case "Weapon":
                if (unlockData == null)
                {
                    craftItem.state = "Complete";
                    break;
                }
                break;
        }
        switch (craftItem.state)
        {
            case "Complete":
                stateComplete.SetActive(true);
                useOrRefuelButton.SetActive(true);
                break;
            case "InProgress":
                stateInProgress.SetActive(true);
                speedUpButton.SetActive(true);
                timerBar.SetActive(true);
                // The total duration is passed in seconds; for example a timerMinutes of 15 gives
                // 900.
                timerBar.SetupTimer(craftItem.finishTime, craftItem.timerMinutes * 60f);
                break;
            default:
                stateNotStarted.SetActive(true);
                // Any state other than Complete or InProgress lands here. One requirement icon is
                // made per entry, labelled "Available/Total", for example "3/5". Entries whose
                // item no longer exists log an error and get no icon.
                if (unlockData != null)
                {
                    craftItemTemplate.SetActive(true);
                    using (List<SerializableSortedStrings>.Enumerator enumerator = unlockData.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            SerializableSortedStrings current = enumerator.Current;
                            ViewableItem viewableItem = GenericEditor.GetItem(current["ID"]);
                            if (viewableItem)
                            {
                                Transform requiredItemUi = craftItemTemplate.CopyNGUI();
                                ObmeliaBtn requiredItemButton = requiredItemUi.GetComponent<ObmeliaBtn>();
                                requiredItemUi.FindRecursive("CraftItemText").SetText(string.Format("{0}/{1}", (object)current["Available"].Int(), (object)current["Total"].Int()));
                                requiredItemUi.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(viewableItem), true);
                                ToolHelper.SetRarityIcon(requiredItemUi.FindRecursive("RarityCircle"), viewableItem);
                                requiredItemButton.data = (object)viewableItem;
                                requiredItemButton.OnClickCallback = new Action<ObmeliaBtn>(this.OnClickedItemInfo);
                            }
                            else
                                UnityEngine.Debug.LogError((object)string.Format("Referenced item is missing (deleted tool data?), item is required for crafting {0}", (object)itemEntry["Display Name"]));
                        }
                    }
                    // Submit appears only when unlock data exists; with null data it stays hidden,
                    // so OnClickedSubmit always gets a non-null list from a shown button.
                    submitButton.SetActive(true);
                    // Submit is greyed and made unclickable unless every entry has Available >=
                    // Total. For example 3/5 disables it, while 5/5 and 7/5 hide its lock icon; an
                    // empty list counts as all met.
                    if (!Enumerable.All<SerializableSortedStrings>((IEnumerable<SerializableSortedStrings>)unlockData, (Func<SerializableSortedStrings, bool>)(entry => entry["Available"].Int() >= entry["Total"].Int())))
                    {
                        submitButton.clickable = false;
                        submitButton.enabled = false;
                        submitButton.GetComponent<UIImageButton>().enabled = false;
                        OBMELIA_Class_Extenders.SetColorUIRecursive((Component)submitButton, GameUtil.ColorDisabled, false);
                    }
                    else
                        submitButton.FindRecursive("Lock Icon").SetActive(false);
                }
                // The requirement template goes back to hidden, and its grid lays out the icon
                // copies made above.
                craftItemTemplate.SetActive(false);
                craftItemTemplate.parent.GetComponent<UIGrid>().repositionNow = true;
                break;
        }
        // For recipes, the button wording follows the menu type: Eat/Cook for Kitchen, Drink/Brew
        // for Potions, and Use/Submit otherwise. When collection bonuses from this recipe exist,
        // the in-progress panel turns into a bonus countdown. It shows the bonus names, hides
        // speed-up, and uses a "Time Left: " timer that fills the other way. This matches the
        // "BonusDuration" timer started when the recipe is consumed.
        switch (itemEntry["Tag"])
        {
            case "Recipe":
                string useText = "Use";
                string submitText = "Submit";
                if (this.menuType == "Kitchen")
                {
                    useText = "Eat";
                    submitText = "Cook";
                }
                else if (this.menuType == "Potions")
                {
                    useText = "Drink";
                    submitText = "Brew";
                }
                useOrRefuelButton.FindRecursive("Text").SetText(useText);
                submitButton.FindRecursive("Text").SetText(submitText);
                IEnumerable<CollectionBonus> collectionBonuses = MainControlScript.Instance.collectionBonuses.Where<CollectionBonus>(entry => entry.sourceItemId == itemEntry.ID);
                // Where returns a lazy sequence and never null, so the Count test is the one that
                // decides.
                if (collectionBonuses != null && collectionBonuses.Count<CollectionBonus>() > 0)
                {
                    UILabel uiLabel = stateInProgress.FindRecursive("DescCraftInProgress").label();
                    uiLabel.lineWidth = 535;
                    uiLabel.text = ToolHelper.GenerateSharedCollectionBonusName(itemEntry, false);
                    speedUpButton.SetActive(false);
                    timerBar.labelPrefix = "Time Left: ";
                    timerBar.inverseFillDirection = true;
                    // Leaving the switch here skips the Crafting/Cooking/Brewing text set below.
                    break;
                }
                string progressText = "Crafting";
                if (this.menuType == "Kitchen")
                    progressText = "Cooking";
                else if (this.menuType == "Potions")
                    progressText = "Brewing";
                stateInProgress.FindRecursive("DescCraftInProgress").SetText(progressText);
                ui.FindRecursive("CompleteLabel").SetText(ToolHelper.GenerateSharedCollectionBonusName(itemEntry, false));
                break;
        }
        // Name and description are set for every tag, after the state and tag branches.
        ui.FindRecursive("Name").SetText(displayName);
        ui.FindRecursive("Desc").SetText(itemEntry["Desc"]);
    }

    /// <summary>
    /// Writes the names of the non-null bonuses, joined with ",", into the label in one step; the
    /// iterator ends on its first MoveNext.
    /// </summary>
    private IEnumerator UpdateRecipeBonusTimeLeft(UILabel label, IEnumerable<CollectionBonus> collectionBonuses)
    {
        label.text = GameUtil.CombineStrings(",", collectionBonuses.Where<CollectionBonus>(entry => entry != null).Select<CollectionBonus, string>(entry => ToolHelper.GenerateCollectionBonusName(entry.data)).ToArray<string>());
        yield break;
    }

    /// <summary>
    /// Shared by the recipe icon and each requirement icon; both carry a ViewableItem as data. The
    /// locate menu gets a close callback that restores Escape handling, and an action that closes
    /// this menu and returns null, meaning no coroutine.
    /// </summary>
    private void OnClickedItemInfo(ObmeliaBtn btn)
    {
        ViewableItem itemToFindDataAbout = btn.data as ViewableItem;
        ItemLocateMenu.Ref.metricData_Task_Go = this.data["Display Name"] + ";" + itemToFindDataAbout["Display Name"];
        this.closeOnGetEscapeKeyUp = false;
        ItemLocateMenu.Ref.metricData_Buy_Item = "Crafting_Item";
        ItemLocateMenu.Ref.OpenMenu(itemToFindDataAbout, "Inventory", itemToFindDataAbout["Display Name"], (Action)(() => OBMELIA_Class_Extenders.InvokeOBMELIA((MonoBehaviour)this, 0.0f, (Action)(() => this.closeOnGetEscapeKeyUp = this.closeOnGetEscapeKeyUpDefault))), (Func<IEnumerator>)(() =>
        {
            this.CloseButton();
            return (IEnumerator)null;
        }));
    }

    /// <summary>
    /// For each requirement, it tries to put its "Left" count toward the unlock. The timer starts
    /// only if every call succeeds. Example: with two requirements where the first succeeds and the
    /// second fails, no timer starts. The rows still rebuild, because the first call changed
    /// counts.
    /// </summary>
    private void OnClickedSubmit(ObmeliaBtn btn)
    {
        CraftItem craftItem = btn.data as CraftItem;
        List<SerializableSortedStrings> unlockData = UnlockItemHelper.GetUnlockData(craftItem.ID);
        bool allUsed = true;
        bool mDataChanged = false;
        foreach (SerializableSortedStrings serializableSortedStrings in unlockData)
        {
            if (!UnlockItemHelper.UseItemTowardsUnlock(craftItem.ID, serializableSortedStrings["ID"], serializableSortedStrings["Left"].Int()))
                allUsed = false;
            else
                mDataChanged = true;
        }
        if (allUsed)
        {
            // Starts the "Unlock" timer for the recipe's "Minutes to Complete", stores the item if
            // it is new and saves the game.
            craftItem.StartTimer("Unlock", craftItem.data["Minutes to Complete"].Float());
            // A new CraftItem made in SetupItem is not in the list yet; an existing one is left
            // alone so it is not added twice.
            if (!MainControlScript.Instance.craftItems.Contains(craftItem))
                MainControlScript.Instance.craftItems.Add(craftItem);
            MainControlScript.Save();
            Plugins.m.LogMetricGPC2("Item_Engage", "Craft", this.data["Display Name"], craftItem.data["Display Name"], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, MainControlScript.Instance.PlayerLevel.ToString(), string.Empty);
        }
        if (mDataChanged)
            this.RefreshItems();
    }

    /// <summary>
    /// Same pattern as the complete-now button: Escape is blocked while the speed-up menu is open,
    /// and after a speed-up the metric is sent and the rows rebuilt. A free speed-up is logged as
    /// "Free_SpeedUp" and a paid one by the last speed-up's name.
    /// </summary>
    private void OnClickedSpeedUp(ObmeliaBtn btn)
    {
        CraftItem itemEntry = btn.data as CraftItem;
        this.closeOnGetEscapeKeyUp = false;
        TimerSpeedUpMenu.Ref.OpenMenu(itemEntry.finishTime, (Action<float, bool>)((minutes, isFree) =>
        {
            string metricData = "Crafting;" + itemEntry.data["Display Name"] + ";" + (isFree ? "Free_SpeedUp" : TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"]) + ";;;;;;;" + (object)MainControlScript.Instance.PlayerLevel + ";";
            Plugins.m.sendRGA("Use_Speed_Up", metricData);
            this.RefreshItems();
        }), (Action)(() => OBMELIA_Class_Extenders.InvokeOBMELIA((MonoBehaviour)this, 0.0f, (Action)(() => this.closeOnGetEscapeKeyUp = this.closeOnGetEscapeKeyUpDefault))));
    }

    /// <summary>
    /// Same flow as OnClickedSpeedUp, for a TaskData carried in the button data; metrics go through
    /// TasksMenuScript.
    /// </summary>
    private void OnClickedSpeedUpVehiclesTask(ObmeliaBtn btn)
    {
        TaskData task = btn.data as TaskData;
        this.closeOnGetEscapeKeyUp = false;
        TimerSpeedUpMenu.Ref.OpenMenu(task.finishTime, (Action<float, bool>)((minutes, isFree) =>
        {
            TasksMenuScript.LogMetricTimerSpeedUp(task, false, isFree);
            this.RefreshItems();
        }), (Action)(() => OBMELIA_Class_Extenders.InvokeOBMELIA((MonoBehaviour)this, 0.0f, (Action)(() => this.closeOnGetEscapeKeyUp = this.closeOnGetEscapeKeyUpDefault))));
    }

    /// <summary>
    /// Dispatches the Complete-state button by the item's "Tag". "Duck Call" buys a new craft after
    /// a confirmation popup. "Recipe" is consumed into collection bonuses. "Vehicle" is refuelled
    /// once, for a price. Any other tag only logs an error.
    /// </summary>
    private void OnClickedCompleteStateContextualBtn(ObmeliaBtn btn)
    {
        CraftItem itemEntry = btn.data as CraftItem;
        switch (itemEntry.data["Tag"])
        {
            case "Duck Call":
            {
                // Cost, currency and affordability are read once here; the popup callback captures
                // them.
                int cost = ToolHelper.GetItemCost(itemEntry.data, 1);
                MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(itemEntry.data);
                string iconPath = ToolHelper.GetCurrencyIconNameFromCurrencyType(currencyType, true);
                bool canAfford = MainControlScript.Instance.CheckCurrency(cost, currencyType);
                Popup.Open("CraftingMenu-Confirmation", (Action<Transform>)(obj =>
                {
                    string text = string.Empty;
                    ObmeliaBtn component = obj.FindRecursive("ConfirmPurchase").GetComponent<ObmeliaBtn>();
                    obj.FindRecursive("Cost").SetText(cost.ToString());
                    if (canAfford)
                    {
                        text = string.Format("Craft {0}?", (object)itemEntry.data["Display Name"]);
                        component.clickable = true;
                        OBMELIA_Class_Extenders.SetColorUIRecursive((Component)component, Color.white, false);
                        component.OnClickCallback = (Action<ObmeliaBtn>)(BtnConfirm =>
                        {
                            // The timer starts and the rows rebuild only when the currency
                            // deduction succeeds; the popup closes in either case.
                            if (MainControlScript.Instance.AdjustCurrency(-cost, currencyType))
                            {
                                if (CheatsUI.m != null && CheatsUI.m.settings != null && CheatsUI.m.settings.debugDecorationPurchase)
                                    UnityEngine.Debug.Log((object)string.Format("{0}\t[CraftingMenu-Confirmation] {1}", (object)Time.realtimeSinceStartup, (object)(itemEntry.data != null ? itemEntry.data.ToString() : "null")), (UnityEngine.Object)this);
                                itemEntry.StartTimer("CraftNew", itemEntry.data["Minutes to Complete"].Float());
                                this.RefreshItems();
                            }
                            Popup.Close();
                        });
                        // With hard currency and the spend-confirm option off, the confirm action
                        // runs at once with a null button, which it ignores, and the popup closes
                        // before its text is set.
                        if (currencyType == MainControlScript.CurrencyTypes.HardCurrency && !Client.GetBool("Options_HardCurrencySpendConfirm"))
                        {
                            component.OnClickCallback((ObmeliaBtn)null);
                            return;
                        }
                    }
                    else
                    {
                        // When the player can't afford it, the confirm button is disabled, a
                        // notice shows and the store opens on that currency's tab.
                        text = string.Format("You do not have enough {0} to craft {1}!", (object)ToolHelper.GetCurrencyName(2, currencyType), (object)itemEntry.data["Display Name"]);
                        component.clickable = false;
                        OBMELIA_Class_Extenders.SetColorUIRecursive((Component)component, GameUtil.ColorDisabled, false);
                        if (MainControlScript.parkSceneController != null)
                        {
                            MainControlScript.parkSceneController.NoticeMenu.SetMessage(currencyType, 3f, (string)null);
                            MainControlScript.parkSceneController.StoreMenu.CloseAllOtherMenusAndOpenCurrencyTab(currencyType);
                        }
                    }
                    obj.FindRecursive("Desc").SetText(text);
                    obj.FindRecursive("CurrencyIcon").SetIconKeepSizePreserveRatio(iconPath, true);
                    obj.FindRecursive("Sales Icons").SetActive(false);
                }), (Action<Transform>)(obj => OBMELIA_Class_Extenders.InvokeOBMELIA((MonoBehaviour)this, 0.0f, (Action)(() => this.closeOnGetEscapeKeyUp = this.closeOnGetEscapeKeyUpDefault))));
                break;
            }
            case "Recipe":
                // Each entry of this recipe's bonus group points, through "Pointer", to a bonus
                // item. One CollectionBonus is added per valid entry, ending "Duration Minutes"
                // from now, and the recipe's timer runs for the longest duration. Example:
                // durations 30 and 60 give bonuses ending in 30 and 60 minutes, and a 60-minute
                // timer.
                List<ViewableItem> group = GenericEditor.GetGroup("Group_CollectionBonuses_" + itemEntry.ID);
                if (group != null)
                {
                    float longestDuration = 0.0f;
                    foreach (ViewableItem viewableItem in group)
                    {
                        ViewableItem item = GenericEditor.GetItem(viewableItem["Pointer"]);
                        if (item == null)
                            UnityEngine.Debug.LogError((object)("Missing item pointer on collection bonus " + viewableItem.Name));
                        else
                        {
                            longestDuration = Mathf.Max(item["Duration Minutes"].Float(), longestDuration);
                            CollectionBonus collectionBonus = new CollectionBonus() { toolId = item.ID, sourceItemId = itemEntry.ID, finishTime = InternetChecker.dateTimeNow.AddMinutes(item["Duration Minutes"].Float()) };
                            if (CheatsUI.m != null && CheatsUI.m.quickTimers)
                                collectionBonus.finishTime = InternetChecker.dateTimeNow.AddSeconds(2.0);
                            MainControlScript.Instance.collectionBonuses.Add(collectionBonus);
                        }
                    }
                    itemEntry.StartTimer("BonusDuration", longestDuration);
                    this.RefreshItems();
                }
                // The metric and OnConsumedRecipe fire even when the bonus group is null.
                Plugins.m.LogMetricGPC2("Item_Engage", "Consumed", this.data["Display Name"], itemEntry.data["Display Name"], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, MainControlScript.Instance.PlayerLevel.ToString(), string.Empty);
                if (this.OnConsumedRecipe != null)
                    this.OnConsumedRecipe(itemEntry);
                break;
            case "Vehicle":
            {
                // An already-fuelled vehicle only rebuilds the rows, with no popup and no charge.
                if (Client.GetBool("Fueled_" + itemEntry.ID))
                {
                    this.RefreshItems();
                    break;
                }
                int cost = 0;
                MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
                string iconPath = "Icons/Items/icon-coins";
                // A positive hard-currency refuel cost takes priority; otherwise the soft cost
                // applies and is clamped to at least 0. Example: hard 0 and soft 50 charge 50 soft
                // currency; hard 5 charges 5 hard currency whatever the soft cost is.
                if (itemEntry.data["Refuel Hard Currency Cost"].Int() > 0)
                {
                    cost = itemEntry.data["Refuel Hard Currency Cost"].Int();
                    currencyType = MainControlScript.CurrencyTypes.HardCurrency;
                    iconPath = "Icons/Items/icon-keys";
                }
                else
                {
                    cost = itemEntry.data["Refuel Soft Currency Cost"].Int();
                }
                if (cost < 0)
                    cost = 0;
                bool canAfford = MainControlScript.Instance.CheckCurrency(cost, currencyType);
                this.closeOnGetEscapeKeyUp = false;
                Popup.Open("CraftingMenu-Confirmation", (Action<Transform>)(obj =>
                {
                    string text = string.Empty;
                    ObmeliaBtn component = obj.FindRecursive("ConfirmPurchase").GetComponent<ObmeliaBtn>();
                    obj.FindRecursive("Cost").SetText(cost.ToString());
                    if (canAfford)
                    {
                        text = string.Format("Refuel {0}?", (object)itemEntry.data["Display Name"]);
                        component.clickable = true;
                        OBMELIA_Class_Extenders.SetColorUIRecursive((Component)component, Color.white, false);
                        component.OnClickCallback = (Action<ObmeliaBtn>)(BtnConfirm =>
                        {
                            if (MainControlScript.Instance.AdjustCurrency(-cost, currencyType))
                            {
                                if (CheatsUI.m != null && CheatsUI.m.settings != null && CheatsUI.m.settings.debugDecorationPurchase)
                                    UnityEngine.Debug.Log((object)string.Format("{0}\t[CraftingMenu-Confirmation] {1}", (object)Time.realtimeSinceStartup, (object)(itemEntry.data != null ? itemEntry.data.ToString() : "null")), (UnityEngine.Object)this);
                                // This stored flag is what the check at the top of this case
                                // reads, so each vehicle is charged only once.
                                Client.SetBool("Fueled_" + itemEntry.ID, true);
                                this.RefreshItems();
                            }
                            Popup.Close();
                        });
                    }
                    else
                    {
                        text = string.Format("You do not have enough {0} to refuel {1}!", (object)ToolHelper.GetCurrencyName(2, currencyType), (object)itemEntry.data["Display Name"]);
                        component.clickable = false;
                        OBMELIA_Class_Extenders.SetColorUIRecursive((Component)component, GameUtil.ColorDisabled, false);
                    }
                    obj.FindRecursive("Desc").SetText(text);
                    obj.FindRecursive("CurrencyIcon").SetIconKeepSizePreserveRatio(iconPath, true);
                    obj.FindRecursive("Sales Icons").SetActive(false);
                }), (Action<Transform>)(obj => OBMELIA_Class_Extenders.InvokeOBMELIA((MonoBehaviour)this, 0.0f, (Action)(() => this.closeOnGetEscapeKeyUp = this.closeOnGetEscapeKeyUpDefault))));
                break;
            }
            default:
                UnityEngine.Debug.LogError((object)("OnClickedRefuelOrUse should not have been called, craft item data:\n" + (object)itemEntry.data));
                break;
        }
    }

    /// <summary>
    /// Runs only while the menu is open, and rebuilds only if the finished task's tool has a
    /// non-empty vehicle prerequisite group. For a toolId of T1 the group name is
    /// "Group_PrereqsVehicle_T1".
    /// </summary>
    private void OnTaskFinished(TaskData task)
    {
        if (!this.isOpen)
            return;
        List<ViewableItem> group = GenericEditor.GetGroup(string.Format("{0}{1}_{2}", (object)"Group_Prereqs", (object)"Vehicle", (object)task.toolId));
        if (group == null || group.Count <= 0)
            return;
        this.RefreshItems();
    }

    /// <summary>
    /// While the menu is open, any inventory change rebuilds the rows so the requirement counts and
    /// Submit state stay current.
    /// </summary>
    private void OnItemQuantityChanged(string id, int amount)
    {
        if (!this.isOpen)
            return;
        this.RefreshItems();
    }
}
