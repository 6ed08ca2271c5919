/*
 * Runs the menu where a player unlocks a character by handing in the items it requires. OpenMenu
 * stores the chosen character, builds one row per unlock requirement in SetupItems, and then zooms
 * the camera in before fading the panel in. itemsShown links each row object to its requirement
 * entry, and the button callbacks look rows up in it. Inventory changes rebuild the rows while the
 * menu is visible. Once every requirement reports Left as "0", the static UnlockCharacter grants
 * the character and shows fireworks, using the instance stored in Ref by Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterUnlockMenu : MenuScript
{
    /// <summary>
    /// Raised from UnlockCharacter with the unlocked item, before the menu closes or fireworks
    /// start.
    /// </summary>
    public event System.Action<ViewableItem> OnCharacterUnlocked;

    /// <summary>
    /// Adds one unit only when the quantity is zero or below, so calling this twice still leaves
    /// quantity 1. It then notifies listeners, shows fireworks and refreshes quests. This relies on
    /// Ref having been set by Awake.
    /// </summary>
    public static void UnlockCharacter(ViewableItem charData)
    {
        if (Inventory.GetItemQuantity(charData.ID) <= 0)
        {
            Inventory.IncrementItemQuantity(charData.ID, 1);
        }


        if (Ref.OnCharacterUnlocked != null)
        {
            Ref.OnCharacterUnlocked(charData);
        }

        // When the menu is open, fireworks are deferred through doFireworks and play after
        // CloseButton's camera zoom-out finishes. Otherwise they play at once.
        if (Ref.isOpen)
        {
            Ref.doFireworks = true;
            Ref.CloseButton();
        }
        else
        {
            MainControlScript.Instance.CreateFireworksOnScreen();
        }

        QuestManager.RefreshQuests(true);
    }

    public static CharacterUnlockMenu Ref;
    public UIDraggablePanel ScrollParent;
    public UIPanel menuPanel;
    /// <summary>
    /// Captured in Start and restored by SetupItems, so every rebuild starts scrolled to the top.
    /// </summary>
    private Vector3 ScrollParentOrgPos;
    public float menuPanelFadeTransitionTime=0.3f;
    public GameObject ItemTemplate;
    /// <summary>
    /// Keys are the cloned row objects and values are their requirement entries. The buttons carry
    /// the row as data, and callbacks use it as the lookup key.
    /// </summary>
    internal Dictionary<GameObject, SerializableSortedStrings> itemsShown = new Dictionary<GameObject, SerializableSortedStrings>();
    [NonSerialized]
    private readonly bool submitAllItemsAtOnce = true;
    internal float transitionTime;
    internal ddCharacter Char;
    internal ViewableItem data;
    /// <summary>
    /// Set by UnlockCharacter while the menu is open. It is read and cleared in CloseButton's
    /// zoom-out callback.
    /// </summary>
    private bool doFireworks = false;

    private void Awake()
    {
        Ref = this;
    }

    protected override void Start()
    {
        ScrollParentOrgPos = ScrollParent.gameObject.transform.localPosition;
        base.Start();
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled menu gets no inventory callbacks.
        Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
    }

    void OnDisable()
    {
        Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
    }

    void OnItemQuantityChanged(string id, int amount)
    {
        // Skips rebuilding while the menu is hidden.
        if (!gameObject.activeInHierarchy || !menuRoot.activeInHierarchy) return;
        // Rebuilds only when the changed id belongs to one of the shown requirements.
        if (itemsShown.Values.Any(unlockDataEntry => unlockDataEntry["ID"] == id))
        {
            RefreshItems();
        }
    }

    /// <summary>
    /// SetupItems resets the scroll position, so it is cached and restored here to keep the
    /// player's place. Nothing happens until OpenMenu has set Char.
    /// </summary>
    public void RefreshItems()
    {
        if (Char != null)
        {

            var caches = ScrollParent.transform.localPosition;
            SetupItems();
            ScrollParent.transform.localPosition = caches; 

        }
    }

    void SetupItems()
    {
 
        ScrollParent.transform.localPosition = ScrollParentOrgPos;

        foreach (GameObject go in itemsShown.Keys)
        {
            go.SetActive(false);
            // Destroy takes effect later in the frame, so the row is hidden first to drop it from
            // view immediately.
            Destroy(go);
        }
        itemsShown.Clear();

        List<SerializableSortedStrings> entrys = UnlockItemHelper.GetUnlockData(data.ID);

        // A null result leaves the list empty, with no rows.
        if (entrys == null) return;

        //check if unlock is complete
        if (entrys.All(entry => entry["Left"] == "0"))
        {
            CloseButton();

            return;
        }


        entrys.Sort(UnlockItemHelper.SortUnlockData());

        // The template is active while it is cloned so the copies start active. It is hidden again
        // at the end so it never shows in the grid.
        ItemTemplate.SetActive(true);
        foreach (SerializableSortedStrings unlockDataEntry in entrys)
        {
            GameObject UnlockItemEntry = Instantiate(ItemTemplate) as GameObject;
            UnlockItemEntry.SetActive(true);
            Transform ty = UnlockItemEntry.transform;
            ty.parent = ItemTemplate.transform.parent;
            ty.localPosition = ItemTemplate.transform.localPosition;
            ty.localRotation = ItemTemplate.transform.localRotation;
            ty.localScale = ItemTemplate.transform.localScale;
            ViewableItem item = GenericEditor.GetItem(unlockDataEntry["ID"]);

            int quantity = Inventory.GetItemQuantity(item.ID);

            ObmeliaBtn btnSubmit = ty.FindRecursive("SubmitButton").GetComponent<ObmeliaBtn>();
            ObmeliaBtn btnInfo = ty.FindRecursive("ItemInfoButton").GetComponent<ObmeliaBtn>();
            ObmeliaBtn btnFind = ty.FindRecursive("FindButton").GetComponent<ObmeliaBtn>();

            // All three buttons carry the row object so their callbacks can find its entry in
            // itemsShown.
            btnFind.data = btnSubmit.data = btnInfo.data = UnlockItemEntry;

            btnSubmit.clickable = btnInfo.clickable = true;
            btnSubmit.OnClickCallback = new Action<ObmeliaBtn>(SubmitBtnClicked);

            btnFind.OnClickCallback = btnInfo.OnClickCallback = new Action<ObmeliaBtn>(InfoBtnClicked);

            // Shows Available over Total, for example "3/5".
            ty.FindRecursive("ProgressText").SetText(string.Format("{0}/{1}", unlockDataEntry["Available"].Int(), unlockDataEntry["Total"]));

            Transform icon = UnlockItemEntry.FindRecursive("Icon");
            icon.SetIconKeepSizePreserveRatio(item.GetIconPathWithName(), true);
            ToolHelper.SetRarityIcon(UnlockItemEntry.FindRecursive("RarityCircle"), item);
            
            // True shows Submit and false shows Find. The icon stays white in both states.
            Action<bool> changeState = delegate(bool state)
            {
                if (state)
                {
                    btnSubmit.SetActive(true);
                    btnFind.SetActive(false);
                    icon.SetColorUI(Color.white);
                }
                else
                {
                    btnSubmit.SetActive(false);
                    btnFind.SetActive(true);
                    icon.SetColorUI(Color.white);
                }

            };

            if (unlockDataEntry["Left"].Int() > 0)
            {
                ty.FindRecursive("CheckMark").SetActive(false);
                
                if (quantity > 0)
                {
                    if (submitAllItemsAtOnce)
                    {
                        // Example: with Left 5, a quantity of 3 shows Find, while a quantity of 5
                        // or more shows Submit.
                        if (quantity < unlockDataEntry["Left"].Int())
                        {
                            changeState(false);
                        }
                        else
                        {
                            changeState(true);
                        }
                    }
                    else
                    {
                        changeState(true);
                    }
                }
                else
                {
                    changeState(false);
                }
            }
            else
            {
                // A finished requirement shows a check mark and no buttons.
                ty.FindRecursive("CheckMark").SetActive(true);
                btnSubmit.SetActive(false);
                btnFind.SetActive(false);
                icon.SetColorUI(Color.white);
            }
            itemsShown.Add(UnlockItemEntry, unlockDataEntry);
        }
        ItemTemplate.SetActive(false);
        // Asks the grid to lay out the newly added rows.
        ItemTemplate.transform.parent.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Hands in the row's item, using its full Left amount under submitAllItemsAtOnce. On success
    /// it saves, logs a metric and re-reads the requirements. If all are met it unlocks the
    /// character, and otherwise it rebuilds the rows.
    /// </summary>
    void SubmitBtnClicked(ObmeliaBtn btn)
    {
        GameObject UnlockItemEntry = btn.data as GameObject;
        SerializableSortedStrings unlockData = itemsShown[UnlockItemEntry];

        int amountToConsume = 0;
        if (submitAllItemsAtOnce)
        {
            amountToConsume = unlockData["Left"].Int();
        }
        else
        {
            amountToConsume = 1;
        }

        if (UnlockItemHelper.UseItemTowardsUnlock(data.ID, unlockData["ID"], amountToConsume))
        {
            MainControlScript.Save();
			 
            ViewableItem itemUsed = GenericEditor.GetItem(unlockData["ID"]);
		
		Plugins.m.LogMetricGPC2("Item_Submitted",data["Display Name"], itemUsed["Display Name"],amountToConsume.ToString(),string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,MainControlScript.Instance.PlayerLevel.ToString(),string.Empty);
		


            List<SerializableSortedStrings> entrys = UnlockItemHelper.GetUnlockData(data.ID);

            if (entrys != null)
            {
                if (entrys.All(entry => entry["Left"] == "0"))
                {
                    Plugins.m.sendRGA("Character_Unlocked", data["Display Name"] + ";;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
                    UnlockCharacter(data);
                    // Returns here because UnlockCharacter closes the menu, so no rebuild is
                    // needed.
                    return;
                }
            }

        }
        else
        {
            // After a failed hand-in, the rows are still rebuilt below.
            Debug.LogError("Could not use item towards character unlock\n" + unlockData["ID"]);
        }
        RefreshItems();
    }

    /// <summary>
    /// Opens the item-locate menu for the row's item, with metric fields filled in first.
    /// </summary>
    void InfoBtnClicked(ObmeliaBtn btn)
    {
        GameObject UnlockItemEntry = btn.data as GameObject;
        SerializableSortedStrings unlockData = itemsShown[UnlockItemEntry];
        ViewableItem item = GenericEditor.GetItem(unlockData["ID"]);
        // Stops this menu closing on Escape while the locate menu is up. The first callback
        // restores the default through InvokeOBMELIA with 0.
        closeOnGetEscapeKeyUp = false;
        ItemLocateMenu.Ref.metricData_Buy_Item = "Unlocking_Char";
        ItemLocateMenu.Ref.metricData_Task_Go = "Character_Tap;" + Char.data["Display Name"];
        ItemLocateMenu.Ref.OpenMenu(item, "Inventory",item["Display Name"], delegate
        {
            this.InvokeOBMELIA(0,delegate
            {
                closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
            });
        },
        delegate
        {
			CloseButton();
            return GameUtil.WaitForGameObjectActiveSelf(menuRoot, false);
        });
    }

    /// <summary>
    /// Fades the panel out and zooms the camera out. The base close and any pending fireworks run
    /// only after the zoom-out finishes.
    /// </summary>
    public override void CloseButton()
    {
        GameUtil.FadePanelsRecursive(menuPanel, false, menuPanelFadeTransitionTime);
        MainControlScript.parkSceneController.DoCameraZoomOutFromCharacter(Char, MainControlScript.parkSceneController.npcCloseUpCamSettings, delegate
        {
            if (doFireworks)
            {
                doFireworks = false;
                MainControlScript.Instance.CreateFireworksOnScreen();
            }
            base.CloseButton();
        });
    }

    public void OpenMenu(ddCharacter ddChar)
    {
        // Refuses to open during a camera zoom, or while any other listed menu root is active.
        if(MainControlScript.parkSceneController.zoomingCamera)
        {
            Debug.LogWarning("In process of zoomingCamera already");
            return;
        }
        foreach(GameObject rootGO in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            if(rootGO != menuRoot && rootGO.activeInHierarchy)
            {
                return;
            }
        }

        // Char and data are set before SetupItems and the title, which both read data.
        Char = ddChar;
        data = Char.data;
        base.OpenMenu();
        transform.FindRecursive("Character Name").SetText("Unlock " + data["Display Name"]);
        SetupItems();
        ScrollParent.repositionClipping = true;
        // Hides the panel instantly with a zero duration. It fades in only once the camera zoom-in
        // completes.
        GameUtil.FadePanelsRecursive(menuPanel, false, 0);
        MainControlScript.parkSceneController.DoCameraZoomInOnCharacter(Char, MainControlScript.parkSceneController.npcCloseUpCamSettings, delegate
        {
            GameUtil.FadePanelsRecursive(menuPanel, true, menuPanelFadeTransitionTime);
        });
    }
}
