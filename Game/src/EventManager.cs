using UnityEngine;
using System.Collections.Generic;
using RG;
using RG.CS;
using System.Linq;
using System;

/// <summary>
/// Builds EventData entries from the Group_Events game data, then starts and ends them each frame
/// based on their dates and requirements.
/// </summary>
public class EventManager : MonoBehaviour
{
	public static EventManager m;
	public List<EventData> events = new List<EventData>();
	internal List<ViewableItem> group_Events;
	internal EventMapLocation[] locations;
	public int eventStage = 0;

	Transform currencyTemplateTopBarUI;

	void Awake()
	{
		m = this;

		// GenericEditor has garunteed doing this first
		GenericEditor.OnGameDataLoadedCallback += OnGameDataLoadedCallback;

		// MainControlScript is garunteed doing this first
		MainControlScript.OnInitialized += OnMainControlScriptInitialized;
	}

	void OnDestroy()
	{
		GenericEditor.OnGameDataLoadedCallback -= OnGameDataLoadedCallback;
		MainControlScript.OnInitialized -= OnMainControlScriptInitialized;

		foreach (var data in events)
			data.RemoveCallbacks();
	}

	void OnGameDataLoadedCallback()
	{
		group_Events = GenericEditor.GetGroup("Group_Events");
		if (group_Events != null)
		{
			events = new List<EventData>(group_Events.Count);
			for (int iii = 0; iii < group_Events.Count; ++iii)
			{
				EventData data = new EventData(group_Events[iii]);
				events.Add(data);
			}
		}
	}

	void OnMainControlScriptInitialized()
	{
		if (events != null)
			foreach (var data in events)
				data.OnMainControlScriptInitialized();
	}

	public void StartEvent(EventData eventData)
	{
		if (!ParkSceneScript.m)
		{
			Debug.LogError("Events should only be started when on ParkScene");
			return;
		}
		
		// Fresh progress is written only on first start. Later restarts, such as reloading the
		// park, keep the saved progress.
		if (!GPC_Class_Extenders.Bool(eventData.savedData["Initialized"]))
		{
			eventData.savedData["Initialized"] = true.ToString();
			eventData.savedData["StartingCurrency"] = eventData.currencyData.Amount.ToString();
			eventData.savedData["CurrencyCollected"] = 0.ToString();
			eventData.savedData["RewardsGiven"] = string.Empty;
			eventData.savedData["IntroMenuShown"] = false.ToString();
		}

		eventData.active = true;
		// Takes the first free location in priority order. When every location is taken, the event
		// still runs without a map location.
		eventData.mapLocation = locations.FirstOrDefault(entry => !entry.eventData);
		if (eventData.mapLocation)
			eventData.mapLocation.StartEvent(eventData);
		else
			Debug.LogError("Event Location not found for:\n" + eventData.data);

		// Setup UIs
		if (currencyTemplateTopBarUI == null)
			currencyTemplateTopBarUI = ParkSceneScript.m.topBarPanel.FindRecursive("CurrencyTemplate");
		Transform curruncyUI = GPC_NGUI_Extender.CopyNGUI(currencyTemplateTopBarUI);
		eventData.topBarUI = curruncyUI;
		curruncyUI.SetActive(true);
		// The copy is created even while another scene owns the async menu, but it is hidden.
		if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
			curruncyUI.SetActive(false);
		UIGrid grid = curruncyUI.GetComponentInParent<UIGrid>();
		grid.repositionNow = true;
		// The copied template's get-currency button is removed, so event currency has no purchase
		// shortcut in the top bar.
		UnityEngine.Object.Destroy(curruncyUI.FindRecursive("GettCurrency").gameObject);
		GPC_NGUI_Extender.SetIconKeepSizePreserveRatio(curruncyUI.FindRecursive("Icon"), ToolHelper.GetIconPathWithName(eventData.currencyData.data), true);

		eventData.iconAndCountDownUI = SharedEventsActiveDisplay.Ref.AddDisplay(ToolHelper.GetIconPathWithName(eventData.data), eventData.endDate - eventData.startDate, eventData.endDate, (btn) => {
			EventStartMenu.Ref.OpenMenu(eventData, "Main_Menu");
		});

		UpdateEventCurrencyUI();

		if (!GPC_Class_Extenders.Bool(eventData.savedData["IntroMenuShown"]))
			StartCoroutine(EventStartMenu.Ref.TryOpenMenu(eventData));
	}

