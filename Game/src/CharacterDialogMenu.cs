using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Displays a dialog the player can see.
/// This can be called from CharacterDialogMenu.QueueDialog(ViewableItem data)
/// </summary>
public class CharacterDialogMenu : MenuScript
{
	public static CharacterDialogMenu Ref;

	public float speechBubblePaddingBottom = 40f;
	public float timeTakenWhenMovingCharacters = .5f;
	[NonSerialized] public static bool debug = true;
	public static List<CharacterDialogMenuData> dialogsQueued = new List<CharacterDialogMenuData>();

	// If set to a callback, the callback will delay the menu from opening.
	// Useful for giving the animations time to finish before opening the menu.
	public Func<CharacterDialogMenuData, float> OpenMenuDelayCallback;
	public Action<CharacterDialogMenuData> OnSkippedDialog;
	public Transform root3d;

	// Item to be loaded by CharacterDiaglogMenu
	internal CharacterDialogMenuData currentDialog;
	internal DialogCharacter leftChar;
	internal DialogCharacter rightChar;
	private DialogCharacter[] characters;
	Transform SpeechBubble, SpeechBubbleBackground, SpeechBubbleText, ArrowLeft, ArrowRight;
	bool skipDialog, tryingToOpen;
	public UIImageButton SkipDialogButton;
	public GameObject NextText;

	public static void QueueDialog(ViewableItem Data, Action OnDialogCompletedCallback = null, bool tryOpenMenu = true)
	{
		// Error and exit cases
		if(Data == null)
		{
			Debug.LogError("Cannot create Character Dialog Menu Data, Data is null");
			// The callback is still called on failure, so callers waiting on it are never left
			// hanging.
			if(OnDialogCompletedCallback != null) OnDialogCompletedCallback();
			return;
		}
		if(debug) Debug.Log(Time.realtimeSinceStartup + "\t[CharacterDialogMenu.QueueDialog] queue '" + Data["Display Name"] + "' has callback = " + (OnDialogCompletedCallback != null) + ", try openingmenu now " + tryOpenMenu);

		// Generate dialog entries
		List<ViewableItem> DialogEntries = GenericEditor.GetGroup("Group_DialogEntries_" + Data.ID);
		if(DialogEntries == null)
		{
			Debug.LogError("Cannot create Character Dialog Menu Data, dialog entries are null on " + Data);
			if(OnDialogCompletedCallback != null) OnDialogCompletedCallback();
			return;
		}

		// All good! Generate menu data
		CharacterDialogMenuData newDialogData = new CharacterDialogMenuData()
		{
			data = Data, dialogEntries = DialogEntries,
			OnDialogCompletedCallback = OnDialogCompletedCallback
		};
		dialogsQueued.Add(newDialogData);

		// If the menu does not exist yet, StartCR opens the first queued dialog once the park has
		// loaded.
		if(Ref && tryOpenMenu)
			Ref.StartCoroutine(Ref.TryOpenMenu(newDialogData));
	}

	void Awake()
	{	
		Ref = this;
		leftChar = new DialogCharacter(transform.FindRecursive("Left"), root3d.FindChild("LeftCharacterRoot"), "Left");
		rightChar = new DialogCharacter(transform.FindRecursive("Right"), root3d.FindChild("RightCharacterRoot"), "Right");
		characters = new DialogCharacter[] { leftChar, rightChar };
		SpeechBubble = transform.FindRecursive("SpeechBubble");
		SpeechBubbleBackground = transform.FindRecursive("SpeechBubbleBackground");
		SpeechBubbleText = transform.FindRecursive("SpeechBubbleText");
		ArrowLeft = transform.FindRecursive("ArrowLeft");
		ArrowRight = transform.FindRecursive("ArrowRight");
		SkipDialogButton = transform.FindRecursive("SkipDialogButton").GetComponent<UIImageButton>();
		NextText = transform.FindRecursive("NextDialogButton").gameObject;
		NextText.SetActive(false);
	}

