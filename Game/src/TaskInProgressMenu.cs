/*
 * Shows a menu for a character's task that is still running: the character's name, a countdown
 * bar, the task description, currency and XP rewards, and a drop chance for loot. OpenMenu takes
 * the task from the character and refuses to open if there is none or it is not in progress. It
 * then fills the UI parts cached in Start and rebuilds the drop-chance entries from a reward group
 * keyed by the task's ID. Both speed-up buttons hand off to TimerSpeedUpMenu, and a task-finished
 * event from the park scene closes the menu if it is showing that task.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskInProgressMenu : MenuScript {
    #region Variables

    #region Public 

    /// <summary>
    /// Static handle set in Start so other code can reach the live menu; the last instance to run
    /// Start is the one kept.
    /// </summary>
    public static TaskInProgressMenu Ref;

    #endregion

    #region Private

    Transform uiDropChances;
    Transform uiItemTemplate;
    Transform chanceLabel;

    /// <summary>
    /// Task shown by the last successful OpenMenu; OnTaskFinished compares against it by reference.
    /// </summary>
    TaskData currentTask;

    /// <summary>
    /// Drop-chance entries cloned from the template; they are destroyed and the list cleared on
    /// each OpenMenu, so entries do not pile up across openings.
    /// </summary>
    List<Transform> uiItems = new List<Transform>();
    #endregion
    #endregion

    #region Start
    protected override void Start() {
        base.Start();

        Ref = this;
        // Subscribing here lets the menu close itself when its own task finishes while it is open.
        MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;

        uiDropChances = transform.FindRecursive("DropChances");
        uiItemTemplate = transform.FindRecursive("Item Drop Template");
        chanceLabel = transform.FindRecursive("Label Chance");
    }

    #endregion

    #region Open Menu
    public void OpenMenu(ddCharacter ddChar) {
        currentTask = ddChar.GetCurrentTask();
        // Logs the character name and, through ?. and ??, the text "null" for missing values, then
        // returns without opening the menu.
        if (currentTask == null || !currentTask.inProgress) {
            Debug.LogError(string.Format("cannot show task in progress for {0}, in progress = {1}, data: {2}", ddChar.name, (currentTask?.inProgress.ToString()) ?? "null", (currentTask?.data.ToString()) ?? "null"));
            return;
        }

        base.OpenMenu();

        //Name
        transform.FindRecursive("Character Name").SetText(ddChar.data["Display Name"]);

        //Sets the timer bar
        TimerBarScript timerBar = transform.FindRecursive("Timerbar").GetComponent<TimerBarScript>();
        // The bar gets the end time and the total length; a task started at 10:00 that finishes at
        // 10:30 gives a 30-minute span.
        timerBar.SetupTimer(currentTask.finishTime, currentTask.finishTime - currentTask.timeStarted);

        //Describe what the task is
        transform.FindRecursive("Desc").SetText(currentTask.data["Display Name"]);

        // Sets up Button Speed Up Timer
        ObmeliaBtn speedupTimerButton = transform.FindRecursive("ButtonSpeedUp").GetComponent<ObmeliaBtn>();
        speedupTimerButton
            .OnClickCallback = (ObmeliaBtn bttn) => {
                // Escape-to-close is turned off while the speed-up menu is on top, so one Escape
                // press does not also close this menu.
                closeOnGetEscapeKeyUp = false;
                TimerSpeedUpMenu.Ref.OpenMenu(currentTask.finishTime, (float min, bool isFree) => {
                    TasksMenuScript.LogMetricTimerSpeedUp(currentTask, false, isFree);
                    }, () => {
                        // The zero-delay invoke defers restoring the Escape setting instead of
                        // applying it inside the close callback.
                        this.InvokeOBMELIA(0.0f, () => {
                            closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                        });
                        // Only when the speed-up has pushed past the finish time does this menu
                        // close; after 0.1 s, for the camera intro animation, the camera centres
                        // on the character.
                        if (InternetChecker.dateTimeNow > currentTask.finishTime) {
                            CloseButton();
                            // Wait camera intro-animation to play
                            this.InvokeOBMELIA(0.1f, () => {
                                MainControlScript.Instance.camLookHere(ddChar.transform.position, true, true, 1.0f);
                            });
                        }
                    });
        };

        speedupTimerButton = transform.FindRecursive("ButtonCompleteNow").GetComponent<ObmeliaBtn>();
        // The complete-now button is given its hard-currency price for this finish time before it
        // is clicked.
        TimerSpeedUpMenu.Ref.SetupCompleteNowButton( speedupTimerButton.transform, currentTask.finishTime, MainControlScript.CurrencyTypes.HardCurrency);
        speedupTimerButton.OnClickCallback = (ObmeliaBtn bttn) => {
            closeOnGetEscapeKeyUp = false;
            // This path uses dynamic hard-currency prices and logs the metric with the
            // complete-now flag true and the free flag false.
            TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(currentTask.finishTime, (float min) => {
                TasksMenuScript.LogMetricTimerSpeedUp(currentTask, true, false);
                }, () => {
                    this.InvokeOBMELIA(0.0f, () => {
                        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
                    });
                    if (InternetChecker.dateTimeNow > currentTask.finishTime) {
                        CloseButton();
                        // Wait camera intro-animation to play
                        this.InvokeOBMELIA(0.1f, () => {
                            MainControlScript.Instance.camLookHere(ddChar.transform.position, true, true, 1.0f);
                        });
                    }
                }, MainControlScript.CurrencyTypes.HardCurrency);
        };

        // Sets Currency Reward
        Transform currency = transform.FindRecursive("Currency");
        // An empty Event Currency field means the task pays soft currency; otherwise the event
        // reward amount is shown with that currency's own icon.
        if (string.IsNullOrEmpty(currentTask.data["Event Currency"])) {
            currency.FindRecursive("Amount").SetText(currentTask.data["Soft Currency Reward"]);
            currency.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(MainControlScript.CurrencyTypes.SoftCurrency, true));
        } else {
            currency.FindRecursive("Amount").SetText(currentTask.data["Event Currency Reward"]);
            currency.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(currentTask.data["Event Currency"], true));
        }

        // XP
        currency = transform.FindRecursive("XP");
        currency.FindRecursive("Amount").SetText(currentTask.data["XP Reward"]);

        // Reload the Drop chances
        foreach (Transform item in uiItems) {
            Destroy(item.gameObject);
        }
        uiItems.Clear();

        // The group name is "Group_Rewards_" plus the task ID; with no group, the drop-chance area
        // and its label are hidden.
        List<ViewableItem> rewardGroup = GenericEditor.GetGroup("Group_Rewards_" + currentTask.data.ID);
        if (rewardGroup != null) {
            chanceLabel.SetActive(true);

            List<SerializableSortedStrings> possibleRewards = Rewards.GetAllPossibleRewardsData(rewardGroup);

            // Droppable Loot
            uiDropChances.SetActive(true);
            // The template is switched on so the clone starts active, and it is switched off again
            // after cloning.
            uiItemTemplate.SetActive(true);

            // Only the first possible reward becomes an entry.
            var dropables = possibleRewards[0];
            var item_dropped = uiItemTemplate.CopyNGUI();
            item_dropped.name = dropables["Display Name"];
            // Hide that Item if it has no icon
            if (!item_dropped.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(dropables))) {
                item_dropped.SetActive(false);
            } else {
                var DropChance = dropables["DropChance"];
                // Left-pads the chance with spaces to at least three characters, so "5" becomes "
                // 5" and shows as "  5%".
                while (DropChance.Length < 3) { DropChance = " " + DropChance; }
                // Adds a leading ", " only when entries already exist; since the list was just
                // cleared, this entry gets no comma.
                item_dropped.FindRecursive("Chance").SetText((uiItems.Count > 0 ?
                    ", " : string.Empty) +
                    DropChance + "%");
            }

            item_dropped.FindRecursive("RarityCircle").SetRarityIcon(dropables);

            uiItems.Add(item_dropped);
            uiItemTemplate.SetActive(false);
        } else {
            uiDropChances.SetActive(false);
            chanceLabel.SetActive(false);
        }
    }
    #endregion

    #region Close Menu

    /// <summary>
    /// Only forwards to the base close.
    /// </summary>
    public override void CloseButton() {
        base.CloseButton();
    }

    #endregion

    #region Event Handler

    void OnTaskFinished(TaskData task) {
        // Compared by reference, so a different task finishing leaves the menu open.
        if (isOpen && task == currentTask)
            CloseButton();
    }
    #endregion
}
