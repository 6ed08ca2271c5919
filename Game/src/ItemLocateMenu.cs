/*
 * Shows a popup for one item that lists the places the item can come from, lets the player buy
 * copies of it, and can move the camera to a chosen place and open that place's menu. OpenMenu
 * clears old rows and stores the metric strings and the callback. Popup.Open then fills the
 * purchase panel and builds one row per drop location through SetupItem, sorted using the
 * CanPlayerGetToLocation results. A row's button stores locationToFindItem and closes the popup
 * with the answer "LocateItem". The close handler then starts GoToItemLocation on a surrogate
 * MonoBehaviour, which moves the camera and opens the matching menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemLocateMenu : MenuScript
{
	/// <summary>
	/// Instance set in Awake; any later instance destroys itself, so this stays the first one
	/// created.
	/// </summary>
	public static ItemLocateMenu Ref;
	internal UIDraggablePanel ScrollParent;
	/// <summary>
	/// Reset to empty when the popup closes without locating, and again after GoToItemLocation
	/// finishes.
	/// </summary>
	internal string metricData_Task_Go;
	internal string metricData_Buy_Item;

	/// <summary>
	/// Passed to the task menu when a Task location is opened, then cleared together with
	/// metricData_Task_Go.
	/// </summary>
	private string metricData_Task_Go_Parameter;
	private string metricData_Task_Go_Param_1;

	private Transform purchaseUi;
	private Transform currencyIcon;
	private UILabel costLabel;
	private UILabel quantityLabel;

	private Transform template;

	/// <summary>
	/// Assigned inside the popup open callback; SetPurchaseQuantity and PurchaseItem read it for
	/// icon, cost and purchase.
	/// </summary>
	private ViewableItem itemToBeLocated;
	/// <summary>
	/// Set by a row's button just before the popup closes, and read by GoToItemLocation afterwards.
	/// </summary>
	private ViewableItem locationToFindItem;
	/// <summary>
	/// Rows made by SetupItem; destroyed both when the menu opens and when it closes, so old rows
	/// never pile up.
	/// </summary>
	internal List<GameObject> uiItems = new List<GameObject>();

	/// <summary>
	/// Captured once in Awake so every opening puts the scroll list back at its starting position.
	/// </summary>
	private Vector3 ScrollParentOrigPos;

	/// <summary>
	/// Optional; its enumerator is run to the end before the camera moves.
	/// </summary>
	private Func<IEnumerator> onGoToItemLocationCallback;

	/// <summary>
	/// How many to buy
	/// </summary>
	private int purchaseQuantity;

	/// <summary>
	/// Decides by the location's Tag whether the player can reach it now; any tag not listed keeps
	/// the default of true. For Building, owning one or reaching its "Level Unlocked" is enough: at
	/// level 7 with a value of 5, the result is true even with none owned.
	/// </summary>
	public static bool CanPlayerGetToLocation(ViewableItem locationWhereItemCanBe)
	{
		bool unlocked = true;

		switch (locationWhereItemCanBe["Tag"])
		{
			case "Task":
				unlocked = TasksMenuScript.CanPlayerDoTask(locationWhereItemCanBe, false, null, null);
				break;
			case "Quest":
				unlocked = QuestManager.GetQuests(QuestState.active, entry => entry.questID == locationWhereItemCanBe.ID).Any();
				break;
			case "Building":
				unlocked = Inventory.GetItemQuantity(locationWhereItemCanBe.ID) > 0;
				if (!unlocked) unlocked = MainControlScript.Instance.PlayerLevel >= locationWhereItemCanBe["Level Unlocked"].Int();
				break;
			case "MiniGame":
				List<ViewableItem> buildings = GenericEditor.GetGroup("Group_Buildings");
				// The mini game counts as reachable through the building whose "Building Type"
				// equals the mini game's "Mini Game Type"; with no such building the result is
				// false.
				ViewableItem miniGamesBuilding = buildings.FirstOrDefault(entry => entry["Building Type"] == locationWhereItemCanBe["Mini Game Type"]);
				if (miniGamesBuilding != null)
				{
					unlocked = Inventory.GetItemQuantity(miniGamesBuilding.ID) > 0;
					if (!unlocked) unlocked = MainControlScript.Instance.PlayerLevel >= miniGamesBuilding["Level Unlocked"].Int();
				}
				else
				{
					unlocked = false;
				}
				break;
			case "Rewards Box":
				List<ViewableItem> depotBuildings = GenericEditor.GetGroup("Group_Buildings");
				ViewableItem depotBuilding = depotBuildings.FirstOrDefault(entry => entry["Building Type"] == "Rewards Depot");
				if (depotBuilding != null)
				{
					unlocked = Inventory.GetItemQuantity(depotBuilding.ID) > 0;
					if (!unlocked) unlocked = MainControlScript.Instance.PlayerLevel >= depotBuilding["Level Unlocked"].Int();
				}
				else
				{
					unlocked = false;
				}
				break;
			case "Event Reward":
				// Reachable only while some active event's reward group contains this location.
				if (!EventManager.m.events.Any(a => a.active && a.group_EventRewards.Contains(locationWhereItemCanBe)))
				{
					unlocked = false;
				}
				break;
			case "Micro Event":
				MicroEventData microEvent = MicroEventManager.m.microEvents.FirstOrDefault(a => a == locationWhereItemCanBe);
				// A cheat-activated event also counts as locked while the cheats UI exists.
				if (!microEvent || !microEvent.canActivate || (CheatsUI.m && microEvent.cheatedSetActive)) // must be in a state where activating it would make sense and work
				{
					unlocked = false;
				}
				break;
		}

		return unlocked;
	}

	private void Awake()
	{
		if (Ref != null) { Destroy(gameObject); return; }

		Ref = this;
		purchaseUi = this.transform.FindRecursive("PurchaseItem");
		currencyIcon = this.transform.FindRecursive("CurrencyIcon");
		costLabel = this.transform.FindRecursive("Cost").label();
		quantityLabel = this.transform.FindRecursive("Quantity").label();

		template = this.transform.FindRecursive("ItemTemplate");
		// The hidden template is copied by SetupItem for each row, and each copy is activated.
		template.SetActive(false);

		ScrollParent = this.transform.FindRecursive("ScrollParent").GetComponent<UIDraggablePanel>();
		ScrollParentOrigPos = ScrollParent.transform.localPosition;
	}

	protected override void Start()
	{
		base.Start();
	}
	public override void CloseButton()
	{
		Popup.Close();
	}

	public void MinusButton()
	{
		SetPurchaseQuantity(purchaseQuantity - 1);
	}

	public void PlusButton()
	{
		SetPurchaseQuantity(purchaseQuantity + 1);
	}

	public void SetPurchaseQuantity(int amount)
	{
		// Keeps the amount between 1 and 50: Minus at 1 gives 0, which is clamped back to 1. The
		// cost label is recomputed for the clamped amount.
		purchaseQuantity = Mathf.Clamp(amount, 1, 50);

		quantityLabel.SetText(purchaseQuantity);
		costLabel.SetText(ToolHelper.GetItemCost(itemToBeLocated, purchaseQuantity));
	}

	public void PurchaseItem()
	{
		// This menu is hidden and escape-closing is turned off while the confirm dialog is up. The
		// callback restores the default after a zero-delay invoke, shows this menu again and
		// closes it if something was bought.
		HideMenu();
		closeOnGetEscapeKeyUp = false;

		PurchaseConfirmMenu.Ref.OpenMenu(itemToBeLocated.Properties,
			didBuy => { this.InvokeOBMELIA(0f, () => { closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault; }); UnHideMenu(); if (didBuy) { CloseButton(); } },
			purchaseQuantity, true);
	}

	public void OpenMenu(ViewableItem ItemToBeLocated, string metricData_Task_Go_Parameter = null, string metricData_Task_Go_Param_1 = null, Action OnCloseCallback = null, Func<IEnumerator> OnGoToItemLocationCallback = null)
	{
		// When this flag is set, the method returns without clearing rows or opening the popup.
		if (doNotActivateMenuRootOnOpen)
		{
			return;
		}
		//clear just in case menu is being clsoed
		foreach (var i in uiItems)
		{
			Destroy(i);
		}
		uiItems.Clear();


		// Stored before the popup opens so that the close handler and GoToItemLocation can read
		// them later.
		this.metricData_Task_Go_Parameter = metricData_Task_Go_Parameter;
		this.metricData_Task_Go_Param_1 = metricData_Task_Go_Param_1;
		this.onGoToItemLocationCallback = OnGoToItemLocationCallback;

		Popup.Open("ItemLocateMenu",
		obj =>
		{
			this.OpenMenu();
			// Must be assigned before SetPurchaseQuantity(1) below, which reads it to compute the
			// cost.
			this.itemToBeLocated = ItemToBeLocated;

			purchaseUi.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(itemToBeLocated), true);

			MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(itemToBeLocated);

			currencyIcon.SetIconKeepSizePreserveRatio(ToolHelper.GetCurrencyIconNameFromCurrencyType(currencyType, true), true);

			SetPurchaseQuantity(1);

			ScrollParent.transform.localPosition = ScrollParentOrigPos;
			ScrollParent.GetComponent<UIDraggablePanel>().repositionClipping = true;

			// For example, "Sword" with Rarity "Rare" gives "Sword (Rare)", and an empty rarity
			// gives just "Sword".
			obj.FindRecursive("TitleText").SetText(string.Format("{0}{1}",
				this.itemToBeLocated["Display Name"],
				!string.IsNullOrEmpty(this.itemToBeLocated["Rarity"]) ? string.Format(" ({0})", this.itemToBeLocated["Rarity"]) : string.Empty));

			List<ViewableItem> locationsItemCanBeDropped = Rewards.GetLocationsItemCanBeDropped(itemToBeLocated.ID);
			// A null list means no rows are built; the purchase panel still shows.
			if (locationsItemCanBeDropped != null)
			{
				// The unlock state is computed once per distinct location, so the sort comparator
				// only looks values up. A duplicate location reuses its first result.
				Dictionary<ViewableItem, bool> locationsUnlockState = new Dictionary<ViewableItem, bool>(locationsItemCanBeDropped.Count);
				foreach (var loc in locationsItemCanBeDropped)
				{
					if (!locationsUnlockState.ContainsKey(loc))
					{
						locationsUnlockState.Add(loc, CanPlayerGetToLocation(loc));
					}
				}

				// Order: reachable places first, then Task, Quest, Building, MiniGame, then any
				// other tag, then display name. For example, a locked Task sorts after an unlocked
				// Building.
				locationsItemCanBeDropped.Sort((x, y) =>
				{
					bool xUnlock = locationsUnlockState[x];
					bool yUnlock = locationsUnlockState[y];

					if (xUnlock && !yUnlock) return -1;
					else if (!xUnlock && yUnlock) return 1;

					string xTag = x["Tag"];
					string yTag = y["Tag"];

					if (xTag == "Task" && yTag != "Task")
					{
						return -1;
					}
					else if (xTag != "Task" && yTag == "Task")
					{
						return 1;
					}
					else if (xTag == "Quest" && yTag != "Quest")
					{
						return -1;
					}
					else if (xTag != "Quest" && yTag == "Quest")
					{
						return 1;
					}
					else if (xTag == "Building" && yTag != "Building")
					{
						return -1;
					}
					else if (xTag != "Building" && yTag == "Building")
					{
						return 1;
					}
					else if (xTag == "MiniGame" && yTag != "MiniGame")
					{
						return -1;
					}
					else if (xTag != "MiniGame" && yTag == "MiniGame")
					{
						return 1;
					}

					return string.Compare(x["Display Name"], y["Display Name"]);
				});
				foreach (var loc in locationsItemCanBeDropped)
				{
					// SetupItem returns null for kinds it hides, so only real rows are tracked.
					GameObject obj2 = SetupItem(loc, locationsUnlockState[loc]);
					if (obj2 != null)
					{
						uiItems.Add(obj2);
					}
				}

				// Asks the grid to lay out the new rows.
				template.parent.GetComponent<UIGrid>().repositionNow = true;
			}
		},
		obj =>
		{
			// This close handler runs however the popup closes; only the "LocateItem" answer, set
			// by a row button, leads to navigation.
			bool gotoLocation = false;
			switch (Popup.Answer)
			{
				case "LocateItem":
					gotoLocation = true;
					break;
			}

			if (OnCloseCallback != null)
			{
				OnCloseCallback();
			}

			if (gotoLocation)
			{
				// Runs on the surrogate because CloseButton below closes this popup. The metric
				// strings are kept for GoToItemLocation to use.
				GameUtil.surrogateMono.StartCoroutine(GoToItemLocation());
			}
			else
			{
				metricData_Task_Go = string.Empty;

				this.metricData_Task_Go_Parameter = string.Empty;
				this.metricData_Task_Go_Param_1 = string.Empty;
			}

			foreach (var i in uiItems)
			{
				Destroy(i);
			}
			uiItems.Clear();
			CloseButton();
		});
	}

	private IEnumerator GoToItemLocation()
	{
		IEnumerator waitFirst = null;
		if (onGoToItemLocationCallback != null)
		{
			waitFirst = onGoToItemLocationCallback();
		}

		if (waitFirst != null)
		{
			// Each step of the callback's enumerator takes one frame here, whatever value it
			// yields; a short wait follows it.
			while (waitFirst.MoveNext())
			{
				yield return 0;
			}
			yield return new WaitForSeconds(0.1f);
		}

		switch (locationToFindItem["Tag"])
		{
			case "Task":
				// Characters whose task list holds the location's ID, either directly or through a
				// task's "Pointer".
				List<ddCharacter> ddCharsThatHaveTask = MainControlScript.parkSceneController.ddCharacters.Select(entry =>
					new { entry, tasks = TasksMenuScript.GetTasks(entry.data.ID, false) }
				).Where(a => a.tasks != null && a.tasks.Any(taskEntry => taskEntry.ID == locationToFindItem.ID || taskEntry["Pointer"] == locationToFindItem.ID)).Select(a => a.entry).ToList();

				// Puts first a character whose own ID is held in the inventory, then one whose
				// model is active, then one not busy with a task; otherwise they tie at 0.
				ddCharsThatHaveTask.Sort((x, y) =>
				{
					//details we collect:
					//-- enabled
					//-- has any resource the task uses
					//-- task?

					bool xHasResource = Inventory.GetItemQuantity(x.data.ID) > 0;
					bool yHasResource = Inventory.GetItemQuantity(y.data.ID) > 0;

					if (xHasResource && !yHasResource) return -1;
					else if (!xHasResource && yHasResource) return 1;
					else if (x.modelActive && !y.modelActive) return -1;
					else if (!x.modelActive && y.modelActive) return 1;
					else
					{
						bool xTask = x.IsDoingTask();
						bool yTask = y.IsDoingTask();
						if (xTask && !yTask) return 1;
						else if (!xTask && yTask) return -1;
					}

					return 0;
				});
				if (ddCharsThatHaveTask.Count > 0)
				{
					ddCharacter ddChar = ddCharsThatHaveTask[0];

					var task = ddChar.GetCurrentTask();
					if (ddChar.modelActive)
					{
						MainControlScript.Instance.camLookHere(ddChar.transform.position, true, true, 1f);
						yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
					}
					// An existing task opens the progress menu only while it is in progress; with
					// no current task, the task menu opens with the metrics and the location ID.
					if (task != null)
					{
						if (task.inProgress)
						{
							TaskInProgressMenu.Ref.OpenMenu(ddChar);
						}
					}
					else
					{
						MainControlScript.parkSceneController.TaskMenu.OpenMenu(ddChar, metricData_Task_Go_Parameter, metricData_Task_Go_Param_1, locationToFindItem.ID);
					}
				}

				break;
			case "Quest":
				//find the quest
				Quest quest = null;
				Transform trans = null;
				// The quest is matched by ID, and its character's transform becomes the camera
				// target.
				foreach (Quest q in MainControlScript.Instance.quests)
				{
					if (q.questID == locationToFindItem.ID)
					{
						quest = q;
						trans = q.ddChar.transform;
						break;
					}
				}

				if (trans != null)
				{
					MainControlScript.Instance.camLookHere(trans.position, true, true, 1f);
					yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
				}
				// The quest view opens only for an accepted quest.
				if (quest != null && quest.GetState() == QuestState.accepted)
				{
					QuestMenu.Ref.ViewQuest(quest);
				}

				break;
			case "Rewards Box":
			case "MiniGame":
			case "Building":
				string locationID = locationToFindItem.ID;
				// MiniGame and Rewards Box are mapped to a building ID with the same lookup
				// CanPlayerGetToLocation uses.
				switch (locationToFindItem["Tag"])
				{
					case "MiniGame":
						List<ViewableItem> buildings = GenericEditor.GetGroup("Group_Buildings");
						ViewableItem miniGamesBuilding = buildings.FirstOrDefault(entry => entry["Building Type"] == locationToFindItem["Mini Game Type"]);
						locationID = miniGamesBuilding.ID;
						break;
					case "Rewards Box":
						List<ViewableItem> depotBuildings = GenericEditor.GetGroup("Group_Buildings");
						ViewableItem depotBuilding = depotBuildings.FirstOrDefault(entry => entry["Building Type"] == "Rewards Depot");
						locationID = depotBuilding.ID;
						break;
				}

				// If no building with this ID is built, the store opens at that building instead.
				bool built = MainControlScript.Instance.concessionDatas.Any(entry => entry.data.ID == locationID);
				if (built)
				{
					ConcessionData building = null;

					// Starts with the first placed instance, then prefers one that is finished or
					// ready to collect, and stops at the first ready one. For [under construction,
					// finished, ready], the finished one is picked and then the ready one.
					foreach (var ccsd in MainControlScript.Instance.concessionDatas)
					{
						if (ccsd.data.ID == locationID && ccsd.sceneObject != null)
						{
							if (building == null || ccsd.sceneObject.readyToCollect || !ccsd.underConstruction)
							{
								building = ccsd;
							}
							if (ccsd.sceneObject.readyToCollect)
							{
								break;
							}
						}
					}

					MainControlScript.Instance.camLookHere(building.sceneObject.transform.position, true, true, 1f);
					yield return GameUtil.surrogateMono.StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());

					// A building under construction opens its build menu; otherwise the menu
					// depends on the tag.
					if (building.underConstruction) MainControlScript.parkSceneController.BUgMenu.OpenMenu(building);
					else if (locationToFindItem["Tag"] == "Rewards Box") DepotBuildingMenu.Ref.OpenMenu();
					else if (locationToFindItem["Tag"] == "MiniGame") LoadMiniGameMenu.Ref.OpenMenu(locationToFindItem);
					else ParkSceneScript.m.ConcessionMenu.OpenMenu(building);
				}
				else
				{
					MainControlScript.parkSceneController.StoreMenu.OpenMenu(locationID);
				}
				break;
			default:
				break;
		}

		metricData_Task_Go = string.Empty;

		this.metricData_Task_Go_Parameter = string.Empty;
		this.metricData_Task_Go_Param_1 = string.Empty;

		yield break;
	}

	/// <summary>
	/// Builds one row, or returns null for Event Reward, Micro Event, a Rewards Box with no depot
	/// in the scene, and a Task that is neither a character task nor doable with the accepted
	/// quests' temporary tasks.
	/// </summary>
	private GameObject SetupItem(ViewableItem locationWhereItemCanBe, bool unlocked)
	{
		string str = locationWhereItemCanBe["Display Name"];
		switch (locationWhereItemCanBe["Tag"])
		{
			case "Event Reward":
			case "Micro Event":
				return null;
			case "Building":
				// For example, "Bakery" becomes "Collect from Bakery".
				str = "Collect from " + str;
				break;
			case "MiniGame":
				str = "Play " + str;
				break;
			case "Rewards Box":
				if (!ConcessionScript.buildingsOfEachType.ContainsKey("Rewards Depot") ||
				    ConcessionScript.buildingsOfEachType["Rewards Depot"] == null)
				{
					return null;
				}

				str = "Open " + str;
				break;
			case "Task":
				if (!Rewards.allCharacterTasks.Contains(locationWhereItemCanBe) &&
				    !TasksMenuScript.CanPlayerDoTask(locationWhereItemCanBe, false, null, QuestManager.GetAllQuestsTemporaryTasks(QuestState.accepted, null)))
				{
					return null;
				}
				break;
			default:
				break;
		}

		Transform item = template.CopyNGUI();
		item.SetActive(true);
		item.name = locationWhereItemCanBe["Display Name"];

		item.FindRecursive("Desc").SetText(str);
		item.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(locationWhereItemCanBe), true);

		Transform padlockTr = item.FindRecursive("padlock");
		ObmeliaBtn btn = item.FindRecursive("FindItem").GetComponent<ObmeliaBtn>();
		// Stores the row's location, then closes the popup with the answer the close handler looks
		// for.
		btn.OnClickCallback = bttn =>
		{
			locationToFindItem = locationWhereItemCanBe;
			Popup.Answer = "LocateItem";
			Popup.Close();
		};

		// A locked row shows the padlock and hides the button, so it cannot be chosen.
		if (unlocked)
		{
			padlockTr.gameObject.SetActive(false);
			btn.gameObject.SetActive(true);
		}
		else
		{
			padlockTr.gameObject.SetActive(true);
			btn.gameObject.SetActive(false);
		}

		return item.gameObject;
	}
}
