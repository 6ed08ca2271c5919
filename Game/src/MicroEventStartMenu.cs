/*
 * Shows a popup describing a micro event: its character model on a 3D stage, its texts and the
 * icons of its per-action rewards. OpenMenu starts a coroutine that waits for a quiet moment
 * before filling in and opening the menu, and CloseButton undoes each piece of that setup. While
 * the menu is open, Update closes it if the event was active when the menu opened and has since
 * ended.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MicroEventStartMenu : MenuScript
{
    public static MicroEventStartMenu Ref;
    public MicroEventData data { get; private set; }

    // This is the stuff that should be on as long as the menu is open
    [SerializeField]
    private Transform _3dRoot;
    private Transform characterSpawn;
    private ddCharacterModel model;

    /// <summary>
    /// Found by name in Awake; CloseButton resets each of them to placeholder text.
    /// </summary>
    private Transform txtTitle, txtDesc, txtItemDrop, txtTimeBonus, template;
    private UIGrid grid;
    public List<Transform> uiItems {get; private set;}

    /// <summary>
    /// Recorded at open so that Update auto-closes only menus shown for a running event; a menu
    /// shown for an inactive event stays until the player closes it.
    /// </summary>
    private bool eventWasActiveOnMenuOpen;

    private bool runningOpenMenuCR;

    void Awake()
    {
        Ref = this;
        uiItems = new List<Transform>();

        grid = transform.FindRecursive("Grid").GetComponent<UIGrid>();

        characterSpawn = _3dRoot.FindRecursive("CharacterRoot");
        _3dRoot.SetActive(false);

        txtTitle = transform.FindRecursive("TitleText");
        txtDesc = transform.FindRecursive("Desc");
        txtItemDrop = transform.FindRecursive("Item Drops Text");
        txtTimeBonus = transform.FindRecursive("Time Bonus Text");

        // Hidden source for the reward icons; OpenMenuCR copies it and CloseButton destroys each
        // copy.
        template = transform.FindRecursive("ItemDropTemplate");
        template.SetActive(false);
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    public void OpenMenu(MicroEventData Data)
    {
        StartCoroutine(OpenMenuCR(Data));
    }

    private IEnumerator OpenMenuCR(MicroEventData Data)
    {
        float readyToOpenTimer = 0.2f; // Have to wait 0.2 seconds and buffer because the RampageCountdownRoutine lags behind by 1 frame when Rampage ends.

        // The timer runs down only while the park is loaded and no other menu root is active, and
        // it resets to 0.2 whenever that fails, so the menu opens after 0.2 seconds of continuous
        // quiet.
        for (;;)
        {
            // if game is loaded and no other MenuScript is open
            if (ParkSceneScript.m && ParkSceneScript.m.loadedPark &&
                !MainControlScript.parkSceneController.MenuRootsToCheck.Any(GO => GO != null && GO != menuRoot && GO.activeInHierarchy))
            {
                // we're already open
                if (isOpen)
                {
                    // Unless another event is spawning
                    if (data == Data)
                        yield break;
                    else
                    {
                        // The same event being open ends the wait above; a different event keeps
                        // waiting here until this menu closes, then shows itself.
                        readyToOpenTimer = 0.2f;
                        yield return 0;
                    }
                }
                else
                    if ((readyToOpenTimer -= Time.deltaTime) < 0)
                    break;
                else
                    yield return 0;
            }
            else
            {
                readyToOpenTimer = 0.2f;
                yield return 0;
            }
        }

        data = Data;
        eventWasActiveOnMenuOpen = data.active;

        model = ddCharacterModel.CreateModel(data.characterData, characterSpawn, false);
        if (model)
        {
            float modelScale = data.data["Menu Character Scale"].Float();
            // A missing or non-positive scale falls back to 1.
            if(modelScale <= 0)
            {
                modelScale = 1f;
            }
            model.transform.localScale = Vector3.one * modelScale;
            model.SetAnim(ddCharAnims.Idle);
        }

        _3dRoot.SetActive(true);
        Transform tempUi; // Use this for any temporary visual they need to be resizing



        txtTitle.SetText(data.data["Title"]);
        txtDesc.SetText(data.data["Desc"]);
        txtItemDrop.SetText(data.data["Item Drop Text"]);
        txtTimeBonus.SetText(data.data["Time Bonus Text"]);



        List < SerializableSortedStrings > rewards = Rewards.GetAllPossibleRewardsData(GenericEditor.GetGroup("Group_Rewards_1_" + data.data.ID));

        int i = 0;
        // Shows at most one grid line, e.g. 7 rewards with maxPerLine 4 show only the first 4.
        while (i < rewards.Count && i < grid.maxPerLine)
        {
            tempUi = template.CopyNGUI();
            uiItems.Add(tempUi);
            tempUi.name = rewards[i]["Display Name"];

            tempUi.SetActive(true);
            tempUi.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(rewards[i]), true);

            i++;
        }

        // Makes the grid lay out the new copies.
        grid.repositionNow = true;

        base.OpenMenu();

        runningOpenMenuCR = false;
    }

    public override void CloseButton()
    {
        base.CloseButton();
        _3dRoot.SetActive(false);

        txtTitle.SetText("Undefined");
        txtDesc.SetText("Undefined");
        txtItemDrop.SetText("Undefined");
        txtTimeBonus.SetText("Undefined");

        // Destroys the icon copies made on open, so reopening starts from an empty grid.
        foreach (Transform uiItem in uiItems)
            Destroy(uiItem.gameObject);

        uiItems.Clear();

        if (model)
            Destroy(model.gameObject);


        Plugins.m.LogMetricGPC2("Zombie_Infe_Popup", "OK", null, null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString());
    }

    protected override void OnGetEscapeKeyUp()
    {
        base.OnGetEscapeKeyUp();
    }

    void Update()
    {
        // data is tested through its implicit bool operator, which is a null check.
        if (isOpen && data && eventWasActiveOnMenuOpen && !data.active)
        {
            CloseButton();
        }
    }
}
