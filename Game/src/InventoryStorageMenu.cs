/*
 * Drives an inventory storage menu that lists stored buildings, decorations, items and event
 * pieces by category and moves decorations between the park and storage. OpenMenu picks a
 * category, and SetupItems rebuilds the list from GetItems, reusing pooled buttons through
 * AddUiItem and RemoveUiItem. Clicking a button either shows where an item is or places a stored
 * decoration back through LayoutScript. StoreCurrentEditObjButton runs the reverse path:
 * CanItemMoveToStorage checks the selected decoration and MoveItemToStorage updates the Inventory
 * counts and saves. currentCategory is shared state; setting it to empty after a move forces the
 * next OpenMenu to rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class InventoryStorageMenu : MenuScript
{
    /// <summary>
    /// Set in Awake so other code can reach the single live menu.
    /// </summary>
    public static InventoryStorageMenu Ref;

    [SerializeField]
    private Transform template;

    [SerializeField]
    private Transform categoryButtonsRoot;

    [SerializeField]
    private Transform emptyLabel;
    [SerializeField]
    private UIDraggablePanel dragPanel;
    [SerializeField]
    private UIGrid grid;

    /// <summary>
    /// Category shown by the last SetupItems call; null or empty means nothing is built yet, so
    /// OpenMenu falls back to buildings.
    /// </summary>
    private string currentCategory;

    /// <summary>
    /// Scroll position saved in Awake so every rebuilt list starts at the top.
    /// </summary>
    private Vector3 dragPanelOrigPos;

    /// <summary>
    /// Buttons currently shown in the grid, in creation order.
    /// </summary>
    private List<ObmeliaBtn> uiItems = new List<ObmeliaBtn>();
    /// <summary>
    /// Hidden buttons kept for reuse; AddUiItem takes from here before copying the template.
    /// </summary>
    private List<ObmeliaBtn> cachedUiItems = new List<ObmeliaBtn>();

    private static Dictionary<string, List<ViewableItem>> cachedCategoryItems = new Dictionary<string, List<ViewableItem>>();

    /// <summary>
    /// Resolves a category key to its items. The three group keys map straight to a GenericEditor
    /// group, and "Event Items" merges the currency items of every event in Group_Events. Any other
    /// key is treated as an item ID, and it yields a list only when that item has Tag "Event". The
    /// result is a new list, so callers can change it without touching the group list, and it is
    /// null when nothing matches.
    /// </summary>
    public static List<ViewableItem> GetItems(string cat)
    {
        List<ViewableItem> items = null;
        // A key already present in cachedCategoryItems skips the switch below.
        if (cachedCategoryItems.TryGetValue(cat, out items) == false)
        {
            switch (cat)
            {
                case ("Group_Buildings"):
                case ("Group_Decorations"):
                case ("Group_Items"):
                    items = GenericEditor.GetGroup(cat);
                    break;
                case ("Event Items"):
                    List<ViewableItem> eventCurrencyGroup = GenericEditor.GetGroup("Group_Events");
                    // When Group_Events does not exist, items stays null and the method returns
                    // null.
                    if (eventCurrencyGroup != null)
                    {
                        items = new List<ViewableItem>();
                        foreach (var eventCurrencyItem in eventCurrencyGroup)
                        {
                            items.AddRange(GetEventCurrencyItems(eventCurrencyItem["Currency Type"]));
                        }

                        // Any item listed more than once after merging keeps only its first copy;
                        // the extra copies are removed by this predicate.
                        var seen = new HashSet<ViewableItem>();
                        items.RemoveAll(new Predicate<ViewableItem>(a =>
                        {
                            return !seen.Add(a);
                        }));
                    }
                    break;
                default:
                    // Here the key is an item ID, for example a single event's own entry; a
                    // non-event or unknown ID leaves items null.
                    ViewableItem item = GenericEditor.GetItem(cat);
                    if (item && item["Tag"] == "Event")
                    {
                        items = GetEventCurrencyItems(item["Currency Type"]);
                    }
                    break;
            }
        }

        if (items == null)
        {
            return null;
        }

        return new List<ViewableItem>(items);
    }

    /// <summary>
    /// Gathers buildings first, then decorations, whose "Event Currency" field equals the given ID.
    /// Entries in Group_Items are not searched. It returns an empty list, not null, when neither
    /// group exists.
    /// </summary>
    public static List<ViewableItem> GetEventCurrencyItems(string eventCurrencyID)
    {
        List<ViewableItem> items = new List<ViewableItem>();

        List<ViewableItem> temp = null;

        temp = GenericEditor.GetGroup("Group_Buildings");
        if (temp != null)
        {
            items.AddRange(temp.Where(a =>
            {
                if (a["Event Currency"] == eventCurrencyID)
                {
                    return true;
                }
                return false;
            }));
        }

        temp = GenericEditor.GetGroup("Group_Decorations");
        if (temp != null)
        {
            items.AddRange(temp.Where(a =>
            {
                if (a["Event Currency"] == eventCurrencyID)
                {
                    return true;
                }
                return false;
            }));
        }

        return items;
    }

    private void Awake()
    {
        Ref = this;

        // The template only serves as the source for CopyNGUI copies and must not appear in the
        // grid itself.
        template.SetActive(false);

        dragPanelOrigPos = this.dragPanel.transform.localPosition;

        // Passing true includes inactive children, so indicators under hidden buttons are found as
        // well.
        foreach (var child in categoryButtonsRoot.GetComponentsInChildren<Transform>(true))
        {
            if (child.name.Contains("NewItemIndicator_"))
            {
                child.SetActive(false);
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void CloseButton()
    {
        base.CloseButton();
    }

    protected override void OnGetEscapeKeyUp()
    {
        base.OnGetEscapeKeyUp();
    }

    /// <summary>
    /// Asks the player to confirm storing the decoration being edited, or shows why it cannot be
    /// stored. The popup callback runs after a choice is made, and only "Yes" moves the decoration
    /// and sends the analytics event.
    /// </summary>
    private void StoreCurrentEditObjButton()
    {
        var deco = ParkSceneScript.m.currentEditDecoration;
        var item = deco.data;
        var character = GenericEditor.GetItem(item["Character"]);

        // Cleared while the popup is open so Escape is not handled by this menu; each popup
        // callback sets it back to closeOnGetEscapeKeyUpDefault through InvokeOBMELIA with 0.
        closeOnGetEscapeKeyUp = false;

        string reason = null;
        if (CanItemMoveToStorage(deco, out reason))
        {
            MessagePopupMenu.Ref.OpenMenu("Inventory",
                string.Format("Do you want to move {0} into storage? You will not lose any progress and you can place it back at anytime for free!", item["Display Name"]),
                false,
                new System.Action<string>((option) =>
                {
                    this.InvokeOBMELIA(0, () =>
                    {
                        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                    });
                    if (option == "Yes")
                    {
                        this.MoveItemToStorage(deco);
                        Plugins.m.sendRGA("Edit_Mode", "AddToInventory;" + deco.data["Display Name"] + ";;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
                    }
                }), new string[] { "Yes", "No" });
        }
        else
        {
            MessagePopupMenu.Ref.OpenMenu("Inventory",
                reason,
                false,
                new System.Action<string>((option) =>
                {
                    this.InvokeOBMELIA(0, () =>
                    {
                        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                    });
                }), new string[] { });
        }
    }

    private void BuildingsButton()
    {
        this.OpenMenu("Group_Buildings");
    }

    private void DecorationsButton()
    {
        this.OpenMenu("Group_Decorations");
    }

    private void EventsButton()
    {
        this.OpenMenu("Event Items");
    }

    private void ItemsButton()
    {
        this.OpenMenu("Group_Items");
    }

    /// <summary>
    /// Clearing currentCategory before calling OpenMenu(cat) defeats the early return in
    /// SetupItems, so reopening on the same category still rebuilds the list with fresh quantities.
    /// </summary>
    public override void OpenMenu()
    {
        if (string.IsNullOrEmpty(currentCategory))
        {
            this.OpenMenu("Group_Buildings");
        }
        else
        {
            var cat = currentCategory;
            currentCategory = null;
            this.OpenMenu(cat);
        }

        // Analytics event carrying the player's XP and level.
        Plugins.m.sendRGA("Options", "Inventory;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
    }

    public void OpenMenu(string category)
    {
        foreach (var menu in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            // && binds tighter than ?:, so this reads (menu && menu != menuRoot) ? active : false;
            // any other active menu root cancels the open.
            if (menu && menu != this.menuRoot ? menu.activeInHierarchy : false)
            {
                return;
            }
        }

        base.OpenMenu();

        this.SetupItems(category);
    }

    /// <summary>
    /// Rebuilds the grid for a category unless it is already shown. The old buttons go back to the
    /// pool, new ones are built per item, and then the scroll is reset and the selection indicator
    /// is moved to the matching category button.
    /// </summary>
    private void SetupItems(string category)
    {
        if (currentCategory == category)
        {
            return;
        }

        var items = GetItems(category);

        // Runs backwards because RemoveUiItem removes from uiItems while the loop walks it.
        for (int i = this.uiItems.Count - 1; i >= 0; --i)
        {
            this.RemoveUiItem(this.uiItems[i]);
        }

        currentCategory = category;

        // GetItems can return null, which is treated as an empty category.
        foreach (var item in items ?? new List<ViewableItem>())
        {
            SetupItem(item);
        }

        // Counts buttons rather than items, because SetupItem skips items with nothing redeemable.
        emptyLabel.SetActive(uiItems.Count <= 0);

        this.dragPanel.transform.localPosition = dragPanelOrigPos;
        grid.Reposition();
        dragPanel.SetDragAmount(0, 0, true);

        string selectionObjName = null;
        switch (category)
        {
            case ("Group_Buildings"):
                selectionObjName = "ButtonBuildings";
                break;
            case ("Group_Decorations"):
                selectionObjName = "ButtonDecorations";
                break;
            case ("Group_Items"):
                selectionObjName = "ButtonItems";
                break;
            // Any key other than the three groups, including "Event Items" or a single event ID,
            // highlights the events button.
            default:
                selectionObjName = "ButtonEvents";
                break;
        }

        foreach (var child in categoryButtonsRoot.GetComponentsInChildren<Transform>(true))
        {
            if (child.name.Contains("NewItemIndicator_"))
            {
                child.SetActive(false);
            }
            else if (child.name == "SelectionIndicator")
            {
                child.SetActive(child.parent.name == selectionObjName);
            }
        }
    }

    /// <summary>
    /// Adds one button for an item, or none when nothing is redeemable. For Tag "Item" both counts
    /// are the inventory quantity. For other tags the redeemable count comes from Inventory and the
    /// second count is the number of placed decorations with that ID; for example, 2 stored and 3
    /// placed give "2 / 5".
    /// </summary>
    private void SetupItem(ViewableItem item)
    {
        var totalQuantity = Inventory.GetItemQuantity(item.ID);
        var redeemableQuantity = 0;
        if (item["Tag"] == "Item")
        {
            redeemableQuantity = totalQuantity;
        }
        else
        {
            redeemableQuantity = Inventory.GetItemRedeemableQuantity(item.ID);
            totalQuantity = MainControlScript.Instance.decorations.Count(a => a != null && a.data && a.data.ID == item.ID);
        }

        if (redeemableQuantity <= 0)
        {
            return;
        }

        // The index prefix in the button name records the order buttons were added.
        int uiID = this.uiItems.Count;

        var button = this.AddUiItem();
        button.name = "" + uiID + " - " + item.Name;
        button.data = item;
        button.SetActive(true);

        var eventCurrencyIcon = button.FindRecursive("EventCurrencyIcon");
        var quantity = button.FindRecursive("Quantity");
        var nonCharacter = button.FindRecursive("uiCharacterBuilding");
        var character = button.FindRecursive("uiNotCharacterBuilding");
        var characterIcon = button.FindRecursive("CharacterIcon");
        var icon = button.FindRecursive("Icon");
        var iconCircle = button.FindRecursive("IconOnCircle");
        var rareCircle = button.FindRecursive("RarityCircle");

        button.FindRecursive("Title").SetText(item["Display Name"]);

        if (string.IsNullOrEmpty(item["Event Currency"]) == false)
        {
            eventCurrencyIcon.SetActive(true);
            var ec = GenericEditor.GetItem(item["Event Currency"]);
            eventCurrencyIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(ec), true);
        }
        else
        {
            eventCurrencyIcon.SetActive(false);
        }

        if (item["Tag"] == "Item")
        {
            quantity.SetText((float)totalQuantity);
        }
        else
        {
            quantity.SetText($"{redeemableQuantity} / {redeemableQuantity + totalQuantity}");
        }

        // An item with a Character shows the object named "uiCharacterBuilding" and hides
        // "uiNotCharacterBuilding", and it also fills the character icon.
        if (string.IsNullOrEmpty(item["Character"]) == false)
        {
            nonCharacter.SetActive(true);
            character.SetActive(false);

            var character_item = GenericEditor.GetItem(item["Character"]);
            characterIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(character_item), true);
        }
        else
        {
            nonCharacter.SetActive(false);
            character.SetActive(true);
        }

        Transform iconObj = null;
        // When SetRarityIcon returns true, the icon is drawn on the circle object and the plain
        // icon is hidden; otherwise the reverse.
        if (ToolHelper.SetRarityIcon(rareCircle, item))
        {
            iconObj = iconCircle;
            icon.SetActive(false);
        }
        else
        {
            iconObj = icon;
            iconCircle.SetActive(false);
        }

        iconObj.SetActive(true);
        iconObj.SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(item), true);
    }

    private ObmeliaBtn AddUiItem()
    {
        ObmeliaBtn uiItem = null;
        if (this.cachedUiItems.Count > 0)
        {
            uiItem = cachedUiItems[0];
            cachedUiItems.RemoveAt(0);
        }
        else
        {
            uiItem = template.CopyNGUI().GetComponent<ObmeliaBtn>();
            // The click handler is attached only when a button is created, so reused buttons keep
            // a single subscription.
            uiItem.OnClickCallback += this.OnClickedUiItemButton;
        }

        uiItems.Add(uiItem);
        return uiItem;
    }

    private void RemoveUiItem(ObmeliaBtn btn)
    {
        uiItems.Remove(btn);
        cachedUiItems.Add(btn);
        // The renamed, deactivated button stays parented under the grid but is out of use until
        // AddUiItem takes it back.
        btn.name = "zz_Cached";
        btn.SetActive(false);
    }

    /// <summary>
    /// Tag "Item" opens ItemLocateMenu; its second callback closes this menu. Any other tag tries
    /// to place the item back in the park and shows a popup if that fails.
    /// </summary>
    private void OnClickedUiItemButton(ObmeliaBtn btn)
    {
        var item = btn.data as ViewableItem;

        if (item["Tag"] == "Item")
        {
            closeOnGetEscapeKeyUp = false;
            ItemLocateMenu.Ref.OpenMenu(item, "Inventory", string.Empty,
                () =>
            {
                this.InvokeOBMELIA(0, () =>
                {
                    closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                });
            },
                () =>
                {
                    CloseButton();
                    return null;
                });
        }
        else
        {
            closeOnGetEscapeKeyUp = false;
            if (MoveItemOutOfStorage(item) == false)
            {
                MessagePopupMenu.Ref.OpenMenu("Inventory",
                    string.Format("You cannot place {0}, there is not enough room!", item["Display Name"]),
                    false,
                    new System.Action<string>((option) =>
                    {
                        this.InvokeOBMELIA(0, () =>
                        {
                            closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                        });
                    }), new string[] { });
            }
            else
            {
                CloseButton();
            }
        }
    }

    /// <summary>
    /// Runs the checks in order, and the first failure sets reason and returns false: a concession
    /// under construction, an in-progress task attached to the same scene object, an item with a
    /// Character, or any "TaskLocation-" child that has children. On success, reason stays empty.
    /// </summary>
    public bool CanItemMoveToStorage(Decoration deco, out string reason)
    {
        var item = deco.data;
        reason = string.Empty;

        if (deco.toolData.type == DecorationInfo.DecorationType.Concession)
        {
            var c = deco.sceneObject.GetComponent<ConcessionScript>();
            if (c.concessionData.underConstruction)
            {
                reason = "Building is under construction!";
                return false;
            }
        }

        foreach (var task in MainControlScript.Instance.taskDatas)
        {
            if (task.inProgress && task.attachedToDecoration != null && task.attachedToDecoration.sceneObject == deco.sceneObject)
            {
                reason = "Object is being used for task!";
                return false;
            }
        }
        if (string.IsNullOrEmpty(item["Character"]) == false)
        {
            reason = "This is too important to put away!";
            return false;
        }
        if (deco.sceneObject.GetComponentsInChildren<Transform>(true).Count(child => child.name.Contains("TaskLocation-") && child.childCount != 0) > 0)
        {
            reason = "Object is being used for task!";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Takes the decoration out of the layout's collisions and sends "PlaceInStorage" to its scene
    /// object. It then moves one unit from the placed quantity to the redeemable and stored counts
    /// and saves. The category is emptied so the next OpenMenu rebuilds the list.
    /// </summary>
    private void MoveItemToStorage(Decoration deco)
    {
        var item = deco.data;

        LayoutScript.Ref.setCollisions(deco, false, false);

        deco.sceneObject.SendMessage("PlaceInStorage");

        Inventory.IncrementItemQuantity(item.ID, -1);
        Inventory.IncrementItemRedeemableQuantity(item.ID, 1);
        Inventory.IncrementItemStoredQuantity(item.ID, 1);
        MainControlScript.Save();
        currentCategory = string.Empty;
    }

    /// <summary>
    /// Places a stored building or decoration by running a purchase at price 0; any other tag
    /// returns false without purchasing. A null result from PurchaseDecoration counts as failure.
    /// On success the menu closes, and the new object is selected and put into new-purchase edit
    /// mode.
    /// </summary>
    private bool MoveItemOutOfStorage(ViewableItem item)
    {
        if (item["Tag"] != "Building" && item["Tag"] != "Decoration")
        {
            return false;
        }

        // These price settings are written before PurchaseDecoration so the placement costs
        // nothing.
        MainControlScript.parkSceneController.PurchasePriceType = MainControlScript.CurrencyTypes.RealMoney;
        MainControlScript.parkSceneController.PurchasePrice = 0;

        var result = LayoutScript.Ref.PurchaseDecoration(item.ID, string.Empty);
        if (result != null)
        {
            CloseButton();
            MainControlScript.parkSceneController.SelectEditObject(result);
            MainControlScript.parkSceneController.EditModeNewPurchase();
            currentCategory = string.Empty;
            return true;
        }
        return false;
    }
}
