/*
 * Shows the live-event menu for one event at a time, in one of two views: a two-panel intro, and a
 * main view with progress, reward rows and a 3D character. OpenMenu stores the event in
 * mCurrentEvent, stamps the open time in its saved data, and chooses the view by the
 * IntroMenuShown flag. CloseUiIntro sets that flag, and every close runs it, so a later open goes
 * to the main view. On the first Start of an app run, active events whose last open is old enough
 * get a TryOpenMenu coroutine, which waits until nothing else blocks the menu. OpenUiMain builds
 * the reward rows from a template, and UpdateUiMain refreshes those same rows by walking the same
 * sorted group.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RGPlugins;

public class EventStartMenu : MenuScript {   
  /// <summary>
  /// Set in Awake, so it holds the most recently awakened instance.
  /// </summary>
  public static EventStartMenu Ref;
            
  [SerializeField] Transform _3dRoot;
  [SerializeField] Transform _3dIntroCam;
  [SerializeField] Transform _3dMainCam;
  [SerializeField] Transform uiMainRewardTemplate;
  /// <summary>
  /// Rows cloned from uiMainRewardTemplate. OpenUiMain and CloseUiMain destroy them, and
  /// UpdateUiMain reads them by position.
  /// </summary>
  List<Transform> uiMainRewardItems = new List<Transform>();

  Transform uiIntro;
  Transform uiMain;
  Transform characterSpawn;
  ddCharacterModel model;
  Transform IntroPanel1;
  Transform IntroPanel2;
  Transform uiShown;
  TimerBarScript timerBar;
  EventData mCurrentEvent;
  /// <summary>
  /// Static, so it survives for the whole run across instances; Start clears it, so the auto-reopen
  /// check runs once per launch.
  /// </summary>
  static bool initialAppLaunch = true;

  void Awake() {
    Ref = this;
    uiIntro = transform.FindRecursive("uiIntro");
    uiMain = transform.FindRecursive("uiMain");
    characterSpawn = _3dRoot.FindRecursive("CharacterRoot");
    IntroPanel1 = uiIntro.FindRecursive("IntroPanel1");
    IntroPanel2 = uiIntro.FindRecursive("IntroPanel2");
    // The template stays hidden, and each clone is activated on its own.
    uiMainRewardTemplate.SetActive(false);
  }
  
  protected override void Start() {
    base.Start();

    if (initialAppLaunch) {
        initialAppLaunch = false;
        var events = EventManager.m.events.Where(a => a.active);
        foreach (var currentEvent in events.ToArray()) {
          // Events with no stored open time are skipped, so an event that was never opened is not
          // auto-opened here.
          if (!string.IsNullOrEmpty(currentEvent.savedData["LastTimeEventMenuOpened"])) {
            // The stored value is the DateTime ticks string that OpenMenu writes.
            var lastOpenDate = new System.DateTime(long.Parse(currentEvent.savedData["LastTimeEventMenuOpened"]));
            float daysReopen = currentEvent.data["Automatic Menu Reopen After Days"].Float();
            var upcomingOpenDate = InternetChecker.dateTimeNow - lastOpenDate;
            // Example: with a reopen setting of 3 days and a last open 4.5 days ago, TotalDays is
            // 4.5, which is at least 3, so a coroutine starts.
            if (upcomingOpenDate.TotalDays >= daysReopen) {
              // Several events may qualify. Each coroutine keeps waiting while this menu is open
              // on a different event, so they open one after another.
              StartCoroutine(TryOpenMenu(currentEvent));
            }
          }
        }
    }
  }
  
  void OpenUiMain() {
    if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) return;
    uiMain.SetActive(true);
    _3dMainCam.SetActive(true);
    // CloseUiIntro also records the intro as shown.
    CloseUiIntro();
    // Restores the escape-key closing that OpenUiIntro switches off.
    closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;

    TimerBarScript sc;
    sc = GetComponentInChildren<TimerBarScript>();
    // The timer receives the end date and the event's total length.
    sc.SetupTimer(mCurrentEvent.endDate, mCurrentEvent.endDate - mCurrentEvent.startDate);

    uiMain.FindRecursive("Event Name").SetText(mCurrentEvent.data["Display Name"]);
    uiMain.FindRecursive("Event Desc").SetText(mCurrentEvent.data["Main Menu Desc"]);

    uiMain.FindRecursive("CharacterBackground").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPath(mCurrentEvent.data) + mCurrentEvent.data["Main Menu Character Background"], true);
    uiMain.FindRecursive("Rewards Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPath(mCurrentEvent.data) + mCurrentEvent.data["Event Reward Icon"], false);
    
    uiMain.FindRecursive("Collect Info").SetText(mCurrentEvent.data["Main Menu Collect Info Text"]);
    uiMain.FindRecursive("Progress Text").SetText(mCurrentEvent.data["Main Menu Progress Info Text"]);

    UpdateUiMainCurrencyAmountDisplay();

    int collectedCurrency = mCurrentEvent.savedData["CurrencyCollected"].Int(); 
    int collectedCurrencyMax = 0;
    // Drops rows left from an earlier open before they are rebuilt.
    foreach(var t in uiMainRewardItems) {
      Destroy(t.gameObject);
    }
    uiMainRewardItems.Clear();
    List<ViewableItem> group = GenericEditor.GetGroup("Group_EventRewards_" + mCurrentEvent.data.ID);
    if (group != null) {
      // Sorts ascending by required currency, so rows run from the lowest to the highest
      // threshold.
      group.Sort((x, y) => x["Event Currency Collected"].Int() < y["Event Currency Collected"].Int() ? -1 : 1);
      foreach (var v in group) {
        int cc = v["Event Currency Collected"].Int();
        // The maximum covers every group item, including ones that get no row.
        if (cc > collectedCurrencyMax) collectedCurrencyMax = cc;

        var rUiData = Rewards.GetRewardsUiData(v, true, false, false, null, true);
        // Items with no displayable reward get no row, so row indices can then differ from group
        // indices; UpdateUiMain skips them the same way.
        if (rUiData == null || rUiData.Count <= 0) continue;

        var tr = uiMainRewardTemplate.CopyNGUI();
        uiMainRewardItems.Add(tr);
        tr.SetActive(true);
        var amountLabel = tr.FindRecursive("Currency Reward Amount");
        amountLabel.SetText(string.Empty);
        // The fill marker shows when the item's ID appears in the RewardsGiven string.
        tr.FindRecursive("Fill").SetActive(mCurrentEvent.savedData["RewardsGiven"].Contains(v.ID));
        tr.FindRecursive("Currency Required").SetText(cc);
        // Only the first two reward entries are shown in a row.
        for(int i = 0; i < rUiData.Count && i < 2; ++i) {
          var r = rUiData[i];
          if (r["Reward Type"] == "Specific Building or Decoration" || r["Reward Type"] == "Specific Item") {
            var icon = tr.FindRecursive("Icon");
            icon.SetIconKeepSizePreserveRatio(r.GetIconPathWithName(), true);
            // A single item reward gets its icon and glow moved to the row's centre.
            if (rUiData.Count == 1) {
              var pos = icon.localPosition;
              pos.x = pos.y = 0f;
              icon.localPosition = pos;
              var glow = tr.FindRecursive("SlotGlow");
              pos = glow.localPosition;
              pos.x = pos.y = 0f;
              glow.localPosition = pos;
            }
          } else if (r["Reward Type"] == "Soft Currency" || r["Reward Type"] == "XP" || r["Reward Type"] == "Hard Currency" || r["Reward Type"] == "Event Currency") {
            // For currency rewards, a later entry overwrites the amount label set by an earlier
            // one.
            amountLabel.SetText("+ " + r["Amount"]);
            tr.FindRecursive("Currency Reward Icon").SetIconKeepSizePreserveRatio(r.GetIconPathWithName(), true);
          }
        }
      }
      var grid = uiMainRewardTemplate.parent.GetComponent<UIGrid>();
      // The grid is repositioned so the newly cloned rows get laid out.
      grid.repositionNow = true;
    }
    // Progress is clamped to the top threshold. Example: 130 collected against a maximum of 100
    // shows "100 / 100", a full bar, and a hidden forward button.
    collectedCurrency = Mathf.Min(collectedCurrency, collectedCurrencyMax);
    uiMain.FindRecursive("Progress Value").SetText(string.Format("{0} / {1}", collectedCurrency, collectedCurrencyMax));
    uiMain.FindRecursive("Progress Fill Bar").sprite().fillAmount = (float)collectedCurrency / collectedCurrencyMax;

    Transform button = uiMain.FindRecursive("Event Forward Button");
    button.FindRecursive("ForwardButtonText").SetText("FAST FORWARD : " + PluginsManager.GetVariableValue<int>("event_fastforward_cost"));
    // Fast forward is offered only while the player is still below the top threshold.
    button.SetActive(collectedCurrency < collectedCurrencyMax);

    // Includes inactive children, so every node named Currency Icon gets the event currency icon.
    Transform[] allChildren = uiMain.GetComponentsInChildren<Transform>(true);
    string path = ToolHelper.GetIconPathWithName(mCurrentEvent.currencyData.data);
    foreach (Transform t in allChildren) {
      if (t.name == "Currency Icon") {
        t.SetIconKeepSizePreserveRatio(path, true);
      }
    }
    
    Spawn3dCharacter();
  }

  void CloseUiMain() {
    uiMain.SetActive(false);
    _3dMainCam.SetActive(false);
    foreach (var t in uiMainRewardItems) {
      Destroy(t.gameObject);
    }
    uiMainRewardItems.Clear();
  }
            
  void OpenUiIntro() {
    if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) return;
    uiIntro.SetActive(true);
    _3dIntroCam.SetActive(true);
    // Also destroys any reward rows.
    CloseUiMain();
    // Escape does not close the intro; OpenUiMain switches it back on.
    closeOnGetEscapeKeyUp = false;

    uiIntro.FindRecursive("TitleText").SetText(mCurrentEvent.data["Display Name"]);
    IntroPanel1.FindRecursive("Desc").SetText(mCurrentEvent.data["Intro Menu Desc"]);
    IntroPanel1.FindRecursive("CharacterName").SetText(mCurrentEvent.characterData["Display Name"]);
    
    TimerBarScript tBar = IntroPanel1.FindRecursive("TimerBar").GetComponent<TimerBarScript>();
    tBar.SetupTimer(mCurrentEvent.endDate, mCurrentEvent.endDate - mCurrentEvent.startDate);

    Spawn3dCharacter();
   
    // Fills the bullet points whose keys are numbered 1 and 2.
    for(int i = 0; i < 2; ++i) {
      IntroPanel1.FindRecursive(string.Format("Bullet {0} Text", i + 1)).SetText(mCurrentEvent.data[string.Format("Intro Menu Bullet Point {0} Text", i + 1)]);
      IntroPanel1.FindRecursive(string.Format("Bullet {0} Icon", i + 1)).SetIconKeepSizePreserveRatio("Icons/Items/" + mCurrentEvent.data[string.Format("Intro Menu Bullet Point {0} Icon", i + 1)], true);
    }

    // These keys are numbered 0 and 1, and both icons use the event reward icon.
    for(int i = 0; i < 2; ++i) {
      IntroPanel2.FindRecursive("Panel2Bullet" + i).SetText(mCurrentEvent.data["Panel2Bullet" + i]);
      IntroPanel2.FindRecursive("Panel2Icon" + i).SetIconKeepSizePreserveRatio("Icons/Items/" + mCurrentEvent.data["Event Reward Icon"], true);
    }
    IntroPanel2.FindRecursive("Panel2Desc2").SetText(mCurrentEvent.data["Panel2Desc2"]);
    
    // The intro always starts on panel 1; NextButton switches to panel 2.
    IntroPanel1.SetActive(true);
    IntroPanel2.SetActive(false);
  }

  void CloseUiIntro() {
    uiIntro.SetActive(false);
    _3dIntroCam.SetActive(false);
    // Stored as a string and read back with Bool() in OpenMenu.
    mCurrentEvent.savedData["IntroMenuShown"] = true.ToString();
  }
  
  void NextButton() {
    IntroPanel1.SetActive(false);
    IntroPanel2.SetActive(true);
    _3dIntroCam.SetActive(false);
  }
  
  void StartEventButton() {
    // Closing first also marks the intro as shown.
    CloseButton();
    
    string questID = mCurrentEvent.data["Initial Quest Auto-Accepted"];
    if (!string.IsNullOrEmpty(questID)) {
      string character = mCurrentEvent.data["Auto-Accepted Quest Character"];
      if (string.IsNullOrEmpty(character)) {
        // With no character configured, the first park character is used.
        character = ParkSceneScript.m.ddCharacters[0].data.ID;
      }
      // Reuses a quest with the same ID if it exists. Otherwise it creates one, and adds it only
      // if its data resolves.
      var quest = MainControlScript.Instance.quests.FirstOrDefault(a => a.questID == questID);
      if (quest == null) {
        quest = new Quest(character, questID);
        if (quest.data) {
          MainControlScript.Instance.quests.Add(quest);
        }
      }
      // The quest is accepted only when its data resolved.
      if (quest.data) {
        quest.AcceptQuest();
      }
    }
    Plugins.m.LogMetricGPC2("Live_Event", mCurrentEvent.data["Display Name"], "Start", null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString());
  }

  void Spawn3dCharacter() {
    // Removes the previous model, so only one stands at the spawn point.
    if (model) Destroy(model.gameObject);
    
    model = ddCharacterModel.CreateModel(mCurrentEvent.characterData, characterSpawn, false);
    if (model) {
      float scale = mCurrentEvent.data["Menu Character Scale"].Float();
      // A missing or non-positive scale falls back to 1.
      if (scale <= 0f) scale = 1f;
      model.transform.localScale = Vector3.one * scale;
      model.SetAnim(ddCharAnims.Idle);
    }
  }

  /// <summary>
  /// Waits until the park is loaded and no other menu root is active, then needs about 0.2 s of
  /// unbroken readiness before it opens. Any blocker resets the timer. If the menu is already open
  /// on this same event, the coroutine ends without reopening.
  /// </summary>
  public IEnumerator TryOpenMenu(EventData currentEvent) {
    if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) yield return 0;
    float readyToOpenTimer = 0.2f;
    for(;;) {
      if (ParkSceneScript.m && ParkSceneScript.m.loadedPark && !MainControlScript.parkSceneController.MenuRootsToCheck.Any(GO => GO && GO != menuRoot && GO.activeInHierarchy)) {
        if (isOpen) {
          if (mCurrentEvent == currentEvent) yield break;
          readyToOpenTimer = 0.2f;
          yield return 0;
        } else {
          if ((readyToOpenTimer -= Time.deltaTime) < 0) break;
          yield return 0;
        }
      } else {
        readyToOpenTimer = 0.2f;
        yield return 0;
      }
    }

    // A null parameter means no tap metric is logged.
    OpenMenu(currentEvent, null);
  }
  /// <summary>
  /// Returns without opening if any other menu root is active. Otherwise it records the open time
  /// and shows the intro or the main view.
  /// </summary>
  public void OpenMenu(EventData currentEvent, string RGA_Param_1) {
    if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) return;
    foreach(var go in MainControlScript.parkSceneController.MenuRootsToCheck) {
      if (go && go != menuRoot && go.activeInHierarchy) return;
    }

    base.OpenMenu();

    _3dRoot.SetActive(true);

    mCurrentEvent = currentEvent;
    // Read by Start on a later launch to decide whether to auto-reopen.
    mCurrentEvent.savedData["LastTimeEventMenuOpened"] = InternetChecker.dateTimeNow.Ticks.ToString();
    
    // Only opens that pass a source parameter are logged as taps.
    if(!string.IsNullOrEmpty(RGA_Param_1)) {
      Plugins.m.LogMetricGPC2("Live_Event_Tap", mCurrentEvent.data["Display Name"], RGA_Param_1, null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString());
    }
    if (mCurrentEvent.savedData["IntroMenuShown"].Bool()) {
      OpenUiMain();
    } else {
      OpenUiIntro();
    }
  }

  public void UpdateUiMainCurrencyAmountDisplay() {
    // Does nothing unless the menu is open with an event set.
    if (isOpen && mCurrentEvent) {
      uiMain.FindRecursive("Amount").SetText(mCurrentEvent.currencyData.Amount);
    }
  }

  void OnOpenEventStore() {
    CloseButton();
    
    ParkSceneScript.m.StoreMenu.OpenMenu(StoreMenuScript.StoreCategories.charBuildings, mCurrentEvent.currencyData.ID);
  }

  void BuyEventRewardItems() {
    Debug.Log("in BuyEventRewardItems");
    // The result of the hard-currency charge picks the branch. On success, event currency is
    // granted and the view is refreshed. Otherwise the menu closes and the store opens its
    // hard-currency tab.
    if (MainControlScript.Instance.AdjustCurrency(-PluginsManager.GetVariableValue<int>("event_fastforward_cost"), MainControlScript.CurrencyTypes.HardCurrency)) {
      // Read before the grant, so the metric carries the amount from before it.
      string sCurrencyAmountBeforeFastForward = mCurrentEvent.savedData["CurrencyCollected"];
      
      MainControlScript.Instance.AdjustCurrency(PluginsManager.GetVariableValue<int>("event_fastforward_value"), mCurrentEvent.data["Currency Type"]);
      // Refreshes the existing rows in place instead of rebuilding them.
      UpdateUiMain();

      Plugins.m.sendStoreRGA("Live_Event_Skip", mCurrentEvent.data["Display Name"] + ";" + sCurrencyAmountBeforeFastForward + ";" + mCurrentEvent.savedData["CurrencyCollected"] + ";;;;;;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";Sink", "3", PluginsManager.GetVariableValue<int>("event_fastforward_cost").ToString(), MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency).ToString());
    }
    else {
      CloseButton();
      MainControlScript.parkSceneController.StoreMenu.CloseAllOtherMenusAndOpenCurrencyTab(MainControlScript.CurrencyTypes.HardCurrency);
    }
  }
  
  /// <summary>
  /// Depends on the rows that OpenUiMain built for the same group and the same skip rule. Row k is
  /// the k-th group item that has displayable rewards.
  /// </summary>
  void UpdateUiMain() {
    if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) return;
    UpdateUiMainCurrencyAmountDisplay();

    int collectedCurrency = mCurrentEvent.savedData["CurrencyCollected"].Int(); 
    int collectedCurrencyMax = 0;
    
    List<ViewableItem> group = GenericEditor.GetGroup("Group_EventRewards_" + mCurrentEvent.data.ID);
    if (group != null) {
      group.Sort((x, y) => x["Event Currency Collected"].Int() < y["Event Currency Collected"].Int() ? -1 : 1) ;
      int row = 0;
      for (int i = 0; i < group.Count; ++i) {
        ViewableItem v = group[i];
        int cc = v["Event Currency Collected"].Int();
        if (cc > collectedCurrencyMax) collectedCurrencyMax = cc;

        var rUiData = Rewards.GetRewardsUiData(v, true, false, false, null, true);
        if (rUiData == null || rUiData.Count <= 0) continue;

        // Counts only items that got a row, matching the rows built in OpenUiMain.
        var tr = uiMainRewardItems[row++];
        tr.SetActive(true);
        var amountLabel = tr.FindRecursive("Currency Reward Amount");
        amountLabel.SetText(string.Empty);
        tr.FindRecursive("Fill").SetActive(mCurrentEvent.savedData["RewardsGiven"].Contains(v.ID));
        tr.FindRecursive("Currency Required").SetText(cc);
        for(int r = 0; r < rUiData.Count && r < 2; ++r) {
          var rItem = rUiData[r];
          if (rItem["Reward Type"] == "Specific Building or Decoration" || rItem["Reward Type"] == "Specific Item") {
            var icon = tr.FindRecursive("Icon");
            icon.SetIconKeepSizePreserveRatio(rItem.GetIconPathWithName(), true);
            if (rUiData.Count == 1) {
              var pos = icon.localPosition;
              pos.x = pos.y = 0f;
              icon.localPosition = pos;
              var glow = tr.FindRecursive("SlotGlow");
              pos = glow.localPosition;
              pos.x = pos.y = 0f;
              glow.localPosition = pos;
            }
          } else if (rItem["Reward Type"] == "Soft Currency" || rItem["Reward Type"] == "XP" || rItem["Reward Type"] == "Hard Currency" || rItem["Reward Type"] == "Event Currency") {
            amountLabel.SetText("+ " + rItem["Amount"]);
            tr.FindRecursive("Currency Reward Icon").SetIconKeepSizePreserveRatio(rItem.GetIconPathWithName(), true);
          }
        }
      }
    }
    // Same clamp as in OpenUiMain, so the bar and the button agree after a fast forward.
    collectedCurrency = Mathf.Min(collectedCurrency, collectedCurrencyMax);
    uiMain.FindRecursive("Progress Value").SetText(string.Format("{0} / {1}", collectedCurrency, collectedCurrencyMax));
    uiMain.FindRecursive("Progress Fill Bar").sprite().fillAmount = (float)collectedCurrency / collectedCurrencyMax;

    Transform button = uiMain.FindRecursive("Event Forward Button");
    button.SetActive(collectedCurrency < collectedCurrencyMax);
  }
  
  public override void CloseButton() {
    base.CloseButton();
    
    // Both views are closed, and CloseUiIntro marks the intro as shown even when it was not
    // visible.
    CloseUiMain();
    CloseUiIntro();
    
    _3dRoot.SetActive(false);
    // The character model is destroyed on close; the next open spawns it again.
    if (model) Destroy(model.gameObject);
  }
}