	protected override void Start()
	{
		base.Start();

		StartCoroutine(StartCR());
	}

	IEnumerator StartCR()
	{
		// 3D character roots stay hidden until a dialog actually opens.
		root3d.SetActive(false);
		while(!MainControlScript.parkSceneController.loadedPark) yield return new WaitForSeconds(.1f);
		
		// Try to open the first queued menu
		if(dialogsQueued.Count > 0)
			StartCoroutine(TryOpenMenu(dialogsQueued[0]));
	}

	/// <summary>
	/// Attempts to open the menu until we're able to.
	/// </summary>
	/// <returns>The open menu.</returns>
	public IEnumerator TryOpenMenu(CharacterDialogMenuData dialogData)
	{
		if (debug) {
			Debug.Log (Time.realtimeSinceStartup + "\t[CharacterDialogMenu.TryOpenMenu] try to open dialog '" + dialogData.data["Display Name"] + "', isOpen = " + isOpen + ", tryingToOpen = " + tryingToOpen + ", queue count = " + dialogsQueued.Count);
		}
		// Only one wait loop runs at a time. Dialogs queued meanwhile stay in dialogsQueued until
		// CloseButton starts the next one.
		if (isOpen || tryingToOpen) {
			yield break;
		}

		// Wait until conditions are right to open the menu
		tryingToOpen = true;
		// Time (in frame deltaTime) for which CanOpenMenu has held true without a break. Any false
		// check resets it to zero.
		float timerCanOpen = 0f;
		while(true)
		{
			bool open = CanOpenMenu();
			// The menu opens only after CanOpenMenu stays true for 0.2 s in a row. If
			// OpenMenuDelayCallback is set, its delay is waited out and the check runs again,
			// because the park state can change during that wait.
			if(open)
			{
				// Animations that probably need to finish before we can open this menu
				if((timerCanOpen += Time.deltaTime) >= .2f)
				{
					// If possible, give animations time to finish before openeing menu
					if(OpenMenuDelayCallback != null)
						yield return new WaitForSeconds(OpenMenuDelayCallback(dialogData));

					if(CanOpenMenu()) break; // Ok, we can open menu!
					else timerCanOpen = 0f;
				}
			}
			else timerCanOpen = 0f;
			yield return 0;
		}
		
		// We're ready to open the menu
		tryingToOpen = false;
		OpenMenu(dialogData);
	}

	/// <summary>
	/// Determines whether this instance can open menu.
	/// </summary>
	/// <returns><c>true</c> if this instance can open menu; otherwise, <c>false</c>.</returns>
	private bool CanOpenMenu()
	{
		if (
			!MainControlScript.parkSceneController || // No menu controller
			!MainControlScript.parkSceneController.loadedPark || // Not loaded yet...
			hidden || // Doesn't want to be shown
			LevelUpMenuScript.queuedLevels.Count > 0 || // Level up menu has info to show
			MainControlScript.parkSceneController.parkState != ParkSceneScript.ParkSceneStates.Normal || // Player zoomed in or building menu open
			MainControlScript.parkSceneController.MenuRootsToCheck.Any(menu => menu != menuRoot && menu.activeInHierarchy))
			return false; // Something weird happened...
		return true;
	}

	/// <summary>
	/// Opens the menu and plays the dialog.
	/// </summary>
	/// <param name="data">Dialog Data to show in this menu</param>
	public void OpenMenu(CharacterDialogMenuData dialogData)
	{
		currentDialog = dialogData;
		// The dialog leaves the queue once it is shown, so dialogsQueued[0] in CloseButton is
		// always the next dialog that has not been shown.
		dialogsQueued.Remove(currentDialog);
		if (debug) {
			Debug.Log (Time.realtimeSinceStartup + "\t[CharacterDialogMenu.OpenMenu] open dialog '" + dialogData.data["Display Name"] + "', queue count = " + dialogsQueued.Count);
		}
		// With no entries, the dialog closes at once without base.OpenMenu. The completion
		// callback still fires and the next queued dialog is still tried.
		if(currentDialog.dialogEntries == null || currentDialog.dialogEntries.Count <= 0)
		{
			CloseButton();
			return;
		}
		
		// Open up the menu
		base.OpenMenu();
		root3d.SetActive(true);
		StartCoroutine(DialogCoroutine());
		
		GPC_Class_Extenders.SetActive(MainControlScript.parkSceneController.IconPanel, false);
		GPC_Class_Extenders.SetActive(MainControlScript.parkSceneController.topBarPanel, false);
		MainControlScript.parkSceneController.NormalModeButtons.SetActive(false);
	}

