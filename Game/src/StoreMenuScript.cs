/*
 * Runs the in-game store menu: it builds a scrolling grid of item cards for one category at a time
 * from editor data groups and acts on taps. A tap places a bought building or decoration, unlocks
 * an event character, or starts an in-app purchase whose callbacks grant currency packs. Every
 * opening path (the OpenMenu overloads, CurrencyButton, CloseAllOtherMenusAndOpenCurrencyTab)
 * refuses to open while another tracked menu root is active, then routes into a category handler
 * that sets currentCategory and calls SetupItems. SetupItems takes its filtered, ordered list from
 * GetCategoreyItemsToDisplay, which reads the shared fields mCurrentEventCurrencyID,
 * latestRedeemableItemID and firstItemInList. Level-up, redeem-quantity and connectivity events
 * keep the new-item indicators and the offline message current, and the static cachedCategory and
 * scrollValue let one opening resume where the last left off when useCached is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RGPlugins;
using RGPlugins.Utilities;
using System.Linq;
using RGAdWaterfall;

public class StoreMenuScript : MenuScript
{
    /// <summary>
    /// Shown in NotificationText both when the currency tab is built offline and when the
    /// connection drops while that tab is open.
    /// </summary>
    private const string offlineErrorMessage = "You are offline.\nPlease connect to a network to access the store.";

	/// <summary>
	/// Added to an info button's position in OnClickedInfoButton after scaling by the UIRoot scale;
	/// its x is negated when the button sits right of the origin, so the popup opens toward the
	/// screen centre.
	/// </summary>
	public Vector2 infoPopupOffset;

	public UIDraggablePanel ScrollParent;
	private Vector3 ScrollParentOrgPos;
	/// <summary>
	/// Cloned once per displayed item. It is switched on only while SetupItems makes copies, so the
	/// clones start active, and its parent holds the UIGrid that lays them out.
	/// </summary>
	public GameObject ItemTemplate;
	public Transform IndicatorNewItem;
	public UILabel CategoryText;
	public UILabel NotificationText;
	public UILabel EventCurrencyOwned;
	public Transform EventCurrencyOwnedIcon;
	private float PanelOrgXCenter;
    /// <summary>
    /// Set by OpenMenu(string) so that item is moved to the head of the list in
    /// GetCategoreyItemsToDisplay; cleared in CloseButton.
    /// </summary>
    private ViewableItem firstItemInList;

	/// <summary>
	/// Found by name in Start and hidden again by both its close button and its dimmer.
	/// </summary>
	private Transform BuildingInfo;// Tooltip
    /// <summary>
    /// Set when an item's redeemable quantity rises; while that item is still redeemable, sorting
    /// puts it ahead of the other redeemable items. Reset to empty on close.
    /// </summary>
    private string latestRedeemableItemID;


    internal UIGrid itemGrid;
    /// <summary>
    /// Set when the currency tab is shown offline; OnInternetConnectionEstablished consumes it once
    /// to rebuild the tab.
    /// </summary>
    private bool waitingForInternetConnection;

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static StoreMenuScript Ref = null;

    public enum StoreCategories
    {
        charBuildings, buildings, decorations, currency
    }

    [Serializable]
    public class StoreTabData
    {
        public StoreCategories category;
        public GameObject tabObject;

        /// <summary>
        /// Toggles the child named SelectionIndicator; a tab without that child is left untouched.
        /// </summary>
        public void EnableSelection( bool inEnable )
        {
            Transform selectionIndiator = OBMELIA_Class_Extenders.FindChild( tabObject, "SelectionIndicator" );
            if ( selectionIndiator != null )
            {
                selectionIndiator.gameObject.SetActive( inEnable );
            }
        }
    }

    /// <summary>
    /// Read by SetupItems, the IAP code and the connectivity handlers to know which tab is showing;
    /// every category handler sets it before rebuilding.
    /// </summary>
    public StoreCategories currentCategory = StoreCategories.buildings;
    /// <summary>
    /// Card objects made by SetupItems, destroyed and cleared on every rebuild and when the
    /// connection fails on the currency tab.
    /// </summary>
    private List<UnityEngine.GameObject> uiItems = new List<UnityEngine.GameObject>();

    /// <summary>
    /// Data records for the cards, in the same order as uiItems; cleared at each rebuild.
    /// </summary>
    public List<StoreItemData> storeItems = new List<StoreItemData>();
    /// <summary>
    /// Reward entries cloned into the info popup, destroyed each time the popup opens again.
    /// </summary>
    private List<Transform> infoDropChanceItems = new List<Transform>();
    /// <summary>
    /// One indicator per category, filled in Start from children named "NewItemIndicator_" plus the
    /// enum value's name, so every enum value needs a matching child.
    /// </summary>
    private Dictionary<StoreCategories, Transform> newItemIndicators = new Dictionary<StoreCategories, Transform>();

    public StoreTabData[] storeTabData;
    [SerializeField] private GameObject categoryButtonsNormal;
    [SerializeField] private GameObject categoryButtonsEvent;
    
    /// <summary>
    /// Null or empty means the normal store; a non-empty value switches to event mode, where only
    /// items priced in that currency are listed. GetCategoreyItemsToDisplay turns null into empty.
    /// </summary>
    internal string mCurrentEventCurrencyID;

    /// <summary>
    /// Set by ItemButton when a decoration-tagged item is placed.
    /// </summary>
    private StoreItemData lastDecorationItemBought;

    public StoreItemData LastBoughtDecor
    {
        get
        {
            return lastDecorationItemBought;
        }

        set
        {
            lastDecorationItemBought = value;
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance. It keeps the tab last used during a cached
    /// opening, and OpenMenu uses it instead of the requested tab while useCached is true.
    /// </summary>
    static private StoreCategories cachedCategory = StoreCategories.charBuildings;
    /// <summary>
    /// Scroll position stored by CloseButton during a cached opening and restored at the end of
    /// SetupItems.
    /// </summary>
    static private float scrollValue = 0;
    /// <summary>
    /// Turns on the category and scroll caching above. CloseButton resets it to false, so it lasts
    /// for a single opening.
    /// </summary>
    public bool useCached = false;

    /// <summary>
    /// True while CloseAllOtherMenusAndOpenCurrencyTab waits for the other menus to close.
    /// </summary>
    internal bool tryingToOpenMenu;

    /// <summary>
    /// Resumes a purchase recorded in PlayerPrefs: the verify and real flags are stored as ints
    /// where 1 means true, and only currency is granted on this path.
    /// </summary>
    private void Awake()
    {
        Ref = this;
        if ( PlayerPrefs.HasKey("ResumePurchaseID") )
        {
            PurchaseSuccessResume( PlayerPrefs.GetString( "ResumePurchaseID" ),
                                    PlayerPrefs.GetInt( "ResumePurchaseVerify" ) == 1 ? true : false,
                                    PlayerPrefs.GetInt( "ResumePurchaseReal" ) == 1 ? true : false );

        }
        // The record is deleted and saved straight after the resume, so the same record is not
        // granted again on the next start.
        PlayerPrefs.DeleteKey("ResumePurchaseID");
        PlayerPrefs.Save();
    }

    protected override void Start()
    {
		// Caches the grid under the template and sets up the indicators before base.Start runs.
		ScrollParentOrgPos = ScrollParent.gameObject.transform.localPosition;
		itemGrid = ItemTemplate.transform.parent.GetComponent<UIGrid>();

        // Looks up one indicator per enum value and starts each one hidden.
        foreach ( StoreCategories category in System.Enum.GetValues( typeof( StoreCategories ) ) )
        {
            Transform t = transform.FindRecursive( "NewItemIndicator_" + category );
            newItemIndicators.Add( category, t );
            t.SetActive( false );
        }

        base.Start();

		// Both the close button and the dimmer only hide the info popup; it also starts hidden.
		BuildingInfo = transform.FindRecursive("BuildingInfo");
		ObmeliaBtn obmelia = BuildingInfo.FindRecursive("CloseInfoButton").GetComponent<ObmeliaBtn>();
		obmelia.OnClickCallback = delegate(ObmeliaBtn btn) {
			BuildingInfo.SetActive(false);
		};
		obmelia = BuildingInfo.FindRecursive("Dimmer").GetComponent<ObmeliaBtn>();
		obmelia.OnClickCallback = delegate(ObmeliaBtn btn) {
			BuildingInfo.SetActive(false);
		};
		BuildingInfo.SetActive(false);

		IndicatorNewItem.SetActive(false);

		// These are static events, so OnDestroy removes the same four handlers; otherwise they
		// would keep being called on a destroyed instance.
		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
		Inventory.OnItemRedeemQuantityChanged += OnItemRedeemQuantityChanged;
        InternetChecker.OnConnectionEstablishedCallback += OnInternetConnectionEstablished;
        InternetChecker.OnConnectionFailedCallback += OnInternetConnectionFailed;

		// Hide 3D Camera
		transform.Find("StoreCamera").SetActive(false);
    }

	private void OnDestroy()
	{
		MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
		Inventory.OnItemRedeemQuantityChanged -= OnItemRedeemQuantityChanged;
        InternetChecker.OnConnectionEstablishedCallback -= OnInternetConnectionEstablished;
        InternetChecker.OnConnectionFailedCallback -= OnInternetConnectionFailed;
    }

    /// <summary>
    /// Each category handler follows the same steps: set the category, record it for caching,
    /// rebuild the cards, then send an analytics event whose semicolon-separated fields end with
    /// the player level.
    /// </summary>
    private void BuildingsButton()
    {
        currentCategory = StoreCategories.buildings;
        if (useCached)
            cachedCategory = currentCategory;

        SetupItems();

        Plugins.m.sendRGA( "Items_Tapped", "Buildings;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";" );
    }

    private void CharBuildingsButton()
    {
        currentCategory = StoreCategories.charBuildings;
        if (useCached)
            cachedCategory = currentCategory;
        
        SetupItems();

        Plugins.m.sendRGA( "Items_Tapped", "Characters;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";" );
	}

    private void DecorationsButton()
    {
        currentCategory = StoreCategories.decorations;
        if (useCached)
            cachedCategory = currentCategory;

        SetupItems();

        Plugins.m.sendRGA("Items_Tapped", "Decorations;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
    }

	/// <summary>
	/// Only hard and soft currency are accepted. Every open menu whose root is in MenuRootsToCheck
	/// is closed, popups are closed, and a coroutine then waits until no other root is active
	/// before showing the currency tab.
	/// </summary>
	public void CloseAllOtherMenusAndOpenCurrencyTab( MainControlScript.CurrencyTypes curType )
	{
		if ( curType != MainControlScript.CurrencyTypes.HardCurrency && curType != MainControlScript.CurrencyTypes.SoftCurrency )
		{
			return;
		}

		// Menus are matched to tracked roots by comparing their menuRoot; a root with no matching
		// MenuScript is skipped.
		MenuScript[] allMenus = FindObjectsOfType<MenuScript>();
		if ( MainControlScript.parkSceneController )
		{
			foreach ( GameObject menu in MainControlScript.parkSceneController.MenuRootsToCheck )
			{
				MenuScript ms = allMenus.FirstOrDefault( entry => entry.menuRoot == menu );
				if ( ms && ms.isOpen )
				{
					ms.CloseButton();
				}
			}
		}

		Popup.CloseAll( "CloseButton" );

		// Stays true until the wait coroutine finishes and CurrencyButton runs in the callback.
		tryingToOpenMenu = true;
		StartCoroutine( GameUtil.OnWaitForRoutine( StartCoroutine( WaitForNoMenusOpenCR() ), () => {
			tryingToOpenMenu = false;
			CurrencyButton( curType );
		}) );
	}

	/// <summary>
	/// Yields one frame at a time while any non-null tracked root other than this menu's own is
	/// active; it ends at once when there is no park scene controller.
	/// </summary>
	private IEnumerator WaitForNoMenusOpenCR()
	{
		while ( MainControlScript.parkSceneController != null
					&& MainControlScript.parkSceneController.MenuRootsToCheck.Any( entry => entry && entry != menuRoot && entry.activeInHierarchy ) )
		{
			yield return 0;
		}
	}

	private void HardCurrencyButton()
	{
		CurrencyButton( MainControlScript.CurrencyTypes.HardCurrency );

		Plugins.m.sendRGA("Home", "Premium_Currency;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
	}

	private void SoftCurrencyButton()
	{
		CurrencyButton( MainControlScript.CurrencyTypes.SoftCurrency );

		Plugins.m.sendRGA("Home", "Grind_Currency;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
	}

    private void ZombieCurrencyButton()
    {
        CurrencyButton( MainControlScript.CurrencyTypes.Zombie );
    }

    /// <summary>
    /// Highlights only the currency tab, then shows the hard-currency view; OpenMenu uses this when
    /// the currency tab is requested.
    /// </summary>
    private void CurrencyButton()
    {
        for (int i = 0; i < storeTabData.Length; i++)
        {
            storeTabData[i].EnableSelection(storeTabData[i].category == StoreCategories.currency ? true : false);
        }
        CurrencyButton( MainControlScript.CurrencyTypes.HardCurrency );
    }

    /// <summary>
    /// When the store is closed, it requests the ad for this currency and then gives up if another
    /// tracked menu is open. When the store is already open, both steps are skipped and it goes
    /// straight to activation.
    /// </summary>
    private void CurrencyButton(MainControlScript.CurrencyTypes curType)
    {
        if (!menuRoot.activeInHierarchy)
        {
            ShowAds( curType );
        }

        if ( !menuRoot.activeInHierarchy )
		{
			foreach ( GameObject g in MainControlScript.parkSceneController.MenuRootsToCheck )
			{
				if ( !g )
				{
					continue;
				}

				if ( g != menuRoot && g.activeInHierarchy )
				{
					return;
				}
			}
		}
        
        CurrencyButtonActivate( curType );
    }

    /// <summary>
    /// Has no effect for any type other than hard or soft currency. It opens the menu if needed,
    /// rebuilds the currency tab and then positions the scroll bar.
    /// </summary>
    public void CurrencyButtonActivate( MainControlScript.CurrencyTypes curType )
    {
        if (curType != MainControlScript.CurrencyTypes.HardCurrency && curType != MainControlScript.CurrencyTypes.SoftCurrency)
        {
            return;
        }
        
        if ( !menuRoot.activeInHierarchy )
        {
            base.OpenMenu();
        }

        currentCategory = StoreCategories.currency;
        if (useCached)
            cachedCategory = currentCategory;
        SetupItems();

        Plugins.m.sendRGA( "Items_Tapped", "Currency;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";" );

		string curTypeToCompare = "Hard Currency";
		if ( curType == MainControlScript.CurrencyTypes.SoftCurrency )
		{
			curTypeToCompare = "Soft Currency";
		}
		// Without caching, hard currency scrolls to the start (0) and soft currency to 0.65 of the
		// scroll range. With caching, the position restored by SetupItems is kept.
		if ( !useCached )
		{
			ScrollParent.horizontalScrollBar.scrollValue = ( curTypeToCompare == "Hard Currency" ) ? 0.0f : 0.65f;
		}
    }

    /// <summary>
    /// Rebuilds every card for currentCategory. It first marks the active tab, tears down the old
    /// cards and switches the header between event and normal mode. It then builds one card per
    /// listed item with its price, lock label, build limit and free count, and finally lays out the
    /// grid.
    /// </summary>
    private void SetupItems()
    {

        for (int i = 0; i < storeTabData.Length; i++)
        {
            storeTabData[i].EnableSelection(storeTabData[i].category == currentCategory ? true : false);
        }

		// Destroy is deferred to the end of the frame, so each card is also deactivated to stop it
		// showing next to the new ones during that frame.
		foreach (var item in uiItems)
		{
			item.SetActive(false);
			Destroy(item);
		}

		uiItems.Clear();

        // In event mode the owned-amount label and the currency icon are shown and the event set
        // of category buttons replaces the normal set; otherwise the reverse applies.
        if (!string.IsNullOrEmpty(mCurrentEventCurrencyID))
        {
            EventCurrencyOwned.gameObject.SetActive(true);
            EventCurrencyOwnedIcon.gameObject.SetActive(true);
            UpdateEventCurrencyAmountDisplay();
            EventCurrencyOwnedIcon.SetIconKeepSizePreserveRatio(
                ToolHelper.GetCurrencyIconNameFromCurrencyType(mCurrentEventCurrencyID, true), true);
            categoryButtonsEvent.SetActive(true);
            categoryButtonsNormal.SetActive(false);
        }
        else
        {
            EventCurrencyOwned.gameObject.SetActive(false);
            EventCurrencyOwnedIcon.gameObject.SetActive(false);
            categoryButtonsEvent.SetActive(false);
            categoryButtonsNormal.SetActive(true);
        }

        int count = 0;
        storeItems.Clear();

        // The indicator for the tab now being viewed is cleared, because its items are on screen.
        newItemIndicators[currentCategory].SetActive(false);

		GameObject newObject;
        // An empty list shows "No Items Available"; the currency case below can replace that text
        // with the offline message.
        List<ViewableItem> itemsToDisplay = GetCategoreyItemsToDisplay(currentCategory);
        if (itemsToDisplay.Count != 0)
            NotificationText.gameObject.SetActive(false);
        else
        {
            NotificationText.gameObject.SetActive(true);
            NotificationText.text = "No Items Available";
        }
        switch (currentCategory)
        {
            case StoreCategories.charBuildings:
				CategoryText.text = "Characters";
				break;
            case StoreCategories.buildings:
				CategoryText.text = "Buildings";
                break;
            case StoreCategories.currency:
				CategoryText.text = "Currency";
                // Offline, the currency list is emptied so no purchase cards are built, and the
                // flag makes the connection handler rebuild once the connection returns.
                if (!InternetChecker.m.hasInternet)
                {
                    NotificationText.gameObject.SetActive(true);
                    NotificationText.text = offlineErrorMessage;
                    waitingForInternetConnection = true;
                    itemsToDisplay.Clear();
                }
                break;
            case StoreCategories.decorations:
				CategoryText.text = "Decorations";
                break;
        }

		// The template is active only during cloning and hidden again after the loop.
		ItemTemplate.SetActive(true);
		foreach (ViewableItem item in itemsToDisplay)
        {
            // A starter pack is skipped once the player owns the concession whose ID is
            // TheHTStageId. Otherwise its amount is taken from the remote variable and its store
            // ID is written into the item's properties.
            if(item.Name.Contains("Starter Pack")) {
                bool cd = MainControlScript.Instance.concessionDatas.Any(a=>a.toolId==Plugins.m.TheHTStageId);
                if (!cd)
                {
                    item.Properties["Amount Given"] = "" + PluginsManager.GetVariableValue<int>("starter_pack_currency");
                    item.Properties["IAP ID Google"] = "com.seldetro.hoteltran2.starterpack01a";
                }
                else {
                    continue;
                }
            }
            else if (item.Name.Contains("Booster Pack"))
            {
                // A booster pack is shown only when the TheHTStageId concession is owned and the
                // TheCantinaId concession is not, and then gets the same property overrides.
                bool cd = MainControlScript.Instance.concessionDatas.Any(a => a.toolId == Plugins.m.TheHTStageId);
                if (cd)
                {
                    cd = MainControlScript.Instance.concessionDatas.Any(a => a.toolId == Plugins.m.TheCantinaId);
                    if(!cd) {
                        item.Properties["Amount Given"] = "" + PluginsManager.GetVariableValue<int>("booster_pack_currency");
                        item.Properties["IAP ID Google"] = "com.seldetro.hoteltran2.boosterpack01a";
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }
            }

            StoreItemData itemData = new StoreItemData();

            // Each card is a copy of the template, and the same object is stored in both uiItems
            // and the StoreItemData record.
            newObject = ItemTemplate.transform.CopyNGUI().gameObject;
            itemData.sceneObject = newObject;

            uiItems.Add(newObject);
            storeItems.Add(itemData);

			itemData.ToolId = item.UniqueID;
			itemData.data = item;

            itemData.DisplayName = item.GetProp("Display Name");

            RGPricingToolImplementation.ApplyUiStickers(item.Properties, newObject.FindRecursive("Sales Icons"));

            // The info button carries the raw ViewableItem, while the card button further down
            // carries the StoreItemData.
            ObmeliaBtn obmeliaBtnTemp = newObject.FindRecursive("InfoButton").GetComponent<ObmeliaBtn>();
            obmeliaBtnTemp.data = item;
            obmeliaBtnTemp.OnClickCallback = OnClickedInfoButton;

            // A non-empty value marks a real-money item; that later replaces the displayed cost
            // with the store price and routes taps to DoIapTransaction.
            itemData.IAPID = item.GetProp("IAP ID Google");

			// The store cheat flag sets the required level to 0, so nothing shows as level-locked.
			int levelUnlocked = item.GetPropInt("Level Unlocked");
			// debug level check
			if ( CheatsUI.m && CheatsUI.m.ignorePlayerLevelInStore )
			{
				levelUnlocked = 0;
			}

            string lblText = string.Empty;
            // Only the two building categories get a build-cap group, named
            // "Group_PlayerLevelToBuildCap_" plus the item ID; without a group the build limit
            // label is hidden.
            List<ViewableItem> buildersToCheckAgainst = null;
			switch ( currentCategory )
			{
				case StoreCategories.charBuildings:
                case StoreCategories.buildings:
					buildersToCheckAgainst = GenericEditor.GetGroup("Group_PlayerLevelToBuildCap_" + item.ID);
					break;

				case StoreCategories.currency:
					break;

				case StoreCategories.decorations:
					break;
			}

			// Example: with "Level Unlocked" at 12 and the player at 10, unlocked becomes 12 and
			// the label reads "Unlocks at Level 12". The cost and currency type keep their
			// defaults in this case.
			if ( levelUnlocked > MainControlScript.Instance.PlayerLevel )
			{
				itemData.unlocked = levelUnlocked;
				lblText = "Unlocks at Level " + levelUnlocked;
				newObject.FindRecursive("Build Limit").SetActive(false);
			}
			else
			{
				itemData.unlocked = 0;

				itemData.costCurrencyType = item.GetCurrencyType();

				itemData.cost = item.GetItemCost();

				if ( buildersToCheckAgainst != null )
				{
					SerializableSortedStrings data = ParkSceneScript.m.GetBuildLimitData( item, buildersToCheckAgainst );

					// Shows count over limit, for example "3/5". Once the count reaches the limit,
					// the label names the next level that raises the cap, or reads "Limit reached"
					// when none is given.
					newObject.FindRecursive("Build Limit").SetText( string.Format( "{0}/{1}", data["Count"].Int(), data["Limit"].Int() ) );

					if ( data["Count"].Int() >= data["Limit"].Int() )
					{
						if ( !string.IsNullOrEmpty( data["Next Level to Unlock More"] ) )
						{
							lblText = "Unlock more at level " + data["Next Level to Unlock More"].Int();
						}
						else
						{
							lblText = "Limit reached";
						}

						// debug level check
						if ( CheatsUI.m && CheatsUI.m.ignorePlayerLevelInStore )
						{
							// The cheat clears the limit label so the card stays clickable.
							lblText = string.Empty;
						}
					}
				}
				else
				{
					newObject.FindRecursive("Build Limit").SetActive(false);
				}
			}

			// Items with a store ID show the store's localised price and are treated as real-money
			// items, whatever cost the data gives.
			MainControlScript.CurrencyTypes curType = itemData.costCurrencyType;
			string costStr = itemData.cost.ToString();
			string currencySymbol = string.Empty;
			if ( !string.IsNullOrEmpty( itemData.IAPID ) )
			{
				costStr = Plugins.m.GetIapActualCost(itemData.IAPID, out currencySymbol);
                Debug.Log("******************************************************* " + costStr);
				curType = MainControlScript.CurrencyTypes.RealMoney;
			}

			Transform hasCost = newObject.FindRecursive( "HasCost" );
			Transform free = newObject.FindRecursive( "Free" );
			hasCost.SetActive( false );
			free.SetActive(false);

			// A redeemable quantity of 2 shows "2 FREE" instead of the price, and clearing lblText
			// makes the card clickable even if it is level-locked or at its limit.
			int itemRedeemableQuantity = Inventory.GetItemRedeemableQuantity( item.ID );
			if ( itemRedeemableQuantity <= 0 )
			{
				hasCost.SetActive(true);
			}
			else
			{
				free.SetActive(true);
				free.FindRecursive( "FreeText" ).SetText( string.Format( "{0} FREE", itemRedeemableQuantity ) );
				lblText = null;
			}

			newObject.GetComponent<StoreItemScript>().Setup(item.Properties, costStr, curType, lblText);

			ObmeliaBtn obmelia = newObject.GetComponent<ObmeliaBtn>();
			obmelia.data = itemData;
			obmelia.OnClickCallback = ItemButton;
			// A card is clickable only when no blocking label was set, meaning it is unlocked and
			// under its build limit, or it has free copies.
			obmelia.clickable = string.IsNullOrEmpty(lblText);

            count++;
        }
		ItemTemplate.SetActive(false);
		itemGrid.Reposition();

		// The scroll view is reset to the start and then, during a cached opening, moved to the
		// position saved at the last close.
		ScrollParent.ResetPosition();

        if (useCached)
        {
            ScrollParent.horizontalScrollBar.scrollValue = scrollValue;
        }
    }

    /// <summary>
    /// Handles a card tap. Free copies make the cost 0, the balance is checked in the item's own
    /// event currency when needed, and store-ID items go ahead whatever the balance.
    /// </summary>
    public void ItemButton(ObmeliaBtn btn)
    {
        StoreItemData itemData = btn.data as StoreItemData;
        ViewableItem item = itemData.data;
        bool isRedeemable = false;
        MainControlScript.CurrencyTypes curType = itemData.costCurrencyType;
        int cost = itemData.cost;

        int itemRedeemableQuantity = Inventory.GetItemRedeemableQuantity(itemData.ToolId);
        if (itemRedeemableQuantity > 0)
        {
            isRedeemable = true;
            cost = 0;
        }

        // CheckCurrency with a cost of 0 is used for redeemable items, so the check does not block
        // them.
        bool hasEnoughCurrency = false;
        if (curType != MainControlScript.CurrencyTypes.EventCurrency)
            hasEnoughCurrency = MainControlScript.Instance.CheckCurrency(cost, curType);
        else
            hasEnoughCurrency = MainControlScript.Instance.CheckCurrency(cost, item["Event Currency"]);

        if (isRedeemable || hasEnoughCurrency || !string.IsNullOrEmpty(itemData.IAPID))
        {
            bool closeMenu = false;
            bool enterEditMode = false;

            // Real-money items only start the store transaction; the menu stays open and the
            // item["Tag"] branch is skipped.
            if (!string.IsNullOrEmpty(itemData.IAPID))
            {
                DoIapTransaction(itemData);
            }
            else if (item["Tag"] != "Currency")
            {
                // The price and currency are stored on the park scene controller before placement
                // so that the purchase flow can use them after this method returns.
                MainControlScript.parkSceneController.PurchasePrice = cost;
                MainControlScript.parkSceneController.PurchasePriceType = curType;
                MainControlScript.parkSceneController.PurchasePriceEventCurrencyID = item["Event Currency"];

                if (item["Tag"] != "Character")
                {
                    // Non-character items are placed by LayoutScript. A null result means no spot
                    // was found, and water-restricted items get their own message.
                    GameObject placedObject = LayoutScript.Ref.PurchaseDecoration(itemData.ToolId, string.Empty);
                    if (placedObject != null)
                    {
                        // Accepts either the enum name "decorations" or "Decoration" as the
                        // decoration tag.
                        if (itemData.data["Tag"] == StoreCategories.decorations.ToString() || itemData.data["Tag"] == "Decoration")
                            LastBoughtDecor = itemData;

                        MainControlScript.parkSceneController.SelectEditObject(placedObject);
                        enterEditMode = true;
                    }
                    else if (item["Placement Restriction"] == "Water")
                    {
                        MainControlScript.parkSceneController.NoticeMenu.SetMessage("No space on the river bank", 3f);
                    }
                    else
                    {
                        MainControlScript.parkSceneController.NoticeMenu.SetMessage("There's no room to place this", 3f);
                    }
                }
                else
                {
                    // Characters are paid for here directly. Once paid, the ID is appended to the
                    // comma-separated "Event_CharactersPurchased" string, which
                    // GetCategoreyItemsToDisplay checks to stop listing that event character.
                    bool purchased = false;
                    if (curType == MainControlScript.CurrencyTypes.EventCurrency)
                    {
                        if (MainControlScript.Instance.AdjustCurrency(-cost, item["Event Currency"]))
                            purchased = true;
                    }
                    else if (MainControlScript.Instance.AdjustCurrency(-cost, curType))
                    {
                        purchased = true;
                    }

                    if (purchased)
                    {
                        string charactersPurchased = Client.GetString("Event_CharactersPurchased");
                        charactersPurchased = OBMELIA_Class_Extenders.AddToken(charactersPurchased, item.ID, ",");
                        Client.SetString("Event_CharactersPurchased", charactersPurchased);
                        CloseButton();
                        MessagePopupMenu.Ref.OpenMenu("Character Unlocked!", string.Format("You have unlocked {0}! When the event is over {0} will stay in your town.", item["Display Name"]), false, null);
                    }
                }

                // Every non-currency tap closes the store, even when placement failed.
                closeMenu = true;
            }

            // Progress is saved before the menu closes; edit mode is entered only after the close,
            // so the placed object is edited with the store hidden.
            MainControlScript.Save();

            if (closeMenu)
                CloseButton();

            if (enterEditMode)
                MainControlScript.parkSceneController.EditModeNewPurchase();
        }
        else
        {
            // With too little currency, a notice is shown and the matching currency tab is opened;
            // CurrencyButtonActivate acts only on hard and soft currency.
            MainControlScript.parkSceneController.NoticeMenu.SetMessage(curType, 3f, item["Event Currency"]);
            CurrencyButton(curType);
        }
    }

    /// <summary>
    /// Starts a real-money purchase. Only one may run at a time. The pack record is found by store
    /// ID, and starter and booster packs are swapped for the record in the tab's own group.
    /// </summary>
    private void DoIapTransaction(StoreItemData storeItemData)
    {
        if (Plugins.m.iapInProgress)
        {
            Debug.LogWarning("Cannot perform an IAP transaction, one is already in progress");
            if (MainControlScript.parkSceneController && MainControlScript.parkSceneController.NoticeMenu)
                MainControlScript.parkSceneController.NoticeMenu.SetMessage("Transaction already in progress!", 3f);
            Sound.Play(Sounds.Disabled);
            return;
        }

        Debug.Log(Time.realtimeSinceStartup + "\t[StoreMenuScript.DoIapTransaction] Plugins.m.purchaseIAP( " + storeItemData.IAPID);
		ViewableItem currencyPackData = GetCurrencyPackDataFromIapId( storeItemData.IAPID ); 
		
		// On the character tab the pack comes from Group_Buildings, on the currency tab from
		// Group_Currency, matched by the card's display name.
		if(storeItemData.IAPID.Contains("starterpack01")) 
		{
            if ( currentCategory == StoreCategories.currency || currentCategory == StoreCategories.charBuildings)
            {
                currencyPackData = GetPackDataFromName(storeItemData.DisplayName, currentCategory == StoreCategories.charBuildings ?
           "Group_Buildings" : "Group_Currency");
                Plugins.m.sendRGA("Starter_Pack_Clicked", (currentCategory == StoreCategories.currency ? "Currency" : "Characters") + ";;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
            }
		}
        else if(storeItemData.IAPID.Contains("boosterpack01"))
        {
			if ( currentCategory == StoreCategories.currency || currentCategory == StoreCategories.charBuildings )
			{
				currencyPackData = GetPackDataFromName(storeItemData.DisplayName, currentCategory == StoreCategories.charBuildings ?
                  "Group_Buildings" : "Group_Currency");
                Plugins.m.sendRGA("Booster_Pack_Clicked", (currentCategory == StoreCategories.currency ? "Currency" : "Characters") + ";;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
            }
        }
        // The resolved pack has to be the same item as the card's tool ID; on a mismatch an error
        // is logged and no purchase is started.
        ViewableItem ensureStoreItemData = GenericEditor.GetItem(storeItemData.ToolId);
        if (ensureStoreItemData != currencyPackData)
        {
            Debug.LogError(string.Format("Currency item mismatch. GetCurrencyPackDataFromIapId returned\n{0}\n\nAnd GenericEditor.GetItem returned\n{1}", currencyPackData, ensureStoreItemData));
            return;
        }
		
		// The waiting popup hides its buttons; one of the three callbacks below replaces it.
		DisplayIapPopup("In App Purchase", "Attempting to purchase:\n" + currencyPackData["Display Name"] + "\nPlease Wait...", true);

		Plugins.m.purchaseIAP(storeItemData.IAPID, OnIapSuccessCallback, OnIapCanceledCallback, OnIapFailedCallback );
        Plugins.m.sendRGA("Store_Item_Tap", storeItemData.IAPID + ";;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
    }

    /// <summary>
    /// A purchase that is not real only closes the popup and grants nothing. Otherwise the pack is
    /// resolved the same way as in DoIapTransaction, with literal pack names, and currency is
    /// granted.
    /// </summary>
    public void OnIapSuccessCallback(string id, bool didVerify, bool realPurchase)
    {
        Debug.Log("*************OnIapSuccessCallback realPurchase" + realPurchase);
        if(!realPurchase)
            {
               
                Popup.Close();
            return;
        }
        
        // An empty message with a 9999 duration replaces whatever notice was showing.
        if (MainControlScript.parkSceneController)
            MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 9999);

		ViewableItem currencyPackData = GetCurrencyPackDataFromIapId( id ); 
		
		if(id.Contains("starterpack01")) 
		{
            if (currentCategory == StoreCategories.currency || currentCategory == StoreCategories.charBuildings)
            {
                currencyPackData = GetPackDataFromName("Starter Pack", currentCategory == StoreCategories.charBuildings ?
           "Group_Buildings" : "Group_Currency");
            }
		}
        else if(id.Contains("boosterpack01"))
        {
			if ( currentCategory == StoreCategories.currency || currentCategory == StoreCategories.charBuildings )
			{
				currencyPackData = GetPackDataFromName("Booster Pack", currentCategory == StoreCategories.charBuildings ?
                  "Group_Buildings" : "Group_Currency");
            }
        }
        string displayMsg = "Success! Granting:\n" + currencyPackData["Display Name"] + "\n";

        Debug.Log(Time.realtimeSinceStartup + "\t[StoreMenuScript.DoIapTransaction] IAP success callback. grant currency pack\n" + currencyPackData);

        // Starter and booster packs are handed to ParkSceneScript and return early, skipping the
        // save, sound and popup below.
        if(currencyPackData.Name.Contains("Starter Pack"))
        {
            ParkSceneScript.UnlockStarterPack(currencyPackData, id);
            return;
        }
        else if (currencyPackData.Name.Contains("Booster Pack"))
        {
            ParkSceneScript.UnlockBoosterPack(currencyPackData, id);
            return;
        }
        
        // The currency code sent to analytics is "3" for hard and "1" for soft, followed by the
        // amount granted and the new balance. An unknown type grants nothing, yet the success
        // popup is still shown.
        switch (currencyPackData["Type of Currency Given"])
		{
			case "Hard Currency":
				{
					int amount = currencyPackData["Amount Given"].Int();
					MainControlScript.Instance.AdjustHardCurrency(amount);
				    Plugins.m.sendStoreRGA("Store", currencyPackData["Display Name"] + ";" + id + ";" + Plugins.m.lastIapOrderId + ";;;;;;;" + MainControlScript.Instance.PlayerLevel + ";Source", "3", amount.ToString(), MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency).ToString());
                    displayMsg += string.Format("Added {0} {1}", amount, ToolHelper.GetCurrencyName(amount, MainControlScript.CurrencyTypes.HardCurrency));
                }
				break;

			case "Soft Currency":
				{
					int amount = currencyPackData["Amount Given"].Int();
					MainControlScript.Instance.AdjustSoftCurrency(amount);
                    Plugins.m.sendStoreRGA("Store", currencyPackData["Display Name"] + ";" + id + ";" + Plugins.m.lastIapOrderId + ";;;;;;;" + MainControlScript.Instance.PlayerLevel + ";Source", "1", amount.ToString(), MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency).ToString());
                    displayMsg += string.Format("Added {0} {1}", amount, ToolHelper.GetCurrencyName(amount, MainControlScript.CurrencyTypes.SoftCurrency));
                }
				break;

			default:
				Debug.LogError( "unknown currency type: " + currencyPackData["Type of Currency Given"] );
				break;
		}

		Sound.Play( Sounds.Purchase );
        MainControlScript.Save();
        // The local save comes first, then the forced save and update through RG_AsyncMenu.
        RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
        DisplayIapPopup("In App Purchase", displayMsg);
    }

    /// <summary>
    /// Grants a pack recorded before a restart, using the same currency switch as the success
    /// callback, but with no popup, sound, pack swap or save.
    /// </summary>
    public void PurchaseSuccessResume(string id, bool didVerify, bool realPurchase)
    {
        

        ViewableItem currencyPackData = GetCurrencyPackDataFromIapId(id);

        switch (currencyPackData["Type of Currency Given"])
        {
            case "Hard Currency":
                {
                    int amount = currencyPackData["Amount Given"].Int();
Debug.Log("Hard Currency: "+amount);
                    MainControlScript.Instance.AdjustHardCurrency(amount);
                    Plugins.m.sendStoreRGA("Store", currencyPackData["Display Name"] + ";" + id + ";" + Plugins.m.lastIapOrderId + ";;;;;;;;Source", "3", amount.ToString(), MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency).ToString());
                }
                break;

            case "Soft Currency":
                {
                    int amount = currencyPackData["Amount Given"].Int();
Debug.Log("soft Currency: "+amount);
                    MainControlScript.Instance.AdjustSoftCurrency(amount);
                    Plugins.m.sendStoreRGA("Store", currencyPackData["Display Name"] + ";" + id + ";" + Plugins.m.lastIapOrderId + ";;;;;;;;Source", "1", amount.ToString(), MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency).ToString());
                }
                break;

            default:
                Debug.LogError("unknown currency type: " + currencyPackData["Type of Currency Given"]);
                break;
        }
    }

    /// <summary>
    /// The cancel and failure handlers both clear the notice, show a popup and play the disabled
    /// sound.
    /// </summary>
    public void OnIapCanceledCallback(string id)
    {
        if (MainControlScript.parkSceneController)
            MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 9999);

        Debug.Log(Time.realtimeSinceStartup + "\t[StoreMenuScript.DoIapTransaction] IAP cancel callback. " + id);
        DisplayIapPopup("In App Purchase", "Purchase canceled");
        Sound.Play(Sounds.Disabled);
    }

    public void OnIapFailedCallback(string errorMsg)
    {
        if (MainControlScript.parkSceneController)
            MainControlScript.parkSceneController.NoticeMenu.SetMessage(string.Empty, 9999);

        Debug.Log(Time.realtimeSinceStartup + "\t[StoreMenuScript.DoIapTransaction] IAP failed callback. " + errorMsg);
        DisplayIapPopup("In App Purchase", errorMsg);
        Sound.Play(Sounds.Disabled);
    }

    /// <summary>
    /// Closes the main menu and all popups so the message popup is the only one showing.
    /// </summary>
    public void DisplayIapPopup(string title, string desc, bool hideButtons=false)
    {
		if ( MainMenu.Ref && MainMenu.Ref.isOpen )
		{
			MainMenu.Ref.CloseButton();
		}
        Popup.CloseAll("Close Button");

        // Escape-key closing is turned off while the popup is up. The popup's callback restores
        // the default through InvokeOBMELIA with zero delay instead of directly.
        closeOnGetEscapeKeyUp = false;

        MessagePopupMenu.Ref.OpenMenu(title, desc, hideButtons, delegate(string option)
        {
            this.InvokeOBMELIA(0.0f, delegate
            {
                closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
            });
        });
    }

    /// <summary>
    /// Linear search of Group_Currency for the first entry whose "IAP ID Google" equals the given
    /// ID; returns null when none matches.
    /// </summary>
    public static ViewableItem GetCurrencyPackDataFromIapId(string iapID)
    {
        string iapIdNodeName = null;
        iapIdNodeName = "IAP ID Google";
        
        List<ViewableItem> group = GenericEditor.GetGroup( "Group_Currency" );

        foreach ( ViewableItem entry in group )
        {
            if ( entry[iapIdNodeName] == iapID )
            {
                return entry;
            }
        }

        return null;
    }

	/// <summary>
	/// Returns the first entry in the named group whose Name matches exactly, or null.
	/// </summary>
	public static ViewableItem GetPackDataFromName(string name, string categoryName)
	{
		List<ViewableItem> group = GenericEditor.GetGroup(categoryName);
		
		foreach (ViewableItem entry in group)
		{
			if (entry.Name == name)
			{
				return entry;
			}
		}
		
		return null;
	}

	/// <summary>
	/// After the base close it stores the scroll position if caching was on, then clears the
	/// one-opening state: caching, the pinned item, event mode and the latest redeemable item.
	/// </summary>
	public override void CloseButton()
	{
        base.CloseButton();

        if (useCached)
            scrollValue = ScrollParent.horizontalScrollBar.scrollValue;
        useCached = false;
        firstItemInList = null;

        mCurrentEventCurrencyID = null;

        latestRedeemableItemID = string.Empty;
        // The global indicator is hidden only when no category indicator is still lit.
        if ( newItemIndicators.All( entry => !entry.Value.gameObject.activeSelf )
                && IndicatorNewItem )
        {
            IndicatorNewItem.SetActive(false);
        }
    }

    /// <summary>
    /// Default opening: it is refused while another tracked menu is open, requests the general
    /// store ad, then picks the first category in enum order that has items.
    /// </summary>
    public override void OpenMenu()
    {
        foreach (GameObject g in MainControlScript.parkSceneController.MenuRootsToCheck )
        {
            if ( !g )
            {
                continue;
            }

            if (g != menuRoot && g.activeInHierarchy)
            {
                return;
            }
        }

        ShowGeneralStoreAds();

        StoreCategories cat = useCached ? cachedCategory : StoreCategories.charBuildings;

        // Example: with no character buildings listed but some buildings, the search moves past
        // charBuildings and picks buildings. This choice also replaces the cached one, but
        // OpenMenu(cat, ...) applies the cache again.
        foreach (StoreCategories category in System.Enum.GetValues(typeof(StoreCategories)))
        {
            // set default store tab
            List<ViewableItem> itemsToDisplay = GetCategoreyItemsToDisplay(category);
            if (itemsToDisplay != null && itemsToDisplay.Count > 0)
            {
                cat = category;
                break;
            }
        }

        Plugins.m.sendRGA("Home", "Virtual_Item_Shop;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");

        OpenMenu( cat, null );
    }

    /// <summary>
    /// Sets the event currency before the category handler runs so SetupItems filters for it. In
    /// event mode the header becomes "Items" and the event's reward icon is used, replacing what
    /// SetupItems set.
    /// </summary>
    public void OpenMenu( StoreCategories cat, string eventCurrencyID = null)
    {
        // During a cached opening the requested tab is ignored.
        cat = useCached ? cachedCategory : cat;

        foreach ( GameObject g in MainControlScript.parkSceneController.MenuRootsToCheck )
        {
            if ( !g )
            {
                continue;
            }

            if ( g != menuRoot && g.activeInHierarchy )
            {
                return;
            }
        }

        base.OpenMenu();

        mCurrentEventCurrencyID = eventCurrencyID;

        switch ( cat )
        {
            case StoreCategories.charBuildings:
                CharBuildingsButton();
                break;

            case StoreCategories.buildings:
                BuildingsButton();
                break;

            case StoreCategories.decorations:
                DecorationsButton();
                break;

            case StoreCategories.currency:
                CurrencyButton();
                break;
        }

        if (useCached)
            cachedCategory = currentCategory;

        if ( !string.IsNullOrEmpty( mCurrentEventCurrencyID ) )
        {
            EventData ed = EventManager.m.GetEventFromCurrency( mCurrentEventCurrencyID );
            categoryButtonsEvent.FindRecursive( "Icon" ).SetIconKeepSizePreserveRatio( "Icons/Events/" + ed.data[ "Event Reward Icon" ], true);

            CategoryText.text = "Items";
        }
    }


    /// <summary>
    /// Does nothing unless the menu is open in event mode.
    /// </summary>
    public void UpdateEventCurrencyAmountDisplay()
    {
        if ( isOpen && !string.IsNullOrEmpty(mCurrentEventCurrencyID) )
        {
            EventCurrencyOwned.text = MainControlScript.Instance.GetCurrency( mCurrentEventCurrencyID ).ToString();
        }
    }

    /// <summary>
    /// Opens the store with the given item pinned first. The item's "Tag" picks the tab: a Building
    /// with a Character value goes to the character tab. Any other tag opens nothing.
    /// </summary>
    public void OpenMenu(string id)
    {
        mCurrentEventCurrencyID = null;

        firstItemInList = GenericEditor.GetItem( id );

        switch ( firstItemInList["Tag"] )
        {
            case "Currency":
                OpenMenu( StoreCategories.currency, null );
                break;

            case "Building":
                if (string.IsNullOrEmpty(firstItemInList["Character"]))
                    OpenMenu(StoreCategories.buildings, null);
                else
                    OpenMenu(StoreCategories.charBuildings, null);
                break;

            case "Decoration":
                OpenMenu( StoreCategories.decorations, null );
                break;
        }
    }

    /// <summary>
    /// Builds the ordered list for one category. It filters by price, ownership and event currency,
    /// optionally drops pricing overrides that are not on sale, sorts, then puts event characters
    /// and the pinned item at the head. Callers outside SetupItems use it to test for new items.
    /// </summary>
    public List<ViewableItem> GetCategoreyItemsToDisplay(StoreCategories categorey)
    {
        // Normalises null to empty on the shared field, so later checks can treat both the same.
        if ( mCurrentEventCurrencyID == null )
        {
            mCurrentEventCurrencyID = string.Empty;
        }

        List<ViewableItem> itemsToDisplay = null;

        // Keeps buildings with a cost above 0. Those limited to one, or tied to a character, are
        // dropped once a concession with their ID is owned.
        System.Func<ViewableItem[]> finalBuildingItemFilter = delegate{ return GenericEditor.GetGroup("Group_Buildings")
                                                                                           .Select(    entry => new { entry,limited = entry["Limit to One"].Bool() || !string.IsNullOrEmpty( entry["Character"] ) } )
                                                                                           .Where(    a => a.entry.GetItemCost() > 0 && ( !a.limited || !MainControlScript.Instance.concessionDatas.Any(x=>x.toolId == a.entry.ID) ) )
                                                                                           .Select(    a=>a.entry )
                                                                                           .ToArray(); };

        if (string.IsNullOrEmpty(mCurrentEventCurrencyID))
        {
            switch (categorey)
            {
                case StoreCategories.charBuildings:
                case StoreCategories.buildings:

                    ViewableItem[] cachedFilterValue = finalBuildingItemFilter();
                    // The character tab keeps buildings with a Character value; the building tab
                    // keeps those without one.
                    itemsToDisplay = cachedFilterValue.Where( a =>
                                                                {
                                                                    bool targetItemCategory = false;
                                                                    switch (categorey)
                                                                    {
                                                                        case StoreCategories.charBuildings:
                                                                            targetItemCategory = !string.IsNullOrEmpty(a["Character"]);
                                                                            break;

                                                                        case StoreCategories.buildings:
                                                                            targetItemCategory = string.IsNullOrEmpty(a["Character"]);
                                                                            break;
                                                                    }
                                                                    if (targetItemCategory && a.GetItemCost() <= 0 && Inventory.GetItemRedeemableQuantity(a.ID) <= 0)
                                                                    {
                                                                        targetItemCategory = false;
                                                                    }
                                                                    return targetItemCategory;
                                                                })
                                                      .ToList();
                    
                    break;
                case StoreCategories.decorations:
                    // Decorations are listed when they cost something or have free copies.
                    itemsToDisplay = GenericEditor.GetGroup("Group_Decorations").Where( a=>a.GetItemCost() > 0 || Inventory.GetItemRedeemableQuantity( a.ID ) > 0 ).ToList();
                    break;
                case StoreCategories.currency:
                    itemsToDisplay = GenericEditor.GetGroup("Group_Currency");
                    break;
                default:
                    break;
            }

            // Outside event mode, event-priced items are dropped from every tab except currency.
            if ( categorey != StoreCategories.currency )
            {
                itemsToDisplay = itemsToDisplay.Where(a => string.IsNullOrEmpty(a["Event Currency"])).ToList();
            }
        }
        else // only items bought with the event currency
        {
            // Event mode lists buildings and decorations priced in this currency that have an
            // event cost above 0 or free copies, whatever the tab.
            itemsToDisplay = new List<ViewableItem>();

            itemsToDisplay.AddRange( finalBuildingItemFilter().Where(    a => a["Event Currency"] == mCurrentEventCurrencyID
                                                                                                    && ( a["Event Currency Cost"].Int() > 0
                                                                                                           || Inventory.GetItemRedeemableQuantity( a.ID ) > 0 ) ) );
            List<ViewableItem> decos = GenericEditor.GetGroup( "Group_Decorations" );
            if (decos != null)
            {
                itemsToDisplay.AddRange(decos.Where(a => a["Event Currency"] == mCurrentEventCurrencyID
                                                            && (a["Event Currency Cost"].Int() > 0
                                                                   || Inventory.GetItemRedeemableQuantity(a.ID) > 0)));
            }
        }

        // With remote pricing on, items with a pricing override are kept only when marked OnSale.
        if (Plugins.m.useRGpricing)
        {
            itemsToDisplay = itemsToDisplay.Where(   entry => entry.Properties.overrideGetValue == null
                                                                || entry["OnSale"].Bool() ).ToList();
        }


        // Original positions are recorded so the comparison can fall back to them, because
        // List.Sort is not stable.
        Dictionary<ViewableItem,int> indexValues = new Dictionary<ViewableItem, int>( itemsToDisplay.Count );
        for ( int i=0; i < itemsToDisplay.Count; ++i )
        {
            indexValues.Add( itemsToDisplay[i], i );
        }

        itemsToDisplay.Sort((x,y) =>
        {
            // Two specific item IDs are pinned ahead of everything else, the first ahead of the
            // second.
            if ( x.ID == "a32107b5-e194-4f5a-8935-1ada7e3a4647" ) { return -1; }
            if ( y.ID == "a32107b5-e194-4f5a-8935-1ada7e3a4647" ) { return 1; }
			if ( x.ID == "c8520dbf-f804-4a4b-bbdc-4ad9614e522f" ) { return -1; }
			if ( y.ID == "c8520dbf-f804-4a4b-bbdc-4ad9614e522f" ) { return 1; }

			int xItemRedeemableQuantity = Inventory.GetItemRedeemableQuantity( x.ID );
			int yItemRedeemableQuantity = Inventory.GetItemRedeemableQuantity( y.ID );

			// Next comes the most recently redeemable item, then every item with free copies, and
			// finally the original order.
			if ( xItemRedeemableQuantity > 0 && x.ID == latestRedeemableItemID )
			{
				return -1;
			}
			if ( yItemRedeemableQuantity > 0 && y.ID == latestRedeemableItemID )
			{
				return 1;
			}

			if ( xItemRedeemableQuantity > 0 && yItemRedeemableQuantity <= 0 )
			{
				return -1;
			}
			if ( xItemRedeemableQuantity <= 0 && yItemRedeemableQuantity > 0 )
			{
				return 1;
			}
			if (indexValues[x] < indexValues[y])
			{
				return -1;
			}

			return 1;
        });

        // After sorting, each active event whose currency and character data match, and whose
        // character has not been bought, is inserted at index 0, so these lead the list.
        if ( !string.IsNullOrEmpty( mCurrentEventCurrencyID ) )
        {
            EventData ed;
            foreach ( var entry in EventManager.m.events )
            {
                ed = entry;
                if ( !ed.active )
                {
                    continue;
                }

                if ( ed.currencyData.ID != mCurrentEventCurrencyID )
                {
                    continue;
                }

                if ( !ed.characterData )
                {
                    continue;
                }

                if ( ed.characterData[ "Event Currency" ] != mCurrentEventCurrencyID )
                {
                    continue;
                }

                if ( Client.GetString( "Event_CharactersPurchased" ).Contains( ed.data[ "Character" ] ) )
                {
                    continue;
                }

                itemsToDisplay.Insert( 0, ed.characterData );
            }
        }

		// The pinned item is moved last, so it ends up first even ahead of event characters, but
		// only if it is already in the list.
		if ( firstItemInList != null )
		{
			int firstItemInListIndex = itemsToDisplay.IndexOf( firstItemInList );
			if ( firstItemInListIndex >= 0 )
			{
				itemsToDisplay.RemoveAt( firstItemInListIndex );
				itemsToDisplay.Insert( 0, firstItemInList );
			}
		}

        return itemsToDisplay;
    }

	/// <summary>
	/// Refills the info popup for the tapped item. It clears old reward entries, sets the title and
	/// unlock level, shows the resource block only for generating items, clones one entry per
	/// reward, and places the popup beside the button.
	/// </summary>
	private void OnClickedInfoButton(ObmeliaBtn btn)
	{
		foreach (var child in infoDropChanceItems)
		{
			Destroy(child.gameObject);
		}
		infoDropChanceItems.Clear();

		ViewableItem data = btn.data as ViewableItem;

		BuildingInfo.SetActive(true);
		BuildingInfo.FindRecursive("Title").SetText(data["Display Name"]);
		BuildingInfo.FindRecursive("LevelUnlocked").SetText("UNLOCKS AT LEVEL: " + data["Level Unlocked"].Int());

		Transform resources = BuildingInfo.FindRecursive("Resources");
		if (!string.IsNullOrEmpty(data["Generation Frequency in Minutes"]))
		{
			resources.SetActive(true);
			transform.FindRecursive("SoftCurrency").SetText(data["Soft Currency Reward"].Int());
			transform.FindRecursive("Xp").SetText(data["XP Reward"].Int());
			transform.FindRecursive("CollectionFrequency").SetText(GameUtil.FormatTimeSpan(data["Generation Frequency in Minutes"].Float()));
		}
		else
		{
			resources.SetActive(false);
		}

		Transform chanceNone = BuildingInfo.FindRecursive("LabelChanceNone");
		Transform chanceItemTemplate = BuildingInfo.FindRecursive("ChanceItemTemplate");

		List<SerializableSortedStrings> rewards = Rewards.GetRewardsUiData( data, true, false, false, null, false );
		if ( rewards != null && rewards.Count > 0 )
		{
			chanceNone.SetActive(false);
			chanceItemTemplate.SetActive(true);

			foreach ( var entry in rewards )
			{
				string path = ToolHelper.GetIconPathWithName(entry);

				Transform newEntry = chanceItemTemplate.CopyNGUI();
				
				// A reward whose icon fails to load has its clone destroyed and an error logged;
				// only loaded entries are tracked for cleanup.
				if ( newEntry.FindRecursive("Icon").SetIconKeepSizePreserveRatio( path, true ) )
				{
					infoDropChanceItems.Add( newEntry );
					newEntry.name = entry["Display Name"];

					newEntry.FindRecursive( "RarityCircle" ).SetRarityIcon( entry );

					// The rarity text is shown only when there is exactly one reward.
					if ( rewards.Count == 1 )
					{
						newEntry.FindRecursive("Rarity").SetText( entry["Rarity"] );
					}
					else
					{
						newEntry.FindRecursive("Rarity").SetActive(false);
					}
				}
				else
				{
					newEntry.SetActive(false);
					Destroy(newEntry.gameObject);
					Debug.LogError( string.Format("Could not load item icon, data:\n{0}", entry ) );
				}
			}

			chanceItemTemplate.SetActive(false);
			// The template is hidden after cloning and the grid is asked to lay out again.
			chanceItemTemplate.GetComponentInParent<UIGrid>().repositionNow = true;

		}
		else
		{
			chanceNone.SetActive(true);
			chanceItemTemplate.SetActive(false);
		}

		Vector3 pos = btn.transform.position;
		Vector2 offset = infoPopupOffset;
		
		Transform arrowLeft = BuildingInfo.FindRecursive("ArrowLeft");
		Transform arrowRight = BuildingInfo.FindRecursive("ArrowRight");
		arrowLeft.SetActive(false);
		arrowRight.SetActive(false);
		
		// Buttons left of the world origin get the left arrow. Otherwise the x offset is flipped
		// and the right arrow shown, so the popup always points back at the button.
		if (btn.transform.position.x < 0)
		{
			arrowLeft.SetActive(true);
		}
		else
		{
			offset.x = -offset.x;
			arrowRight.SetActive(true);
		}

		UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
		// The offset is in UI units and is multiplied by the UIRoot scale to reach world space.
		// For example, an x offset of 200 at a scale of 0.002 moves the popup 0.4 units.
		BuildingInfo.position = new Vector3(pos.x + offset.x * uiRoot.transform.localScale.x, pos.y + offset.y * uiRoot.transform.localScale.y, BuildingInfo.position.z);

        Plugins.m.sendRGA( "Store_Item_Info", CategoryText.text + ";" + data["Display Name"] + ";;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";" );
    }

	/// <summary>
	/// After a level-up, each category's indicator lights if one of its items unlocks at exactly
	/// the new level, or, for building tabs, if an item is still under its build limit. The search
	/// in a category stops at its first hit.
	/// </summary>
	private void OnPlayerLevelUp()
	{
		if ( !IndicatorNewItem )
		{
			return;
		}

		foreach (StoreCategories category in System.Enum.GetValues(typeof(StoreCategories)))
		{
			List<ViewableItem> itemsToDisplay = GetCategoreyItemsToDisplay(category);

			foreach (ViewableItem viewableItem in itemsToDisplay)
			{
				if ( viewableItem["Level Unlocked"].Int() == MainControlScript.Instance.PlayerLevel )
				{
					newItemIndicators[category].SetActive(true);
					break;
				}

				switch ( category )
				{
					case StoreCategories.decorations:
						break;

					case StoreCategories.currency:
						break;

					case StoreCategories.charBuildings:
					case StoreCategories.buildings:
						SerializableSortedStrings data = ParkSceneScript.m.GetBuildLimitData( viewableItem, null );
						if ( data["Count"].Int() < data["Limit"].Int() )
						{
							newItemIndicators[category].SetActive(true);
						}
						break;
				}

				if ( newItemIndicators[category].gameObject.activeSelf )
				{
					break;
				}
			}
		}

		// This only turns the global indicator on; clearing is left to SetupItems and CloseButton.
		if ( newItemIndicators.Any( entry => entry.Value.gameObject.activeSelf ) )
		{
			IndicatorNewItem.SetActive(true);
		}
	}

	/// <summary>
	/// Only increases count. The item becomes latestRedeemableItemID and every category listing it
	/// lights its indicator.
	/// </summary>
	private void OnItemRedeemQuantityChanged( string id, int amount )
	{
		if ( amount <= 0 || !IndicatorNewItem )
		{
			return;
		}
		
		latestRedeemableItemID = id;
		
		foreach (StoreCategories category in System.Enum.GetValues(typeof(StoreCategories)))
		{
			List<ViewableItem> itemsToDisplay = GetCategoreyItemsToDisplay(category);
			
			if ( itemsToDisplay.Any( entry => entry.ID == id ) )
			{
				newItemIndicators[category].SetActive(true);
			}
		}

		if ( newItemIndicators.Any( entry => entry.Value.gameObject.activeSelf ) )
		{
			IndicatorNewItem.SetActive(true);
		}
	}

    /// <summary>
    /// Rebuilds the currency tab once after an offline display, and only when it is still open on
    /// that tab.
    /// </summary>
    private void OnInternetConnectionEstablished()
    {
        if (waitingForInternetConnection)
        {
            waitingForInternetConnection = false;

            if (isOpen && currentCategory == StoreCategories.currency)
            {
                SetupItems();
            }
        }
    }

    /// <summary>
    /// While the currency tab is open, it shows the offline message and removes the cards so
    /// nothing can be bought without a connection.
    /// </summary>
    private void OnInternetConnectionFailed()
    {
        if (isOpen && currentCategory == StoreCategories.currency)
        {
            NotificationText.gameObject.SetActive(true);
            NotificationText.text = offlineErrorMessage;
            waitingForInternetConnection = true;

            foreach (var item in uiItems)
            {
                item.SetActive(false);
                Destroy(item);
            }

            uiItems.Clear();
        }
    }

	/// <summary>
	/// Hides the three non-currency category buttons by path under the menu root, leaving only the
	/// currency button.
	/// </summary>
	public void HideNonCurrencyCategories()
	{
		Transform categoryButtonsTransform = menuRoot.transform.Find( "ScaleFix/CategoreyButtons" );

		categoryButtonsTransform.Find( "ButtonCharBuildings" ).SetActive(false);
		categoryButtonsTransform.Find( "ButtonBuildings" ).SetActive(false);
		categoryButtonsTransform.Find( "ButtonDecorations" ).SetActive(false);
	}
    /// <summary>
    /// Only soft and hard currency have ad placements; the other types show nothing.
    /// </summary>
    private void ShowAds(MainControlScript.CurrencyTypes curType)
    {
        switch (curType)
        {
            case MainControlScript.CurrencyTypes.XP:
                break;
            case MainControlScript.CurrencyTypes.SoftCurrency:
                ShowCoinStoreAds();
                break;
            case MainControlScript.CurrencyTypes.RealMoney:
                break;
            case MainControlScript.CurrencyTypes.HardCurrency:
                ShowKeysStoreAds();
                break;
            case MainControlScript.CurrencyTypes.Zombie:
                break;
            case MainControlScript.CurrencyTypes.EventCurrency:
                break;
        }
    }

    private void ShowKeysStoreAds()
    {
        RGPluginsLogs.Log("Show Ads On Keys Store !!");
       AdsManager.ShowInterstitialsAd(AdsManager.KEY_STORE_PLACEMENT, onExtAdFinishEvent);
    }

    private void ShowCoinStoreAds()
    {
        RGPluginsLogs.Log("Show Ads On Coin Store !!");
        AdsManager.ShowInterstitialsAd(AdsManager.COIN_STORE_PLACEMENT, onExtAdFinishEvent);
    }

    private void ShowGeneralStoreAds() {
        RGPluginsLogs.Log("Show Ads On General Store !!");
        AdsManager.ShowInterstitialsAd(AdsManager.GENERAL_STORE_PLACEMENT, onExtAdFinishEvent);

    }
    /// <summary>
    /// Only logs the result; the store does not wait on the ad outcome.
    /// </summary>
    private void onExtAdFinishEvent(RGAdMediationResult result)
    {
        if (result.IsSuccess)
        {
            string msg = "RGAdMediationPlugin : Success : Placement : " + result.Placement 
                 + " SDK : " + result.SDKEnum.ToString() 
                 + " AdType : " + result.SDKAdType.ToString()
                 + " CurrencyName : " + result.CurrencyName 
                 + " Amount : " + result.RewardAmount;
            RGPluginsLogs.Log(msg);
        }
        else
        { 
            string msg = "RGAdMediationPlugin : Failure : Placement : " + result.Placement
                + " SDK : " + result.SDKEnum.ToString()
                + " AdType : " + result.SDKAdType.ToString();
            RGPluginsLogs.Log(msg);
        }

    }
}
