/*
 * Shows a paged notice when a character is unlocked, one page per character group in
 * ParkSceneScript.m.charGroup. The unlock event from CharacterUnlockMenu starts a coroutine that
 * waits until no other menu is open, then SetupItems builds every page and scrolls to the group
 * holding the new character. Each card shows the character's ownership state, and its button
 * either sends the player to the store or moves the camera to a placed building. SetupItems fills
 * groupUiItems, unlockedCharGroup and isGroupUnlocked, and OnDragFinished reads them later to
 * update the header as pages are swiped. SetupItems subscribes the drag handler and CloseButton
 * removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterUnlockedNoticeMenu : MenuScript
{
    /// <summary>
    /// Set in Awake to the instance that woke most recently.
    /// </summary>
    public static CharacterUnlockedNoticeMenu Ref;
    // Prefabs
    public GameObject scrollPanel;
    public GameObject GroupGrid;
    public GameObject Grid;
    public GameObject GroupItemTemplate;
    public GameObject scrollBar;

    private void Awake()
    {
        Ref = this;
    }

    protected override void Start()
    {
        base.Start();
        // Relies on CharacterUnlockMenu.Ref already being assigned; OnDestroy removes the handler
        // so events are not delivered to a destroyed menu.
        CharacterUnlockMenu.Ref.OnCharacterUnlocked += OnCharacterUnlocked;
    }

    void OnDestroy()
    {
        CharacterUnlockMenu.Ref.OnCharacterUnlocked -= OnCharacterUnlocked;
    }

    void OnCharacterUnlocked(ViewableItem Data)
    {
        // Players below level 3 never get this notice.
        if (MainControlScript.Instance.PlayerLevel < 3)
            return;

        // One specific item ID never triggers the notice.
        if (Data.UniqueID == "0bc35370-1adf-488a-8f6e-a8e93b33e22c") // skip unlock other
            return;

        StartCoroutine(TryOpenMenu(Data));
    }

    /// <summary>
    /// Polls once per frame until this menu is closed and no other root in MenuRootsToCheck, other
    /// than this menu's own, is active in the hierarchy. Only then does it open.
    /// </summary>
    IEnumerator TryOpenMenu(ViewableItem Data)
    {
        while (isOpen ||
               MainControlScript.parkSceneController.MenuRootsToCheck.Any(GO => GO != menuRoot && GO.activeInHierarchy))
        {
            yield return 0;
        }

        OpenMenu(Data);
    }

    public void OpenMenu(ViewableItem Data)
    {
        OpenMenu();
        // The icon panel stays hidden while this menu is showing.
        MainControlScript.parkSceneController.IconPanel.SetActive(false);

        SetupItems(Data);
    }

    public override void CloseButton()
    {
        // Removes the handler added in SetupItems, so repeated open and close cycles never stack
        // duplicate drag callbacks.
        scrollPanel.GetComponentInParent<UIDraggablePanel>().onDragFinished -= OnDragFinished;

        base.CloseButton();
        DestroyObjs();
    }



    /// <summary>
    /// Group pages built by SetupItems and destroyed on close or on the next setup.
    /// </summary>
    List<GameObject> groupUiItems = new List<GameObject>();
    /// <summary>
    /// Index of the group that contains the unlocked character, or -1 when Data is null or matches
    /// no group.
    /// </summary>
    int unlockedCharGroup = -1;
    /// <summary>
    /// True only when every character in unlockedCharGroup is owned; it controls whether the
    /// Discription object is shown for that page.
    /// </summary>
    bool isGroupUnlocked = true;
    void SetupItems(ViewableItem Data)
    {
        unlockedCharGroup = -1;
        scrollPanel.GetComponentInParent<UIDraggablePanel>().onDragFinished += OnDragFinished;

        // Clears pages left from an earlier setup before building new ones.
        foreach (GameObject go in groupUiItems)
        {
            go.SetActive(false);
            Destroy(go);
        }
        groupUiItems.Clear();
        // The template is active while it is copied so the copies start active; it is hidden again
        // after the loop.
        GroupItemTemplate.SetActive(true);

        GameObject item;
        // Buildings that cost more than zero for one unit. Limited entries (Limit to One, or tied
        // to a Character) are dropped once a concession with that ID has already been placed.
        var buildings = GenericEditor.GetGroup("Group_Buildings")
            .Select(entry =>
                new
                {
                    entry = entry,
                    limited = entry["Limit to One"].Bool() || !string.IsNullOrEmpty(entry["Character"])
                })
            .Where(a =>
                ToolHelper.GetItemCost(a.entry, 1) > 0 &&
                !(a.limited && MainControlScript.Instance.concessionDatas.Any(a1 => a1.toolId == a.entry.ID)))
            .Select(a => a.entry)
            .ToArray();
        // Keeps only the buildings that are tied to a character; this list supplies each locked
        // character's unlock level and store target.
        List<ViewableItem> starterPackList = buildings.Where(a =>
        {
            var found = false;
            found = (!string.IsNullOrEmpty(a["Character"]));

            if (found && ToolHelper.GetItemCost(a, 1) <= 0 && Inventory.GetItemRedeemableQuantity(a.ID) <= 0)
            {
                found = false;
            }
            return found;
        }).ToList();

        isGroupUnlocked = true;
        if (Data != null)
        {
            // Finds the page to open on. If the ID appears in several groups, the last one wins.
            for (int group = 0; group < ParkSceneScript.m.charGroup.GetLength(0); group++)
                for (int i = 0; i < ParkSceneScript.m.charGroup[group].Length; i++)
                {
                    if (Data.UniqueID == ParkSceneScript.m.charGroup[group][i])
                        unlockedCharGroup = group;
                }
        }

        for (int group = 0; group < ParkSceneScript.m.charGroup.GetLength(0); group++)
        {
            Debug.Log("group no>>" + group);
            item = GroupItemTemplate.transform.CopyNGUI().gameObject;
            // The page name is the group index, which OnDragFinished parses back into a page
            // number.
            item.name = string.Empty + group;
            groupUiItems.Add(item);

            float posXOffset = 0;
            Transform ItemTemplate = item.FindRecursive("ItemTemplate");
            ItemTemplate.SetActive(true);
            for (var i = 0; i < ParkSceneScript.m.charGroup[group].Length; i++)
            {
                var Char = ItemTemplate.transform.CopyNGUI().gameObject;
                var charEntry =
                    GenericEditor.GetItem(ParkSceneScript.m.charGroup[group][i]);
                var slot = Char.FindRecursive("SlotGlow");
                // The newly unlocked character loses its stroke and gets a scale tween. Every
                // other card stops its glow rotation and shows a plain background.
                if (Data != null && Data.UniqueID == ParkSceneScript.m.charGroup[group][i])
                {
                    Char.FindRecursive("SlotStroke").SetActive(false);
                    Char.FindRecursive("Character_scaleFix").GetComponent<TweenScale>().enabled = true;
                }
                else
                {
                    slot.GetComponent<TweenRotation>().enabled = false;
                    Char.FindRecursive("SlotBg").SetActive(true);
                }


                Char.FindRecursive("CharName").SetText(charEntry["Display Name"]);
                Char.FindRecursive("CharacterFullIcon")
                    .SetIconKeepSizePreserveRatio(ToolHelper.GetIconPath(charEntry) + charEntry["Full Body Icon"],
                        true);

                var btn = Char.FindRecursive("ItemButton").GetComponent<GpcBtn>();
                // The character is not owned, so the card shows a lock and a way to obtain it.
                if (Inventory.GetItemQuantity(ParkSceneScript.m.charGroup[group][i]) <= 0)
                {
                    var levelToUnlock = -1;
                    string selectedBuildingid = null;
                    // Uses the first matching building that is not a Starter or Booster Pack.
                    // levelToUnlock stays -1 when none is found.
                    foreach (var b in starterPackList)
                    {
                        if (b["Character"] == ParkSceneScript.m.charGroup[group][i])
                        {
                            if (b["Display Name"] == "Starter Pack" || b["Display Name"] == "Booster Pack")
                                continue;
                            levelToUnlock = b.GetPropInt("Level Unlocked");
                            selectedBuildingid = b.UniqueID;
                            break;
                        }
                    }

                    // The required level has been reached, so "Get Now" sends the building ID to
                    // the store through GetCharacter.
                    if (levelToUnlock != -1 && levelToUnlock <= MainControlScript.Instance.PlayerLevel)
                    {
                        if (ParkSceneScript.m.charGroup[group][i] == "b984a6c6-43d7-4888-9c86-f9cf48ad4885" ||
                            ParkSceneScript.m.charGroup[group][i] == "34fd6351-7d6d-486c-b134-d1c53c4f795a" ||
                            ParkSceneScript.m.charGroup[group][i] == "8b5c9c3c-353b-4dff-8d85-31c86cd1c7f5")
                        {
                            btn.FindRecursive("ButtonText").SetText("Get Now");
                            btn.OnClickCallback = GetCharacter;
                            btn.data = selectedBuildingid;
                            Char.FindRecursive("UnlockText").SetActive(false);
                            Char.FindRecursive("charLock").SetActive(true);
                        }
                        else
                        {
                            btn.FindRecursive("ButtonText").SetText("Get Now");
                            btn.OnClickCallback = GetCharacter;
                            btn.data = selectedBuildingid;
                            Char.FindRecursive("UnlockText").SetActive(false);
                            Char.FindRecursive("charLock").SetActive(true);
                        }
                    }
                    else if (levelToUnlock == -1)
                    {
                        // No purchasable building names this character. "Unlock Now" stores the ID
                        // of the first building in the full group that references the character,
                        // and UnlockCharacter then moves the camera to its placed concession.
                        Char.FindRecursive("UnlockText").SetActive(false);
                        Char.FindRecursive("UnlockText").SetText("Unlock At Level " + levelToUnlock);
                        Char.FindRecursive("charLock").SetActive(true);

                        btn.FindRecursive("ButtonText").SetText("Unlock Now");
                        btn.OnClickCallback = UnlockCharacter;

                        List<ViewableItem> fullbuildings = GenericEditor.GetGroup("Group_Buildings");
                        var selectedbuilding = fullbuildings
                            .FirstOrDefault(entry => entry["Character"] == ParkSceneScript.m.charGroup[group][i]);
                        btn.data = selectedbuilding.UniqueID;
                    }
                    else if (levelToUnlock <= MainControlScript.Instance.PlayerLevel)
                    {
                        btn.FindRecursive("ButtonText").SetText("Get Now");
                        btn.OnClickCallback = GetCharacter;
                        btn.data = selectedBuildingid;
                        Char.FindRecursive("UnlockText").SetActive(false);
                        Char.FindRecursive("charLock").SetActive(true);
                    }
                    else
                    {
                        // The player is below the required level, so the button is hidden and the
                        // level is shown; for example, 7 gives "Unlock At Level 7".
                        btn.SetActive(false);
                        Char.FindRecursive("UnlockText").SetActive(true);
                        Char.FindRecursive("UnlockText").SetText("Unlock At Level " + levelToUnlock);
                        Char.FindRecursive("charLock").SetActive(true);
                    }

                    // Any unowned character in the unlocked group clears isGroupUnlocked.
                    if (unlockedCharGroup == group)
                    {
                        isGroupUnlocked = false;
                    }
                }
                else
                {
                    // An owned character has no lock, no text and no button.
                    Char.FindRecursive("UnlockText").SetActive(false);
                    Char.FindRecursive("charLock").SetActive(false);
                    btn.SetActive(false);
                }
            }

            // The holder is shifted left 100 units for each character beyond the first; for
            // example, 3 characters give -200.
            posXOffset = (-100 * (ParkSceneScript.m.charGroup[group].Length - 1));
            item.FindRecursive("holder").localPosition = new Vector3(posXOffset, -12, 0f);
            ItemTemplate.SetActive(false);
            Grid.GetComponent<UIGrid>().Reposition();
        }

        GroupItemTemplate.SetActive(false);
        GroupGrid.GetComponent<UIGrid>().Reposition();
        var panel = scrollPanel.GetComponentInParent<UIDraggablePanel>();
        // Pages sit 810 units apart, so page n is at x = -810n - 3.14; for example, group 2 gives
        // -1623.14.
        float cellWidth = 810;
        float extraPadding = -3.14f;
        // With no unlocked group the menu opens on the first page under its plain group name and
        // without the description.
        if (unlockedCharGroup == -1)
        {
            Vector3 screenPos = new Vector3(((0) * cellWidth * -1) + extraPadding, 0, 0);
            SpringPanel.Begin(panel.gameObject, screenPos, float.MaxValue);
            base.transform.FindRecursive("Discription").SetActive(false);
            base.transform.FindRecursive("TitleText").SetText(ParkSceneScript.m.groupNames[0]);
            base.transform.FindRecursive("pageNo").SetText(1 + "/" + ParkSceneScript.m.groupNames.Length);
            setScrollBar(0);
        }
        else
        {
            Vector3 screenPos = new Vector3(((unlockedCharGroup) * cellWidth * -1) + extraPadding, 0, 0);
            SpringPanel.Begin(panel.gameObject, screenPos, float.MaxValue);
            // The description appears only if isGroupUnlocked is still true after the loop.
            base.transform.FindRecursive("Discription").SetActive(isGroupUnlocked);
            base.transform.FindRecursive("TitleText")
                .SetText("NEW CHARACTER UNLOCKED IN: " + ParkSceneScript.m.groupNames[unlockedCharGroup]);
            // Page numbers are 1-based, so group index 2 of 5 shows "3/5".
            base.transform.FindRecursive("pageNo").SetText(unlockedCharGroup + 1 + "/" + ParkSceneScript.m.groupNames.Length);
            setScrollBar(unlockedCharGroup);
        }
    }

    void DestroyObjs()
    {
        foreach (GameObject go in groupUiItems)
        {
            go.SetActive(false);
            Destroy(go);
        }
        groupUiItems.Clear();
    }

    void OnDragFinished()
    {
        // The centered page's name is the index set during setup; the template itself keeps its
        // own name and is treated as page 0.
        string dragedName = GroupGrid.GetComponent<UICenterOnChild>().centeredObject.name;
        Debug.Log("OnDragFinished scrollPanel  >>" + dragedName);
        // A name that does not parse, or an index outside groupNames, throws; the empty catch then
        // leaves the header unchanged.
        try
        {
            if (dragedName == "GroupItemTemplate")
            {
                dragedName = "0";
            }
            int index = int.Parse(dragedName);
            if (index == unlockedCharGroup)
            {
                base.transform.FindRecursive("Discription").SetActive(isGroupUnlocked);
                base.transform.FindRecursive("TitleText").SetText("NEW CHARACTER UNLOCKED IN: " + ParkSceneScript.m.groupNames[index]);
            }
            else
            {
                base.transform.FindRecursive("Discription").SetActive(false);
                base.transform.FindRecursive("TitleText").SetText(ParkSceneScript.m.groupNames[index]);
            }
            base.transform.FindRecursive("pageNo").SetText(index + 1 + "/" + ParkSceneScript.m.groupNames.Length);
            setScrollBar(index);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Does nothing when btn.data is empty. Otherwise it closes this menu, destroying its pages,
    /// before opening the store on that building ID.
    /// </summary>
    void GetCharacter(GpcBtn btn)
    {
        string buildingid = btn.data as string;
        if (!string.IsNullOrEmpty(buildingid))
        {
            ViewableItem buildingEntry = GenericEditor.GetItem(buildingid);
            Debug.Log(">>>" + buildingEntry["Display Name"]);
            CloseButton();
            MainControlScript.parkSceneController.StoreMenu.OpenMenu(buildingid);
        }
    }

    /// <summary>
    /// Moves the camera to the first placed concession whose building ID matches btn.data. The menu
    /// closes whether or not a match is found.
    /// </summary>
    void UnlockCharacter(GpcBtn btn)
    {
        ConcessionData concession = null;
        string buildingid = btn.data as string;
        if (!string.IsNullOrEmpty(buildingid))
        {
            foreach (var a in MainControlScript.Instance.concessionDatas)
            {
                if (a.data.UniqueID == buildingid)
                {
                    concession = a;
                    break;
                }
            }
        }
        if (concession != null)
        {
            MainControlScript.Instance.camLookHere(concession.sceneObject.transform.position, true, true, 1f);
        }
        CloseButton();
    }

    void setScrollBar(int selction)
    {
        for (int i = 0; i < ParkSceneScript.m.groupNames.Length; i++)
        {
            // Expects one child named fg_i for each group name; the selected page is shown white
            // and the others gray.
            scrollBar.FindChild("fg_" + i).SetColorUI(selction == i ? Color.white : Color.gray);
        }
    }
}