	/// <summary>
	/// Callback for when close button is pressed.
	/// </summary>
	public override void CloseButton()
	{
		if (debug) {
			Debug.Log (Time.realtimeSinceStartup + "\t[CharacterDialogMenu.CloseButton] close dialog '" + currentDialog.data["Display Name"] + "', queue count = " + dialogsQueued.Count);
		}
		base.CloseButton();
		root3d.SetActive(false);
		
		GPC_Class_Extenders.SetActive(MainControlScript.parkSceneController.IconPanel, true);
		GPC_Class_Extenders.SetActive(MainControlScript.parkSceneController.topBarPanel, true);

		MainControlScript.parkSceneController.NormalModeButtons.SetActive(true);
		
		// If set, post to callback after closing menu
		if(currentDialog.OnDialogCompletedCallback != null)
			currentDialog.OnDialogCompletedCallback();

		// Queue up any waiting Dialog
		if(dialogsQueued.Count > 0)
			StartCoroutine(TryOpenMenu(dialogsQueued[0]));
	}

	protected override void OnGetEscapeKeyUp() {
		if (isOpen) {
			PopupToast.Ref.ShowGuiMessageBackBtnDisabled();
		}
	}

	public void SkipDialog()
	{
		skipDialog = true;
		if(OnSkippedDialog != null)
			OnSkippedDialog(currentDialog);
	}

	/// <summary>
	/// Runs the dialog.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator DialogCoroutine()
	{
		//set up
		skipDialog = false;
		foreach (var dChar in characters)
		{
			dChar.model.position = dChar.offScreenPos.position;
			GPC_Class_Extenders.SetActive(dChar.root2d, false);
		}
		DisplaySpeechText(null);

		yield return new WaitForSeconds(0.05f);

		// Load Characters into DialogCharacter's .model Transform
		yield return StartCoroutine(LoadCharacters());
		yield return new WaitForSeconds(0.05f);

		//run through each dialog entry in the group
		currentDialog.entryIdx = 0;
		currentDialog.initializedCurrentEntry = false;
		ViewableItem entry = null;
		// skipDialog is read only here, so a skip during a character move takes effect after that
		// move ends.
		while (currentDialog.entryIdx < currentDialog.dialogEntries.Count && !skipDialog)
		{
			// Show new entry
			if(!currentDialog.initializedCurrentEntry)
			{
				currentDialog.initializedCurrentEntry = true;
				currentDialog.timeOnCurrentEntry = 0;
				currentDialog.currentEntry = currentDialog.dialogEntries[currentDialog.entryIdx];
				entry = currentDialog.currentEntry;
				
				// Setup new entry. If new character prefab is different then load up the new character.
				foreach (var dChar in characters)
				{
					dChar.ShowProperCharacter(entry);
					dChar.ApplyActionPrefab(entry);
				}
				
				// Display dialog text
				DisplaySpeechText(entry);
				
				// If any characters need to move, call MoveCoroutine
				Coroutine moveCoroutine = null;
				foreach (var dChar in characters)
				{
					if (!string.IsNullOrEmpty (entry [dChar.side + " Character Action"]) 
						&& entry [dChar.side + " Character Action"] == "Move on / off screen") {
						if(dChar.onScreen) // Currently on screen, move off
							moveCoroutine = StartCoroutine (dChar.MoveOffScreenCoroutine ());
						else // Currently off screen, move on
							moveCoroutine = StartCoroutine (dChar.MoveOnScreenCoroutine ());
					}
				}
				// Only the last move started is awaited. The sides are iterated left then right,
				// and both moves use timeTakenWhenMovingCharacters, so they finish together.
				if(moveCoroutine != null) yield return moveCoroutine;
			}

			// Tick time spent on this entry and proceed to next one if enough time has been spent.
			// If duration is 0 then proceed to next entry after 1 frame
			yield return 0;
			currentDialog.timeOnCurrentEntry += Time.deltaTime;
				// On the second-to-last entry the next-line prompt is hidden.
				if(currentDialog.entryIdx == currentDialog.dialogEntries.Count - 2){
					if(NextText.activeSelf){
						NextText.SetActive(false);
					}
				}
			// An entry advances when its Duration is passed or on a mouse release. A Duration of 0
			// advances after one frame, because deltaTime is above zero.
			if(
				currentDialog.timeOnCurrentEntry > entry["Duration"].Float()
			   || Input.GetMouseButtonUp(0))
			{
				currentDialog.entryIdx++;
				currentDialog.initializedCurrentEntry = false;
			}
		}
		
		// All done! Exit.
		foreach (var dChar in characters) dChar.model.DestroyChildren();
		DisplaySpeechText(null);
		CloseButton();
	}