	public void EndEvent(EventData eventData)
	{
		if (eventData.active == false)
			return;
		
		// Clearing Initialized means the next start resets the starting currency, the collected
		// count and the rewards.
		eventData.savedData["Initialized"] = false.ToString();
		eventData.active = false;
		
		// Remove tasks
		MainControlScript.Instance.taskDatas.RemoveAll(a => {
			if (!a.data)
				return true;
			
			// keep if not a currency event task
			if (string.IsNullOrEmpty(a.data["Event Currency"]))
				return false;
			
			// keep if event active and tied to this currency events currency
			if (IsCurrencyActive(a.data["Event Currency"]))
				return false;
			
			//cancel task if in progress
			a.inProgress = false;
			
			// invoke on task finished
			if (ParkSceneScript.m && ParkSceneScript.m.OnTaskFinished != null)
				ParkSceneScript.m.OnTaskFinished(a);
			
			if (a.spawnedPrefab)
				a.spawnedPrefab.SendMessage("FinishTaskAnimsAndDestroy");
			
			return true;
		});
		
		// Remove quests
		int numOfQuests = MainControlScript.Instance.quests.RemoveAll(a => {
			if (!a.data)
				return true;
			
			// keep if not a currency event task
			if (string.IsNullOrEmpty(a.data["Event Currency"]))
				return false;
			
			// keep if event active and tied to this currency events currency
			if (IsCurrencyActive(a.data["Event Currency"]))
				return false;
			
			// Should be updated by the isquestactive call
			a.state = QuestState.hidden;
			
			return true;
		});

		// Unspawn and deactivate specific buildings, characters etc
		if (ParkSceneScript.m)
		{
			if (eventData.mapLocation)
				eventData.mapLocation.EndEvent();
			else
				Debug.LogError("Event Location not found for:\n" + eventData.data.Name);
			
			// Remove Curency from top bar
			Transform currencyEntry = eventData.topBarUI;
			UIGrid grid = currencyEntry.GetComponentInParent<UIGrid>();
			
			// Disable the entry first before removing it.
			currencyEntry.SetActive(false);
			
			// Destroy our added entry
			UnityEngine.Object.Destroy(currencyEntry.gameObject);

			grid.repositionNow = true;

			// Remove event display from shared
			SharedEventsActiveDisplay.Ref.RemoveDisplay(eventData.iconAndCountDownUI);

			// If removed quests, refresh quest menu
			if (numOfQuests > 0)
				QuestMenu.Ref.RefreshQuestIconItems();
		}

		MainControlScript.Save();
	}

	void RemoveAccepteEventQuests(EventData eventData)
	{
		int numOfQuests = MainControlScript.Instance.quests.RemoveAll(a => {
			if (!a.data)
				return true;
			
			// keep if not a currency event task
			if (string.IsNullOrEmpty(a.data["Event Currency"]))
				return false;
			
			// keep if event active and tied to this currency events currency
			if (IsCurrencyActive(a.data["Event Currency"]))
				return false;
			
			// Only accepted quests are removed here. Quests in other states are kept.
			if (a.state == QuestState.accepted)
				a.state = QuestState.hidden;
			else
				return false;
			
			return true;
		});

		// If removed quests, refresh quest menu
		if (numOfQuests > 0)
			QuestMenu.Ref.RefreshQuestIconItems();
	}

