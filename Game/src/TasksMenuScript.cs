/*
 * Decides which tasks a character offers and whether the player may start each one, then shows
 * them as rows in the character's menu. GetTasks collects the task definitions, and
 * CanPlayerDoTask gates both the row state and the start click. OpenMenu records the character,
 * opens the menu, rebuilds the rows through SetupTasks and zooms the park camera in. StartButton
 * records a TaskData in MainControlScript.taskDatas, closes the menu, spawns the task's prefab
 * through DoTaskAction and saves the game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The character's task menu (ParkSceneScript.TaskMenu) and the task rules: which tasks a character has,
/// whether the player can do one, starting it (a TaskData on the clock plus its "Character Tasks/" prefab).
/// Rows are copies of ItemTemplate with "Name", "Time", "XP", "Coins", "uiUnLocked", "uiLocked" and "StartButton".
/// </summary>
public class TasksMenuScript : MenuScript
{
	public static bool faceTowardsCamBeforeAnim = true;

	public GameObject ItemTemplate;
	/// <summary>
	/// Rows made by the last SetupTasks, destroyed and replaced on the next call.
	/// </summary>
	internal List<Transform> tasksShown = new List<Transform>();
	internal ddCharacter Char;
	/// <summary>
	/// Passed through only to the Task_Start metric.
	/// </summary>
	string openSource;

	void Awake()
	{
		// The template itself never shows as a row; only its copies do.
		if (ItemTemplate) ItemTemplate.SetActive(false);
	}

	// The character's tasks (Group_Tasks_<character id>, pointers resolved); with includeTempTasks also the
	// temporary tasks of accepted quests that name this character.
	public static List<ViewableItem> GetTasks(string charId, bool includeTempTasks)
	{
		List<ViewableItem> group = GenericEditor.GetGroup(ToolHelper.Group_Tasks_ + charId);
		// Null comes back only when the group is missing and temporary tasks were not asked for;
		// with includeTempTasks a list, possibly empty, is always returned.
		if (group == null && !includeTempTasks) return null;
		List<ViewableItem> tasks = new List<ViewableItem>();
		foreach (ViewableItem p in group ?? new List<ViewableItem>())
		{
			// A row with a Pointer stands for the item it names, and a pointer that resolves to
			// nothing is dropped. Contains skips an item that two rows point to.
			ViewableItem task = string.IsNullOrEmpty(p["Pointer"]) ? p : GenericEditor.GetItem(p["Pointer"]);
			if (task != null && !tasks.Contains(task)) tasks.Add(task);
		}
		if (includeTempTasks)
			foreach (ViewableItem temp in QuestManager.GetAllQuestsTemporaryTasks(QuestState.accepted))
				if (temp["Character"] == charId && !tasks.Contains(temp)) tasks.Add(temp);
		return tasks;
	}

	// Level reached, its character owned, prerequisites met; a quest's temporary task only while in tempTasks.
	public static bool CanPlayerDoTask(ViewableItem task, bool vehicleMustBeFueled, List<SerializableSortedStrings> cachedPrereqs = null, List<ViewableItem> tempTasks = null)
	{
		if (task == null) return false;
		if (task["Level Unlocked"].Int() > MainControlScript.Instance.PlayerLevel) return false;
		if (!string.IsNullOrEmpty(task["Character"]) && Inventory.GetItemQuantity(task["Character"]) <= 0) return false;
		// When tempTasks is given, a task that is not among Rewards.allCharacterTasks has to be in
		// tempTasks, and a null list skips this check.
		if (tempTasks != null && !Rewards.allCharacterTasks.Contains(task) && !tempTasks.Contains(task)) return false;
		// The task passes only when no prerequisites remain outstanding, with cachedPrereqs handed
		// straight through.
		return ToolHelper.GetPrerequisitesNeeded(task.ID, vehicleMustBeFueled, cachedPrereqs).Count == 0;
	}

	// Spawns the task's prefab (Character Tasks/<Prefab>) with its parameters (Group_TaskPrefabParameters_<id>:
	// "Key", "Value") and sends it "Setup". Runs again for a task still held when the park loads.
	public static void DoTaskAction(TaskData task)
	{
		// A task whose spawnedPrefab is already set returns here, so a second call does nothing.
		if (task == null || task.spawnedPrefab || task.data == null || task.ddChar == null) return;
		task.prefabParameters = new SerializableSortedStrings();
		foreach (ViewableItem param in GenericEditor.GetGroup("Group_TaskPrefabParameters_" + task.data.ID) ?? new List<ViewableItem>())
			task.prefabParameters.Add(param["Key"], param["Value"]);
		// The parameters are filled even for a task with no Prefab, which then stops here.
		if (string.IsNullOrEmpty(task.data["Prefab"])) return;
		GameObject prefab = Res.Load(task.data["Prefab"], ToolHelper.dirCharacterTasks);
		if (prefab == null) { Debug.LogWarning("[TasksMenuScript] no task prefab " + task.data["Prefab"]); return; }
		task.spawnedPrefab = prefab;
		prefab.SendMessage("Setup", task, SendMessageOptions.DontRequireReceiver);
	}

	public static void LogMetricTimerSpeedUp(TaskData task, bool completeNow, bool video)
	{
		if (task == null || task.data == null) return;
		// The label prefers CompleteNow over Video over SpeedUp; for example, completeNow false
		// with video true sends "Video".
		Plugins.m.sendRGA("Task_SpeedUp", (completeNow ? "CompleteNow" : video ? "Video" : "SpeedUp") + ";" + task.data["Display Name"] + ";"
			+ (task.charData != null ? task.charData["Display Name"] : string.Empty) + ";;;;;0;"
			+ MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";");
	}

	public void OpenMenu(ddCharacter ddChar, string source = null, string displayName = null, string taskId = null)
	{
		ParkSceneScript park = MainControlScript.parkSceneController;
		// A request that arrives while the camera is still zooming is ignored.
		if (ddChar == null || (park && park.zoomingCamera)) return;
		Char = ddChar;
		openSource = source;
		base.OpenMenu();
		Transform title = transform.FindRecursive("Character Name");
		if (title) title.SetText(ddChar.data["Display Name"]);
		SetupTasks(taskId);
		if (park) park.DoCameraZoomInOnCharacter(ddChar, park.npcCloseUpCamSettings, null);
	}

	public override void CloseButton()
	{
		ParkSceneScript park = MainControlScript.parkSceneController;
		// isOpen is read before base.CloseButton, so closing a menu that isn't open starts no
		// zoom-out.
		if (park && Char && isOpen)
			park.DoCameraZoomOutFromCharacter(Char, park.npcCloseUpCamSettings, null);
		base.CloseButton();
	}

	void SetupTasks(string highlightTaskId)
	{
		// Hiding the rows first makes them vanish this frame, because Destroy only takes effect
		// after the current update.
		foreach (Transform row in tasksShown)
			if (row) { row.gameObject.SetActive(false); Destroy(row.gameObject); }
		tasksShown.Clear();
		if (!ItemTemplate) return;
		List<ViewableItem> tasks = GetTasks(Char.data.ID, true) ?? new List<ViewableItem>();
		// The task asked for (by an objective or the item locator) leads the list.
		tasks = tasks.OrderBy(task => task.ID != highlightTaskId).ToList();
		// The template is active while it is copied so the copies start active, and it is hidden
		// again after the loop.
		ItemTemplate.SetActive(true);
		foreach (ViewableItem task in tasks)
		{
			Transform row = (Instantiate(ItemTemplate) as GameObject).transform;
			// Each copy takes the template's parent and local transform so that the grid can lay
			// it out beside the others.
			row.parent = ItemTemplate.transform.parent;
			row.localPosition = ItemTemplate.transform.localPosition;
			row.localRotation = ItemTemplate.transform.localRotation;
			row.localScale = ItemTemplate.transform.localScale;
			row.name = task.ID == highlightTaskId ? "Task (highlighted) " + task["Display Name"] : "Task " + task["Display Name"];
			// No tempTasks are passed here, so a temporary quest task is not filtered out.
			bool canDo = CanPlayerDoTask(task, true);
			SetRowText(row, "Name", task["Display Name"]);
			// "Minutes to Complete" of 90 becomes a TimeSpan of 1 hour 30 minutes before GameUtil
			// formats it.
			SetRowText(row, "Time", GameUtil.FormatTimeSpan(TimeSpan.FromMinutes(task["Minutes to Complete"].Float())));
			SetRowText(row, "XP", task["XP Reward"]);
			SetRowText(row, "Coins", task["Soft Currency Reward"]);
			SetRowText(row, "Unlock Level", string.IsNullOrEmpty(task["Level Unlocked"]) ? string.Empty : "Level " + task["Level Unlocked"]);
			Transform unlocked = row.FindRecursive("uiUnLocked"), locked = row.FindRecursive("uiLocked");
			if (unlocked) unlocked.gameObject.SetActive(canDo);
			if (locked) locked.gameObject.SetActive(!canDo);
			Transform start = row.FindRecursive("StartButton");
			ObmeliaBtn btn = start ? start.GetComponent<ObmeliaBtn>() : null;
			if (btn)
			{
				btn.data = task;
				// A locked row keeps its callback but is not clickable, and StartButton checks the
				// task again in any case.
				btn.clickable = canDo;
				btn.OnClickCallback = StartButton;
			}
			tasksShown.Add(row);
		}
		ItemTemplate.SetActive(false);
		UIGrid grid = ItemTemplate.transform.parent ? ItemTemplate.transform.parent.GetComponent<UIGrid>() : null;
		if (grid) grid.repositionNow = true;
	}

	static void SetRowText(Transform row, string child, string text)
	{
		Transform t = row.FindRecursive(child);
		if (t) t.SetText(text);
	}

	// Starts the task: it runs on the clock (finished by ParkSceneScript) while its prefab plays it out.
	void StartButton(ObmeliaBtn btn)
	{
		ViewableItem task = btn.data as ViewableItem;
		// A character runs one task at a time, and the checks are repeated because state may have
		// changed since the rows were built.
		if (task == null || Char == null || Char.GetCurrentTask() != null || !CanPlayerDoTask(task, true)) return;
		DateTime now = InternetChecker.dateTimeNow;
		float minutes = task["Minutes to Complete"].Float();
		// A new Guid keeps ids distinct when the same task runs again. A 30-minute task started at
		// 10:00 gets a finishTime of 10:30.
		TaskData taskData = new TaskData {
			uniqueId = Char.data.ID + "_" + Guid.NewGuid(),
			charID = Char.data.ID,
			toolId = task.ID,
			inProgress = true,
			timeStarted = now,
			finishTime = new DateTimeWrapper(now.AddMinutes(minutes)),
			TotalMinutesForTask = minutes
		};
		MainControlScript.Instance.taskDatas.Add(taskData);
		Plugins.m.sendRGA("Task_Start", task["Display Name"] + ";" + Char.data["Display Name"] + ";" + openSource + ";;;;;0;"
			+ MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";");
		ddCharacter ddChar = Char;
		CloseButton();
		DoTaskAction(taskData);
		if (ddChar) ddChar.refreshUiFlag = true;
		// Saving after the TaskData is added keeps the running task across restarts.
		MainControlScript.Save();
	}
}
