/*
 * Runs the park scene. Awake publishes the instance as m and as
 * MainControlScript.parkSceneController. Start wires the edit buttons and picks Visit or Normal
 * state, then waits for LayoutScript before it sets up character tasks, quests and events and
 * hides the loading screen. Update finishes tasks whose time has come and, in Edit state, tints
 * the selected object's grid guide every frame. Edit mode keeps the selected GameObject, its
 * Decoration and their starting position and rotation, and Confirm, Cancel, Sell and Rotate all
 * read and clear that pair. The HUD, music, build limits, task collection, camera close-up and
 * packs work on MainControlScript.Instance and save through MainControlScript.Save.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The park scene's controller (ParkSceneScript.m, also MainControlScript.parkSceneController): park state
/// (Normal, Edit, Visit), the top bar, the menus and HUD roots set in the scene view, the edit-mode buttons,
/// the purchase price the store sets, the character list, the task clock and events, and the camera close-up.
/// </summary>
public class ParkSceneScript : MonoBehaviour
{
	/// <summary>
	/// SetState shows NormalModeButtons only in Normal and EditModeButtons only in Edit, so Visit
	/// shows neither; Start picks Visit when RG_AsyncMenu reports a scene that is not the player's
	/// own.
	/// </summary>
	public enum ParkSceneStates { Normal, Edit, Visit }

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this instance, so
	/// destroying an older instance doesn't wipe a newer one.
	/// </summary>
	public static ParkSceneScript m;

	public ParkSceneStates parkState = ParkSceneStates.Normal;
	/// <summary>
	/// Turns true at the very end of Start; until then Update leaves the recurring quest pool
	/// alone.
	/// </summary>
	internal bool loadedPark = false;
	/// <summary>
	/// True while MoveCameraCR moves the camera, false again once it reaches its target.
	/// </summary>
	internal bool zoomingCamera = false;

	// Menus (scene view)
	public StoreMenuScript StoreMenu;
	public NoticeMenuScript NoticeMenu;
	public ConcessionMenuScript ConcessionMenu;
	public BuildingUpgradingMenuScript BUgMenu;
	public TasksMenuScript TaskMenu;
	public CharacterUnlockMenu CharUnlockMenu;
	public MenuScript ExpansionMenu;
	public GameObject[] menuRoots;

	// HUD (scene view)
	public GameObject IconPanel;
	public Transform topBarPanel;
	public GameObject NormalModeButtons;
	public GameObject EditModeButtons;
	public GameObject allMenus_AnchorCenter;
	public GameObject MainMenuButton;
	public GameObject MainMenuSlider;
	public GameObject StarterPackAnimButton;
	internal bool bTweenRepeate = true;
	public UILabel LevelText;
	public UILabel XPAmount;
	public UISlider XPBar;
	public UILabel SoftCurrencyText;
	public UILabel HardCurrencyText;
	public UILabel ZombieCurrencyText;

	// Edit mode buttons (scene view)
	public ObmeliaBtn btnEdit_Confirm;
	public ObmeliaBtn btnEdit_Cancel;
	public ObmeliaBtn btnEdit_Sell;
	public ObmeliaBtn btnEdit_EditPaths;
	public ObmeliaBtn btnEdit_Rotate;
	public UILabel labelEdit_Confirm;
	public Color editLabelColor = Color.white;
	/// <summary>
	/// When set, Update recolours the cancel button with the returned colour every frame while an
	/// object is being edited.
	/// </summary>
	internal Func<Color> OverrideCancelButtonColor;

	// Prefabs, sounds and music
	public GameObject CharacterContollerPrefab;
	public GameObject prefabBuildingIndicators;
	public GameObject CollectFX;
	public GameObject[] constructionPrefabs;
	public AudioClip sfxStartConstruction;
	public AudioClip sfxQuestCompleted;
	public AudioSource parkMusic;
	public NpcCameraSetting npcCloseUpCamSettings = new NpcCameraSetting();

	// Character pages of the unlock notice: ids per group and the group titles
	public string[] groupNames;
	/// <summary>
	/// One string[] of character ids per page; Awake builds a single page of every character id
	/// when the scene assigns none.
	/// </summary>
	public string[][] charGroup;

	internal List<ddCharacter> ddCharacters = new List<ddCharacter>();
	internal List<ParkWalkerScript> npcParkWalkers = new List<ParkWalkerScript>();

	// Set by the store before LayoutScript.PurchaseDecoration charges it
	internal int PurchasePrice;
	internal MainControlScript.CurrencyTypes PurchasePriceType = MainControlScript.CurrencyTypes.SoftCurrency;
	internal string PurchasePriceEventCurrencyID;

	internal GameObject CurrentEditObject;
	internal Decoration currentEditDecoration;
	/// <summary>
	/// The decoration's position and rotation when SelectEditObject took it; RestoreEditObject
	/// writes them back.
	/// </summary>
	Vector2 editStartPos;
	int editStartRot;

	/// <summary>
	/// Raised by Update once per task, in the first frame its finish time has passed, after
	/// inProgress is cleared.
	/// </summary>
	public Action<TaskData> OnTaskFinished;
	public Action<TaskData> OnTaskCollectedCallback;
	public Action<GameObject> OnEditConfirmed;

	/// <summary>
	/// Camera pose saved by DoCameraZoomInOnCharacter and used as the target of
	/// DoCameraZoomOutFromCharacter; each zoom-in overwrites it.
	/// </summary>
	Vector3 zoomReturnPos;
	Quaternion zoomReturnRot;

	public IEnumerable<GameObject> MenuRootsToCheck
	{
		get {
			// The scene's menuRoots win when any are set; otherwise each assigned menu gives its
			// menuRoot. Where(a => a) uses Unity's bool conversion, so unassigned or destroyed
			// menus drop out, and null roots are dropped afterwards. ToList returns a snapshot,
			// not a live view.
			IEnumerable<GameObject> roots = (menuRoots != null && menuRoots.Length > 0) ? menuRoots
				: new MenuScript[] { StoreMenu, ConcessionMenu, BUgMenu, TaskMenu, CharUnlockMenu, ExpansionMenu, EventStartMenu.Ref, MicroEventStartMenu.Ref }.Where(a => a).Select(a => a.menuRoot);
			return roots.Where(a => a != null).ToList();
		}
	}

	void Awake()
	{
		m = this;
		MainControlScript.parkSceneController = this;
		// Only when the scene sets no pages: with three entries in the characters group, charGroup
		// becomes one page of those three ids; a missing group gives one empty page.
		if (charGroup == null || charGroup.Length == 0)
		{
			List<ViewableItem> chars = GenericEditor.GetGroup(ToolHelper.Group_Characters) ?? new List<ViewableItem>();
			charGroup = new string[][] { chars.Select(a => a.ID).ToArray() };
			if (groupNames == null || groupNames.Length == 0)
				groupNames = new string[] { "Characters" };
		}
	}

	IEnumerator Start()
	{
		WireButton(btnEdit_Confirm, EditConfirmButton);
		WireButton(btnEdit_Cancel, EditCancelButton);
		WireButton(btnEdit_Sell, EditSellButton);
		WireButton(btnEdit_Rotate, EditRotateButton);
		WireButton(btnEdit_EditPaths, EditPathsButton);

		bool visiting = RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene;
		SetState(visiting ? ParkSceneStates.Visit : ParkSceneStates.Normal);
		RefreshHud();
		SetMusicVol(-1f);

		// The layout spawns the park's objects; characters appear as their buildings finish Init.
		while (LayoutScript.Ref == null || !LayoutScript.initialized) yield return 0;
		yield return 0;
		yield return 0;

		// Iterates over a copy, so a SetupTask that adds or removes characters can't break the
		// foreach.
		foreach (ddCharacter ddChar in ddCharacters.ToArray())
			ddChar.SetupTask();
		if (CraftingMenu.Ref) { QuestManager.SetupParksceneCallbacks(); Achievements.SetupParksceneCallbacks(); }
		QuestManager.RefreshQuests(true);
		// The live events take their map locations and restart the ones already running.
		if (EventManager.m) EventManager.m.ParkSceneLoaded();
		loadedPark = true;
		// The splash loads the park with delayed hiding: the loading screen goes once the park is set up.
		LoadingScreenScript.HideLoadingScreen();
		Debug.Log("[ParkSceneScript] park loaded: " + MainControlScript.Instance.decorations.Count + " objects, " + ddCharacters.Count + " characters");
	}

	void OnDestroy()
	{
		if (m == this) m = null;
	}

	/// <summary>
	/// Unassigned buttons are skipped; the lambda drops the button that OnClickCallback passes in.
	/// </summary>
	static void WireButton(ObmeliaBtn btn, Action action)
	{
		if (btn) btn.OnClickCallback = b => action();
	}

	void Update()
	{
		if (MainControlScript.Instance == null) return;
		// New recurring quests come every "New Quest Added Frequency in Minutes" (QuestManager's static
		// constructor already listens for finished constructions).
		if (loadedPark) QuestManager.TryUpdateRecurringQuestPool();
		// Tasks finish on the clock; the finished task waits on its character for collection.
		DateTime now = InternetChecker.dateTimeNow;
		// Iterates over a copy because an OnTaskFinished listener may change taskDatas. A task
		// whose finish time is 12:00 is finished in the first frame at or after 12:00 and skipped
		// afterwards, since inProgress is then false; every task finished saves once.
		foreach (TaskData task in MainControlScript.Instance.taskDatas.ToArray())
		{
			if (task != null && task.inProgress && task.finishTime != null && now >= task.finishTime.time)
			{
				task.inProgress = false;
				if (OnTaskFinished != null) OnTaskFinished(task);
				MainControlScript.Save();
			}
		}
		if (parkState == ParkSceneStates.Edit && currentEditDecoration != null && CurrentEditObject && LayoutScript.Ref)
		{
			// A zero offset and no canPlace callback leave the decision to LayoutScript.CanPlace.
			bool ok = UpdateCheckRedHighlight(currentEditDecoration, Vector2.zero, true, null);
			if (btnEdit_Cancel && OverrideCancelButtonColor != null) btnEdit_Cancel.SetColorUIRecursive(OverrideCancelButtonColor());
			// On failure the red tint just set is partly painted over, making it blink.
			if (!ok) UpdateFlashyEditObject(CurrentEditObject);
		}
	}

	// ---------- state ----------
	public void SetState(ParkSceneStates state)
	{
		parkState = state;
		if (NormalModeButtons) NormalModeButtons.SetActive(state == ParkSceneStates.Normal);
		if (EditModeButtons) EditModeButtons.SetActive(state == ParkSceneStates.Edit);
		// Leaving Edit drops the selection without putting the object back; EditCloseButton
		// cancels first for that reason.
		if (state != ParkSceneStates.Edit)
		{
			CurrentEditObject = null;
			currentEditDecoration = null;
		}
	}

	public void OpenMainMenuSlider()
	{
		if (MainMenuSlider) MainMenuSlider.SetActive(true);
	}

	// HUD buttons of the normal mode
	public void StoreButton() { if (StoreMenu) StoreMenu.OpenMenu(); }
	public void EditButton() { SetState(ParkSceneStates.Edit); }
	public void EditCloseButton()
	{
		if (CurrentEditObject) EditCancelButton();
		SetState(ParkSceneStates.Normal);
	}

	// ---------- top bar ----------
	public void UpdateLevel(int level, int oldLevel) { if (LevelText) LevelText.text = level.ToString(); }

	public void UpdateXP(int xp, float nextLevelXp)
	{
		// For example xp 150 with 400 needed shows "150/400" and fills the bar to 0.375; a needed
		// value of 0 or less shows the bare xp and a full bar.
		if (XPAmount) XPAmount.text = nextLevelXp > 0 ? xp + "/" + (int)nextLevelXp : xp.ToString();
		if (XPBar) XPBar.sliderValue = nextLevelXp > 0 ? Mathf.Clamp01(xp / nextLevelXp) : 1f;
	}

	public void UpdateSoftCurrency(int amount) { if (SoftCurrencyText) SoftCurrencyText.text = amount.ToString(); }
	public void UpdateHardCurrency(int amount) { if (HardCurrencyText) HardCurrencyText.text = amount.ToString(); }
	public void UpdateZombieCurrency(int amount) { if (ZombieCurrencyText) ZombieCurrencyText.text = amount.ToString(); }

	public void RefreshXP()
	{
		MainControlScript mc = MainControlScript.Instance;
		int level = mc.PlayerLevel;
		UpdateLevel(level, level);
		// ExpTable[level] is the xp shown as needed. With 10 rows, level 8 reads ExpTable[8] and
		// level 9 passes 0, which gives the full-bar display.
		UpdateXP(mc.PlayerXP, level < mc.ExpTable.Count - 1 ? mc.ExpTable[level] : 0);
	}
	public void RefreshSC() { UpdateSoftCurrency(MainControlScript.Instance.PlayerSoftCurrency); }
	public void RefreshHC() { UpdateHardCurrency(MainControlScript.Instance.PlayerHardCurrency); }

	public void RefreshHud()
	{
		if (MainControlScript.Instance == null) return;
		RefreshXP();
		RefreshSC();
		RefreshHC();
		UpdateZombieCurrency(MainControlScript.Instance.PlayerZombieCurrency);
	}

	// ---------- music ----------
	// A negative value keeps the saved music volume; MusicOn off mutes.
	public void SetMusicVol(float vol)
	{
		if (!parkMusic) return;
		if (vol < 0f) vol = Client.GetFloat("Options_MusicVol", 1f);
		// MusicOn off forces 0 even for an explicit volume; without a MainControlScript instance
		// the given volume is used as is.
		parkMusic.volume = (MainControlScript.Instance && !MainControlScript.Instance.MusicOn) ? 0f : vol;
	}

	// The park music fades out while the jingle plays and comes back after it.
	public void CrossfadeMusic(AudioSource jingle)
	{
		StartCoroutine(CrossfadeMusicCR(jingle));
	}

	IEnumerator CrossfadeMusicCR(AudioSource jingle)
	{
		// The volume is set straight to 0, not ramped; with no jingle or clip the wait is zero
		// seconds and the music returns after the yield.
		if (parkMusic) parkMusic.volume = 0f;
		float length = 0f;
		if (jingle)
		{
			jingle.Play();
			if (jingle.clip) length = jingle.clip.length;
		}
		yield return new WaitForSeconds(length);
		SetMusicVol(-1f);
	}

	// ---------- build limits ----------
	// Count = buildings of this item placed or stored; Limit = the cap of the highest "Player Level" row
	// reached in Group_PlayerLevelToBuildCap_<id> ("Player Level", "Build Cap"), 1 without rows.
	public SerializableSortedStrings GetBuildLimitData(ViewableItem item, List<ViewableItem> buildCaps = null)
	{
		if (buildCaps == null) buildCaps = GenericEditor.GetGroup("Group_PlayerLevelToBuildCap_" + item.ID);
		int level = MainControlScript.Instance.PlayerLevel;
		int count = MainControlScript.Instance.concessionDatas.Count(a => a.toolId == item.ID) + Inventory.GetItemStoredQuantity(item.ID);
		// Limit starts at 1 only when there are no rows; with rows it starts at 0 and rises to the
		// highest cap among rows already reached.
		int limit = (buildCaps == null || buildCaps.Count == 0) ? 1 : 0;
		string nextLevel = string.Empty;
		if (buildCaps != null)
		{
			// Rows sorted by level, with caps 1 at level 1, 2 at level 5 and 3 at level 10, and a
			// player at level 6: the first two rows give Limit 2, then level 10 has a bigger cap,
			// so "Next Level to Unlock More" becomes "10" and the loop stops. A later row whose
			// cap is not bigger is passed over.
			foreach (ViewableItem row in buildCaps.OrderBy(a => a["Player Level"].Int()))
			{
				if (row["Player Level"].Int() <= level) limit = Mathf.Max(limit, row["Build Cap"].Int());
				else if (row["Build Cap"].Int() > limit) { nextLevel = row["Player Level"]; break; }
			}
		}
		return new SerializableSortedStrings("Count", count.ToString(), "Limit", limit.ToString(), "Next Level to Unlock More", nextLevel);
	}

	// ---------- tasks ----------
	// The player collects a finished task: rewards, doobers, the task leaves the list and listeners hear of it.
	public void OnTaskCollected(TaskData task)
	{
		// Null tasks and tasks still running are ignored, so a task can only be collected after
		// Update has finished it.
		if (task == null || task.inProgress) return;
		// Rewards are granted before the task leaves the list; the doobers start from the
		// character's GameObject, or from no object when the task has no character.
		task.rewardsGivenUiData = Rewards.GiveRewards(task.data, true, true);
		ddCharacter ddChar = task.ddChar;
		SplashDooberScript.QueueSplashDoobers(task.rewardsGivenUiData, ddChar ? ddChar.gameObject : null);
		MainControlScript.Instance.taskDatas.Remove(task);
		// Fields are joined with ';' in a fixed order: task name, character name, five empty
		// fields, 0, current XP and player level. A task without data sends nothing.
		if (task.data != null)
			Plugins.m.sendRGA("Task_Collected", task.data["Display Name"] + ";" + (task.charData != null ? task.charData["Display Name"] : string.Empty) + ";;;;;;0;"
				+ MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";");
		if (OnTaskCollectedCallback != null) OnTaskCollectedCallback(task);
		if (ddChar) ddChar.refreshUiFlag = true;
		MainControlScript.Save();
	}

	// ---------- edit mode ----------
	public void SelectEditObject(GameObject obj)
	{
		// Moving to another object puts the previous one back first; an object still being
		// purchased is left where it is.
		if (CurrentEditObject && CurrentEditObject != obj && currentEditDecoration != null && !LayoutScript.Ref.IsPurchase(CurrentEditObject))
			RestoreEditObject();
		if (parkState != ParkSceneStates.Edit) SetState(ParkSceneStates.Edit);
		CurrentEditObject = obj;
		currentEditDecoration = LayoutScript.Ref.getDecoration(obj);
		// An object with no decoration stays selected, but Confirm, Cancel, Rotate and Sell then
		// return without acting.
		if (currentEditDecoration == null) return;
		editStartPos = currentEditDecoration.pos;
		editStartRot = currentEditDecoration.rot;
		// Collisions stay off while the object is selected and come back on through Confirm or
		// RestoreEditObject.
		LayoutScript.Ref.setCollisions(currentEditDecoration, false);
		// The grid guide is created once per decoration and reused on later selections.
		if (!currentEditDecoration.gridGuide) LayoutScript.Ref.AddGridGuidPlacement(currentEditDecoration);
		else currentEditDecoration.gridGuide.SetActive(true);
	}

	public void EditModeNewPurchase()
	{
		SetState(ParkSceneStates.Edit);
		if (CurrentEditObject)
		{
			// A purchase placed before the selection was made gets its decoration, start pose and
			// grid guide here, then the camera looks at it.
			if (currentEditDecoration == null) SelectEditObject(CurrentEditObject);
			MainControlScript.Instance.camLookHere(CurrentEditObject.transform.position, true, true);
		}
	}

	void RestoreEditObject()
	{
		// Needs a non-null currentEditDecoration; every caller checks that first.
		currentEditDecoration.pos = editStartPos;
		currentEditDecoration.rot = editStartRot;
		LayoutScript.Ref.moveObject(currentEditDecoration);
		LayoutScript.Ref.setCollisions(currentEditDecoration, true);
		if (currentEditDecoration.gridGuide) currentEditDecoration.gridGuide.SetActive(false);
	}

	// Tints the object's grid guide green or red and reports whether it may be placed where it is.
	public bool UpdateCheckRedHighlight(Decoration dec, Vector2 offset, bool snap, Func<Vector3, bool> canPlace)
	{
		if (dec == null || !dec.sceneObject) return false;
		// The callback gets the world position shifted by the offset, with offset.y on the z axis:
		// offset (1, 2) tests position + (1, 0, 2). Without a callback the offset isn't used.
		bool ok = canPlace != null ? canPlace(dec.sceneObject.transform.position + new Vector3(offset.x, 0f, offset.y)) : LayoutScript.Ref.CanPlace(dec);
		LayoutScript.TintGridGuide(dec.sceneObject, ok ? new Color(0f, 0.75f, 0f, 0.5f) : new Color(0.9f, 0f, 0f, 0.5f));
		return ok;
	}

	// Blinks the grid guide of an object that can't stay where it is.
	public void UpdateFlashyEditObject(GameObject obj)
	{
		// Time in quarter seconds, with bit 0 picking the phase: at 1.1 s the floor of 4.4 is 4
		// (even), so the guide turns white; at 1.3 s it is 5, so the red stays. Real time, so a
		// paused timeScale still blinks.
		if (obj && ((int)(Time.realtimeSinceStartup * 4f) & 1) == 0)
			LayoutScript.TintGridGuide(obj, Color.white);
	}

	public void EditConfirmButton()
	{
		if (btnEdit_Confirm && !btnEdit_Confirm.clickable) return;
		GameObject obj = CurrentEditObject;
		Decoration dec = currentEditDecoration;
		if (!obj || dec == null) return;
		// A blocked spot keeps the object selected and in Edit state.
		if (!LayoutScript.Ref.CanPlace(dec))
		{
			if (NoticeMenu) NoticeMenu.SetMessage("There's no room to place this", 3f);
			return;
		}
		// Read once, before the layout confirms the purchase, and reused for the later steps.
		bool purchase = LayoutScript.Ref.IsPurchase(obj);
		LayoutScript.Ref.setCollisions(dec, true);
		if (dec.gridGuide) dec.gridGuide.SetActive(false);
		// Concessions confirm through their own ConfirmButton handler; other objects go through
		// ConfirmPlacedDecoration only when newly bought, since a moved object needs only its
		// collisions and guide restored.
		if (dec.toolData.type == DecorationInfo.DecorationType.Concession)
			obj.SendMessage("ConfirmButton", SendMessageOptions.DontRequireReceiver);
		else if (purchase)
			LayoutScript.Ref.ConfirmPlacedDecoration(dec);
		if (purchase) LayoutScript.Ref.ConfirmDecorationPurchase();
		// Listeners read the confirmed decoration (currentEditDecoration) before it is let go.
		if (OnEditConfirmed != null) OnEditConfirmed(obj);
		CurrentEditObject = null;
		currentEditDecoration = null;
		MainControlScript.Save();
		// After a purchase the park returns to Normal; after a move Edit state stays, so another
		// object can be picked.
		if (purchase) SetState(ParkSceneStates.Normal);
	}

	public void EditCancelButton()
	{
		if (btnEdit_Cancel && !btnEdit_Cancel.clickable) return;
		GameObject obj = CurrentEditObject;
		Decoration dec = currentEditDecoration;
		if (!obj || dec == null) return;
		// A purchase is cancelled by the layout, and SetState(Normal) then clears the selection; a
		// moved object goes back to its start pose while Edit state stays.
		if (LayoutScript.Ref.IsPurchase(obj))
		{
			LayoutScript.Ref.CancelPurchase(dec);
			SetState(ParkSceneStates.Normal);
		}
		else
		{
			RestoreEditObject();
			CurrentEditObject = null;
			currentEditDecoration = null;
		}
	}

	public void EditRotateButton()
	{
		Decoration dec = currentEditDecoration;
		if (dec == null || !CurrentEditObject) return;
		// Quarter turns: 3 wraps to 0. Placement isn't checked here; Update tints the result.
		dec.rot = (dec.rot + 1) % 4;
		LayoutScript.Ref.moveObject(dec);
	}

	public void EditSellButton()
	{
		GameObject obj = CurrentEditObject;
		Decoration dec = currentEditDecoration;
		if (!obj || dec == null) return;
		if (LayoutScript.Ref.IsPurchase(obj)) { EditCancelButton(); return; }
		// Anything with a Character value or with Uneditable set can't be sold.
		if (!string.IsNullOrEmpty(dec.data["Character"]) || (dec.data["Uneditable"]).Bool())
		{
			MessagePopupMenu.Ref.OpenMenu(dec.data["Display Name"], "This is too important to sell!", false, null);
			return;
		}
		// obj and dec are captured when the popup opens, so the answer acts on that object even if
		// the selection has changed since. Only "Yes" sells, clearing the selection first.
		MessagePopupMenu.Ref.OpenMenu(dec.data["Display Name"], "Do you want to sell this?", false, option => {
			if (option != "Yes") return;
			CurrentEditObject = null;
			currentEditDecoration = null;
			// Concessions sell through their own SoldItem handler; other objects lose one from
			// their inventory quantity and are destroyed by the layout.
			if (dec.toolData.type == DecorationInfo.DecorationType.Concession)
				obj.SendMessage("SoldItem", SendMessageOptions.DontRequireReceiver);
			else
			{
				Inventory.IncrementItemQuantity(dec.toolId, -1);
				LayoutScript.Ref.destroyObject(obj);
			}
			MainControlScript.Save();
		}, "Yes", "No");
	}

	public void EditPathsButton()
	{
		if (!PathNodesManager.Ref) return;
		// The current edit is cancelled and the edit buttons are hidden while PathNodesManager
		// edits paths; parkState is left as it was.
		if (CurrentEditObject) EditCancelButton();
		if (EditModeButtons) EditModeButtons.SetActive(false);
		PathNodesManager.Ref.StartEditPaths();
	}

	// ---------- camera close-up on a character ----------
	public void DoCameraZoomInOnCharacter(ddCharacter ddChar, NpcCameraSetting setting, Action onDone)
	{
		Camera cam = MainControlScript.Instance.CameraToDrag;
		// Without a camera or character the close-up is skipped, but onDone still runs at once.
		if (!cam || !ddChar) { if (onDone != null) onDone(); return; }
		zoomReturnPos = cam.transform.position;
		zoomReturnRot = cam.transform.rotation;
		MainControlScript.Instance.SetCamState(MainControlScript.CamState.NoControl);
		// setting.position and lookAtPoint are in the character's local space: position (0, 2, -3)
		// puts the camera 2 units up and 3 behind the character.
		Vector3 pos = ddChar.transform.TransformPoint(setting.position);
		Quaternion rot = Quaternion.LookRotation(ddChar.transform.TransformPoint(setting.lookAtPoint) - pos);
		StartCoroutine(MoveCameraCR(cam.transform, pos, rot, setting.transitionTime, onDone));
	}

	public void DoCameraZoomOutFromCharacter(ddCharacter ddChar, NpcCameraSetting setting, Action onDone)
	{
		Camera cam = MainControlScript.Instance.CameraToDrag;
		if (!cam) { if (onDone != null) onDone(); return; }
		// Control returns to the player only after the camera has reached the saved pose.
		StartCoroutine(MoveCameraCR(cam.transform, zoomReturnPos, zoomReturnRot, setting.transitionTime, () => {
			MainControlScript.Instance.SetCamState(MainControlScript.CamState.Normal);
			if (onDone != null) onDone();
		}));
	}

	IEnumerator MoveCameraCR(Transform cam, Vector3 pos, Quaternion rot, float time, Action onDone)
	{
		zoomingCamera = true;
		Vector3 startPos = cam.position;
		Quaternion startRot = cam.rotation;
		// t advances by scaled frame time, so a paused timeScale stalls the move; a time of 0 or
		// less skips the loop and jumps to the target in the same frame.
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			float k = GameUtil.easeInOut(t / time);
			cam.position = Vector3.Lerp(startPos, pos, k);
			cam.rotation = Quaternion.Slerp(startRot, rot, k);
			yield return null;
		}
		// Snaps to the exact target, because the last eased step stops short of t = 1.
		cam.position = pos;
		cam.rotation = rot;
		zoomingCamera = false;
		if (onDone != null) onDone();
	}

	// ---------- packs bought in the store (paid purchases only; billing answers unpaid here) ----------
	public static void UnlockStarterPack(ViewableItem packData, string iapId) { UnlockPack(packData, iapId); }
	public static void UnlockBoosterPack(ViewableItem packData, string iapId) { UnlockPack(packData, iapId); }

	// Grants the pack's rewards; a pack that names a character's building makes that building redeemable.
	static void UnlockPack(ViewableItem packData, string iapId)
	{
		if (packData == null) return;
		List<SerializableSortedStrings> rewards = Rewards.GiveRewards(packData, false, false);
		// Every other building tied to the same character gets one redeemable copy; a pack with an
		// empty Character skips them all.
		foreach (ViewableItem building in GenericEditor.GetGroup(ToolHelper.Group_Buildings) ?? new List<ViewableItem>())
			if (!string.IsNullOrEmpty(packData["Character"]) && building["Character"] == packData["Character"] && building.ID != packData.ID)
				Inventory.IncrementItemRedeemableQuantity(building.ID, 1);
		Plugins.m.sendStoreRGA("Store", packData["Display Name"] + ";" + iapId + ";;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";Source", "0", "0", "0");
		// Reached through the static m, so the button is hidden only while the park scene is
		// loaded.
		if (m && m.StarterPackAnimButton) m.StarterPackAnimButton.SetActive(false);
		SplashDooberScript.QueueSplashDoobers(rewards);
		Sound.Play(Sounds.Purchase);
		MainControlScript.Save();
	}
}