	internal void ParkSceneLoaded()
	{
		// Set Spawnpoints
		locations = FindObjectsOfType<EventMapLocation>().OrderBy(entry => entry.priority).ToArray();

		// Start or End Events
		foreach (EventData data in events)
		{

			if (data.active)
				StartEvent(data);
		}
		
		// Load Purchased Characters		
		string[] characterList = Client.GetString("Event_CharactersPurchased").Split(new char[] {',' }, System.StringSplitOptions.RemoveEmptyEntries);
		if(characterList != null && characterList.Length > 0)
		{
			for (int iii = 0; iii < characterList.Length; iii++)
			{
				ViewableItem charItem = GenericEditor.GetItem(characterList[iii]);
				var cqs = Instantiate(MainControlScript.parkSceneController.CharacterContollerPrefab) as GameObject;
				cqs.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
				cqs.transform.localPosition = new Vector3(UnityEngine.Random.Range(60,80),0.0f,UnityEngine.Random.Range(85,105));
				cqs.SendMessage("Setup", charItem);
			}
		}
	}

	public void UpdateEventCurrencyUI()
	{
		foreach (EventData data in events)
		{
			if (data.topBarUI)
			{
				UIGrid grid = data.topBarUI.GetComponentInParent<UIGrid>();
				data.topBarUI.FindRecursive("CurrencyAmount").SetText((float)data.currencyData.Amount);
				grid.repositionNow = true;
			}
		}

		if (EventStartMenu.Ref && EventStartMenu.Ref.isOpen)
		{
			EventStartMenu.Ref.UpdateUiMainCurrencyAmountDisplay();
		}

		if (StoreMenuScript.Ref && StoreMenuScript.Ref.isOpen)
		{
			StoreMenuScript.Ref.UpdateEventCurrencyAmountDisplay();
		}
	}

	/// <summary>
	/// Checks if there is an active event that has that currency
	/// </summary>
	public bool IsCurrencyActive(string id)
	{
		return m.events.Any(a => a.active && a.currencyData.ID == id);
	}

	/// <summary>
	/// Checks if there is an active event that has that currency
	/// </summary>
	public bool IsCurrencyActive(ViewableItem item)
	{
		return m.events.Any(a => a.active && a.currencyData.data == item);
	}

	/// <summary>
	/// Checks if there is an active event that has that currency
	/// </summary>
	public bool IsCurrencyActive(CurrencyDesc currencyInfo)
	{
		return m.events.Any(a => a.active && a.currencyData == currencyInfo);
	}

	/// <summary>
	/// Gets the Event that belongs to that currency, can return a non active, seasonal event
	/// </summary>
	public EventData GetEventFromCurrency(string id)
	{
		return m.events.FirstOrDefault(a => a.currencyData.ID == id);
	}

	/// <summary>
	/// Gets the Event that belongs to that currency, can return a non active, seasonal event
	/// </summary>
	public EventData GetEventFromCurrency(ViewableItem item)
	{
		return m.events.FirstOrDefault(a => a.currencyData.data == item);
	}

	/// <summary>
	/// Gets the Event that belongs to that currency, can return a non active, seasonal event
	/// </summary>
	public EventData GetEventFromCurrency(CurrencyDesc currencyInfo)
	{
		return m.events.FirstOrDefault(a => a.currencyData == currencyInfo);
	}

	void Update()
	{
		// if in park
		// and group not null
		// and not loading screen
		// and not in tut
		if (ParkSceneScript.m &&
		    group_Events != null &&
		    LoadingScreenScript.m == null &&
		    Tutorial.activeTutorial == null)
		{
			foreach (EventData data in events)
			{
				// skip if set inactive as requirements are not met
				// but allow requirements to turn the event on if met
				if (!data.levelReqMet)
					continue;

				// Skip Event if cheated (slightly first thing so after requirement setting things work)
				if (CheatsUI.m != null && data.cheatedSetActive)
						continue;

				// An inactive event that cannot activate falls through to the date check, and
				// EndEvent returns early for inactive events.
				if (!data.active && data.canActivate)
					StartEvent(data);
				else if (!GameUtil.IsDateWithinRange(InternetChecker.dateTimeNow, data.startDate, data.endDate))
				{
					EndEvent(data);
					RemoveAccepteEventQuests(data);
				}
			}
		}
	}

	public void SaveAllEventData()
	{
		foreach (EventData data in events)
		{
			data.SaveData();
		}
	}
}