	/// <summary>
	/// Loads the characters for this entire dialog
	/// </summary>
	/// <returns>The characters.</returns>
	private IEnumerator LoadCharacters()
	{
		// Get character entries from the dialog
		var leftEntries = currentDialog.dialogEntries
			.Where(entry => !string.IsNullOrEmpty(entry["Left Character"]))
			.Select(entry => GenericEditor.GetItem(entry["Left Character"]));
		var rightEntries = currentDialog.dialogEntries
			.Where(entry => !string.IsNullOrEmpty(entry["Right Character"]))
			.Select(entry => GenericEditor.GetItem(entry["Right Character"]));
		
		// One model is made per entry that names a character, so a character named in several
		// entries gets several same-named children. ShowProperCharacter turns on only the first
		// match.
		Action<DialogCharacter, IEnumerable<ViewableItem>> CreateModels = (dialogChar, characters) =>
		{
			foreach(ViewableItem entryData in characters)
			{
				ddCharacterModel charModel = ddCharacterModel.CreateModel(entryData, dialogChar.model, true);
				charModel.name = entryData.ID;
			}
		};
		
		CreateModels(leftChar, leftEntries);
		CreateModels(rightChar, rightEntries);
		
		yield break;
	}

	/// <summary>
	/// Displays the speech text.
	/// </summary>
	/// <param name="entry">Entry.</param>
	private void DisplaySpeechText(ViewableItem entry)
	{
		if(entry == null || string.IsNullOrEmpty(entry["Text"]))
		{
			SpeechBubble.SetActive(false);
			return;
		}
		SpeechBubble.SetActive(true);
		
		// Set size of background
		UILabel speechLabel = SpeechBubbleText.label();
		speechLabel.text = entry["Text"];
		speechLabel.ProcessText();
		Vector3 scale = SpeechBubbleBackground.transform.localScale;
		// The background height follows the wrapped line count. For example, a line scale of 30
		// with 3 lines and 40 padding gives 30*3+40 = 130.
		scale.y = SpeechBubbleText.localScale.y * speechLabel.lineCount + speechBubblePaddingBottom;
		SpeechBubbleBackground.transform.localScale = scale;
		
		// Turn on arrow
		ArrowLeft.SetActive(false);
		ArrowRight.SetActive(false);
		ViewableItem currentCharacter = null;
		Transform activeArrow = null;
		// Defaults to "Up" unless the speaking character's data gives a "Dialog Arrow Direction".
		string activeArrowDirection = "Up";
		float arrowX = 0f, arrowZ = 0f, arrowRotZ = 0f;
		// Only "Left" and "Right" show an arrow. Any other value leaves both arrows hidden.
		switch(entry["Text Bubble Direction"])
		{
		case "Left":
			activeArrow = ArrowLeft;
			if(leftChar.activeChild)
			{
				currentCharacter = leftChar.activeChild.data;
				if(!string.IsNullOrEmpty(currentCharacter["Dialog Arrow Direction"]))
					activeArrowDirection = currentCharacter["Dialog Arrow Direction"];
			}
			
			if(activeArrowDirection == "Up") {
				arrowX = -163f;
				arrowRotZ = 270f;
			} else if(activeArrowDirection == "Down") {
				arrowX = -164f;
				arrowRotZ = 0f;
			}
			break;
		case "Right":
			activeArrow = ArrowRight;
			if(rightChar.activeChild)
			{
				currentCharacter = rightChar.activeChild.data;
				if(!string.IsNullOrEmpty(currentCharacter["Dialog Arrow Direction"]))
					activeArrowDirection = currentCharacter["Dialog Arrow Direction"];
			}
			
			if(activeArrowDirection == "Up") {
				arrowX = 163f;
				arrowRotZ = 90f;
			} else if(activeArrowDirection == "Down") {
				arrowX = 164f;
				arrowRotZ = 0f;
			}
			break;
		}
		
		if(activeArrow)
		{
			activeArrow.SetActive(true);
			
			if(activeArrowDirection == "Up") {
				arrowZ = -29f;
			} else if(activeArrowDirection == "Down") {
				// A "Down" arrow sits near the bubble's bottom edge. With a height of 130, the
				// arrow y is -130+30 = -100.
				arrowZ = -scale.y;
				arrowZ += 30;
			}
			
			Vector3 arrowPos = activeArrow.localPosition;
			arrowPos.x = arrowX;
			arrowPos.y = arrowZ;
			activeArrow.localPosition = arrowPos;
			
			Vector3 arrowRot = activeArrow.localEulerAngles;
			arrowRot.z = arrowRotZ;
			activeArrow.localEulerAngles = arrowRot;
		}
	}

