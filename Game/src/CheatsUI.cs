/*
 * Draws an immediate-mode OnGUI developer menu that edits live game state: player level,
 * currencies, inventory, quests, events, tutorial skips and saved cheat flags. A State value picks
 * which page OnGUI draws on each pass. Every page change goes through ChangeState, which turns
 * game and UICamera input off while a page is open and back on, after a short real-time delay,
 * when the menu is hidden. All pages share the l and t layout cursor, the screen-relative button
 * sizes and the skin. Cheat flags start from a CheatSettings prefab loaded in Awake and from
 * values saved through Client, and the toggles write changes back under the same keys. A static
 * Log entry point collects timestamped text, which the log page and the overlay show with an
 * optional word filter.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Awake publishes the instance in the public static m, and the static Log forwards to it, so
/// logging works only while an instance exists.
/// </summary>
public class CheatsUI : MonoBehaviour
{
    /// <summary>
    /// Button width scales with the screen: a 1920 px wide screen gives 1920 × 0.1429 ≈ 274.4 px.
    /// Most pages step the l cursor by this amount.
    /// </summary>
    float bWidth
    {
        get { return (float)Screen.width*0.1429f; }
    }
    /// <summary>
    /// Button height is a tenth of the screen height, 108 px at 1080 tall. Rows advance by it, or
    /// by it times spacing.
    /// </summary>
    float bHeight
    {
        get { return (float)Screen.height*0.1f; }
    }
    /// <summary>
    /// Reading fontSize has a side effect. When the screen height gives a new size, the getter
    /// rewrites the fontSize of every style the skin enumerates. At 1080 px tall, 1080 × 0.026 =
    /// 28.08 truncates to 28. mFontSize starts at zero, so the first read always pushes the size
    /// into the skin.
    /// </summary>
    int fontSize
    {
        get
        {
            int newFontSize = (int)(Screen.height * 0.026f);
            if (mFontSize != newFontSize)
            {
                foreach (GUIStyle style in skin)
                {
                    style.fontSize = newFontSize;
                }
                // The text area ends two points larger than the other styles, 30 at 1080 px. This
                // runs only inside the change branch, so the bump is applied once per size change
                // and not on every read.
                skin.textArea.fontSize += 2;
            }
            mFontSize = newFontSize;
            return mFontSize;
        }
    }
    /// <summary>
    /// Gap multiplier between rows, columns and list entries: a step of bHeight × 1.3 leaves 30% of
    /// a button as space.
    /// </summary>
    const float spacing = 1.3f;

    /// <summary>
    /// Set in Awake. The static Log checks it before forwarding, so messages sent before Awake or
    /// after this object is destroyed are dropped.
    /// </summary>
    public static CheatsUI m;
    /// <summary>
    /// Serialized switch. When it is false, both Awake and Start destroy this GameObject before any
    /// settings are loaded.
    /// </summary>
    public bool cheatsEnabled = true;

    public string userName;
    public GUISkin skin;

    /// <summary>
    /// When true, the offscreen page draws nothing visible. It leaves only an unstyled, blank
    /// clickable region where the reopen toggle was.
    /// </summary>
    internal bool invisible;
    /// <summary>
    /// quickTimers, maximumRewards, skipTownTutorials, skipDuckShootTutorials,
    /// ignorePlayerLevelInStore and unlimitedCurrency are read from Client in Start and written
    /// back on each toggle. newGameEveryLoad, skipAllTutorials and miniGameFreeBoosts are copied
    /// from settings only, and invisible starts false.
    /// </summary>
    internal bool quickTimers;
    internal bool maximumRewards;
    internal bool ignorePlayerLevelInStore;
    internal bool unlimitedCurrency;
    internal bool skipAllTutorials;
    internal bool skipTownTutorials;
    internal bool skipDuckShootTutorials;
    internal bool newGameEveryLoad;
    internal bool miniGameFreeBoosts;

    /// <summary>
    /// Selects the page OnGUI draws. offscreen is the hidden menu with only the reopen toggle and
    /// the optional log overlay. Every other value shows a full-screen page and keeps game input
    /// turned off.
    /// </summary>
    enum State : int
    {
        offscreen,
        main,
        jumpToMenu,
        rewardTesting,
        items,
        viewLog,
        characters,
        testTaskAnimations,
        testQuest,
        events,
    }

    /// <summary>
    /// Page that the reopen toggle returns to. The close buttons record it, and so does starting a
    /// task or quest test, so reopening usually lands on the last visible page, starting with main.
    /// </summary>
    State oldState = State.main;
    State state = State.main;
    /// <summary>
    /// While confrimDelete or confirmChangeGame_DataLocation is set, State_Main shows a yes/no
    /// prompt instead of its buttons.
    /// </summary>
    bool confrimDelete = false;
    bool confirmChangeLOD = false;
    /// <summary>
    /// When set, the offscreen page also draws the log in a band across the lower part of the
    /// screen.
    /// </summary>
    bool overlayLog = false;
    bool confirmChangeGame_DataLocation = false;

    /// <summary>
    /// CheatSettings component taken from a Resources prefab in Awake. Start reads its defaults, so
    /// Awake must have run first.
    /// </summary>
    internal CheatSettings settings;
    /// <summary>
    /// Shared layout cursor, holding the left and top position in pixels. Each page and helper
    /// moves it as it draws, so the drawing code depends on the order of calls, and pages reset it
    /// to their start point before use.
    /// </summary>
    float l; float t;
    /// <summary>
    /// Last size pushed into the skin by the fontSize getter; it stays zero until the first read.
    /// </summary>
    int mFontSize;
    /// <summary>
    /// Empty style used for the reopen toggle when invisible is set.
    /// </summary>
    GUIStyle blankGuiStyle;

    //Variables for Reward testing
    SerializableSortedStrings rewardsData;
    string rewardType;
    string rewardsDataFormatted;

    // Inventory testing vars.
    bool filter_itemsOnlyUnlocked = false;
    string filter_itemName = string.Empty;
    string itemLocations;
    /// <summary>
    /// Raw text from the Amount field. It is converted through OBMELIA_Class_Extenders.Int on each
    /// pass to give the step for every +/- button on the items page.
    /// </summary>
    string itemIncrementQuantity = "1";

    // Logging vars
    StringBuilder log = new StringBuilder();
    /// <summary>
    /// Each Log1 call adds one entry keyed by its timestamp. The filtered log view reads these
    /// entries, while the unfiltered view shows log directly.
    /// </summary>
    SerializableSortedStrings logEntries = new SerializableSortedStrings();
    string filter_logEntry = string.Empty;

    // Character testing vars
    List< ViewableItem > allItems;
    Vector2 ScrollPositionItems;

    //Task Animations
    Vector2 ScrollPositionTaskPrefabs;
    /// <summary>
    /// Every prefab under Resources/Character Tasks, mapped to whether it has a
    /// CharacterTask_WalkSomewhereThenTaskLoop component and so needs a destination. ChangeState
    /// fills it once and later visits reuse it.
    /// </summary>
    Dictionary< GameObject, bool > taskPrefabs_andRequireDestinationFlag = new Dictionary< GameObject, bool >();
    ddCharacter selectedCharacterForTaskTesting;
    /// <summary>
    /// The task instance currently under test. The task page treats a test as running while this is
    /// non-null, and Unity's overloaded null check also reports a destroyed instance as null.
    /// </summary>
    GameObject taskGameObjectGettingTested;
    /// <summary>
    /// TaskData built for the test instance. It is passed again with the finish and collect
    /// messages.
    /// </summary>
    TaskData taskDataGettingTested;
    ViewableItem testTaskDestination;
    /// <summary>
    /// Selected attach point name. "Hide Model" is a listed choice that sends no Attach Point
    /// parameter.
    /// </summary>
    string testTaskAttachPoint = string.Empty;
    List< ViewableItem > validTaskDestinations = new List< ViewableItem >();
    List< string > validTaskAttachPoints = new List< string >();
    /// <summary>
    /// Set once Finish task is pressed, so the page shows a waiting label instead of the button
    /// until the instance goes away.
    /// </summary>
    bool testTaskFinishingUp = false;

    // Quest test vars
    Vector2 ScrollPositionQuests;
    /// <summary>
    /// Character picked on the quest page. While it is null, the page lists characters instead of
    /// quests.
    /// </summary>
    internal ddCharacter selectedCharacterForQuestTesting;
    Quest questGettingTested;
    /// <summary>
    /// Quest definitions sorted by display name, loaded by ChangeState on the first visit to the
    /// quest page. State_TestQuest reads this list without a null check, so that page must be
    /// entered through ChangeState.
    /// </summary>
    List< ViewableItem > allQuests;

    // Event test vars
    EventData eventDataDisplayed;

    /// <summary>
    /// Hides the menu whenever a scene loads while a page is open. This also re-enables game input
    /// after the 0.1 s delay in ChangeState.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        if (state != State.offscreen)
        {
            ChangeState(State.offscreen);
        }
    }

    void Awake()
    {
        // cheatsEnabled is checked before m is set, so a disabled object never becomes the logging
        // target.
        if (!cheatsEnabled)
        {
            Destroy(gameObject);
            return;
        }

        m = this;
        userName = System.Environment.UserName;

        UnityEngine.Object loadedObject;
        // Looks under Resources/CheatSettings for a prefab named after the operating-system user
        // and falls back to Settings-Default. The fallback prefab must exist and carry a
        // CheatSettings component, or the cast and GetComponent line fails.
        loadedObject = Resources.Load("CheatSettings/Settings-" + userName);
        if (loadedObject == null)
            loadedObject = Resources.Load("CheatSettings/Settings-Default");
        settings = (loadedObject as GameObject).GetComponent<CheatSettings>();
    }

    void Start()
    {
        if (!cheatsEnabled)
        {
            Destroy(gameObject);
            return;
        }

        // Starting cursor row: the bottom edge, one button height up.
        t = (float)Screen.height - bHeight;
        blankGuiStyle = new GUIStyle();

        // These values come straight from the settings prefab on every launch. The Tutorial and
        // QuestManager debug switches are static, so setting them here affects the whole program.
        newGameEveryLoad = settings.newGameEveryLoad;
        skipAllTutorials = settings.skipAllTutorials;
        Tutorial.printDetails = settings.debugTutorials;
        QuestManager.debug = settings.debugQuests;
        miniGameFreeBoosts = settings.miniGameFreeBoosts;

        // Each of these reads the saved Client value under its Cheat_ key and passes the settings
        // value as the second argument. The matching toggles in State_Main write to the same keys.
        quickTimers = Client.GetBool("Cheat_quickTimers", settings.quickTimers);
        maximumRewards = Client.GetBool("Cheat_rewardChance100", settings.maximumRewards);
        skipTownTutorials = Client.GetBool("Cheat_skipTownTutorials", settings.skipTownTutorials);
        skipDuckShootTutorials = Client.GetBool("Cheat_skipDuckShootTutorials", settings.skipDuckShootTutorials);

        // These two are read with no settings value.
        ignorePlayerLevelInStore = Client.GetBool("Cheat_ignorePlayerLevelInStore");
        unlimitedCurrency = Client.GetBool("Cheat_unlimitedCurrency");
    }

    /// <summary>
    /// Only place where state changes. Every page except offscreen turns game input off, and
    /// offscreen turns it back on after 0.1 s of real time. Two pages also build cached data on
    /// first entry.
    /// </summary>
    void ChangeState(State newS)
    {
        switch (newS)
        {
            case State.offscreen:
                SetINPUT(true, 0.1f);
                break;
            case State.testTaskAnimations:
            {
                SetINPUT(false);

                // Gather all task prefabs
                if (taskPrefabs_andRequireDestinationFlag.Count == 0)
                {
                    UnityEngine.Object[] allTaskObjects = Resources.LoadAll("Character Tasks/");
                    taskPrefabs_andRequireDestinationFlag = new Dictionary< GameObject, bool >(allTaskObjects.Length);
                    foreach (UnityEngine.Object taskObject in allTaskObjects)
                    {
                        bool requireDestination = false;

                        GameObject taskPrefab = taskObject as GameObject;
                        Component[] allComponents = taskPrefab.GetComponents< Component >();
                        foreach (Component component in allComponents)
                        {
                            // A prefab needs a destination if any of its components is a
                            // CharacterTask_WalkSomewhereThenTaskLoop. The search stops at the
                            // first match.
                            if (component is CharacterTask_WalkSomewhereThenTaskLoop)
                            {
                                requireDestination = true;
                                break;
                            }
                        }

                        taskPrefabs_andRequireDestinationFlag.Add(taskPrefab, requireDestination);
                    }

                    // The destination and attach point lists are rebuilt along with the prefab
                    // cache, and the finishing flag is cleared.
                    validTaskDestinations = new List< ViewableItem >();
                    validTaskAttachPoints = new List< string >();
                    testTaskFinishingUp = false;

                    // Gather all placed decorations
                    foreach (Decoration placedDecor in MainControlScript.Instance.decorations)
                    {
                        if (placedDecor.sceneObject == null)
                            continue;

                        if (placedDecor.toolData == null)
                            continue;

                        if (placedDecor.toolData.type == DecorationInfo.DecorationType.Expansion ||
                            placedDecor.toolData.type == DecorationInfo.DecorationType.Path)
                            continue;

                        // Several placed decorations can share one data item. Contains keeps each
                        // item once, in the order it is first met.
                        if (validTaskDestinations.Contains(placedDecor.data))
                            continue;

                        validTaskDestinations.Add(placedDecor.data);
                    }
                }
                break;
            }
            case State.testQuest:
            {
                SetINPUT(false);

                // Loaded once; later visits reuse the sorted list.
                if (allQuests == null)
                {
                    allQuests = GenericEditor.GetGroup("Group_Quests");
                    allQuests.Sort
                    (
                        delegate (ViewableItem x, ViewableItem y)
                        {
                            // Orders quests by display name with string.Compare, so the quest grid
                            // reads alphabetically.
                            return string.Compare(x["Display Name"], y["Display Name"]);
                        }
                    );
                }
                break;
            }
            default:
            SetINPUT(false);
            break;
        }
        // state changes after the input coroutine has started. With a positive delay, the
        // coroutine is still waiting out that delay at this point.
        state = newS;
    }

    /// <summary>
    /// Runs the input change as a coroutine so a positive delay can wait across frames. With the
    /// default -1, the change happens before StartCoroutine returns.
    /// </summary>
    void SetINPUT(bool enable, float delay = -1.0f)
    {
        StartCoroutine(CO_SetINPUT(enable, delay));
    }

    /// <summary>
    /// Does nothing when there is no MainControlScript instance.
    /// </summary>
    IEnumerator CO_SetINPUT(bool enable, float delay = -1.0f)
    {
        if (MainControlScript.Instance == null)
            yield break;

        // Delay before enabling input again
        float appTimeAtCall = Time.realtimeSinceStartup;
        // Waits on unscaled real time, so the delay holds even when Time.timeScale is zero. A
        // negative delay fails the test at once, so no frame is skipped.
        while (Time.realtimeSinceStartup - appTimeAtCall < delay)
            yield return null;
        
        // The game controller and the mouse, touch and keyboard input of every UICamera are
        // switched together, so menu clicks do not reach the game while a page is open.
        MainControlScript.Instance.enabled = enable;
        foreach (UICamera cam in FindObjectsOfType< UICamera >())
        {
            cam.useMouse      = enable;
            cam.useTouch      = enable;
            cam.useKeyboard   = enable;
        }
    }

    string debugMessageText = "nothing to report";
    /// <summary>
    /// Shows txt in the offscreen message button for howLong seconds, 5 by default, and also sends
    /// it to the log.
    /// </summary>
    public void showDebugMessageText(string txt, float howLong = 5.0f)
    {
        messageTimer = howLong;
        debugMessageText = txt;
        Log(txt);
    }

    float fpsTimeStart;
    float fps;
    int fpsTicks;
    float messageTimer;
    void Update()
    {
        // Averages over 11 frames: the counter is tested after it is incremented, so fps is
        // computed when it reaches 11. For example, 11 frames in 0.2 s of real time give 55.
        if (++fpsTicks > 10)
        {
            float timeSinceStart = Time.realtimeSinceStartup - fpsTimeStart;
            fps = fpsTicks / timeSinceStart;
            fpsTimeStart = Time.realtimeSinceStartup;
            fpsTicks = 0;
        }

        // Counts down by scaled frame time. The offscreen page shows the message while the timer
        // is above zero, and clicking the message sets it to zero.
        if (messageTimer > 0)
        {
            messageTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Immediate-mode GUI: Unity calls this several times per frame for layout, repaint and input.
    /// Each GUI.Button returns true only on the pass that handles its click, so all reactions
    /// happen inline while drawing.
    /// </summary>
    void OnGUI()
    {
        if (state != State.offscreen)
        {
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.box);
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.box);
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, skin.box);
            l = 0.0f;
            t = (float)Screen.height - bHeight;

            // Two ways out of any page: a narrow "<" button at the bottom left, and a full-width
            // bar along the top that also shows the current time. Because of ||, the bar is not
            // drawn on the pass where "<" was clicked.
            if (GUI.Button(new Rect(l, t, bHeight * 0.7f, bHeight), "<", skin.button) ||
                GUI.Button(new Rect(0, 0, Screen.width, fontSize * 2), "Close. Current Time: " + InternetChecker.dateTimeNow.ToString(), skin.button))
            {
                // Remembering the page lets the offscreen toggle reopen it.
                oldState = state;
                ChangeState(State.offscreen);
            }
        }

        switch (state)
        {
            case State.offscreen:
                string s = string.Empty;
                GUIStyle gs = blankGuiStyle;

                // With invisible set, s stays empty and gs stays the blank style. The toggle below
                // becomes an invisible click area and no message is shown.
                if (!invisible)
                {
                    gs = skin.button;

                    if (Plugins.m != null)
                        s = string.Format("v {0}\nFPS: {1}", Plugins.m.buildNumber, fps.ToString("#.##"));

                    // Debug message output
                    if (messageTimer > 0.0f)
                    {
                        // The message sits 20% down the screen, 800 px wide and one and a half
                        // buttons tall. Clicking it dismisses it early.
                        t = (float)Screen.height * 0.2f;
                        if (GUI.Button(new Rect(l, t, 800, bHeight * 1.5f), debugMessageText, skin.button))
                        {
                            messageTimer = 0;
                        }
                    }
                }

                l = 0.0f;
                t = (float)(Screen.height * 0.07f);
                // The reopen toggle, 7% down the left edge. It goes through ChangeState, so it
                // restores the remembered page and turns game input off again.
                if (GUI.Button(new Rect(l, t, bWidth, bHeight), s, gs))
                {
                    ChangeState(oldState);
                }

                t += bHeight * 1.1f; ; //Move along
                // The overlay reuses State_ViewLog. Because state is offscreen at this point, that
                // method draws the overlay layout and none of the page buttons.
                if (overlayLog)
                    State_ViewLog();
               
                break;
            case State.main:
                State_Main();
                break;
            case State.jumpToMenu:
                State_JumpToMenu();
                break;
            case State.rewardTesting:
                State_RewardTesting();
                break;
            case State.viewLog:
                State_ViewLog();
                break;
            case State.items:
                State_Items(); break;
            case State.characters:
                State_Characters(); break;
            case State.testTaskAnimations:
                State_TestTaskAnimations(); break;
            case State.testQuest:
                State_TestQuest(); break;
            case State.events:
                State_Events(); break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moves the cursor to the next row when a button starting at l would pass the right edge plus
    /// 1%. At 1920 × 1080, l = 1700 gives 1700 + 274.4 = 1974.4 &gt; 1939.2, so l becomes 0 and t
    /// grows by 108 × 1.3 = 140.4. Returns whether it wrapped.
    /// </summary>
    bool CheckScreenWrap()
    {
        if (l + bWidth > Screen.width * 1.01f)
        {
            l = 0;
            t += bHeight * spacing;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Column version of CheckScreenWrap. When a button at t would pass the bottom edge plus 1%, it
    /// starts a new column at the top, bWidth × 1.3 to the right.
    /// </summary>
    bool CheckScreenWrapVertical()
    {
        if (t + bHeight > Screen.height * 1.01f)
        {
            t = 0;
            l += bWidth * spacing;
            return true;
        }
        return false;
    }

    void State_Main()
    {
        // A pending prompt replaces the whole page. GenericMenu returns -9999 until something is
        // clicked, and that value takes the default branch and returns.
        if (confrimDelete)
        {
            switch (GenericMenu("Are you sure you want to delete your saved game?\nThis will also close the application, you will have to relaunch it.", "Yes", "No"))
            {
                // Yes resets the save and disables this component, so OnGUI stops drawing the
                // menu.
                case 0:
                    confrimDelete = false;
                    MainControlScript.ResetSave();
                    this.enabled = false;
                    return;
                case -1:
                // Back (-1) or No (1) clears the flag and falls through, so the main page is drawn
                // on the same pass.
                case 1:
                    confrimDelete = false;
                    break;
                default:
                    return;
            }
        }

        if (confirmChangeGame_DataLocation)
        {
            switch (GenericMenu(string.Format(" Switch Game_Data to {0}? \nThis will also close the application, you will have to relaunch it.",
                Client.GetBool("Cheat_UseLocalGameData") ? "Online Server File (downloaded data)" : "Local File (bypasses download, uses file included in the build)"), "Yes", "No"))
            {
                case 0:
                    confirmChangeGame_DataLocation = false;
                    // Flips the saved Cheat_UseLocalGameData value, saves Client and quits. The
                    // prompt text and the bottom-row button label are both derived from this
                    // value.
                    Client.SetBool("Cheat_UseLocalGameData", !Client.GetBool("Cheat_UseLocalGameData"));
                    Client.Ref.Save();
                      // Application.Quit has no effect in the Unity editor; disabling the
                      // component still takes the menu off screen there.
                      Application.Quit();
                    this.enabled = false;
                    return;
                case -1:
                case 1:
                    confirmChangeGame_DataLocation = false;
                    break;
                default:
                    return;
            }
        }

        // The left column starts under the top close bar, which is fontSize × 2 tall. Each row
        // below moves t down by bHeight.
        l = 0;
        t = fontSize * 2;

        // In Game Cheats
        if (MainControlScript.Instance)
        {
            // Level
            int curLevel = MainControlScript.Instance.PlayerLevel;
            // The +/- buttons step the level by one, and the result is clamped to the range 1
            // through the "Max Level" general setting. For example, at level 1 pressing - gives 0,
            // which is clamped back to 1, so nothing changes.
            int newLevel = Mathf.Clamp(PlusMinusValueInput("Player Level", curLevel, 1, l, t), 1, OBMELIA_Class_Extenders.Int(ToolHelper.generalSettings["Max Level"]));
            if (curLevel != newLevel)
            {
                // Only the difference is applied: going from level 5 to 6 calls AdjustLevel(1).
                // AdjustXP then receives the negated current XP, read after the level change.
                MainControlScript.Instance.AdjustLevel(newLevel - curLevel);
                MainControlScript.Instance.AdjustXP(-MainControlScript.Instance.PlayerXP);
            }
            t += bHeight;

            // Currency types
            foreach (MainControlScript.CurrencyTypes type in Enum.GetValues(typeof(MainControlScript.CurrencyTypes)))
            {
                // RealMoney and Zombie get no row. Every other currency type gets one row, except
                // EventCurrency, which gets one row per active event.
                if (type == MainControlScript.CurrencyTypes.RealMoney || type == MainControlScript.CurrencyTypes.Zombie)
                    continue;

                int incrementValue = 10000;
                // XP steps by a fifth of the ExpTable entry at the current level index, so an
                // entry of 5000 gives a step of 1000. When PlayerLevel is at or past
                // ExpTable.Count - 1, XP keeps the 10000 step.
                if (type == MainControlScript.CurrencyTypes.XP && MainControlScript.Instance.PlayerLevel < MainControlScript.Instance.ExpTable.Count - 1)
                {
                    incrementValue = (int)(MainControlScript.Instance.ExpTable[MainControlScript.Instance.PlayerLevel] * 0.2f);
                }

                if (type != MainControlScript.CurrencyTypes.EventCurrency)
                {
                    int oldValue = MainControlScript.Instance.GetCurrency(type);
                    // Values are clamped at zero and written only when a button changed them.
                    int newValue = Mathf.Clamp(PlusMinusValueInput(type.ToString(), oldValue, incrementValue, l, t), 0, int.MaxValue);
                    if (oldValue != newValue)
                    {
                        MainControlScript.Instance.SetCurrency(type, newValue);
                    }
                    t += bHeight;
                }
                else if (EventManager.m) 
                {
                    // Rows appear only when EventManager.m is set. Event currencies step by 1000
                    // and use each active event's own currency ID and display name; inactive
                    // events get no row.
                    incrementValue = 1000;
                    foreach (EventData eventdata in EventManager.m.events)
                    {
                        if (!eventdata.active)
                            continue;

                        int oldeventval = eventdata.currencyData.Amount;
                        int neweventval = Mathf.Clamp(PlusMinusValueInput(eventdata.currencyData.data["Display Name"], oldeventval, incrementValue, l, t), 0, int.MaxValue);
                        if (oldeventval != neweventval)
                        {
                            MainControlScript.Instance.SetCurrency(eventdata.currencyData.ID, neweventval);
                        }
                        t += bHeight;
                    }
                }
            }

            // Other flags
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Ignore Player Level in Store: " + ignorePlayerLevelInStore, skin.button))
            {
                // The flag and its saved Client value are flipped together, and Start reads the
                // same key on the next launch.
                ignorePlayerLevelInStore = !ignorePlayerLevelInStore;
                Client.SetBool("Cheat_ignorePlayerLevelInStore", ignorePlayerLevelInStore);
            }
            l += bWidth;

            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Unlimited Currency: " + unlimitedCurrency, skin.button))
            {
                unlimitedCurrency = !unlimitedCurrency;
                Client.SetBool("Cheat_unlimitedCurrency", unlimitedCurrency);
            }

            // Navigation buttons fill the top row from the right edge leftward, one bWidth per
            // button.
            l = Screen.width - bWidth; // Right side set
            t = fontSize * 2;
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "View Items", skin.button))
            {
                ChangeState(State.items);
            }
            l -= bWidth;

            // The characters and task testing pages need parkSceneController.
            if (MainControlScript.parkSceneController != null)
            {
                if (GUI.Button(new Rect(l, t, bWidth, bHeight), "View Characters", skin.button))
                {
                    ChangeState(State.characters);
                }
                l -= bWidth;

                if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Test Task Animations", skin.button))
                {
                    ChangeState(State.testTaskAnimations);
                }
            }
        }
        // Out of game cheats
        l = Screen.width - bWidth;
        // Both branches above leave t on the top row, so the out-of-game rows start one button
        // below it, at the right edge.
        t += bHeight;

        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Maximum Rewards: " + maximumRewards, skin.button))
        {
            maximumRewards = !maximumRewards;
            Client.SetBool("Cheat_rewardChance100", maximumRewards);
        }
        l -= bWidth;
        
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Quick Timers: " + quickTimers, skin.button))
        {
            quickTimers = !quickTimers;
            Client.SetBool("Cheat_quickTimers", quickTimers);
        }

        if (MainControlScript.Instance)
        {
            l -= bWidth;
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Reset Collection Timers", skin.button))
            {
                // Sets the next collect time of each concession that has a scene object to the
                // current InternetChecker time.
                foreach (ConcessionData cd in MainControlScript.Instance.concessionDatas)
                {
                    if (!cd.sceneObject)
                        continue;

                    ConcessionScript cs = cd.sceneObject.GetComponent< ConcessionScript >();

                    if (cs.nextCollectTime != null)
                    {
                        cs.nextCollectTime.time = InternetChecker.dateTimeNow;
                    }
                }
            }

            l -= bWidth;
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Reset Crafting Progress", skin.button))
            {
                // Empties the instance's craftItems list.
                MainControlScript.Instance.craftItems.Clear();
            }

            l = Screen.width - bWidth;
            t += bHeight;

            // The overlay toggle is not saved, so it lasts only while this object lives.
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Overlay Log = " + overlayLog, skin.button))
            {
                overlayLog = !overlayLog;
            }
            l -= bWidth;

            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "View Log", skin.button))
            {
                ChangeState(State.viewLog);
            }

            l = Screen.width - bWidth;
            t += bHeight;

            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Load Spin Game", skin.button))
            {
                // Picks the first Group_MiniGames entry whose "Mini Game Type" is "Spin Game" and
                // passes it to StartMiniGame.
                List< ViewableItem > allMiniGames = GenericEditor.GetGroup("Group_MiniGames");
                ViewableItem spinGameEntry = allMiniGames.Where
                (
                    delegate (ViewableItem entry) 
                    {
                        return entry["Mini Game Type"] == "Spin Game";
                    }
                ).FirstOrDefault();

                MiniGameManager.m.StartMiniGame(spinGameEntry);
            }

            // The Events page is offered only when ParkSceneScript.m is set.
            if (ParkSceneScript.m)
            {
                l -= bWidth;
                if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Events", skin.button))
                {
                    ChangeState(State.events);
                }
            }
        }

        l = Screen.width - bWidth;
        t += bHeight;
        // Writes the static Tutorial.skipTutorials directly. Unlike the town and duck-shoot
        // toggles, it is not saved through Client.
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Skip All Tutorials: " + Tutorial.skipTutorials, skin.button))
        {
            Tutorial.skipTutorials = !Tutorial.skipTutorials;
        }
        l -= bWidth;

        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Skip Town Tutorials: " + skipTownTutorials, skin.button))
        {
            skipTownTutorials = !skipTownTutorials;
            Client.SetBool("Cheat_skipTownTutorials", skipTownTutorials);
        }
        l -= bWidth;

        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Skip Duck Shoot Tutorials: " + skipDuckShootTutorials, skin.button))
        {
            skipDuckShootTutorials = !skipDuckShootTutorials;
            Client.SetBool("Cheat_skipDuckShootTutorials", skipDuckShootTutorials);
        }

        t += bHeight;
        l = Screen.width - bWidth;
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Reset Achievements", skin.button))
        {
            Achievements.ClearAchievements();
        }

        if (MainControlScript.Instance)
        {
            l -= bWidth;
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Give an Achievement", skin.button))
            {
                Achievements.GiveOneAchievements();
            }

            l -= bWidth;
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Give Several Achievements", skin.button))
            {
                Achievements.GiveRandomAchievements();
            }
        }

        t += bHeight;
        l = Screen.width - bWidth;

        // The quest buttons need parkSceneController. When it is missing and HuntController.m is
        // set, the third slot instead offers to end the duck-hunt mini game.
        if (MainControlScript.parkSceneController != null)
        {
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Test Quest", skin.button))
            {
                ChangeState(State.testQuest);
            }
        }

        l -= bWidth;
        if (MainControlScript.parkSceneController != null)
        {
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Force Update Recurring Quests", skin.button))
            {
                QuestManager.UpdateRecurringQuestPool(true);
            }
        }

        l -= bWidth;
        if (MainControlScript.parkSceneController != null)
        {
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Complete All Accepted Quests", skin.button))
            {
                List< Quest > curQuests = QuestManager.GetQuests(QuestState.accepted);
                foreach (Quest curQuest in curQuests)
                {
                    curQuest.CompleteQuest();
                }
            }
        }
        else if (HuntController.m)
        {
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "End Mini Game. Score: " + HuntController.m.duckHuntScore, skin.button))
            {
                // Requests the results state and hides the menu, which re-enables input after the
                // delay.
                HuntController.m.SetStateToResultsDelayed();
                ChangeState(State.offscreen);
            }
        }

        t += bHeight;
        l = Screen.width - bWidth;
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Debug Prints Enabled: " + DEBUG.showDebugPrints, skin.button))
        {
            // The label shows DEBUG.showDebugPrints, and the change goes through
            // SetShowDebugPrints.
            DEBUG.SetShowDebugPrints(!DEBUG.showDebugPrints);
        }
    
        // Sits just right of the "<" close button, which is bHeight × 0.7 wide, leaving the usual
        // 1.3 gap.
        l = bHeight * 0.7f * spacing;
        t = Screen.height - bHeight;
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Cheats Visible: " + !invisible, skin.button))
        {
            // Hiding the menu also leaves the current page. oldState is not updated here, so the
            // toggle later reopens whichever page was last recorded.
            invisible = !invisible;
            if (invisible)
            {
                ChangeState(State.offscreen);
            }
        }

        l = Screen.width - bWidth;
        t = Screen.height - bHeight;
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Delete saved data", skin.button))
        {
            // Only raises the confirmation flag; the prompt appears on the next pass.
            confrimDelete = true;
        }

        if (MainControlScript.Instance)
        {
            l -= bWidth;
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Save Now", skin.button))
            {
                MainControlScript.SaveNow();
            }
        }
        l -= bWidth;
        // Shows which Game_Data source the saved flag selects. Clicking opens the switch prompt.
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), Client.GetBool("Cheat_UseLocalGameData") ? "Using Local Game_Data" : "Using Online Game_Data", skin.button))
        {
            confirmChangeGame_DataLocation = true;
        }
    }

    void State_JumpToMenu()
    {
        // The page has only a Back button to main.
        l = 0;
        t = fontSize * 2;
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
        {
            ChangeState(State.main);
            return;
        }
    }

    void State_RewardTesting()
    {
        // The page has only a Back button to main.
        l = 0;
        t = fontSize * 2;
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
        {
            ChangeState(State.main);
            return;
        }
    }

    // Viewable logs - Overlaying is the default state for this section.
    void State_ViewLog()
    {
        // Serves two layouts: the full log page when state is viewLog, and the overlay when called
        // from the offscreen page. In both cases the text goes into a single label sized by r.
        l = 0;
        t = fontSize * 2;

        Rect r = new Rect();

        // Page controls exist only on the full page. The filter text is kept in a field, so it
        // also applies to the overlay.
        if (state == State.viewLog)
        {
            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
            {
                ChangeState(State.main); return;
            }
            t += bHeight * spacing;

            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Clear Log", skin.button))
            {
                // Clearing replaces both the builder and the entries, so the filtered and
                // unfiltered views stay in step.
                log = new StringBuilder();
                logEntries = new SerializableSortedStrings();
            }
            t += bHeight * spacing;

            GUI.Label(new Rect(l, t, Screen.width, Screen.height), "Filter", skin.label);
            // The filter text box sits under its label, offset by fontSize × 1.3.
            filter_logEntry = GUI.TextField(new Rect(l, t + fontSize * spacing, bWidth, fontSize * 2), filter_logEntry, skin.textField);

            int overallHeight = Screen.height;
            t = 0.0f;
            l = bWidth * spacing;
            // The log fills the full screen height to the right of the control column.
            r = new Rect(l, t, Screen.width - l, overallHeight);
        }
        else // overlaying version.
        {
            // Overlay band: 35% of the height, ending 10% above the bottom. At 1080 px tall it
            // runs from 594 to 972.
            float halfHeight = Screen.height * 0.35f;
            t = Screen.height - halfHeight - Screen.height * 0.1f;
            l = bWidth * spacing;
            r = new Rect(l, t, Screen.width - l, halfHeight);
        }

        string displayText = string.Empty;

        if (string.IsNullOrEmpty(filter_logEntry))
        {
            displayText = log.ToString();
        }
        else
        {
            // Terms are split on single spaces, and an entry is shown only if it contains every
            // term, case-sensitively. Repeated spaces produce empty terms, which every entry
            // contains.
            string[] filterSpaceSplit = filter_logEntry.Split(' ');

            StringBuilder sb = new StringBuilder();
            for (int i = 0, iMax = logEntries.Count; i < iMax; i++)
            {
                string curEntryString = logEntries.Items[i].Value;
                bool matchesContainsFilter = true;

                foreach (string curFilter in filterSpaceSplit)
                {
                    if (!curEntryString.Contains(curFilter))
                    {
                        matchesContainsFilter = false;
                        break;
                    }
                }

                if (matchesContainsFilter)
                {
                    sb.Append(curEntryString);
                }
            }
            displayText = sb.ToString();
        }
        
        GUI.Label(r, displayText, skin.textArea);
    }

    void State_Items()
    {
        // Items page: filters and an amount field across the top, a total row, then a scrolled
        // list with +/- buttons for each item. Quantity changes are applied by a coroutine.
        l = 0;
        t = fontSize * 2;
        // back
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
        {
            ChangeState(State.main); return;
        }

        // Init list of items.
        if (allItems == null)
        {
            // Built once from three groups; a group that returns null is skipped.
            allItems = new List< ViewableItem >();
            Action< string > getGroup = delegate (string groupName)
            {
                List< ViewableItem > items = GenericEditor.GetGroup(groupName);
                if (items != null)
                {
                    allItems.AddRange(items);
                }
            };

            getGroup("Group_Items");
            getGroup("Group_TimerSpeedUps");
            getGroup("Group_ExpansionData");
        }

        // Filters
        l += bWidth * spacing;
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Unlocked Items Only: " + filter_itemsOnlyUnlocked, skin.button))
        {
            filter_itemsOnlyUnlocked = !filter_itemsOnlyUnlocked;
        }

        l += bWidth * spacing;
        GUI.Label(new Rect(l, t, Screen.width, Screen.height), "Search By Name", skin.label);
        filter_itemName = GUI.TextField(new Rect(l, t + fontSize * spacing, bWidth, fontSize * 2), filter_itemName, skin.textField);

        // Item Dispenser
        l += bWidth * spacing;
        GUI.Label(new Rect(l, t, Screen.width, Screen.height), "Amount", skin.label);
        itemIncrementQuantity = GUI.TextField(new Rect(l, t + fontSize * spacing, bWidth, fontSize * 2), itemIncrementQuantity, skin.textField);

        // Count
        l = 0.0f;
        t += bHeight * spacing;
        // An item is kept only if it passes both filters. With unlocked-only set, its quantity
        // must be above zero. With search text, its display name or tag must contain the text,
        // ignoring case.
        Func< ViewableItem, bool > FilterItemCheck = delegate (ViewableItem item)
        {
            if (filter_itemsOnlyUnlocked && (Inventory.GetItemQuantity(item.ID) <= 0))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(filter_itemName) &&
                !item["Display Name"].ToLower().Contains(filter_itemName.ToLower()) &&
                !item["Tag"].ToLower().Contains(filter_itemName.ToLower()))
            {
                return false;
            }

            return true;
        };

        // Items are sorted by display name, then grouped by tag and flattened. GroupBy keeps
        // groups in order of first appearance and keeps item order within each group, so names
        // stay sorted inside each tag. For example, Apple (Food), Bolt (Tool), Cake (Food) come
        // out as Apple, Cake, Bolt.
        List< ViewableItem > filteredItems = allItems
        .Where(item => FilterItemCheck(item)) //Filtering
        .OrderBy(item => item["Display Name"])
        .GroupBy(item => item["Tag"], item => item)
        .SelectMany(tagGroup => tagGroup, (tagGroup, groupedItem) => groupedItem).ToList();

        int itemTotal = 0;
        // Aggregate without a seed throws on an empty sequence, so the total is summed only when
        // at least one item passed the filter.
        if (filteredItems != null && filteredItems.Count > 0)
        {
           itemTotal = filteredItems.Select(item => Inventory.GetItemQuantity(item.ID)).Aggregate((total, entry) => total += entry);
        }

        // Total row: its current value is 0, so its result is a delta of minus one step, zero or
        // plus one step, which is added to every filtered item below. While a batch is being
        // applied, the label shows its progress.
        int fieldVal = PlusMinusValueInput(string.Format("{0}", (running_ApplyItemQuantityCR)? string.Format("Calculating... {0}/{1}", numApplied, numTotal) : string.Format("Total Count ({0})", itemTotal.ToString())), 0, OBMELIA_Class_Extenders.Int(itemIncrementQuantity), l, t, bHeight);
        // The total row is ignored while a batch is running.
        if (running_ApplyItemQuantityCR)
            fieldVal = 0;

        // Display List.
        t += bHeight;

        float scrollWidth = bWidth * 2.5f;
        int scrollHeight = 30;
        float  ypos = 5.0f;
        // The content height is the list's height or, if that is shorter, the visible area. The
        // content is never smaller than its viewport.
        float minScrollViewHeight = Screen.height - t - scrollHeight;
        ScrollPositionItems = GUI.BeginScrollView
        (
            new Rect(0, t, scrollWidth * 1.5f, Screen.height - t - scrollHeight),
            ScrollPositionItems,
            new Rect(0, 0, scrollWidth, Mathf.Max(filteredItems.Count * bHeight * spacing, minScrollViewHeight)),
            skin.horizontalScrollbar,
            skin.verticalScrollbar
        );

        Dictionary<string, int> itemsToChange = null;
        foreach (ViewableItem entry in filteredItems)
        {
            int oldVal = Inventory.GetItemQuantity(entry.ID);

            string displayName = entry["Display Name"];
            if (string.IsNullOrEmpty(displayName))
                displayName = entry["Internal Name"];
            
            // The new quantity is the row's own +/- result plus the total-row delta, clamped at
            // zero. For example, with amount 5, a quantity of 3 and the total-row - pressed: 3 - 5
            // = -2, which is clamped to 0.
            int newVal = Mathf.Clamp(PlusMinusValueInput(entry["Tag"] + "\n" + displayName, oldVal, OBMELIA_Class_Extenders.Int(itemIncrementQuantity), l, ypos, bHeight * 1.5f, bWidth * 1.5f) + fieldVal, 0, int.MaxValue);
            if (newVal != oldVal)
            {
                // Changed items are collected by ID and applied together after the list is drawn.
                if (itemsToChange == null)
                    itemsToChange = new Dictionary<string, int>();

                itemsToChange.Add(entry.ID, newVal);
            }

            // Shows the item's drop locations as text on the right and also opens ItemLocateMenu
            // for the item.
            if (GUI.Button(new Rect(l + (bWidth * 2.75f), ypos, bWidth * 0.75f, bHeight), "View Locations", skin.button))
            {
                List< ViewableItem > validLocations = Rewards.GetLocationsItemCanBeDropped(entry.ID);
                itemLocations = entry["Display Name"] + " locations:\n" + Rewards.GetItemDropLocationDisplayText(validLocations);

                ItemLocateMenu.Ref.OpenMenu(entry);
            }

            ypos += bHeight * spacing;
        }
        GUI.EndScrollView();

        // Locations
        if (!string.IsNullOrEmpty(itemLocations))
        {
            GUI.Label(new Rect(Screen.width * 0.6f, fontSize * 2, Screen.width * 0.4f, Screen.height), itemLocations, skin.label);
        }

        // A new batch starts only when none is running; changes made during a running batch are
        // not queued.
        if (itemsToChange != null && !running_ApplyItemQuantityCR)
        {
            StartCoroutine(ApplyItemQuantityCR(itemsToChange));
        }
    }

    /// <summary>
    /// Progress fields read by the total row's label while the coroutine runs.
    /// </summary>
    bool running_ApplyItemQuantityCR = false;
    int numApplied;
    int numTotal;
    /// <summary>
    /// Applies quantities in slices so a large batch does not stall one frame, then saves once at
    /// the end.
    /// </summary>
    IEnumerator ApplyItemQuantityCR(Dictionary<string, int> items)
    {
        running_ApplyItemQuantityCR = true;
        numApplied = 0;
        numTotal = items.Count;

        // Spend some time each frame to update item quantities
        float maxTimeAllowed = 5.0f / 1000.0f; // 5ms
        // The budget per frame is 5 ms of real time, and once an item pushes past it the coroutine
        // yields a frame. For example, 300 items at 0.1 ms each apply about 50 per frame, so the
        // batch takes roughly 6 frames.
        float lastTime = Time.realtimeSinceStartup;
        foreach (KeyValuePair< string, int > entry in items)
        {
            Inventory.SetItemQuantity(entry.Key, entry.Value);

            numApplied++;

            if (Time.realtimeSinceStartup - lastTime > maxTimeAllowed)
            {
                // Any non-special yield value waits one frame in Unity, and the clock restarts
                // after the wait.
                yield return 1;
                lastTime = Time.realtimeSinceStartup;
            }
        }

        // The flag is cleared before SaveNow, so the items page can start the next batch right
        // away.
        running_ApplyItemQuantityCR = false;
        MainControlScript.SaveNow();
    }

    void State_Characters()
    {
        // Draws one pair of buttons per park character, flowing left to right with CheckScreenWrap
        // after each button.
        l = 0;
        t = fontSize * 2;
        // back
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
        {
            ChangeState(State.main); return;
        }
        t += bHeight * spacing;
        l = 0;
        float charWidth = bWidth * 1.5f;

        // for each character
        foreach (ddCharacter ddChar in MainControlScript.parkSceneController.ddCharacters)
        {
            // Reset character unlock progress
            if (GUI.Button(new Rect(l, t, charWidth, bHeight), string.Format("{0}\nReset Unlock Progress", ddChar.data["Display Name"]), skin.button))
            {
                // Resets the character's unlock progress through
                // UnlockItemHelper.Debug_ResetUnlockCount.
                UnlockItemHelper.Debug_ResetUnlockCount(ddChar.data.ID);
            }
            
            l += charWidth;
            CheckScreenWrap();

            // Reset Daily Quests
            if (GUI.Button(new Rect(l, t, charWidth, bHeight), string.Format("{0}\nReset Quests", ddChar.data["Display Name"]), skin.button))
            {
                // Drops every quest record tied to this character ID from the instance's quest
                // list, then calls RefreshQuests.
                MainControlScript.Instance.quests.RemoveAll(entry => entry.characterID == ddChar.data.ID);
                QuestManager.RefreshQuests(true);
            }

            l += charWidth * spacing;
            CheckScreenWrap();
        }
    }

    void State_TestTaskAnimations()
    {
        // The page moves through three stages kept in fields: pick a character; pick a
        // destination, attach point and task prefab; then watch the running instance. Launching a
        // test hides the menu with oldState set to this page, so reopening shows the running test.
        l = 0;
        t = fontSize * 2;

        // Back steps out one stage: from character choice to main, and from task choice to
        // character choice. While a test instance exists, it goes to main and leaves the instance
        // running.
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
        {
            if (selectedCharacterForTaskTesting == null)
            {
                ChangeState(State.main);
                return;
            }

            if (taskGameObjectGettingTested == null)
            {
                selectedCharacterForTaskTesting = null;
            }
            else
            {
                ChangeState(State.main);
                return;
            }
        }

        t += bHeight;

        // Currently running task
        if (taskGameObjectGettingTested != null)
        {
            // Shown while the test instance exists. Once the instance is destroyed, Unity's null
            // check fails here and the page returns to task selection for the same character.
            GUI.Label(new Rect(l, t, Screen.width, Screen.height), "Current Test:\n" + taskGameObjectGettingTested.name, skin.label);
            t += fontSize * 6;

            if (testTaskFinishingUp)
            {
                GUI.Label(new Rect(l, t, Screen.width, Screen.height), "Finishing task... waiting for prefab to clean up", skin.label);
            }
            else if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Finish task", skin.button))
            {
                testTaskFinishingUp = true;
                // Both messages go to the instance with the same TaskData. DontRequireReceiver
                // avoids errors when a prefab lacks either handler.
                taskGameObjectGettingTested.SendMessage("OnTaskFinished", taskDataGettingTested, SendMessageOptions.DontRequireReceiver);
                taskGameObjectGettingTested.SendMessage("OnTaskCollected", taskDataGettingTested, SendMessageOptions.DontRequireReceiver);
            }
        }
        // Waiting for input
        else
        {
            if (selectedCharacterForTaskTesting == null)
            {
                GUI.Label(new Rect(l, t, Screen.width, Screen.height), "Select a character to perform a task", skin.label);
                t += fontSize * 2;

                foreach (ddCharacter ddChar in MainControlScript.parkSceneController.ddCharacters)
                {
                    // Only unlocked characters with an active, rendered model that are not already
                    // doing a task are offered.
                    if (!ddChar.unlocked)
                        continue;

                    if (!ddChar.modelActive)
                        continue;

                    if (!ddChar.renderersEnabled)
                        continue;

                    if (ddChar.IsDoingTask())
                        continue;
                    
                    if (GUI.Button(new Rect(l, t, bWidth, bHeight), ddChar.data["Display Name"], skin.button))
                    {
                        // Returning ends this pass at once; the task list draws from the next
                        // pass.
                        selectedCharacterForTaskTesting = ddChar;
                        return;
                    }
                    l += bWidth;
                    CheckScreenWrap();
                }
            }
            else
            {
                l = bWidth * spacing;
                t = fontSize * 2;
                GUI.Label(new Rect(l, t, Screen.width, Screen.height), string.Format("Select a task to perform with {0}\n{1}\n{2}", selectedCharacterForTaskTesting.data["Display Name"], "Red Button = no destinations available, cannot play task prefab", "Green Button = uses specified destination and attach point to play the animation prefab"), skin.label);

                // The destination and attach point pickers appear only when there are placed
                // decorations.
                if (validTaskDestinations != null && validTaskDestinations.Count > 0)
                {
                    ViewableItem oldTestTaskDestination = testTaskDestination;

                    // Defaults to the first destination. Because the old value was null, the block
                    // further down also builds the attach points for it.
                    if (testTaskDestination == null)
                    {
                        testTaskDestination = validTaskDestinations.FirstOrDefault();
                    }

                    l = 0;
                    t += bHeight * spacing;
                    GUI.Label(new Rect(l, t, bWidth, bHeight), "Destination:\n" + testTaskDestination["Display Name"], skin.label);
                    l += bWidth;
                    if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Previous Destination", skin.button))
                    {
                        // Steps back with wrap-around: with 3 destinations, index 0 becomes 2.
                        // IndexOf returns -1 for an item not in the list, and that also wraps to
                        // the last item.
                        int curDestinationIndex = validTaskDestinations.IndexOf(testTaskDestination);
                        --curDestinationIndex;
                        if (curDestinationIndex < 0)
                            curDestinationIndex = validTaskDestinations.Count - 1;

                        if (curDestinationIndex >= 0 && curDestinationIndex < validTaskDestinations.Count)
                        {
                            testTaskDestination = validTaskDestinations[curDestinationIndex];
                        }
                        else
                        {
                            testTaskDestination = null;
                        }
                    }
                    l += bWidth;
                    if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Next Destination", skin.button))
                    {
                        // Steps forward with wrap-around: index 2 of 3 becomes 0, and -1 from
                        // IndexOf becomes 0.
                        int curDestinationIndex = validTaskDestinations.IndexOf(testTaskDestination);
                        ++curDestinationIndex;
                        if (curDestinationIndex >= validTaskDestinations.Count)
                            curDestinationIndex = 0;

                        if (curDestinationIndex >= 0 && curDestinationIndex < validTaskDestinations.Count)
                        {
                            testTaskDestination = validTaskDestinations[curDestinationIndex];
                        }
                        else
                        {
                            testTaskDestination = null;
                        }
                    }

                    // Attach points are rebuilt only when the destination changes.
                    if (oldTestTaskDestination != testTaskDestination && testTaskDestination != null)
                    {
                        // Finds the first placed decoration with a scene object whose data is the
                        // selected destination; its children supply the attach points.
                        Decoration permaDecor = MainControlScript.Instance.decorations.FirstOrDefault(entry => 
                        {
                            return entry.sceneObject != null && entry.data != null && entry.data == testTaskDestination;
                        });

                        // Searches all children, including inactive ones; a child named
                        // TaskLocation-Seat yields the attach point Seat.
                        validTaskAttachPoints = permaDecor.sceneObject.GetComponentsInChildren<Transform>(true).Where(child => child.name.StartsWith("TaskLocation-")).Select(child => child.name.Replace("TaskLocation-", String.Empty)).ToList();
                        // Duplicates are removed from the end so the first occurrence stays: [A,
                        // B, A] loses index 2 and becomes [A, B].
                        for (int i = validTaskAttachPoints.Count - 1; i >= 0; --i)
                        {
                            if (validTaskAttachPoints.Count(entry => entry == validTaskAttachPoints[i]) > 1)
                            {
                                validTaskAttachPoints.RemoveAt(i);
                            }
                        }

                        // "Hide Model" is always appended, so the list has at least one entry and
                        // the attach point picker shows.
                        validTaskAttachPoints.Add("Hide Model");

                        testTaskAttachPoint = validTaskAttachPoints.FirstOrDefault();
                    }


                    // The attach point picker continues to the right of the destination buttons,
                    // and its previous and next buttons wrap in the same way.
                    if (testTaskAttachPoint != null)
                    {
                        l += bWidth * spacing;
                        GUI.Label(new Rect(l, t, bWidth, bHeight), "Attach Point:\n" + testTaskAttachPoint, skin.label);
                        l += bWidth;
                        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Previous Attach Point", skin.button))
                        {
                            int curAttachIndex = validTaskAttachPoints.IndexOf(testTaskAttachPoint);
                            --curAttachIndex;
                            if (curAttachIndex < 0)
                                curAttachIndex = validTaskAttachPoints.Count - 1;

                            if (curAttachIndex >= 0 && curAttachIndex < validTaskAttachPoints.Count)
                            {
                                testTaskAttachPoint = validTaskAttachPoints[curAttachIndex];
                            }
                            else
                            {
                                testTaskAttachPoint = null;
                            }
                        }
                        l += bWidth;
                        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Next Attach Point", skin.button))
                        {
                            int curAttachIndex = validTaskAttachPoints.IndexOf(testTaskAttachPoint);
                            ++curAttachIndex;
                            if (curAttachIndex >= validTaskAttachPoints.Count)
                                curAttachIndex = 0;

                            if (curAttachIndex >= 0 && curAttachIndex < validTaskAttachPoints.Count)
                            {
                                testTaskAttachPoint = validTaskAttachPoints[curAttachIndex];
                            }
                            else
                            {
                                testTaskAttachPoint = null;
                            }
                        }
                    }
                }

                l = 0.0f;
                t += bHeight * spacing;

                // Task buttons are laid out in three columns inside a scroll view six buttons
                // wide.
                float mainColumns = 3.0f;
                float fWidth = bWidth * 6;
                float fHeight = bHeight;
                float ypos = 5.0f;

                 // Larger display area
                float minScrollViewHeight = Screen.height - t - fHeight;
                // The content height is ceil(count / 3) rows of bHeight plus one extra row. With
                // 10 prefabs that is 4 × bHeight + bHeight.
                ScrollPositionTaskPrefabs = GUI.BeginScrollView
                (
                    new Rect(0, t, fWidth + bWidth * 0.75f, Screen.height - t - fHeight),
                    ScrollPositionTaskPrefabs,
                    new Rect(0, 0, fWidth, Mathf.CeilToInt(taskPrefabs_andRequireDestinationFlag.Count / mainColumns) * bHeight + bHeight),
                    skin.horizontalScrollbar,
                    skin.verticalScrollbar
                );

                int countPerColumn = 0;
                float initialYPos = ypos;
                foreach (KeyValuePair<GameObject, bool> entry in taskPrefabs_andRequireDestinationFlag)
                {
                    GameObject curTaskPrefab = entry.Key;
                    bool requireTaskDestination = entry.Value;

                    bool renderButton = true;

                    // Decide if you should actually be allowed to show/use the button. Requires some placed decorations (cached in validTaskDestinations list).
                    if (requireTaskDestination)
                    {
                        // Buttons for prefabs that need a destination turn red when there are no
                        // destinations and green otherwise; other prefabs are white. The button is
                        // drawn before renderButton is tested, so red buttons still show but
                        // ignore clicks.
                        if (validTaskDestinations == null || validTaskDestinations.Count == 0)
                        {
                            GUI.color = Color.red;
                            renderButton = false;
                        }
                        else
                        {
                           GUI.color = Color.green;
                        }
                    }
                    else
                    {
                        GUI.color = Color.white;
                    }

                    // Draw the button.
                    if (GUI.Button(new Rect(l, ypos, bWidth * 1.75f, bHeight), curTaskPrefab.name, skin.button) && renderButton)
                    {
                        // Launching instantiates the prefab, builds its TaskData, sends Setup,
                        // then hides the menu.
                        testTaskFinishingUp = false;

                        GameObject instantiatedTaskPrefab = Instantiate(curTaskPrefab) as GameObject;
                        taskDataGettingTested = new TaskData();
                        taskDataGettingTested.charID = selectedCharacterForTaskTesting.data.ID;
                        taskDataGettingTested.toolId = "test " + curTaskPrefab.name;

                        // The Destination parameter is the selected item's ID. Attach Point is
                        // left out for "Hide Model".
                        taskDataGettingTested.prefabParameters = new SerializableSortedStrings();
                        if (testTaskDestination != null)
                        {
                            taskDataGettingTested.prefabParameters.Add("Destination", testTaskDestination.ID);
                        }
                        if (testTaskAttachPoint != null && testTaskAttachPoint != "Hide Model")
                        {
                            taskDataGettingTested.prefabParameters.Add("Attach Point", testTaskAttachPoint);
                        }

                        if (taskPrefabs_andRequireDestinationFlag[curTaskPrefab])
                        {
                            // The instance name records the character and the prefab and, for
                            // destination prefabs, the chosen destination and attach point, so
                            // tests can be told apart in the hierarchy.
                            instantiatedTaskPrefab.name = string.Format("{0} | {1} | Destination = {2} | Attach Point = {3}", selectedCharacterForTaskTesting.data["Display Name"], curTaskPrefab.name, (testTaskDestination) ? testTaskDestination["Display Name"] : "Undefined", (testTaskAttachPoint != null) ? testTaskAttachPoint : "Undefined (hide)");
                        }
                        else
                        {
                            instantiatedTaskPrefab.name = string.Format("{0} | {1}", selectedCharacterForTaskTesting.data["Display Name"], curTaskPrefab.name);
                        }

                        // SendMessage with default options requires a receiver, so a task prefab
                        // without a Setup method logs an error here.
                        instantiatedTaskPrefab.SendMessage("Setup", taskDataGettingTested);

                        taskGameObjectGettingTested = instantiatedTaskPrefab;

                        // Moves the camera to the selected character before the menu hides.
                        MainControlScript.Instance.camLookHere(selectedCharacterForTaskTesting.transform.position, true, false, 1.0f);

                        // Recording this page makes the reopen toggle come back to the running
                        // test.
                        oldState = state;
                        ChangeState(State.offscreen);
                    }
                    ypos += bHeight + 1;

                    // A new column starts once the counter exceeds count / 3 as a float. With 10
                    // prefabs, 10 / 3 = 3.33, so a column breaks when the counter reaches 4,
                    // giving columns of 4, 4 and 2.
                    if (++countPerColumn > (taskPrefabs_andRequireDestinationFlag.Count / mainColumns))
                    {
                        countPerColumn = 0;
                        l += bWidth * 1.75f * spacing;
                        ypos = initialYPos;
                    }
                }
                GUI.EndScrollView();
            }
        }
    }

    void State_TestQuest()
    {
        // The page has the same stages as task testing: pick a character, pick a quest, then
        // finish the running quest.
        l = 0;
        t = fontSize * 2;

        // Back steps out one stage: from character choice to main, and from quest choice to
        // character choice. With a quest under test, it goes to main and keeps questGettingTested.
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
        {
            if (selectedCharacterForQuestTesting == null)
            {
                ChangeState(State.main);
                return;
            }

            if (questGettingTested == null)
            {
                selectedCharacterForQuestTesting = null;
            }
            else
            {
                ChangeState(State.main);
                return;
            }
        }
        t += bHeight;

        // Currently running quest
        if (questGettingTested != null)
        {
            GUI.Label(new Rect(l, t, Screen.width, Screen.height), string.Format("Current Quest:\n{0} {1}", questGettingTested.charData["Display Name"], questGettingTested.data["Display Name"]), skin.label);
            t += fontSize * 6;

            if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Finish Quest", skin.button))
            {
                // Completes the quest, forgets it and refreshes quests, so the page returns to
                // quest selection.
                questGettingTested.CompleteQuest();

                questGettingTested = null;
                QuestManager.RefreshQuests(true);
            }
        }
        else
        {
            // Waiting for input
            if (selectedCharacterForQuestTesting == null)
            {
                GUI.Label(new Rect(l, t, Screen.width, Screen.height), "Select a character to perform a quest", skin.label);
                t += fontSize * 2;

                foreach (ddCharacter ddChar in MainControlScript.parkSceneController.ddCharacters)
                {
                    if (!ddChar.unlocked)
                        continue;

                    if (!ddChar.modelActive)
                        continue;

                    if (!ddChar.renderersEnabled)
                        continue;

                    if (ddChar.IsDoingTask())
                        continue;

                    if (GUI.Button(new Rect(l, t, bWidth, bHeight), ddChar.data["Display Name"], skin.button))
                    {
                        selectedCharacterForQuestTesting = ddChar;
                        return;
                    }
                    l += bWidth;
                    CheckScreenWrap();
                }
            }
            else
            {
                l = bWidth * spacing;
                t = fontSize * 2;
                GUI.Label(new Rect(l, t, Screen.width, Screen.height), string.Format("Select a quest to perform with {0}", selectedCharacterForQuestTesting.data["Display Name"]), skin.label);

                l = 0.0f;
                t += bHeight * spacing;

                float mainColumns = 3.0f;
                float fWidth = bWidth * 6;
                float fHeight = bHeight;
                float ypos = 5.0f;

                 // Larger display area
                float minScrollViewHeight = Screen.height - t - fHeight;
                // Uses the same three-column layout and column-break rule as the task grid, sized
                // by allQuests.Count.
                ScrollPositionQuests = GUI.BeginScrollView
                (
                    new Rect(0, t, fWidth + bWidth * 0.75f, Screen.height - t - fHeight),
                    ScrollPositionQuests,
                    new Rect(0, 0, fWidth, Mathf.CeilToInt(allQuests.Count / mainColumns) * bHeight + bHeight),
                    skin.horizontalScrollbar,
                    skin.verticalScrollbar
                );

                int countPerColumn = 0;
                float initialYPos = ypos;
                foreach (ViewableItem toolItem in allQuests)
                {
                    // Draw the button.
                    if (GUI.Button(new Rect(l, ypos, bWidth * 1.75f, bHeight), string.Format("{0}\nLvl: {1}", toolItem["Display Name"], OBMELIA_Class_Extenders.Int(toolItem["Level Unlocked"])), skin.button))
                    {
                        // Reuses the existing quest record for this quest ID and character if one
                        // exists; otherwise it creates a new one.
                        questGettingTested = MainControlScript.Instance.quests.FirstOrDefault(entry => (entry.questID == toolItem.ID && entry.characterID == selectedCharacterForQuestTesting.data.ID));
                        if (questGettingTested == null)
                        {
                            questGettingTested = new Quest(selectedCharacterForQuestTesting.data.ID, toolItem.ID);
                        }
                        else
                        {
                            // An existing record is taken out first so the insert below does not
                            // list it twice.
                            MainControlScript.Instance.quests.Remove(questGettingTested);
                        }

                        QuestManager.ignoreRecurringTypeOnGetAvailableQuest = true;
                        // The quest goes to the front of the instance's quest list and is set
                        // available before the refresh. The QuestManager flag is also raised
                        // before the refresh.
                        MainControlScript.Instance.quests.Insert(0, questGettingTested);
                        questGettingTested.SetState(QuestState.available);
                        QuestManager.RefreshQuests(true);

                        MainControlScript.Instance.camLookHere(selectedCharacterForQuestTesting.transform.position, false, false, 1.0f);

                        // Hides the menu and remembers this page, so reopening shows the Finish
                        // Quest button.
                        oldState = state;
                        ChangeState(State.offscreen);
                    }
                    ypos += bHeight + 1;

                    if (++countPerColumn > (allQuests.Count / mainColumns))
                    {
                        countPerColumn = 0;
                        l += bWidth * 1.75f * spacing;
                        ypos = initialYPos;
                    }
                }
                GUI.EndScrollView();
            }
        }
    }

    void State_Events()
    {
        // Lists major events, then micro events on a new row, each as a button that starts or
        // stops that event.
        l = 0;
        t = fontSize * 2;

        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
        {
            ChangeState(State.main); 
        }

        // Start Events
        t += bHeight * spacing;
        float x = bWidth * 2.5f;
        float y = bHeight * 1.5f;
        // Needs EventManager.m and MicroEventManager.m to be set. The main page offers this page
        // only when ParkSceneScript.m is set.
        foreach (EventData ed in EventManager.m.events)
        {
            if (ed.active)
            {
                // Red means the event is active, so a click stops it; green means it is inactive,
                // so a click starts it.
                GUI.color = Color.red;
            }
            else
            {
                GUI.color = Color.green;
            }
            if (GUI.Button(new Rect(l, t, x, y), String.Format("Major Event '{0}' active from {1} to {2}\nclick to {3}", ed.data["Display Name"], ed.startDate.ToString(), ed.endDate.ToString(), (ed.active) ? "Stop" : "Start"), skin.button))
            {
                // cheatedSetActive is set before either the start or the end call.
                ed.cheatedSetActive = true;
                if (ed.active)
                {
                    EventManager.m.EndEvent(ed);
                }
                else
                {
                    EventManager.m.StartEvent(ed);
                }
            }
            l += x;
            CheckScreenWrap();
        }

        // Start Micro Events
        t += y * spacing;
        // Micro events start at the left edge on a fresh row below the major events.
        l = 0;
        foreach (MicroEventData med in MicroEventManager.m.microEvents)
        {
            if (med.active)
            {
                GUI.color = Color.red;
            }
            else
            {
                GUI.color = Color.green;
            }
            // The label shows the chance to trigger and the time left until nextUpdateTime,
            // measured against InternetChecker.dateTimeNow.
            if (GUI.Button(new Rect(l, t, x, y), String.Format("Micro Event '{0}' active from {1} to {2}. {3}% chance to trigger in {4}\nclick to {5}", med.data["Display Name"], med.startDate.ToString(), med.endDate.ToString(), OBMELIA_Class_Extenders.Int(med.data["Chance to Trigger On Update"]), (med.nextUpdateTime - InternetChecker.dateTimeNow).ToString(), (med.active) ? "Stop" : "Start"), skin.button))
            {
                med.cheatedSetActive = true;
                if (med.active)
                {
                    med.EndMicroEvent(false);
                }
                else
                {
                    med.ActivateMicroEvent(true);
                }
            }
            l += x;
            CheckScreenWrap();
        }

    }

    /// <summary>
    /// Draws a label with the current value, followed by square - and + buttons, each bHeight wide.
    /// Returns currentValue moved by one step on the pass where a button is clicked, and unchanged
    /// otherwise; callers clamp and apply the result.
    /// </summary>
    int PlusMinusValueInput(string labelName, int currentValue, int incrementValue, float x, float y, float overrideHeight = -1, float overrideWidth = -1)
    {
        float curHeight =  bHeight;
        // -1 means use the default size, and any other value replaces it. The items list, for
        // example, passes bHeight × 1.5 and bWidth × 1.5.
        if (overrideHeight != -1)
        {
            curHeight = overrideHeight;
        }

        float curWidth = bWidth;
        if (overrideWidth != -1)
        {
            curWidth = overrideWidth;
        }

        GUI.Label(new Rect(x, y, curWidth, curHeight), labelName + ": " + currentValue, skin.label);
        x += curWidth;
        if (GUI.Button(new Rect(x, y, bHeight, bHeight), "-", skin.button)) 
        {
            currentValue -= incrementValue;
        }
        x += bHeight;
        if (GUI.Button(new Rect(x, y, bHeight, bHeight), "+", skin.button))
        {
            currentValue += incrementValue;
        }

        return currentValue;
    }

    /// <summary>
    /// Draws Back, the message to its right, and a row of option buttons. Returns -9999 if nothing
    /// was clicked, -1 for Back, or the index of the clicked option.
    /// </summary>
    int GenericMenu(string message, params string[] options)
    {
        int choice = -9999;
        l = 0;
        t = fontSize * 2;
        if (GUI.Button(new Rect(l, t, bWidth, bHeight), "Back", skin.button))
        {
            choice = -1;
        }
        GUI.Label(new Rect(bWidth, t, Screen.width - bWidth, Screen.height), message, skin.label);

        if (options != null && options.Length > 0)
        {
            // Options start three button heights down at the left edge and wrap across rows.
            t = bHeight * 3;
            for (int i = 0; i < options.Length; i++)
            {
                if (GUI.Button(new Rect(l, t, bWidth, bHeight), options[i], skin.button))
                {
                    choice = i;
                    // Stopping at the clicked option leaves the later options undrawn for this
                    // pass.
                    break;
                }
                l += bWidth;
                CheckScreenWrap();
            }
        }

        return choice;
    }

    //
    // LOGGING
    //
    public static void Log(params object[] objs)
    {
        // Messages are dropped while there is no live instance.
        if (m)
        {
            m.Log1(objs);
        }
    }

    public void Log1(object[] objs)
    {
        // Once the log text passes 10000 characters, both stores restart with only an "Overflowed"
        // header, and then the new message is added.
        if (log.ToString().Length > 10000)
        {
            log = new StringBuilder("Overflowed\n\n");
            logEntries = new SerializableSortedStrings();
        }

        // Time of day on a 12-hour clock with milliseconds, such as 03:07:45.123. It also serves
        // as the entry key.
        string timestamp = DateTime.Now.ToString("hh:mm:ss.fff");

        StringBuilder sb = new StringBuilder();
        foreach (object obj in objs)
        {
            // Non-null objects are joined with no separator, and nulls are skipped.
            if (obj == null)
                continue;

            sb.Append(obj);
        }
        // Each message ends with four spaces, the timestamp and a blank line.
        sb.Append("    " + timestamp + "\n\n");

        string logMessage = sb.ToString();
        // The same text goes to the keyed entries used by the filter and to the running builder
        // used by the unfiltered view.
        logEntries.Add(timestamp, logMessage);
        log.Append(logMessage);
    }
}
