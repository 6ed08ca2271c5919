/*
 * Tracks the player's quests stored in MainControlScript.Instance.quests. It creates available
 * quests for park characters, accepts and completes them, and advances objective counts when game
 * events arrive. RefreshQuests offers each free character a non-recurring quest whose
 * prerequisites are met. When no current quest is doable, it asks UpdateRecurringQuestPool to add
 * one recurring quest, within caps read from ToolHelper.generalSettings. The static constructor
 * hooks building, level-up and inventory events; SetupParksceneCallbacks hooks task, edit and
 * recipe events once a park scene exists. Each handler increments matching objectives on accepted
 * quests, refreshes if anything changed, and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

// This class is responsible for all interactions with the quest system

public static class QuestManager
{
	// fires when a quest is accepted
	public static Action<Quest> OnAcceptedCallback;

	// fires when a quest is completed
	public static Action<Quest> OnCompletedCallback;

	public static Action<Quest, ViewableItem> OnObjectiveMet;

	/// <summary>
	/// Holds the time the next recurring quest is due. UpdateRecurringQuestPool sets it to now plus
	/// "New Quest Added Frequency in Minutes", and TryUpdateRecurringQuestPool measures elapsed
	/// time from it.
	/// </summary>
	public static DateTime nextTimeToUpdateRecurringQuestPool;

	/// <summary>
	/// When set, quest decisions are logged throughout this class.
	/// </summary>
	[NonSerialized] public static bool debug;
	/// <summary>
	/// One-shot cheat flag read and cleared by GetAvailableQuest: the next lookup for the
	/// cheat-selected character returns its first available quest, even a recurring one.
	/// </summary>
	[NonSerialized] public static bool ignoreRecurringTypeOnGetAvailableQuest;

	/// <summary>
	/// True while TryUpdateRecurringQuestPoolCR runs, so TryUpdateRecurringQuestPool does not start
	/// a second catch-up coroutine alongside it.
	/// </summary>
	static bool runningTryUpdateRecurringQuestPoolCR;

	/// <summary>
	/// Runs once, before QuestManager is first used, so these event subscriptions are made exactly
	/// once for the life of the app.
	/// </summary>
	static QuestManager()
	{
		ConcessionScript.OnConstructionFinishedCallback += OnBuildingConstructionFinished;
		ConcessionScript.OnCollectedResources += OnBuildingResourcesCollected;

		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;

		OnCompletedCallback += QuestCompletedMenu.OnQuestCompleted;
		Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
	}

	/// <summary>
	/// Tops up non-recurring quests per character, possibly adds a recurring quest, rechecks static
	/// objectives and refreshes the quest icons. UpdateRecurringQuestPool calls this with false so
	/// the two methods do not recurse into each other.
	/// </summary>
	public static void RefreshQuests(bool updateRecurringQuestIfNeeded = true)
	{
		// Without a park scene there are no characters to attach quests to.
		if (MainControlScript.parkSceneController == null)
		{
			return;
		}

		// Event-currency quests are offered only while the event that owns their currency is
		// active.
		EventData[] activeEvents = EventManager.m.events.Where((a) => a.active).ToArray();

		foreach (ddCharacter ddChar in MainControlScript.parkSceneController.ddCharacters)
		{
			// This variant ignores recurring quests, so a character already holding a recurring
			// quest can still receive a non-recurring one.
			if (CanCharacterCreateAvailableQuest_IgnoreRecurringQuests(ddChar))
			{
				List<ViewableItem> nonRecurringQuests = null;
				if (ddChar.questToolData != null)
				{
					nonRecurringQuests = ddChar.questToolData.Where
					(
						(item) =>
						{
							// A candidate has no recurring type, and its level and prerequisite
							// quests are satisfied.
							return item != null && string.IsNullOrEmpty(item["Recurring Quest Type"]) && PrerequisitesCompleted(item.ID);
						}
					).ToList();
				}
				if (nonRecurringQuests != null)
				{
					// Drops event-currency quests whose event is inactive; quests with no event
					// currency always stay.
					nonRecurringQuests.RemoveAll((a) =>
					{
						if (string.IsNullOrEmpty(a["Event Currency"]))
						{
							return false;
						}
						if (activeEvents.Any((evt) => evt.currencyData.ID == a["Event Currency"]))
						{
							return false;
						}
						return true;
					});
					if (activeEvents != null && activeEvents.Length > 0)
					{
						// Add Event Quests First In Case More Than One NonRecurring Quest Is Added
						nonRecurringQuests.Sort((x, y) =>
						{
							bool xIsEvent = !string.IsNullOrEmpty(x["Event Currency"]);
							bool yIsEvent = !string.IsNullOrEmpty(y["Event Currency"]);
							if (xIsEvent && !yIsEvent)
							{
								return -1;
							}
							if (!xIsEvent && yIsEvent)
							{
								return 1;
							}
							// maintain default order
							return 0;
						});
					}
					// Skips quests already recorded for this character in any state, including
					// completed, so a finished non-recurring quest is not offered again here.
					foreach (ViewableItem questData in nonRecurringQuests)
					{
						if (!MainControlScript.Instance.quests.Exists(entry => entry.questID == questData.ID && entry.characterID == ddChar.data.ID))
						{
							Quest handle = new Quest(ddChar.data.ID, questData.ID);
							handle.SetState(QuestState.available);
							MainControlScript.Instance.quests.Add(handle);

							// After one quest is added the character holds an available
							// non-recurring quest and this check fails, so each character gains at
							// most one per refresh.
							if (!CanCharacterCreateAvailableQuest_IgnoreRecurringQuests(ddChar))
							{
								break;
							}
						}
					}
				}
			}

			// Set for every character, whether or not a quest was added, so each one redraws its
			// quest state.
			ddChar.refreshUiFlag = true;
		}

		// if there are no active quests, pick one at random
		List<Quest> activeRecurringQuests = GetQuests(QuestState.available | QuestState.accepted);
		// Stays true only when no current quest passes CanPlayerDoQuestObjectives. For example, if
		// there are three quests and none is doable, it stays true and the recurring pool is
		// updated.
		bool playerCanCompleteAQuest = true;
		foreach (Quest quest in activeRecurringQuests)
		{
			if (CanPlayerDoQuestObjectives(quest.data))
			{
				playerCanCompleteAQuest = false;
				break;
			}
		}
		// A recurring quest is requested when there are no quests or when all of them are blocked;
		// the pool may still add nothing if its caps are reached.
		if (activeRecurringQuests.Count == 0 || playerCanCompleteAQuest)
		{
			if (playerCanCompleteAQuest && debug && activeRecurringQuests.Count > 0)
			{
				Debug.Log(string.Format(Time.realtimeSinceStartup + "\t" + "[QuestManager.RefreshQuests] The player cannot complete any of the current quests, going to update recurring quest pool"));
			}

			if (updateRecurringQuestIfNeeded)
			{
				UpdateRecurringQuestPool(false);
			}
		}

		// May call RefreshQuests again when an accepted quest's static objectives turn out
		// complete.
		UpdateAllStaticObjectives();

		if (QuestMenu.Ref)
		{
			QuestMenu.Ref.RefreshQuestIconItems();
		}
	}

	/// <summary>
	/// Treats state as a bit mask: an entry matches if it shares any bit with it. Entries with null
	/// data are dropped, and a null predicate adds no filter. The result is a new list, so changing
	/// it leaves MainControlScript.Instance.quests untouched.
	/// </summary>
	public static List<Quest> GetQuests(QuestState state, Func<Quest, bool> predicate = null)
	{
		return MainControlScript.Instance.quests
			.Where(entry => (entry.state & state) != 0 && entry.data != null && (predicate != null ? predicate(entry) : true))
			.ToList();
	}

	/// <summary>
	/// Collects the items referenced through each objective's Group_TempTasks_&lt;objective ID&gt;
	/// group across all matching quests. Groups that are absent are skipped, null pointers are
	/// skipped, and Contains keeps each item once.
	/// </summary>
	public static List<ViewableItem> GetAllQuestsTemporaryTasks(QuestState state, Func<Quest, bool> predicate = null)
	{
		List<Quest> quests = GetQuests(state, predicate);

		List<ViewableItem> outTempTasks = new List<ViewableItem>();
		foreach (Quest quest in quests)
		{
			foreach (ViewableItem objective in quest.objectives)
			{
				List<ViewableItem> group = GenericEditor.GetGroup("Group_TempTasks_" + objective.ID);
				if (group != null)
				{
					foreach (ViewableItem groupItem in group)
					{
						var entry = GenericEditor.GetItem(groupItem["Pointer"]);
						if (entry != null && !outTempTasks.Contains(entry))
							outTempTasks.Add(entry);
					}
				}
			}
		}
		return outTempTasks;
	}

	public static void TryUpdateRecurringQuestPool()
	{
		// Elapsed time is measured from the due time, so it is negative before the next quest is
		// due.
		TimeSpan timeSinceLastNewQuestAdd = InternetChecker.dateTimeNow - nextTimeToUpdateRecurringQuestPool;
		// Example: frequency 30, due at 10:00, now 11:05 gives 65 / 30 = 2.16, floored to 2
		// catch-up updates. Any time before the due time gives 0 or less, and nothing runs.
		int newQuestAddCount = Mathf.FloorToInt((float)timeSinceLastNewQuestAdd.TotalMinutes / ToolHelper.generalSettings["New Quest Added Frequency in Minutes"].Float());
		// A single overdue update runs at once; several are spread over frames by the coroutine.
		if (newQuestAddCount == 1)
		{
			UpdateRecurringQuestPool(false);
		}
		else if (newQuestAddCount > 0 && !runningTryUpdateRecurringQuestPoolCR)
		{
			// A static class cannot host a coroutine, so it runs on surrogateMono.
			GameUtil.surrogateMono.StartCoroutine(TryUpdateRecurringQuestPoolCR(newQuestAddCount));
		}
	}

	/// <summary>
	/// Replays missed recurring-pool updates, one per frame, capped at 10 so a long absence does
	/// not add too many at once.
	/// </summary>
	static IEnumerator TryUpdateRecurringQuestPoolCR(int updateCount)
	{
		const int maxCatchupSize = 10;
		if (updateCount > maxCatchupSize)
		{
			updateCount = maxCatchupSize;
		}
		if (debug)
		{
			Debug.LogError(Time.realtimeSinceStartup + "\t" + "[QuestManager.TryUpdateRecurringQuestPool] update count = " + updateCount);
		}
		// The flag is set before the first yield, so a call to TryUpdateRecurringQuestPool on the
		// next frame sees it.
		runningTryUpdateRecurringQuestPoolCR = true;
		DateTime startTime = DateTime.Now;
		for (int i = 0; i < updateCount; i++)
		{
			UpdateRecurringQuestPool(false);
			// Waits one frame between updates.
			yield return 0;
		}
		if (debug)
		{
			Debug.LogError(Time.realtimeSinceStartup + "\t" + "[QuestManager.TryUpdateRecurringQuestPool] done took " + (DateTime.Now - startTime));
		}
		runningTryUpdateRecurringQuestPoolCR = false;
	}

	// this should be called every N minutes
	public static ViewableItem UpdateRecurringQuestPool(bool refreshAllQuests = true)
	{
		if (ToolHelper.generalSettings == null)
		{
			return null;
		}
		if (MainControlScript.parkSceneController == null)
		{
			// happens when tested in main scene
			return null;
		}

		DateTime now = InternetChecker.dateTimeNow;
		// The due time is reset on every call that passes the two guards above, even when no quest
		// ends up being added.
		nextTimeToUpdateRecurringQuestPool = now.AddMinutes(ToolHelper.generalSettings["New Quest Added Frequency in Minutes"].Float());

		if (refreshAllQuests)
		{
			// Passes false so RefreshQuests does not call back into this method.
			RefreshQuests(false);
		}

		// Only quests with a recurring type count toward the caps below.
		List<Quest> activeRecurringQuests = GetQuests(QuestState.available | QuestState.accepted, (Quest entry) => !string.IsNullOrEmpty(entry.data["Recurring Quest Type"]));

		if (activeRecurringQuests.Count >= ToolHelper.generalSettings["Max Quests Active"].Int())
		{
			if (debug)
			{
				Debug.Log(Time.realtimeSinceStartup + "\t" + "[QuestManager.UpdateRecurringQuestPool] not going to add any quests, at limit");
			}
			return null;
		}

		// These keys are the only recurring types counted. A quest whose "Recurring Quest Type" is
		// not listed here is rejected by the later filter.
		Dictionary<string, int> questTypesCount = new Dictionary<string, int>()
		{
			{"Build Building", 0}, {"Easy Random", 0}, {"Hard Random", 0}, {"Room Service", 0}, {"Accounting", 0},
		};
		{
			// Counts each type among active recurring quests against its "Max Quest Type - <type>"
			// setting. For example, with Easy Random at 2 of 2, the pool continues only if some
			// other type is still below its cap.
			bool allQuestTypesAtMax = true;
			var questTypes = questTypesCount.Keys.ToArray();
			foreach (var questType in questTypes)
			{
				questTypesCount[questType] = activeRecurringQuests.Count((entry) => entry.data["Recurring Quest Type"] == questType);
				if (questTypesCount[questType] < ToolHelper.generalSettings["Max Quest Type - " + questType].Int())
				{
					allQuestTypesAtMax = false;
				}
			}
			if (allQuestTypesAtMax)
			{
				if (debug)
				{
					Debug.Log(Time.realtimeSinceStartup + "\t" + "[QuestManager.UpdateRecurringQuestPool] not going to add any quests, all recurring quest types are at limit");
				}
				return null;
			}
		}

		// A character qualifies if unlocked, not busy, holding no available or accepted quest, and
		// owning a Group_Quests_RecurringTypesAcceptable_<character ID> group.
		ddCharacter[] possibleCharacters = MainControlScript.parkSceneController.ddCharacters
			.Where
			(
				(dd) =>
				{
					if (!CanCharacterCreateAvailableQuest(dd))
					{
						return false;
					}
					List<ViewableItem> acceptableTypes = GenericEditor.GetGroup("Group_Quests_RecurringTypesAcceptable_" + dd.data.ID);
					if (acceptableTypes == null)
					{
						// if no data, assume this character only works for premade quests
						return false;
					}
					// "All" lets the character take any recurring type.
					if (acceptableTypes.Any((a) => a["Pointer"] == "All"))
					{
						return true;
					}
					// The inner test is true for a listed type that is known and at its cap. The
					// character qualifies if any listed type fails that test, which includes a
					// type absent from questTypesCount.
					return !acceptableTypes.All((a) =>
					{
						if (!questTypesCount.ContainsKey(a["Pointer"]))
							return false;
						return !(questTypesCount[a["Pointer"]] < ToolHelper.generalSettings["Max Quest Type - " + a["Pointer"]].Int());
					});
				}
			).ToArray();

		if (possibleCharacters == null || possibleCharacters.Length == 0)
		{
			if (debug)
			{
				Debug.Log(Time.realtimeSinceStartup + "\t" + "[QuestManager.UpdateRecurringQuestPool] no characters available");
			}
			return null;
		}

		EventData[] activeEvents = EventManager.m.events.Where((a) => a.active).ToArray();

		// pick a random character to assign a quest to
		ddCharacter ddChar = possibleCharacters[UnityEngine.Random.Range(0, possibleCharacters.Length)];

		List<ViewableItem> validRecurringTypes = GenericEditor.GetGroup("Group_Quests_RecurringTypesAcceptable_" + ddChar.data.ID);
		// Not null here, because the character filter rejected characters without this group.
		bool anyRecurringTypeIsValid = validRecurringTypes.Any((a) => a["Pointer"] == "All");

		// from the characters Group_Quests_RecurringTypesAcceptable_<character_id> group, pick a valid random quest
		List<ViewableItem> randomQuests = GenericEditor.GetGroup("Group_Quests").Where
		(
			(entry) =>
			{
				// A quest qualifies if it is recurring and its type is counted and below its cap.
				// The type must also be accepted by the character, the quest must not already be
				// active for anyone, its event must be active if it has one, and the player must
				// be able to do it.
				if (string.IsNullOrEmpty(entry["Recurring Quest Type"]))
				{
					return false;
				}
				if (!questTypesCount.ContainsKey(entry["Recurring Quest Type"]) ||
				    questTypesCount[entry["Recurring Quest Type"]] >=
				    ToolHelper.generalSettings["Max Quest Type - " + entry["Recurring Quest Type"]].Int())
				{
					return false;
				}
				if (!anyRecurringTypeIsValid && !validRecurringTypes.Any((a) => a["Pointer"] == entry["Recurring Quest Type"]))
				{
					return false;
				}
				if (activeRecurringQuests.Any(q => q.questID == entry.ID))
				{
					return false;
				}
				if (!string.IsNullOrEmpty(entry["Event Currency"]))
				{
					if (!activeEvents.Any(evt => evt.currencyData.ID == entry["Event Currency"]))
					{
						return false;
					}
				}
				if (!CanPlayerDoQuestObjectives(entry))
				{
					return false;
				}
				return true;
			}
		).ToList();

		if (randomQuests == null || randomQuests.Count == 0)
		{
			if (debug)
			{
				Debug.Log(Time.realtimeSinceStartup + "\t" + "[QuestManager.UpdateRecurringQuestPool] no quests the player can do");
			}
			return null;
		}

		// Orders candidates so that never-completed quests come first, then the least recently
		// completed. Event-currency quests come next, and remaining ties are broken at random. For
		// example, a quest never completed sorts before one completed yesterday.
		randomQuests.Sort((x, y) =>
		{
			if (x == y)
			{
				return 0;
			}

			Quest xCompleted = MainControlScript.Instance.quests.FirstOrDefault(entry => entry.questID == x.ID && entry.state == QuestState.completed);
			Quest yCompleted = MainControlScript.Instance.quests.FirstOrDefault(entry => entry.questID == y.ID && entry.state == QuestState.completed);
			// prefer never or least recently completed quests so we don't get the same quest back to back
			if (!xCompleted && yCompleted)
			{
				return -1;
			}
			if (xCompleted && !yCompleted)
			{
				return 1;
			}
			if (xCompleted && yCompleted)
			{
				if (xCompleted.timeCompleted < yCompleted.timeCompleted)
				{
					return -1;
				}
				if (xCompleted.timeCompleted > yCompleted.timeCompleted)
				{
					return 1;
				}
			}

			// Always Try To Add Event Currency Quests If We Can
			bool xIsEvent = !string.IsNullOrEmpty(x["Event Currency"]);
			bool yIsEvent = !string.IsNullOrEmpty(y["Event Currency"]);
			if (xIsEvent && !yIsEvent)
			{
				return -1;
			}
			if (!xIsEvent && yIsEvent)
			{
				return 1;
			}
			return UnityEngine.Random.value < 0.5f ? -1 : 1;
		});

		// After sorting, the first entry is the preferred quest.
		ViewableItem randomQuest = randomQuests[0];
		if (debug)
		{
			Debug.Log(Time.realtimeSinceStartup + "\t" + string.Format(
				"[QuestManager.UpdateRecurringQuestPool] adding random quest for '{0}' '{1}'\nAll possible characters:{2}\nAll possible quests: {3}\n{4}\n",
				ddChar.name,
				randomQuest,
				GameUtil.CombineStrings("\n", possibleCharacters.Select((entry) => entry.data["Display Name"]).ToArray()),
				randomQuests.Count,
				GameUtil.CombineStrings("\n", randomQuests
					.Select
					(
						(entry) =>
						{
							return new { entry, quest = MainControlScript.Instance.quests.FirstOrDefault(q => q.questID == entry.ID) };
						}
					)
					.Select((a) => $"{a.entry["Display Name"],-10} {"Last completed: ",10} {(a.quest ? a.quest.timeCompleted.ToString() : "never")}")
					.ToArray())
			));
		}

		// The quest is bound to the randomly chosen character.
		Quest newQuest = new Quest(ddChar.data.ID, randomQuest.ID);
		// Drops the old completed record for this quest ID. From now on, IsQuestCompleted reports
		// false for it until it is completed again.
		MainControlScript.Instance.quests.RemoveAll(entry =>  entry.questID == newQuest.questID && entry.state == QuestState.completed);
		newQuest.SetState(QuestState.available);
		MainControlScript.Instance.quests.Add(newQuest);

		ddChar.refreshUiFlag = true;

		return randomQuest;
	}

	/// <summary>
	/// Returns false if prerequisites are unmet or if any objective cannot be done now. Objective
	/// types not handled in the switch, such as Consume Recipe, Unlock Character or Use Duck Call,
	/// never block.
	/// </summary>
	public static bool CanPlayerDoQuestObjectives(ViewableItem quest)
	{
		if (!PrerequisitesCompleted(quest.ID))
		{
			return false;
		}

		List<ViewableItem> objectives = GenericEditor.GetGroup("Group_Objectives_" + quest.ID);
		foreach (ViewableItem objective in objectives)
		{
			// The temporary tasks are only consulted by the Complete Task case.
			List<ViewableItem> tempTasks = GenericEditor.GetGroup("Group_TempTasks_" + objective.ID);
			switch (objective["Objective"])
			{
			case "Build Building":
				var buildingEntry = GenericEditor.GetItem(objective["Building"]);
				if (buildingEntry == null || buildingEntry["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel)
				{
					return false;
				}
				SerializableSortedStrings buildLimitData = ParkSceneScript.m.GetBuildLimitData(buildingEntry);
				// Example: Count 3 and Limit 3 means no further copy can be built, so the quest is
				// not doable.
				if (buildLimitData["Count"].Int() >= buildLimitData["Limit"].Int())
				{
					return false;
				}
				break;
			case "Build Decoration":
				var decorEntry = GenericEditor.GetItem(objective["Decoration"]);
				if (decorEntry == null || decorEntry["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel)
				{
					return false;
				}
				break;
			case "Complete Task":
				// With a task set, the task must be doable given the objective's temporary tasks.
				// With only a character set, the player must already own that character.
				if (!string.IsNullOrEmpty(objective["Task"]))
				{
					// check if the character can go to the task, if the character can't go to the task then we can't complete the quest
					var taskEntry = GenericEditor.GetItem(objective["Task"]);
					if (!TasksMenuScript.CanPlayerDoTask(taskEntry, false, null, tempTasks))
					{
						return false;
					}
				}
				else if (!string.IsNullOrEmpty(objective["Character"]) && Inventory.GetItemQuantity(objective["Character"]) <= 0)
				{
					return false;
				}
				break;
			case "Collect Item":
				// At least one drop location must exist and be reachable.
				List<ViewableItem> possibleLocations = Rewards.GetLocationsItemCanBeDropped(objective["Item"]);
				if (possibleLocations == null || possibleLocations.Count <= 0)
				{
					return false;
				}
				if (!possibleLocations.Any((location) => ItemLocateMenu.CanPlayerGetToLocation(location)))
				{
					return false;
				}
				break;
			case "Collect From Building":
				var collectFromBuildingEntry = GenericEditor.GetItem(objective["Building"]);
				if (collectFromBuildingEntry == null || collectFromBuildingEntry["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel)
				{
					return false;
				}
				break;
			case "Bag Mini Game Animal":
				var bagMiniGameAnimalEntry = GenericEditor.GetItem(objective["Building"]);
				if (bagMiniGameAnimalEntry == null || bagMiniGameAnimalEntry["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel)
				{
					return false;
				}
				break;
			case "Clear Land Expansion":
				if (LayoutScript.Ref != null)
				{
					// Passing true includes inactive expansions in the search.
					ExpansionScript[] expansionsInPark = LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true);
					// With a specific expansion, only a matching expansion not connected to an
					// unlocked area blocks; an ID not found in the park passes. With no layout
					// loaded, the case passes.
					if (!string.IsNullOrEmpty(objective["Land Expansion"]))
					{
						foreach (var expansion in expansionsInPark)
						{
							if (expansion.data.ID == objective["Land Expansion"] && !expansion.ConnectedToUnlockedArea())
							{
								return false;
							}
						}
					}
					else if (expansionsInPark.Length == 0)
					{
						// already completed
						return false;
					}
				}
				break;
			}
		}

		return true;
	}

	// These are quest types that don't need events fired for them, and the player can always progress on them
	public static void UpdateAllStaticObjectives()
	{
		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyComplete = false;
		foreach (Quest entry in activeQuests)
		{
			bool complete = entry.UpdateAllObjectivesComplete();
			if (complete)
			{
				anyComplete = true;
			}
		}

		if (anyComplete)
		{
			RefreshQuests();
		}
	}

	/// <summary>
	/// Returns true only for objective types whose completion can be read from the current game
	/// state. The event-driven types in the first group always return false here and advance
	/// through the On... handlers instead.
	/// </summary>
	public static bool IsStaticObjectiveMet(ViewableItem objective)
	{
		bool isComplete = false;
		switch (objective["Objective"])
		{
			// these are all missions that are handled elsewhere
			case "Complete Task":
			case "Collect From Building":
			case "Bag Mini Game Animal":
			case "Build Decoration":
			case "Collect Item":
				break;

			// here are all the missions handled by the quest manager, 
			case "Build Building":
				// amount = number of buildings required
				var building = GenericEditor.GetItem(objective["Building"]);
				if (building != null)
				{
					// Counts finished concessions of this building; those still under construction
					// do not count.
					int numBuildingsPlaced = MainControlScript.Instance.concessionDatas.Count
					(
						(entry) =>
						{
							return entry.toolId == building.ID && !entry.underConstruction;
						}
					);
					// For a one-of building, a single finished copy completes the objective.
					if (building["Limit to One"].Bool())
					{
						isComplete = numBuildingsPlaced > 0;
					}
					else
					{
						// Otherwise both the build limit and the required amount (at least 1) must
						// be reached. For example, with Amount 2 and Limit 3, 2 placed is not
						// complete and 3 placed is.
						int numBuildingsRequired = Mathf.Max(1, objective["Amount"].Int());
						var buildLimitData = ParkSceneScript.m.GetBuildLimitData(building);
						if (numBuildingsPlaced >= buildLimitData["Limit"].Int() && numBuildingsPlaced >= numBuildingsRequired)
						{
							isComplete = true;
						}
					}
				}
				else
				{
					Debug.LogError($"The specified building for this objective is empty or has been deleted from the tool, cannot complete objective: {objective}");
				}
				break;
			case "Consume Recipe":
				// Looks the recipe up in the player's craft items; a BonusDuration recipe counts
				// as met immediately.
				var recipe = MainControlScript.Instance.craftItems.FirstOrDefault((entry) => entry.ID == objective["Recipe"]);
				// instant food can already be consumed before the quest is even started
				if (recipe != null && recipe.timerType == "BonusDuration")
				{
					isComplete = true;
					Debug.Log($"Already ate recipe {objective["Recipe"]} for objective {objective["Display Name"]}");
				}
				break;

			case "Unlock Character":
				var character = GenericEditor.GetItem(objective["Character"]);
				if (character != null)
				{
					// The objective is met if the player owns at least one of the character.
					isComplete = Inventory.GetItemQuantity(character.ID) > 0;
				}
				else
				{
					Debug.LogError($"The specified Character for this objective is empty or has been deleted from the tool, cannot complete objective: {objective}");
				}
				break;

			case "Clear Land Expansion":
				if (!string.IsNullOrEmpty(objective["Land Expansion"]))
				{
					// A named expansion is met once the player owns it as an item. Otherwise the
					// objective is met when no expansions remain in the park.
					isComplete = Inventory.GetItemQuantity(objective["Land Expansion"]) > 0;
				}
				else if (LayoutScript.Ref != null)
				{
					ExpansionScript[] expansionsInPark = LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true);
					if (expansionsInPark.Length == 0)
					{
						// already completed
						isComplete = true;
					}
				}
				break;
		}
		return isComplete;
	}

	/// <summary>
	/// Used by the recurring pool: any available or accepted quest for the character, recurring or
	/// not, blocks a new one.
	/// </summary>
	static bool CanCharacterCreateAvailableQuest(ddCharacter ddChar)
	{
		// has the character been unlocked?
		if (!ddChar.unlocked)
		{
			return false;
		}

		// is the character busy?
		if (ddChar.IsDoingTask())
		{
			return false;
		}

		// does the character already have an assigned quest? then already can't get a new one
		List<Quest> activeQuests = GetQuests(QuestState.available | QuestState.accepted, entry => entry.characterID == ddChar.data.ID);
		if (activeQuests != null && activeQuests.Count > 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Used by RefreshQuests: only available or accepted non-recurring quests block, so recurring
	/// quests do not stop a non-recurring quest from being added.
	/// </summary>
	static bool CanCharacterCreateAvailableQuest_IgnoreRecurringQuests(ddCharacter ddChar)
	{
		// has the character been unlocked?
		if (!ddChar.unlocked)
		{
			return false;
		}

		// is the character busy?
		if (ddChar.IsDoingTask())
		{
			return false;
		}

		// does the character already have an assigned quest? then already can't get a new one
		List<Quest> activeQuests = GetQuests(QuestState.available | QuestState.accepted, entry => entry.characterID == ddChar.data.ID && string.IsNullOrEmpty(entry.data["Recurring Quest Type"]));
		if (activeQuests != null && activeQuests.Count > 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns the character's available quest, preferring a non-recurring one and falling back to
	/// the first available. Returns null when there is none.
	/// </summary>
	public static Quest GetAvailableQuest(string characterID)
	{
		List<Quest> availableQuests = GetQuests(QuestState.available, entry => entry.characterID == characterID);
		if (availableQuests != null && availableQuests.Count > 0)
		{
			// Cheat path: returns the first available quest regardless of type, then clears the
			// flag so it applies to one lookup only.
			if (CheatsUI.m && ignoreRecurringTypeOnGetAvailableQuest && CheatsUI.m.selectedCharacterForQuestTesting && characterID == CheatsUI.m.selectedCharacterForQuestTesting.data.ID)
			{
				Quest quest = availableQuests.FirstOrDefault();
				ignoreRecurringTypeOnGetAvailableQuest = false;
				return quest;
			}
			else
			{
				Quest quest = availableQuests.FirstOrDefault(q => string.IsNullOrEmpty(q.data["Recurring Quest Type"]));
				if (!quest)
				{
					quest = availableQuests.FirstOrDefault();
				}
				return quest;
			}
		}
		return null;
	}

	// checks if the player has completed the quest's prerequisites
	public static bool PrerequisitesCompleted(string questID)
	{
		// An unknown ID is logged and treated as not satisfied.
		var quest = GenericEditor.GetItem(questID);
		if (quest == null)
		{
			Debug.LogError("There are no quests with ID: " + questID);
			return false;
		}

		// Checked Level Unlock
		if (MainControlScript.Instance.PlayerLevel < quest["Level Unlocked"].Int())
		{
			return false;
		}

		// A missing group means no prerequisite quests. Each Pointer must have a completed record
		// from any character, and a self-reference is skipped.
		var prereqs = GenericEditor.GetGroup("Group_Prereqs_" + questID);
		if (prereqs != null)
		{
			foreach (var prereq in prereqs)
			{
				if (prereq["Pointer"] == questID)
				{
					// a quest can't be its own prereq
					continue;
				}
				else if (!IsQuestCompleted(prereq["Pointer"]))
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Marks the quest accepted and records the time. It logs a metric, notifies subscribers, shows
	/// the starting dialog or the quest view, rechecks static objectives, refreshes indicators and
	/// saves. The quest must already be in MainControlScript.Instance.quests, because this method
	/// does not add it.
	/// </summary>
	public static void AcceptQuest(Quest handle)
	{
		if (debug)
		{
			var character = GenericEditor.GetItem(handle.characterID);
			var quest = GenericEditor.GetItem(handle.questID);
			var objectives = GenericEditor.GetGroup("Group_Objectives_" + handle.questID);
			Debug.Log(Time.realtimeSinceStartup + "\t" + string.Format(
				"[Quest.AcceptQuest] '{0}'s Quest '{1}' is accepted\nObjectives:\n{2}\n",
				character != null ? character["Display Name"] : handle.characterID,
				quest["Display Name"],
				objectives != null ? GameUtil.CombineStrings("\n", objectives.Select((entry) => entry["Display Name"]).ToArray()) : "null"
			));
		}

		ViewableItem questData = GenericEditor.GetItem(handle.questID);
		// Quests with no data are left unchanged.
		if (!questData)
		{
			return;
		}

		// State is set before UpdateAllStaticObjectives, which only looks at accepted quests, so
		// objectives already met can complete the quest right away.
		handle.state = QuestState.accepted;
		handle.timeAccepted = InternetChecker.dateTimeNow;

		// The metric is tagged "Live_Event" when the quest pays a positive event currency reward.
		string eventType = questData["Event Currency Reward"] != null && questData["Event Currency Reward"].Int() > 0 ? "Live_Event" : string.Empty;
		Plugins.m.LogMetricGPC2("Quest_Start", questData["Display Name"], string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, eventType, string.Empty, string.Empty, MainControlScript.Instance.PlayerLevel.ToString(), string.Empty);

		if (OnAcceptedCallback != null)
		{
			OnAcceptedCallback(handle);
		}

		if (!string.IsNullOrEmpty(questData["Starting Dialog"]))
		{
			// The quest view opens only after the starting dialog finishes.
			CharacterDialogMenu.QueueDialog(GenericEditor.GetItem(questData["Starting Dialog"]), () => QuestMenu.Ref.ViewQuest(handle), true);
		}
		else
		{
			QuestMenu.Ref.ViewQuest(handle);
		}

		UpdateAllStaticObjectives();

		ddCharacter.RefreshAllInidcators();

		MainControlScript.Save();
	}

	/// <summary>
	/// Marks the quest completed and records the time. It notifies subscribers, grants rewards and
	/// sends one metric per reward currency found, queues reward effects, then finishes after any
	/// finishing dialog.
	/// </summary>
	public static void CompleteQuest(Quest handle)
	{
		if (debug)
		{
			var character = GenericEditor.GetItem(handle.characterID);
			var quest = GenericEditor.GetItem(handle.questID);
			Debug.Log(Time.realtimeSinceStartup + "\t" + string.Format(
				"[Quest.CompleteQuest] '{0}'s Quest '{1}' is completed",
				character["Display Name"],
				quest["Display Name"]
			));
		}

		// mark the quest as complete, and give the reward item
		ViewableItem data = GenericEditor.GetItem(handle.questID);
		handle.SetState(QuestState.completed);
		handle.timeCompleted = InternetChecker.dateTimeNow;

		if (OnCompletedCallback != null)
		{
			OnCompletedCallback(handle);
		}

		// Each entry describes one granted reward; its metricType selects which metric below is
		// sent.
		List<SerializableSortedStrings> rewardsGiven = Rewards.GiveRewards(data);

		SerializableSortedStrings dataHC = rewardsGiven.FirstOrDefault((entry) =>
		{
			if (entry["metricType"] == "HardCurrency")
				return true;
			return false;
		});
		if (dataHC != null)
		{
			Plugins.m.sendStoreRGA(
				"Quest_Complete",
				$"{data["Display Name"]};;;;;;;" +
				$"{data["XP Reward"]};{MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP)};{MainControlScript.Instance.PlayerLevel};" +
				$"{"Source"}",
				3.ToString(),
				dataHC["Amount"],
				MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.HardCurrency).ToString()
			);
		}
		SerializableSortedStrings dataSC = rewardsGiven.FirstOrDefault((entry) =>
		{
			if (entry["metricType"] == "SoftCurrency")
				return true;
			return false;
		});
		if (dataSC != null)
		{
			Plugins.m.sendStoreRGA(
				"Quest_Complete",
				$"{data["Display Name"]};;;;;;;" +
				$"{data["XP Reward"]};{MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP)};{MainControlScript.Instance.PlayerLevel};" +
				$"{"Source"}",
				1.ToString(),
				dataSC["Amount"],
				MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.SoftCurrency).ToString()
			);
		}
		// Filled in by the matching lambda below with the ID of the event currency whose display
		// name equals the reward's metricType.
		string eventCurrencyID = string.Empty;
		SerializableSortedStrings dataEvent = rewardsGiven.FirstOrDefault((entry) =>
		{
			if (MainControlScript.Instance.EventCurrencies.Any(a =>
				{
					if (a.data["Display Name"] == entry["metricType"])
					{
						eventCurrencyID = a.ID;
						return true;
					}
					return false;
				}))
				return true;
			return false;
		});
		if (dataEvent != null)
		{
			string eventType = data["Event Currency Reward"] != null && data["Event Currency Reward"].Int() > 0 ? "Live_Event" : string.Empty;
			Plugins.m.sendStoreRGA(
				"Quest_Complete",
				$"{data["Display Name"]};;;;;;" +
				$"{eventType};{data["XP Reward"]};{MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP)};{MainControlScript.Instance.PlayerLevel};" +
				$"{"Source"}",
				2.ToString(),
				dataEvent["Amount"],
				MainControlScript.Instance.GetCurrency(eventCurrencyID).ToString()
			);
		}
		// When no currency reward was granted, one metric is still sent with placeholder values.
		if (dataHC == null && dataSC == null && dataEvent == null)
		{
			Plugins.m.sendStoreRGA(
				"Quest_Complete",
				$"{data["Display Name"]};;;;;;;" +
				$"{data["XP Reward"]};{MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP)};{MainControlScript.Instance.PlayerLevel};" +
				$"{"Source"}",
				"-1", "-1", "-1"
			);
		}

		// Rewards fly from the character only if it is on screen; otherwise a null source is
		// passed.
		if (MainControlScript.parkSceneController)
		{
			GameObject sourceGO = null;
			if (handle && handle.ddChar)
			{
				sourceGO = handle.ddChar.gameObject;
				if (!MainControlScript.Instance.checkOnScreen(sourceGO.transform.position))
				{
					sourceGO = null;
				}
			}
			SplashDooberScript.QueueSplashDoobers(rewardsGiven, sourceGO);
		}

		// Deferred until the finishing dialog closes, so the follow-up quest, the refresh and the
		// save all happen after the dialog.
		System.Action finalizeCompleteQuest = () =>
		{
			if (!string.IsNullOrEmpty(data["Quest Auto-Accepted When This Quest Is Completed"]))
			{
				string characterId = data["Auto-Accepted Quest Character"];
				if (!string.IsNullOrEmpty(characterId))
				{
					// The follow-up quest is added to the list before AcceptQuest, because
					// AcceptQuest only changes state and does not add the quest.
					Quest newQuest = new Quest(characterId, data["Quest Auto-Accepted When This Quest Is Completed"]);
					MainControlScript.Instance.quests.Add(newQuest);
					AcceptQuest(newQuest);
				}
				else
				{
					Debug.LogError("missing data for 'Auto-Accepted Quest Character', this needs to be set if 'Quest Auto-Accepted When This Quest Is Completed' is used data: " + data);
				}
			}

			RefreshQuests();

			MainControlScript.Save();
		};

		if (!string.IsNullOrEmpty(data["Finishing Dialog"]))
		{
			CharacterDialogMenu.QueueDialog(GenericEditor.GetItem(data["Finishing Dialog"]), finalizeCompleteQuest, true);
		}
		else
		{
			finalizeCompleteQuest();
		}
	}

	/// <summary>
	/// True if any character has a completed record for this quest ID.
	/// </summary>
	public static bool IsQuestCompleted(string questID)
	{
		return MainControlScript.Instance.quests.Any(entry => entry.questID == questID && entry.state == QuestState.completed);
	}



	/// <summary>
	/// Needs the park scene controller and CraftingMenu.Ref to exist. Each call adds another
	/// subscription, so handlers run once for every call made.
	/// </summary>
	public static void SetupParksceneCallbacks()
	{
		ParkSceneScript parkScene = MainControlScript.parkSceneController;
		parkScene.OnTaskCollectedCallback += OnTaskCollectedCallback;
		parkScene.OnEditConfirmed += OnEditConfirmed;
		CraftingMenu.Ref.OnConsumedRecipe += OnConsumedRecipe;
	}

	/// <summary>
	/// A Complete Task objective matches when it names no task or this task, and, if it names a
	/// character, only when that character did the task. Saves even when nothing changed.
	/// </summary>
	public static void OnTaskCollectedCallback(TaskData task)
	{
		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyChangesMade = false;
		foreach (Quest handle in activeQuests)
		{
			foreach (ViewableItem objective in handle.objectives)
			{
				if (objective["Objective"] == "Complete Task")
				{
					if (string.IsNullOrEmpty(objective["Task"]) || objective["Task"] == task.data.ID)
					{
						if (!string.IsNullOrEmpty(objective["Character"]) && objective["Character"] != task.charID)
						{
							continue;
						}
						if (handle.TryIncrementObjective(objective))
						{
							anyChangesMade = true;
						}
					}
				}
			}
		}

		if (anyChangesMade)
		{
			RefreshQuests();
		}
		MainControlScript.Save();
	}

	/// <summary>
	/// Advances Build Building objectives for this building type, then saves regardless.
	/// </summary>
	public static void OnBuildingConstructionFinished(ConcessionData concessionData)
	{
		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyChangesMade = false;
		foreach (Quest handle in activeQuests)
		{
			foreach (ViewableItem objective in handle.objectives)
			{
				if (objective["Objective"] == "Build Building" && objective["Building"] == concessionData.data.ID)
				{
					if (handle.TryIncrementObjective(objective))
					{
						anyChangesMade = true;
					}
				}
			}
		}

		if (anyChangesMade)
		{
			RefreshQuests();
		}
		MainControlScript.Save();
	}

	/// <summary>
	/// Acts only when the confirmed edit is the most recently purchased decoration and its data is
	/// tagged Decoration.
	/// </summary>
	static void OnEditConfirmed(GameObject go)
	{
		if (LayoutScript.Ref.lastDecorationPurchased == null)
			return;
		if (LayoutScript.Ref.lastDecorationPurchased != ParkSceneScript.m.currentEditDecoration)
			return;
		ViewableItem data = LayoutScript.Ref.lastDecorationPurchased.data;
		if (!data)
			return;
		if (data["Tag"] != "Decoration")
			return;

		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyChangesMade = false;
		foreach (Quest handle in activeQuests)
		{
			foreach (ViewableItem objective in handle.objectives)
			{
				if (objective["Objective"] == "Build Decoration" && objective["Decoration"] == data.ID)
				{
					if (handle.TryIncrementObjective(objective))
					{
						anyChangesMade = true;
					}
				}
			}
		}

		if (anyChangesMade)
		{
			RefreshQuests();
		}

		MainControlScript.Save();
	}

	/// <summary>
	/// Advances Collect From Building objectives for this building type each time resources are
	/// collected.
	/// </summary>
	public static void OnBuildingResourcesCollected(ConcessionData concessionData, List<SerializableSortedStrings> uiData)
	{
		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyChangesMade = false;
		foreach (Quest handle in activeQuests)
		{
			foreach (ViewableItem objective in handle.objectives)
			{
				if (objective["Objective"] == "Collect From Building" && objective["Building"] == concessionData.data.ID)
				{
					if (handle.TryIncrementObjective(objective))
					{
						anyChangesMade = true;
					}
				}
			}
		}

		if (anyChangesMade)
		{
			RefreshQuests();
		}
		MainControlScript.Save();
	}

	/// <summary>
	/// A new level can satisfy "Level Unlocked" on quests, so quests are refreshed.
	/// </summary>
	static void OnPlayerLevelUp()
	{
		RefreshQuests();
	}

	public static void OnAnimalKilled(GameObject animal)
	{
		// Unity appends "(Clone)" to instantiated object names; stripping it lets the name match
		// the objective's Animal value.
		string animalName = animal.name.Replace("(Clone)", string.Empty);

		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyChangesMade = false;
		foreach (Quest handle in activeQuests)
		{
			foreach (ViewableItem objective in handle.objectives)
			{
				if (objective["Objective"] == "Bag Mini Game Animal" && objective["Animal"] == animalName)
				{
					if (handle.TryIncrementObjective(objective))
					{
						if (debug)
						{
							Debug.Log(Time.realtimeSinceStartup + "\t" + $"[QuestManager.OnAnimalKilled] Quest {handle.name} count = {handle.objectivesAmount[objective.ID].Int()}/{objective["Amount"].Int()}");
						}
						anyChangesMade = true;
					}
				}
			}
		}
		// Unlike the building and task handlers, this one saves only when an objective changed.
		if (anyChangesMade)
		{
			RefreshQuests();
			MainControlScript.Save();
		}
	}

	/// <summary>
	/// Advances Consume Recipe objectives for the consumed recipe.
	/// </summary>
	static void OnConsumedRecipe(CraftItem itemEntry)
	{
		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyChangesMade = false;
		foreach (Quest handle in activeQuests)
		{
			foreach (ViewableItem objective in handle.objectives)
			{
				if (objective["Objective"] == "Consume Recipe" && objective["Recipe"] == itemEntry.ID)
				{
					if (handle.TryIncrementObjective(objective))
					{
						if (debug)
						{
							Debug.Log(Time.realtimeSinceStartup + "\t" + $"[QuestManager.OnConsumedRecipe] Quest {handle.name} count = {handle.objectivesAmount[objective.ID].Int()}/{objective["Amount"].Int()}");
						}
						anyChangesMade = true;
					}
				}
			}
		}
		if (anyChangesMade)
		{
			RefreshQuests();
			MainControlScript.Save();
		}
	}

	/// <summary>
	/// Advances Use Duck Call objectives for the item used.
	/// </summary>
	public static void OnUsedDuckCall(ViewableItem itemEntry)
	{
		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyChangesMade = false;
		foreach (Quest handle in activeQuests)
		{
			foreach (ViewableItem objective in handle.objectives)
			{
				if (objective["Objective"] == "Use Duck Call" && objective["Duck Call"] == itemEntry.ID)
				{
					if (handle.TryIncrementObjective(objective))
					{
						if (debug)
						{
							Debug.Log(Time.realtimeSinceStartup + "\t" + $"[QuestManager.OnUsedDuckCall] Quest {handle.name} count = {handle.objectivesAmount[objective.ID].Int()}/{objective["Amount"].Int()}");
						}
						anyChangesMade = true;
					}
				}
			}
		}
		if (anyChangesMade)
		{
			RefreshQuests();
			MainControlScript.Save();
		}
	}

	/// <summary>
	/// Reacts only to gains. An Unlock Character objective advances when its character is gained. A
	/// Clear Land Expansion objective advances on its named expansion, or, if it has none, on any
	/// item tagged Expansion.
	/// </summary>
	static void OnItemQuantityChanged(string id, int amount)
	{
		if (amount <= 0)
		{
			return;
		}

		List<Quest> activeQuests = GetQuests(QuestState.accepted);
		bool anyChangesMade = false;
		foreach (Quest handle in activeQuests)
		{
			foreach (ViewableItem objective in handle.objectives)
			{
				bool completeObjective = false;

				if (objective["Objective"] == "Unlock Character")
				{
					if (objective["Character"] == id)
					{
						completeObjective = true;
					}
				}
				else if (objective["Objective"] == "Clear Land Expansion")
				{
					if (!string.IsNullOrEmpty(objective["Land Expansion"]))
					{
						if (objective["Land Expansion"] == id)
						{
							completeObjective = true;
						}
					}
					else
					{
						ViewableItem entry = GenericEditor.GetItem(id);
						if (entry["Tag"] == "Expansion")
						{
							completeObjective = true;
						}
					}
				}

				if (completeObjective && handle.TryIncrementObjective(objective))
				{
					if (debug)
					{
						Debug.Log(Time.realtimeSinceStartup + "\t" + $"[QuestManager.OnItemQuantityChanged] Quest {handle.name} count = {handle.objectivesAmount[objective.ID].Int()}/{objective["Amount"].Int()}");
					}
					anyChangesMade = true;
				}
			}
		}
		if (anyChangesMade)
		{
			RefreshQuests();
			MainControlScript.Save();
		}
	}
}