	/// <summary>
	/// Gets the formatted dialog string.
	/// </summary>
	/// <returns>Formatted dialog string.</returns>
	/// <param name="dialog">Dialog.</param>
	/// <param name="formatted">Formatted.</param>
	public bool GetFormattedDialog(ViewableItem dialog, out int numTextEntries, out string formatted, out string csvFormatted)
	{
		numTextEntries = 0;
		formatted = string.Empty;
		csvFormatted = string.Empty;
		
		List<ViewableItem> dialogEntries = GenericEditor.GetGroup("Group_DialogEntries_" + dialog.ID);
		if(dialogEntries == null)
		{
			Debug.LogError("Cannot GetFormattedDialog, dialog entries are null on " + dialog);
			return false;
		}
		
		StringBuilder result = new StringBuilder();
		result.AppendLine();
		StringBuilder csv = new StringBuilder();
		csv.AppendLine();
		
		string[] SIDES = new string[] { "Left", "Right" };
		Dictionary<string, ViewableItem> currentChars = new Dictionary<string, ViewableItem>();
		foreach(string s in SIDES) currentChars.Add(s, null);
		
		foreach(ViewableItem entry in dialogEntries)
		{
			// Build characters for each site. Keep using former characters if the entry doesn't specify one for that side.
			foreach(string s in SIDES)
				if(!string.IsNullOrEmpty(entry[s + " Character"]))
					currentChars[s] = GenericEditor.GetItem(entry[s + " Character"]);
			
			// If this entry only moves a character or preforms an action but doesn't have text, 
			// we still pass it before appending text output
			string dialogLine = entry["Text"];
			if(string.IsNullOrEmpty(dialogLine))
				continue;
			
			// Get string of character that is talking
			numTextEntries += 1;
			ViewableItem activeChar = null;
			if(!string.IsNullOrEmpty(entry["Text Bubble Direction"]))
				currentChars.TryGetValue(entry["Text Bubble Direction"], out activeChar);
			string speaker = (activeChar != null) ? activeChar["Display Name"] : "Unknown";
			
			result.AppendLine(string.Format("   {0}) {1}: {2}", numTextEntries, speaker, entry["Text"]));
			
			// The leading comma leaves the first CSV column empty, under the dialog name that
			// heads the block.
			csv.AppendLine(string.Format(",{0},{1}", CsvField(speaker), CsvField(entry["Text"])));
		}
		
		// Produces text such as "Intro (2 entries)" followed by numbered lines "   1) Name: text".
		formatted = string.Format("{0} ({1} entries)", dialog["Display Name"], numTextEntries) + result.ToString();
		csvFormatted = dialog["Display Name"] + csv.ToString();
		return true;
	}

