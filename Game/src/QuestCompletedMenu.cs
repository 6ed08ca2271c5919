/*
 * Shows a congratulation screen for each completed quest, one at a time. Completed quests gather
 * in a static queue. OnQuestCompleted or Start launches a coroutine that waits until no other menu
 * root is active, then opens the menu on the first quest in the queue. OpenMenu picks the
 * character-unlock layout or the plain one, fills in the rewards and may spawn a 3D model of the
 * unlocked character. CloseButton drops that quest and reopens for the next one until the queue is
 * empty, then restores the icon panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class QuestCompletedMenu : MenuScript
{
    /// <summary>
    /// Set in Awake; OnQuestCompleted opens the menu only when it is set.
    /// </summary>
    public static QuestCompletedMenu Ref;
    public static List<Quest> completedQuestsQueue = new List<Quest>();

    public static void OnQuestCompleted(Quest quest)
    {
        // Quest has no Equals override, so this skips the same instance added twice, not separate
        // copies of one quest.
        if (!completedQuestsQueue.Contains(quest))
            completedQuestsQueue.Add(quest);

        // If the menu is already open, the quest just waits in the queue and CloseButton shows it
        // later.
        if (Ref && !Ref.isOpen && !Ref.running_TryOpenMenuCR)
            Ref.StartCoroutine(Ref.TryOpenMenuCR());
    }

    public Transform withoutCharMenu;
    public Transform withCharMenu;
    [SerializeField]
    Transform _3dRoot, _3dMainCam;
    [SerializeField]
    Transform characterSpawn;
    ddCharacterModel model;

    void Awake()
    {
        Ref = this;
    }

    protected override void Start()
    {
        base.Start();
        // Hidden first: with no other menu open, the menu opens within this call and shows the
        // unlocked character in it.
        _3dRoot.SetActive(false);
        if (completedQuestsQueue.Count > 0)
            StartCoroutine(TryOpenMenuCR());
    }

    internal bool running_TryOpenMenuCR;
    /// <summary>
    /// used for waiting to open menu until another menu is closed
    /// </summary>
    /// <returns></returns>
    IEnumerator TryOpenMenuCR()
    {
        // Guard so that only one waiting coroutine runs; OnQuestCompleted also checks the flag
        // before starting one.
        if (running_TryOpenMenuCR)
            yield break;
        running_TryOpenMenuCR = true;

        while (true)
        {
            bool canOpen = true;
            if (canOpen)
            {
                // Any active menu root other than this menu's own blocks opening; the check
                // repeats every 0.1 seconds.
                foreach (var GO in MainControlScript.parkSceneController.MenuRootsToCheck)
                {
                    if (GO != menuRoot && GO.activeInHierarchy)
                    {
                        canOpen = false;
                        break;
                    }
                }
            }

            if (canOpen)
                break;

            yield return new WaitForSeconds(0.1f);
        }

        running_TryOpenMenuCR = false;
        OpenMenu();
    }

    Quest questDisplayed;

    public override void OpenMenu()
    {
        // Opening with an empty queue closes an open menu instead of showing an empty one.
        if (completedQuestsQueue.Count == 0)
        {
            if (isOpen) CloseButton();
            return;
        }

        MainControlScript.parkSceneController.IconPanel.SetActive(false);
        base.OpenMenu();

        questDisplayed = completedQuestsQueue[0];

        Transform menu;
        bool unlockedCharacter = false;
        string charName = string.Empty, charID = string.Empty;
        // The first objective of type "Unlock Character" that names a character selects the unlock
        // layout and that character.
        foreach (var obj in completedQuestsQueue[0].objectives)
        {
            if (obj["Objective"] == "Unlock Character" && !String.IsNullOrEmpty(obj["Character"]))
            {
                charID = obj["Character"];
                charName = GenericEditor.GetItem(charID)["Display Name"];
                unlockedCharacter = true;
                break;
            }
        }

        menu = unlockedCharacter ? withCharMenu : withoutCharMenu;
        withCharMenu.SetActive(unlockedCharacter);
        withoutCharMenu.SetActive(!unlockedCharacter);

        Debug.Log("doNotActivateMenuRootOnOpen>>" + doNotActivateMenuRootOnOpen);
        // The character name and 3D model are set up only when the inherited
        // doNotActivateMenuRootOnOpen is off.
        if (unlockedCharacter && !doNotActivateMenuRootOnOpen)
        {
            menu.FindRecursive("CharName").SetText("UNLOCKED\n" + charName.ToUpper());
            _3dRoot.SetActive(true);
            _3dMainCam.SetActive(true);
            Spawn3dCharacter(charID);
        }

        menu.FindRecursive("Desc").SetText(String.Format("Congratulations, you have completed the quest \"{0}\"!", questDisplayed.data["Display Name"]));

        menu.FindRecursive("SoftCurrencyGroup").SetActive(questDisplayed.data["Soft Currency Reward"] != null && questDisplayed.data["Soft Currency Reward"].Int() > 0);
        menu.FindRecursive("HardCurrencyGroup").SetActive(questDisplayed.data["Hard Currency Reward"] != null && questDisplayed.data["Hard Currency Reward"].Int() > 0);
        menu.FindRecursive("XpGroup").SetActive(questDisplayed.data["XP Reward"] != null && questDisplayed.data["XP Reward"].Int() > 0);

        if(menu.FindRecursive("SoftCurrencyGroup").gameObject.activeSelf)
        {
            menu.FindRecursive("SoftCurrencyReward").SetText(questDisplayed.data["Soft Currency Reward"]);
            menu.FindRecursive("SoftCurrencyIcon").SetIconKeepSizePreserveRatio("Icons/Items/icon-coins");
        }
        else if(questDisplayed.data["Event Currency Reward"] != null && questDisplayed.data["Event Currency Reward"].Int() > 0)
        {
            // Event currency reuses the soft currency slot, but only when no soft reward is shown;
            // for example, soft 0 and event 50 shows 50 with the event currency's icon.
            menu.FindRecursive("SoftCurrencyGroup").SetActive(true);
            menu.FindRecursive("SoftCurrencyReward").SetText(questDisplayed.data["Event Currency Reward"]);
            menu.FindRecursive("SoftCurrencyIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(questDisplayed.data["Event Currency"]));
        }

        if(menu.FindRecursive("HardCurrencyGroup").gameObject.activeSelf)
        {
            menu.FindRecursive("HardCurrencyReward").SetText(questDisplayed.data["Hard Currency Reward"]);
            menu.FindRecursive("HardCurrencyIcon").SetIconKeepSizePreserveRatio("Icons/Items/icon-keys");
        }

        if(menu.FindRecursive("XpGroup").gameObject.activeSelf)
        {
            menu.FindRecursive("XpReward").SetText(questDisplayed.data["XP Reward"]);
            menu.FindRecursive("XpIcon").SetIconKeepSizePreserveRatio("Icons/Items/icon-XP");
        }

        Sound.Play(ParkSceneScript.m.sfxQuestCompleted);
    }

    public override void CloseButton()
    {
        // Removing the quest first means the call to OpenMenu below shows the next queued quest.
        completedQuestsQueue.Remove(questDisplayed);
        Destroy3dCharacter();

        if (completedQuestsQueue.Count > 0)
            OpenMenu();
        else
        {
            MainControlScript.parkSceneController.IconPanel.SetActive(true);
            ddCharacter.RefreshAllInidcators();
            base.CloseButton();
        }
    }

    void Spawn3dCharacter(string charId)
    {
        var item = GenericEditor.GetItem(charId);
        // Any previous model is destroyed before a new one is created at characterSpawn.
        if (!!model)
            Destroy(model.gameObject);
        model = ddCharacterModel.CreateModel(item, characterSpawn, false);
        if (!!model)
        {
            const float scale = 1;
            model.transform.localScale = Vector3.one * scale;
            model.SetAnim(ddCharAnims.Idle);
        }
    }

    /// <summary>
    /// Hides the 3D camera and root again, matching the hidden state that Start sets.
    /// </summary>
    void Destroy3dCharacter()
    {
        _3dMainCam.SetActive(false);
        _3dRoot.SetActive(false);
        if (!!model)
            Destroy(model.gameObject);
    }
}
