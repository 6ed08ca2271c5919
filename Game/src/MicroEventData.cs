/*
 * Holds the runtime and saved state of one timed micro event built from a ViewableItem definition.
 * The constructor restores the flags, the remaining seconds and the next update time from client
 * storage under a per-event key prefix, and SaveData writes them back under the same prefix.
 * canActivate combines the level gate, the configured date window and the prerequisite list. That
 * list stays null until OnMainControlScriptInitialized fills it, so nothing can activate before
 * that call. ActivateMicroEvent loads the event prefab and hands it two reward callbacks: the
 * small one pays per action, and the ultimate one pays and ends the event as a win, which skips
 * the prefab's TimesUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class MicroEventData
{
    public const string saveDataKeyPrefixConst = "MicroEventData_";

    public bool active; // Whether this event is on or not
    public bool cheatedSetActive; // Whether cheat has set this. Once active gets set to false, this gets set to false.
    public DateTime startDate;
    public DateTime endDate;
    public ViewableItem data;
    public ViewableItem characterData;
    
    /// <summary>
    /// Key/value store mirrored into client storage; prefab code such as zombieEventManager writes
    /// its own progress keys here, and SaveData persists them along with the fields below.
    /// </summary>
    public SerializableSortedStrings savedData { get; private set; }
    /// <summary>
    /// Pairs from the Group_MicroEventPrefabParameters_&lt;ID&gt; group, filled once in the
    /// constructor; zombieEventManager, for example, reads SpawnCount from here.
    /// </summary>
    public SerializableSortedStrings prefabParameters { get; private set; }
    public MicroEventBase spawnedPrefab;
    /// <summary>
    /// Saved as DateTime ticks; EndMicroEvent sets it to the end time plus Update Frequency in
    /// Minutes.
    /// </summary>
    public DateTime nextUpdateTime;
    public float activeSecondsLeft; // Gets updated constantly, and saved when the game is saved. This is the 'remaining time' until event is over.

    private SharedEventsActiveDisplayData uiDisplay;
    /// <summary>
    /// Becomes true once the player level reaches Level Unlocked and is never set back to false.
    /// </summary>
    private bool levelReqMet;
    /// <summary>
    /// Throttles the prerequisite refresh inside canActivate.
    /// </summary>
    private DateTime nextPrereqUpdateTime;
    public List<SerializableSortedStrings> prerequisitesRemaining { get; private set; }

    /// <summary>
    /// For example, an ID of 42 gives MicroEventData_42_, so the active flag is stored under
    /// MicroEventData_42_active.
    /// </summary>
    public string saveDataKeyPrefix { get { return saveDataKeyPrefixConst + data.ID + "_"; } }
    public bool canActivate
    {
        get
        {
            if (!levelReqMet)
            {
                return false;
            }

            if (!GameUtil.IsDateWithinRange(InternetChecker.dateTimeNow, startDate, endDate))
            {
                return false;
            }

            if (prerequisitesRemaining == null)
            {
                return false;
            }

            // While prerequisites remain, the getter recomputes them at most once every 10 to 11
            // seconds; once the list is empty it is no longer recomputed here.
            if (prerequisitesRemaining.Count > 0 && InternetChecker.dateTimeNow > nextPrereqUpdateTime)
            {
                nextPrereqUpdateTime = InternetChecker.dateTimeNow.AddSeconds(10 + UnityEngine.Random.value);
                prerequisitesRemaining = ToolHelper.GetPrerequisitesNeeded(data.ID);
            }
                
            if (prerequisitesRemaining.Count > 0)
            {
                return false;
            }

            return true;
        }
    }

    public MicroEventData(ViewableItem Data)
    {
        data = Data;

        characterData = GenericEditor.GetItem(data["Character"]);

        savedData = new SerializableSortedStrings();
        // Pulls the entries stored under this event's prefix out of the client store, which is how
        // the values read below survive a restart.
        savedData.MergeSubset(saveDataKeyPrefix, Client.Ref);

        // Load saved data
        active = savedData["active"].Bool();
        activeSecondsLeft = savedData["activeSecondsLeft"].Int();
        cheatedSetActive = savedData["cheatedSetActive"].Bool();

        prefabParameters = new SerializableSortedStrings();

        // The static event keeps this object reachable, so RemoveCallbacks must be called when
        // this data is discarded, unless the level check has already unsubscribed.
        MainControlScript.OnPlayerLevelUp += CheckPlayerLevel;

        // SaveData stores this value as Ticks; without a saved value, the first update is
        // scheduled a random 0 to 60 seconds from now.
        if (!string.IsNullOrEmpty(savedData["nextUpdateTime"]))
            nextUpdateTime = new DateTime(long.Parse(savedData["nextUpdateTime"]));
        else
            nextUpdateTime = InternetChecker.dateTimeNow.AddMinutes(UnityEngine.Random.value);

        // Parse start date
        if (!DateTime.TryParse(Data["Start Date"], out startDate))
            Debug.LogError("Error: Couldn't parse Start Date for Micro event: " + Data.Name);
        // Parse end date
        if (!DateTime.TryParse(Data["End Date"], out endDate))
            Debug.LogError("Error: Couldn't parse End Date for Micro event: " + Data.Name);

        // Parse group prefab parameters
        List<ViewableItem> parameterGroup = GenericEditor.GetGroup("Group_MicroEventPrefabParameters_" + data.ID);
        // Each parameter item supplies a Key and a Value; a missing group leaves prefabParameters
        // empty.
        if (parameterGroup != null)
        {
            foreach (ViewableItem param in parameterGroup)
            {
                prefabParameters.Add(param["Key"], param["Value"]);
            }
        }

        // Lets the first canActivate call after initialization refresh the prerequisites straight
        // away.
        nextPrereqUpdateTime = InternetChecker.dateTimeNow;
    }

    public void RemoveCallbacks()
    {
        MainControlScript.OnPlayerLevelUp -= CheckPlayerLevel;
    }

    /// <summary>
    /// Must run once the main control script exists, because CheckPlayerLevel reads its player
    /// level and canActivate returns false until the prerequisite list is set here.
    /// </summary>
    public void OnMainControlScriptInitialized()
    {
        CheckPlayerLevel();
        prerequisitesRemaining = ToolHelper.GetPrerequisitesNeeded(data.ID);
    }

    /// <summary>
    /// Once the level is met, the handler unsubscribes itself, so later level-ups do no work.
    /// </summary>
    private void CheckPlayerLevel()
    {
        if (MainControlScript.Instance.PlayerLevel >= data["Level Unlocked"].Int())
        {
            levelReqMet = true;
            MainControlScript.OnPlayerLevelUp -= CheckPlayerLevel;
        }
    }

    // Save data
    public void SaveData()
    {
        savedData["active"] = active.ToString();
        savedData["activeSecondsLeft"] = activeSecondsLeft.ToString();
        savedData["nextUpdateTime"] = nextUpdateTime.Ticks.ToString();
        savedData["cheatedSetActive"] = cheatedSetActive.ToString();

        // Every entry, including keys the spawned prefab wrote, is pushed to client storage under
        // this event's prefix.
        foreach (SerializableSortedStrings.SerializableStringEntry entry in savedData.Items)
            Client.Ref.AddFastSequential(saveDataKeyPrefix + entry.Key, entry.Value);
    }

    public void ActivateMicroEvent(bool resetTimeLeft)
    {
        // If currently offline, don't try activating
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
            return;

        Debug.Log(String.Format(Time.realtimeSinceStartup + "\tActivateMicroEvent {0}", data.Name));
        active = true;
        // With resetTimeLeft the full duration is restored, e.g. a Duration in Minutes of 5 gives
        // 300 seconds; without it the loaded remaining time is kept, so a resumed event carries
        // on.
        if (resetTimeLeft)
            activeSecondsLeft = data["Duration in Minutes"].Float() * 60;
        
        // Load the prefab
        var micro_evnt = Res.Load("Micro Events/" + data["Prefab"]);
        // Without the prefab or its MicroEventBase component, the event still becomes active and
        // shows its display, but the reward callbacks are never wired.
        if (micro_evnt)
        {
            spawnedPrefab = micro_evnt.GetComponent<MicroEventBase>();
            if (spawnedPrefab)
                spawnedPrefab.Setup(this, GiveSmallRewardCallback, GiveUltimateRewardCallback);
            else
                Debug.LogError("Missing MicroEventBase class on: " + micro_evnt.name + ". Cannot activate micro event " + data.Name + " properly");
        }

        // Create active UI display
        uiDisplay = SharedEventsActiveDisplay.Ref.AddDisplay(ToolHelper.GetIconPathWithName(characterData),
            new TimeSpan(0, 0, ((int)(data["Duration in Minutes"].Float() * 60))), () => TimeSpan.FromSeconds(activeSecondsLeft), (GpcBtn btn) =>
            {
                // Tapping the display reopens the start menu for this event; the countdown lambda
                // passed above reads activeSecondsLeft live against the full duration.
                MicroEventStartMenu.Ref.OpenMenu(this);
            });

        Sound.Play(Resources.Load<AudioClip>("Audio Files/"+data["Start Sound"]));

        // Saves the new active state at once, so a restart resumes the event.
        MainControlScript.Save();
    }

    /// <summary>
    /// Ends the micro event.
    /// </summary>
    /// <param name="winner">If set to <c>true</c>, this overrides the normal behaviour of Spawned Prefab's TimesUp, which calls the OnEventTimedOut action.
    /// This is because we don't want there to be a beep and send out the time's up message if the player won.</param>
    public void EndMicroEvent(bool winner = false)
    {
        Debug.Log(String.Format(Time.realtimeSinceStartup + "\t EndMicroEvent {0}, saved data:\n{1}", data.Name, savedData.ToString()));
        active = false;

        // Ending prefab
        if (spawnedPrefab && !winner)
        {
            // GiveUltimateRewardCallback is the path that passes winner as true, so a completed
            // event never reaches the prefab's time-out handling.
            Debug.Log("call spawnedPrefab.TimesUp ( )");
            spawnedPrefab.TimesUp();
        }

        // Need to set this false regardless, as this is only triggered by the cheat, so they are the only ones
        // who set the active state to false.
        if (CheatsUI.m && cheatedSetActive)
            cheatedSetActive = false;

        // For example, an Update Frequency in Minutes of 30 sets the next run half an hour after
        // this end.
        nextUpdateTime = InternetChecker.dateTimeNow.AddMinutes(data["Update Frequency in Minutes"].Float());

        // Removes the display that ActivateMicroEvent created.
        SharedEventsActiveDisplay.Ref.RemoveDisplay(uiDisplay);

        Sound.Play(Resources.Load<AudioClip>("Audio Files/" + data["End Sound"]));

        MainControlScript.Save();
    }

    private void GiveSmallRewardCallback(GameObject attachObj, string RGA_Parameter)
    {
        // Pays from the rewards marked with prefix 1_, matching the Group_Rewards_1_ group the
        // start menu shows; the ultimate reward uses prefix 2_.
        List<SerializableSortedStrings> givenRewards = Rewards.GiveRewards(data, false, true, null, null, "1_");
        SplashDooberScript.QueueSplashDoobers(givenRewards, attachObj);

        foreach (var item in givenRewards)
        {
            // Logs one metric per granted reward, with RGA_Parameter as the value the prefab
            // passed in; event currency is logged only when a currency with that display name is
            // found.
            if (item["Tag"] == "Event Currency")
            {
                CurrencyDesc desc = MainControlScript.Instance.EventCurrencies.FirstOrDefault(a => a.data["Display Name"] == item["metricType"]);
                if (desc != null)
                    Plugins.m.LogMetricGPC2("Zombie_Tap_Count", RGA_Parameter, null, null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), "Source", MainControlScript.CurrencyTypes.EventCurrency, item["Amount"].Int(), desc.ID);
            }
            else if (item["metricType"] == "SoftCurrency")
                Plugins.m.LogMetricGPC2("Zombie_Tap_Count", RGA_Parameter, null, null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), "Source", MainControlScript.CurrencyTypes.SoftCurrency, item["Amount"].Int());
            else if (item["metricType"] == "HardCurrency")
                Plugins.m.LogMetricGPC2("Zombie_Tap_Count", RGA_Parameter, null, null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString(), "Source", MainControlScript.CurrencyTypes.HardCurrency, item["Amount"].Int());
            else
                Plugins.m.LogMetricGPC2("Zombie_Tap_Count", RGA_Parameter, item["Display Name"], item["Amount"], null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString());
        }
    }

    private void GiveUltimateRewardCallback()
    {
        List<SerializableSortedStrings> rewards = Rewards.GiveRewards(data, false, true, null, null, "2_");
        SplashDooberScript.QueueSplashDoobers(rewards);

        // Ends as a winner, so the prefab's TimesUp is skipped.
        EndMicroEvent(true);
    }

    /// <summary>
    /// Lets callers write if (eventData) as a plain null check, as MicroEventStartMenu.Update does.
    /// </summary>
    public static implicit operator bool(MicroEventData eventData)
    {
        return !ReferenceEquals(eventData, null);
    }
}