	private static string CsvField(string value)
	{
		if(value == null) return string.Empty;
		if(value.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) < 0) return value;
		return "\"" + value.Replace("\"", "\"\"") + "\"";
	}

	// Dialog validation
	public void CreateDialogDocument()  {
		// Stops overlapping runs while the coroutine is active.
		if(running_CreateDialogDocumentCR) return;
		running_CreateDialogDocumentCR = true;
		StartCoroutine(CreateDialogDocumentCR());
	}
	private bool running_CreateDialogDocumentCR = false;
	private IEnumerator CreateDialogDocumentCR()
	{
		running_CreateDialogDocumentCR = false;
		yield break;
	}
}

/// <summary>
/// Stores info about a queued dialog.
/// </summary>
[Serializable]
public class CharacterDialogMenuData
{
	public ViewableItem data;
	public List<ViewableItem> dialogEntries;
	
	// Current playback status
	public int entryIdx;
	public ViewableItem currentEntry;
	public float timeOnCurrentEntry;
	public bool initializedCurrentEntry;
	public Action OnDialogCompletedCallback;
}

[Serializable]
public class DialogCharacter
{
	public Transform root2d, root3d, model, onScreenPos, offScreenPos;
	public ddCharacterModel activeChild;
	public string side;

	public DialogCharacter(Transform Root2d, Transform Root3d, string Side)
	{
		root2d = Root2d;
		root3d = Root3d;
		model = root3d.FindChild("Model");
		onScreenPos = root3d.FindChild("OnScreenPosition");
		offScreenPos = root3d.FindChild("OffScreenPosition");
		side = Side;
	}

	/// <summary>
	/// This requires exact equality, so a model in mid-move counts as off screen.
	/// </summary>
	public bool onScreen { get { return model.position == onScreenPos.position; } }
	public IEnumerator MoveOnScreenCoroutine()
	{
		if(onScreen) yield break;
		yield return CharacterDialogMenu.Ref.StartCoroutine(GameUtil.MoveCoroutine(model, onScreenPos.position, CharacterDialogMenu.Ref.timeTakenWhenMovingCharacters));
		// The name plate appears only after the model arrives. When moving off, it is hidden
		// before the model leaves.
		root2d.SetActive(true);
	}
	public IEnumerator MoveOffScreenCoroutine()
	{
		if(!onScreen) yield break;
		root2d.SetActive(false);
		yield return CharacterDialogMenu.Ref.StartCoroutine(GameUtil.MoveCoroutine(model, offScreenPos.position, CharacterDialogMenu.Ref.timeTakenWhenMovingCharacters));
	}
	public void ShowProperCharacter(ViewableItem entry)
	{
		if(!string.IsNullOrEmpty(entry[side + " Character"]))
		{
			bool hasActivatedChild = false;
			foreach(Transform child in model)
			{
				if(hasActivatedChild || child.name != entry[side + " Character"])
				{
					child.SetActive(false);
				}
				else
				{
					hasActivatedChild = true;
					child.SetActive(true);
					activeChild = child.GetComponent<ddCharacterModel>();
					activeChild.SetAnim(ddCharAnims.Idle);
					root2d.FindRecursive("Name").SetText(activeChild.data["Display Name"]);
				}
			}
		}
		// activeChild carries over from earlier entries when this side names no character. The 2D
		// root is hidden only if no character has been shown yet.
		if(!activeChild) root2d.SetActive(false);
	}
	public void ApplyActionPrefab(ViewableItem entry)
	{
		if(activeChild == null) return;
		
		// With no action prefab given, the side holding the speech bubble plays "Talk" and the
		// other side plays "Play Idle".
		string action = entry[side + " Character Action Prefab"];
		if(string.IsNullOrEmpty(action))
		{
			if(entry["Text Bubble Direction"] == side)
				action = "Talk";
			else action = "Play Idle";
		}
		GameObject prefab = Res.Load(action, "Dialog Actions/");
		prefab.SendMessage("Setup", activeChild);
	}
}

