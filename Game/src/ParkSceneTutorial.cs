/*
 * Runs the park scene's first-time tutorials: twenty-one initial steps, two land-expansion steps
 * and seven kitchen steps, each a coroutine bound to a Tutorial object looked up by name through
 * Tutorial.Get. SetupTutorials waits for the park to load and then starts the step coroutines
 * together. Each initial step records a flag in doingInitTut and yields one frame before reading
 * shared state, so all flags and character references are set before any step acts. Steps then
 * wait on menus, callbacks or prerequisites, and guide the player with arrow and dimmer followers,
 * accepted-button lists and OnCompleted handlers. While initial steps are pending, SetupTutorials
 * locks most UI, input and popups; the handler attached to step 21 restores them and saves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Scene component that owns every park tutorial coroutine. In Awake it disables itself when there
/// is no MainControlScript, or when RG_AsyncMenu exists and is not in its own scene; otherwise Ref
/// points to this instance.
/// </summary>
public class ParkSceneTutorial : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake only after the guard passes, so a disabled instance never replaces it.
	/// </summary>
	public static 			ParkSceneTutorial 			Ref;
	
	/// <summary>
	/// Used to find ddCharacter1 in park.ddCharacters. It is also the owner passed to the quests
	/// created in step 17 and the land expansion step, and the charID whose task collection step 14
	/// waits for.
	/// </summary>
	private const 			string 						CharacterId1 				= "8793dc5f-ab45-461d-a756-e90ad096ee67";
	/// <summary>
	/// The character whose unlock flow steps 11 to 16 walk through. It may be absent from the park,
	/// so SetupTutorials null-checks ddCharacter2 in its lambdas.
	/// </summary>
	private const			string						CharacterId2				= "c37757da-616f-4055-96db-1e157395ba64";
	/// <summary>
	/// Inventory item that Tutorial_Kitchen5 grants once and places first in TimerSpeedUpMenu
	/// through firstItemId, until Tutorial_Kitchen6 clears it.
	/// </summary>
	private const			string						timerSpeedUpId				= "666c5f44-2b4a-4162-84c1-76e94960fa60";
	/// <summary>
	/// Building that the player buys, places and constructs in steps 8 to 11. It is also the store
	/// entry opened when step 8 has to open the store itself.
	/// </summary>
	public const 			string 						BuildingId1 				= "a32107b5-e194-4f5a-8935-1ada7e3a4647";
	/// <summary>
	/// Building bought in step 19, confirmed in step 20 and finished through complete-now in step
	/// 21. When its construction finishes, steps 20 and 21 are completed.
	/// </summary>
	public const 			string 						BuildingId2 				= "c8520dbf-f804-4a4b-bbdc-4ad9614e522f";

	/// <summary>
	/// Tutorial_Initial9 instantiates this to mark where the first building must be placed, and
	/// destroys the clone once the building reaches it.
	/// </summary>
	public					GameObject					placeBuildingHighlightPrefab;
	
	/// <summary>
	/// Root UI objects, looked up by GameObject name (TopBar, uiNormalMode, uiEditMode, uiCommon,
	/// Popup) with FirstOrDefault. Those lookups are used without null checks, so each name must be
	/// present. EnableAllUi fades every non-null entry.
	/// </summary>
	public					GameObject[]				allUi;
	
	private 				MainControlScript 			mainControl;
	private 				ParkSceneScript				park;
	/// <summary>
	/// Assigned from this object's camera in Awake and used as the 2D camera for arrows and dimmers
	/// that track scene objects.
	/// </summary>
	private 				Camera 						cam;
	
	/// <summary>
	/// Returned by CanPopupOpen for every menu name. It is false while the initial sequence locks
	/// the scene. Steps 12, 13, 15 and 21 set it true again at the points where they need popups.
	/// </summary>
	private 				bool 						canPopupsOpen;
	
	/// <summary>
	/// Step flags keyed "1" to "21", holding bool.ToString() values. A step whose Tutorial object
	/// is found calls Add with True for its own key. Later steps read these entries to tell whether
	/// the previous step is running this session, or whether they must rebuild the UI that step
	/// would have left.
	/// </summary>
	private 				SerializableSortedStrings	doingInitTut				= new SerializableSortedStrings(new string[]{});
	
	/// <summary>
	/// Assigned in SetupTutorials only when the scene is being locked. Initial steps read it after
	/// their first yield, which runs after that assignment.
	/// </summary>
	private 				ddCharacter					ddCharacter1;
	/// <summary>
	/// Filled alongside ddCharacter1 when CharacterId2 is found, and reassigned by step 11 from
	/// park.ddCharacters. It is null when that character is not in the park.
	/// </summary>
	private					ddCharacter					ddCharacter2;
	
	/// <summary>
	/// Metric sub-event that OnSkippedDialog sends. Each dialog step sets it and subscribes the
	/// handler before its dialog, then clears it and unsubscribes afterwards; while it is empty, no
	/// skip is logged.
	/// </summary>
	private					string						dialogSkipMetricSubEvent;
	
	/// <summary>
	/// Task menu scroll panel frozen in step 6 and re-enabled by step 15's OnCompleted. It stays
	/// null when step 6 never ran, which is why step 15 checks it.
	/// </summary>
	private					UIDraggablePanel			taskMenuDragPanel;

	private void Awake()
	{
		
		// Returns before registering any handler or starting any coroutine.
		if (MainControlScript.Instance == null || (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene))
		{
			gameObject.SetActive(false);
			return;
		}
		
		Ref						= this;
		mainControl				= MainControlScript.Instance;
		park					= MainControlScript.parkSceneController;
		// camera is the legacy Component shortcut for this GameObject's Camera component.
		cam						= camera;
		
		// Both static click switches start open; the lockdown in SetupTutorials closes the
		// building one again.
		ConcessionScript.clickable		= true;
		ddCharacter.clickable	= true;
		
		// Children are switched on here and switched off again at the start of SetupTutorials.
		// StartCoroutine runs that method synchronously up to its first yield, so both happen
		// within this Awake call.
		GameUtil.SetChildrenActive(transform, true);
		
		// Every popup consults CanPopupOpen before opening; OnDestroy removes this handler again.
		Popup.CanOpenPopupCallback				+= CanPopupOpen;
		canPopupsOpen							= true;

		// Level-up metrics come from the OnPlayerLevelUp method; OnDestroy removes the
		// subscription.
		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
		
		StartCoroutine(SetupTutorials());
	}

	/// <summary>
	/// Removes the two static subscriptions made in Awake.
	/// </summary>
	private void OnDestroy()
	{
		Popup.CanOpenPopupCallback				-= CanPopupOpen;
		MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
	}
	
	private IEnumerator SetupTutorials()
	{
		if (Tutorial.printDetails) Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] Begin", Time.realtimeSinceStartup));
		
		GameUtil.SetChildrenActive(transform, false);
		
		// The cheat toggles write the completion flag to Client storage, so the initial sequence
		// is skipped now and in later runs.
		if (CheatsUI.m)
		{
			if (Tutorial.skipTutorials || CheatsUI.m.skipTownTutorials)
			{
				Client.SetBool("Tutorial_initialParkComplete", true);
			}
		}
		
		bool doInitialParkTutorials = !Client.GetBool("Tutorial_initialParkComplete", false);
		// This setting skips the sequence only for the current decision, but the else branch below
		// still writes the completion flag.
		if (CheatsUI.m && CheatsUI.m.settings.skipInitialTutorialSequence)
		{
			doInitialParkTutorials = false;
		}
		
		// Tutorial lookups and character searches need the loaded park, so setup polls once per
		// frame until it is ready.
		while(!park.loadedPark)
		{
			yield return 0;
		}
		
		if (Tutorial.printDetails) Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] park.loadedPark == true", Time.realtimeSinceStartup));
		
		// Seeds keys 1 to 21 as False before any step starts. A step whose Tutorial is missing
		// never writes its key, so a read such as doingInitTut["5"] still finds a value.
		for (int i = 1; i <= 21; ++i)
		{
			doingInitTut.Add(i.ToString(), false.ToString());
		}	
		
		// All twenty steps start in the same frame. Each runs synchronously until its first yield,
		// writing its own flag, so every flag is in place by the Any check below.
		if (doInitialParkTutorials)
		{
			StartCoroutine(Tutorial_Initial1());
			StartCoroutine(Tutorial_Initial2());
			StartCoroutine(Tutorial_Initial3());
			StartCoroutine(Tutorial_Initial4());
			StartCoroutine(Tutorial_Initial5());
			StartCoroutine(Tutorial_Initial6());
			StartCoroutine(Tutorial_Initial7());
			StartCoroutine(Tutorial_Initial8());
			StartCoroutine(Tutorial_Initial9());
			StartCoroutine(Tutorial_Initial10());
			StartCoroutine(Tutorial_Initial11());
			StartCoroutine(Tutorial_Initial12());
			StartCoroutine(Tutorial_Initial13());
			StartCoroutine(Tutorial_Initial14());
			StartCoroutine(Tutorial_Initial15());
			StartCoroutine(Tutorial_Initial16());
			StartCoroutine(Tutorial_Initial17());
			StartCoroutine(Tutorial_Initial18());
			StartCoroutine(Tutorial_Initial19());
			StartCoroutine(Tutorial_Initial20());
			
			// Step 21 is started only through this wrapper, and only when its Tutorial exists.
			// Without it, neither the lockdown nor the restore handler runs, although steps 1 to
			// 20 have already been started.
			var tut21 = Tutorial.Get("Tutorial_Initial21", transform);
			if (tut21)
			{
				// The lambda attached to step 21's coroutine through OnWaitForRoutine is the
				// sequence's exit. It marks the sequence complete, undoes every lock applied below
				// and by the steps, and saves.
				StartCoroutine(GameUtil.OnWaitForRoutine(StartCoroutine(Tutorial_Initial21()), () =>
				{
					Client.SetBool("Tutorial_initialParkComplete", true);
					if (Tutorial.printDetails) Debug.LogError("Tutorial_initialParkComplete = " + Client.GetBool("Tutorial_initialParkComplete"));
					mainControl.SetCamState(MainControlScript.CamState.Normal);
					// ddCharacter1 is used without a null check here, unlike ddCharacter2, so
					// CharacterId1 must be present in the park.
					ddCharacter1.npcWalkScript.AstarScript.movementEnabled = true;
					if (ddCharacter2)
					{
						ddCharacter2.npcWalkScript.AstarScript.movementEnabled = true;
					}
					
					ConcessionScript.clickable = true;
					ddCharacter.clickable = true;
					
					// enable clicking characters
					ddCharacter1.thisClickable = true;
					if (ddCharacter2)
					{
						ddCharacter2.thisClickable = true;
					}
					
					// These menus were told to keep their roots hidden during the sequence and go
					// back to normal behaviour.
					CraftingMenu.Ref.doNotActivateMenuRootOnOpen = false;
					QuestMenu.Ref.doNotActivateMenuRootOnOpen = false;
					QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = false;
					
					// Every building regains clicks and its indicator root; the lockdown had
					// hidden the starting building's indicator.
					foreach (var cData in mainControl.concessionDatas)
					{
						cData.sceneObject.thisClickable = true;
						OBMELIA_Class_Extenders.SetActive(cData.sceneObject.indicatorRoot, true);
					}
					
					// The top bar returns with every button clickable and enabled, but its
					// CurrencyTemplate and ZombieCurrency entries stay hidden, as in step 7.
					GameObject uiTopBar = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "TopBar");
					uiTopBar.SetActive(true);
					GameUtil.SetChildrenActive(uiTopBar.transform, true);
					
					ObmeliaBtn[] topBarBtns = uiTopBar.GetComponentsInChildren<ObmeliaBtn>(true);
					foreach (var i in topBarBtns)
					{
						i.clickable = true;
						i.enabled = true;
						OBMELIA_Class_Extenders.SetActive(i, true);
					}
					
					OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(uiTopBar, "CurrencyTemplate"), false);
					OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(uiTopBar, "ZombieCurrency"), false);
					
					GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
					
					// Everything under uiNormalMode is activated except objects named indicator or
					// exclamation, which keep their own state.
					Transform[] tNormalModes = uiNormalMode.GetComponentsInChildren<Transform>(true);
					foreach (var i in tNormalModes)
					{
						if (i.name != "indicator" && i.name != "exclamation")
						{
							OBMELIA_Class_Extenders.SetActive(i, true);
						}
					}
					
					GameObject uiEditMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiEditMode");
					GameUtil.SetChildrenActive(uiEditMode.transform, true);
					
					// The lockdown hid the parent of the edit mode close button; it is shown again
					// here.
					OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(uiEditMode, "CloseButton").parent, true);
					
					// Step 14 hid these two in-progress buttons.
					OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(TaskInProgressMenu.Ref, "ButtonSpeedUp"), true);
					OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(TaskInProgressMenu.Ref, "ButtonCompleteNow"), true);
					
					// Fades every root back in with no exception, reversing the lockdown's
					// EnableAllUi(false).
					EnableAllUi(true);
					
					mainControl.GameInput.backButtonEnabled = true;
					// Saving comes last, after the completion flag and every restore above.
					MainControlScript.Save();
				}));
				
				// The scene is locked only when at least one initial step found its Tutorial. With
				// every flag False, the scene stays fully usable.
				if (System.Linq.Enumerable.Any(doingInitTut.Items, entry => entry.Value.Bool()))
				{
					mainControl.SetCamState(MainControlScript.CamState.NoControl);
					QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
					// The starting building's indicator stays hidden until the restore handler
					// turns every building indicator back on.
					OBMELIA_Class_Extenders.SetActive(LayoutScript.Ref.startingBuilding.sceneObject.GetComponent<ConcessionScript>().indicatorRoot, false);
					
					// Both tutorial characters are frozen in place. CharacterId1 is used
					// unchecked, while CharacterId2 is optional.
					ddCharacter1 = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId1);
					ddCharacter1.npcWalkScript.AstarScript.movementEnabled = false;
					
					ddCharacter2 = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId2);
					if (ddCharacter2)
					{
						ddCharacter2.npcWalkScript.AstarScript.movementEnabled = false;
					}
					
					mainControl.GameInput.backButtonEnabled = false;
					// From here every popup request is refused until a later step sets
					// canPopupsOpen again.
					canPopupsOpen = false;
					ConcessionScript.clickable = false;
					
					// Fades every UI root out instantly, then hides the edit mode close button and
					// disables every top bar button. GetComponentsInChildren is called with true,
					// so inactive buttons are included.
					EnableAllUi(false);
					
					GameObject uiEditMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiEditMode");
					OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(uiEditMode, "CloseButton").parent, false);
					
					GameObject uiTopBar = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "TopBar");
					ObmeliaBtn[] topBarBtns = uiTopBar.GetComponentsInChildren<ObmeliaBtn>(true);
					foreach (var btn in topBarBtns)
					{
						btn.clickable = false;
						btn.enabled = false;
						OBMELIA_Class_Extenders.SetActive(btn, false);
					}
				}
			}
		}
		else
		{
			Client.SetBool("Tutorial_initialParkComplete", true);
		}
		
		// The land expansion and kitchen steps start whether or not the initial sequence runs;
		// each waits on its own trigger.
		StartCoroutine(Tutorial_LandExpansion1(doInitialParkTutorials));
		StartCoroutine(Tutorial_LandExpansion2());
		
		StartCoroutine(Tutorial_Kitchen1());
		StartCoroutine(Tutorial_Kitchen2());
		StartCoroutine(Tutorial_Kitchen3());
		StartCoroutine(Tutorial_Kitchen4());
		StartCoroutine(Tutorial_Kitchen5());
		StartCoroutine(Tutorial_Kitchen6());
		StartCoroutine(Tutorial_Kitchen7());
		
		if (Tutorial.printDetails) Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] DONE", Time.realtimeSinceStartup));
		
		yield return 0;
		
		if (Tutorial.printDetails) Debug.Log(string.Format("{0}\t[ParkSceneTutorial.SetupTutorials] DONE2", Time.realtimeSinceStartup));
	}

	/// <summary>
	/// Fades every non-null root in allUi to state over zero seconds, skipping exception when one
	/// is given. With exception null, every root is faded.
	/// </summary>
	private void EnableAllUi(bool state, GameObject exception = null)
	{
		foreach (var entry in allUi)
		{
			if (entry != null)
			{
				if (exception == null || entry != exception)
				{
					GameUtil.FadePanelsRecursive(entry, state, 0f);
				}
			}
		}
	}
	
	/// <summary>
	/// Adds one FollowTransform to the tutorial's Arrow Pointing child and one to its Dimmer. Both
	/// track character with offsets in world space, using the UI camera and the drag camera. With
	/// the defaults the dimmer sits 3 units and the arrow 3.5 units above the target. Each call
	/// adds new components rather than reusing existing ones.
	/// </summary>
	private void SetupArrowAndDimmerOverSceneObject(Tutorial tut, Transform character, float dimmerOffset = 3f, float arrowOffset = 3.5f)
	{
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		FollowTransform ft = arrow.gameObject.AddComponent<FollowTransform>();
		
		ft.toFollow				= character; 
		ft.cam2D				= cam;
		ft.cam3D				= mainControl.CameraToDrag;
		ft.offsetSpace			= Space.World;
		ft.offset 				= Vector3.up * arrowOffset;
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		
		ft.toFollow				= character; 
		ft.cam2D				= cam;
		ft.cam3D				= mainControl.CameraToDrag;
		ft.offsetSpace			= Space.World;			
		ft.offset 				= Vector3.up * dimmerOffset;
	}
	
	/// <summary>
	/// Registered on Popup.CanOpenPopupCallback. It ignores menuName and returns the shared
	/// canPopupsOpen flag, so popups are allowed or refused all together.
	/// </summary>
	public bool CanPopupOpen(string menuName)
	{
		return canPopupsOpen;
	}
	
	/// <summary>
	/// Step 19 installs this as park.OverrideCancelButtonColor, so the cancel button is drawn in
	/// the disabled colour; step 20 sets the override back to null.
	/// </summary>
	private Color OverrideCancelEditButtonColor()
	{
		return GameUtil.ColorDisabled;
	}
	
	/// <summary>
	/// Level-up listener registered in Awake; reaching level 2 sends an FTUE metric.
	/// </summary>
	private void OnPlayerLevelUp()
	{
		if (mainControl.PlayerLevel == 2)	Plugins.m.sendRGA("FTUE", "LevelUp_2");
		else if (mainControl.PlayerLevel == 3)
		{
			
		}
	}
	
	/// <summary>
	/// Logs how far the player read before skipping. It counts the entries from 0 through entryIdx
	/// whose Text is non-empty and sends "&lt;sub-event&gt;;&lt;count&gt;". For entryIdx 2 with
	/// texts "Hi", empty and "Bye", the count is 2. Nothing is sent while dialogSkipMetricSubEvent
	/// is empty.
	/// </summary>
	private void OnSkippedDialog(CharacterDialogMenuData dialog)
	{
		if (string.IsNullOrEmpty(dialogSkipMetricSubEvent))
		{
			Debug.LogError("dialogSkipMetricSubEvent is null or empty, cannot log dialog skipped event");
			return;
		}
		
		ViewableItem character = null;
		
		// The bubble direction selects which portrait supplies the character data. Any other
		// direction, or a missing portrait, leaves the name as Unknown.
		switch (dialog.currentEntry["Text Bubble Direction"])
		{
		case "Left":
			if (CharacterDialogMenu.Ref.leftChar != null && CharacterDialogMenu.Ref.leftChar.activeChild != null)
			{
				character = CharacterDialogMenu.Ref.leftChar.activeChild.data;
			}
			break;
		case "Right":
			if (CharacterDialogMenu.Ref.rightChar != null && CharacterDialogMenu.Ref.rightChar.activeChild != null)
			{
				character = CharacterDialogMenu.Ref.rightChar.activeChild.data;
			}
			break;
		}
		
		string characterDisplayName = "Unknown";
		
		if (character != null)
		{
			characterDisplayName = character["Display Name"];
		}
		
		int dialogLines = 0;
		
		// The bound entryIdx + 1 includes the entry on screen when the skip happened.
		for (int i = 0; i < dialog.entryIdx + 1; ++i)
		{
			if (!string.IsNullOrEmpty(dialog.dialogEntries[i]["Text"]))
			{
				++dialogLines;
			}
		}
		
		Plugins.m.sendRGA("FTUE", dialogSkipMetricSubEvent + ";" + dialogLines);
	}
	
	/// <summary>
	/// Hides the top bar root and its children, and disables every ObmeliaBtn beneath it, inactive
	/// ones included. Step 7 shows the bar again, and the restore handler in SetupTutorials
	/// re-enables its buttons.
	/// </summary>
	private void DisableTopBar()
	{
		GameObject uiTopBar = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "TopBar");
		uiTopBar.SetActive(false);
		GameUtil.SetChildrenActive(uiTopBar.transform, false);
		
		ObmeliaBtn[] btns = uiTopBar.GetComponentsInChildren<ObmeliaBtn>(true);
		foreach (var btn in btns)
		{
			btn.clickable = false;
			btn.enabled = false;
			OBMELIA_Class_Extenders.SetActive(btn, false);
		}
	}
	
	private IEnumerator Tutorial_Initial1()
	{
		var tut = Tutorial.Get("Tutorial_Initial1", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		// Marks step 1 as running. The single-frame yield that follows lets SetupTutorials finish
		// all flags and fill ddCharacter1 before this step reads them; every initial step uses the
		// same pattern.
		doingInitTut.Add("1", true.ToString());
		
		yield return 0;
		
		// From here the quest and crafting menus keep their roots hidden when opened, and quest
		// completions no longer reach QuestCompletedMenu. Step 16 subscribes that handler again.
		QuestMenu.Ref.doNotActivateMenuRootOnOpen	= true;
		QuestManager.OnCompletedCallback			-= QuestCompletedMenu.OnQuestCompleted;
		CraftingMenu.Ref.doNotActivateMenuRootOnOpen = true;
		
		tut.SetActive(true);
		
		// zoom into dracula
		var ddChar1							= ddCharacter1;
		// Both movement and the walk script itself are switched off. Step 15's OnCompleted turns
		// the walk script back on.
		ddChar1.npcWalkScript.AstarScript.movementEnabled		= false;
		ddChar1.npcWalkScript.enabled								= false;
		mainControl.camLookHere(ddChar1.transform.position, true, true);
		
		SetupArrowAndDimmerOverSceneObject(tut, ddChar1.transform, 3f, 3.5f);
		
		DisableTopBar();
		
		// click on dracula to continue
		Action<ddCharacter> OnClickedCharacter = delegate(ddCharacter ddChar)
		{
			tut.CompleteAndDestroy();
			ddChar.thisClickable = false;
		};
		
		ddChar1.OnClickReleasedCallback      += OnClickedCharacter;
		
		tut.OnCompleted = (tutt) =>
		{
			ddChar1.OnClickReleasedCallback			-= OnClickedCharacter;
			
			Debug.Log("Drac_Tap");
			Plugins.m.sendRGA("FTUE", "Drac_Tap1");
		};
		
		// Resumes once the dialog menu opens. While it is open the skip button is hidden and
		// NextText is shown; both are put back after the menu closes.
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CharacterDialogMenu.Ref));
		
		OBMELIA_Class_Extenders.SetActive(CharacterDialogMenu.Ref.SkipDialogButton, false);
		CharacterDialogMenu.Ref.NextText.SetActive(true);
		Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_1_Start");
		
		// Skips during this dialog are logged under this sub-event until it is cleared after the
		// close.
		dialogSkipMetricSubEvent		= "Drac_Johnny_Conv_1_Skip";
		CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;
		
		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref));
		
		Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_1_End");
		
		OBMELIA_Class_Extenders.SetActive(CharacterDialogMenu.Ref.SkipDialogButton, true);
		CharacterDialogMenu.Ref.NextText.SetActive(false);
		dialogSkipMetricSubEvent = string.Empty;
		CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
	}

	private IEnumerator Tutorial_Initial2()
	{
		var tut = Tutorial.Get("Tutorial_Initial2", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("2", true.ToString());
		
		yield return 0;
		
		// Polls once per frame until the Tutorial reports its prerequisites complete.
		while (!tut.PrerequisitesCompleted())
		{
			yield return 0;
		}
		
		// close quest menu
		GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
		GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
		
		// When step 1 ran, this waits for the quest menu to open before closing it; when step 1 is
		// not running, the menu is closed at once.
		if (doingInitTut["1"].Bool())
		{
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(QuestMenu.Ref));
		}
		QuestMenu.Ref.CloseButton();
		
		tut.SetActive(true);
		
		GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
		ObmeliaBtn questBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
		
		// uiNormalMode fades in over one second. Then the children of both bottom anchors are
		// hidden and the top-right anchor is switched off. The quest button, which lives under the
		// bottom-left anchor, is switched back on alone.
		GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);
		
		Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
		GameUtil.SetChildrenActive(botRight, false);
		Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
		GameUtil.SetChildrenActive(botLeft, false);

		OBMELIA_Class_Extenders.SetActive(questBtn, true);
		OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);

		// Only this button completes the step. The arrow and dimmer follow it with self-space
		// offsets, the arrow at z -1000 and the dimmer at z -900, the pair most UI-anchored steps
		// here use.
		tut.buttonsToPress = new List<ObmeliaBtn>(){questBtn};
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= questBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(50, 91, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= questBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 60, -900);
		
		// click on quests, open quests
		tut.OnCompleted = (tutt) =>
		{
			Plugins.m.sendRGA("FTUE", "Quest_Tap");
		};
	}
	
	private IEnumerator Tutorial_Initial3()
	{
		var tut = Tutorial.Get("Tutorial_Initial3", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("3", true.ToString());
		
		yield return 0;
		
		tut.SetActive(true);
		
		// Unlike step 2, this step activates first and waits for the Tutorial to become active
		// before changing the UI.
		while (!tut.tutorialActive)
		{
			yield return 0;
		}

		GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
		GameUtil.FadePanelsRecursive(uiCommon, true, 0f);

		GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
		ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

		GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

		Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
		GameUtil.SetChildrenActive(botRight, false);
		Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
		GameUtil.SetChildrenActive(botLeft, false);

		OBMELIA_Class_Extenders.SetActive(questTrayBtn, true);
		OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);

		// When step 2 is not running, the quest list is made visible here.
		if (!doingInitTut["2"].Bool())
		{
			QuestMenu.Ref.SetQuestsVisible(true, true);	
		}
		
		QuestMenu.Ref.doNotActivateMenuRootOnOpen		= false;
		
		// get first quest, highlight it
		ObmeliaBtn questBtn = QuestMenu.Ref.uiQuests.FirstOrDefault().GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn>(){questBtn};
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= questBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -1000);

		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= questBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);

		// click on a quest
		tut.OnCompleted = (tutt) =>
		{
			Plugins.m.sendRGA("FTUE", "DracQuestIcon_Tap");
		};
	}
	
	private IEnumerator Tutorial_Initial4()
	{
		var tut = Tutorial.Get("Tutorial_Initial4", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("4", true.ToString());
		
		yield return 0;
		
		tut.SetActive(true);
		
		while (!tut.tutorialActive)
		{
			yield return 0;
		}
		
		// When step 2 is not running, this rebuilds the HUD and opens the view of the first
		// accepted quest directly.
		if (!doingInitTut["2"].Bool())
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);

			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);

			QuestMenu.Ref.ViewQuest(QuestManager.GetQuests(QuestState.accepted).FirstOrDefault());
		}
		
		// The quest list entries that step 3 highlighted are hidden here.
		QuestMenu.Ref.SetQuestsVisible(false);
		
		// hide quest click button
		GameObject uiNormalMode_4 = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
		ObmeliaBtn questBtn = uiNormalMode_4.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
		
		OBMELIA_Class_Extenders.SetActive(questBtn, false);
		
		// The target is found by name: the QuestMenu child named after the first objective's
		// Display Name, then its DoObjectiveButton. That display name must therefore match a child
		// object's name.
		var quest = QuestManager.GetQuests(QuestState.accepted).FirstOrDefault();
		var objective = quest.objectives.FirstOrDefault();
		ObmeliaBtn doitBtn = QuestMenu.Ref.FindRecursive(objective["Display Name"]).FindRecursive("DoObjectiveButton").GetComponent<ObmeliaBtn>();
		
		tut.buttonsToPress = new List<ObmeliaBtn>(){doitBtn};
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= doitBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= doitBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		tut.OnCompleted = (tutt) =>
		{
			Plugins.m.sendRGA("FTUE", "DracTaskAngerMgmt_Close");
		};
	}
	
	private IEnumerator Tutorial_Initial5()
	{
		var tut = Tutorial.Get("Tutorial_Initial5", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("5", true.ToString());
		
		yield return 0;
		
		// This step has no button. It completes as soon as the Tutorial reports active.
		tut.SetActive(true);

		while (!tut.tutorialActive)
		{
			yield return 0;
		}

		tut.CompleteAndDestroy();
	}
	
	private IEnumerator Tutorial_Initial6()
	{
		var tut = Tutorial.Get("Tutorial_Initial6", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("6", true.ToString());
		yield return 0;
		
		// The step stays hidden while the task menu is brought up.
		tut.SetActive(false);
		
		// When step 5 is not running, this rebuilds the HUD, waits for the park and one more
		// second, centres the camera on ddCharacter1, waits for the camera lerp and opens that
		// character's task menu.
		if (!doingInitTut["5"].Bool())
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
			
			while (!park.loadedPark)
			{
				yield return 0;
			}
			
			yield return new WaitForSeconds(1f);
			
			mainControl.camLookHere(ddCharacter1.transform.position, true, true);
			yield return StartCoroutine(mainControl.WaitForCamLookLerpToFinishCR());
			
			park.TaskMenu.OpenMenu(ddCharacter1);
		}
		
		// Both paths meet here once the task menu root is active.
		yield return StartCoroutine(GameUtil.WaitForGameObjectActiveSelf(park.TaskMenu.menuRoot, true, 0f));
		
		if (Tutorial.printDetails) Debug.Log(string.Format("{0}\t[ParkSceneTutorial.Tutorial3] park.TaskMenu.menuRoot is active", Time.realtimeSinceStartup));
		
		// don't let players close the task 1 menu
		Transform taskMenuCloseBtn = park.TaskMenu.FindRecursive("Anchor Right").FindRecursive("CloseButton");
		taskMenuCloseBtn.SetActive(false);
		
		while (park.zoomingCamera)
		{
			yield return 0;
		}
		
		tut.SetActive(true);
		
		ddCharacter.clickable = false;
		
		// Task menu scrolling stays frozen until step 15's OnCompleted re-enables it through
		// taskMenuDragPanel.
		taskMenuDragPanel = park.TaskMenu.GetComponentInChildren<UIDraggablePanel>();
		taskMenuDragPanel.enabled = false;
		
		TaskInProgressMenu.Ref.doNotActivateMenuRootOnOpen = true;		
		// Step 7 sets faceTowardsCamBeforeAnim back to true.
		TasksMenuScript.faceTowardsCamBeforeAnim = false;
		
		QuestMenu.Ref.doNotActivateMenuRootOnOpen = true;
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		
		Transform taskOneClosePos		= null;
		bool taskOneFound				= false;
		
		// The first task whose uiUnLocked child is active becomes the target, and its StartButton
		// the only accepted press; every other task, locked or not, is hidden. With no such task,
		// taskOneClosePos stays null and no arrow follower is added.
		foreach (var task in park.TaskMenu.tasksShown)
		{
			Transform taskUILocked			= task.FindRecursive("uiUnLocked");
			if (!taskOneFound && taskUILocked.gameObject.activeSelf)
			{
				ObmeliaBtn taskOneStartBtn			= task.FindRecursive("StartButton").GetComponent<ObmeliaBtn>();
				taskOneClosePos					= taskOneStartBtn.transform;
				tut.buttonsToPress				= new List<ObmeliaBtn>(){taskOneStartBtn};
				taskOneFound					= true;
			}
			else
			{
				task.SetActive(false);
			}
		}
		
		if (taskOneClosePos)
		{
			var ft = arrow.gameObject.AddComponent<FollowTransform>();
			ft.toFollow				= taskOneClosePos;
			ft.offset				= Vector3.zero;
			ft.offsetSpace			= Space.Self;
		}
		
		// The task menu's close button returns only when the step completes.
		tut.OnCompleted = (tutt) =>
		{
			taskMenuCloseBtn.SetActive(true);
		
			Plugins.m.sendRGA("FTUE", "DracTask1_Start");
		};
	}
	
	private IEnumerator Tutorial_Initial7()
	{
		var tut = Tutorial.Get("Tutorial_Initial7", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("7", true.ToString());
		yield return 0;
		
		bool gotTaskFinished						= false;
		TaskData taskData							= null;
		
		// Subscribed before the prerequisite wait, so a task finishing during that wait is still
		// recorded.
		Action<TaskData> OnTaskFinished = (task) =>
		{
			gotTaskFinished							= true;
			taskData								= task;
		};
		
		park.OnTaskFinished += OnTaskFinished;
		
		while (!tut.PrerequisitesCompleted())
		{
			yield return 0;
		}
		
		GameObject uiNormalMode  = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
		
		// When step 6 is not running, this keeps ddCharacter1 from walking or turning, points the
		// camera at it, hides the top bar and rebuilds the HUD.
		if (!doingInitTut["6"].Bool())
		{
			ddCharacter1.npcWalkScript.enabled = false;
			ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = false;
			mainControl.camLookHere(ddCharacter1.transform.position, true, true);
			QuestMenu.Ref.doNotActivateMenuRootOnOpen		= true;
			QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
			
			DisableTopBar();
			
			ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = false;
			
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
		}
		
		// When step 6 is not running, the first entry of mainControl.taskDatas is taken as the
		// finished task and the flag is set, so the wait below ends at once.
		if (!doingInitTut["6"].Bool())
		{
			taskData = mainControl.taskDatas.FirstOrDefault();
			gotTaskFinished = true;
		}
		
		while (!gotTaskFinished)
		{
			yield return 0;
		}
		
		park.OnTaskFinished -= OnTaskFinished;
		
		// Declared null first so the lambda can remove itself from Rewards.OnRewardsGiven.
		Action<List<SerializableSortedStrings>> OnTaskCollected = null;
		
		ddCharacter ddChar = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId1);
		
		// Reads the first reward whose metricType is HardCurrency or SoftCurrency; with neither,
		// it reports XP and 0. For rewards [XP 10, SoftCurrency 50] it sends SoftCurrency, 50 and
		// the current soft balance. Setting gotTaskFinished releases the wait that follows, and
		// both click switches close again.
		OnTaskCollected = (rew) =>
		{
			if (rew == null)
			{
				return;
			}
			
			MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.XP;
			int rewardValue = 0;
			
			foreach (var reward in rew)
			{
				if (reward["metricType"] == "HardCurrency")
				{
					currencyType = MainControlScript.CurrencyTypes.HardCurrency;
					rewardValue = reward["Amount"].Int();
					break;
				}
				else if (reward["metricType"] == "SoftCurrency")
				{
					currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
					rewardValue = reward["Amount"].Int();
					break;
				}
			}
			
			int balance = mainControl.GetCurrency(currencyType);
			
			Plugins.m.sendStoreRGA("FTUE", "DracTask1_CollectReward" + ";;;;;;;;;;Source", ((int)currencyType).ToString(), rewardValue.ToString(), balance.ToString());
			
			Rewards.OnRewardsGiven -= OnTaskCollected;
			gotTaskFinished = true;
			
			ddChar.thisClickable = false;
			ddCharacter.clickable = false;
		};
		
		Rewards.OnRewardsGiven += OnTaskCollected;
		
		// click on its quest to progress
		if (taskData != null)
		{	
			// gotTaskFinished serves as a one-shot signal: it is cleared here for the reward
			// handler and cleared again before the dialog. The character and the global character
			// switch open so the finished task can be collected.
			gotTaskFinished = false;
			ddChar.thisClickable = true;
			ddCharacter.clickable = true;
			
			while (!gotTaskFinished)
			{
				yield return 0;
			}
			
			OBMELIA_Class_Extenders.SetActive(park.IconPanel, true);
			// IconPanel is shown, then 2.8 seconds pass before the dialog is queued.
			yield return new WaitForSeconds(2.8f);
			
			dialogSkipMetricSubEvent		= "Drac_Johnny_Conv_2_Skip";
			CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;
			
			gotTaskFinished = false;
			// The callback clears the wait flag, logs the dialog end and undoes the skip button
			// and NextText changes made just after queueing.
			CharacterDialogMenu.QueueDialog(GenericEditor.GetItem("778581b9-ecdc-4551-af84-d4c6a5b612be"), () =>
			{
				gotTaskFinished = true;
				Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_2_End");
				
				OBMELIA_Class_Extenders.SetActive(CharacterDialogMenu.Ref.SkipDialogButton, true);
				CharacterDialogMenu.Ref.NextText.SetActive(false);
				dialogSkipMetricSubEvent = string.Empty;
				CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
			}, true);
			
			OBMELIA_Class_Extenders.SetActive(CharacterDialogMenu.Ref.SkipDialogButton, false);
			CharacterDialogMenu.Ref.NextText.SetActive(true);
			Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_2_Start");
			
			while (!gotTaskFinished)
			{
				yield return 0;
			}
		}
		
		// The top bar returns without its CurrencyTemplate and ZombieCurrency entries. Its buttons
		// stay disabled from DisableTopBar until the restore handler.
		GameObject uiTopBar = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "TopBar");
		uiTopBar.SetActive(true);
		GameUtil.SetChildrenActive(uiTopBar.transform, true);
		
		OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(uiTopBar, "CurrencyTemplate"), false);
		OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(uiTopBar, "ZombieCurrency"), false);
		
		// Undoes the task menu facing and character rotation changes from steps 6 and 7.
		TasksMenuScript.faceTowardsCamBeforeAnim = true;
		ddCharacter1.npcWalkScript.AstarScript.rotationEnabled = true;
		
		tut.SetActive(true);
		
		// The camera locks, and only the store button, which sits under the bottom-right anchor,
		// is shown and accepted.
		mainControl.SetCamState(MainControlScript.CamState.NoControl);
		
		GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);
		
		ObmeliaBtn storeBtn = uiNormalMode.FindRecursive("Store Button").GetComponent<ObmeliaBtn>();
		OBMELIA_Class_Extenders.SetActive(storeBtn, true);
		tut.buttonsToPress = new List<ObmeliaBtn>(){storeBtn};
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= storeBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= storeBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		tut.OnCompleted = (tutt) =>
		{
			Plugins.m.sendRGA("FTUE", "Virtual_Item_Shop_Tap_1");
		};
	}
	
	private IEnumerator Tutorial_Initial8()
	{
		var tut = Tutorial.Get("Tutorial_Initial8", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("8", true.ToString());
		
		yield return 0;
		
		// When step 7 is running, this waits for the store menu to open. Otherwise it rebuilds the
		// HUD and opens the store on BuildingId1 directly.
		if (doingInitTut["7"].Bool())
		{
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.StoreMenu));
		}
		else
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);

			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
			
			park.StoreMenu.OpenMenu(BuildingId1);
		}
		
		GameObject uiNormalMode_2 = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
		ObmeliaBtn storeBtn = uiNormalMode_2.FindRecursive("Store Button").GetComponent<ObmeliaBtn>();
		// The store button stays hidden until step 16's OnCompleted shows it.
		OBMELIA_Class_Extenders.SetActive(storeBtn, false);
		tut.SetActive(true);
		
		// Store scrolling is frozen; OnCompleted re-enables it 0.1 seconds later through
		// InvokeOBMELIA.
		UIDraggablePanel storeDragPanel = park.StoreMenu.GetComponentInChildren<UIDraggablePanel>();
		storeDragPanel.enabled = false;
		
		// The item's own ObmeliaBtn completes the step, while the arrow and dimmer follow its
		// Button Parent child. The item lookup is not null-checked, so BuildingId1 must be listed
		// in the store.
		StoreItemData storeItemData = park.StoreMenu.storeItems.FirstOrDefault(entry => entry.ToolId == BuildingId1);
		ObmeliaBtn btn = storeItemData.sceneObject.GetComponent<ObmeliaBtn>();
		
		tut.buttonsToPress = new List<ObmeliaBtn>(){btn};
		
		Transform buyBtn = storeItemData.sceneObject.FindRecursive("Button Parent");
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= buyBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= buyBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		tut.OnCompleted = (tutt) =>
		{
			ViewableItem item = GenericEditor.GetItem(BuildingId1);
			MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(item);
			int cost = ToolHelper.GetItemCost(item, 1);
			// Reports the balance after paying, for quantity 1. With 500 coins and a cost of 120,
			// the balance sent is 380.
			int balance = mainControl.GetCurrency(currencyType) - cost;
			Plugins.m.sendStoreRGA("FTUE", "DarkForest_MuniPark_Buy" + ";;;;;;;;;;Sink", ((int)currencyType).ToString(), cost.ToString(), balance.ToString());
			
			this.InvokeOBMELIA(0.1f, () => { storeDragPanel.enabled = true; });
		};
	}
	
	private IEnumerator Tutorial_Initial9()
	{
		var tut = Tutorial.Get("Tutorial_Initial9", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("9", true.ToString());
		
		yield return 0;
		
		// When step 8 is not running, this step completes immediately and does nothing else.
		if (!doingInitTut["8"].Bool())
		{
			tut.CompleteAndDestroy();
			yield break;
		}
		
		// Placement starts once the store closes, with the bought building as
		// park.CurrentEditObject.
		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(park.StoreMenu));
		
		tut.SetActive(true);
		
		mainControl.SetCamState(MainControlScript.CamState.Normal);
		
		// disable cancel, sell, flip
		// place grid guide at the building plop position
		Transform editObj = park.CurrentEditObject.transform;
		// The building's grid guide is set to local y 0.03. A marker from
		// placeBuildingHighlightPrefab is parented to the placeable-object root at local (63, 0,
		// 84).
		var gridGuidePos = park.currentEditDecoration.gridGuide.transform.localPosition;
		gridGuidePos.y = 0.03f;
		park.currentEditDecoration.gridGuide.transform.localPosition = gridGuidePos;
		Transform placementGuide = (Instantiate(placeBuildingHighlightPrefab) as GameObject).transform;
		placementGuide.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
		placementGuide.localPosition = new Vector3(63, 0, 84);
		
		// The camera moves to the marker only after any running camera lerp has finished.
		yield return StartCoroutine(mainControl.WaitForCamLookLerpToFinishCR());
		
		mainControl.camLookHere(placementGuide.position);
		
		// renderer.material returns this renderer's own material instance, so recolouring it
		// leaves the prefab's shared material unchanged.
		Material placementMat = placementGuide.renderer.material;
		Color normalColor = placementMat.color;
		// Half-transparent green marks the building as on target.
		Color green = new Color(0f, 0.75f, 0f, 0.5f);
		// default(Color) is transparent black, so the first pass of the loop normally differs from
		// both choices and applies one of them.
		Color currentColor = default(Color);
		
		ConcessionScript.clickable = true;
		
		yield return new WaitForSeconds(0.1f);
		
		// zoom in and disable edit buttons
		GameObject uiEditMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiEditMode");
		
		GameUtil.FadePanelsRecursive(uiEditMode, true, 0f);
		
		// Cancel, sell, path edit and rotate are hidden, and cancel is also made unclickable. Step
		// 10's OnCompleted brings all four back.
		park.btnEdit_Cancel.SetActive(false);
		park.btnEdit_Sell.SetActive(false);
		park.btnEdit_EditPaths.SetActive(false);
		park.btnEdit_Rotate.SetActive(false);
		
		park.btnEdit_Cancel.clickable = false;
		
		bool inPlace = false;
		
		// Polls every frame. Within 0.4 world units of the marker the marker turns green and
		// confirm is enabled; otherwise it keeps its normal colour and confirm is greyed out and
		// unclickable. The material changes only when the chosen colour changes. A building at
		// (63.2, 0, 84.1) against a marker at (63, 0, 84) is about 0.22 away, so the loop ends
		// there, and moving away afterwards no longer disables confirm.
		while (!inPlace)
		{
			Color newColor = currentColor;
			
			if ((placementGuide.position - editObj.position).magnitude < 0.4f)
			{
				newColor = green;
			}
			else
			{
				newColor = normalColor;
			}
			
			if (newColor != currentColor)
			{
				currentColor = newColor;
				placementMat.color = currentColor;
				
				if (newColor == green)
				{
					park.btnEdit_Confirm.SetColorUIRecursive(Color.white);
					park.labelEdit_Confirm.SetColorUI(park.editLabelColor);
					park.btnEdit_Confirm.clickable = true;
					inPlace = true;
				}
				else
				{
					park.btnEdit_Confirm.SetColorUIRecursive(GameUtil.ColorDisabled);
					park.labelEdit_Confirm.SetColorUI(GameUtil.ColorDisabled);
					park.btnEdit_Confirm.clickable = false;
				}
			}
			
			yield return 0;
		}
		
		// The building's click controller is forced to Released before the step completes.
		ClickControllerScript ccs = editObj.GetComponent<ClickControllerScript>();
		ccs.state = ClickControllerScript.ClickStates.Released;
		
		tut.CompleteAndDestroy();
		
		// make sure the game isn't waiting for input somewhere else
		mainControl.GameInput.enabled = false;
		mainControl.GameInput.Touches = null;
		
		// The marker is removed once the building is in place.
		Destroy(placementGuide.gameObject);
	}
	
	private IEnumerator Tutorial_Initial10()
	{
		var tut = Tutorial.Get("Tutorial_Initial10", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("10", true.ToString());
		
		yield return 0;
		
		tut.SetActive(true);
		
		while (!tut.tutorialActive)
		{
			yield return 0;
		}
		
		// Only BuildingId1 keeps its own click switch on; every other building's thisClickable
		// goes off, and characters are blocked globally.
		ConcessionScript.clickable = true;
		ddCharacter.clickable = false;
		
		foreach (var building in mainControl.concessionDatas)
		{
			if (building.data.ID != BuildingId1)
			{
				building.sceneObject.thisClickable = false;
			}
			else
			{
				building.sceneObject.thisClickable = true;
			}
		}
		
		// highlight confirm button
		ObmeliaBtn yesButton = park.btnEdit_Confirm;
		tut.buttonsToPress = new List<ObmeliaBtn>(){yesButton};
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= yesButton.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= yesButton.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		// Shows the edit buttons again that step 9 hid, and re-enables GameInput, which step 9
		// switched off. The build menu root stays hidden on open until step 20 clears that flag.
		tut.OnCompleted = (tutt) => 
		{
			park.btnEdit_Cancel.SetActive(true);
			park.btnEdit_Rotate.SetActive(true);
			park.btnEdit_Sell.SetActive(true);
			park.btnEdit_EditPaths.SetActive(true);
			
			mainControl.GameInput.enabled = true;
			park.BUgMenu.doNotActivateMenuRootOnOpen	= true;
			
			Plugins.m.sendRGA("FTUE", "MuniPark_Edit_Done_1");
		};
		
		// If step 8 or step 9 is not running, this step completes at once, with OnCompleted
		// already assigned above.
		if (!doingInitTut["8"].Bool() || !doingInitTut["9"].Bool())
		{
			tut.CompleteAndDestroy();
		}
	}
	
	private IEnumerator Tutorial_Initial11()
	{
		var tut = Tutorial.Get("Tutorial_Initial11", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("11", true.ToString());
		
		yield return 0;
		
		// Unless steps 8, 9 and 10 all ran, this rebuilds the HUD, shows IconPanel, allows
		// building clicks for BuildingId1 only and centres the camera on it when found.
		if (!doingInitTut["8"].Bool() || !doingInitTut["9"].Bool() || !doingInitTut["10"].Bool())
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();

			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);

			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
			
			QuestMenu.Ref.doNotActivateMenuRootOnOpen = true;
			OBMELIA_Class_Extenders.SetActive(park.IconPanel, true);
			ConcessionScript.clickable = true;
			
			Transform buildingPos = null;
			ddCharacter.clickable = false;
			
			foreach (var building in mainControl.concessionDatas)
			{
				if (building.data.ID != BuildingId1)
				{
					building.sceneObject.thisClickable = false;
				}
				else
				{
					building.sceneObject.thisClickable = true;
					buildingPos = building.sceneObject.transform;
				}
			}
			
			if (buildingPos)
			{
				mainControl.camLookHere(buildingPos.position, true, true);
			}
		}
		
		// wait for construction to complete
		bool gotCallback = false;
		
		Action<ConcessionData> OnConstructionFinished = delegate(ConcessionData data)
		{
			gotCallback = true;
		};
		
		ConcessionScript.OnConstructionFinishedCallback += OnConstructionFinished;
		
		// A BuildingId1 concession that already exists and is not under construction satisfies the
		// wait without the callback.
		foreach (var cData in mainControl.concessionDatas)
		{
			if (cData != null && (bool)cData.data && cData.data.ID == BuildingId1 && !cData.underConstruction)
			{
				gotCallback = true;
				break;
			}
		}
		
		tut.SetActive(true);
		
		Transform bubble = tut.FindRecursive("TextBox").FindRecursive("Bubble");
		Transform character = tut.FindRecursive("TextBox").FindRecursive("Character");
		Transform arrowTextures = tut.FindRecursive("Arrow Pointing").FindRecursive("Textures");
		MeshRenderer dimmerRenderer = tut.FindRecursive("Dimmer").GetComponent<MeshRenderer>();
		MeshCollider dimmerCollider = tut.FindRecursive("Dimmer").GetComponent<MeshCollider>();
		Transform label = bubble.FindRecursive("Label");
		
		// During the construction wait the arrow graphic and the dimmer's renderer and collider
		// are off, and the bubble label is set from code.
		arrowTextures.SetActive(false);
		dimmerRenderer.enabled = false;
		dimmerCollider.enabled = false;
		OBMELIA_NGUI_Extender.SetText(label, "Hey I can do this as well! Tap to complete and reveal the building! Buildings give you XP and Coins...");
		
		while (!gotCallback)
		{
			yield return 0;
		}
		
		bubble.SetActive(false);
		character.SetActive(false);
		ConcessionScript.OnConstructionFinishedCallback -= OnConstructionFinished;
		ConcessionScript.clickable = false;
		
		// While splash doobers are queued, IconPanel is kept active and the check repeats every
		// half second.
		while (SplashDooberScript.queuedDoobers != null && SplashDooberScript.queuedDoobers.Count > 0)
		{
			OBMELIA_Class_Extenders.SetActive(park.IconPanel, true);
			yield return new WaitForSeconds(0.5f);
		}
		
		ViewableItem buildingData = GenericEditor.GetItem(BuildingId1);
		
		// When both rewards are defined, soft currency wins. With neither defined, the metric
		// reports SoftCurrency and 0.
		MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
		int reward = 0;
		
		if (!string.IsNullOrEmpty(buildingData["Soft Currency Reward On Construction Complete"]))
		{
			currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
			reward = buildingData["Soft Currency Reward On Construction Complete"].Int();
		}
		else if (!string.IsNullOrEmpty(buildingData["Hard Currency Reward On Construction Complete"]))
		{
			currencyType = MainControlScript.CurrencyTypes.HardCurrency;
			reward = buildingData["Hard Currency Reward On Construction Complete"].Int();
		}
		
		// The balance is read as it stands, with no adjustment for the reward.
		int balance = mainControl.GetCurrency(currencyType);
		
		Plugins.m.sendStoreRGA("FTUE", "MuniPark_Collect_Reward" + ";;;;;;;;;;Source", ((int)currencyType).ToString(), reward.ToString(), balance.ToString());
		
		dialogSkipMetricSubEvent = "Drac_Johnny_Conv_3_Skip";
		CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;
		
		gotCallback = false;
		CharacterDialogMenu.QueueDialog(GenericEditor.GetItem("ac89a425-2bea-4ddf-a29e-9e9fd839418f"), () =>
		{
			gotCallback = true;
			Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_3_End");
			
			dialogSkipMetricSubEvent = string.Empty;
			CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
		}, true);
		
		Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_3_Start");
		
		// Character indicators refresh half a second after the dialog is queued.
		this.InvokeOBMELIA(0.5f, ddCharacter.RefreshAllInidcators);
		
		while (!gotCallback)
		{
			yield return 0;
		}
		
		// After the dialog the hidden visuals return and the step moves on to CharacterId2.
		// Characters are clickable again except ddCharacter1, and buildings are not clickable.
		tut.SetActive(true);
		arrowTextures.SetActive(true);
		dimmerRenderer.enabled = true;
		dimmerCollider.enabled = true;
		bubble.SetActive(true);
		character.SetActive(true);
		OBMELIA_NGUI_Extender.SetText(label, "Unlock Johnny by giving him what he wants...");
		
		ddCharacter.clickable = true;
		ddCharacter1.thisClickable = false;
		ConcessionScript.clickable = false;
		
		// ddCharacter2 is assigned from this lookup; steps 12 to 16 use the field.
		ddCharacter ddChar = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId2);
		ddCharacter2 = ddChar;
		
		mainControl.camLookHere(ddChar.transform.position, true, true);
		mainControl.SetCamState(MainControlScript.CamState.NoControl);
		
		SetupArrowAndDimmerOverSceneObject(tut, ddChar.transform, 3f, 3.5f);
		
		// Any click on that character, reported through OnClickedCallback, completes the step;
		// OnCompleted removes the handler.
		Action<ddCharacter> OnClickedCharacter = delegate(ddCharacter clickedChar)
		{
			tut.CompleteAndDestroy();
		};
		
		ddChar.OnClickedCallback += OnClickedCharacter;
		
		tut.OnCompleted = (tutt) =>
		{
			ddChar.OnClickedCallback -= OnClickedCharacter;
		};
	}
	
	private IEnumerator Tutorial_Initial12()
	{
		var tut = Tutorial.Get("Tutorial_Initial12", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("12", true.ToString());
		
		yield return 0;
		
		tut.SetActive(false);
		
		// When step 11 is running, this waits for the unlock menu to open on CharacterId2, and the
		// predicate rejects openings for other characters. Otherwise it opens the menu for
		// ddCharacter2 directly.
		if (doingInitTut["11"].Bool())
		{
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.CharUnlockMenu, delegate(MenuScript menu) {
					if (park.CharUnlockMenu.Char != null && park.CharUnlockMenu.Char.data.ID == CharacterId2)
					{
						return true;
					}
					
					return false;
				}));
		}
		else
		{
			park.CharUnlockMenu.OpenMenu(ddCharacter2);
		}
		
		// The HUD is rebuilt if step 8 or step 11 is not running.
		if (!doingInitTut["8"].Bool() || !doingInitTut["11"].Bool())
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
	
			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);
	
			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
		}
		
		while (park.zoomingCamera)
		{
			yield return 0;
		}
		
		// From here the task menu may show its root, and popups are allowed again.
		park.TaskMenu.doNotActivateMenuRootOnOpen = false;
		
		canPopupsOpen = true;
		
		tut.SetActive(true);
		
		// This metric is sent when the step shows, not when it completes.
		Plugins.m.sendRGA("FTUE", "Johnny_Tap_1");

		// First entry of itemsShown. Its Key is the row whose FindButton is highlighted, and
		// First() throws when nothing is shown.
		var item = park.CharUnlockMenu.itemsShown.First();
		Transform firstItem = item.Key.FindRecursive("FindButton");
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= firstItem;
		ft.offsetSpace			= Space.Self;
		ft.offset 				= new Vector3(-18,6, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= firstItem;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(-2.5f, -15, -900);
		
		ObmeliaBtn btn = firstItem.GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn>(){btn};
		
		tut.OnCompleted = (tutt) =>
		{
			Plugins.m.sendRGA("FTUE", "Unlock_Johnny_Tap");
		};
	}

	private IEnumerator Tutorial_Initial13()
	{
		var tut = Tutorial.Get("Tutorial_Initial13", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("13", true.ToString());
		
		yield return 0;
		
		tut.SetActive(false);
		
		// When step 12 is running, this waits for ItemLocateMenu to open. Otherwise it waits for
		// the park and one more second, opens the menu on the item that the first entry of
		// CharacterId2's unlock group points to, and polls until the menu's item list is filled.
		if (doingInitTut["12"].Bool())
		{
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(ItemLocateMenu.Ref));
		}
		else
		{
			while (!park.loadedPark)
			{
				yield return 0;
			}
			
			yield return new WaitForSeconds(1f);
			
			var unlockItems = GenericEditor.GetGroup("Group_UnlockItems_" + CharacterId2);
			var item = GenericEditor.GetItem(unlockItems[0]["Pointer"]);
			
			canPopupsOpen = true;
			ItemLocateMenu.Ref.doNotActivateMenuRootOnOpen	= false;  // may be false if you go directly to the inventory menu
			ItemLocateMenu.Ref.OpenMenu(item);
			
			while (ItemLocateMenu.Ref.uiItems == null || ItemLocateMenu.Ref.uiItems.Count == 0)
			{
				yield return 0;
			}
			
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
	
			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);
	
			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
		}
		
		// Scrolling freezes and the Popup root fades in instantly before the step shows;
		// OnCompleted unfreezes scrolling.
		ItemLocateMenu.Ref.ScrollParent.enabled = false;
		
		GameObject popupRoot = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "Popup");
		GameUtil.FadePanelsRecursive(popupRoot, true, 0f);
		
		// FindItem
		tut.SetActive(true);
		
		Transform firstItem = ItemLocateMenu.Ref.uiItems.First().FindRecursive("FindItem");
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= firstItem.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset 				= new Vector3(-51, 33, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= firstItem.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		ObmeliaBtn btn = firstItem.GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn>(){btn};
		
		tut.OnCompleted = (tutt) => 
		{
			ItemLocateMenu.Ref.ScrollParent.enabled = true;
			
			// ddCharacter1 becomes clickable again, ahead of step 14 waiting for its task menu.
			ddCharacter1.thisClickable = true;
			Plugins.m.sendRGA("FTUE", "Johnny_BackPack_Go");
		};
	}
	
	private IEnumerator Tutorial_Initial14()
	{
		var tut = Tutorial.Get("Tutorial_Initial14", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("14", true.ToString());
		
		yield return 0;
		
		tut.SetActive(false);
		
		ddCharacter taskChar = null;
		
		if (doingInitTut["13"].Bool())
		{
			// When step 13 is running, this waits until the task menu opens on CharacterId1 with
			// prerequisites met, and the predicate also hides that character's own UI root.
			// Otherwise it makes ddCharacter2 unclickable, rebuilds the HUD and opens the task
			// menu after one second.
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.TaskMenu, delegate(MenuScript menu) 
			{
				if (tut.PrerequisitesCompleted() && park.TaskMenu.Char != null && park.TaskMenu.Char.data.ID == CharacterId1)
				{
					taskChar = park.TaskMenu.Char;
					OBMELIA_Class_Extenders.SetActive(taskChar.myUiRoot, false);
					return true;
				}
				
				return false;
			}));
		}
		else
		{
			ddCharacter2.thisClickable = false;
			
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
	
			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);
	
			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
			
			yield return new WaitForSeconds(1);
			park.TaskMenu.OpenMenu(ddCharacter1);
		}
		
		while (park.zoomingCamera)
		{
			yield return 0;
		}
		
		// The in-progress menu may show its root again, but speed-up and complete-now stay hidden
		// until SetupTutorials' restore handler.
		TaskInProgressMenu.Ref.doNotActivateMenuRootOnOpen = false;
		OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(TaskInProgressMenu.Ref, "ButtonSpeedUp"), false);
		OBMELIA_Class_Extenders.SetActive(OBMELIA_Class_Extenders.FindRecursive(TaskInProgressMenu.Ref, "ButtonCompleteNow"), false);
		
		ddCharacter2.thisClickable = false;
		
		tut.SetActive(true);
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		Transform dimmer = tut.FindRecursive("Dimmer");

		Transform taskOneClosePos		= null;
		
		// Unlike in step 6, other tasks stay visible. The loop stops at the first task with an
		// active uiUnLocked child, and the arrow and dimmer follow its StartButton with no offset.
		foreach (var task in park.TaskMenu.tasksShown)
		{
			Transform taskUILocked			= task.FindRecursive("uiUnLocked");
			if (taskUILocked.gameObject.activeSelf)
			{
				ObmeliaBtn taskOneStartBtn			= task.FindRecursive("StartButton").GetComponent<ObmeliaBtn>();
				taskOneClosePos					= taskOneStartBtn.transform;
				tut.buttonsToPress				= new List<ObmeliaBtn>(){taskOneStartBtn};
				break;
			}
		}

		if (taskOneClosePos)
		{
			var ft = arrow.gameObject.AddComponent<FollowTransform>();
			ft.toFollow				= taskOneClosePos;

			ft = dimmer.gameObject.AddComponent<FollowTransform>();
			ft.toFollow				= taskOneClosePos;
		}
		
		tut.OnCompleted = (tutt) =>
		{
			Plugins.m.sendRGA("FTUE", "Johnny_BackPack_Drac_Start");
		};
		
		// wait for the task to be collected and its rewards given
		bool gotTaskCollected = false;
		
		// Only a collection for CharacterId1 counts, and it also stops further clicks on
		// ddCharacter1.
		Action<TaskData> OnTaskCollected = (taskData) =>
		{
			if (taskData.charID == CharacterId1)
			{
				gotTaskCollected = true;
				ddCharacter1.thisClickable = false;
				Plugins.m.sendRGA("FTUE", "Johnny_BackPack_Drac_Completed");
			}
		};
		
		List<SerializableSortedStrings> rewards = null;
		
		// Keeps the first reward list given after subscribing and ignores any later ones.
		Action<List<SerializableSortedStrings>> OnRewardsGiven = (uiData) =>
		{
			if (rewards == null)
			{
				rewards = uiData;
			}
		};
		
		// Both handlers are added together. Rewards may arrive before or after the collection
		// signal, and the second wait covers either order; whichever list is given first is the
		// one reported.
		park.OnTaskCollectedCallback += OnTaskCollected;
		Rewards.OnRewardsGiven += OnRewardsGiven;
		
		while (!gotTaskCollected)
		{
			yield return 0;
		}
		
		park.OnTaskCollectedCallback -= OnTaskCollected;
		
		while (rewards == null)
		{
			yield return 0;
		}
		
		Rewards.OnRewardsGiven -= OnRewardsGiven;
		
		// Same choice as in step 7: the first HardCurrency or SoftCurrency entry, otherwise XP
		// with 0.
		MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.XP;
		int rewardValue = 0;
		
		foreach (var reward in rewards)
		{
			if (reward["metricType"] == "HardCurrency")
			{
				currencyType = MainControlScript.CurrencyTypes.HardCurrency;
				rewardValue = reward["Amount"].Int();
				break;
			}
			else if (reward["metricType"] == "SoftCurrency")
			{
				currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
				rewardValue = reward["Amount"].Int();
				break;
			}
		}
		
		Plugins.m.sendStoreRGA("FTUE", "Johnny_BackPack_Drac_Collect_Reward" + ";;;;;;;;;;Source", ((int)currencyType).ToString(), rewardValue.ToString(), mainControl.GetCurrency(currencyType).ToString());
	}
	
	private IEnumerator Tutorial_Initial15()
	{
		var tut = Tutorial.Get("Tutorial_Initial15", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("15", true.ToString());
		
		yield return 0;
		
		tut.SetActive(false);
		
		ddCharacter unlockableChar = null;
		
		// Ignores its arguments and rescans every park character on each inventory change. A
		// character whose own ID has a quantity of 0 or less, and whose unlock entries all have
		// Available at least equal to Left, becomes unlockableChar. Entries (Available 2, Left 2)
		// and (Available 3, Left 1) pass, and TrueForAll is also true for an empty list.
		Action<string, int> OnItemQuantityChanged = delegate(string id, int amount)
		{
			foreach (var aChar in park.ddCharacters)
			{
				if (Inventory.GetItemQuantity(aChar.data.ID) <= 0)
				{
					var charUnlockData = UnlockItemHelper.GetUnlockData(aChar.data.ID);
					
					if (charUnlockData != null && charUnlockData.TrueForAll(entry => entry["Available"].Int() >= entry["Left"].Int()))
					{
						unlockableChar = aChar;
						ddCharacter.clickable = false;
						break;
					}
				}
			}
		};
		
		bool waitForItems = true;
		
		// When step 14 is not running, this rebuilds the HUD, allows popups, makes ddCharacter1
		// the clickable character and checks ddCharacter2's unlock data directly. If ddCharacter2
		// already qualifies, the inventory wait is skipped.
		if (!doingInitTut["14"].Bool())
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
	
			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);
	
			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
			
			canPopupsOpen = true;
			ddCharacter2.thisClickable = false;
			ddCharacter1.thisClickable = true;
			ddCharacter1.npcWalkScript.AstarScript.movementEnabled = false;
			
			var unlockData = UnlockItemHelper.GetUnlockData(ddCharacter2.data.ID);
			
			if (unlockData != null && unlockData.TrueForAll(entry => entry["Available"].Int() >= entry["Left"].Int()))
			{
				unlockableChar = ddCharacter2;
				ddCharacter.clickable = false;
				waitForItems = false;
			}
			
			mainControl.camLookHere(ddCharacter1.transform.position, true, true);
			yield return StartCoroutine(mainControl.WaitForCamLookLerpToFinishCR());
		}
		
		// Waits for an inventory change that makes some character unlockable.
		if (waitForItems)
		{
			Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
			
			while (unlockableChar == null)
			{
				yield return 0;
			}
			
			Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
		}
		
		// 3.5 seconds pass before the step shows.
		yield return new WaitForSeconds(3.5f);
		
		Debug.Log("before bagpack collection ................");
		
		tut.SetActive(true);
		
		Transform bubble = tut.FindRecursive("TextBox").FindRecursive("Bubble");
		Transform character = tut.FindRecursive("TextBox").FindRecursive("Character");
		Transform arrowTextures = tut.FindRecursive("Arrow Pointing").FindRecursive("Textures");
		MeshRenderer dimmerRenderer = tut.FindRecursive("Dimmer").GetComponent<MeshRenderer>();
		MeshCollider dimmerCollider = tut.FindRecursive("Dimmer").GetComponent<MeshCollider>();
		
		GameObject uiNormalModeRoot = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
		Transform anchorTopRight = uiNormalModeRoot.FindRecursive("Anchor Top Right");
		Transform menuSliderBtn = uiNormalModeRoot.FindRecursive("Main Menu Button");
		
		// The main menu slider button is shown with its collider off and OpenMainMenuSlider is
		// called. The bubble and character show, without arrow or dimmer, until no doobers remain
		// queued. OpenMainMenuSlider is then called again, and half a second later the slider
		// objects are hidden and the collider, dimmer and arrow restored.
		uiNormalModeRoot.SetActive(true);
		anchorTopRight.SetActive(true);
		menuSliderBtn.SetActive(true);
		menuSliderBtn.GetComponent<BoxCollider>().enabled = false;
		park.OpenMainMenuSlider();
		
		dimmerCollider.enabled = false;
		bubble.SetActive(true);
		character.SetActive(true);
		arrowTextures.SetActive(false);
		dimmerRenderer.enabled = false;
		
		while (SplashDooberScript.queuedDoobers != null && SplashDooberScript.queuedDoobers.Count > 0)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		Debug.Log("after bagpack collection ................");
		
		park.OpenMainMenuSlider();
		
		yield return new WaitForSeconds(0.5f);
		
		uiNormalModeRoot.SetActive(false);
		anchorTopRight.SetActive(false);
		menuSliderBtn.SetActive(false);
		menuSliderBtn.GetComponent<BoxCollider>().enabled = true;
		
		dimmerCollider.enabled = true;
		bubble.SetActive(false);
		character.SetActive(false);
		arrowTextures.SetActive(true);
		dimmerRenderer.enabled = true;
		
		// Characters become clickable, ddCharacter2 included. The highlight goes to whichever
		// character qualified, which on the inventory path may be a different character.
		ddCharacter.clickable = true;
		ddCharacter2.thisClickable = true;
		
		mainControl.camLookHere(unlockableChar.transform.position, true, true);
		mainControl.SetCamState(MainControlScript.CamState.NoControl);
		
		SetupArrowAndDimmerOverSceneObject(tut, unlockableChar.transform, 3f, 3.5f);
		
		Action<ddCharacter> OnClickedCharacter = delegate(ddCharacter clickedChar)
		{
			tut.CompleteAndDestroy();
		};
		
		unlockableChar.OnClickedCallback += OnClickedCharacter;
		
		// Turns back on ddCharacter1's walk script, which step 1 switched off, and re-enables task
		// menu scrolling when step 6 had frozen it.
		tut.OnCompleted = (tutt) =>
		{
			unlockableChar.OnClickedCallback -= OnClickedCharacter;
			
			ddCharacter ddChar1 = park.ddCharacters.FirstOrDefault(entry => entry.data.ID == CharacterId1);
			ddChar1.npcWalkScript.enabled = true;
			
			if (taskMenuDragPanel)
			{
				taskMenuDragPanel.enabled = true;
			}
			
			Plugins.m.sendRGA("FTUE", "JohnnyTap_2");
		};
	}
	
	private IEnumerator Tutorial_Initial16()
	{
		var tut = Tutorial.Get("Tutorial_Initial16", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("16", true.ToString());
		
		yield return 0;
		
		tut.SetActive(false);
		
		// When step 15 is running, this waits for the unlock menu to open on any character with
		// prerequisites met. Otherwise it rebuilds the HUD and opens the menu for ddCharacter2
		// after one second.
		if (doingInitTut["15"].Bool())
		{
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.CharUnlockMenu, delegate(MenuScript menu) {
				
				if (tut.PrerequisitesCompleted() && park.CharUnlockMenu.Char != null)
				{
					return true;
				}
				
				return false;
			}));
		}
		else
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
	
			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);
	
			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
			
			yield return new WaitForSeconds(1f);
			park.CharUnlockMenu.OpenMenu(ddCharacter2);
		}
		
		while (park.zoomingCamera)
		{
			yield return 0;
		}
		
		tut.SetActive(true);
		
		// Quest completions reach QuestCompletedMenu again, reversing step 1, while the quest menu
		// root stays hidden on open.
		QuestManager.OnCompletedCallback			+= QuestCompletedMenu.OnQuestCompleted;
		QuestMenu.Ref.doNotActivateMenuRootOnOpen	= true;
		
		var item = park.CharUnlockMenu.itemsShown.First();
		Transform firstItem = item.Key.FindRecursive("SubmitButton");
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= firstItem;
		ft.offsetSpace			= Space.Self;
		ft.offset 				= new Vector3(0, 23, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= firstItem;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		ObmeliaBtn btn = firstItem.GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn>(){btn};
		
		// Submitting makes buildings clickable again and shows the store button again, hidden
		// since step 8.
		tut.OnCompleted = (tutt) =>
		{
			ConcessionScript.clickable = true;
			
			Plugins.m.sendRGA("FTUE", "Johnny_SubmitItem");
			
			GameObject uiNormalMode_2 = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn storeBtn = uiNormalMode_2.FindRecursive("Store Button").GetComponent<ObmeliaBtn>();
			OBMELIA_Class_Extenders.SetActive(storeBtn, true);
		};
		
		// After the step is set up, this waits for the dialog menu to open on one specific dialog
		// item, ignoring others, and logs its start, skips and end.
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CharacterDialogMenu.Ref,  delegate(MenuScript menu) {
			
			if(CharacterDialogMenu.Ref.currentDialog != null && CharacterDialogMenu.Ref.currentDialog.data.ID == "1ea45869-827d-4700-b6ef-6e377d1142d5")
			{
				return true;
			}
			
			return false;
		}));
		
		Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_4_Start");
		
		dialogSkipMetricSubEvent = "Drac_Johnny_Conv_4_Skip";
		CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;
		
		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref));
		
		Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_4_End");
		
		dialogSkipMetricSubEvent = string.Empty;
		CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
	}
	
	private IEnumerator Tutorial_Initial17()
	{
		var tut = Tutorial.Get("Tutorial_Initial17", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("17", true.ToString());
		
		yield return 0;
		
		tut.SetActive(true);
		
		GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
		ObmeliaBtn storeBtn = uiNormalMode.FindRecursive("Store Button").GetComponent<ObmeliaBtn>();
		
		// The step's active state follows the store button object through matchActiveState.
		tut.matchActiveState = storeBtn.gameObject;
		
		while (!tut.tutorialActive)
		{
			yield return 0;
		}
		
		// Once active, the step is hidden and cleared as the active tutorial while the dialog
		// runs. It is activated and set as activeTutorial again before the store button is
		// highlighted.
		tut.SetActive(false);
		Tutorial.activeTutorial = null;
		
		// disable character dialog menu background
		GameUtil.FadePanelsRecursive(CharacterDialogMenu.Ref, true, 0f);
		
		bool gotDialogCallack = false;
		
		CharacterDialogMenu.QueueDialog(GenericEditor.GetItem("e0544b15-7e4d-4778-a0e1-258bbf5c721f"), delegate()
		{
			gotDialogCallack = true;
			
			Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_4_End");
			
			dialogSkipMetricSubEvent = string.Empty;
			CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
		}, true);
		
		Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_4_Start");
		
		dialogSkipMetricSubEvent = "Drac_Johnny_Conv_4_Skip";
		CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;
		
		while (!gotDialogCallack)
		{
			yield return 0;
		}
		
		GameUtil.FadePanelsRecursive(uiNormalMode, true, 0f);
		QuestMenu.Ref.doNotActivateMenuRootOnOpen		= true;
		
		GameObject uiCommon = null;
		
		// When step 16 ran, this calls Achievements.MasterOfTechnology and waits for facebookPopup
		// to close, with the store button, buildings and characters blocked meanwhile. Otherwise
		// it rebuilds the HUD, this time showing the children of the bottom-right anchor.
		if (doingInitTut["16"].Bool())
		{
			bool gotCallback = false;
			
			Action OnFbPopupClosed = delegate()
			{
				gotCallback = true;
				Plugins.m.sendRGA("FTUE", "MOT_Post_To_Facebook_Close");
			};
			
			Action<bool> FbPostCallback = null;
			// Declared null first so the delegate can remove itself; it logs whether the post
			// succeeded.
			FbPostCallback = delegate(bool success)
			{
				Plugins.m.FacebookPostCallback -= FbPostCallback;
				
				if (success)
				{
					Plugins.m.sendRGA("FTUE", "MOT_Post_To_Facebook_Success");
				}
				else
				{
					Plugins.m.sendRGA("FTUE", "MOT_Post_To_Facebook_Unsuccessful");		
				}
			};
			
			facebookPopup.OnClosedCallback			+= OnFbPopupClosed;
			Plugins.m.FacebookPostCallback			+= FbPostCallback;
			
			Achievements.MasterOfTechnology();
			
			OBMELIA_Class_Extenders.SetActive(storeBtn, false);
			ConcessionScript.clickable 				= false;
			ddCharacter.clickable					= false;
			// The timeout counts down only in frames where facebookPopup.Ref is absent. An open
			// popup can therefore stay as long as it likes, while one that never appears releases
			// the step after about 5 seconds, roughly 300 frames at 60 fps.
			float failSafeTimeout					= 5f;
			
			while (!gotCallback && failSafeTimeout > 0f)
			{
				if (!facebookPopup.Ref)
				{
					failSafeTimeout					-= Time.deltaTime;
				}
				
				yield return 0;
			}
			
			if (!gotCallback)
			{
				Debug.LogError("facebookPopup failed to open, progressing the tutorial");
			}
			
			facebookPopup.OnClosedCallback			-= OnFbPopupClosed;
			
			OBMELIA_Class_Extenders.SetActive(storeBtn, true);
		}
		else
		{
			uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
	
			GameUtil.FadePanelsRecursive(uiNormalMode, true, 1f);
	
			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, true);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
		}
		
		// accept quest for the player
		Quest quest = mainControl.quests.FirstOrDefault(a => a.questID == "4f8deb95-b6fa-425c-a2db-9ba2235e380e");
		
		// Uses the quest from mainControl.quests when present; otherwise it creates one for
		// CharacterId1 and adds it. Either way the quest is then accepted.
		if (quest == null)
		{
			quest = new Quest(CharacterId1, "4f8deb95-b6fa-425c-a2db-9ba2235e380e"); // talk abot store tut
			
			mainControl.quests.Add(quest);
		}
		
		QuestManager.AcceptQuest(quest);

		Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_5_Start");
		
		dialogSkipMetricSubEvent = "Drac_Johnny_Conv_5_Skip";
		CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;
		
		// Waits for the dialog menu to close, tracking conversation 5's start, skips and end
		// around it.
		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(CharacterDialogMenu.Ref));
		
		Plugins.m.sendRGA("FTUE", "Drac_Johnny_Conv_5_End");
		
		dialogSkipMetricSubEvent = string.Empty;
		CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
		
		// The step becomes the active tutorial again, with the store button as its only accepted
		// press.
		tut.SetActive(true);
		Tutorial.activeTutorial = tut;
		tut.buttonsToPress = new List<ObmeliaBtn>(){storeBtn};
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= storeBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -1000);
		
		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= storeBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		
		// Pressing the store button hides it again.
		tut.OnCompleted = (tutt) =>
		{
			OBMELIA_Class_Extenders.SetActive(storeBtn, false);
			
			Plugins.m.sendRGA("FTUE", "Virtual_Item_Shop_Tap_2");
		};
	}
	
	private IEnumerator Tutorial_Initial18()
	{
		var tut = Tutorial.Get("Tutorial_Initial18", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("18", true.ToString());
		
		yield return 0;
		
		tut.SetActive(true);
		// No button or highlight: the step completes as soon as its OnActivated callback fires.
		tut.OnActivated = (tutt) =>
		{
			tut.CompleteAndDestroy();
		};
	}
	
	private IEnumerator Tutorial_Initial19()
	{
		var tut = Tutorial.Get("Tutorial_Initial19", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("19", true.ToString());
		
		yield return 0;

		// When step 17 is not running, this hides the bottom anchors and the top-right anchor,
		// waits one second and opens the store on BuildingId2. Unlike the other rebuilds,
		// uiNormalMode is not faded here.
		if (!doingInitTut["17"].Bool())
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			ObmeliaBtn questTrayBtn = uiNormalMode.FindRecursive("Quest Button").GetComponent<ObmeliaBtn>();
	
			Transform botRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			GameUtil.SetChildrenActive(botRight, false);
			Transform botLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			GameUtil.SetChildrenActive(botLeft, false);
			OBMELIA_Class_Extenders.SetActive(uiNormalMode.FindRecursive("Anchor Top Right"), false);
			
			yield return new WaitForSeconds(1f);
			park.StoreMenu.OpenMenu(BuildingId2);
		}
		
		tut.SetActive(true);
		
		while (!tut.tutorialActive)
		{
			yield return 0;
		}
		
		// Store scrolling freezes, and BuildingId2's entry is highlighted the same way as in step
		// 8.
		UIDraggablePanel storeDragPanel = park.StoreMenu.GetComponentInChildren<UIDraggablePanel>();
		storeDragPanel.enabled = false;

		StoreItemData storeItemData = park.StoreMenu.storeItems.FirstOrDefault(entry => entry.ToolId == BuildingId2);
		ObmeliaBtn btn = storeItemData.sceneObject.GetComponent<ObmeliaBtn>();

		tut.buttonsToPress = new List<ObmeliaBtn>(){btn};

		Transform storeBtn = storeItemData.sceneObject.FindRecursive("Button Parent");
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= storeBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -1000);

		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= storeBtn.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		// The cancel button is drawn disabled through the override until step 20 resets it, and
		// characters are blocked globally.
		park.OverrideCancelButtonColor = OverrideCancelEditButtonColor;
		
		ddCharacter.clickable	= false;
		
		// Logs the purchase with balance minus cost, unlocks the camera and fades the edit buttons
		// in. 0.1 seconds later it re-enables scrolling, hides sell and path edit, makes cancel
		// unclickable and shows rotate.
		tut.OnCompleted = (tutt) =>
		{
			ViewableItem item = GenericEditor.GetItem(BuildingId2);
			MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(item);
			int cost = ToolHelper.GetItemCost(item, 1);
			int balance = mainControl.GetCurrency(currencyType) - cost;
			
			Plugins.m.sendStoreRGA("FTUE", "Buy_Laboratory" + ";;;;;;;;;;Sink", ((int)currencyType).ToString(), cost.ToString(), balance.ToString());
			
			mainControl.SetCamState(MainControlScript.CamState.Normal);
			GameUtil.FadePanelsRecursive(park.EditModeButtons, true, 1f);
			
			this.InvokeOBMELIA(0.1f, () => 
			{
				storeDragPanel.enabled = true;
				
				// don't let the player flip and sell the building
				park.btnEdit_Sell.SetActive(false);
				park.btnEdit_EditPaths.SetActive(false);
				park.btnEdit_Cancel.clickable = false;
				park.btnEdit_Rotate.SetActive(true);
			});
		};
	}
	
	private IEnumerator Tutorial_Initial20()
	{
		var tut = Tutorial.Get("Tutorial_Initial20", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("20", true.ToString());
		
		yield return 0;
		
		bool gotEditConfirmed = false;
		
		// When step 17 is not running, the edit buttons are faded in here.
		if (!doingInitTut["17"].Bool())
		{
			GameUtil.FadePanelsRecursive(park.EditModeButtons, true, 1f);
		}
		
		while (!tut.PrerequisitesCompleted())
		{
			yield return 0;
		}
		
		// Only BuildingId2 keeps its own click switch on.
		foreach (var building in mainControl.concessionDatas)
		{
			if (building.data.ID == BuildingId2)
			{
				building.sceneObject.thisClickable = true;
			}
			else
			{
				building.sceneObject.thisClickable = false;
			}
		}
		
		GameObject laboratory = null;
		
		// When step 19 is running, this waits for an edit confirmation while the edited decoration
		// is BuildingId2 and keeps the confirmed object. Otherwise, after one second, it takes the
		// existing BuildingId2 concession from mainControl.
		if (doingInitTut["19"].Bool())
		{
			Action<GameObject> OnEditConfirmed = delegate(GameObject editObj)
			{
				if (park.currentEditDecoration != null && (bool)park.currentEditDecoration.data && park.currentEditDecoration.data.ID == BuildingId2)
				{
					laboratory = editObj;
					gotEditConfirmed = true;
				}
			};
			
			park.OnEditConfirmed += OnEditConfirmed;
			
			while (!gotEditConfirmed)
			{
				yield return 0;
			}
			
			park.OnEditConfirmed -= OnEditConfirmed;
		}
		else
		{
			yield return new WaitForSeconds(1f);
			
			ConcessionData laboratoryData = mainControl.concessionDatas.FirstOrDefault(entry => entry.data.ID == BuildingId2);
			laboratory = laboratoryData.sceneObject.gameObject;
		}
		
		Plugins.m.sendRGA("FTUE", "Laboratory_Edit_Done_1");
		
		// Clears step 19's cancel colour override and restores every edit button.
		park.OverrideCancelButtonColor = null;
		park.btnEdit_Cancel.SetActive(true);
		park.btnEdit_Sell.SetActive(true);
		park.btnEdit_EditPaths.SetActive(true);
		park.btnEdit_Rotate.SetActive(true);
		park.btnEdit_Cancel.clickable = true;
		
		ConcessionScript.clickable = true;
		
		ConcessionScript concession = laboratory.GetComponent<ConcessionScript>();
		
		// The build menu may show its root again, undoing step 10.
		park.BUgMenu.doNotActivateMenuRootOnOpen = false;
		
		tut.SetActive(true);
		
		// If BuildingId2 finishes construction while this step exists, the handler completes this
		// step and step 21. OnCompleted removes the handler and reopens character clicks.
		Action<ConcessionData> OnConstructionFinished = delegate(ConcessionData cs)
		{
			if (cs.data.ID == BuildingId2 && tut)
			{
				tut.CompleteAndDestroy();
				
				Tutorial nextTut = Tutorial.Get("Tutorial_Initial21", this.transform);
				
				if (nextTut)
				{
					nextTut.CompleteAndDestroy();
				}
			}
		};
		
		ConcessionScript.OnConstructionFinishedCallback += OnConstructionFinished;
		
		tut.OnCompleted = (tutt) =>
		{
			ddCharacter.clickable = true;
			ConcessionScript.OnConstructionFinishedCallback -= OnConstructionFinished;
		};
		
		mainControl.camLookHere(laboratory.transform.position, true, true);
		mainControl.SetCamState(MainControlScript.CamState.NoControl);
		
		// The dimmer sits 1.3 units above the building instead of the default 3.
		SetupArrowAndDimmerOverSceneObject(tut, laboratory.transform, 1.3f, 3.5f);
		
		// give the player enough hard currency to complete the construction now
		mainControl.AdjustHardCurrency(TimerSpeedUpMenu.CalculateDynamicSpeedUpPrice((DateTime)concession.concessionData.constructionFinishTime, MainControlScript.CurrencyTypes.HardCurrency));
		
		// The step ends when BUgMenu opens, unless the construction handler has already destroyed
		// it; the tut check guards against completing twice.
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.BUgMenu));
		
		if (tut)
		{
			tut.CompleteAndDestroy();
		}
	}
	
	private IEnumerator Tutorial_Initial21()
	{
		var tut = Tutorial.Get("Tutorial_Initial21", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		doingInitTut.Add("21", true.ToString());
		
		yield return 0;
		
		// When step 19 is not running, uiCommon is faded in.
		if (!doingInitTut["19"].Bool())
		{
			GameObject uiCommon = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiCommon");
			GameUtil.FadePanelsRecursive(uiCommon, true, 0f);
		}
		
		bool gotCallback = false;
		
		// When step 20 is running, a separate watcher coroutine sets gotCallback when BUgMenu
		// opens on BuildingId2. It is not yielded on, so the loop below also ends if this Tutorial
		// is destroyed, as step 20's construction handler does.
		if (doingInitTut["20"].Bool())
		{
			StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.BUgMenu, delegate (MenuScript menu)
			{
				gotCallback = park.BUgMenu.selectedBuildingData.data.ID == BuildingId2;
				
				return gotCallback;
			}));
			
			while (!gotCallback && tut)
			{
				yield return 0;
			}
		}
		else
		{
			// Otherwise the camera goes to BuildingId2, and after one second BUgMenu opens on it.
			ConcessionData laboratoryData = mainControl.concessionDatas.FirstOrDefault(entry => entry.data.ID == BuildingId2);
			mainControl.camLookHere(laboratoryData.sceneObject.transform.position);
			
			yield return new WaitForSeconds(1f);
			
			park.BUgMenu.OpenMenu(laboratoryData);
		}
		
		canPopupsOpen = true;
		
		// Everything below runs only while the Tutorial still exists; if construction completed
		// it, the coroutine ends here.
		if (tut)
		{
			tut.SetActive(true);
			ObmeliaBtn btn = park.BUgMenu.FindRecursive("ButtonCompleteNow").GetComponent<ObmeliaBtn>();
			
			Transform arrow = tut.FindRecursive("Arrow Pointing");
			var ft = arrow.gameObject.AddComponent<FollowTransform>();
			ft.toFollow				= btn.transform;
			ft.offsetSpace			= Space.Self;
			ft.offset = new Vector3(0, 0, -1000);

			Transform dimmer = tut.FindRecursive("Dimmer");
			ft = dimmer.gameObject.AddComponent<FollowTransform>();
			ft.toFollow				= btn.transform;
			ft.offsetSpace			= Space.Self;
			ft.offset = new Vector3(0, 0, -900);
			
			// Waits until BUgMenu closes.
			yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(park.BUgMenu));
			
			ConcessionScript.clickable = true;
			
			ViewableItem buildingData = GenericEditor.GetItem(BuildingId2);
			
			// Unlike step 11, the default here is XP with 0 when the building defines no
			// construction reward.
			MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.XP;
			int reward = 0;
			
			if (!string.IsNullOrEmpty(buildingData["Soft Currency Reward On Construction Complete"]))
			{
				currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
				reward = buildingData["Soft Currency Reward On Construction Complete"].Int();
			}
			else if (!string.IsNullOrEmpty(buildingData["Hard Currency Reward On Construction Complete"]))
			{
				currencyType = MainControlScript.CurrencyTypes.HardCurrency;
				reward = buildingData["Hard Currency Reward On Construction Complete"].Int();
			}
			
			// The balance is reported as current currency plus the reward: 200 coins and a reward
			// of 50 give 250.
			int balance = mainControl.GetCurrency(currencyType) + reward;

			// The complete-now metric takes its currency type and cost from TimerSpeedUpMenu.Ref's
			// last complete-now values.
			Plugins.m.sendStoreRGA("FTUE", "Laboratory_Complete_Now" + ";;;;;;;;;;Sink", ((int)TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType).ToString(), TimerSpeedUpMenu.Ref.lastCompleteNowCost.ToString(), 						mainControl.GetCurrency(TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType).ToString());
			
			// turn off tut pics
			tut.FindRecursive("TextBox").FindRecursive("Bubble").SetActive(false);
			tut.FindRecursive("TextBox").FindRecursive("Character").SetActive(false);
			tut.FindRecursive("Arrow Pointing").FindRecursive("Textures").SetActive(false);
			tut.FindRecursive("Dimmer").GetComponent<MeshRenderer>().enabled = false;
			tut.FindRecursive("Dimmer").GetComponent<MeshCollider>().enabled = false;
			
			// All scene clicks are blocked for two seconds, then reopened.
			ConcessionScript.clickable = false;
			ddCharacter.clickable = false;
			
			yield return new WaitForSeconds(2f);
			
			ConcessionScript.clickable = true;
			ddCharacter.clickable = true;
			
			GameObject uiNormalMode = System.Linq.Enumerable.FirstOrDefault(allUi, entry => entry.name == "uiNormalMode");
			Transform AnchorTopRight = uiNormalMode.FindRecursive("Anchor Top Right");
			Transform MenuSliderBtn = uiNormalMode.FindRecursive("Main Menu Button");
			Transform AnchorBottomLeft = uiNormalMode.FindRecursive("Anchor Bottom Left");
			Transform QuestButton = AnchorBottomLeft.FindRecursive("Quest Button");
			Transform CharactersButton = AnchorBottomLeft.FindRecursive("Characters Button");
			Transform AnchorBottomRight = uiNormalMode.FindRecursive("Anchor Bottom Right");
			Transform EditModeButton = AnchorBottomRight.FindRecursive("Edit Mode Button");
			Transform StoreButton = AnchorBottomRight.FindRecursive("Store Button");
			Transform CameraButton = AnchorBottomRight.FindRecursive("CameraButton");
			Transform InboxButton = AnchorBottomRight.FindRecursive("Inbox Button");
			Transform VisitButton = AnchorBottomRight.FindRecursive("SelectMap");
			
			// The full HUD, main menu slider included, is shown while HelpMenu is open with
			// showSettingText on, and hidden again after it closes.
			uiNormalMode.SetActive(true);
			AnchorTopRight.SetActive(true);
			MenuSliderBtn.SetActive(true);
			park.OpenMainMenuSlider();
			AnchorBottomLeft.SetActive(true);
			QuestButton.SetActive(true);
			CharactersButton.SetActive(true);
			AnchorBottomRight.SetActive(true);
			EditModeButton.SetActive(true);
			StoreButton.SetActive(true);
			CameraButton.SetActive(true);
			InboxButton.SetActive(true);
			
			HelpMenu.showSettingText = true;
			HelpMenu.Ref.OpenMenu();
			Debug.Log("after open...........");
			
			yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(HelpMenu.Ref));
			
			HelpMenu.showSettingText = false;
			
			uiNormalMode.SetActive(false);
			AnchorTopRight.SetActive(false);
			MenuSliderBtn.SetActive(false);
			park.OpenMainMenuSlider();
			AnchorBottomLeft.SetActive(false);
			QuestButton.SetActive(false);
			CharactersButton.SetActive(false);
			AnchorBottomRight.SetActive(false);
			EditModeButton.SetActive(false);
			StoreButton.SetActive(false);
			CameraButton.SetActive(false);
			InboxButton.SetActive(false);
			
			tut.CompleteAndDestroy();
			
			
			if (tut)
			{
				tut.CompleteAndDestroy();
			}
			else
			{
				Plugins.m.sendStoreRGA("FTUE", "Laboratory_Complete_Now" + ";;;;;;;;;;Sink", ((int)TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType).ToString(), TimerSpeedUpMenu.Ref.lastCompleteNowCost.ToString(), 						mainControl.GetCurrency(TimerSpeedUpMenu.Ref.dynamicPriceCurrencyType).ToString());
			}
			
			// Unity treats a yielded integer as a one-frame wait.
			yield return 2;
			
			// After the dialog menu opens, the reward metric is sent and skips are tracked under
			// Frank_Drac_Conv_1_Skip. Tracking ends when the quest menu, whose root flag is
			// cleared just before, opens; completedQuestsQueue is then emptied.
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CharacterDialogMenu.Ref));
			Plugins.m.sendStoreRGA("FTUE", "Laboratory_Collect_Reward" + ";;;;;;;;;;Source", ((int)currencyType).ToString(), reward.ToString(), balance.ToString());
			
			Plugins.m.sendRGA("FTUE", "Frank_Drac_Conv_1_Start");
			
			dialogSkipMetricSubEvent = "Frank_Drac_Conv_1_Skip";
			CharacterDialogMenu.Ref.OnSkippedDialog += OnSkippedDialog;
			
			QuestMenu.Ref.doNotActivateMenuRootOnOpen = false;
			yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(QuestMenu.Ref));
			
			Plugins.m.sendRGA("FTUE", "Frank_Drac_Conv_1_End");
			
			dialogSkipMetricSubEvent = string.Empty;
			CharacterDialogMenu.Ref.OnSkippedDialog -= OnSkippedDialog;
			
			QuestCompletedMenu.completedQuestsQueue.Clear();
		}
	}
	
	private IEnumerator Tutorial_LandExpansion1(bool doingInitialTutorials)
	{
		var tut = Tutorial.Get("Tutorial_LandExpansion1", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		// wait for the land expansion quest
		
		string questId = "db6fc1fa-8cc9-4df4-a171-1ee1686bfa3d";
		// Expansion purchases stay off until the step shows its target.
		ExpansionScript.purchaseEnabled = false;
		bool gotQuest = false;
		Quest q = null;
		
		// Catches acceptance of the land expansion quest and keeps the quest menu root hidden on
		// open.
		Action<Quest> OnQuestAccepted = (quest) =>
		{
			if (quest.questID == questId)
			{
				gotQuest = true;
				q = quest;
				
				QuestMenu.Ref.doNotActivateMenuRootOnOpen		= true;
			}
		};
		
		QuestManager.OnAcceptedCallback += OnQuestAccepted;
		
		// An already accepted copy of the quest is used when present. Otherwise the step waits for
		// player level 4 or above, then creates the quest for CharacterId1, accepts it and adds it
		// to mainControl.quests.
		var acceptedQuests = QuestManager.GetQuests(QuestState.accepted, delegate(Quest entry) {
			return entry.questID == questId;
		});
		
		if (acceptedQuests != null && acceptedQuests.Count > 0)
		{
			q = acceptedQuests[0];
			gotQuest = true;
		}
		else
		{
			bool playerLeveledUp = false;
			
			// A local delegate, separate from this class's OnPlayerLevelUp method; it releases the
			// wait at level 4 or above.
			Action OnPlayerLevelUp = delegate()
			{
				if (mainControl.PlayerLevel >= 4)
				{
					playerLeveledUp = true;
				}
			};
			
			MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
			
			// if they are higher than the level to unlock the quest, accept it for them
			if (mainControl.PlayerLevel >= 4)
			{
				playerLeveledUp = true;
			}
			
			while (!playerLeveledUp)
			{
				yield return 0;
			}
			
			MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
			
			q = new Quest(CharacterId1, questId); // land expansion quest
			
			QuestManager.AcceptQuest(q);
			
			mainControl.quests.Add(q);
		}
		
		// On the level-up path, gotQuest is set only by the OnAcceptedCallback handler.
		while (!gotQuest)
		{
			yield return 0;
		}
		
		QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = true;
		QuestManager.OnAcceptedCallback -= OnQuestAccepted;

		// Waits until no dialog is queued and none of park.MenuRootsToCheck is active in the
		// hierarchy.
		while (CharacterDialogMenu.dialogsQueued.Count > 0 || System.Linq.Enumerable.Any(park.MenuRootsToCheck, delegate (GameObject entry) {
				return entry.activeInHierarchy;
			}))
		{
			yield return 0;
		}
		
		tut.SetActive(true);
		
		while (!tut.tutorialActive)
		{
			yield return 0;
		}
		
		QuestMenu.Ref.doNotActivateMenuRootOnOpen = false;
		ExpansionScript.purchaseEnabled = false;
		
		ExpansionScript expansion = null;
		
		// The first objective of type Clear Land Expansion names the expansion; when there is
		// none, GetExpansion is called with null.
		foreach (var obj in q.objectives)
		{
			if (obj["Objective"] == "Clear Land Expansion")
			{
				expansion = ExpansionScript.GetExpansion(obj["Land Expansion"]);
				break;
			}
		}
		
		if (expansion == null)
		{
			expansion = ExpansionScript.GetExpansion(null);
		}
		
		// give the player the money to buy the expansion, once
		if (!Client.GetBool("tutorialComplete_Tutorial_LandExpansion1_Currency Given"))
		{
			// The grant is the expansion's cost for quantity 1, added in its own currency, and the
			// Client flag keeps it to a single grant.
			int itemCost = ToolHelper.GetItemCost(expansion.data, 1);
			MainControlScript.CurrencyTypes currencyType = ToolHelper.GetCurrencyType(expansion.data);
			mainControl.AdjustCurrency(itemCost, currencyType);
			
			Client.SetBool("tutorialComplete_Tutorial_LandExpansion1_Currency Given", true);
		}
		
		ExpansionScript.purchaseEnabled = true;
		
		SetupArrowAndDimmerOverSceneObject(tut, expansion.transform, 3f, 3.5f);
		
		mainControl.SetCamState(MainControlScript.CamState.NoControl);
		MainControlScript.Instance.camLookHere(expansion.transform.position, true, true);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(park.ExpansionMenu));
		
		// Completes when ExpansionMenu opens. The completion flag is then written false, and only
		// step 2's OnCompleted writes it true.
		tut.CompleteAndDestroy();
		Client.SetBool("tutorialComplete_Tutorial_LandExpansion1", false);
	}
	
	private IEnumerator Tutorial_LandExpansion2()
	{
		var tut = Tutorial.Get("Tutorial_LandExpansion2", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		// wait for menu open
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(PurchaseConfirmMenu.Ref, delegate(MenuScript menu) {
			return PurchaseConfirmMenu.Ref.itemData["Tag"] == "Expansion";
		}));
		
		tut.SetActive(true);
		ObmeliaBtn yesButton = PurchaseConfirmMenu.Ref.FindRecursive("ConfirmPurchase").GetComponent<ObmeliaBtn>();
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow							= yesButton.transform;
		ft.offsetSpace						= Space.Self;
		ft.offset 							= new Vector3(0,0, -1000);

		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= yesButton.transform;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		tut.buttonsToPress = new List<ObmeliaBtn>(){yesButton};
		
		// Re-enables the back button, the quest completed menu root and camera control, and marks
		// the land expansion sequence complete.
		tut.OnCompleted = (tutt) =>
		{
			mainControl.GameInput.backButtonEnabled = true;
			
			QuestCompletedMenu.Ref.doNotActivateMenuRootOnOpen = false;
			
			mainControl.SetCamState(MainControlScript.CamState.Normal);
			
			Client.SetBool("tutorialComplete_Tutorial_LandExpansion1", true);
		};
	}
	
	private IEnumerator Tutorial_Kitchen1()
	{
		// wait for Kitchen to be unlocked
		var tut = Tutorial.Get("Tutorial_Kitchen1", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		// kitchen tutorial complete, don't show this one
		if (Client.GetBool("tutorialComplete_Tutorial_Kitchen7"))
		{
			Debug.LogError("Do not show Tutorial_Kitchen1, kitchen tutorial is complete");
			// The kitchen steps are finished, so this also marks Kitchen5 complete and removes
			// this step.
			Client.SetBool("tutorialComplete_Tutorial_Kitchen5", true);
			tut.CompleteAndDestroy();
			yield break;
		}
		
		tut.SetActive(false);
		
		// find kitchen building
		ConcessionData kitchen = null;
		
		Quest quest = null;
		
		string questId = "f6e1d917-a371-4078-921c-e8e3b5bffff2"; // offer food
		
		Action<ConcessionData> OnConstructionFinished = delegate(ConcessionData aBuilding) {
			if (aBuilding.data["Building Type"] == "Kitchen")
			{
				kitchen = aBuilding;
			}
		};
		
		// Only the first Kitchen-type concession is checked. While it is under construction,
		// kitchen stays null until OnConstructionFinished reports a Kitchen.
		foreach (var cData in mainControl.concessionDatas)
		{
			if (cData.data["Building Type"] == "Kitchen")
			{
				if (!cData.underConstruction)
				{
					kitchen = cData;
				}
				
				break;
			}
		}
		
		// Records the offer-food quest when the quest menu closes while showing it; an accepted
		// copy in mainControl.quests is taken up front.
		Action<MenuScript> OnMenuClosed = delegate(MenuScript menu) 
		{
			if (menu == QuestMenu.Ref && QuestMenu.Ref.questDisplayed && QuestMenu.Ref.questDisplayed.questID == questId)
			{
				quest = QuestMenu.Ref.questDisplayed;
			}
		};
		
		foreach (var q in mainControl.quests)
		{
			if (q.questID == questId && q.state == QuestState.accepted)
			{
				quest = q;
				break;
			}
		}
		
		// The waits below need a finished kitchen whose character is unlocked, then a closed quest
		// menu, then an empty dialog queue with the dialog menu closed.
		ConcessionScript.OnConstructionFinishedCallback += OnConstructionFinished;
		MenuScript.OnMenuClosedCallback += OnMenuClosed;
		
		// wait for kitchen to unlock
		while (kitchen == null || !kitchen.sceneObject.myCharacter.unlocked)
		{
			yield return 0;
		}
		
		while (QuestMenu.Ref.isOpen)
		{
			yield return 0;
		}
		
		ConcessionScript.OnConstructionFinishedCallback -= OnConstructionFinished;
		MenuScript.OnMenuClosedCallback -= OnMenuClosed;
		
		// wait for prev dialog
		while (CharacterDialogMenu.dialogsQueued.Count > 0 || CharacterDialogMenu.Ref.isOpen)
		{
			yield return 0;
		}
		
		// close quest completed menu, clear quest completed queue
		while (QuestCompletedMenu.Ref.isOpen)
		{
			// CloseButton is called repeatedly, without yielding, until the menu reports closed.
			QuestCompletedMenu.Ref.CloseButton();
		}
		
		if (QuestCompletedMenu.completedQuestsQueue.Count > 0)
		{
			QuestCompletedMenu.completedQuestsQueue.Clear();
		}
		
		tut.SetActive(true);
		
		mainControl.camLookHere(kitchen.sceneObject.transform.position);
		mainControl.SetCamState(MainControlScript.CamState.NoControl);
		
		SetupArrowAndDimmerOverSceneObject(tut, kitchen.sceneObject.transform, 3f, 3.5f);
		
		// Once the crafting menu opens, its close button and scrolling are locked, and
		// ItemLocateMenu keeps its root hidden; Kitchen7's OnCompleted releases all three.
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref));
		
		CraftingMenu.Ref.ignoreCloseButton = true;
		CraftingMenu.Ref.ScrollParent.enabled = false;
		ItemLocateMenu.Ref.doNotActivateMenuRootOnOpen = true;
		
		mainControl.SetCamState(MainControlScript.CamState.Normal);
		
		tut.CompleteAndDestroy();
		// This step and each later kitchen step write the flag false; only Kitchen7's OnCompleted
		// writes it true.
		Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);
	}
	
	private IEnumerator Tutorial_Kitchen2()
	{
		var tut = Tutorial.Get("Tutorial_Kitchen2", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);
		
		tut.SetActive(false);
		
		// Waits for a crafting menu of type Kitchen and for any camera zoom to end. It then shows
		// the step and, once active, disables the other buttons.
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, delegate(MenuScript menu) {
			
			if (CraftingMenu.Ref.menuType == "Kitchen")
			{
				return true;
			}
			
			return false;
		}));
		
		while (park.zoomingCamera)
		{
			yield return 0;
		}
		
		tut.SetActive(true);
		
		while (!tut.tutorialActive)
		{
			yield return 0;
		}
		
		tut.DisableOtherButtons();
	}
	
	private IEnumerator Tutorial_Kitchen3()
	{
		var tut = Tutorial.Get("Tutorial_Kitchen3", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, delegate(MenuScript menu) {
			
			if (CraftingMenu.Ref.menuType == "Kitchen")
			{
				return true;
			}
			
			return false;
		}));
		
		tut.SetActive(true);
		
		// On activation the arrow and dimmer follow the first crafting item, shifted left by 215
		// and 58 units.
		tut.OnActivated = (tutt) =>
		{
			tut.DisableOtherButtons();

			Transform firstCraftingItem = CraftingMenu.Ref.uiItems.First();

			Transform arrow = tut.FindRecursive("Arrow Pointing");
			var ft = arrow.gameObject.AddComponent<FollowTransform>();
			ft.toFollow				= firstCraftingItem;
			ft.offsetSpace			= Space.Self;
			ft.offset 				= new Vector3(-215, 0, -1000);

			Transform dimmer = tut.FindRecursive("Dimmer");
			ft = dimmer.gameObject.AddComponent<FollowTransform>();
			ft.toFollow				= firstCraftingItem;
			ft.offsetSpace			= Space.Self;
			ft.offset = new Vector3(-58, 0, -900);
		};
		
		// On completion, every unlock entry for that item ID adds its Total to the inventory item
		// named by the entry's ID: entries (A, Total 3) and (B, Total 2) add 3 of A and 2 of B.
		tut.OnCompleted = (tutt) => 
		{
			var unlockData = UnlockItemHelper.GetUnlockData("e17ae4eb-38d6-4cc1-a1d9-515c77b3741f"); // buger id
			
			foreach (var sspair in unlockData)
			{
				Inventory.IncrementItemQuantity(sspair["ID"], sspair["Total"].Int());
			}
		};
	}
	
	private IEnumerator Tutorial_Kitchen4()
	{
		var tut = Tutorial.Get("Tutorial_Kitchen4", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);
		
		tut.SetActive(true);
		
		while (!tut.tutorialActive)
		{
			yield return 0;
		}
		
		// While the crafting menu is closed and its type is not Kitchen, the step is hidden each
		// frame; it is then shown again.
		while (!CraftingMenu.Ref.isOpen && CraftingMenu.Ref.menuType != "Kitchen")
		{
			tut.SetActive(false);
			yield return 0;
		}
		
		tut.SetActive(true);
		
		// The first crafting item's SubmitButton is the target and the only accepted press.
		Transform uiShown = System.Linq.Enumerable.First(CraftingMenu.Ref.uiItems).FindRecursive("SubmitButton");
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= uiShown;
		ft.offsetSpace			= Space.Self;
		ft.offset 				= new Vector3(0, 42, -1000);

		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= uiShown;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		ObmeliaBtn btn = uiShown.GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn>(){btn};
	}

	private IEnumerator Tutorial_Kitchen5()
	{
		var tut = Tutorial.Get("Tutorial_Kitchen5", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, delegate(MenuScript menu) {
			
			if (CraftingMenu.Ref.menuType == "Kitchen")
			{
				return true;
			}
			
			return false;
		}));

		tut.SetActive(true);
		
		Transform uiShown = null;
		
		while (!tut.tutorialActive) { yield return 0; }
		
		// The first time, the speed-up item is granted and the Client flag is set. On later runs
		// the player must still hold one; otherwise this step and Kitchen6 are completed without
		// showing.
		if (!Client.GetBool("tutorialComplete_Tutorial_Kitchen5_FreeItemGiven"))
		{
			Client.SetBool("tutorialComplete_Tutorial_Kitchen5_FreeItemGiven", true);
			Inventory.IncrementItemQuantity(timerSpeedUpId, 1);
		}
		else if (Inventory.GetItemQuantity(timerSpeedUpId) <= 0)
		{
			Debug.LogError("Player exploit attempt detected, stopping Tutorial_Kitchen5");
			tut.CompleteAndDestroy();
			
			Tutorial nextTut = Tutorial.Get("Tutorial_Kitchen6", this.transform);
			
			if (nextTut)
			{
				nextTut.CompleteAndDestroy();
			}
			
			yield break;
		}
		
		// Places the granted item first in TimerSpeedUpMenu; Kitchen6 clears this.
		TimerSpeedUpMenu.Ref.firstItemId = timerSpeedUpId;
		
		uiShown = System.Linq.Enumerable.First(CraftingMenu.Ref.uiItems).FindRecursive("ButtonSpeedUp");

		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= uiShown;
		ft.offsetSpace			= Space.Self;
		ft.offset 				= new Vector3(0, 12, -1000);

		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= uiShown;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		ObmeliaBtn btn = uiShown.GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn>(){btn};
		
		// If the speed-up button disappears or goes inactive while the step is active, this step
		// and Kitchen6 are completed.
		while (tut.tutorialActive)
		{
			if (uiShown == null || !uiShown.gameObject.activeSelf)
			{
				tut.CompleteAndDestroy();
				
				Tutorial nextTut = Tutorial.Get("Tutorial_Kitchen6", this.transform);
				
				if (nextTut)
				{
					nextTut.CompleteAndDestroy();
				}
				
				break;
			}
			
			yield return 0;
		}
		
		// Kitchen5's flag stays false here; Kitchen6's and Kitchen7's OnCompleted write it true.
		Client.SetBool("tutorialComplete_Tutorial_Kitchen5", false);
	}
	
	private IEnumerator Tutorial_Kitchen6()
	{
		var tut = Tutorial.Get("Tutorial_Kitchen6", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);
		Client.SetBool("tutorialComplete_Tutorial_Kitchen5", false);
		
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, delegate(MenuScript menu) {
			
			if (CraftingMenu.Ref.menuType == "Kitchen")
			{
				return true;
			}
			
			return false;
		}));
		
		// After a Kitchen crafting menu, waits for TimerSpeedUpMenu to open and freezes its
		// scrolling.
		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(TimerSpeedUpMenu.Ref));
		
		TimerSpeedUpMenu.Ref.ScrollParent.enabled = false;
		
		if (tut == null) { yield break; }

		tut.SetActive(true);
		
		// Completing this step writes Kitchen5's flag true.
		tut.OnCompleted = delegate(Tutorial tutt) {
			Client.SetBool("tutorialComplete_Tutorial_Kitchen5", true);
		};
		
		Transform uiShown = System.Linq.Enumerable.First(TimerSpeedUpMenu.Ref.uiItems).FindRecursive("UseSpeedUp");

		// If the first speed-up entry has no UseSpeedUp child, the step completes at once.
		if (uiShown == null)
		{
			tut.CompleteAndDestroy();
			yield break;
		}
		
		Transform arrow = tut.FindRecursive("Arrow Pointing");
		var ft = arrow.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= uiShown;
		ft.offsetSpace			= Space.Self;
		ft.offset 				= new Vector3(0, 12, -1000);

		Transform dimmer = tut.FindRecursive("Dimmer");
		ft = dimmer.gameObject.AddComponent<FollowTransform>();
		ft.toFollow				= uiShown;
		ft.offsetSpace			= Space.Self;
		ft.offset = new Vector3(0, 0, -900);
		
		ObmeliaBtn btn = uiShown.GetComponent<ObmeliaBtn>();
		tut.buttonsToPress = new List<ObmeliaBtn>(){btn};
		
		// When TimerSpeedUpMenu closes, scrolling returns, the first-item override is cleared, and
		// the step completes if it still exists.
		yield return StartCoroutine(MenuScript.WaitForMenuCloseCallback(TimerSpeedUpMenu.Ref));
		
		TimerSpeedUpMenu.Ref.ScrollParent.enabled = true;
		TimerSpeedUpMenu.Ref.firstItemId = null;
		
		if (tut != null)
		{
			tut.CompleteAndDestroy();
		}
	}
	
	private IEnumerator Tutorial_Kitchen7()
	{
		var tut = Tutorial.Get("Tutorial_Kitchen7", this.transform);
		if (!tut)
		{
			yield break;
		}
		
		Client.SetBool("tutorialComplete_Tutorial_Kitchen1", false);

		yield return StartCoroutine(MenuScript.WaitForMenuOpenCallback(CraftingMenu.Ref, delegate(MenuScript menu) {
			
			if (CraftingMenu.Ref.menuType == "Kitchen")
			{
				return true;
			}
			
			return false;
		}));

		// Unity treats a yielded integer as a one-frame wait.
		yield return 3;
		
		tut.SetActive(true);
		
		// Releases the crafting and item-locate locks set in Kitchen1, enables the back button,
		// and marks Kitchen1 and Kitchen5 complete.
		tut.OnCompleted = (tutt) =>
		{
			CraftingMenu.Ref.ignoreCloseButton = false;
			CraftingMenu.Ref.ScrollParent.enabled = true;
			
			ItemLocateMenu.Ref.doNotActivateMenuRootOnOpen = false;
			mainControl.GameInput.backButtonEnabled = true;
			
			Client.SetBool("tutorialComplete_Tutorial_Kitchen1", true);
			Client.SetBool("tutorialComplete_Tutorial_Kitchen5", true);
		};
	}
}
