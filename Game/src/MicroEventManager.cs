/*
 * Builds one MicroEventData for each item in "Group_MicroEvents" once game data loads, passes the
 * controller-initialized notice on to each, and updates them every frame. Update runs only while a
 * park scene exists, no loading screen is showing, and RG_AsyncMenu is either absent or owns the
 * scene. For each event, a timed dice roll can activate it, and the first time the start menu is
 * shown before activation. An active event with nothing spawned but zombies remaining is activated
 * again, and active events end when their seconds run out.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WyrmTale;
using UnityEngine;
using JalleLix.SMQTypes;

public class MicroEventManager : MonoBehaviour {
    public static MicroEventManager m;
    public List<MicroEventData> microEvents = new List<MicroEventData> ();
    internal List<ViewableItem> group_MicroEvents;

    void Awake () {
        // Subscribes in Awake; OnDestroy removes both subscriptions and each event's callbacks.
        MicroEventManager.m = this;

        GenericEditor.OnGameDataLoadedCallback += OnGameDataLoadedCallback;
        MainControlScript.OnInitialized += OnMainControlScriptInitialized;
    }

    void OnDestroy () {
        GenericEditor.OnGameDataLoadedCallback -= OnGameDataLoadedCallback;
        MainControlScript.OnInitialized -= OnMainControlScriptInitialized;
        foreach (var eventData in microEvents) {
            eventData.RemoveCallbacks();
        }
    }

    void OnGameDataLoadedCallback () {
        // Events are appended on each load callback rather than replaced; a missing group leaves
        // the list unchanged.
        group_MicroEvents = GenericEditor.GetGroup("Group_MicroEvents");
        if (group_MicroEvents != null) {
            foreach (var item in group_MicroEvents) {
                var newEventData = new MicroEventData(item);
                microEvents.Add(newEventData);
            }
        }
    }

    void OnMainControlScriptInitialized () {
        foreach (var eventData in microEvents) {
            eventData.OnMainControlScriptInitialized();
        }
    }
    
    void Update () {
        if (!ParkSceneScript.m || LoadingScreenScript.m) {
            return;
        }

        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) {
            return;
        }
        
        foreach(var eventData in microEvents){
            UpdateMicroEvent(eventData);
        }
    }

    void UpdateMicroEvent(MicroEventData eventData){
        
        if (!Tutorial.activeTutorial) {
            if (eventData.canActivate || (CheatsUI.m && eventData.cheatedSetActive)) {
                if (!eventData.active) {
                    // A roll happens only after nextUpdateTime has passed and while the start menu
                    // is closed.
                    if (InternetChecker.dateTimeNow > eventData.nextUpdateTime && !MicroEventStartMenu.Ref.isOpen) {
                        if (!CheatsUI.m || !CheatsUI.m.settings.disableMicroEvents) {
                            // The next check is scheduled before rolling, so a failed roll waits a
                            // full period; with a frequency of 30, the next roll comes 30 minutes
                            // later.
                            eventData.nextUpdateTime = InternetChecker.dateTimeNow.AddMinutes(eventData.data["Update Frequency in Minutes"].Float());
                            var diceRoll = UnityEngine.Random.Range(0, 100);
                            Debug.Log(string.Format("{0}\tUpdateMicroEvent {1}, dice roll = {2}, activate chance = {3}, next update at {4}", Time.realtimeSinceStartup, eventData.data.Name, diceRoll, eventData.data["Chance to Trigger On Update"].Int(), eventData.nextUpdateTime));
                            // Range(0, 100) on ints yields 0 to 99, and the comparison uses <=, so
                            // a chance of 25 triggers on 26 of 100 rolls and a chance of 99 or
                            // more always triggers.
                            if (diceRoll <= eventData.data["Chance to Trigger On Update"].Int()) {
                                if (!eventData.savedData["DidShowMicroEventStartMenu"].Bool()) {
                                    // The flag is stored before the menu opens, so the start menu
                                    // is shown at most once per event.
                                    eventData.savedData["DidShowMicroEventStartMenu"] = true.ToString();
                                    MicroEventStartMenu.Ref.OpenMenu(eventData);
                                    Action<MenuScript> OnMenuClosed = null;
                                    // The handler removes itself, so activation happens once, when
                                    // the start menu closes.
                                    OnMenuClosed = delegate(MenuScript menu) {
                                        if (menu == MicroEventStartMenu.Ref) {
                                            MenuScript.OnMenuClosedCallback -= OnMenuClosed;
                                            eventData.ActivateMicroEvent(true);
                                        }
                                    };
                                    MenuScript.OnMenuClosedCallback += OnMenuClosed;
                                } else {
                                    eventData.ActivateMicroEvent(true);
                                }
                            }
                        }
                    }
                } else if (!eventData.spawnedPrefab) {
                    // The event is active but has no spawned prefab, for example after a reload,
                    // so it is activated again while saved zombies remain.
                    var remainingZombies = eventData.savedData["remainingZombies"].Int();
                    if (remainingZombies > 0) {
                        eventData.ActivateMicroEvent(false);
                    }
                }
            }
        }

        // The countdown sits outside the tutorial check, so active events keep expiring during a
        // tutorial; once it reaches zero or below, the event ends with false.
        if (eventData.active) {
            if ((eventData.activeSecondsLeft -= Time.deltaTime) <= 0) {
                eventData.EndMicroEvent(false);
            }
        }
    }

    public void SaveAllMicroEventData ()
    {
        // Each event saves its own data.
        foreach (var eventData in microEvents) {
            eventData.SaveData();
        }
    }
}