public class CharacterLocateMenu : MenuScript
{
	public static CharacterLocateMenu Ref;

	public Transform itemTemplate, touchBlocker, newTaskIndicator;
	public Transform scrollMenuRoot;
	public UIGrid grid;
	public UIDraggablePanel draggablePanel;
	public Vector3 tableOpen, tableClosed;
	public float scrollAnimTime = .4f;
	bool scrollVisible = false, scrollAnimating = false;

	Coroutine currentGoToCR;
	void Awake()
	{
		Ref = this;
		// menuRoot stays active. Visibility of the list is handled by sliding and fading
		// scrollMenuRoot.
		menuRoot.SetActive(true);
		itemTemplate.SetActive(false);
		newTaskIndicator.SetActive(false);
		
	}
	List<Transform> uiItems = new List<Transform>();
	protected override void Start()
	{
		// The first hide is delayed by 0.05 s while the grid is still filling and resizing.
		this.InvokeGPC(0.05f, () => {
			//to start off screen
			SetScrollerVisible(false, false);
		});//just because it was somewhat resizing while panel is still being populated
	}
	void OnDestroy()
	{
	}
	public override void OpenMenu()
	{
		base.OpenMenu();
	}
	public Transform AddUiItem(ddCharacter ddChar)
	{
		Transform ui = itemTemplate.CopyNGUI();
		GpcBtn btn = ui.GetComponent<GpcBtn>();
		uiItems.Add(ui);
		ui.SetActive(true);
		ui.name = ddChar.name + " (Icon)";
		ui.FindRecursive("Icon").SetIconKeepSizePreserveRatio("Icons/Characters/" + ddChar.data["Icon"],true);
		ui.FindRecursive("Name").SetText(ddChar.data["Display Name"]);
		btn.data = ddChar;
		btn.OnClickCallback = OnClickedCharacterBtn;
		
		// The grid re-lays out on its next update, so several adds or removes in one frame cause
		// one reposition.
		grid.repositionNow = true;
		
		return ui;
	}
	public void RemoveUiItem(Transform ui)
	{
		if(!ui) return;
		
		uiItems.Remove(ui);
		ui.SetActive(false);
		Destroy(ui.gameObject);
		
		grid.repositionNow = true;
	}
	void OnClickedCharacterBtn(GpcBtn btn)
	{
		// Taps are ignored while a camera move to a character is still running.
		if(currentGoToCR == null)
		{
			currentGoToCR = StartCoroutine(GoToCharacterCR(btn.data as ddCharacter));
		}
	}
	IEnumerator GoToCharacterCR(ddCharacter ddChar)
	{
		MainControlScript.RefPtr.camLookHere(ddChar.transform.position,true,true,1f);
		bool isThisNewTask = false;
		// Clears every new-task flag while remembering whether any flag was set. That result
		// decides whether the task menu opens.
		foreach(SerializableSortedStrings.SerializableStringEntry entry in ddChar.newTaskIndicatorTracker.Items)
		{
			if(!isThisNewTask)
			{
				if(entry._baseValue == true.ToString())
				{
					isThisNewTask = true;
				}
			}
			entry._baseValue = false.ToString();
		}
		// Task and quest menus open only after the camera has settled on the character.
		yield return StartCoroutine(MainControlScript.Instance.WaitForCamLookLerpToFinishCR());
		if(ddChar.unlocked)
		{
			// If an active task is available, go directly to it
			var task = ddChar.GetCurrentTask();
			if(task != null)
			{
				if (task.inProgress) {
					TaskInProgressMenu.Ref.OpenMenu(ddChar);
				} else {
					MainControlScript.parkSceneController.OnTaskCollected(task);
				}
			}

			// If a quest is available, show the quest
			else
			{
				var quest = QuestManager.GetAvailableQuest(ddChar.data.ID);
				if(quest != null)
				{
					if(quest) quest.AcceptQuest();
				}
				else if(isThisNewTask)
				{
					// Open Character Task Menu
					MainControlScript.parkSceneController.TaskMenu.OpenMenu(ddChar, "Character_Tap", ddChar.data["Display Name"]);
				}
			}
			
			
			ddChar.RefreshUI();
		}
		currentGoToCR = null;
		yield break;
	}

