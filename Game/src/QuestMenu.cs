/*
 * Runs the quest UI: a sliding strip of icons for accepted quests and a detail menu that lists one
 * quest's rewards and objectives. Awake finds child widgets by name and subscribes to QuestManager
 * and Inventory events, and OnDestroy removes the same four handlers. When quests, objectives or
 * item counts change, SetupQuestItems rebuilds the icon strip and ViewQuest rebuilds the detail
 * rows for questDisplayed; both destroy the old clones and copy hidden templates. Tapping an
 * objective starts a coroutine on GameUtil.surrogateMono that closes this menu and waits for the
 * quest-completed menu. It then pans the camera and opens the menu that fits the objective type.
 */
using RGPlugins.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestMenu : MenuScript
{
	/// <summary>
	/// Static handle to the instance whose Awake ran last.
	/// </summary>
	public static QuestMenu Ref;
	/// <summary>
	/// Slide duration in seconds. AnimateQuestScroll also locks out further toggles for this time
	/// plus 0.05 s.
	/// </summary>
	public float questScrollAnimTime = 0.4f;
	public Transform indicatorRoot;
	/// <summary>
	/// Indexed by accepted-quest count minus one, clamped to the array. With four entries, 0 or 1
	/// quests use index 0, 3 quests use index 2, and 4 or more use index 3.
	/// </summary>
	public Vector3[] questTableOpenPosPerNumQuests = new Vector3[4];
	public Vector3 questTableOpen;
	/// <summary>
	/// Every slide to closed ends here, and every slide to open starts here.
	/// </summary>
	public Vector3 questTableClosed;
	/// <summary>
	/// Badge shown when at least one accepted quest can complete its first pending Collect Item
	/// objective from current inventory.
	/// </summary>
	public Transform indicatorAnyQuestHasCheckMark;

	/// <summary>
	/// The quest shown in the detail menu. CloseButton sets it back to null. Event handlers match
	/// quests against it by characterID and questID, not by reference.
	/// </summary>
	internal Quest questDisplayed;
	internal UIDraggablePanel dragPanelQuests, dragPanelObjectives;
	/// <summary>
	/// These lists own the cloned rows. Each rebuild deactivates and destroys every entry before
	/// clearing the list.
	/// </summary>
	internal List<Transform> uiQuests = new List<Transform>();
	internal List<Transform> uiObjectives = new List<Transform>();
	internal List<Transform> uiRewards = new List<Transform>();

	#region Private Variables

	List<Quest> allQuests;

	UIPanel scrollPanelQuests;
	/// <summary>
	/// Captured in Start before any scrolling. RefreshQuestIconItems measures how far the strip has
	/// been dragged from this point.
	/// </summary>
	Vector3 ScrollParentOrgPosQuests;
	Transform QuestTemplate, QuestTouchBlocker, QuestCount;
	/// <summary>
	/// While questScrollAnimating is true, SetQuestsVisible ignores calls completely, and
	/// questScrollVisible is not updated either.
	/// </summary>
	bool questScrollVisible = false, questScrollAnimating = false;
	Transform NoQuestsLabel;
	UILabel NumAcceptedQuests;

	Transform ObjectiveTemplate;
	/// <summary>
	/// ViewQuest resets the objectives panel to this position so each newly shown quest starts at
	/// the top of its list.
	/// </summary>
	Vector3 ScrollParentOrgPosObjectives;
	Transform RewardTemplate, RewardsTras;
	int reach;

	#endregion // Private Variables

	#region Implementation

	/// <summary>
	/// Every lookup here is by child name. If a child is renamed in the hierarchy, its field stays
	/// null and later calls throw. indicatorRoot and indicatorAnyQuestHasCheckMark are inspector
	/// fields, so they must be assigned before Awake runs.
	/// </summary>
	void Awake()
	{
		Ref = this;

		QuestTemplate = transform.FindRecursive("QuestTemplate");
		ObjectiveTemplate = transform.FindRecursive("ObjectiveTemplate");
		RewardTemplate = transform.FindRecursive("RewardTemplate");
		RewardsTras = transform.FindRecursive("Rewards");
		NoQuestsLabel = transform.FindRecursive("NoQuestsLabel");

		dragPanelQuests = transform.FindRecursive("ScrollParentQuests").GetComponent<UIDraggablePanel>();
		QuestTouchBlocker = transform.FindRecursive("QuestTouchBlocker");
		scrollPanelQuests = transform.FindRecursive("ActiveQuestsTable").GetComponent<UIPanel>();

		dragPanelObjectives = transform.FindRecursive("ScrollParentObjectives").GetComponent<UIDraggablePanel>();

		// The counter shows 0 until Start calls SetupQuestItems.
		NumAcceptedQuests = indicatorRoot.FindRecursive("NumAcceptedQuests").label();
		NumAcceptedQuests.text = "0";

		QuestCount = indicatorRoot.FindChild("count");

		// Templates stay hidden so only their clones appear. The build loops switch a template on
		// just while copying.
		QuestTemplate.SetActive(false);
		ObjectiveTemplate.SetActive(false);
		RewardTemplate.SetActive(false);
		indicatorAnyQuestHasCheckMark.SetActive(false);

		// These are static events, so each handler added here must be removed in OnDestroy.
		// Otherwise the event keeps calling a destroyed menu.
		QuestManager.OnAcceptedCallback += OnQuestAccepted;
		QuestManager.OnCompletedCallback += OnQuestCompleted;
		QuestManager.OnObjectiveMet += OnObjectiveMet;
		Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
	}

	/// <summary>
	/// Both scroll positions are captured after base.Start and before any animation moves the
	/// panels.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		ScrollParentOrgPosQuests = dragPanelQuests.transform.localPosition;

		ScrollParentOrgPosObjectives = dragPanelObjectives.transform.localPosition;

		// Snaps the strip closed with no animation. Hiding does not rebuild icons, so
		// SetupQuestItems runs next to set the counter and badge anyway.
		SetQuestsVisible(false, false);
		SetupQuestItems();
	}

	void OnDestroy()
	{
		QuestManager.OnAcceptedCallback -= OnQuestAccepted;
		QuestManager.OnCompletedCallback -= OnQuestCompleted;
		QuestManager.OnObjectiveMet -= OnObjectiveMet;
		Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
	}

	#endregion // Implementation

	#region End Menu Flow

	/// <summary>
	/// Clearing questDisplayed stops the objective and inventory handlers from redrawing a closed
	/// menu. The z of -10 undoes the -250 that OpenMenu sets.
	/// </summary>
	public override void CloseButton()
	{
		base.CloseButton();

		questDisplayed = null;

		// Character indicators are refreshed after closing, since objectives may have changed
		// while the menu was open.
		ddCharacter.RefreshAllInidcators();

		Vector3 questPanelPos = dragPanelQuests.transform.localPosition;
		questPanelPos.z = -10;
		dragPanelQuests.transform.localPosition = questPanelPos;
	}

	/// <summary>
	/// If another menu root listed in MenuRootsToCheck is active, this menu hides its own root and
	/// returns before base.OpenMenu. ViewQuest still builds its rows in that case.
	/// </summary>
	public override void OpenMenu()
	{
		foreach( var menuRoot in MainControlScript.parkSceneController.MenuRootsToCheck )
		{
			if( menuRoot != this.menuRoot && menuRoot.activeInHierarchy )
			{
				this.menuRoot.SetActive( false );
				return;
			}
		}

		base.OpenMenu();

		Vector3 questPanelPos = dragPanelQuests.transform.localPosition;
		// Moves the quest strip to depth -250 while the menu is open. CloseButton puts it back at
		// -10.
		questPanelPos.z = -250;
		dragPanelQuests.transform.localPosition = questPanelPos;
	}

	#endregion // End Menu Flow

	#region Quest Widget

	/// <summary>
	/// Flips the strip with animation. The analytics event, which includes the player level, is
	/// sent only while the detail menu is closed.
	/// </summary>
	public void ToggleQuestsVisible()
	{
		SetQuestsVisible(!questScrollVisible, true);

		if(!isOpen)
			Plugins.m.sendRGA("Home", "Quest;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
	}

	/// <summary>
	/// Showing the strip rebuilds the icons first, so AnimateQuestScroll reads the fresh
	/// uiQuests.Count for its target position and crop. Each show also requests an interstitial ad.
	/// </summary>
	public void SetQuestsVisible(bool state, bool animate = true)
	{
		if (questScrollAnimating) return;

		questScrollVisible = state;

		if (state)
		{
			SetupQuestItems();
			ShowQuestButtonAds();
		}

		// The touch blocker is on exactly while the strip is meant to be visible.
		QuestTouchBlocker.SetActive(state);

		AnimateQuestScroll(state, !animate);
	}

	/// <summary>
	/// Opening picks its target and clip from the quest count. For example, 2 quests give target
	/// index 1 and cropTop 200. Closing starts from the table's current position and ends at
	/// questTableClosed.
	/// </summary>
	void AnimateQuestScroll(bool state, bool instant)
	{
		questScrollAnimating = true;
		// Sets the lock flag and passes InvokeOBMELIA a callback that clears it, with
		// questScrollAnimTime + 0.05. Instant moves set the lock too.
		OBMELIA_Class_Extenders.InvokeOBMELIA(this, questScrollAnimTime + 0.05f, () => questScrollAnimating = false);

		float timer = 0;

		Vector3 from = default(Vector3);
		Vector3 to = default(Vector3);
		if (state)
		{
			from = questTableClosed;
			int tablePosIndex = Mathf.Clamp(uiQuests.Count - 1, 0, questTableOpenPosPerNumQuests.Length - 1);
			to = questTableOpenPosPerNumQuests[tablePosIndex];

			int cropTop = 0;
			// Fewer icons need a smaller visible area. The clip y offset grows by 100 for each
			// missing quest below four, capped at 300 for zero or one quest; the height stays 500.
			switch (uiQuests.Count)
			{
				case 0: case 1: cropTop = 300; break;
				case 2: cropTop = 200; break;
				case 3: cropTop = 100; break;
				default: cropTop = 0; break;
			}
			scrollPanelQuests.clipRange = new Vector4(0, cropTop, 0, 500);
		}
		else
		{
			from = scrollPanelQuests.transform.localPosition;
			to = questTableClosed;
		}

		if (!instant)
		{
			scrollPanelQuests.FadePanelsRecursive(state, questScrollAnimTime);

			// The delegate adds Time.deltaTime to the captured timer each time it runs.
			// Vector3.Lerp clamps t at 1, so calls after the duration hold the table at `to`.
			OBMELIA_Class_Extenders.InvokeRepeatingOBMELIA(this, 0f, questScrollAnimTime, delegate ()
			{
				timer += Time.deltaTime;
				scrollPanelQuests.transform.localPosition = Vector3.Lerp(from, to, timer / questScrollAnimTime);
			});
		}
		else
		{
			// The instant path jumps straight to the end position and fades with zero duration.
			scrollPanelQuests.transform.localPosition = to;
			scrollPanelQuests.FadePanelsRecursive(state, 0);
		}
	}

	void OnQuestAccepted(Quest quest)
	{
		RefreshQuestIconItems();
	}

	/// <summary>
	/// Closes the detail menu if the completed quest is the one on screen. The icon strip is
	/// rebuilt whether or not it matches.
	/// </summary>
	void OnQuestCompleted(Quest quest)
	{
		RefreshQuestIconItems();

		if (questDisplayed != null && isOpen)
		{
			if (quest.characterID == questDisplayed.characterID && quest.questID == questDisplayed.questID)
			{
				CloseButton();
			}
		}
	}

	/// <summary>
	/// Redraws the detail menu only when the updated quest is the one on screen, so its counters
	/// and lock states stay current.
	/// </summary>
	void OnObjectiveMet(Quest quest, ViewableItem objective)
	{
		if (questDisplayed != null && isOpen)
		{
			if (quest.characterID == questDisplayed.characterID && quest.questID == questDisplayed.questID)
			{
				ViewQuest(quest);
			}
		}
	}

	/// <summary>
	/// The break only leaves the inner loop. Two accepted quests that both track this item
	/// therefore rebuild the strip twice.
	/// </summary>
	void OnItemQuantityChanged(string itemID, int amount)
	{
		// refresh the indicators if any objective match, and refresh the quest menu if its open...
		var acceptedQuests = QuestManager.GetQuests(QuestState.accepted, null);
		foreach (var quest in acceptedQuests)
		{
			foreach (var objective in quest.objectives)
			{
				if (objective["Item"] == itemID)
				{
					RefreshQuestIconItems();
					break;
				}
			}
		}

		// The detail view is redrawn only if the quest on screen tracks the changed item.
		if (isOpen && questDisplayed != null)
		{
			foreach (var objective in questDisplayed.objectives)
			{
				if (objective["Item"] == itemID)
				{
					ViewQuest(questDisplayed);
					break;
				}
			}
		}
	}

	/// <summary>
	/// SetupQuestItems destroys and recreates every icon, so the drag panel position is saved first
	/// and restored afterwards. If the strip is visible, the table then snaps instantly to the open
	/// position for the new count.
	/// </summary>
	public void RefreshQuestIconItems()
	{
		int oldQuestIconCount = uiQuests.Count;

		Vector3 scrollParentPos = dragPanelQuests.transform.localPosition;

		SetupQuestItems();

		dragPanelQuests.transform.localPosition = scrollParentPos;

		if (questScrollVisible)
		{
			AnimateQuestScroll(true, true);

			// Applies when the list was scrollable (4 or more icons), is still scrollable, and has
			// shrunk. Then, if the panel is more than 100 units from its original spot, it moves
			// down 100. Example: 6 icons drop to 5 with the panel 250 away, so it moves 100 down.
			if (oldQuestIconCount >= 4 && uiQuests.Count >= 4 && uiQuests.Count < oldQuestIconCount)
			{
				if (Vector3.Distance(dragPanelQuests.transform.localPosition, ScrollParentOrgPosQuests) > 100)
				{
					dragPanelQuests.MoveRelative(Vector3.down * 100);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the strip from QuestManager's accepted quests. It also updates the counter, the "no
	/// quests" label and the check-mark badge in the same pass.
	/// </summary>
	void SetupQuestItems()
	{
		// remove the old
		foreach (var uiQuest in uiQuests)
		{
			uiQuest.SetActive(false);
			Destroy(uiQuest.gameObject);
		}
		uiQuests.Clear();

		// get the new
		allQuests = QuestManager.GetQuests(QuestState.accepted, null);

		// A null or empty result shows the empty state and returns early. The template is still
		// inactive on this path because the loop never switched it on.
		if (allQuests == null || allQuests.Count <= 0)
		{
			NumAcceptedQuests.SetText(0);
			QuestCount.gameObject.SetActive(false);

			NoQuestsLabel.SetActive(true);
			indicatorAnyQuestHasCheckMark.SetActive(false);
			return;
		}

		QuestTemplate.SetActive(true);

		bool anyHasAllItems = false;
		foreach (var quest in allQuests)
		{
			var entry = QuestTemplate.CopyNGUI();
			uiQuests.Add(entry);
			// Each clone is named after the quest's display name.
			entry.name = quest.data["Display Name"];
			entry.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(quest.data), true);

			var hasAll = entry.FindRecursive("check");
			hasAll.SetActive(false);
			// Completed objectives are skipped. Only the first pending Collect Item objective with
			// an item ID sets the check mark, and the break stops at it.
			foreach (var objective in quest.objectives)
			{						
				if (quest.IsObjectiveCompleted(objective.ID))
					continue;

				if (objective["Objective"] == "Collect Item" && !string.IsNullOrEmpty(objective["Item"]))
				{
					// A missing or zero Amount still requires one item because of Mathf.Max(1, …).
					// For example, Amount 0 with 1 item in inventory counts as met.
					bool hasAllItemsForObjective = Inventory.GetItemQuantity(objective["Item"]) >= Mathf.Max(1, objective["Amount"].Int());
					hasAll.SetActive(hasAllItemsForObjective);
					if (hasAllItemsForObjective)
					{
						anyHasAllItems = true;
					}

					break;
				}
			}

			// The button carries the quest in data, and OnClickedQuest reads it back from there.
			var go = entry.GetComponent<ObmeliaBtn>();
			go.data = quest;
			go.OnClickCallback = OnClickedQuest;
		}

		indicatorAnyQuestHasCheckMark.SetActive(anyHasAllItems);

		NumAcceptedQuests.SetText(uiQuests.Count);

		if (uiQuests.Count == 0)
		{
			NoQuestsLabel.SetActive(true);
			QuestCount.gameObject.SetActive(false);
		}
		else
		{
			QuestCount.gameObject.SetActive(true);
			NoQuestsLabel.SetActive(false);
		}

		QuestTemplate.SetActive(false);

		// Flags the grid to lay out the new clones.
		QuestTemplate.transform.parent.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Sends a tap analytics event with the quest's display name, then opens that quest's details.
	/// </summary>
	void OnClickedQuest(ObmeliaBtn btn)
	{
		Quest quest = btn.data as Quest;
		Plugins.m.sendRGA("Quest_Tap", quest.data["Display Name"]);

		ViewQuest(quest);
	}

	#endregion // Quest Widget

	#region Objective List

	/// <summary>
	/// Rebuilds the detail menu for one quest: rewards first, then the sorted objective rows. It
	/// opens the menu if needed. Event handlers call it again to refresh the same quest.
	/// </summary>
	public void ViewQuest(Quest quest)
	{
		if (quest == null)
		{
			Debug.LogError("null quest");
			return;
		}

		// quest.data is tested through its bool conversion. A quest without data is logged with
		// its IDs and not shown.
		if (!quest.data)
		{
			Debug.LogError("missing tool data for quest, characterID = " + quest.characterID + ", questID = " + quest.questID);
			return;
		}

		if (QuestManager.debug)
			Debug.Log("[QuestMenu.ViewQuest] \n" + quest.data);

		// Set before OpenMenu so the handlers that compare against questDisplayed see the new
		// quest right away.
		questDisplayed = quest;

		if (!isOpen) OpenMenu();

		// keep scroll panel up
		dragPanelObjectives.transform.localPosition = ScrollParentOrgPosObjectives;

		// remove the old
		foreach (var uiObjective in uiObjectives)
		{
			uiObjective.SetActive(false);
			Destroy(uiObjective.gameObject);
		}
		uiObjectives.Clear();

		// remove old
		foreach (var uiReward in uiRewards)
		{
			uiReward.SetActive(false);
			Destroy(uiReward.gameObject);
		}
		uiRewards.Clear();

		transform.FindRecursive("QuestName").SetText(quest.data["Display Name"]);

		// Objectives whose prerequisites are done come first. Within each group, incomplete ones
		// come before complete ones. Example: A unlocked and pending, B unlocked and complete, C
		// locked gives A, B, C. List.Sort is not stable, so ties may swap.
		List<ViewableItem> orderedObjectives = new List<ViewableItem>(quest.objectives);
		orderedObjectives.Sort(delegate (ViewableItem x, ViewableItem y)
		{
			bool xHasPrereqs = quest.PrerequisitesCompletedForObjective(x);
			bool yHasPrereqs = quest.PrerequisitesCompletedForObjective(y);

			if (xHasPrereqs && !yHasPrereqs) return -1;
			if (!xHasPrereqs && yHasPrereqs) return 1;

			bool xComplete = quest.IsObjectiveCompleted(x.ID);
			bool yComplete = quest.IsObjectiveCompleted(y.ID);

			if (xComplete && !yComplete) return 1;
			if (!xComplete && yComplete) return -1;

			return 0;
		});

		ObjectiveTemplate.SetActive(true);

		// The rewards section is switched on while rows are copied, then hidden again if no reward
		// row was added.
		RewardsTras.SetActive(true);
		RewardTemplate.SetActive(true);
		// show xp reward
		if (quest.data.Properties.Exists("XP Reward"))
		{
			var entry = RewardTemplate.CopyNGUI();
			uiRewards.Add(entry);

			entry.FindRecursive("Reward").SetText(quest.data["XP Reward"].Int());
			entry.FindRecursive("Icon").SetIconKeepSizePreserveRatio("Icons/Items/icon-XP", true);
		}

		// show coin reward 
		if (quest.data.Properties.Exists("Soft Currency Reward"))
		{
			var entry = RewardTemplate.CopyNGUI();
			uiRewards.Add(entry);

			entry.FindRecursive("Reward").SetText(quest.data["Soft Currency Reward"].Int());
			entry.FindRecursive("Icon").SetIconKeepSizePreserveRatio("Icons/Items/icon-coins", true);
		}

		// show keys reward
		if (quest.data.Properties.Exists("Hard Currency Reward"))
		{
			var entry = RewardTemplate.CopyNGUI();
			uiRewards.Add(entry);

			entry.FindRecursive("Reward").SetText(quest.data["Hard Currency Reward"].Int());
			entry.FindRecursive("Icon").SetIconKeepSizePreserveRatio("Icons/Items/icon-keys", true);
		}

		// show event currency reward
		if (quest.data.Properties.Exists("Event Currency") && EventManager.m.IsCurrencyActive(quest.data["Event Currency"]))
		{
			var entry = RewardTemplate.CopyNGUI();
			uiRewards.Add(entry);

			entry.FindRecursive("Reward").SetText(quest.data["Event Currency Reward"].Int());

			ViewableItem eventCurrencyItem = GenericEditor.GetItem(quest.data["Event Currency"]);
			entry.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(eventCurrencyItem), true);
		}

		RewardTemplate.SetActive(false);

		// reposition the grid
		RewardTemplate.parent.GetComponent<UIGrid>().Reposition();

		RewardsTras.SetActive(uiRewards.Count > 0);

		// Each objective gets one row that shows its text, its lock and completion state, an
		// optional counter, and an action button.
		foreach (var objective in orderedObjectives)
		{
			bool isComplete = quest.IsObjectiveCompleted(objective.ID);
			bool hasPrereqForObjective = quest.PrerequisitesCompletedForObjective(objective);
			
			var obj = ObjectiveTemplate.CopyNGUI();
			uiObjectives.Add(obj);
			obj.name = objective["Display Name"];

			// The counted amount comes from the quest's tracking by objective ID. The required
			// amount is at least 1.
			int objAmountCounted = quest.objectivesAmount[objective.ID].Int();
			int objAmountRequired = Mathf.Max(1, objective["Amount"].Int());

			// The row text is the display name, plus a new line and the description when a
			// description is set.
			obj.FindRecursive("ObjectiveText").SetText(string.Format("{0}{1}", objective["Display Name"], !string.IsNullOrEmpty(objective["Desc"]) ? "\n" + objective["Desc"] : string.Empty));

			// The action button carries the quest and the objective for OnClickedDoObjective. The
			// info button starts hidden and is shown only for a Collect Item objective that lacks
			// items.
			var buttonObmelia = obj.FindRecursive("DoObjectiveButton").GetComponent<ObmeliaBtn>();
			var infoObmelia = obj.FindRecursive("ItemInfoBtn").GetComponent<ObmeliaBtn>();
			infoObmelia.SetActive(false);
			buttonObmelia.data = quest;
			buttonObmelia.data2 = objective;
			buttonObmelia.OnClickCallback = OnClickedDoObjective;

			// The button text changes to "In Progress" only for objectives that are unlocked and
			// not yet complete, and the check depends on the objective type.
			if (hasPrereqForObjective && !isComplete)
			{
				switch (objective["Objective"])
				{
					case "Build Building":
						if (!string.IsNullOrEmpty(objective["Building"]))
						{
							// Matches a concession with the objective's building ID that is still
							// under construction. Null entries and entries without data are
							// skipped.
							ConcessionData underConstructionBuilding = MainControlScript.Instance.concessionDatas.FirstOrDefault(entry =>
									entry != null && entry.data != null && entry.data.ID == objective["Building"] && entry.underConstruction);
							if (underConstructionBuilding != null)
							{
								buttonObmelia.transform.FindRecursive("Text").SetText("In Progress");
							}
						}
						break;

					case "Complete Task":
						// A set Character wins. Otherwise the first character whose task list
						// contains the task is used. The label changes only when that character's
						// current task ID equals the objective's Task field.
						if (!string.IsNullOrEmpty(objective["Task"]) || !string.IsNullOrEmpty(objective["Character"]))
						{
							ddCharacter ddChar = null;
							if (!string.IsNullOrEmpty(objective["Character"]))
							{
								ddChar = MainControlScript.parkSceneController.ddCharacters.Where(entry => entry.data.ID == objective["Character"]).FirstOrDefault();
							}
							else if (!string.IsNullOrEmpty(objective["Task"]))
							{
									ddChar = MainControlScript.parkSceneController.ddCharacters.Select(entry => new { entry, tasks = TasksMenuScript.GetTasks(entry.data.ID, false) })
									.Where(a => a.tasks != null && a.tasks.Exists(taskEntry => taskEntry.ID == objective["Task"]))
									.Select(a => a.entry)
									.FirstOrDefault();
							}

							if (ddChar)
							{
								TaskData charTask = ddChar.GetCurrentTask();
								if (charTask != null)
								{
									if (charTask.data.ID == objective["Task"])
									{
										buttonObmelia.transform.FindRecursive("Text").SetText("In Progress");
									}
								}
							}
						}
						break;

					// Shows "In Progress" when the building chosen by GetBuildingFromObjective is
					// built but not yet ready to collect.
					case "Collect From Building":
						var building = GetBuildingFromObjective(objective);
						if (building != null && !building.underConstruction)
						{
							var concessionScript = building.sceneObject.GetComponent<ConcessionScript>();
							if (concessionScript && !concessionScript.readyToCollect)
							{
								buttonObmelia.transform.FindRecursive("Text").SetText("In Progress");
							}
						}
						break;

					// With a specific expansion ID, only that expansion's finish time is checked.
					// With no ID, any expansion whose construction finishes later than
					// InternetChecker.dateTimeNow marks the objective in progress.
					case "Clear Land Expansion":
						ExpansionScript[] allExpansions = LayoutScript.Ref.ParentOfAllPlaceableObjects.GetComponentsInChildren<ExpansionScript>(true);
						if (!string.IsNullOrEmpty(objective["Land Expansion"]))
						{
							foreach (var ex in allExpansions)
							{
								if (ex.data.ID == objective["Land Expansion"])
								{
									if (ex.constructionFinishTime != null && ex.constructionFinishTime.Value > InternetChecker.dateTimeNow)
									{
										buttonObmelia.transform.FindRecursive("Text").SetText("In Progress");
									}
									break;
								}
							}
						}
						else
						{
							foreach (var ex in allExpansions)
							{
								if (ex.constructionFinishTime != null && ex.constructionFinishTime.Value > InternetChecker.dateTimeNow)
								{
									buttonObmelia.transform.FindRecursive("Text").SetText("In Progress");
									break;
								}
							}
						}
						break;						
				}				
			}

			// A counter appears when the objective has an Amount, or when it is a Collect Item
			// objective. Collect Item shows inventory capped at the requirement: 7 held with 5
			// required shows 5/5. All other types show the tracked count.
			bool incrementableItemObjective = !string.IsNullOrEmpty(objective["Amount"]) || objective["Objective"] == "Collect Item";
			if (incrementableItemObjective)
			{
				int invAmount = 0;
				int currentAmount = 0;
				switch (objective["Objective"])
				{
					case "Collect Item":
						invAmount = Inventory.GetItemQuantity(objective["Item"]);
						currentAmount = Mathf.Min(invAmount, objAmountRequired);
						break;

					default:
						currentAmount = objAmountCounted;
						break;							
				}

				// Collect Item rows say SUBMIT. With enough items the button hands them in;
				// otherwise the button is swapped for an item-info button that opens
				// ItemLocateMenu.
				if (objective["Objective"] == "Collect Item")
				{
					buttonObmelia.transform.FindRecursive("Text").SetText("SUBMIT");
					if (invAmount >= Mathf.Max(1, objective["Amount"].Int()))
					{
						buttonObmelia.OnClickCallback = OnClickedSubmitItemForObjective;
					}
					else
					{
						buttonObmelia.SetActive(false);
						infoObmelia.SetActive(true);

						ViewableItem objectiveItem = GenericEditor.GetItem(objective["Item"]);
						infoObmelia.transform.FindRecursive("ItemIcon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(objectiveItem), true);
						ToolHelper.SetRarityIcon(infoObmelia.transform.FindRecursive("RarityCircle"), objectiveItem);

						infoObmelia.OnClickCallback = delegate (ObmeliaBtn bttn)
						{	
							// Escape-to-close is turned off while ItemLocateMenu is on top. Its
							// first callback restores the default, and its second closes this
							// menu.
							closeOnGetEscapeKeyUp = false;
							ItemLocateMenu.Ref.metricData_Buy_Item = questDisplayed.data["Display Name"];
							ItemLocateMenu.Ref.OpenMenu(objectiveItem, "Quest", questDisplayed.data["Display Name"], () => { this.InvokeOBMELIA(0, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault); }, () => { CloseButton(); return null; });
						};
					}
				}

				obj.FindRecursive("ItemQuantity").SetText((currentAmount) + "/" + (objAmountRequired));
			}
			else
			{
				obj.FindRecursive("ItemQuantity").SetActive(false);
			}

			// The row counts as unlocked when the objective is complete or its prerequisites are
			// done. The completed marker is set separately from this.
			var locked = obj.FindRecursive("Locked");
			var unlocked = obj.FindRecursive("Unlocked");
			var complete = obj.FindRecursive("Completed");
			var incomplete = obj.FindRecursive("Incomplete");

			if (isComplete || hasPrereqForObjective)
			{
				locked.SetActive(false);
				unlocked.SetActive(true);
			}
			else
			{
				locked.SetActive(true);
				unlocked.SetActive(false);
			}

			if (isComplete)
			{
				complete.SetActive(true);
				incomplete.SetActive(false);
			}
			else
			{
				complete.SetActive(false);
				incomplete.SetActive(true);
			}
		}

		ObjectiveTemplate.SetActive(false);

		// reposition the grid
		ObjectiveTemplate.transform.parent.GetComponent<UIGrid>().Reposition();

		// Asks the objectives drag panel to recompute its clipping for the new row count.
		dragPanelObjectives.repositionClipping = true;
	}

	/// <summary>
	/// Chooses one concession for the objective's Building ID. A ready-to-collect one wins at once
	/// and ends the loop. Otherwise a built one beats one under construction, an earlier
	/// construction finish wins between two under construction, and an earlier nextCollectTime wins
	/// between two built ones. Returns null when nothing matches.
	/// </summary>
	public ConcessionData GetBuildingFromObjective(ViewableItem objective)
	{
		ConcessionData buildingData = null;
		ConcessionScript concessionScript = null;
		foreach (var cd in MainControlScript.Instance.concessionDatas)
		{
			if (cd.data.ID != objective["Building"])
				continue;

			var buildingEntry = cd.sceneObject.GetComponent<ConcessionScript>();
			// A candidate is only compared when something is already picked and the candidate is
			// not ready. A ready candidate always replaces the current pick.
			if (buildingData != null && !buildingEntry.readyToCollect)
			{
				if (buildingData.underConstruction && cd.underConstruction && buildingData.constructionFinishTime.time < cd.constructionFinishTime.time)
					continue;

				if (!buildingData.underConstruction && !cd.underConstruction && concessionScript.nextCollectTime != null && buildingEntry.nextCollectTime != null && concessionScript.nextCollectTime.time < buildingEntry.nextCollectTime.time)
					continue;

				if (cd.underConstruction && !buildingData.underConstruction)
					continue;				
			}

			buildingData = cd;
			concessionScript = buildingEntry;
			if (buildingEntry.readyToCollect)
				break;			
		}

		return buildingData;
	}

	/// <summary>
	/// Runs on GameUtil.surrogateMono rather than this component, so the coroutine keeps going
	/// after CloseButton hides this menu's objects.
	/// </summary>
	void OnClickedDoObjective(ObmeliaBtn btn)
	{
		GameUtil.surrogateMono.StartCoroutine(OnClickedDoObjectiveCR(btn));
	}

	/// <summary>
	/// Closes the menu, then yields one frame at a time until QuestCompletedMenu has no open
	/// coroutine running and its queue is empty. This keeps navigation from clashing with a
	/// completion popup.
	/// </summary>
	IEnumerator CloseButtonAndWaitForQuestCompleteMenuToClose()
	{
		CloseButton();

		while(QuestCompletedMenu.Ref.running_TryOpenMenuCR || QuestCompletedMenu.completedQuestsQueue.Count > 0)
		{
			yield return 0;
		}
	}

	IEnumerator OnClickedDoObjectiveCR(ObmeliaBtn btn)
	{
		ViewableItem objective = btn.data2 as ViewableItem;
		// Local copy taken before CloseButton clears the questDisplayed field. Steps after the
		// close read this copy.
		var QuestDisplayed = questDisplayed;

		switch (objective["Objective"])
		{
			// If a matching building is under construction, the camera pans to it and its
			// construction menu opens. Otherwise the store opens at that building.
			case "Build Building":
				if (!string.IsNullOrEmpty(objective["Building"]))
				{
					yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

					// construction
					ConcessionData underConstructionBuilding = MainControlScript.Instance.concessionDatas.FirstOrDefault(entry => entry.data.ID == objective["Building"] && entry.underConstruction);
					if (underConstructionBuilding != null)
					{
						MainControlScript.Instance.camLookHere(underConstructionBuilding.sceneObject.transform.position, true, true, 1);
						
						yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

						MainControlScript.parkSceneController.BUgMenu.OpenMenu(underConstructionBuilding);
					}
					else
					{
						// nothing to construct, show building stage...
						MainControlScript.parkSceneController.StoreMenu.OpenMenu(objective["Building"]);
					}
				}
				break;

			case "Build Decoration":
				if (!string.IsNullOrEmpty(objective["Decoration"]))
				{
					yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

					MainControlScript.parkSceneController.StoreMenu.OpenMenu(objective["Decoration"]);
				}
				break;

			// Finds the character the same way the row label does. After closing, the camera pans
			// only when the character's model is active. An in-progress task opens
			// TaskInProgressMenu. With no current task, an unowned character (inventory quantity 0
			// or less) opens the unlock menu, and an owned one opens TaskMenu aimed at the
			// objective's Task.
			case "Complete Task":
				if (!string.IsNullOrEmpty(objective["Task"]) || !string.IsNullOrEmpty(objective["Character"]))
				{
					ddCharacter ddChar = null;
					if (!string.IsNullOrEmpty(objective["Character"]))
					{
						ddChar = MainControlScript.parkSceneController.ddCharacters.Where(entry => entry.data.ID == objective["Character"]).FirstOrDefault();
					}
					else if (!string.IsNullOrEmpty(objective["Task"]))
					{
						ddChar = MainControlScript.parkSceneController.ddCharacters.Select(entry => new { entry, tasks = TasksMenuScript.GetTasks(entry.data.ID, false) })
							.Where(a => a.tasks != null && a.tasks.Exists(taskEntry => taskEntry.ID == objective["Task"]))
							.Select(a => a.entry)
							.FirstOrDefault();
					}

					if (ddChar)
					{
						yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

						TaskData charTask = ddChar.GetCurrentTask();

						if(ddChar.modelActive)
						{
							MainControlScript.Instance.camLookHere(ddChar.transform.position, true, true, 1);
							yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
						}
						
						if (charTask != null)
						{
							if (charTask.inProgress)
							{
								TaskInProgressMenu.Ref.OpenMenu(ddChar);
							}
						}
						else
						{
							if (Inventory.GetItemQuantity(ddChar.data.ID) <= 0)
							{
								MainControlScript.parkSceneController.CharUnlockMenu.OpenMenu(ddChar);
							}
							else
							{
								MainControlScript.parkSceneController.TaskMenu.OpenMenu(ddChar, "Quest", QuestDisplayed.data["Display Name"], objective["Task"]);
							}
						}
					}
					// might be a temporary task from a temp building, which will also need a temp character...
					// clicking on this task (as well as this character) should navigation to the building, where clicking on the temp task should
					// open the task menu for the task that matches the objective["Task"] pointer...
					else
					{
						// No character in the scene matched. This branch looks for the building
						// whose Character field fits instead: first via the temp-task group named
						// after the objective ID, then the objective's Character, then a
						// building's task group containing the Task pointer.
						var tempTasks = GenericEditor.GetGroup("Group_TempTasks_" + objective.ID);
						ViewableItem tempTaskFirstOrDefault = null;
						if (tempTasks != null)
						{
							tempTaskFirstOrDefault = tempTasks.FirstOrDefault();
						}

						// first look for building with a matching character
						// second look for building with a matching task
						var building = GenericEditor.GetGroup("Group_Buildings").FirstOrDefault(
							a => 
                            {

                                // Buildings without a Character never match.
                                if ( string.IsNullOrEmpty(a["Character"]) )
                                    return false;

                                // does the building have a channged character?
								if (tempTaskFirstOrDefault != null && tempTaskFirstOrDefault["Character"] == a["Character"])
								    return true;
						
								// just matching objective character?
								if (!string.IsNullOrEmpty(objective["Character"]) )
								{
									if( objective["Character"] == a["Character"])
									    return true;
								}
								// try matching task now...
								else if (!string.IsNullOrEmpty(objective["Task"]))
								{
									// is just matching objective task?
									var tasks = GenericEditor.GetGroup("Group_Tasks_" + a["Character"]);
									if (tasks != null)
									{
										if (tasks.Any(b => b["Pointer"] == objective["Task"]))
										    return true;
									}
								}

                                return false;
							}
						);
						
						// A building under construction gets the camera pan and construction menu;
						// otherwise the store opens at the building. If no building matches,
						// nothing happens and the menu stays open.
						if (building)
						{
							yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

							ConcessionData underConstructionBuilding = MainControlScript.Instance.concessionDatas.FirstOrDefault(entry => entry.data.ID == building.ID && entry.underConstruction);
							if (underConstructionBuilding != null)
							{
								MainControlScript.Instance.camLookHere(underConstructionBuilding.sceneObject.transform.position, true, true, 1);
								
								yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

								MainControlScript.parkSceneController.BUgMenu.OpenMenu(underConstructionBuilding);
							}
							else
							{
								// nothing to construct, show building stage...
								MainControlScript.parkSceneController.StoreMenu.OpenMenu(building.ID);
							}
						}
					}
				}
				break;

			// This case does not close the menu first. ItemLocateMenu opens on top, and its last
			// callback returns the close-and-wait enumerator.
			case "Collect Item":
				if (!string.IsNullOrEmpty(objective["Item"]))
				{
					ViewableItem item = GenericEditor.GetItem(objective["Item"]);

					closeOnGetEscapeKeyUp = false;
					ItemLocateMenu.Ref.metricData_Buy_Item = questDisplayed.data["Display Name"];
					ItemLocateMenu.Ref.OpenMenu(item, "Quest", QuestDisplayed.data["Display Name"], () => { this.InvokeOBMELIA(0, () => closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault); }, () => CloseButtonAndWaitForQuestCompleteMenuToClose());
				}
				break;

			// After the camera pans, a building under construction opens its construction menu,
			// and a built one that is not ready opens its concession menu. A ready building gets
			// only the pan. With no match, the store opens at the building ID.
			case "Collect From Building":
				if (!string.IsNullOrEmpty(objective["Building"]))
				{
					yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

					var building = GetBuildingFromObjective(objective);
					if (building != null)
					{
						MainControlScript.Instance.camLookHere(building.sceneObject.transform.position, true, true, 1);

						yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

						var concessionScript = building.sceneObject.GetComponent<ConcessionScript>();
						if (building.underConstruction)
						{
							MainControlScript.parkSceneController.BUgMenu.OpenMenu(building);
						}
						else if (!concessionScript.readyToCollect)
						{
							MainControlScript.parkSceneController.ConcessionMenu.OpenMenu(building);
						}
					}
					else
					{
						// nothing to construct, show building stage...
						MainControlScript.parkSceneController.StoreMenu.OpenMenu(objective["Building"]);
					}
				}
				break;

			// Uses the first concession with the building ID. Once construction is confirmed, it
			// opens the mini game whose "Mini Game Type" equals the building's "Building Type".
			case "Bag Mini Game Animal":
				if (!string.IsNullOrEmpty(objective["Building"]))
				{
					yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

					var building = MainControlScript.Instance.concessionDatas.FirstOrDefault(entry => entry.data.ID == objective["Building"]);
					if (building != null)
					{

						MainControlScript.Instance.camLookHere(building.sceneObject.transform.position, true, true, 1);

						yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

						var concessionScript = building.sceneObject.GetComponent<ConcessionScript>();
						if (building.underConstruction)
						{
							MainControlScript.parkSceneController.BUgMenu.OpenMenu(building);
						}
						else if (!concessionScript.waitingForConstructionFinishConfirm)
						{
							var miniGames = GenericEditor.GetGroup("Group_MiniGames");
							var miniGameData = miniGames.Where(entry => entry["Mini Game Type"] == building.data["Building Type"]).FirstOrDefault();
							LoadMiniGameMenu.Ref.OpenMenu(miniGameData);
						}
					}
					else
					{
						// nothing to construct, show building stage...
						MainControlScript.parkSceneController.StoreMenu.OpenMenu(objective["Building"]);
					}
				}
				break;

			case "Use Duck Call":
				if (!string.IsNullOrEmpty(objective["Duck Call"]))
				{
					yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

					// check if they have any in inventory
					var invCount = Inventory.GetItemQuantity(objective["Duck Call"]);
					var amntDone = 0;
					if (questDisplayed && questDisplayed.objectivesAmount != null)
					{
						// use the quest specific tracking of "completed" objectives
						amntDone = questDisplayed.objectivesAmount[objective.ID].Int();
					}

					// Example with Amount 5: holding 2 gives Max(1, 3) = 3, and 2 < 3 opens
					// crafting. Holding 3 gives Max(1, 2) = 2, which sends the player to the Duck
					// Hunting building instead.
					if (invCount < Mathf.Max(1, objective["Amount"].Int() - invCount))
					{
						// no ducks in inventory, open crafting with button pointed at the duck call recipe
						ConcessionScript building = ConcessionScript.buildingsOfEachType["Duck Call Factory"];
						MainControlScript.Instance.camLookHere(building.transform.position, true, true, 1);

						yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

						CraftingMenu.Ref.OpenMenu(building.data.Properties, objective["Duck Call"]);
					}
					else
					{
						// Picks the first concession of type Duck Hunting. If none is placed, the
						// store opens at the first building definition of that type.
						var building = MainControlScript.Instance.concessionDatas.FirstOrDefault(entry => entry.data["Building Type"] == "Duck Hunting");
						if (building != null)
						{
							MainControlScript.Instance.camLookHere(building.sceneObject.transform.position, true, true, 1);

							yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

							var concessionScript = building.sceneObject.GetComponent<ConcessionScript>();
							if (building.underConstruction)
							{
								MainControlScript.parkSceneController.BUgMenu.OpenMenu(building);
							}
							else if (!concessionScript.waitingForConstructionFinishConfirm)
							{
								var miniGames = GenericEditor.GetGroup("Group_MiniGames");
								var miniGameData = miniGames.Where(entry => entry["Mini Game Type"] == building.data["Building Type"]).FirstOrDefault();
								LoadMiniGameMenu.Ref.OpenMenu(miniGameData);
							}
						}
						else
						{
							ViewableItem buildingData = GenericEditor.GetGroup("Group_Buildings").FirstOrDefault(entry => entry["Building Type"] == "Duck Hunting");
							MainControlScript.parkSceneController.StoreMenu.OpenMenu(buildingData.ID);
						}
					}
				}
				break;

			// A missing recipe is logged, and the case ends before the menu is closed, so nothing
			// changes on screen.
			case "Consume Recipe":
				ViewableItem recipeItem = GenericEditor.GetItem(objective["Recipe"]);
				if (recipeItem == null)
				{
					Debug.LogError("Objective is missing a valid recipe entry: " + objective);
					break;
				}

				yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

				// Finds a building whose type matches the recipe's "Recipe Type" and opens
				// crafting at that recipe. If none is placed, the store opens at a building
				// definition of that type.
				var building2 = MainControlScript.Instance.concessionDatas.FirstOrDefault(entry => entry.data["Building Type"] == recipeItem["Recipe Type"]);
				if (building2 != null)
				{
					MainControlScript.Instance.camLookHere(building2.sceneObject.transform.position, true, true, 1);

					yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

					var concessionScript = building2.sceneObject.GetComponent<ConcessionScript>();
					if (building2.underConstruction)
					{
						MainControlScript.parkSceneController.BUgMenu.OpenMenu(building2);
					}
					else if (!concessionScript.waitingForConstructionFinishConfirm)
					{
						CraftingMenu.Ref.OpenMenu(building2.data.Properties, objective["Recipe"]);
					}
				}
				else
				{
					ViewableItem buildingData = GenericEditor.GetGroup("Group_Buildings").FirstOrDefault(entry => entry["Building Type"] == recipeItem["Recipe Type"]);
					MainControlScript.parkSceneController.StoreMenu.OpenMenu(buildingData.ID);
				}
				break;

			// A character present in the scene gets a camera pan, and the unlock menu opens only
			// if it is not yet owned. Otherwise the store opens at the building definition that
			// lists this character.
			case "Unlock Character":
				ddCharacter character = MainControlScript.parkSceneController.ddCharacters.FirstOrDefault(entry => entry.data.ID == objective["Character"]);
				if (character != default(ddCharacter))
				{
					yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

					MainControlScript.Instance.camLookHere(character.transform.position, true, true, 1);
					yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

					if (Inventory.GetItemQuantity(character.data.ID) <= 0)
					{
						MainControlScript.parkSceneController.CharUnlockMenu.OpenMenu(character);
					}
				}
				else
				{
					var allBuildings = GenericEditor.GetGroup("Group_Buildings");
					var building = allBuildings.FirstOrDefault(entry => entry["Character"] == objective["Character"]);
					if (building != null)
					{
						yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

						ParkSceneScript.m.StoreMenu.OpenMenu(building.ID);
					}
				}
				break;

			// With a matching expansion, the menu closes, the camera pans to it and it is
			// selected. Otherwise nothing happens.
			case "Clear Land Expansion":
				ExpansionScript expansion = ExpansionScript.GetExpansion(objective["Land Expansion"]);
				if (expansion != null)
				{
					yield return GameUtil.surrogateMono.StartCoroutine(CloseButtonAndWaitForQuestCompleteMenuToClose());

					MainControlScript.Instance.camLookHere(expansion.transform.position, true, true, 1);
					yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

					expansion.SelectExpansion();
				}				
				break;
		}
	}

	/// <summary>
	/// Hands in exactly the required amount, even if more is held. Example: Amount 3 with 5 held
	/// leaves 2. The icons are refreshed whether or not the hand-in happened.
	/// </summary>
	void OnClickedSubmitItemForObjective(ObmeliaBtn btn)
	{
		Quest quest = btn.data as Quest;
		ViewableItem objective = btn.data2 as ViewableItem;

		string handInItemID = objective["Item"];
		int inInventoryAmount = Inventory.GetItemQuantity(handInItemID);
		int requiredForObjective = Mathf.Max(1, objective["Amount"].Int());

		if (inInventoryAmount >= requiredForObjective)
		{
			// The inventory is reduced before the quest is incremented; a failed increment
			// returns the items and logs a warning.
			Inventory.IncrementItemQuantity(handInItemID, -requiredForObjective);

			if (!quest.TryIncrementObjective(objective, requiredForObjective))
			{
				// this might happen since the button is available for multiple frames before it hides, and the player may stupidly
				//	tap submit as fast as they can...
				Debug.LogWarning("Possible error for OnClickedSubmitItemForObjective quest = " + quest.name);
				Inventory.IncrementItemQuantity(handInItemID, requiredForObjective);
			}

			// Asks QuestManager to re-evaluate quests after the hand-in, which can fire the
			// completion and objective events handled above.
			QuestManager.RefreshQuests(true);
		}

		RefreshQuestIconItems();
	}

	/// <summary>
	/// Called each time SetQuestsVisible shows the strip. The result goes to onExtAdSuccessEvent.
	/// </summary>
	void ShowQuestButtonAds()
	{
		RGPluginsLogs.Log("Show Ads On QuestButton !!");   
		AdsManager.ShowInterstitialsAd(AdsManager.QUEST_BUTTON_PLACEMENT, onExtAdSuccessEvent);
    }

    /// <summary>
    /// Only logs the outcome. Success includes currency name and amount; failure logs placement,
    /// SDK and ad type only.
    /// </summary>
    void onExtAdSuccessEvent(RGAdWaterfall.RGAdMediationResult result){
        if(result.IsSuccess){
            string msg = "RGAdMediationPlugin : Success : Placement : " + result.Placement + " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString() + " CurrencyName : " +result.CurrencyName + " Amount : " + result.RewardAmount;
            RGPluginsLogs.Log(msg); 
        }else{
            string msg = "RGAdMediationPlugin : Failure : Placement : " + result.Placement + " SDK : " + result.SDKEnum.ToString() + " AdType : " + result.SDKAdType.ToString();
            RGPluginsLogs.Log(msg); 
        }
    }

	#endregion // Objective List
}
