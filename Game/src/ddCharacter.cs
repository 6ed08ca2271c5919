/*
 * Drives one non-player character in the park: its unlock state, its overhead and locate-menu
 * indicators, its taps, and its voice clips. Setup wires everything in order: data, registration,
 * unlock check, quest and task trackers, model, UI, then event subscriptions. Each event handler
 * only sets refreshUiFlag, and the next Update consumes it with a single RefreshUI, so several
 * events in one frame cause one refresh. OnPress sends a completed tap to one of these: collecting
 * a task, the in-progress menu, accepting a quest, the task menu, or the unlock menu. Update also
 * keeps the blob shadow and the secondary collider under the hip bone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Setup must run before the first Update, because Update reads CharIcon and CharBackground, and
/// those are assigned only by SetupUI.
/// </summary>
public class ddCharacter : MonoBehaviour
{
	[System.NonSerialized]
	public static bool debug = false;
	// Delegate declarations
	public static System.Action<ddCharacter> OnClickedCallbackStatic;
	public static System.Action<ddCharacter> OnClickReleasedCallbackStatic;

	/// <summary>
	/// A fraction of screen width. On a 1080-pixel-wide screen a drag farther than 97.2 pixels from
	/// the press point cancels the press, so the release is not treated as a tap.
	/// </summary>
	const float maxTouchDeltaB4Cancel = 0.09f;
	// Instance delegates
	public System.Action<ddCharacter> OnClickedCallback;
	public System.Action<ddCharacter> OnClickReleasedCallback;

	/// <summary>
	/// Shared by all characters; OnPress also requires the per-instance thisClickable.
	/// </summary>
	public static bool clickable = true; // global

	public Transform myUiRoot;
	public ddBuilding myBuilding;
	public string debugUiInidcator;
	public string debugUiLocateInidcator;
	public string debugLastUiInidcator;
	public string debugLastUiLocateInidcator;
	internal ViewableItem data;
	internal ddCharacterModel model;
	internal ParkWalkerScript npcWalkScript;

	internal bool renderersEnabled;
	internal bool modelActive;

	/// <summary>
	/// Maps task ID to "True"/"False": whether the player could do that task at the last refresh.
	/// The values are written with bool.ToString and read back with Bool().
	/// </summary>
	internal SerializableSortedStrings canDoTaskTracker = new SerializableSortedStrings();
	/// <summary>
	/// Maps task ID to whether the task became doable since it was last seen as not doable; a true
	/// value shows the "newTask" locate indicator.
	/// </summary>
	internal SerializableSortedStrings newTaskIndicatorTracker = new SerializableSortedStrings();
	internal bool thisClickable;

	internal GameObject shadowProjector;
	GameObject busyTr;

	public Collider secondaryCollider;
	public List<ViewableItem> questToolData;
	internal List<ViewableItem> unlockItems;
	UITexture CharIcon;
	UISprite CharBackground;
	internal ddCharState state;
	internal bool mPressed;
	Vector2 mouseDownPos;

	Transform myCharacterLocateUi;

	Transform shadowProjectorTransform;
	Transform hipBone;

	// Audios
	private AudioClip OnTapClip, OnActionClip;
	/// <summary>
	/// Rotation positions in the tap and action clip lists. Each play advances the index before
	/// loading, so with three clips the order starting from 0 is 1, 2, 0, 1.
	/// </summary>
	private int TapAudioIndex, ActionAudioIndex;
	internal bool unlocked;
	internal bool refreshUiFlag = false;
	/// <summary>
	/// Static, so one voice volume applies to every character. It is read from preferences in Setup
	/// and replaced by SetVOVol.
	/// </summary>
	static float VOVolume;
    static bool isVOChanged = false;

	/// <summary>
	/// Only raises the flag; each character refreshes in its own next Update. Does nothing when no
	/// park scene controller exists.
	/// </summary>
	public static void RefreshAllInidcators()
	{
		if (!MainControlScript.parkSceneController)
			return;
		foreach (ddCharacter character in MainControlScript.parkSceneController.ddCharacters)
			character.refreshUiFlag = true;
	}

	/// <summary>
	/// The handlers are subscribed near the end, so any quantity-change event raised by the
	/// auto-unlock below is not received by this instance.
	/// </summary>
	public void Setup(ViewableItem Data)
	{
		data = Data;
		name = "(NPC) " + data["Display Name"];
		MainControlScript.parkSceneController.ddCharacters.Add(this);

		// Fixed yaw of 225 degrees; SetupModel later zeroes only the model's own x and z tilt.
		transform.eulerAngles = new Vector3( 0, 225, 0 );

		npcWalkScript = GetComponent<ParkWalkerScript>();
		// Kept off until SetupModel decides from the inventory quantity.
		npcWalkScript.enabled = false;

		thisClickable = true;

		unlockItems = GenericEditor.GetGroup("Group_UnlockItems_" + data.ID);
		List<SerializableSortedStrings> unlockItemsData = UnlockItemHelper.GetUnlockData(data.ID);
		int amt = Inventory.GetItemQuantity( data.ID );
		if (amt <= 0) {
			// An empty unlock list also passes TrueForAll, so it unlocks the same way as null.
			if (unlockItemsData == null || unlockItemsData.TrueForAll(entry=>entry["Left"]=="0")) {
				// Auto set level 1 character as unlocked if either no unlock items is set or all unlock items had already been obtained
				Inventory.IncrementItemQuantity( data.ID, 1 );
				amt = 1;
			}
		}

		List<ViewableItem> group = GenericEditor.GetGroup("Group_Quests_" + data.ID);
		if (group!=null) {
			// Resolves each group entry's Pointer and drops entries that do not resolve;
			// questToolData stays null when the group is missing.
			questToolData = group.Select(pointer=>new { pointer, questEntry = GenericEditor.GetItem(pointer["Pointer"]) }).Where(a=>a.questEntry!=null).Select(a=>a.questEntry).ToList();
		}

		// Agregate Tasks that are already assigned to Character
		List<ViewableItem> tasks = TasksMenuScript.GetTasks(data.ID, false );
		if (tasks!=null)
		foreach (var task in tasks) {
			// Seeded as false, so tasks already doable at setup show no "newTask" indicator; only
			// tasks that become doable later do.
			newTaskIndicatorTracker.Add(task.ID, false.ToString());
			canDoTaskTracker.Add(task.ID, TasksMenuScript.CanPlayerDoTask(task, false).ToString());
		}

		unlocked = amt > 0;
		renderersEnabled = modelActive = true;
		SetupModel();
		// SetupUI must come before the first RefreshUI, because RefreshUI searches
		// myCharacterLocateUi.
		SetupUI();
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;
		MainControlScript.parkSceneController.OnEditConfirmed += OnEditConfirmed;
		Inventory.OnItemQuantityChanged += OnItemQuantityChanged;
		MainControlScript.OnPlayerLevelUp += OnPlayerLevelUp;
		QuestManager.OnCompletedCallback += OnQuestCompleted;
		refreshUiFlag = true;
		VOVolume = Client.GetFloat( Plugins.m.VOVolumePref, 1f );
		// Adding Audio Source to model
		AudioSource audio = model.transform.FindChild( data["Prefab"] + "(Clone)").GetComponent<AudioSource>();
        if (audio == null)
		{
            audio = model.transform.FindChild(data["Prefab"] + "(Clone)").gameObject.AddComponent<AudioSource>();
		}
        audio.volume = VOVolume;
		MenuScript.OnMenuOpenedCallback += CharacterMenuOpened;
	}

	/// <summary>
	/// Refreshes indicators whenever a menu whose object name contains "CharacterLocate" opens.
	/// </summary>
	void CharacterMenuOpened(MenuScript inMenu)
	{
		if (inMenu.gameObject.name.Contains("CharacterLocate" ))
		{
			RefreshUI();
		}
	}

	/// <summary>
	/// Undoes the Setup subscriptions; the controller events are skipped when the controller is
	/// already gone.
	/// </summary>
	void OnDestroy()
	{
		if (MainControlScript.parkSceneController) {
			MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
			MainControlScript.parkSceneController.OnEditConfirmed -= OnEditConfirmed;
		}
		Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
		MainControlScript.OnPlayerLevelUp -= OnPlayerLevelUp;
		QuestManager.OnCompletedCallback -= OnQuestCompleted;
		MenuScript.OnMenuOpenedCallback -= CharacterMenuOpened;
	}

	/// <summary>
	/// Picks uiToShow, the one overhead child to show, and locatorObj, an extra locate-menu
	/// indicator. When unlocked, a finished task gives "check", and no task plus an available quest
	/// for this character, once the tutorial flag is set, gives "exclamation". When locked, "check"
	/// shows if every unlock entry has Available at least Left, otherwise "lock", and null unlock
	/// data gives "lock". A caller-supplied uiToShow skips all of this and leaves locatorObj null.
	/// </summary>
	public void RefreshUI(string uiToShow = null)
	{
		string locatorObj = null;
		if (uiToShow == null) {
			if (unlocked) {
				TaskData task = GetCurrentTask();
				if (task!=null) {
					if (!task.inProgress)
						uiToShow = "check";
				}
				else if (MainControlScript.Instance.quests.Any(entry =>
						entry.state == QuestState.available &&
						entry.characterID == data.ID))
				{
					if (Client.GetBool("Tutorial_initialParkComplete")) {
						uiToShow = "exclamation";
					}
				}
				var tasks = TasksMenuScript.GetTasks( data.ID, false );
				if (tasks!=null) {
					foreach (var task_ in tasks) {
						// Example: a task undoable last time and doable now gets newTask true. It
						// keeps that value on later refreshes while it stays doable, and is
						// cleared once it is not doable.
						bool previouslyCouldDoThis = canDoTaskTracker.Exists(task_.ID) && canDoTaskTracker[task_.ID].Bool();
						bool couldDoThis = TasksMenuScript.CanPlayerDoTask( task_, false);
						if (couldDoThis && !previouslyCouldDoThis)
							newTaskIndicatorTracker.Add(task_.ID, true.ToString());
						if (!couldDoThis)
							newTaskIndicatorTracker.Add(task_.ID, false.ToString());

						if (newTaskIndicatorTracker[task_.ID].Bool()) {
							locatorObj="newTask";
						}
						canDoTaskTracker.Add(task_.ID, couldDoThis.ToString());
					}
				}
				// Checked after the task loop, so "busy" overrides "newTask".
				if (GetCurrentTask()!=null && GetCurrentTask().inProgress)
					locatorObj="busy";
			}
			else {
				var unlockItemsData = UnlockItemHelper.GetUnlockData(data.ID);
				if (unlockItemsData!=null && unlockItemsData.All(entry => entry["Available"].Int() >= entry["Left"].Int() )) {
					uiToShow = "check";
				}
				else {
					uiToShow = "lock";
				}
			}
		}

		foreach (Transform child in myUiRoot) {
			// With uiToShow null every overhead child is hidden.
			child.SetActive (child.name == uiToShow);
		}
		foreach (Transform locator in myCharacterLocateUi.FindRecursive("Indicators")) {
			Transform loc = locator;
			// The ScaleFix container is always kept active, and its "busy" child is tested in its
			// place; the cached busyTr is checked by Update.
			if (loc.name == "ScaleFix" || loc.name=="Scalefix" ) {
				loc.SetActive(true);
				loc = locator.FindChild( "busy" );
				busyTr = loc.gameObject;
			}
			loc.SetActive (loc.name == uiToShow || loc.name == locatorObj);
		}
		debugLastUiInidcator = debugUiInidcator;
		debugLastUiLocateInidcator = debugUiLocateInidcator;
		debugUiInidcator = uiToShow;
		debugUiLocateInidcator = locatorObj;

		// Runs after the indicators are set, so the shared locate menu sees the current state.
		CharacterLocateMenu.Ref.RefreshUI();

		// Hide the character's own indicators when not in its home park
		if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene) {
			foreach (Transform child in myUiRoot) {
				child.SetActive(false);
			}
		}
	}

	void SetupModel()
	{
		// Zeroing x and z keeps only the model's yaw relative to the character.
		model = ddCharacterModel.CreateModel(data, transform);

		npcWalkScript.model = model;
		hipBone = model.hipBone;

		shadowProjector = transform.FindRecursive("Blob_Shadow").gameObject;
		shadowProjectorTransform = shadowProjector.transform;

		Vector3 euler = model.transform.localEulerAngles;
		euler.x = euler.z = 0f;
		model.transform.localEulerAngles = euler;

		// disable npcwalk script if not unlocked
		npcWalkScript.Init();
		// This reads the inventory quantity directly, not the unlocked field, although Setup has
		// already made them agree.
		if( Inventory.GetItemQuantity( data.ID ) > 0 )
		{
			npcWalkScript.enabled = true;
		}
		else
		{
			npcWalkScript.enabled = false;
		}

		npcWalkScript.SetState( ParkWalkerScript.WalkerState.IdleHome );
	}

	/// <summary>
	/// Performs Task actions that persist between park runs (i.e. should not be done except when the task is full/collected [and not just when a building is in range and full])
	/// </summary>
	public void SetupTask()
	{
		TaskData task = GetCurrentTask();
		if (task!=null) {
			TasksMenuScript.DoTaskAction(task);
		}
	}

	/// <summary>
	/// Registers this character with the shared locate menu; Destroy removes the same entry.
	/// </summary>
	void SetupUI()
	{
		myCharacterLocateUi = CharacterLocateMenu.Ref.AddUiItem( this );

		CharIcon = myCharacterLocateUi.FindChild( "Icon" ).gameObject.GetComponent<UITexture>();
		CharBackground = myCharacterLocateUi.FindChild( "ScaleFix/BackGround" ).gameObject.GetComponent<UISprite>();
	}

	/// <summary>
	/// Records the new state and logs the change when debug is on; nothing else in this file reads
	/// state.
	/// </summary>
	public void SetState( ddCharState newState, SerializableSortedStrings stateData = null )
	{
		if(debug){Debug.Log(string.Format(Time.realtimeSinceStartup + "\tSet State from {0} to {1} on {2} {3}", state, newState, base.name, stateData!=null?stateData.ToString():string.Empty ), this);}

		switch( state )
		{
			case ddCharState.Idle:
				break;
			case ddCharState.DoingTask:
				break;
		}

		state = newState;

		switch( state )
		{
			case ddCharState.Idle:
				break;
			case ddCharState.DoingTask:
				break;
		}
	}

	public void SetRenderersEnabled( bool visible )
	{
		renderersEnabled = visible;
		// The UI root and shadow show only when both flags are true. For example,
		// SetModelActive(false) hides them even while renderers are enabled.
		myUiRoot.SetActive( renderersEnabled && modelActive );
		shadowProjector.SetActive( renderersEnabled && modelActive );
		Renderer[] rends = GetComponentsInChildren<Renderer>();
		foreach( Renderer render in rends )
		{
			render.enabled = visible;
		}
		SpawnPrefab.SetChildrenRenderersEnabled( gameObject, visible );
	}

	public void SetModelActive( bool visible )
	{
		modelActive = visible;
		myUiRoot.SetActive( renderersEnabled && modelActive );
		shadowProjector.SetActive( renderersEnabled && modelActive );

		model.SetActive( visible );
	}

	/// <summary>
	/// Returns null while locked or before Setup; otherwise returns the first task in taskDatas
	/// whose uniqueId contains this character's ID as a substring.
	/// </summary>
	public TaskData GetCurrentTask()
	{
		if (!unlocked || data==null)
			return null;
		return MainControlScript.Instance.taskDatas.FirstOrDefault(entry =>
			entry!=null &&
			entry.uniqueId!=null &&
			entry.uniqueId.Contains(data.ID));
	}

	public bool IsDoingTask()
	{
		return GetCurrentTask() != null;
	}

	void OnTaskFinished( TaskData task )
	{
		// Ignores tasks that belong to other characters; for its own task it saves and then flags
		// a refresh.
		if (task.ddChar == this) {
			RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
			refreshUiFlag = true;
		}
	}

	/// <summary>
	/// Flags a refresh in three cases: the item is this character, the item is one of its
	/// unlock-item pointers, or the item's Tag is one of the four listed categories. Gaining its
	/// own item also re-enables walking from IdleHome, while dropping to zero only clears unlocked.
	/// </summary>
	private void OnItemQuantityChanged( string itemID, int amount )
	{
		bool doIt = false;
		var cCharItem = GenericEditor.GetItem(itemID);
		if (itemID == data.ID) {
			unlocked = ( amount > 0 );
			if( unlocked )
			{
				npcWalkScript.enabled = true;
				npcWalkScript.SetState( ParkWalkerScript.WalkerState.IdleHome );
				doIt = true;
			}
		}
		else if (unlockItems!=null)
			foreach (var unlockItem in unlockItems) {
				if (unlockItem["Pointer"]==itemID) {
					doIt = true;
					break;
				}
			}

		if (!doIt)
			switch (cCharItem["Tag"]) {
			case "Building":
			case "Decoration":
			case "Character":
			case "Vehicle":
				doIt = true;
				break;
			}

		if (doIt) {
			refreshUiFlag = true;
		}
	}
	void OnPlayerLevelUp() {
		// Calls RefreshUI after 0.1 seconds instead of setting the flag.
		this.InvokeGPC(0.1f, ()=>RefreshUI());
	}
	void OnQuestCompleted(Quest quest) {
		RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
		refreshUiFlag = true;
	}
	void OnEditConfirmed( GameObject obj )
	{
		// Applies only while locked: when this character's home building is moved, the character
		// snaps to the walker's home.
		if( myBuilding != null && obj == myBuilding.gameObject && !unlocked )
		{
			// Reposition character into its home
			transform.position = npcWalkScript.home.position;
		}
	}
	void OnDrag( Vector2 delta )
	{
		if (mPressed && enabled && NGUITools.GetActive(gameObject)) {
			float dist = Vector3.Distance((Vector3)UICamera.lastTouchPosition, (Vector3)mouseDownPos);
			// Clearing mPressed here makes the later release see no press change, so the tap is
			// dropped.
			if (dist > Screen.width * maxTouchDeltaB4Cancel) {
				mPressed = false;
			}
		}
	}

	void OnPress(bool isPressed)
	{
		// Don't do anything if park is not in normal state
		if( MainControlScript.parkSceneController.parkState != ParkSceneScript.ParkSceneStates.Normal
			|| !clickable
			|| !thisClickable )
			return;

		// Click callbacks fire on both press and release, and before the enabled and data checks.
		if (OnClickedCallback != null) OnClickedCallback (this);
		if (OnClickedCallbackStatic != null) OnClickedCallbackStatic (this);

		if( enabled == false || data == null )
			return;

		bool pressChanged = mPressed != isPressed;
		mPressed = isPressed;
		// A tap is a release that follows a press that was not cancelled by OnDrag.
		if( pressChanged && !isPressed ) {
			if (OnClickReleasedCallback != null) OnClickReleasedCallback (this);
			if (OnClickReleasedCallbackStatic != null) OnClickReleasedCallbackStatic (this);

			List<SerializableSortedStrings> unlockItemsData = UnlockItemHelper.GetUnlockData(data.ID);
			// Routing uses the unlock data, not the unlocked field. Null data or every entry with
			// Left "0" allows normal interaction; otherwise the unlock menu opens.
			if( unlockItemsData == null || unlockItemsData.All(entry=>
						entry != null &&
						entry["Left"] == "0")
					)
			{
				TaskData task = GetCurrentTask();
				if( task != null )
				{
					if (debug)
						Debug.Log(string.Format(Time.realtimeSinceStartup + "\t[ddCharacter.OnPress] {0} currentTask.inProgress {1} {2}", data["Display Name"], task.inProgress, task.data), this);
					if (task.inProgress) {
						TaskInProgressMenu.Ref.OpenMenu(this);
					} else {
						MainControlScript.parkSceneController.OnTaskCollected(task);
					}
				}
				else {
					Quest quest = QuestManager.GetAvailableQuest( data.ID);
					if (quest != null) {
						if (quest)
							quest.AcceptQuest();
						if (debug)Debug.Log(string.Format(Time.realtimeSinceStartup + "\t[ddCharacter.OnPress] {0} uiQuestAvailable.SetActive( false )", data["Display Name"]), this);
					} else {
						MainControlScript.parkSceneController.TaskMenu.OpenMenu( this, "Character_Tap", data ["Display Name"], null );
						PlayOnTapAudio();
					}
				}
			} else {
				MainControlScript.parkSceneController.CharUnlockMenu.OpenMenu( this);
			}
			refreshUiFlag = true;
		}
		if( isPressed ) {
			// Stored so OnDrag can measure the distance from the press point.
			mouseDownPos = UICamera.lastTouchPosition;
		};
	}
	/// <summary>
	/// Removes every task and quest whose ID contains this character's ID, takes back one owned
	/// copy of the character item, then destroys the object.
	/// </summary>
	public void Destroy()
	{
		CharacterLocateMenu.Ref.RemoveUiItem( myCharacterLocateUi );
		MenuScript.OnMenuOpenedCallback -= CharacterMenuOpened;
		MainControlScript.parkSceneController.ddCharacters.Remove( this );
		// Remove task connected to character
		MainControlScript.Instance.taskDatas.RemoveAll(entry=> entry.uniqueId.Contains(data.ID) );
		// Remove quest connected to character
		MainControlScript.Instance.quests.RemoveAll(entry=> entry.characterID.Contains(data.ID) );
		if( Inventory.GetItemQuantity( data.ID ) > 0)
			Inventory.IncrementItemQuantity(data.ID, -1); // Fire event must assume character is destroyed
		// Object.Destroy is deferred to the end of the frame, so the Setup subscriptions are still
		// attached when the inventory decrement above runs.
		Object.Destroy(gameObject);
	}

	void Update()
	{

		// Cleared before refreshing, so a flag set during RefreshUI triggers one more refresh on
		// the next frame.
		if (refreshUiFlag) {
			refreshUiFlag = false;
			RefreshUI();
		}

		if (hipBone) {
			Vector3 pos = hipBone.position;

			if (shadowProjectorTransform) {
				Vector3 prPos = shadowProjectorTransform.position;
				// The shadow copies the hip's x and z but keeps its own height.
				prPos.x = pos.x;
				prPos.z = pos.z;
				shadowProjectorTransform.position = prPos;
			}

			if (secondaryCollider) {
				Vector3 secondPos = secondaryCollider.transform.position;
				secondPos.x = pos.x;
				secondPos.z = pos.z;
				secondaryCollider.transform.position = secondPos;
			}
		}


		TaskData currentTask = GetCurrentTask();
		// Resets the locate icon tint to white unless a task is in progress and the busy indicator
		// has been found.
		if (currentTask == null || !currentTask.inProgress || busyTr == null) {
			CharIcon.color = Color.white;
			CharBackground.color = Color.white;
		}
	}
	/// <summary>
	/// Plays the on tap audio.
	/// </summary>
	public void PlayOnTapAudio()
	{
		// Retreiving lists from AssetResources scripts;
        List<string> onTapStrings = model.transform.FindChild(data["Prefab"] + "(Clone)").GetComponent<AssetResources>().AudioFilesOnTap;
		// Using the received audio lists
		if (onTapStrings != null && onTapStrings.Count > 0)
		{
			TapAudioIndex = (TapAudioIndex >= onTapStrings.Count - 1) ? 0 : TapAudioIndex + 1;
			// Add AudioSource to camera if there is none attach
			AudioSource audio = Camera.main.gameObject.GetComponent<AudioSource>();
			if (audio == null)
				audio = Camera.main.gameObject.AddComponent<AudioSource>();
            audio.volume = VOVolume;
            // Get clip from the list
			OnTapClip = Resources.Load<AudioClip>("Audio Files/" + onTapStrings[TapAudioIndex]);
			// Play the clip (if there is one)
			if (OnTapClip != null) {
				audio.PlayOneShot(OnTapClip);
				// Destroy this tap clip after it is finished
				Invoke("DestroyTapClip", (OnTapClip.length + 1f));
			}
		}
	}


	/// <summary>
	/// Plays the on action audio.
	/// </summary>
	public void PlayOnActionAudio()
	{
		// Retreiving lists from AssetResources scripts;
        List<string> onActionStrings = model.transform.FindChild(data["Prefab"] + "(Clone)").GetComponent<AssetResources>().AudioFilesOnAction;
		// Using the received audio lists
		if (onActionStrings != null && onActionStrings.Count > 0)
		{
			// Same rotation as the tap index, with its own counter.
			ActionAudioIndex = (ActionAudioIndex >= onActionStrings.Count - 1) ? 0 : ActionAudioIndex + 1;
			// Add AudioSource to camera if there is none attach
			AudioSource audio = Camera.main.gameObject.GetComponent<AudioSource>();
			if (audio == null)
				audio = Camera.main.gameObject.AddComponent<AudioSource>();
			audio.volume = VOVolume;

			TaskData task = GetCurrentTask();

			// For this character ID, when the current task's prefab matches the literal and the
			// rotation lands on index 1, the index advances once more, so that clip is skipped.
			if (data.ID == "8793dc5f-ab45-461d-a756-e90ad096ee67" && ActionAudioIndex == 1 && task.data["Prefab"] == "Drac - Angry")
				ActionAudioIndex = (ActionAudioIndex >= onActionStrings.Count - 1) ? 0 : ActionAudioIndex + 1;



            // Get clip from the list
            OnActionClip = Resources.Load<AudioClip>("Audio Files/" + onActionStrings[ActionAudioIndex]);
			// Play the clip (if there is one)
			if (OnActionClip != null) {
				audio.PlayOneShot(OnActionClip);
				// Destroy this action clip after it is finished
				Invoke("DestroyActionClip", (OnActionClip.length + 1f));
			}
		}
	}

    /// <summary>
    /// Changes the volume for every character. The camera source picks it up at the next play; the
    /// model sources set in Setup keep their earlier value.
    /// </summary>
    public static void SetVOVol(float stepValue)
    {
        VOVolume = stepValue;
        isVOChanged = true;
    }

    /// <summary>
    /// Destroys the tap clip.
    /// </summary>
    private void DestroyTapClip()
	{
		// Only unloads when a clip is still held; the reference is then cleared so the next play
		// loads the clip again.
		if (OnTapClip != null) {
			Resources.UnloadAsset (OnTapClip);
			OnTapClip = null;
		}
	}


	/// <summary>
	/// Destroys the action clip.
	/// </summary>
	private void DestroyActionClip()
	{
		if (OnActionClip != null) {
			Resources.UnloadAsset(OnActionClip);
			OnActionClip = null;
		}
	}
}

/// <summary>
/// A serializable pair of a name and an integer variation, editable in the Unity inspector.
/// </summary>
[System.Serializable]
public class ddCharAnimVariationData
{
	public string name;
	public int variation;
}