	public void ToggleScrollerVisible()
	{
		SetScrollerVisible(!scrollVisible,true);
		if(scrollVisible){
			Plugins.m.sendRGA("Home","Characters;;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
		}
	}
	public void SetScrollerVisible(bool state, bool animate)
	{
		// Requests made during an animation are dropped, not queued.
		if(scrollAnimating) return;
		
		scrollVisible = state;
		touchBlocker.SetActive(state);
		AnimateScroller(state,!animate);
	}
	void AnimateScroller(bool state, bool instant)
	{
		scrollAnimating = true;
		// The lock lasts scrollAnimTime plus 0.05 s. This also covers instant changes, so a toggle
		// right after one is ignored.
		this.InvokeGPC(scrollAnimTime + 0.05f, () => scrollAnimating = false);
		float timer = 0;
		Vector3 from=new Vector3(), to=new Vector3();
		
		if(state)
		{
			from = tableClosed;
			to = tableOpen;
		}
		else
		{
			from =tableOpen;
			to =tableClosed;
		}
		
		if(!instant)
		{
			scrollMenuRoot.FadePanelsRecursive(state, scrollAnimTime);
			// The panel moves from "from" to "to" over scrollAnimTime. Lerp clamps at t = 1, so an
			// extra frame cannot overshoot.
			this.InvokeRepeatingGPC(0, scrollAnimTime, () =>
			                        {
				timer += Time.deltaTime;
				scrollMenuRoot.transform.localPosition = Vector3.Lerp(from, to, timer / scrollAnimTime);
			});
		}
		else
		{
			scrollMenuRoot.transform.localPosition = to;
			scrollMenuRoot.FadePanelsRecursive(state, 0f);
		}
	}
	
	bool refreshingUI;
	public void RefreshUI()
	{
		// Several calls in one frame collapse into a single deferred RefreshUI2. refreshingUI is
		// cleared at its end.
		if(!refreshingUI)
		{
			refreshingUI = true;
			GameUtil.surrogateMono.InvokeGPC(0f, RefreshUI2);
		}
	}
	
	public void OpenCharacterGroup()
	{
		CharacterUnlockedNoticeMenu.Ref.OpenMenu(null);
		Plugins.m.sendRGA("Home", "More;;;;;;;;" + MainControlScript.Instance.PlayerXP + ";" + MainControlScript.Instance.PlayerLevel + ";");
	}
	void RefreshUI2()
	{
		bool hasNewTask = false;
		foreach(Transform item in uiItems)
		{
			// The global indicator is shown when any listed character shows its own "newTask"
			// marker.
			Transform newTaskIndicator = item.FindRecursive("newTask");
			if(newTaskIndicator.gameObject.activeSelf)
			{
				hasNewTask = true;
				break;
			}
		}
		if(this.newTaskIndicator.gameObject.activeSelf != hasNewTask)
		{
			this.newTaskIndicator.SetActive(hasNewTask);
		}
		refreshingUI = false;
	}
}
