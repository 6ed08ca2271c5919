/*
 * Shows one level-up popup per entry in a static queue, in queued order. StartCR waits for the
 * park to load before the first open, and Update reopens the menu whenever levels arrive while it
 * is closed. OpenMenu dequeues a level, plays its sound, spawns characters from the matching
 * exp-table row and lists each building or decoration unlocked at that level. CloseButton destroys
 * what OpenMenu built, then opens the next queued level or, when none remain, restores the park UI
 * and saves.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class LevelUpMenuScript : MenuScript
{
    /// <summary>
    /// Static, so levels can be queued from anywhere, even before this menu exists; entries are
    /// consumed from index 0.
    /// </summary>
    public static List<int> queuedLevels= new List<int>();
    public static void QueueLevel(int level)
    {
        queuedLevels.Add(level);
    }

    public Transform characters3dRoot;

    void Awake()
    {
        this.menuRoot.SetActive(true);
    }

    Transform ItemTemplate;
    UIDraggablePanel dragPanel;
    UIGrid grid;
    List<Transform> uiItems = new List<Transform>();
    List<ddCharacterModel> characterModels = new List<ddCharacterModel>();
    int newLevel = 1;
    public UILabel LevelText;
    public AudioSource LevelUpSFX;
    protected override void Start()
    {
        setSoundFXvol();

        this.dragPanel = GetComponentInChildren<UIDraggablePanel>();
        this.grid = GetComponentInChildren<UIGrid>();

        this.ItemTemplate = this.transform.FindRecursive("ItemTemplate");
        this.ItemTemplate.SetActive(false);

        base.Start();

        StartCoroutine(this.StartCR());
    }

    bool startDone = false;
    /// <summary>
    /// Polls every frame until the park reports loaded, waits half a second, then opens if anything
    /// is queued; startDone keeps Update from opening earlier.
    /// </summary>
    System.Collections.IEnumerator StartCR()
    {
        while (!MainControlScript.parkSceneController.loadedPark)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(0.5f);
        if (queuedLevels.Count != 0)
        {
            OpenMenu();
        }
        startDone = true;
    }

    void setSoundFXvol()
    {
        AudioSource sound = GetComponentInChildren<AudioSource>();
        if (sound)
        {
            sound.volume *= Client.GetFloat("Options_FxVol");
        }
    }

    public override void OpenMenu()
    {
        // With an empty queue the menu closes if open, and CloseButton then restores the park UI,
        // and returns.
        if (LevelUpMenuScript.queuedLevels.Count == 0)
        {
            if (this.isOpen) this.CloseButton();
            return;
        }
        // If any other checked menu is active, this root is hidden and the method returns before
        // dequeuing, so the level stays queued for a later OpenMenu call.
        foreach (GameObject otherMenuRoot in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            if (otherMenuRoot != this.menuRoot && otherMenuRoot.activeInHierarchy)
            {
                this.menuRoot.SetActive(false);
                return;
            }
        }
        
        base.OpenMenu();

        MainControlScript.parkSceneController.IconPanel.SetActive(false);

        MainControlScript.Instance.LevelUpEffect.SetActive(true);

        MainControlScript.parkSceneController.CrossfadeMusic(LevelUpSFX);
        setSoundFXvol();

        // Takes the front of the queue: queuing 3 then 4 shows level 3 now and level 4 on the next
        // open.
        this.newLevel = queuedLevels[0];
        LevelUpMenuScript.queuedLevels.RemoveAt(0);

        // Get character data
        ViewableItem expData = GenericEditor.GetGroup("Group_ExpTable").FirstOrDefault(entry => entry["Level"].Int() == this.newLevel);
        // expData is the exp-table row whose Level equals newLevel; without one, no sound or
        // characters appear but unlocked items are still listed.
        if (expData != null)
        {
            if (!string.IsNullOrEmpty(expData["Sound"]))
            {
                AudioClip lvlUpSFx = Resources.Load<AudioClip>("Audio Files/" + expData["Sound"]);
                if (lvlUpSFx != null)
                {
                    Sound.Play(lvlUpSFx, null);
                }
                else
                {
                    Debug.LogWarning("Missing resource: Audio Files/" + expData["Sound"]);
                }
            }

            string[] sides = { "Left", "Right" };
            foreach (string side in sides)
            {
                // A side with an empty character column is skipped, so zero, one or two models may
                // be created under LeftCharacterRoot and RightCharacterRoot.
                if (string.IsNullOrEmpty(expData[side + " Character"])) continue;
                
                Transform root = characters3dRoot.FindRecursive(side + "CharacterRoot");
                ViewableItem character3dItem = GenericEditor.GetItem(expData[side + " Character"]);
                ddCharacterModel ddCharacter = ddCharacterModel.CreateModel(character3dItem, root);
                if (ddCharacter)
                {
                    this.characterModels.Add(ddCharacter);

                    if (!string.IsNullOrEmpty(expData[side + " Character Action Prefab"]))
                    {
                        GameObject prefab = Res.Load(expData[side + " Character Action Prefab"], "Dialog Actions/");

                        prefab.SendMessage("Setup", ddCharacter);
                    }
                }
            }
        }
        MainControlScript.Instance.CreateFireworksOnScreen();

        Vector3 pos = this.grid.transform.localPosition;
        pos.x = -260;
        this.grid.transform.localPosition = pos;
        this.dragPanel.transform.localPosition = Vector3.zero;

        // Show unlocked items.
        List<ViewableItem> buildingList = GenericEditor.GetGroup("Group_Buildings");
        buildingList.AddRange(GenericEditor.GetGroup("Group_Decorations"));
        foreach (ViewableItem item in buildingList)
        {
            // Exact match only: an item with Level Unlocked 5 appears only in the level 5 popup.
            if (item["Level Unlocked"].Int() != newLevel) continue;
            Transform uiItem = this.ItemTemplate.CopyNGUI();
            this.uiItems.Add(uiItem);
            uiItem.SetActive(true);
            uiItem.FindRecursive("ItemName").SetText(item["Display Name"]);
            uiItem.FindRecursive("ItemIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(item));

            uiItem.FindRecursive("ItemType").SetText(item["Tag"] == "Building" ? "Building" : "Decoration");

            Transform characterRoot = uiItem.FindRecursive("Character");

            ViewableItem characterData = null;
            if (!string.IsNullOrEmpty(item["Character"]))
            {
                characterData = GenericEditor.GetItem(item["Character"]);
            }
            // The character badge shows only when the item names a character that GetItem
            // resolves; otherwise the Character node is hidden.
            if (characterData != null)
            {
                characterRoot.SetActive(true);
                uiItem.FindRecursive("CharacterIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPath(characterData) + characterData["Full Body Icon"]);
            }
            else
            {
                characterRoot.SetActive(false);
            }
        }

        this.grid.Reposition();


        this.LevelText.text = string.Format("You have reached Level {0}!", this.newLevel);

        pos = this.grid.transform.localPosition;
        // Centres short rows: one item sits at x 0, two at x -130, and three or more start at x
        // -260 like the reset above.
        if (this.uiItems.Count == 1)
        {
            pos.x = 0;
        }
        else if (this.uiItems.Count == 2)
        {
            pos.x = -130;
        }
        else
        {
            pos.x = -260;
        }
        this.grid.transform.localPosition = pos;
        this.grid.Reposition();

        this.dragPanel.enabled = true;
        Action EnableDrag = () =>
        {
            this.dragPanel.enabled = false;
        };
        // With fewer than four rows, the action handed to InvokeGPC with 0.1 disables the panel
        // that was just enabled; with four or more rows it stays enabled for dragging.
        if (this.uiItems.Count < 4) 
        {
            this.InvokeGPC(0.1f, EnableDrag);
        }
        this.dragPanel.repositionClipping = true;

        // With no rows for this level the menu closes at once; CloseButton then destroys the
        // characters just spawned and moves on to the next queued level, if any.
        if (this.uiItems.Count <= 0)
        {
            if (this.isOpen) this.CloseButton();
            return;
        }
    }

    public override void CloseButton()
    {
        foreach (ddCharacterModel characterModel in this.characterModels)
        {
            GameObject.Destroy(characterModel.gameObject);
        }
        this.characterModels.Clear();
        foreach (Transform item in this.uiItems)
        {
            item.gameObject.SetActive(false); // A sloppy fix for a bug where it activated 0 or 0.1 seconds after being destroyed, which would spam the "No attribute action: ScrollView" error, and probably cause other problems
            GameObject.Destroy(item.gameObject);
        }
        this.uiItems.Clear();

        // Show another levelup.
        if (queuedLevels.Count > 0)
        {
            // Reopening skips base.CloseButton, so the popup stays up and shows the next level;
            // park UI, music, effect, close and save follow only the last one.
            OpenMenu();
        }
        else
        {
            MainControlScript.parkSceneController.IconPanel.SetActive(true);

            MainControlScript.parkSceneController.CrossfadeMusic(LevelUpSFX);

            MainControlScript.Instance.LevelUpEffect.SetActive(false);

            base.CloseButton();
                
            MainControlScript.Save();
        }
    }

    /// <summary>
    /// Picks up levels queued while the menu is closed, but only after StartCR has set startDone.
    /// </summary>
    public void Update()
    {
        if (startDone && !isOpen && queuedLevels.Count > 0)
        {
            OpenMenu();
        }
    }
}
