/*
 * Keeps the player's level, XP and currencies, loads and saves progress through the Client key
 * store, schedules local notifications, and turns touch and mouse input into object picking,
 * dragging and camera moves. Awake keeps one persistent instance and loads design data. Start then
 * loads the save, builds a MAAH mirror for each value, raises OnInitialized and places the camera.
 * Each value field holds the amount plus a fixed constant, and every getter compares it with its
 * mirror; a mismatch sets crashAbortApplication, which Update turns into quitting. Save only sets
 * a flag, and the next Update writes once through SaveNow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using System.Linq;

public class MainControlScript : MonoBehaviour
{
	/// <summary>
	/// Static and not serialized. HasValidTimeHasChanged writes its time-conversion keys only when
	/// this is false and no instance exists.
	/// </summary>
	[NonSerialized]
	public static bool requireInternetOnAppLaunch = true;
	/// <summary>
	/// Written to the "Version" key by SaveNow. Load treats a missing "Version" key as a new game
	/// and calls LoadDefaults.
	/// </summary>
	private static int CurrentVersion = 6;

	/// <summary>
	/// Raised by AdjustLevel only when the level changes by a nonzero amount. It fires after the
	/// metric is logged and before the level-up menu is queued.
	/// </summary>
	public static Action OnPlayerLevelUp;
	/// <summary>
	/// Raised once at the end of Start, after the save and the tamper mirrors are in place.
	/// </summary>
	public static Action OnInitialized;
	/// <summary>
	/// Raised by AdjustCurrency with the type, the old amount and the new amount. It fires even
	/// when the adjust was refused, in which case both amounts are equal. For EventCurrency and
	/// RealMoney both amounts are 0.
	/// </summary>
	public static Action<CurrencyTypes, int, int> OnCurrencyAdjusted;
	/// <summary>
	/// Raised only when an event currency with the given ID exists and its amount was changed.
	/// </summary>
	public static Action<string, int, int> OnEventCurrencyAdjusted;

	/// <summary>
	/// RealMoney makes GetCurrency return 0 and SetCurrency return false. EventCurrency only logs
	/// an error in the enum-based methods and needs the string-ID overloads.
	/// </summary>
	public enum CurrencyTypes { XP, SoftCurrency, EventCurrency, HardCurrency, Zombie, RealMoney };

	/// <summary>
	/// Saved as a bool string under "Badadaboo". LoadDefaults resets it to false.
	/// </summary>
	public bool NewJob;

	/// <summary>
	/// Holds the level plus 213. LoadDefaults stores 214, which the getter reports as level 1.
	/// </summary>
	private int _PlayerLevel = 1;
	public int PlayerLevel
	{
		get
		{
			// If the field and its MAAH mirror disagree, or the mirror reports itself invalid,
			// quitting is flagged for the next Update. The field is then overwritten from the
			// mirror so later reads agree.
			if (_PlayerLevel != anitHackLevel.value.Int() || !anitHackLevel.IsValid())
			{
				crashAbortApplication = true;
				
				if (CheatsUI.m)
				{
					Debug.LogError("crashAbortApplication _PlayerLevel valid " + anitHackLevel.IsValid());
				}
				_PlayerLevel = anitHackLevel.value.Int();
			}
			// Example: a field value of 218 reads as level 5.
			return _PlayerLevel - 213;
		}
	}
	public int PlayerXP
	{           
		get 
		{
			// Unlike PlayerLevel, a mismatch here does not copy the mirror back into the field, so
			// the mismatch remains until the app quits.
			if (_PlayerXP != anitHackXp.value.Int())
			{
				crashAbortApplication = true;
				
				if (CheatsUI.m)
				{
					Debug.LogError("crashAbortApplication _PlayerXP valid " + anitHackXp.IsValid());
				}
			}
			// The field holds XP plus 159, as the level holds its 213.
			return _PlayerXP - 159;
		}
	}
	public int PlayerSoftCurrency
	{           
		get 
		{
			if (_PlayerSoftCurrency != anitHackSoftCurrency.value.Int())
			{
				crashAbortApplication = true;
				
				if (CheatsUI.m)
				{
					Debug.LogError("crashAbortApplication _PlayerSoftCurrency valid " + anitHackSoftCurrency.IsValid());
				}
			}
			// The field holds the amount plus 753, as the level holds its 213.
			return _PlayerSoftCurrency - 753;
		}
	}
	public int PlayerHardCurrency
	{           
		get 
		{
			if (_PlayerHardCurrency != anitHackHardCurrency.value.Int())
			{
				crashAbortApplication = true;
				
				if (CheatsUI.m)
				{
					Debug.LogError("crashAbortApplication _PlayerHardCurrency valid " + anitHackHardCurrency.IsValid());
				}
			}
			// The field holds the amount plus 951, as the level holds its 213.
			return _PlayerHardCurrency - 951;
		}
	}
	public int PlayerZombieCurrency
	{           
		get 
		{
			if (_PlayerZombieCurrency != anitHackZombieCurrency.value.Int())
			{
				crashAbortApplication = true;
				
				if (CheatsUI.m)
				{
					Debug.LogError("crashAbortApplication _PlayerZombieCurrency valid " + anitHackZombieCurrency.IsValid());
				}
			}
			// The field holds the amount plus 248, as the level holds its 213.
			return _PlayerZombieCurrency - 248;
		}
	}
	/// <summary>
	/// Rebuilt by SetupGameData with one entry per item in Group_EventCurrencies. Load fills each
	/// Amount from the key named by the entry's ID, and SaveNow writes it back under that ID.
	/// </summary>
	public List<CurrencyDesc> EventCurrencies = new List<CurrencyDesc>();
	/// <summary>
	/// Read from the "MainBuildingLevel" key by Load.
	/// </summary>
	public int MainBuildingLevel = 1;
	public bool SoundFXOn = true;
	public bool MusicOn = true;
	public bool PlayerHasPurchased = false;
	/// <summary>
	/// The camera position and rotation are recorded here after scroll zoom, panning and pinch in
	/// LateUpdate.
	/// </summary>
	Vector3 	CamPos = Vector3.zero;
	Quaternion 	CamRot = Quaternion.identity;
	public bool DoNPCzoom = false;

	/// <summary>
	/// Prefab reference assigned in the inspector.
	/// </summary>
	public GameObject LevelUpEffect;

	/// <summary>
	/// The player's saved lists. Load replaces each one only when its key exists, and SaveNow
	/// deletes the key when a list is empty.
	/// </summary>
	public List<Decoration> decorations = new List<Decoration>();
	public List<ConcessionData> concessionDatas = new List<ConcessionData>();
	public List<TaskData> taskDatas = new List<TaskData>();
	public List<CraftItem> craftItems = new List<CraftItem>();
	public List<CollectionBonus> collectionBonuses = new List<CollectionBonus>();
	public List<Quest> quests = new List<Quest>();

	/// <summary>
	/// Upper limit for camera height in checkCameraBounds; the lower limit is a fixed 20. Awake
	/// swaps in maxCamRangeLowEnd on low-end devices.
	/// </summary>
	public float maxCamRange = 50f;
	public float maxCamRangeLowEnd = 50f;
	public float maxCamRangeHighEnd = 70f;
	public List<DecorationDebug> decorationsDebug;

	/// <summary>
	/// Created on first use by the static gameInput getter.
	/// </summary>
	public GameInputClass GameInput = null;
	/// <summary>
	/// Static and assigned from outside this class. Scene updates for level, XP, currency and music
	/// are skipped while it is null.
	/// </summary>
	public static ParkSceneScript parkSceneController;

	/// <summary>
	/// The control picked when the touch began. LateUpdate sets its state every frame and clears it
	/// when the touch is cancelled.
	/// </summary>
	public ClickControllerScript lastClicked = null;
	/// <summary>
	/// The control currently under the finger while lastClicked is being dragged. It is reset to
	/// Idle at the start of every LateUpdate.
	/// </summary>
	public ClickControllerScript lastDraggedOver = null;
	/// <summary>
	/// True only in the frame where a touch ends with no picked control and a summed finger
	/// movement whose squared length is under 5.
	/// </summary>
	public bool TouchedWorld = false;
	/// <summary>
	/// Sum of the first finger's deltas since the touch began. It is reset on Began and read on
	/// Moved and Ended.
	/// </summary>
	Vector2 TouchedDelta;

	/// <summary>
	/// Its collider is raycast to map screen points onto the ground for panning, pinching and
	/// GetCameraLookPos. While either this or CameraToDrag is missing, LateUpdate looks both up by
	/// name.
	/// </summary>
	public GameObject CameraDragPlane = null;
	public Camera CameraToDrag = null;
	/// <summary>
	/// Vertical gap from the hit point on a picked object down to its drag plane. The plane is
	/// shifted by minus this on Began and by plus this on release or cancel, so it ends where it
	/// started.
	/// </summary>
	float dragPlaneOffset = 0f;

	// Camera Settings
	public bool FirstTimePlay;
	/// <summary>
	/// Phase of the first finger in the previous LateUpdate. On Canceled it decides whether a
	/// release state is sent.
	/// </summary>
	private TouchPhase LastTouch = TouchPhase.Canceled;
	/// <summary>
	/// The Tweak values are the zoom-time limits. The two heights limit scroll and pinch zoom.
	/// ZoomCam and ZoomFollow overwrite them, and EndZoomCam restores them from the Temp values.
	/// </summary>
	public float TweakCamMinX = 0f;
	public float TweakCamMinZ = 0f;
	/// <summary>
	/// Ground points under the fingers when they went down. [0] is the first finger, or the second
	/// finger while an object is dragged, and [1] is the second finger. Pan and pinch are measured
	/// against them.
	/// </summary>
	public Vector3[] fingerTouchPos = new Vector3[2] ;
	/// <summary>
	/// Offset from the touch hit point to the picked object's position. Adding it back while
	/// dragging keeps the object from jumping to the finger.
	/// </summary>
	Vector3 dragObjectOffset = Vector3.zero;

	public float TweakCamMaxHeight = 25f;
	public float TweakCamMinHeight = 10f;
	public float TweakCamMaxX = 1000f;
	public float TweakCamMaxZ = 1000f;
	/// <summary>
	/// Subtracted from the minimum X bound whenever zoom limits are set.
	/// </summary>
	private float riverAllowance = 20f;


	/// <summary>
	/// NoControl turns off scroll zoom, touch panning and the bounds check in CheckCamPos.
	/// </summary>
	public enum CamState {Normal, NoControl};
	public CamState camState;
	/// <summary>
	/// Only the first SetCamLockObject call stores an object. Later calls only clamp the camera.
	/// </summary>
	private GameObject CamLockObject = null;
	/// <summary>
	/// Found by name in findCam. LerpCam and LerpCamSlow glide to it, but only before any glide has
	/// run.
	/// </summary>
	GameObject camEndLook = null;
	/// <summary>
	/// When false, pinching still zooms but does not rotate the camera.
	/// </summary>
	public bool CanRotateCam = true;
	public bool doPush = true;

	/// <summary>
	/// Cached singleton. The Instance getter fills it with a scene search when it is empty.
	/// </summary>
	public static MainControlScript RefPtr;

	/// <summary>
	/// ExpTable[n] is the XP needed to go from level n to level n+1. Index 0 is a leading 0 so the
	/// level can index the table directly.
	/// </summary>
	internal List<int>	ExpTable = new List<int>();
	
	public bool allLoaded = false;
	/// <summary>
	/// Each value field is paired with a MAAH built from that field's string. The MAAH is rebuilt
	/// after every change made through the Adjust methods, and the getters compare the two.
	/// </summary>
	private MAAH anitHackLevel;
	private MAAH anitHackXp;
	private int _PlayerXP;
	private MAAH anitHackSoftCurrency;
	private int _PlayerSoftCurrency;
	private MAAH anitHackHardCurrency;
	private int _PlayerHardCurrency;
	private MAAH anitHackZombieCurrency;
	private int _PlayerZombieCurrency;

	/// <summary>
	/// Checked by OnApplicationPause. Start also sets it to true.
	/// </summary>
	private bool initialized = true;


	/// <summary>
	/// When the cache is empty, the first MainControlScript in the loaded scenes is found and
	/// cached. Returns null if there is none.
	/// </summary>
	public static MainControlScript Instance
	{       
		get 
		{
			if (RefPtr == null) {
				RefPtr = FindObjectOfType(typeof(MainControlScript)) as MainControlScript;
			}
			return RefPtr;
		}
	}
	/// <summary>
	/// Returns null when no instance exists. Otherwise it creates the GameInputClass on first use
	/// and keeps it on the instance.
	/// </summary>
	public static GameInputClass gameInput
	{
		get {
			if (Instance != null) {
				if (Instance.GameInput == null) {
					Instance.GameInput = new GameInputClass ();
				}
				return Instance.GameInput;
			}
			return null;
		}
	}

	/// <summary>
	/// Camera pose stored by SaveParkCamSettings. SetParkCamSettings restores the position but
	/// replaces the rotation with a fixed one.
	/// </summary>
	private Vector3 parkCamPos;
	private Quaternion parkCamRotation;

	/// <summary>
	/// Bounds that checkCameraBounds clamps the look point to. findCam sets X and Z to the camera
	/// position plus or minus 10, widened to cover camLimit objects. ZoomCam copies the Tweak
	/// values into them, and EndZoomCam copies them back.
	/// </summary>
	private float TempCamMaxHeight = 25f;
	private float TempCamMinHeight = 10f;
	public float TempCamMaxX = 1000f;
	public float TempCamMaxZ = 1000f;
	public float TempCamMinX = 0f;
	public float TempCamMinZ = 0f;
	
	/// <summary>
	/// Realtime clock value of the last frame with more than one touch.
	/// </summary>
	internal float lastMultiTouchTime = 0f;
	
	/// <summary>
	/// Last-frame ground hits of both fingers during a pinch. setOld marks that they have been
	/// seeded.
	/// </summary>
	private Vector3 finger1HitOld = Vector3.zero;
	private Vector3 finger2HitOld = Vector3.zero;
	private bool setOld = false;
	
	/// <summary>
	/// Destroys this object at once if another instance is already cached. Otherwise it keeps the
	/// object across scene loads, loads the design data and picks the camera range for the device.
	/// </summary>
	void Awake()
	{
		if (RefPtr && RefPtr != this )
		{
			DestroyImmediate( gameObject );
			return;
		}
		
		// Reading Instance also fills RefPtr, so a later duplicate finds it in the check above.
		if (Instance != null)
		{
			DontDestroyOnLoad (gameObject);
		}
		Debug.Log("MainControlScript Awake()");

		SetupGameData("Game_Data");

		camState = CamState.Normal;

		if (Plugins.m.lowEndDevice) {
			maxCamRange = maxCamRangeLowEnd;
		}
	}

	/// <summary>
	/// Loads the named design data, falling back to "Game_Data"; rawFile applies only to the first
	/// attempt. If both fail the app quits. After that, tool data is prepared, pending Android
	/// notifications are cancelled, and EventCurrencies is rebuilt with default amounts that Load
	/// fills in later.
	/// </summary>
	public void SetupGameData(string fileName, bool rawFile = false)
	{
		Debug.Log("[MainControlScript.SetupGameData] " + fileName);
		if (!GenericEditor.LoadGameData(fileName, rawFile))
		{
			if (!GenericEditor.LoadGameData("Game_Data"))
			{
				Debug.LogError("!!!!!!!!!!!!!!!!!!!!!!!!!!! [MainControlScript.SetupGameData] Game_Data could not be loaded! Cannot play the game!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
				Application.Quit();
				return;
			}
		}

		// Runs before SetupToolData, which reads items from the loaded data.
		LayoutScript.LoadToolData();

		SetupToolData();

		Prime31.EtceteraAndroid.cancelAllNotifications();

		List<ViewableItem> currencies = GenericEditor.GetGroup("Group_EventCurrencies");
		EventCurrencies = new List<CurrencyDesc>();
		foreach (ViewableItem currency in currencies)
		{
			EventCurrencies.Add(new CurrencyDesc { ID = currency.ID, data = currency });
		}

		Debug.Log("[MainControlScript.SetupGameData] done");
	}

	
	/// <summary>
	/// Quits when the GeneralSettings item is missing. Otherwise it builds ExpTable, adds a Rarity
	/// property to the items named in three subset groups, and copies the shared duration and
	/// reward fields into each task.
	/// </summary>
	private void SetupToolData()
	{
		ToolHelper.generalSettings = GenericEditor.GetItem("GeneralSettings");
		if (ToolHelper.generalSettings == null)
		{
			Debug.LogError("!!!!!!!!!!!!!!!!!!!!!!!!!!! [MainControlScript.SetupToolData] GeneralSettings could not be loaded! Cannot play the game!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			Application.Quit();
			return;
		}
		Debug.Log("[MainControlScript.SetupToolData] GeneralSettings loaded ok");


		ExpTable.Clear();
		List<ViewableItem> levels = GenericEditor.GetGroup("Group_ExpTable");
		// Example: a group with requirements 100 and 250 gives [0, 100, 250]. Level 1 needs 100 XP
		// to reach level 2, and with Count 3 the highest level AdjustXP reaches is 2.
		ExpTable.Add(0);
		foreach (ViewableItem level in levels)
		{   
			ExpTable.Add(level.GetPropInt("Experience Required for Next Level"));
		}

		//stats patch
		levels = GenericEditor.GetGroup("Group_General");
		string rarityRare = Rarity.rare.ToString();
		string rarityUncommon = Rarity.uncommon.ToString();
		string rarityCommon = Rarity.common.ToString();

		// Each entry's "Pointer" names an item, which gets Rarity set to rare. The next two groups
		// do the same with uncommon and common.
		List<ViewableItem> dropSets = GenericEditor.GetGroup("Group_ItemSubsetEntries_3b2175a3-ba71-49df-a1a8-3be45f0c8897");
		foreach (ViewableItem level in dropSets)
		{
			ViewableItem check = GenericEditor.GetItem(level["Pointer"]);
			if (check)
			{
				check.Properties.Add("Rarity", rarityRare);
			}
		}

		dropSets = GenericEditor.GetGroup("Group_ItemSubsetEntries_050a4428-15b4-487d-a983-85e94f94cbad");
		foreach (ViewableItem level in dropSets)
		{
			ViewableItem check = GenericEditor.GetItem(level["Pointer"]);
			if (check)
			{
				check.Properties.Add("Rarity", rarityUncommon);
			}
		}

		dropSets = GenericEditor.GetGroup("Group_ItemSubsetEntries_84adf7e1-50dd-426b-8ced-92ac38f03a9f");
		foreach (ViewableItem level in dropSets)
		{
			ViewableItem check = GenericEditor.GetItem(level["Pointer"]);
			if (check)
			{
				check.Properties.Add("Rarity", rarityCommon);
			}
		}



		//Overide Task Data
		List<ViewableItem> tasks = GenericEditor.GetGroup("Group_Tasks");
		// Each task takes its six duration and reward fields from the item named in "Common Task
		// Data". If that item is missing, an empty property set is the source. Entries whose
		// _baseValue is null or empty are then removed from the task, so none of the copied fields
		// stay blank.
		foreach (ViewableItem task in tasks) {
			ViewableItem taskData = GenericEditor.GetItem(task["Common Task Data"]);
			SerializableSortedStrings taskDataProps = new SerializableSortedStrings();
			if (taskData != null) {
				taskDataProps = taskData.Properties;
			}
			task.Properties["Minutes to Complete"] = taskDataProps["Minutes to Complete"];
			task.Properties["XP Reward"] = taskDataProps["XP Reward"];
			task.Properties["Soft Currency Reward"] = taskDataProps["Soft Currency Reward"];
			task.Properties["Hard Currency Reward"] = taskDataProps["Hard Currency Reward"];
			task.Properties["Event Currency"] = taskDataProps["Event Currency"];
			task.Properties["Event Currency Reward"] = taskDataProps["Event Currency Reward"];
			task.Properties.Items.RemoveAll(entry => string.IsNullOrEmpty(entry._baseValue));
		}
	}

	private void SetUpStuffAfterPause()
	{
	}

	
	/// <summary>
	/// Load comes first because LoadGameData builds the tamper mirrors from the loaded values, and
	/// OnInitialized listeners read them. findCam then places the camera if CameraToDrag is set.
	/// </summary>
	void Start()
	{
		Debug.Log("MainControlScript Start()");

		//check for data and set up data through prefs.

		LoadGameData();
		
		initialized = true;
		if (OnInitialized != null)
			OnInitialized();

		findCam();
	}

	/// <summary>
	/// Stores the old time as a tick string and flushes the Client store. Nothing happens when
	/// internet is required at launch or an instance exists.
	/// </summary>
	public static void HasValidTimeHasChanged(DateTime oldTime)
	{
		if (!requireInternetOnAppLaunch && Instance == null)
		{
			Client.SetBool("NeedToConvertToNewTime", true);
			Client.SetString("OldInvalidTimeToUseDuringConversion", oldTime.Ticks.ToString());
			Client.Ref.Save();
		}
	}

	/// <summary>
	/// Schedules one local push for each pending timer that finishes in the future: buildings under
	/// construction, expansions, mini-game cooldowns, crafted items and reward boxes. The delay is
	/// the remaining seconds plus 2, cut to an int; 90.5 seconds left gives a push in 92 seconds.
	/// </summary>
	public void checkForPushMessageTimers ()
	{
		DateTime nowTime = InternetChecker.dateTimeNow;
		// Threshold of 0: a timer that is already due, or due right now, schedules nothing.
		float dif = 0.0f;

		foreach (var item in concessionDatas)
		{
			if (item.underConstruction)
			{
				TimeSpan difftime = item.constructionFinishTime.time - nowTime;
				if (difftime.TotalSeconds > dif)
				{
					var message = "Building " + item.data.Name + " is ready!";
					Plugins.m.ScheduleLocalPush(message, (int)(difftime.TotalSeconds + 2.0)); //2 extra seconds 
				}
			}
		}

		List<ViewableItem> expansions = GenericEditor.GetGroup("Group_ExpansionData");
		foreach (ViewableItem item in expansions)
		{
			// The finish times are stored as tick counts in strings. long.Parse throws if a stored
			// value is not a number.
			if (Client.HasKey(string.Format("Expansion_{0}_{1}", item.ID, "FinishTime")))
			{
				DateTime expansionFinishTime = new DateTime(long.Parse(Client.GetString(string.Format("Expansion_{0}_{1}", item.ID, "FinishTime"))));
				TimeSpan diff = expansionFinishTime - nowTime;
				if (diff.TotalSeconds > dif)
				{
					var message = "Expansion area has been cleared!";
					Plugins.m.ScheduleLocalPush(message, (int)(diff.TotalSeconds + 2.0)); //2 extra seconds 
				}
			}
		}

		List<ViewableItem> games = GenericEditor.GetGroup("Group_MiniGames");
		foreach (ViewableItem game in games)
		{
			if (Client.HasKey(string.Format("MiniGame_NextPlayTime_{0}", game.ID)))
			{
				DateTime gameTime = new DateTime(long.Parse(Client.GetString(string.Format("MiniGame_NextPlayTime_{0}", game.ID))));
				TimeSpan diff = gameTime - nowTime;
				if (diff.TotalSeconds > dif)
				{
					var message = game["Display Name"] + " is ready to play!";
					Plugins.m.ScheduleLocalPush(message, (int)(diff.TotalSeconds + 2.0)); //2 extra seconds 
				}
			}
		}

		foreach (var item in craftItems)
		{
			if (item.onTimer)
			{
				TimeSpan difftime = item.finishTime.time - nowTime;
				if (difftime.TotalSeconds > dif)
				{
					var message = "Crafted item: " + item.data.Name + " is ready!";
					Plugins.m.ScheduleLocalPush(message, (int)(difftime.TotalSeconds + 2.0)); //2 extra seconds 
				}
			}
		}

		List<ViewableItem> rewardsBoxes = GenericEditor.GetGroup("Group_RewardsBoxes");
		foreach (ViewableItem box in rewardsBoxes)
		{
			if (Client.HasKey(string.Format("RewardsBoxNextCanOpenTime_{0}", box.ID)))
			{
				DateTime openTime = new DateTime(long.Parse(Client.GetString(string.Format("RewardsBoxNextCanOpenTime_{0}", box.ID))));
				TimeSpan diff = openTime - nowTime;
				if (diff.TotalSeconds > dif)
				{
					var message = box["Display Name"] + " is ready to open!";
					Plugins.m.ScheduleLocalPush(message, (int)(diff.TotalSeconds + 2.0)); //2 extra seconds 
				}
			}
		}
	}

	/// <summary>
	/// Coroutine that glides the camera so targPos sits in the view centre without changing its
	/// direction. Only one glide runs at a time; a second start while one runs ends at once. It
	/// sets didCamLerpSmoothOnce, which stops LerpCam and LerpCamSlow from starting another glide.
	/// </summary>
	public IEnumerator lookHereSmooth(Vector3 targPos, bool keepCurrentHeight = false, float speedMul = 1.0f) 
	{
		if (lookHereSmooth_coroutineRunning)
		{
			yield break;
		}
		lookHereSmooth_coroutineRunning = true;
		didCamLerpSmoothOnce = true;

		Transform cam = CameraToDrag.transform;

		float lerp = 0f;
		Vector3 startPos = cam.position;
		
		// 0.707 is sin 45°. For a camera pitched 45° down, backing off by height/0.707 along
		// forward puts a ground-level target at the centre. Example: height 20 gives a distance of
		// about 28.3.
		float lent = startPos.y / 0.707f;
		Vector3 endPos = targPos - cam.forward * lent;
		
		Vector3 offset = endPos - startPos;
		if (keepCurrentHeight)
		{
			endPos.y = startPos.y;
			offset.y = 0;
		}

		// The clickable flags of characters, expansions and buildings are remembered, turned off
		// for the glide, and restored when it finishes.
		oldCharClickable = ddCharacter.clickable;
		oldExpansionPurchaseAble = ExpansionScript.purchaseEnabled;
		oldBuildingClickable = ConcessionScript.clickable;

		ddCharacter.clickable = false;
		ExpansionScript.purchaseEnabled = false;
		ConcessionScript.clickable = false;
		// lerp grows by deltaTime times speedMul, so the glide takes about 1/speedMul seconds: 1
		// second at 1.0 and 5 seconds at 0.2. The position is eased with GameUtil.easeInOut.
		while (lerp < 1f) 
		{
			cam.position = startPos + offset * GameUtil.easeInOut(lerp);
			lerp += Time.deltaTime * speedMul;
			yield return null;
		}

		ddCharacter.clickable = oldCharClickable;
		ExpansionScript.purchaseEnabled = oldExpansionPurchaseAble;
		ConcessionScript.clickable = oldBuildingClickable;

		// Snaps to the exact end, because the last step can stop short of lerp 1.
		cam.position = endPos;
		lookHereSmooth_coroutineRunning = false;
	}
	/// <summary>
	/// Set while a glide runs. It is read by WaitForCamLookLerpToFinishCR and guards against
	/// overlapping glides.
	/// </summary>
	internal bool lookHereSmooth_coroutineRunning = false;

	internal bool oldCharClickable = false;
	internal bool oldExpansionPurchaseAble = false;
	internal bool oldBuildingClickable = false;

	/// <summary>
	/// Yields one frame, then keeps yielding each frame while a glide runs. Callers can yield on it
	/// to wait for the glide to end.
	/// </summary>
	public IEnumerator WaitForCamLookLerpToFinishCR()
	{
		yield return 1;
		while (lookHereSmooth_coroutineRunning)
		{
			yield return 0;
		}
	}

	bool didCamLerpSmoothOnce = false;
	
	/// <summary>
	/// With lerpHere it starts the glide. Otherwise it jumps at once using the same height/0.707
	/// back-off. keepCurrentHeight defaults to true here but to false in lookHereSmooth.
	/// </summary>
	public void camLookHere(Vector3 targPos, bool lerpHere = true, bool keepCurrentHeight = true, float speedMul = 1.0f) 
	{
		if (lerpHere) 
		{
			StartCoroutine(lookHereSmooth(targPos, keepCurrentHeight, speedMul));
		}
		else
		{
			Vector3 startPos = CameraToDrag.transform.position;
			float lent = startPos.y / 0.707f;
			CameraToDrag.transform.position = targPos - CameraToDrag.transform.forward * lent;
			if (keepCurrentHeight)
			{
				Vector3 testPos = CameraToDrag.transform.position;
				testPos.y = startPos.y;
				CameraToDrag.transform.position = testPos;
			}
		}
	}
	
	/// <summary>
	/// True only if the point is in front of the camera (screen z above 0) and inside the screen in
	/// pixels, edges included.
	/// </summary>
	public bool checkOnScreen(Vector3 targPos) 
	{
		Vector3 onScreen = CameraToDrag.WorldToScreenPoint(targPos);
		if (onScreen.z <= 0)
		{
			return false;
		}
		if (onScreen.x < 0 || onScreen.y < 0)
		{
			return false;
		}
		if (onScreen.x > Screen.width || onScreen.y > Screen.height)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only runs with CameraToDrag set. It jumps to CamStartLook, sets the Temp X and Z bounds to
	/// the camera position plus or minus 10, and widens them to include every camLimit-tagged
	/// object. Example: a camera at x=50 with limits at x=0 and 120 gives an X range of 0 to 120.
	/// The pose is then saved.
	/// </summary>
	public void findCam()
	{
		if (CameraToDrag)
		{
			GameObject camStartLook = GameObject.Find("CamStartLook");
			camEndLook = GameObject.Find("CamEndLook");

			if (camStartLook != null)
			{
				camLookHere(camStartLook.transform.position, false);
			}
			
			TempCamMaxX = CameraToDrag.transform.position.x + 10f;
			TempCamMaxZ = CameraToDrag.transform.position.z + 10f;
			TempCamMinX = CameraToDrag.transform.position.x - 10f;
			TempCamMinZ = CameraToDrag.transform.position.z - 10f;
			
			GameObject[] camLimits = GameObject.FindGameObjectsWithTag("camLimit");			
			if (camLimits.Length > 0)
			{
				for (var i = 0; i < camLimits.Length; i++)
				{
					Transform camLimit = camLimits[i].transform;
					if (camLimit.position.x > TempCamMaxX) {
						TempCamMaxX = camLimit.position.x;
					}
					if (camLimit.position.z > TempCamMaxZ) {
						TempCamMaxZ = camLimit.position.z;
					}
					if (camLimit.position.x < TempCamMinX) {
						TempCamMinX = camLimit.position.x;
					}
					if (camLimit.position.z < TempCamMinZ) {
						TempCamMinZ = camLimit.position.z;
					}
				}
			}
			
			SaveParkCamSettings();
		}
	}

	/// <summary>
	/// Slow glide to CamEndLook at speed 0.2, about 5 seconds. It does nothing once any glide has
	/// run.
	/// </summary>
	void LerpCamSlow()
	{
		if (camEndLook != null && !didCamLerpSmoothOnce)
		{
			camLookHere(camEndLook.transform.position,true, true, 0.2f);
		}
	}

	/// <summary>
	/// Same as LerpCamSlow but at speed 1, about 1 second.
	/// </summary>
	void LerpCam()
	{
		if (camEndLook != null && !didCamLerpSmoothOnce)
		{
			camLookHere(camEndLook.transform.position, true, true, 1f );		
		}
	}

	/// <summary>
	/// Set by MuteMusic and cleared by UnMuteMusic, which acts only when it is set.
	/// </summary>
	bool musicMuted = false;

	/// <summary>
	/// Reads the save, then builds each MAAH mirror from the loaded field. Each field is also
	/// compared as a string with the raw text under its key, and any difference flags the app to
	/// quit.
	/// </summary>
	public void LoadGameData()
	{
		//***Logic to load the save game Here and set it up ***
		Load();
		
		//Set this hack at the end of the load. Verify it in Update with a error message.
		anitHackHardCurrency = new MAAH(_PlayerHardCurrency.ToString());
		anitHackSoftCurrency = new MAAH(_PlayerSoftCurrency.ToString());
		anitHackZombieCurrency = new MAAH(_PlayerZombieCurrency.ToString());
		anitHackLevel = new MAAH(_PlayerLevel.ToString());
		anitHackXp = new MAAH(_PlayerXP.ToString());
		
		if (_PlayerHardCurrency.ToString() != Client.GetString("SugarType"))
		{
			crashAbortApplication = true;
		}
		if (_PlayerSoftCurrency.ToString() != Client.GetString("HandkerchiefID"))
		{
			crashAbortApplication = true;
		}
		if (_PlayerZombieCurrency.ToString() != Client.GetString("ShoeLace"))
		{
			crashAbortApplication = true;
		}
		if (_PlayerXP.ToString()!= Client.GetString("Softballs"))
		{
			crashAbortApplication = true;
		}
		if (_PlayerLevel.ToString() != Client.GetString("T Shirts"))
		{
			crashAbortApplication = true;
		}
		
		//***END Of Logic ***
	}
	
	
	/// <summary>
	/// Rejects a change that would take the level below 0, and changes nothing unless the level
	/// mirror is valid. It updates the field and mirror and tells the park scene. For a nonzero
	/// change it logs a metric, requests a review at level 6, raises OnPlayerLevelUp and queues the
	/// level-up menu. Returns true for 0 as well.
	/// </summary>
	public bool AdjustLevel(int adjust)
	{
		int originalLevel = PlayerLevel;
		if ((originalLevel + adjust) < 0) {
			return false;
		}
		
		if (anitHackLevel.IsValid()) {
			_PlayerLevel += adjust;
			anitHackLevel = new MAAH(_PlayerLevel.ToString());
			int newLevel = PlayerLevel;
			
			if (parkSceneController) {
				parkSceneController.UpdateLevel(newLevel, originalLevel);
			}

			if (adjust != 0) {
				//analytics
				int numCharsUnlocked = 0;
				// The building count is every concession. Characters are counted from the park
				// scene when it exists, otherwise from concessions whose Character item is held in
				// the inventory.
				int	numBuildingsUnlocked = concessionDatas.Count;
				
				if (parkSceneController) {
					numCharsUnlocked = (from entry in parkSceneController.ddCharacters where entry.unlocked select entry).Count();
				} else {
					numCharsUnlocked = (from entry in concessionDatas where entry.data != null && !string.IsNullOrEmpty(entry.data["Character"]) && Inventory.GetItemQuantity(entry.data["Character"]) > 0 select entry).Count();
				}
				
				Plugins.m.LogMetricGPC2("Level_Up", newLevel.ToString(), PlayerXP.ToString(), GetCurrency(CurrencyTypes.HardCurrency).ToString(), GetCurrency(CurrencyTypes.SoftCurrency).ToString(), numCharsUnlocked.ToString(), numBuildingsUnlocked.ToString(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				// Matches only a new level of exactly 6. AdjustXP raises the level one step at a
				// time, so it passes through 6.
				if (newLevel == 6) {
					Client.SetBool("Level 6 Reached Ask For Reviews On Launch", true);
					Plugins.m.doReview(true);
				}
				if (OnPlayerLevelUp != null)
					OnPlayerLevelUp();

				LevelUpMenuScript.QueueLevel(newLevel);
			}
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rejects a result below 0. While the level is inside the table, it adds XP if the mirror is
	/// valid, then repeatedly spends the current level's requirement and calls AdjustLevel(1).
	/// Example: table [0,100,250,400], level 1 with 80 XP, adjust +300. XP becomes 380, then level
	/// 2 with 280, then level 3 with 30, and the loop stops at level 3.
	/// </summary>
	public bool AdjustXP(int adjust)
	{
		if ((PlayerXP + adjust) < 0) {
			return false;
		}
		int originalLevel = PlayerLevel;
		bool result = false;

		if (originalLevel < (ExpTable.Count))
		{
			result = true;
			if (anitHackXp.IsValid()) {
				_PlayerXP += adjust;
				anitHackXp = new MAAH(_PlayerXP.ToString());
			}
			while ((PlayerLevel < (ExpTable.Count - 1)) && (PlayerXP >= ExpTable[PlayerLevel])) 
			{
				_PlayerXP -= ExpTable[PlayerLevel];
				anitHackXp = new MAAH(_PlayerXP.ToString());
				AdjustLevel(1);// run level adjust to get any level up behaviour
			}
		}

		// XP needed for the next level, passed to the park scene. It stays 0 at the top level.
		float maxNextXp = 0;
		if (PlayerLevel >= ExpTable.Count - 1)
		{ // max out xp
			// At the top level the field is reset to 159, which PlayerXP reads as 0.
			_PlayerXP = 159;
			anitHackXp = new MAAH(_PlayerXP.ToString());
		}
		else
		{
			maxNextXp = ExpTable[PlayerLevel];
		}
			
		if (parkSceneController) {
			parkSceneController.UpdateLevel(PlayerLevel, originalLevel);
			parkSceneController.UpdateXP(PlayerXP, maxNextXp);
		}
		
		return result;
	}
	
	/// <summary>
	/// Sends the adjust to the matching method and reports the before and after amounts. RealMoney
	/// matches no case, so the result is false with both amounts 0.
	/// </summary>
	public bool AdjustCurrency(int adjust, CurrencyTypes type = CurrencyTypes.SoftCurrency)
	{
		bool result = false;
		int oldCurAmount = 0;
		int newCurAmount = 0;

		switch (type) {
			case CurrencyTypes.SoftCurrency:
				oldCurAmount = PlayerSoftCurrency;
				result = AdjustSoftCurrency(adjust);
				newCurAmount = PlayerSoftCurrency;
				break;
			case CurrencyTypes.HardCurrency:
				oldCurAmount = PlayerHardCurrency;
				result = AdjustHardCurrency(adjust);
				newCurAmount = PlayerHardCurrency;
				break;
			case CurrencyTypes.XP:
				oldCurAmount = PlayerXP;
				result = AdjustXP(adjust);
				newCurAmount = PlayerXP;
				break;
			case CurrencyTypes.Zombie:
				oldCurAmount = PlayerZombieCurrency;
				result = AdjustZombieCurrency(adjust);
				newCurAmount = PlayerZombieCurrency;
				break;
			case CurrencyTypes.EventCurrency:
				Debug.LogError("To Adjust Event Currency you need to call AdjustCurrency ( int adjust, string eventCurrencyID )");
				break;
		}
		
		if (OnCurrencyAdjusted != null)
			OnCurrencyAdjusted(type, oldCurAmount, newCurAmount);	

		return result;
	}
	
	/// <summary>
	/// Finds the event currency by ID. A result below 0 is refused unless the cheat UI allows
	/// unlimited currency. Otherwise it applies the change, raises OnEventCurrencyAdjusted and
	/// refreshes the currency panel. Returns false for an unknown ID.
	/// </summary>
	public bool AdjustCurrency(int adjust, string eventCurrencyID)
	{
		int oldCurAmount = 0;
		int newCurAmount = 0;

		// Looks up through Instance rather than this; with a single instance they are the same
		// object.
		CurrencyDesc curDesc = Instance.EventCurrencies.FirstOrDefault(a => a.ID == eventCurrencyID);
		if (curDesc != null)
		{
			if ((curDesc.Amount + adjust) < 0 && !(CheatsUI.m && CheatsUI.m.unlimitedCurrency)) {
				return false;
			}
			oldCurAmount = curDesc.Amount;
			curDesc.Amount = curDesc.Amount + adjust;
			newCurAmount = curDesc.Amount;

			if (OnEventCurrencyAdjusted != null)
				OnEventCurrencyAdjusted(curDesc.ID, oldCurAmount, newCurAmount);	

			// update the currency panel
			EventManager.m.UpdateEventCurrencyUI();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Refused if the result would be negative, unless the cheat UI allows unlimited currency.
	/// Otherwise, when the mirror is valid, it updates the field and mirror, then the park scene
	/// and the spin game's top bar if either exists.
	/// </summary>
	public bool AdjustSoftCurrency(int adjust)
	{
		if ((PlayerSoftCurrency + adjust) < 0 && !(CheatsUI.m && CheatsUI.m.unlimitedCurrency)) {
			return false;
		}
		
		if (anitHackSoftCurrency.IsValid()) {
			_PlayerSoftCurrency += adjust;
			anitHackSoftCurrency = new MAAH(_PlayerSoftCurrency.ToString());
			
			if (parkSceneController) {
				parkSceneController.UpdateSoftCurrency(PlayerSoftCurrency);
			}
			if (SpinGameManager.Ref)
			{
				SpinGameManager.Ref.topBarSC.text = PlayerSoftCurrency.ToString();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same steps as AdjustSoftCurrency, updating the hard-currency field, its mirror and displays.
	/// </summary>
	public bool AdjustHardCurrency(int adjust)
	{
		if ((PlayerHardCurrency + adjust) < 0 && !(CheatsUI.m && CheatsUI.m.unlimitedCurrency)) {
			return false;
		}
		
		if (anitHackHardCurrency.IsValid()) {
			_PlayerHardCurrency += adjust;
			anitHackHardCurrency = new MAAH(_PlayerHardCurrency.ToString());
			
			if (parkSceneController) {
				parkSceneController.UpdateHardCurrency(PlayerHardCurrency);
			}
			if (SpinGameManager.Ref)
			{
				SpinGameManager.Ref.topBarHC.text = PlayerHardCurrency.ToString();
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same steps as AdjustSoftCurrency, but only the park scene display is updated.
	/// </summary>
	public bool AdjustZombieCurrency(int adjust)
	{
		if ((PlayerZombieCurrency + adjust) < 0 && !(CheatsUI.m && CheatsUI.m.unlimitedCurrency)) {
			return false;
		}
		
		if (anitHackZombieCurrency.IsValid()) {
			_PlayerZombieCurrency += adjust;
			anitHackZombieCurrency = new MAAH(_PlayerZombieCurrency.ToString());
			
			if (parkSceneController) {
				parkSceneController.UpdateZombieCurrency(PlayerZombieCurrency);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true for every type when the cheat UI allows unlimited currency. Otherwise
	/// EventCurrency and RealMoney give false.
	/// </summary>
	public bool CheckCurrency(int value, CurrencyTypes type)
	{
		if (CheatsUI.m && CheatsUI.m.unlimitedCurrency) {
			return true;
		}

		switch (type) {
			case CurrencyTypes.SoftCurrency:
				return PlayerSoftCurrency >= value;
			case CurrencyTypes.HardCurrency:
				return PlayerHardCurrency >= value;
			case CurrencyTypes.XP:
				return PlayerXP >= value;
			case CurrencyTypes.Zombie:
				return PlayerZombieCurrency >= value;
			case CurrencyTypes.EventCurrency:
				Debug.LogError("To Check Event Currency you need to call AdjustCurrency ( int adjust, string eventCurrencyID )");
				break;
		}
		return false;
	}

	/// <summary>
	/// An unknown ID logs an error in GetCurrency and counts as 0, so a value of 0 or less still
	/// passes.
	/// </summary>
	public bool CheckCurrency(int value, string eventCurrencyID)
	{
		return GetCurrency(eventCurrencyID) >= value;
	}

	/// <summary>
	/// Returns displayed amounts, with the offsets already removed.
	/// </summary>
	public int GetCurrency(CurrencyTypes type)
	{
		switch (type)
		{
		case CurrencyTypes.SoftCurrency:
			return PlayerSoftCurrency;
		case CurrencyTypes.HardCurrency:
			return PlayerHardCurrency;
		case CurrencyTypes.XP:
			return PlayerXP;
		case CurrencyTypes.Zombie:
			return PlayerZombieCurrency;
		case CurrencyTypes.RealMoney:
			break;
		case CurrencyTypes.EventCurrency:
			Debug.LogError("To Get Event Currency you need to call GetCurrency( string eventCurrencyID )" );	
			break;
		}
		return 0; // Not supported type
	}

	/// <summary>
	/// Sets a value by applying the difference, so the same limits, mirror checks and display
	/// updates apply. Example: soft currency 120 set to 50 becomes AdjustSoftCurrency(-70).
	/// </summary>
	public bool SetCurrency(CurrencyTypes type, int amount)
	{
		// hopefully we won't need this function escpecially not for event or real money currency
		
		switch (type)
		{
		case CurrencyTypes.SoftCurrency:
			return AdjustSoftCurrency(amount - PlayerSoftCurrency);
		case CurrencyTypes.HardCurrency:
			return AdjustHardCurrency(amount - PlayerHardCurrency);
		case CurrencyTypes.XP:
			return AdjustXP(amount - PlayerXP);
		case CurrencyTypes.Zombie:
			return AdjustZombieCurrency(amount - PlayerZombieCurrency);
		case CurrencyTypes.RealMoney:
			break;
		case CurrencyTypes.EventCurrency:
			Debug.LogError("To Set Event Currency you need to call SetCurrency ( string eventCurrencyID, int amount )" );
			break;
		}
		
		return false; // Not supported type
	}
	
	/// <summary>
	/// Returns false for an unknown ID. Otherwise it applies the difference through AdjustCurrency
	/// with the ID.
	/// </summary>
	public bool SetCurrency(string eventCurrencyID, int amount)
	{
		CurrencyDesc curDesc = Instance.EventCurrencies.FirstOrDefault(a => a.ID == eventCurrencyID);
		if (curDesc == null) {
			return false;
		}
		
		return AdjustCurrency(amount - curDesc.Amount, eventCurrencyID);
	}

	/// <summary>
	/// Logs an error and returns 0 for an unknown ID.
	/// </summary>
	internal int GetCurrency(string eventCurrencyID)
	{
		CurrencyDesc curDesc = Instance.EventCurrencies.FirstOrDefault(a => a.ID == eventCurrencyID);
		if (curDesc != null) {
			return curDesc.Amount;
		}
		
		Debug.LogError("Invalid eventCurrencyID: " + eventCurrencyID);	
		return 0;
	}

	/// <summary>
	/// The first call stores the object. Any later call leaves it unchanged and clamps the camera.
	/// </summary>
	public void SetCamLockObject(GameObject obj)
	{
		if (CamLockObject == null)
		{
			CamLockObject = obj;
		}
		else
		{
			checkCameraBounds();
		}
	}

	/// <summary>
	/// In NoControl the camera ignores touch panning, scroll zoom and the bounds check in
	/// CheckCamPos.
	/// </summary>
	public void SetCamState(CamState newState)
	{
		camState = newState;
	}

	/// <summary>
	/// On pause, FirstTimePlay is cleared. On resume, pending Android notifications are cancelled.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!initialized)
		{
			return;
		}
		
		if (pause)
		{
			FirstTimePlay = false;
			
			doPush = true;
			doPush = false;
		}
		else {
			Prime31.EtceteraAndroid.cancelAllNotifications();
		}
	}

	/// <summary>
	/// Only acts while music is on. It sets musicMuted and asks the park scene to refresh its
	/// volume while MusicOn is briefly false, then sets MusicOn back to true.
	/// </summary>
	public void MuteMusic()
	{
		if (MusicOn) {
			musicMuted = true;
			MusicOn = false; 
			if (parkSceneController) {
				parkSceneController.SetMusicVol(-1f);
			}	
			MusicOn = true; 
		}
	}
	/// <summary>
	/// Refreshes the park scene volume only if MuteMusic set the muted flag.
	/// </summary>
	public void UnMuteMusic()
	{
		if (musicMuted) {
			musicMuted = false;  
			if (parkSceneController) {
				parkSceneController.SetMusicVol(-1f);
			}	
		}
	}

	private bool inputOn = true;

	/// <summary>
	/// When off, Update skips the M key toggle and gameInput.Update. LateUpdate still reads
	/// touches.
	/// </summary>
	public void setInput(bool ion)
	{
		inputOn = ion;
	}

	/// <summary>
	/// Set by the tamper checks in the getters and in LoadGameData. quittingApp makes sure the quit
	/// steps run once.
	/// </summary>
	private bool crashAbortApplication = false;
	private bool quittingApp = false;

	/// <summary>
	/// When quitting is flagged, it logs the mirror states if the cheat UI exists, calls
	/// Application.Quit once, and schedules destruction of the scene objects and this one 3 seconds
	/// later. Otherwise it handles the M key music toggle, expires collection bonuses, updates
	/// input, records multi-touch time and runs a pending save.
	/// </summary>
	void Update()
	{
		if (crashAbortApplication)
		{
			if (!quittingApp)
			{
				if (CheatsUI.m)
				{
					Debug.LogError("crashAbortApplication HardCurrency valid " + anitHackHardCurrency.IsValid() + ", SoftCurrency valid " + anitHackSoftCurrency.IsValid() + ", Level valid " + anitHackLevel.IsValid() + ", XP valid " + anitHackXp.IsValid());
				}
				quittingApp = true;
				Application.Quit();
				
				this.InvokeGPC(3f, ()=> {
					if (parkSceneController) {
						Destroy(LayoutScript.Ref);
						Destroy(parkSceneController);
						Destroy(parkSceneController.gameObject);
					}
					
					Destroy(this);
					Destroy(gameObject);
				});
			}
			// Returning here stops all other per-frame work after quitting is flagged.
			return;
		}


		if (inputOn && Input.GetKeyDown (KeyCode.M)) {
			MusicOn = !MusicOn;
			Save ();
			if (parkSceneController) {
				parkSceneController.SetMusicVol(-1f);
			}
		}

		UpdateCollectionBonuses ();
		if (inputOn) gameInput.Update ();

		if (Input.touchSupported && Input.touchCount > 1)
		{
			lastMultiTouchTime = Time.realtimeSinceStartup;
		}

		// Several Save calls in one frame lead to a single SaveNow.
		if (saveIt)
		{
			SaveNow();
			saveIt = false;
		}
	}

	/// <summary>
	/// Finds the ground point at the view centre and moves the camera sideways so that point stays
	/// inside the Temp bounds. It then limits the height to between 20 and maxCamRange by moving
	/// along forward. Example: forward.y -0.707, height 80, maximum 50. The move is forward times
	/// 42.4, which lowers the camera by 30.
	/// </summary>
	public void checkCameraBounds()
	{
		Vector3 camLook = GetCameraLookPos();
		Vector3 dest = camLook;
		dest.x = Mathf.Clamp(camLook.x, TempCamMinX, TempCamMaxX);
		dest.z = Mathf.Clamp(camLook.z, TempCamMinZ, TempCamMaxZ);
		
		Vector3 dif = dest - camLook;
		dif.y = 0;
		CameraToDrag.transform.Translate(dif,Space.World);

		//height
		float camY = CameraToDrag.transform.position.y;
		dest.y = Mathf.Clamp(camY, 20f, maxCamRange);

		float height = dest.y - camY;
		if (Mathf.Abs(height) > 0f) {
			dif = CameraToDrag.transform.forward * height / CameraToDrag.transform.forward.y;
			CameraToDrag.transform.Translate(dif, Space.World);
		}
	}
	
	/// <summary>
	/// In Normal mode with both camera and drag plane, it either eases the camera a fraction scale
	/// (10% by default) toward the pose saved by ZoomCam, or clamps it with checkCameraBounds.
	/// </summary>
	public void CheckCamPos(float scale = 0.1f)
	{
		switch (camState) {
		case CamState.Normal:
				if (CameraToDrag && CameraDragPlane) {
					if (movingBack) {
						CameraToDrag.transform.position = Vector3.Lerp(CameraToDrag.transform.position, movingBackPos, scale);
						CameraToDrag.transform.rotation = Quaternion.Lerp(CameraToDrag.transform.rotation, movingBackRot, scale);
					} else {
						checkCameraBounds();
					}
				}
			break;
		case CamState.NoControl:
			break;
		}
	}

	/// <summary>
	/// Set by EndZoomCam. Any user camera move, ZoomCam or scene load clears it.
	/// </summary>
	private bool movingBack = false;
	private Vector3 movingBackPos;
	private Quaternion movingBackRot;
	
	/// <summary>
	/// Resets the Temp bounds and zoom state, and places the camera again only in ParkScene. The
	/// previous scene name moves to lastLoadedLevelName unless it contains "Load1".
	/// </summary>
	public void OnLevelWasLoaded()
	{
		TempCamMaxHeight = 25f;
		TempCamMinHeight = 10f;
		TempCamMaxX = 1000f;
		TempCamMinX = 0f;
		TempCamMaxZ = 1000f;
		TempCamMinZ = 0f;
		zoomed = false;
		justFocus = false;
		movingBack = false;
		
		if (Application.loadedLevelName == "ParkScene")
		{
			findCam();
		}

		if (loadedLevelName != null && !loadedLevelName.Contains("Load1")) {
			lastLoadedLevelName = loadedLevelName;
		}
		loadedLevelName = Application.loadedLevelName;
		Debug.Log("OnLevelWasLoaded = " + Application.loadedLevelName);
	}
	internal string lastLoadedLevelName;
	internal string loadedLevelName;

	/// <summary>
	/// Keeps the camera's current height as the target height, then zooms to the point.
	/// </summary>
	public void FocusCam(Vector3 pos)
	{
		pos.y = MainControlScript.Instance.CameraToDrag.transform.position.y;
		MainControlScript.Instance.ZoomCam(pos);
		justFocus = true;
	}

	/// <summary>
	/// On the first call while not zoomed, it saves the current Tweak limits into the Temp fields
	/// and the camera pose as the return pose. Every call then narrows the limits to pos through
	/// ZoomFollow.
	/// </summary>
	public void ZoomCam(Vector3 pos, bool cancelOnArrival = false)
	{//cancelOnArrival not yet used
		movingBack = false;
		if (!zoomed)
		{
			TempCamMaxHeight = TweakCamMaxHeight;
			TempCamMinHeight = TweakCamMinHeight;
			TempCamMaxX = TweakCamMaxX;
			TempCamMinX = TweakCamMinX - riverAllowance;
			TempCamMaxZ = TweakCamMaxZ;			
			TempCamMinZ = TweakCamMinZ;
			zoomed = true;
			movingBackPos = CameraToDrag.transform.position;
			movingBackRot = CameraToDrag.transform.rotation;
		}
		
		ZoomFollow(pos);
	}
	
	/// <summary>
	/// Only while zoomed, it collapses the Tweak limits onto pos and widens X min by
	/// riverAllowance. Example: pos (30,15,40) gives X 10 to 30, Z 40 to 40 and height 15 to 15.
	/// Scroll zoom needs a height strictly between the two height limits, so it cannot move while
	/// zoomed.
	/// </summary>
	public void ZoomFollow(Vector3 pos)
	{
		if (zoomed)
		{
			TweakCamMaxHeight = pos.y;
			TweakCamMinHeight = pos.y;
			TweakCamMaxX = pos.x;
			TweakCamMinX = pos.x - riverAllowance;
			TweakCamMaxZ = pos.z;
			TweakCamMinZ = pos.z;
		}
	}
	
	/// <summary>
	/// Restores the Tweak limits from the Temp fields. With moveBack, CheckCamPos then eases the
	/// camera back to the saved pose.
	/// </summary>
	public void EndZoomCam(bool moveBack = true)
	{
		if (zoomed)
		{
			TweakCamMaxHeight = TempCamMaxHeight;
			TweakCamMinHeight = TempCamMinHeight;
			TweakCamMaxX = TempCamMaxX;
			TweakCamMinX = TempCamMinX;
			TweakCamMaxZ = TempCamMaxZ;			
			TweakCamMinZ = TempCamMinZ;
			zoomed = false;
			
			movingBack = moveBack;
		}
	}

	/// <summary>
	/// While zoomed, it stores the pose from before the zoom rather than the zoomed one.
	/// </summary>
	public void SaveParkCamSettings()
	{		
		if (zoomed)
		{
			parkCamPos = movingBackPos;
			parkCamRotation = movingBackRot;
		}
		else
		{
			parkCamPos = CameraToDrag.transform.position;
			parkCamRotation = CameraToDrag.transform.rotation;
		}
	}

	/// <summary>
	/// Restores the saved position, sets a fixed 40° pitch and 45° yaw, and clears all zoom state.
	/// </summary>
	public void SetParkCamSettings()
	{
		CameraToDrag.transform.position = parkCamPos;
		parkCamRotation = Quaternion.Euler(new Vector3(40f, 45f, 0f));
		CameraToDrag.transform.rotation = parkCamRotation;
		
		zoomed = false;
		justFocus = false;
		movingBack = false;
	}

	private bool zoomed = false;
	private bool justFocus = false;
	
	/// <summary>
	/// Returns Vector3.zero when the camera or drag plane is missing, or when the view ray misses
	/// the plane.
	/// </summary>
	public Vector3 GetCameraLookPos()
	{
		if (CameraToDrag && CameraDragPlane) {
			Ray cameraRay = new Ray(CameraToDrag.transform.position, CameraToDrag.transform.forward);
			RaycastHit hit;
			if (CameraDragPlane.collider.Raycast(cameraRay, out hit, Mathf.Infinity))
			{
				return hit.point;
			}
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Spawns "Fireworks One Shot" around a point 5 units back in X and Z from the view centre,
	/// each with a random yaw. playSound is captured by the lambda, so only the first spawn that
	/// has a PlaySound plays a sound.
	/// </summary>
	public void CreateFireworksOnScreen()
	{
		Vector3 camLook = GetCameraLookPos();
		
		camLook.x -= 5;
		camLook.z -= 5;

		bool playSound = true;
		this.InvokeRepeatingGPC (1f, 5f, () => {
			GameObject firework = Res.Load ("Fireworks One Shot");
			firework.transform.position = camLook;
			firework.transform.eulerAngles = new Vector3 (0.0f, UnityEngine.Random.Range (0, 360), 0.0f);
			
			if (playSound) {	
				PlaySound play = firework.GetComponent<PlaySound> ();
				if (play) {
					play.PlayRandom ();
					playSound = false;
				}
			}
		});
	}

	/// <summary>
	/// Reads the first two touches and updates ClickControllerScript states. On Began it picks a
	/// control; while moving it drags or holds it, or pans, rotates and pinch-zooms the camera; on
	/// Ended or Canceled it releases. It then removes destroyed controls and clamps or eases the
	/// camera.
	/// </summary>
	private void LateUpdate()
	{
		bool cleanup = false;

		GameInputClass.InputTouch finger = gameInput.GetTouch(0);
		GameInputClass.InputTouch otherFinger = gameInput.GetTouch(1);

		Ray ray;
		float minPriority = float.MinValue;
		float minDistance = float.MaxValue;
		RaycastHit hit;
		bool cameraMoved = false;

		TouchedWorld = false;

		//if waiting for clickController to clear turn off
		if (ClickControllerScript.WaitAFrameForClickControllerScript)
		{
			// In a waiting frame, released controls go to Idle and clicked ones to Held. Input is
			// then skipped for that frame.
			ClickControllerScript.WaitAFrameForClickControllerScript = false;
			if (lastClicked) {
				if (lastClicked.state == ClickControllerScript.ClickStates.Released || lastClicked.state == ClickControllerScript.ClickStates.ReleasedOff) {
					lastClicked.state = ClickControllerScript.ClickStates.Idle;
				} else if (lastClicked.state == ClickControllerScript.ClickStates.Clicked) {
					lastClicked.state = ClickControllerScript.ClickStates.Held;
				}
			}
			CheckCamPos();
			return; //get out
		}

		switch (camState) {
			case CamState.Normal: {
					//Zoomer
					float zoom = Input.GetAxis("Mouse ScrollWheel");
					// The camera moves along forward by the wheel amount, but only if the new
					// height lies strictly between the Tweak heights. cameraMoved is set even when
					// the move is rejected.
					if (!Mathf.Approximately(zoom, 0.0f))
					{
						Vector3 targetposition = CameraToDrag.transform.position + CameraToDrag.transform.forward * zoom;
						if (targetposition.y > TweakCamMinHeight && targetposition.y < TweakCamMaxHeight)
						{
							CameraToDrag.transform.position = targetposition;
						}
						CamPos = CameraToDrag.transform.position;
						CamRot = CameraToDrag.transform.rotation;
						cameraMoved = true;
						movingBack = false;
					}
					break;
			}

			default: {
					break;
			}
		}

		if (lastDraggedOver != null)
		{
			lastDraggedOver.state = ClickControllerScript.ClickStates.Idle;
		}

		//save last clicked incase we are released off.
		bool toldToReleaseOffClick = false;
		// lastClicked is reset to Idle each frame and the phase switch sets its state again.
		// HeldOff is remembered so the release becomes ReleasedOff.
		if (lastClicked)
		{
			toldToReleaseOffClick = lastClicked.state == ClickControllerScript.ClickStates.HeldOff;
			lastClicked.state = ClickControllerScript.ClickStates.Idle;
		}

		switch (finger.phase)
		{
		// A release is sent only if the previous phase was Moved or Stationary, so a cancel
		// straight after Began sends none. The drag plane is shifted back.
		case TouchPhase.Canceled:
		{
			//state passing
			if ((LastTouch == TouchPhase.Moved || LastTouch == TouchPhase.Stationary) && lastClicked != null)
			{
				if (toldToReleaseOffClick)
				{
					lastClicked.state = ClickControllerScript.ClickStates.ReleasedOff;
				}
				else
				{
					lastClicked.state = ClickControllerScript.ClickStates.Released;
				}

				if (lastClicked.dragPlane)
				{
					lastClicked.dragPlane.transform.Translate(0f,dragPlaneOffset,0f);
				}
			}

			lastClicked = null;
			break;
		}

		// Tests every active, checkable control whose priority is at least the current best. The
		// main collider uses the full priority; the secondary and tertiary colliders use half. A
		// hit wins if its effective priority is higher or it is nearer. Example: A at priority 4,
		// main hit at distance 10, and B at priority 4, secondary hit at distance 5. B passes the
		// entry test, and 5 < 10 makes B win.
		case TouchPhase.Began:
		{				
			lastClicked = null;
			
			foreach (ClickControllerScript hitScript in ClickControllerScript.clickControls)
			{
				if (hitScript == null) {
					cleanup = true;
					continue;
				}
				if (hitScript.gameObject.activeInHierarchy && hitScript.check && hitScript.priority >= minPriority)
				{
					if (hitScript.cam == null) {
						Debug.Log("Cam is null for " + hitScript.gameObject.name);
						continue;
					}
					ray = hitScript.cam.ScreenPointToRay((Vector3)finger.position);
					bool didCollide = hitScript.collide.Raycast(ray, out hit, Mathf.Infinity);
					float usePriority = hitScript.priority;

					if (!didCollide && hitScript.secondaryCollide && hitScript.priority / 2f >= minPriority)
					{
						didCollide = hitScript.secondaryCollide.Raycast(ray, out hit, Mathf.Infinity);
						usePriority = hitScript.priority / 2f;
					}

					// Tertiary colliders are tried in order and stop at the first hit. The half
					// priority is set even when none of them hits.
					if (!didCollide && hitScript.tertiaryCollider.Count > 0)
					{
						foreach (var collide in hitScript.tertiaryCollider)
						{
							if (collide)
							{
								didCollide = collide.Raycast(ray, out hit, Mathf.Infinity);
								usePriority = hitScript.priority / 2f;
								if (didCollide)
								{
									break;
								}
							}
						}
					}

					if (didCollide)
					{
						if (usePriority > minPriority || hit.distance < minDistance)
						{
							minPriority = usePriority;
							minDistance = hit.distance;
							lastClicked = hitScript;
							// A ray cast down from 1 unit above the hit finds the plane below.
							// Example: hit at y 2, plane at y 0, offset -2. Began then moves the
							// plane up 2 along its own up axis, and release moves it back.
							if (hitScript.dragPlane) {
								//offset
								dragObjectOffset = lastClicked.gameObject.transform.position - hit.point;
								//getPlaneOffset
								ray.origin = hit.point + Vector3.up;
								ray.direction = Vector3.down;
								RaycastHit planeHit;
								if (hitScript.dragPlane.Raycast(ray, out planeHit, Mathf.Infinity))
								{
									dragPlaneOffset = planeHit.point.y - hit.point.y;
								}
								else
								{
									dragPlaneOffset = 0;
								}
							}
						}
					}
				}			
			}

			if (lastClicked != null)
			{
				// A dragCam control is dropped as a target, so the touch pans the camera instead.
				if (lastClicked.dragCam)
				{
					lastClicked = null;
				}
				else
				{
					lastClicked.state = ClickControllerScript.ClickStates.Clicked;
					//move drag Plane vert
					if (lastClicked.dragPlane)
					{
						lastClicked.dragPlane.transform.Translate(0f,-dragPlaneOffset,0f);
					}
				}
			}

			TouchedDelta = Vector2.zero;

			//end of select object
			if (CameraToDrag != null && CameraDragPlane != null)
			{
				// store the hit point
				if (CameraDragPlane.collider.Raycast(CameraToDrag.ScreenPointToRay((Vector3)finger.position), out hit, Mathf.Infinity))
				{
					// Anchors the first finger's ground point, and the second finger's too if it
					// is down, for the pan and pinch that follow.
					fingerTouchPos[0] = hit.point;
					switch (otherFinger.phase)
					{
					case TouchPhase.Began:
					case TouchPhase.Stationary:
					case TouchPhase.Moved:
						//store second
						if (CameraDragPlane.collider.Raycast(CameraToDrag.ScreenPointToRay((Vector3)otherFinger.position), out hit, Mathf.Infinity))
						{
							fingerTouchPos[1] = hit.point;
						}
						break;

					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						break;
					}
				}
			}
			else if ((Time.frameCount & 31) == 0) {
				if (CameraToDrag == null) {
					GameObject mainCamera = GameObject.Find ("Main Camera");
					if (mainCamera) {
						CameraToDrag = mainCamera.camera;
					}
				}
				if (CameraDragPlane == null) {
					CameraDragPlane = GameObject.Find ("CameraDragPlane");
				}
			}


			break;
		}

		case TouchPhase.Moved:
		case TouchPhase.Stationary:
		{

			//track the amount touched - note deltas are not added up accurate for low frame rate.
			TouchedDelta += finger.deltaPosition;


			if (lastClicked != null)
			{
				// Drag: the state becomes Dragging and dragPosition is the plane hit plus the grab
				// offset. The object itself moves only if drag is set.
				if (lastClicked.dragPlane != null)
				{
					lastClicked.state = ClickControllerScript.ClickStates.Dragging;
					ray = lastClicked.cam.ScreenPointToRay((Vector3)finger.position);
					if (lastClicked.dragPlane.Raycast(ray, out hit, Mathf.Infinity))
					{
						lastClicked.dragPosition = hit.point + dragObjectOffset;
						if (lastClicked.drag) {
							lastClicked.gameObject.transform.position = lastClicked.dragPosition;
						}
					}

					//dragged over
					if (lastDraggedOver != null)
					{
						lastDraggedOver.state = ClickControllerScript.ClickStates.Idle;
					}
					lastDraggedOver = null;

					// minPriority and minDistance still hold their starting values here, so the
					// hovered control is the one with the highest priority or the nearest hit.
					foreach (ClickControllerScript hitScript in ClickControllerScript.clickControls)
					{
						if (hitScript == null) {
							cleanup = true;
							continue;
						}
						if (hitScript == lastClicked)
						{
							continue;
						}
						if (hitScript.gameObject.activeInHierarchy && hitScript.check && hitScript.priority >= minPriority)
						{
							ray = hitScript.cam.ScreenPointToRay((Vector3)finger.position);
							if (hitScript.collide.Raycast(ray, out hit, Mathf.Infinity))
							{
								if (hitScript.priority > minPriority || hit.distance < minDistance)
								{
									minPriority = hitScript.priority;
									minDistance = hit.distance;
									lastDraggedOver = hitScript;
								}
							}
						}
					}
					if (lastDraggedOver != null)
					{
						lastDraggedOver.state = ClickControllerScript.ClickStates.DraggedOver;
					}
					lastClicked.draggedOver = lastDraggedOver;

					//camera drag moves with plane.
					if (CameraToDrag != null && CameraDragPlane != null)
					{
						// While an object is dragged, the second finger pans. Its Began sets the
						// anchor, and Moved shifts the camera by anchor minus the new hit so the
						// anchored ground point stays under it.
						switch (otherFinger.phase)
						{
						case TouchPhase.Began:
							if (CameraDragPlane.collider.Raycast(CameraToDrag.ScreenPointToRay((Vector3)otherFinger.position), out hit, Mathf.Infinity))
							{
								fingerTouchPos[0] = hit.point;
							}
							break;

						case TouchPhase.Moved:
							if (CameraDragPlane.collider.Raycast(CameraToDrag.ScreenPointToRay((Vector3)otherFinger.position), out hit, Mathf.Infinity))
							{
								CameraToDrag.transform.position += (fingerTouchPos[0] - hit.point);
								CamPos = CameraToDrag.transform.position;
								cameraMoved = true;
								movingBack = false;
							}
							break;

						case TouchPhase.Stationary:
							break;

						case TouchPhase.Canceled:
						case TouchPhase.Ended:
							break;
						}
					}
					
				}
				else if (TouchedDelta.sqrMagnitude > 5f && lastClicked.priority <= 2f )
				{
					lastClicked.state = ClickControllerScript.ClickStates.Idle;
					lastClicked = null;
				}
				else {
					// A touch that does not drag stays Held while the finger is still over the
					// control's collider, and becomes HeldOff once it slides off.
					ray = lastClicked.cam.ScreenPointToRay((Vector3)finger.position);
					bool didCollide = lastClicked.collide.Raycast(ray, out hit, Mathf.Infinity);
					if (didCollide == true)
					{
						lastClicked.state = ClickControllerScript.ClickStates.Held;
					}
					else
					{
						lastClicked.state = ClickControllerScript.ClickStates.HeldOff;
					}
				}
			}
			else if (CameraToDrag != null && CameraDragPlane != null)
			{
				switch (camState) {
					case CamState.Normal: {
							switch (otherFinger.phase) {
								case TouchPhase.Began:
								case TouchPhase.Canceled:
									// One-finger pan: the camera moves by anchor minus current
									// hit, so the touched ground point stays under the finger.
									// Example: anchor (10,0,10), hit (12,0,10), camera moves by
									// (-2,0,0).
									if (CameraDragPlane.collider.Raycast(CameraToDrag.ScreenPointToRay((Vector3)finger.position), out hit, Mathf.Infinity))
									{
										CameraToDrag.transform.position += (fingerTouchPos[0] - hit.point);
										CamPos = CameraToDrag.transform.position;
										cameraMoved = true;
										movingBack = false;
									}
									if (otherFinger.phase == TouchPhase.Began
									    && CameraDragPlane.collider.Raycast(CameraToDrag.ScreenPointToRay((Vector3)otherFinger.position), out hit, Mathf.Infinity))
									{
										fingerTouchPos[1] = hit.point;
									}
									break;

								case TouchPhase.Stationary:
									// A still second finger counts as a camera move, so the frame
									// clamps bounds instead of easing back.
									cameraMoved = true;
									movingBack = false;
									break;

								case TouchPhase.Moved:
									// Pinch: the camera turns about the first anchor by the signed
									// angle between the anchor pair and the current finger pair.
									// It then zooms along forward by 0.3 times the change in
									// spread; a spread 10 units wider moves it 3 units forward.
									if (CameraDragPlane.collider.Raycast(CameraToDrag.ScreenPointToRay((Vector3)otherFinger.position), out hit, Mathf.Infinity))
									{
										Vector3 otherHit = hit.point;
										if (CameraDragPlane.collider.Raycast(CameraToDrag.ScreenPointToRay((Vector3)finger.position), out hit, Mathf.Infinity))
										{
											Vector3 hitPos = hit.point;
											Vector3 dif = (fingerTouchPos[1] - fingerTouchPos[0]);
											Vector3 dif2 = (otherHit - hitPos);
											float direction = (Vector3.Cross(dif2, dif).y > 0) ? 1.0f : -1.0f;
											if (CanRotateCam) {
												CameraToDrag.transform.RotateAround(fingerTouchPos[0], Vector3.up, direction * Vector3.Angle(dif2, dif) );
											}

											//only do the rest when we actually begin to move the finger.
											if (!setOld)
											{
												finger2HitOld = otherHit;
												finger1HitOld = hitPos;
												setOld = true;
											}
											
											Vector3 oldPos = CameraToDrag.transform.position;
												
											//Zoomer
											Vector3 offset = CameraToDrag.transform.forward * ((dif2.magnitude - dif.magnitude)*0.3f);
											Vector3 newPos = CameraToDrag.transform.position + offset;

											// This prevents tiny zoom issues
											if (newPos.y < TweakCamMinHeight)
											{
												
												float newPosy1 = Mathf.Abs(newPos.y - TweakCamMinHeight);
												float oldPosy1 = Mathf.Abs(oldPos.y - TweakCamMinHeight);
												float divy1 = newPosy1 + oldPosy1;
												newPosy1 = newPosy1 / divy1;
												oldPosy1 = oldPosy1 / divy1;
												newPos = newPos * newPosy1 + oldPos * oldPosy1;
											}
											if (newPos.y > TweakCamMaxHeight)
											{
												
												float newPosy1 = Mathf.Abs(newPos.y - TweakCamMaxHeight);
												float oldPosy1 = Mathf.Abs(oldPos.y - TweakCamMaxHeight);
												float divy1 = newPosy1 + oldPosy1;
												newPosy1 = newPosy1 / divy1;
												oldPosy1 = oldPosy1 / divy1;
												newPos = newPos * newPosy1 + oldPos * oldPosy1;
											}

											CameraToDrag.transform.position = newPos;
											CamPos = CameraToDrag.transform.position;
											CamRot = CameraToDrag.transform.rotation;
											cameraMoved = true;
											movingBack = false;
											finger2HitOld = otherHit;
											finger1HitOld = hitPos;
										}
									}
									break;
							}
							break;
					}

					case CamState.NoControl: {
							break;
					}
				}
			}
			break;
		}

		case TouchPhase.Ended:
		{
			//end releases.
			if (lastClicked != null)
			{
				// A control that ended in HeldOff gets ReleasedOff. The drag plane is moved back
				// by the stored offset.
				if (toldToReleaseOffClick)
				{
					lastClicked.state = ClickControllerScript.ClickStates.ReleasedOff;
				}
				else
				{
					lastClicked.state = ClickControllerScript.ClickStates.Released;
				}

				if (lastClicked.dragPlane)
				{
					lastClicked.dragPlane.transform.Translate(0f,dragPlaneOffset,0f);
				}
			}
			else 
			if (TouchedDelta.sqrMagnitude < 5f)
			{
				TouchedWorld = true;
			}
			break;
		}

		default:
		{
			break;
		}
		}

		LastTouch = finger.phase;

		// Destroyed controls are removed after the loops, since changing the list inside a foreach
		// would throw. The loop goes backwards so indices stay valid.
		if (cleanup) {
			for (int index = ClickControllerScript.clickControls.Count-1; index >= 0; index--) {
				if (ClickControllerScript.clickControls[index] == null) {
					ClickControllerScript.clickControls.RemoveAt(index);
				}
			}
		}

		// A user camera move is only clamped. Otherwise CheckCamPos may also ease the camera back
		// after a zoom.
		if (!cameraMoved)
		{
			CheckCamPos();
		}
		else {
			checkCameraBounds();
		}
	}

	/// <summary>
	/// Removes bonuses whose finish time has passed. It walks backwards so RemoveAt does not skip
	/// entries.
	/// </summary>
	void UpdateCollectionBonuses ()
	{
		DateTime now = InternetChecker.dateTimeNow;
		for (int i = collectionBonuses.Count-1; i >= 0; i--) {
			if (now > collectionBonuses[i].finishTime) {
				collectionBonuses.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Wipes the Client store and sets starting values in their offset form: level 1, XP 0, soft
	/// and hard currency from the first Group_General item, zombie 0. It writes them to the same
	/// keys LoadGameData compares, plus full volumes.
	/// </summary>
	public static void LoadDefaults()
	{
		Client.DeleteAll();
		Instance.NewJob = false;
		Instance._PlayerLevel = 214;
		Instance._PlayerXP = 159;

		List<ViewableItem> levels = GenericEditor.GetGroup("Group_General");
		Instance._PlayerSoftCurrency = levels[0].GetPropInt("Starting Soft Currency") + 753;
		Instance._PlayerHardCurrency = levels[0].GetPropInt("Starting Hard Currency") + 951;
		Instance._PlayerZombieCurrency = 248;
		
		Client.SetInt("T Shirts", Instance._PlayerLevel);
		Client.SetInt ("Softballs", Instance._PlayerXP);
		Client.SetInt("HandkerchiefID",Instance._PlayerSoftCurrency);
		Client.SetInt("SugarType", Instance._PlayerHardCurrency);
		Client.SetInt("ShoeLace",Instance._PlayerZombieCurrency);
		
		Client.SetFloat("Options_FxVol",1.0f);
		Client.SetFloat("Options_MusicVol",1.0f);
		Client.SetFloat(Plugins.m.VOVolumePref, 1.0f);

		Debug.Log("Starting a new game");
	}
	
	/// <summary>
	/// With no "Version" key it starts a new game. Otherwise it reads the offset values, event
	/// amounts, and each list or flag whose key exists. bool.Parse throws on text that is not a
	/// boolean. The recurring quest pool time defaults to now.
	/// </summary>
	public static void Load()
	{
		if(!Client.HasKey("Version")) {
			LoadDefaults();
			return;
		}

		if(Client.HasKey("Badadaboo"))
		{
			Instance.NewJob = bool.Parse(Client.GetString("Badadaboo"));
		}

		//custom save game stuff goes here. maybe store bool in saveGameScript that has this stuff
		Instance._PlayerLevel = Client.GetInt("T Shirts", 213);
		Instance._PlayerXP = Client.GetInt ("Softballs", 159);
		Instance._PlayerSoftCurrency = Client.GetInt("HandkerchiefID", 753);
		Instance._PlayerHardCurrency = Client.GetInt("SugarType", 951);
		Instance._PlayerZombieCurrency = Client.GetInt("ShoeLace",248);
		Instance.MainBuildingLevel = Client.GetInt ("MainBuildingLevel");

		foreach(CurrencyDesc item in Instance.EventCurrencies)
		{
			//custom save
			if(Client.HasKey(item.ID))
			{
				item.Amount = Client.GetInt (item.ID);
			}
		}
		
		if(Client.HasKey("decorations")) {
			Instance.decorations = Decoration.DeserializeList(Client.GetString("decorations"));
		}
		
		if(Client.HasKey("concessions")) {
			Instance.concessionDatas = ConcessionData.DeserializeList(Client.GetString("concessions"));
		}

		if(Client.HasKey("tasks")) {
			Instance.taskDatas = TaskData.DeserializeList(Client.GetString("tasks"));
		}

		if(Client.HasKey("quests")) {
			Instance.quests = Quest.DeserializeList(Client.GetString("quests"));
		}
			
		if(Client.HasKey("craftItems")) {
			Instance.craftItems = CraftItem.DeserializeList(Client.GetString("craftItems"));
		}

		if(Client.HasKey("collectionBonuses")) {
			Instance.collectionBonuses = CollectionBonus.DeserializeList(Client.GetString("collectionBonuses"));
		}
		
		if(Client.HasKey("SoundFXOn"))
		{
			Instance.SoundFXOn = bool.Parse(Client.GetString("SoundFXOn"));
		}
		if(Client.HasKey("MusicOn"))
		{
			Instance.MusicOn = bool.Parse(Client.GetString("MusicOn"));
		}
		if(Client.HasKey("HatesPizza"))
		{
			Instance.PlayerHasPurchased = bool.Parse(Client.GetString("HatesPizza"));
		}

		QuestManager.nextTimeToUpdateRecurringQuestPool = new DateTime(long.Parse(Client.GetString("Quest_nextTimeToUpdateRecurringQuestPool", InternetChecker.dateTimeNow.Ticks.ToString())));

		Debug.Log("Loading save game");
	}
	
	/// <summary>
	/// Defers the write to the next Update, so frequent calls cost one write per frame.
	/// </summary>
	public static void Save()
	{
		saveIt = true;
	}

	static bool saveIt = false;

	/// <summary>
	/// With no instance it only flushes the Client store. Otherwise it writes the raw offset fields
	/// so Load reads them back unchanged, then event amounts, lists (deleting the key for an empty
	/// list), settings and the quest time. The event prefixes are cleared before the managers write
	/// again, so removed events leave no keys. It then sorts and flushes.
	/// </summary>
	public static void SaveNow()
	{
		//save any "static" variables here. Like Instance.CityUnlocked = true
		if (Instance == null)
		{
			if (Client.Ref != null)
			{
				Client.Ref.Save();
			}

			return;
		}

		Client.SetInt("Version", CurrentVersion);

		Client.SetString("Badadaboo", Instance.NewJob.ToString());
		
		//custom save game stuff goes here
		Client.SetInt("T Shirts",Instance._PlayerLevel);
		Client.SetInt ("Softballs",Instance._PlayerXP);
		Client.SetInt("HandkerchiefID",Instance._PlayerSoftCurrency);
		Client.SetInt("SugarType",Instance._PlayerHardCurrency);
		Client.SetInt("ShoeLace",Instance._PlayerZombieCurrency);
		
		foreach(CurrencyDesc item in Instance.EventCurrencies)
		{
			//custom save
			Client.SetInt(item.ID, item.Amount);
		}
		
		if(Instance.decorations.Count > 0) {
			string	cacheString;
			cacheString = Decoration.SerializeList(Instance.decorations);
			Client.SetString("decorations", cacheString);
		} else {
			Client.DeleteKey("decorations");
		}

		//save stuff like decorations + characters to persist positions.
		if(Instance.concessionDatas.Count > 0) {
			Client.SetString("concessions",ConcessionData.SerializeList(Instance.concessionDatas));
		} else {
			Client.DeleteKey("concessions");
		}
		
		//save stuff like decorations + characters to persist positions.
		if(Instance.taskDatas.Count > 0) {
			Client.SetString("tasks",TaskData.SerializeList(Instance.taskDatas));
		} else {
			Client.DeleteKey("tasks");
		}

		//save stuff like decorations + characters to persist positions.
		if(Instance.quests.Count > 0) {
			Client.SetString("quests",Quest.SerializeList(Instance.quests));
		} else {
			Client.DeleteKey("quests");
		}
		
		//save stuff like decorations + characters to persist positions.
		if(Instance.craftItems.Count > 0) {
			Client.SetString("craftItems",CraftItem.SerializeList(Instance.craftItems));
		} else {
			Client.DeleteKey("craftItems");
		}

		//save stuff like decorations + characters to persist positions.
		if(Instance.collectionBonuses.Count > 0) {
			Client.SetString("collectionBonuses",CollectionBonus.SerializeList(Instance.collectionBonuses));
		} else {
			Client.DeleteKey("collectionBonuses");
		}


		Client.SetString("SoundFXOn",Instance.SoundFXOn.ToString());
		Client.SetString("MusicOn",Instance.MusicOn.ToString());
		Client.SetString("HatesPizza",Instance.PlayerHasPurchased.ToString());

		Client.SetString("Quest_nextTimeToUpdateRecurringQuestPool", QuestManager.nextTimeToUpdateRecurringQuestPool.Ticks.ToString());

		//Clear current data before we put in more just incase there's no data.
		//prefs for plugins

		Client.Ref.RemoveAllWithPrefix(new string[] { "MainEventData_", "MicroEventData_" });
		EventManager.m.SaveAllEventData();
		MicroEventManager.m.SaveAllMicroEventData();

		Client.Ref.Sort();
		Client.Ref.Save();
	}

	//Called By Confirm Story Reset
	public static void ResetSave(bool quit = true)
	{
		//DELETE EVERYTHING SAVED.
		Debug.Log("resetting save");

		// Both the Client store and Unity PlayerPrefs are wiped and flushed. With quit set, this
		// object and the park scene are also destroyed before quitting.
		Client.DeleteAll ();
		Client.Ref.Save();

		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		if (quit) {
			if (MainControlScript.Instance)
			{
				Destroy(MainControlScript.Instance.gameObject);
			}
			if (parkSceneController)
			{
				Destroy(parkSceneController.gameObject);
			}
			Application.Quit();
		}
	}
}
