/*
 * Starts the game's third-party services from one Unity component that survives scene loads, and
 * wraps them: analytics, pricing, remote game variables, push, ads, attribution, Google Play
 * billing and game services, and Facebook. Awake records the device identifiers and, when cheats
 * are off, wipes the saved data if the stored user name or device id no longer matches. Start then
 * initializes each enabled service, waits for InternetChecker to report a connection, and only
 * then sets up billing. A purchase stores its callers' delegates in fields that the purchase
 * callbacks later invoke. Facebook posts and achievement popups are held in queues until a
 * session, a permission or a free screen lets them go out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
//this line of code to use SocialNetwoking plugins
using Prime31;
using RGPlugins;
using RGPlugins.Utilities;
using RGPlugins.IAPVerification;
using RGPlugins.PricingTool;
using RGPlugins.PushNotification;
using System.Text;


public class Plugins : MonoBehaviour
{
	public static int show_redeem_button = 0;
	public static int show_game_service_outside = 0;

	public string buildNumber = "000";
	/// <summary>
	/// When false, Awake strips the CheatsUI components and runs the save-file identity checks,
	/// which compare stored ids with the current ones.
	/// </summary>
	public bool use_CHEATS = true;
	public bool useRGAplugin = true;
	public bool useRGpricing = true;
	public bool useRGverification = true;
	public bool useRGGameVariables = true;
	public bool useRGPushNotification = true;
	/// <summary>
	/// Ads are initialized only if AdsManager.IsDeviceCapableToShowAds also agrees, so setting this
	/// to true does not guarantee ads.
	/// </summary>
	public bool useRGAdMediation = true;
	public bool useAppsFlyer = true;
	public bool useFlurry = true;
	public bool useFacebookplugin = true;
	/// <summary>
	/// Gates doReview entirely; with this false, no review prompt is ever shown.
	/// </summary>
	public bool useRequestReview = true;
	/// <summary>
	/// Gates CancelNotifications, ScheduleLocalPush and the comeback reminder that is scheduled on
	/// pause.
	/// </summary>
	public bool useLocalPush = true;
	public bool useAsyncMenu = true;
	public bool use_fuse_plugin = false;
	public bool useServerPush = false;
	[HideInInspector] public int auto_user_data_sync_freq = 4;
	[HideInInspector] public int manual_user_data_sync_freq = 4;
	[HideInInspector] public int sync_duration_sec = 60;
	[HideInInspector] public int save_unlock_level = 4;
	[HideInInspector] public string name_mavis_level = "Mavis";
	[HideInInspector] public string name_drac_level = "Drac";
	[HideInInspector] public string image_mavis_url = string.Empty;
	[HideInInspector] public string image_drac_url = string.Empty;
	[HideInInspector] public string VOVolumePref = "Options_VOVol";

	[HideInInspector] public int screenshot_trigger_time = 10;
	[HideInInspector] public string screenshot_share_msg = "Test message";
	[HideInInspector] public string screenshot_share_title = "Test Title";
	[HideInInspector] public int screenshot_max_zoom = 100;
	[HideInInspector] public int friends_city_reward_amount = 100;
	[HideInInspector] public float friends_city_reward_interval = 24f;
	[HideInInspector] public int friends_city_reward_quantity = 3;
	[HideInInspector] public int friends_city_reward_type;
	[HideInInspector] public int enable_invite_friends;

	public string iTunesAppId = "YOUR_ITUNES_APP_ID";
	public string HTvideoAdURL = "http://awsht.seldetro.com/ht/youtube.php";
	public string droidAppID = "???";
	public string droidPublicKey = "???";
	public string URLappIcon = "???";
	public string URLduckShootIcon = "???";
	public string URLbeaverShootIcon = "???";
	public float lastCollectTime = 0;

	/// <summary>
	/// Matched by index against Achiev_IDs in grantAchievement and against achievementNames in
	/// DoFacebookLoggingPrep, so all three arrays must line up position by position.
	/// </summary>
	public string[] URLachievementIcons;
	public string[] achievementNames;
	/// <summary>
	/// One entry is picked at random for each pause; when the array is empty, a fixed default text
	/// is used instead.
	/// </summary>
	public string[] localPushComeBackMessages;
	/// <summary>
	/// Converted to seconds on pause as hours * 3600 + 60, so 24 schedules the reminder 86460
	/// seconds ahead.
	/// </summary>
	public int localPushComeBackHours = 24;
	public int localPushMinimumMinutes = 1;
	/// <summary>
	/// Holds the product id handed to GoogleIAB.purchaseProduct by the latest purchase that
	/// actually started.
	/// </summary>
	public string WillBrought;
	/// <summary>
	/// Instantiated by doFacebookPopupPost; the popup is only filled in if a facebookPopup
	/// component sits on it or on one of its children.
	/// </summary>
	public GameObject facebookPopupPrefab;
	/// <summary>
	/// Receives true only when a post finished without error (FBcompletionHandler) or reported
	/// "success" (callbackFacebook).
	/// </summary>
	public System.Action<bool> FacebookPostCallback;

	public string defaultFBcaption = "Hotel Transylvania 2 for iOS and Android";
	public string defaultFBlink = "www.seldetro.com";
	public string defaultFBlinkName = "Northwind Studio";

	/// <summary>
	/// Start initializes Google billing only when this array has at least one entry.
	/// </summary>
	public string[] IAP_IDs;//android,  need to setup in the inspector
	public string[] IAP_IDs_iOS;//IOS
	public string[] Achiev_Helper;//array to connect ID's to names
	/// <summary>
	/// Each id doubles as a PlayerPrefs key that marks an achievement as pending until
	/// checkPendingAchievements unlocks it.
	/// </summary>
	public string[] Achiev_IDs;//androind Achievement IDs, need to setup in the inspector

	public string leaderboardDuckID;
	public string leaderboardBeaverID;
		
	/// <summary>
	/// Null until GetRgGameVariables decodes the downloaded data; it is not serialized, so nothing
	/// set in the inspector survives into it.
	/// </summary>
	[NonSerialized]
	public byte[] rgGameVariables;

	[HideInInspector] public string TheHTStageId = "89489e86-786c-483b-9be4-8b2846ceae4a";
	[HideInInspector] public string TheCantinaId = "4a9f1bfb-a67d-4f6b-b115-709e5bd25cad";
	[HideInInspector] public string appLaunchURL = string.Empty;

	/// <summary>
	/// Assigned in Awake, so it points at the last instance that woke; most of the code reaches
	/// this component through it.
	/// </summary>
	public static Plugins m;
	public ItemCollection RGPluginItems;

	/// <summary>
	/// Emptied when a purchase starts and set from the order in iapVerify, so it describes the
	/// latest verified purchase only.
	/// </summary>
	internal string lastIapOrderId;
	/// <summary>
	/// Set by Awake when it has just wiped the save because the identity checks failed.
	/// </summary>
	internal bool cheaterDetectedSaveFileReset;
	public static List<object> productList;
	[HideInInspector] public string unique;
	public string RGUnique;
	/// <summary>
	/// Computed once in Awake by checkDeviceSpec.
	/// </summary>
	[HideInInspector] public bool lowEndDevice;
	[HideInInspector] public static FriendManager currentFriendManager;//just put a reference here so it's global, there will only be one FriendsManager that will be on the screen
	/// <summary>
	/// When true, the Facebook callbacks skip the Social_Post analytics event and
	/// ShowFacebookSuccessNotification takes its invite path, resetting this flag to false.
	/// </summary>
	public bool noToast = false;
	public bool fromPost = false;
	/// <summary>
	/// True from the moment a product purchase is sent to billing until one of the purchase
	/// callbacks runs, or until OnAppPauseOrFocus times it out.
	/// </summary>
	public bool iapInProgress { get; private set; }
	public Action<string, bool, bool> IapSuccussCallback;
	public Action<string> IapCancelledCallback;
	public Action<string> IapFailedCallback;
	/// <summary>
	/// Read by the cancel and failure callbacks to name the product in their analytics event.
	/// </summary>
	public string iapIdInProgress { get; set; }

	/// <summary>
	/// Set when a login attempt needs the email permission; FBsessionOpenedEvent consumes it once
	/// to request that read permission.
	/// </summary>
	bool getEmailPermission;
	bool hasFacebookPermission;
	/// <summary>
	/// True while a server permission query is in flight; it stops a second query from starting and
	/// is cleared again in PermissionsCallback.
	/// </summary>
	bool gettingFacebookPermission;
	/// <summary>
	/// Marks that a post request began the current permission check, so PermissionsCallback may
	/// start a publish login; it is cleared after each check.
	/// </summary>
	bool loginToFacebook;
	/// <summary>
	/// First-in, first-out queue of pending posts; PostFacebookData sends and removes only the
	/// head, and each successful completion sends the next one.
	/// </summary>
	List<FacebookPostData> facebookData = new List<FacebookPostData>(); 
	bool delayFBpopups = false;
	/// <summary>
	/// Either the default "comms" or the name of the achievement whose icon was posted last; it is
	/// sent with the Social_Post event.
	/// </summary>
	[HideInInspector] public string lastFBaction = "comms";
	/// <summary>
	/// This list, delayIcon and delayImageURL are parallel: entry i of each belongs to the same
	/// saved popup.
	/// </summary>
	List<string> delayPost = new List<string>();
	List<string> delayIcon = new List<string>();
	List<string> delayImageURL = new List<string>();
	/// <summary>
	/// The last comeback message scheduled; CancelNotifications resets it so the same text can be
	/// scheduled again.
	/// </summary>
	string lastMessage = "noMessage";
	public string DeviceToken = string.Empty;

	int editorPushNotificationCount = 0;

	private class FacebookPostData
	{
		public string message;
		public string imageLnk;
		public string lnk;
		public string lnkName;
		public string caption;
	}

	void Awake()
    {
		// Switched off before anything else runs in this component.
		RG_ServerLayer.IsEnabled = false;

		Debug.Log("PLUGINS, Awake()");
		m = this;
		noToast = false;

		// Keeping this object across scenes lets OnLevelWasLoaded and the pending Invoke retries
		// work after a scene change.
		DontDestroyOnLoad(this.gameObject);
		unique = SystemInfo.deviceUniqueIdentifier;
		RGUnique = DeviceInfoManager.GetDeviceUniqueIdentifier();
		// Runs first so lowEndDevice is already known to anything that starts after Awake.
		checkDeviceSpec();

		if (!use_CHEATS)
		{
			// Destroy on a component removes only the CheatsUI script, not its GameObject.
			CheatsUI[] cc = GameObject.FindObjectsOfType<CheatsUI>();
			for (int i = 0; i < cc.Length; i++)
			{
				GameObject.Destroy(cc[i]);
			}

			// && binds tighter than ||, so this reads (menu exists and owns the scene) or (no menu
			// at all).
			if (RG_AsyncMenu.Instance != null && RG_AsyncMenu.Instance.IsOwnScene == true || RG_AsyncMenu.Instance == null)
			{
				if (RG_AsyncMultiplayer.IsLoginCreated == true)
				{
					// An empty stored name counts as a fresh save and passes; only a stored name
					// that differs from the current login triggers the wipe, e.g. a stored "A"
					// with "B" logged in.
					if(string.IsNullOrEmpty(Client.GetString("RG_UserName", string.Empty)) == false &&
					Client.GetString("RG_UserName", RG_AsyncMultiplayer.UserName) != RG_AsyncMultiplayer.UserName)
					{
						cheaterDetectedSaveFileReset = true;
						RG_AsyncMenu.IsGameReloaded = false;
						// After DeleteAll the identity keys are written back at once, so the next
						// launch compares against this user and device and does not wipe again.
						Client.DeleteAll();
						Client.SetString("deviceUniqueIdentifier", unique);
						Client.SetString("RG_UserName", RG_AsyncMultiplayer.UserName);
						Client.SetString("RGUniqueIdentifier", DeviceInfoManager.GetDeviceUniqueIdentifier());
						Client.SetString("RGUniqueVersion", DeviceInfoManager.GetBuildVersion());
						Client.Ref.Save();
						sendRGA("CHEAT", "UserName Mismatched");
					}
				}
				else
				{
					// The current id is the fallback value, so a missing key counts as a match and
					// only a different stored id wipes the save.
					if (Client.GetString("RGUniqueIdentifier", RGUnique) != RGUnique)
					{
						cheaterDetectedSaveFileReset = true;
						Client.DeleteAll();
						Client.SetString("deviceUniqueIdentifier", unique);
						Client.SetString("RGUniqueIdentifier", DeviceInfoManager.GetDeviceUniqueIdentifier());
						Client.SetString("RGUniqueVersion", DeviceInfoManager.GetBuildVersion());
						Client.Ref.Save();
						sendRGA("CHEAT", "DeviceId Mismatched");
					}
				}
			}

		}

		//save the current device id to compare against cheaters
		Client.SetString("deviceUniqueIdentifier", unique);
		// These writes run whether or not cheats are enabled, so the checks above always compare
		// against the values from the previous launch.
		Client.SetString("RGUniqueIdentifier", DeviceInfoManager.GetDeviceUniqueIdentifier());
		Client.SetString("RGUniqueVersion", DeviceInfoManager.GetBuildVersion());
	}
		
	// Use this for initialization
    IEnumerator Start()
    {
		// A coroutine: every enabled service is initialized in the same frame, then the method
		// yields until the internet is reachable before billing and the async menu start.
		Debug.Log("PLUGINS, Start()");

		iapInProgress = false;
		if (useFacebookplugin)
		{
			Debug.Log("FacebookCombo.init()");
			FacebookCombo.init();
			appLaunchURL = FacebookCombo.getAppLaunchUrl();
			if (!string.IsNullOrEmpty(appLaunchURL))
			{
				Debug.Log("from facebook, APP LAUNCH URL =" + appLaunchURL);
			}
			// FBsessionOpenedEvent is subscribed here, and that handler begins the permission and
			// profile requests.
			FacebookManager.sessionOpenedEvent += FBsessionOpenedEvent;
		}

		EtceteraAndroid.enableImmersiveMode(true);

		if (useRGAplugin)
		{
			Debug.Log ("RGPluginsManager.InitializeRGAnalytics()");
			PluginsManager.InitializeRGAnalytics ();
		}

		if (useRGpricing)
		{
			Debug.Log ("RGPluginsManager.InitializeRGAPricingTool()");
			int timeOut = 10;
			PluginsManager.InitializeRGPricingTool (timeOut);
			RGPluginItems = PluginsManager.GetAllPricingToolItems ();
			// A Unity object reference tests false when it is missing, so the loaded items are
			// passed on only when a pricing implementation exists.
			if (RGPricingToolImplementation.Ref)
			{
				RGPricingToolImplementation.Ref.OnLoadedItems (RGPluginItems);
			}
		}

		if (useRGGameVariables)
		{
			Debug.Log("RGPluginsManager.InitializeRGGameVariablesPlugin()");

			// A locally stored cheat flag turns the remote variables off for this session, leaving
			// rgGameVariables null.
			bool useLocalGameData = Client.GetBool("Cheat_UseLocalGameData", false);
			if (useLocalGameData)
			{
				Debug.Log("CHEAT, use local game data, do not use RG Game Variables Plugin");
				useRGGameVariables = false;//turn off plugin
			}
			else
			{
				PluginsManager.InitializeRGGameVariablesPlugin();
				// The download is not read here; GetRgGameVariables is scheduled through InvokeGPC
				// with 3f, after the plugin has been initialized.
				this.InvokeGPC(3f, GetRgGameVariables);
			}
		}

		if (useRGPushNotification)
		{
			PluginsManager.RegisterRGPushNotification();
			
			RGPushNotificationManager.Initialize();
		}

		if (useRGAdMediation) 
		{
			if(AdsManager.IsDeviceCapableToShowAds())
			{
				RGAdMediationPluginManager.Initialize(null, null);
				AdsManager.Initialize();
			}
			else 
			{
				Debug.Log("RG_ Low End device, Not Able To Show Ads");
			}
		}

		if (useAppsFlyer)
		{
			Debug.Log("Appsflyer initialisation Start");
			RGAppsFlyerManager.Initialize();
		}
		if (useFlurry)
		{
			Debug.Log("Flurry initialisation Start");
			FlurryManager sFlurry = new FlurryManager();
			sFlurry.StartFlurrySession();
		}
		Debug.Log("calling GPGS PlayGameServices.enableDebugLog( true )");
		PlayGameServices.enableDebugLog( true );

		Debug.Log("calling GPGS PlayGameServices.authenticate()" + PlayerPrefs.GetInt("GPGS_authentic_value", 0));
		// Authentication is attempted automatically only while the stored value is 0 or less and
		// the game is not reloading; the value is set to 1 right after, so later launches skip it.
		if (PlayerPrefs.GetInt("GPGS_authentic_value", 0) <= 0 && RG_AsyncMenu.IsGameReloaded == false)
		{
			Debug.Log("### Calling PlayGameServices.Authenticate");
			PlayGameServices.authenticate();
			PlayerPrefs.SetInt("GPGS_authentic_value", 1);
		}

		//wait to have internet connection before making any purchases
		while (InternetChecker.m == null || InternetChecker.m.hasInternet == false)
		{
			// Yields one frame per loop; while offline, everything below (review prompt, billing
			// init, launch event) keeps waiting.
			yield return 0;
		}

		if (Client.GetBool("Level 6 Reached Ask For Reviews On Launch") == true)
		{
			// Passing false only re-asks when an earlier immediate prompt already stored
			// reviewAskNow; otherwise doReview does nothing.
			doReview(false);
		}

		Debug.Log("PLUGINS, Start() connected to internet");

		//initialize the IAP plugin
		if (IAP_IDs.Length > 0)
		{
			// Billing needs the Android public key; without IAP ids, purchases later find billing
			// not ready.
			Debug.Log("IAP IAP IAP IAP  GoogleIAB.init()  [with public key]");
			GoogleIAB.init(m.droidPublicKey);
		}
		else
		{
			Debug.LogWarning("IAP_IDs.Length ==0 !!!!  you eed some IAP ID'S !!!!  ");
		}

		if (useAsyncMenu)
		{
			RG_AsyncMenu.Init();
		}

		if (RG_AsyncMenu.IsGameReloaded == false)
		{
			// sendRGA also drops events on reload; this check keeps the launch event off reloads
			// as well.
			sendRGA("AppLaunched", "when;" + InternetChecker.dateTimeNow.ToString());
		}
	}

	void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps the handler attached
		// exactly while the component is active.
		RGPushNotification.onPushNotificationRegistration += onPushNotificationRegistration;
	}
	
	void OnDisable()
	{
		RGPushNotification.onPushNotificationRegistration -= onPushNotificationRegistration;
	}

	public void doReview(bool askNow)
	{
		// The immediate prompt is shown at most once per install: the key it writes blocks a
		// second one. With askNow false and no key yet, nothing happens; once the key exists, the
		// scheduled prompt is used for every later call.
		if (useRequestReview)
		{
			if (askNow && PlayerPrefs.HasKey("reviewAskNow") == false)
			{
				EtceteraAndroid.askForReviewNow("Hotel Transylvania 2", "If you love Hotel Transylvania 2 please rate us now!", false);
				PlayerPrefs.SetString("reviewAskNow", "true");
			}
			else if (PlayerPrefs.HasKey("reviewAskNow"))
			{
				EtceteraAndroid.askForReview(0, 0, 24, "Hotel Transylvania 2", "If you love Hotel Transylvania 2, please rate us now!", false);
			}
		}
	}

	private void OnGameVariableInitialize()
	{
		Debug.LogError("OnGameVariableInitialize");
	}

	void GetRgGameVariables()
	{
		// The data is Base64 text of a compressed byte array, so it is decoded and then
		// decompressed; empty data leaves rgGameVariables unchanged.
		string cloudData = PluginsManager.GetFileData("Game_Data_compressed.txt", false);
		if (!string.IsNullOrEmpty(cloudData))
		{
			// Convert.FromBase64String throws FormatException if the text is not valid Base64.
			byte[] base64bytes = Convert.FromBase64String(cloudData);
			rgGameVariables = CLZF2.Decompress(base64bytes);
		}
	}

	public void LogMetricGPC2(string eventName, string Parameter, string Param_1, string Param_2, string Param_3, string Param_4, string Param_5,
									 string Param_6, string Param_7, string Param_8, string Param_9, string Param_10 = null)
	{
		// Skipped on a reload so a restarted scene does not send the same analytics twice.
		if (RG_AsyncMenu.IsGameReloaded)
		{
			return;
		}
		// Nulls become empty strings so the joined record always has eleven fields separated by
		// ten semicolons; eventName is sent separately and is not part of it.
		if (eventName == null) { eventName = string.Empty; }
		if (Parameter == null) { Parameter = string.Empty; }
		if (Param_1 == null) { Param_1 = string.Empty; }
		if (Param_2 == null) { Param_2 = string.Empty; }
		if (Param_3 == null) { Param_3 = string.Empty; }
		if (Param_4 == null) { Param_4 = string.Empty; }
		if (Param_5 == null) { Param_5 = string.Empty; }
		if (Param_6 == null) { Param_6 = string.Empty; }
		if (Param_7 == null) { Param_7 = string.Empty; }
		if (Param_8 == null) { Param_8 = string.Empty; }
		if (Param_9 == null) { Param_9 = string.Empty; }
		if (Param_10 == null) { Param_10 = string.Empty; }

		// Example: Parameter "a", Param_1 "b" and the rest null give "a;b" followed by nine
		// semicolons.
		string rgaEvent = Parameter + ";" + Param_1 + ";" + Param_2 + ";" + Param_3 + ";" + Param_4 + ";" + Param_5 + ";" + Param_6 + ";" + Param_7 + ";" + Param_8 + ";" + Param_9 + ";" + Param_10;

		CheatsUI.Log("EVENT  ", eventName, "   ", rgaEvent);

		if (Tutorial.printDetails)
		{
			if (eventName == "FTUE")
			{
				// New FTUE lines are prepended, so the tutorial log reads newest first.
				Tutorial.allTutorialsLogMetricData = Time.realtimeSinceStartup.ToString("#.###") + "\t" + rgaEvent + "\n" + Tutorial.allTutorialsLogMetricData;
				Debug.LogError(Tutorial.allTutorialsLogMetricData);
			}
		}

		Debug.Log("RGA : " + eventName + " -> " + rgaEvent);
		PluginsManager.SendAnalyticsEvent(eventName, rgaEvent);
	}

	public void LogMetricGPC2(string eventName, string Parameter, string Param_1, string Param_2, string Param_3, string Param_4, string Param_5,
		string Param_6, string Param_7, string Param_8, string Param_9, string Param_10, MainControlScript.CurrencyTypes currencyType, int currencyValue, string EventCurrencyID = null, int balance = -9999)
	{
		// Same joined record as the overload above, with the currency type, amount and balance
		// sent as three extra fields.
		if (RG_AsyncMenu.IsGameReloaded)
		{
			return;
		}
		if (eventName == null) { eventName = string.Empty; }
		if (Parameter == null) { Parameter = string.Empty; }
		if (Param_1 == null) { Param_1 = string.Empty; }
		if (Param_2 == null) { Param_2 = string.Empty; }
		if (Param_3 == null) { Param_3 = string.Empty; }
		if (Param_4 == null) { Param_4 = string.Empty; }
		if (Param_5 == null) { Param_5 = string.Empty; }
		if (Param_6 == null) { Param_6 = string.Empty; }
		if (Param_7 == null) { Param_7 = string.Empty; }
		if (Param_8 == null) { Param_8 = string.Empty; }
		if (Param_9 == null) { Param_9 = string.Empty; }
		if (Param_10 == null) { Param_10 = string.Empty; }
		string rgaEvent = Parameter + ";" + Param_1 + ";" + Param_2 + ";" + Param_3 + ";" + Param_4 + ";" + Param_5 + ";" + Param_6 + ";" + Param_7 + ";" + Param_8 + ";" + Param_9 + ";" + Param_10;

		if (Tutorial.printDetails)
		{
			if (eventName == "FTUE")
			{
				Tutorial.allTutorialsLogMetricData = Time.realtimeSinceStartup.ToString("#.###") + "\t" + rgaEvent + "\n" + Tutorial.allTutorialsLogMetricData;
				Debug.LogError(Tutorial.allTutorialsLogMetricData);
			}
		}


		// -9999 means "look it up". The lookup starts at -1, so an event currency with no id stays
		// -1. A normal currency asks GetCurrency by type; an event currency with an id asks by
		// that id.
		if (balance == -9999)
		{
			balance = -1;
			if (currencyType != MainControlScript.CurrencyTypes.EventCurrency)
			{
				balance = MainControlScript.Instance.GetCurrency(currencyType);
			}
			else if (!string.IsNullOrEmpty(EventCurrencyID))
			{
				balance = MainControlScript.Instance.GetCurrency(EventCurrencyID);
			}
		}

		// The currency type is sent as its integer value, not its name.
		CheatsUI.Log("EVENT  ", eventName, "   ", rgaEvent, ";", ((int)currencyType).ToString(), ";", currencyValue.ToString(), ";", balance.ToString());
		Debug.Log("RGA : " + eventName + " -> " + rgaEvent + ";" + ((int)currencyType).ToString() + ";" + currencyValue.ToString() + ";" + balance.ToString());
		PluginsManager.SendAnalyticsEvent(eventName, rgaEvent, ((int)currencyType).ToString(), currencyValue.ToString(), balance.ToString());
	}

	public void LogMetricGPC(string eventName, params string[] data)
	{
		if (RG_AsyncMenu.IsGameReloaded)
		{
			return;
		}
		// Joins the values with ';' and no trailing separator, e.g. ("a","b","c") gives "a;b;c"; a
		// null array sends an empty string, and a null element adds nothing between its
		// separators.
		string output = string.Empty;
		
		if (data != null)
		{
			for (int i = 0; i < data.Length; i++)
			{
				if (i < data.Length - 1)
				{
					output += data[i] + ";";
				}
				else
				{
					output += data[i];
				}
			}
		}
		
		CheatsUI.Log("EVENT  ", eventName, "   ", output);

		if (Tutorial.printDetails)
		{
			if (eventName == "FTUE")
			{
				Tutorial.allTutorialsLogMetricData = Time.realtimeSinceStartup.ToString("#.###") + "\t" + output + "\n" + Tutorial.allTutorialsLogMetricData;
				Debug.LogError(Tutorial.allTutorialsLogMetricData);
			}
		}
		
		Debug.Log("RGA : " + eventName + " -> " + output);
		PluginsManager.SendAnalyticsEvent(eventName, output);
	}
	
	public void sendStoreRGA(string eventName, string subEventData, string currencyName, string currencyValue, string accountBalance)
	{
		if (RG_AsyncMenu.IsGameReloaded)
		{
			return;
		}
		// This combined line is only for the cheats log; the analytics call below passes each
		// value as its own field.
		string output = string.Format("EVENT  {0}   {1};{2};{3};{4}", eventName, subEventData, currencyName, currencyValue, accountBalance);

		CheatsUI.Log(output);
		if (Tutorial.printDetails)
		{
			if (eventName == "FTUE")
			{
				// Places subEventData, currencyName, currencyValue and accountBalance between
				// semicolons after the timestamp and a tab, and prepends the result to the
				// tutorial log.
				Tutorial.allTutorialsLogMetricData = string.Format("{0}{1}{2};{3};{4};{5}{6}{7}", Time.realtimeSinceStartup.ToString("#.###"), "\t", subEventData, currencyName, currencyValue, accountBalance, "\n", Tutorial.allTutorialsLogMetricData);
				Debug.LogError(Tutorial.allTutorialsLogMetricData);
			}
		}
		Debug.Log("RGA : " + eventName + " -> " + subEventData + " " + currencyName + " " + currencyValue + " " + accountBalance);
		PluginsManager.SendAnalyticsEvent(eventName, subEventData, currencyName, currencyValue, accountBalance);
	}

	public void sendRGA(string eventName, string subEventData)
	{
		// The simplest analytics path: the event name plus one pre-joined data string; on reload
		// nothing is logged or sent.
		if (RG_AsyncMenu.IsGameReloaded)
		{
			return;
		}
		CheatsUI.Log("EVENT  ", eventName, "   ", subEventData);
		if (Tutorial.printDetails)
		{
			if (eventName == "FTUE")
			{
				Tutorial.allTutorialsLogMetricData = Time.realtimeSinceStartup.ToString("#.###") + "\t" + subEventData + "\n" + Tutorial.allTutorialsLogMetricData;
				Debug.LogError(Tutorial.allTutorialsLogMetricData);
			}
		}

		Debug.Log("RGA : " + eventName + " -> " + subEventData);
		PluginsManager.SendAnalyticsEvent(eventName, subEventData);
	}

	public void purchaseIAP(string itemID, Action<string, bool, bool> SuccussCallback = null, Action<string> CancelledCallback = null, Action<string> FailedCallback = null)
	{
		// Each call replaces all three callbacks, so an earlier purchase that is still pending
		// reports to the latest caller's delegates.
		this.IapSuccussCallback = SuccussCallback;
		this.IapCancelledCallback = CancelledCallback;
		this.IapFailedCallback = FailedCallback;

		//clear last IAP order id
		lastIapOrderId = string.Empty;

		Debug.Log("purchaseIAP() = " + itemID);
		Debug.Log("iapReady>>" + GoogleIABEventListener.m.iapReady + " AndriodBillingSupported>>" + GoogleIABEventListener.AndriodBillingSupported);
		if (GoogleIABEventListener.m.iapReady == false)
		{
			// Billing unsupported fails at once with a message for the player. Supported but not
			// yet ready fails via InvokeGPC with 0.2f, using the FailedCallback argument captured
			// by the lambda. Neither path marks a purchase as in progress.
			if (GoogleIABEventListener.AndriodBillingSupported == false)
			{
				if (IapFailedCallback != null)
				{
					IapFailedCallback.Invoke("Please add google account to make IAP");
				}
			}
			else
			{
				this.InvokeGPC(0.2f, () =>
				{
					if (FailedCallback != null)
					{
						FailedCallback.Invoke("IAP Not Ready");
					}
				});
				Debug.Log ("ERROR, CANNOT PURCHASE!!!  QUITTING.   iapReady = " + GoogleIABEventListener.m.iapReady);
			}
			return;
		}

		// Set before the billing call, so OnAppPauseOrFocus can tell that a purchase is pending
		// while the store UI covers the game.
		iapInProgress = true;
		iapIdInProgress = itemID;

		Debug.Log("starting purchaseIAP id= " + itemID);

		if (GoogleIABEventListener.m.iapReady)
		{
			Debug.Log("GoogleIAB.purchaseProduct().....waiting for callback");
			WillBrought = itemID;
			GoogleIAB.purchaseProduct(itemID);
		}
		else
		{
			Debug.LogWarning("google IAB is not ready to make a purchase!");
		}
	}

	public void iapVerify(GooglePurchase purchase)
	{
		lastIapOrderId = purchase.orderId;

		// Stays true when verification is disabled, so an unverified purchase is passed on as
		// real.
		bool realPurchase = true;
		Debug.Log("in iapVerify..." + m.useRGverification);
		if (m.useRGverification)
		{
			PurchaseDetails p = new PurchaseDetails();
			p.orderId = purchase.orderId;
			p.purchaseTime = purchase.purchaseTime.ToString();
			p.developerPayload = purchase.developerPayload;
			p.purchaseState = purchase.purchaseState.ToString();
			Debug.Log("purchase.productId>>" + purchase.productId);
			Debug.Log("purchase.purchaseToken>>" + (string.IsNullOrEmpty(purchase.purchaseToken) ? "empty" : "present"));

			// The last argument, 10, is passed as is to the receipt check; the result decides
			// realPurchase.
			realPurchase = RGPluginsManager.IsReceiptAuthentic(purchase.productId, purchase.purchaseToken, p, 10);
		}
		Debug.Log("realPurchase>>" + realPurchase);
		// didVerify is always true from here; only realPurchase carries the receipt result.
		callBackPurchaseOK(purchase.productId, true, realPurchase);
	}

	//callback from plugin
	public void callBackPurchaseOK(string itemID, bool didVerify, bool realPurchase = false)
	{
		// Clearing the flag first stops the OnAppPauseOrFocus timeout from reporting a completed
		// purchase as timed out.
		iapInProgress = false;
		if (CheatsUI.m != null)
		{
			CheatsUI.m.showDebugMessageText("purchase OK," + itemID, 5);
		}

		Debug.Log(Time.realtimeSinceStartup + "\t!!!!!!!!!!!!!!!!!!!!! callBackPurchaseOK, IapSuccussCallback = " + ((IapSuccussCallback != null) ? "NOT null" : "NULL!") + ", id = " + itemID);
		if (this.IapSuccussCallback != null)
		{
			IapSuccussCallback.Invoke(itemID, didVerify, realPurchase);
		}
		else {
			Debug.Log ("Add Resume Purchase");
			// With no success callback registered, the purchase is kept under the three
			// ResumePurchase keys so it is not lost.
			PlayerPrefs.SetString ("ResumePurchaseID", itemID);
			PlayerPrefs.SetInt ("ResumePurchaseVerify", didVerify ? 1 : 0);
			PlayerPrefs.SetInt ("ResumePurchaseReal", realPurchase ? 1 : 0);
		}
	}

	//callback from plugin
	public void callBackPurchaseCancelled(string itemID)
	{
		// Clears the in-progress flag, notifies the caller if one registered, and sends the
		// Store_Cancelled event that names iapIdInProgress.
		iapInProgress = false;
		if (CheatsUI.m != null)
		{
			CheatsUI.m.showDebugMessageText("purchase Cancelled!", 5f);
		}
		Debug.Log(Time.realtimeSinceStartup + "\t!!!!!!!!!!!!!!!!!!!!! callBackPurchaseCancelled, IapCancelledCallback = " + ((IapCancelledCallback != null) ? "NOT null" : "NULL!") + ", id = " + itemID);
		if (IapCancelledCallback != null)
		{
			IapCancelledCallback.Invoke(itemID);
		}
		// The fixed run of semicolons keeps the product id and the player level at the same field
		// positions as other store events.
		m.sendRGA("Store_Cancelled", "IAP;" + m.iapIdInProgress + ";;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
	}

	public void callbackGotProductsOK()
	{
		if (CheatsUI.m != null)
		{
			CheatsUI.m.showDebugMessageText("got IAP Products OK ", 5);
		}
	}

	//callback from plugin
	public void callBackPurchaseFailed(string errorMessage)
	{
		// The raw error is kept for the debug text, while the caller gets one of three player
		// messages. E.g. "User Canceled" lowercases to contain "canceled" and becomes "Purchase
		// cancelled."; any other error shows the internet message when offline, else "Please try
		// again later."
		iapInProgress = false;
		string sysError = errorMessage;
		errorMessage = errorMessage.ToLower();
		if (errorMessage.Contains("canceled") || errorMessage.Contains("cancelled"))
		{
			errorMessage = "Purchase cancelled.";
		}
		else if (InternetChecker.m.hasInternet == false)
		{
			errorMessage = "Check internet connection.";
		}
		else
		{
			errorMessage = "Please try again later.";
		}
		if (CheatsUI.m != null)
		{
			CheatsUI.m.showDebugMessageText("purchase failed Debug message: " + errorMessage + " system Error=" + sysError, 5f);
		}
		Debug.Log(Time.realtimeSinceStartup + "\t!!!!!!!!!!!!!!!!!!!!! callBackPurchaseFailed, IapFailedCallback = " + ((IapFailedCallback != null) ? "NOT null" : "NULL!") + ", error = " + errorMessage);
		if (IapFailedCallback != null)
		{
			IapFailedCallback.Invoke(errorMessage);
		}
		// Failures are reported under the same Store_Cancelled event as cancellations.
		m.sendRGA("Store_Cancelled", "IAP;" + m.iapIdInProgress + ";;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
	}

	public string GetIapActualCost(string itemID, out string currencyCode)
	{
		// Store prices from billing come first and carry their own currency code; the table
		// fallback keeps "USD" and prefixes "$".
		currencyCode = "USD";
		if (GoogleIABEventListener.Myskus != null
			&& GoogleIABEventListener.RefPtr
			  && GoogleIABEventListener.RefPtr.iapReady)
		{
			foreach (GoogleSkuInfo k in GoogleIABEventListener.Myskus)
			{
				if (itemID == k.productId)
				{
					currencyCode = k.priceCurrencyCode;
					return k.price;
				}
			}
		}
		var group = GenericEditor.GetGroup("Group_Currency");
		if (group != null)
		{
			// Fallback row match: a row whose "IAP ID Google" equals itemID returns e.g. "$4.99"
			// when its "Real Money Cost" is 4.99. If neither source knows the item, the result is
			// the literal "Error".
			var res = group.FirstOrDefault(entry =>
			{
				if (entry["IAP ID Google"] == itemID)
				{
					return true;
				}
				return false;
			});
			if (res != null)
			{
				return "$" + res["Real Money Cost"];
			}
		}
		return "Error";
	}

	public void callBackGPGSauthenticated(bool auth)
	{
		Debug.Log("Received message... callBackGPGSauthenticated=" + auth);
		// Both outcomes store 1, so Start never triggers authentication again on its own; only a
		// success replays missed achievements.
		if (auth) {
			Achievements.UpdateMissedAchievements();
			PlayerPrefs.SetInt ("GPGS_authentic_value", 1);
		}else {
			PlayerPrefs.SetInt ("GPGS_authentic_value", 1);
		}
		PlayerPrefs.Save ();
		Debug.Log ("####### Auth: " + auth);
	}

	public static bool IsDeviceCapableForSocial()
	{
		// Test devices always qualify; otherwise a device needs more than 850 MB of system memory,
		// e.g. 850 returns false and 851 returns true.
		if (PluginsManager.isTestDeviceOn)
		{
			Debug.Log("IsDeviceCapableToShowAds--->>>IsTestDeviceOn->>Returning true");
			return true;
		}
		if (SystemInfo.systemMemorySize <= 850)
		{
			Debug.Log("Memory: " + SystemInfo.systemMemorySize + ", IsDeviceCapableToShowAds--->>>Returning false");
			return false;
		}
		Debug.Log("Memory: " + SystemInfo.systemMemorySize + ", IsDeviceCapableToShowAds--->>>Returning  true");
		return true;
	}

	public void callBackGPGSachievUnlock(bool unlocked)
	{
		if (CheatsUI.m != null)
		{
			CheatsUI.m.showDebugMessageText("GPGS Achiev Unlocked: " + unlocked, 5f);
		}
	}

	public void callBackGPGSachievIncrement(bool incremented)
	{
		if (CheatsUI.m != null)
		{
			CheatsUI.m.showDebugMessageText("GPGS Achiev Inc: " + incremented, 5f);
		}
	}

	public void checkPendingAchievements()
	{
		// Offline, pending achievements stay marked and are retried on a later call.
		if (!InternetChecker.m.hasInternet)
		{
			return;
		}

		for (int i = 0; i < Achiev_IDs.Length; i++)
		{
			// A PlayerPrefs key equal to the achievement id marks it as pending; unlocking deletes
			// the key so it is not sent again.
			if (PlayerPrefs.HasKey(Achiev_IDs[i]))
			{
				PlayGameServices.unlockAchievement(Achiev_IDs[i], true);
				PlayerPrefs.DeleteKey(Achiev_IDs[i]);
			}
		}
	}
		
	public void grantAchievement(string achievementID, string achName, string icon, int steps = 0)//intege will recorde incremental achievements
	{
		// Offline, the achievement is only marked pending, with no analytics and no popup.
		if (!InternetChecker.m.hasInternet)
		{
			PlayerPrefs.SetString(achievementID, "pending");
			return;
		}

		// Signed out, the achievement is marked pending but the method continues, so analytics and
		// the popup still happen.
		if (!PlayGameServices.isSignedIn())
		{
			PlayerPrefs.SetString(achievementID, "pending");
		}

		Debug.Log("grantAchievement =" + achievementID);

		sendRGA("achievement", "id;" + achievementID);

		// Stays 0 when no id matches, so the popup then uses the first icon URL.
		int iconCoutner = 0;
		for (int i = 0; i < Achiev_Helper.Length; i++)
		{
			if (achievementID == Achiev_IDs[i])
			{
				Debug.Log(string.Format("Achievement {0} URL = {1}", achievementID, URLachievementIcons[i]));
				iconCoutner = i;
				break;
			}
		}
			
		bool doPopup = false;

		// Positive steps increment progress and never show a popup; 0 unlocks the achievement and
		// allows one.
		if (steps > 0)
		{
			if (PlayGameServices.isSignedIn())
			{
				Debug.Log("PlayGameServices.incrementAchievement(" + achievementID + "   steps=" + steps);
				PlayGameServices.incrementAchievement(achievementID, steps);
			}
		}
		else
		{
			if (PlayGameServices.isSignedIn())
			{
				Debug.Log("PlayGameServices.unlockAchievement(" + achievementID + "   steps=" + steps);
				PlayGameServices.unlockAchievement(achievementID, true);
			}
			doPopup = true;
		}
			
		// The popup is offered only once the player is above level 2.
		if (doPopup && MainControlScript.Instance.PlayerLevel > 2)
		{
			string earned = "I earned the '" + achName + "' achievement!";
			doFacebookPopupPost(earned, icon, URLachievementIcons[iconCoutner]);
		}
	}

	public void grantAchievementsMissed(string achievementID, string achName, string icon)
	{
		// Unlike grantAchievement, both the offline and the signed-out cases stop here, and no
		// analytics or popup is produced.
		if (!InternetChecker.m.hasInternet)
		{
			PlayerPrefs.SetString(achievementID, "pending");
			return;
		}

		if (!PlayGameServices.isSignedIn())
		{
			PlayerPrefs.SetString(achievementID, "pending");
			return;
		}

		Debug.Log("grantAchievement =" + achievementID);

		Debug.Log("PlayGameServices.unlockAchievement: " + achievementID);
		PlayGameServices.unlockAchievement(achievementID, true);
	}


	public void showAchievementsPopup()
	{
		Debug.Log("showAchievementsPopup()");
		// When signed out, the list is not shown; an authentication attempt starts only if online,
		// and the player must ask again afterwards.
		if (PlayGameServices.isSignedIn())
		{
			Debug.Log("PlayGameServices.showAchievements()");
			PlayGameServices.showAchievements();
		}
		else 
		{
			if (InternetChecker.m.hasInternet == true)
			{
				PlayGameServices.authenticate();
			}
		}
	}

	public void postLeaderboardScore(string lb_ID, int score)
	{
		Debug.Log("postLeaderboardScore =" + lb_ID + "  score=" + score);
		// Submitted without a sign-in check; an empty string is passed as the third argument.
		PlayGameServices.submitScore(lb_ID, score, string.Empty);
	}

	public void showLeaderboardPopup(string lb_ID)
	{
		Debug.Log("showLeaderboardPopup =" + lb_ID);
		if (PlayGameServices.isSignedIn())
		{
			Debug.Log("PlayGameServices.showLeaderboard(" + lb_ID);
			PlayGameServices.showLeaderboard(lb_ID);
		}
		else 
		{
			if (InternetChecker.m.hasInternet == true)
			{
				PlayGameServices.authenticate();
			}
		}
	}
		
	private void completionHandler(string error, object result)
	{
		Debug.Log("facebook completeHandler");
		if(error != null)
		{
			Debug.LogError( error );
		}
		else
		{
			Prime31.Utils.logObject( result );
		}
	}
	
	void FBcompletionHandler(string error, object result)
	{
		// With noToast set, the Social_Post analytics event is skipped for this result.
		if (!this.noToast)
		{
			//Rg_Analytics_ Facebook
			this.sendRGA("Social_Post", lastFBaction + ";" + ((error == null) ? "Success" : "Fail") + ";;;;;;;"
				+ MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";");
		}

		Debug.Log("FaceBook action completed callback");
		if(error != null)
		{
			Debug.LogError( error );
		}
		else
		{
			// A success sends the next queued post, so the queue drains one item per successful
			// completion.
			PostFacebookData();
			ShowFacebookSuccessNotification("success");
			Prime31.Utils.logObject( result );
		}
		if (FacebookPostCallback != null)
		{
			FacebookPostCallback.Invoke(error == null);
		}
	}

	public void callbackFacebookSession(bool loggedIn)
	{
		if (loggedIn)
		{
			Debug.Log ("Plugins detected facebook login session OK");
			Achievements.OnFacebookLogin();
		}else {
			 Debug.Log ("Plugins detected facebook login session FAILED");
		}
	}

	public void facebookShare(Dictionary<string, object> dict = null)
	{
		Debug.Log("facebookShare");
		// Nothing happens without a dictionary; fromPost is only set when the dialog is actually
		// opened.
		if (useFacebookplugin && dict != null)
		{
			fromPost = true;
			FacebookCombo.showFacebookShareDialog(dict);
		}
	}
	
	void FBmyInfoHandler(string error, object me)
	{
		Debug.Log("FBmyInfoHandler() getMe completed callback");
		if(error != null)
		{
			Debug.Log("FBmyInfoHandler() ERROR !!!");
			Debug.LogError(error);
		}
		else
		{
			if (me != null)
			{
				// Fields missing from the profile JSON stay empty strings.
				Dictionary<string,object> result = JsonExtensions.dictionaryFromJson(me.ToString());
				string id = string.Empty;
				string first_name = string.Empty;
				string last_name = string.Empty;
				string email = string.Empty;
				object val;
				if (result.TryGetValue("id", out val)) {
					id = val.ToString();
				}
				if (result.TryGetValue("first_name", out val)) {
					first_name = val.ToString();
				}
				if (result.TryGetValue("last_name", out val)) {
					last_name = val.ToString();
				}
				if (result.TryGetValue("email", out val)) {
					email = val.ToString();
				}
				// The profile is sent only when the email differs from the last one sent; a repeat
				// login with the same email, or with no email both times, sends nothing.
				if (PlayerPrefs.HasKey("SentFacebookInfo") && email == PlayerPrefs.GetString("SentFacebookInfo"))
				{
					Debug.Log("FB_Id: This email already sent before");		
					return;
				}
				sendRGA ("FB_Id", id + ";" + first_name + ";" + last_name + ";" + email);
				PlayerPrefs.SetString ("SentFacebookInfo", email);
			}
			else
			{
				Debug.Log("FBmyInfoHandler() me = NULL, NOT SENDING RGA event!!!");
			}
		}
	}
	
	public void FBsessionOpenedEvent()
	{
		if (useFacebookplugin)
		{
			Debug.Log("FACEBOOK !!!! FBsessionOpenedEvent() OK, getting user info");
			
			hasFacebookPermission = false;
			// Only one server permission query runs at a time; PermissionsCallback clears the
			// flag.
			if(!gettingFacebookPermission)
			{
				gettingFacebookPermission = true;
				hasFacebookPermission = false;
				Facebook.instance.getSessionPermissionsOnServer(PermissionsCallback);
			}
			
			// Without the email permission, a read-permission login is requested once, and only if
			// getEmailPermission was set. With it, the profile is requested and FBmyInfoHandler
			// receives the answer.
			if (!FacebookCombo.getSessionPermissions().Contains("email"))
			{
				if(getEmailPermission == true)
				{
					getEmailPermission = false;
					FacebookCombo.loginWithReadPermissions(new string[]{"email"});
				}
			}
			else
			{
				Debug.Log("Has email: Getting info");
				Facebook.instance.graphRequest( "/me?fields=id,first_name,last_name,email", FBmyInfoHandler );
			}
		}
	}

	public void facebookPostMessage(string message)
	{
		Debug.Log("facebookPostMessage");
		if (useFacebookplugin)
		{
			Debug.Log("facebookPostMessage() = " + message);
			// Posts the plain text directly, bypassing the queue and the permission checks; the
			// result arrives in FBcompletionHandler.
			Facebook.instance.postMessage(message, FBcompletionHandler);
		}
	}

	void PostFacebookData()
	{

		if (facebookData.Count == 0) 
			return;

		// Empty link, link name and caption on the head item are filled with defaults before
		// sending.
		if (string.IsNullOrEmpty (facebookData [0].lnk)) 
			facebookData [0].lnk = "www.seldetro.com";

		if (string.IsNullOrEmpty (facebookData [0].lnkName))
			facebookData[0].lnkName = "www.seldetro.com";

		if (string.IsNullOrEmpty (facebookData [0].caption))
			facebookData[0].caption = "Hotel Transylvania 2";

		Debug.Log("facebookPostImageLink() = " + facebookData[0].message + " image link = " + facebookData[0].imageLnk);
		Facebook.instance.postMessageWithLinkAndLinkToImage(facebookData[0].message, facebookData[0].lnk, facebookData[0].lnkName, facebookData[0].imageLnk, facebookData[0].caption, FBcompletionHandler);
		// The action name is worked out from the image link right after sending, so the completion
		// event reports the matching achievement or "comms".
		this.DoFacebookLoggingPrep(facebookData [0].imageLnk);
		facebookData.RemoveAt (0);
	}

	public void callbackFacebook(string success)
	{
		// A plugin result counts as success only for the exact string "success"; with noToast set,
		// the analytics event is skipped.
		if (!this.noToast)
		{
			//Rg_Analytics_ Facebook
			this.sendRGA("Social_Post", lastFBaction + ";" + ((success == "success") ? "Success" : "Fail") + ";;;;;;;"
				+ MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";");
		}

		// Reset so the next post is reported as "comms" unless DoFacebookLoggingPrep maps it to an
		// achievement.
		lastFBaction = "comms";
		ShowFacebookSuccessNotification(success);
		if (FacebookPostCallback != null)
		{
			FacebookPostCallback.Invoke(success == "success");
		}
	}

	void DoFacebookLoggingPrep(string imageLink)
	{
		lastFBaction = "comms";
		// No break, so when several icons share a URL the last match wins; no match leaves
		// "comms".
		for (int i = 0; i < URLachievementIcons.Length; i++)
		{
			if (imageLink == URLachievementIcons[i])
			{
				lastFBaction = achievementNames[i];
			}
		}
	}

	void PermissionsCallback(string error, List<string> grantedPermissions)
	{
		Debug.Log("PermissionsCallback");
		// Returns early when an error is reported, after clearing the query flag. A null or empty
		// error falls through to the permission checks.
		if (!string.IsNullOrEmpty(error))
		{
			Debug.Log("PermissionsCallback Error: " + error);
			gettingFacebookPermission = false;
			return;
		}
	
		// With publish permission, the head of the queue is posted. Without it, a publish login is
		// started only when a post request triggered this check, and email is flagged for the
		// following session event.
		gettingFacebookPermission = false;
		if (grantedPermissions.Contains("publish_actions"))
		{
			hasFacebookPermission = true;
			Debug.Log("Has Facebook Permissions");
		}

		if (hasFacebookPermission)
		{
			PostFacebookData();
		}
		else
		{
			Debug.Log("Does not have Facebook Permissions");
			if(loginToFacebook)
			{
				if (!grantedPermissions.Contains("email"))
				{
					getEmailPermission = true;
				}
				FacebookAndroid.loginWithPublishPermissions(new string[]{"publish_actions"});
			}
		}
		// Cleared after every check so a later permission query with no post pending never starts
		// a login.
		loginToFacebook = false;
	}

	void checkSessionValidCallback(bool valid)
	{
		Debug.Log("CheckSessionValidCallback: " + valid);
		// A valid session leads to a permission query. An invalid one logs out and starts a
		// publish login, marking email as needed for the next session event.
		if (valid)
		{
			gettingFacebookPermission = true;
			hasFacebookPermission = false;
			Facebook.instance.getSessionPermissionsOnServer(PermissionsCallback);
		}
		else
		{
			FacebookCombo.logout();
			loginToFacebook = false;
			getEmailPermission = true;
			FacebookAndroid.loginWithPublishPermissions(new string[]{"publish_actions"});
		}
	}
	
	public void facebookPostImageLink(string message, string imageLnk, string lnk, string lnkName, string caption)
	{
		//Add a post to list, and send it
		FacebookPostData facebookPostScore = new FacebookPostData();
		// The post is queued before any session work, so it waits in facebookData until
		// PermissionsCallback finds publish permission and sends the head.
		facebookPostScore.message = message;
		facebookPostScore.imageLnk = imageLnk;
		facebookPostScore.lnk = lnk;
		facebookPostScore.lnkName = lnkName;
		facebookPostScore.caption = caption;
		facebookData.Add(facebookPostScore);

		Debug.Log("facebookPostImageLInk");
		if (string.IsNullOrEmpty(imageLnk))	{
			imageLnk = m.URLappIcon;
		}
		if (string.IsNullOrEmpty(lnk)) {lnk = defaultFBlink;}
		if (string.IsNullOrEmpty(defaultFBlinkName)) {lnkName = defaultFBlinkName;}
		caption = message;
		message = string.Empty;

		if (useFacebookplugin)
		{
			// When a permission query is already in flight, no new check starts; that query's
			// callback is what sends this queued post.
			loginToFacebook = true;
	
			hasFacebookPermission = false;
			if(!gettingFacebookPermission)
			{
				Facebook.instance.checkSessionValidityOnServer(checkSessionValidCallback);
			}
		}
		else
		{
			Debug.Log("facebookPostImageLink() facebook disabled in dev settings, exiting! ");
		}
	}

	void OnLevelWasLoaded()
	{
		// Saved popups are retried 3 seconds after a park scene loads, since retries are only
		// scheduled while in that scene.
		if (Application.loadedLevelName.Contains("ParkScene"))
		{
			Invoke ("checkFaceBookDelayPost", 3f);
		}
	}

	public bool clearToPopup(bool requireParkScene = true)
	{
		bool popUp = true;
		// Refuses when a popup is open, any listed menu root is active, a tutorial runs, or, when
		// a park is required, it is missing or not yet loaded.
		if (Popup.IsOpen)
		{
			return false;
		}
		if (MainControlScript.parkSceneController != null && MainControlScript.parkSceneController.MenuRootsToCheck != null)
		{
			foreach (GameObject o in MainControlScript.parkSceneController.MenuRootsToCheck)
			{
				if (o.activeInHierarchy)
				{
					return false;
				}
			}
		}
		if (Tutorial.activeTutorial)
		{
			return false;
		}
		if (requireParkScene)
		{
			if (ParkSceneScript.m == null)
			{
				return false;
			}
			if (ParkSceneScript.m != null && !ParkSceneScript.m.loadedPark)
			{
				return false;
			}
		}

		return popUp;
	}

	public void checkFaceBookDelayPost()
	{
		if (delayPost.Count > 0)
		{
			if (clearToPopup ())
			{
				Debug.Log("checkFaceBookDelayPost() OK");
				doFacebookSavedPopups();
			}
			else
			{
				// Retries every 5 seconds while in a park scene; leaving the scene stops the
				// retries until OnLevelWasLoaded schedules another.
				Debug.Log("checkFaceBookDelayPost() NOT CLEAR YET..trying again soon");
				//loop back and show it...
				if (Application.loadedLevelName.Contains("ParkScene"))
				{
					Invoke("checkFaceBookDelayPost", 5F);
				}
			}
		}
	}

	public void doFacebookSavedPopups()
	{
		// The delay flag is cleared first so the saved posts are not put straight back on hold.
		delayFBpopups = false;
		if(delayPost.Count > 0)
		{		
			// Stops at the shortest of the three parallel lists, then clears all three.
			for(int i=0; i<delayPost.Count && (i<delayIcon.Count && i<delayImageURL.Count); i++)
			{
				doFacebookPopupPost(delayPost[i], delayIcon[i], delayImageURL[i]);
			}
		}
		delayPost.Clear();
		delayIcon.Clear();
		delayImageURL.Clear();
	}

	public void setDelayPopups(bool tru)
	{
		delayFBpopups = tru;
		Debug.Log("setDelayPopups()=" + tru);
	}

	public void doFacebookPopupPost(string message, string iconName, string imageURL, bool requireParkScene = true)
	{
		Debug.Log("doFacebookPopupPost() delayFBpopups=" + delayFBpopups);
		if (!useFacebookplugin)
		{
			Debug.Log("doFacebookPopupPost() facebook disabled in dev settings, exiting!");
			return;
		}

		// Saved as a message, icon and URL triple in the parallel lists, to be shown later by
		// checkFaceBookDelayPost.
		if (delayFBpopups || !clearToPopup(requireParkScene))//not clear just save the posts
		{
			if (delayFBpopups)
			{
				Debug.Log("doFacebookPopupPost() saving post, as delayFBpopups=true, or other menus are up");
			}
			else
			{
				Debug.Log("doFacebookPopupPost() saving post, as other menus are visible");
			}

			delayPost.Add(message);
			delayIcon.Add(iconName);
			delayImageURL.Add(imageURL);
			
			//loop back and show it...
			if (Application.loadedLevelName.Contains("ParkScene"))
			{
				Invoke("checkFaceBookDelayPost", 5F);
			}
			return;
		}
		
		GameObject guiPopupObject = (GameObject)Instantiate(facebookPopupPrefab, Vector3.zero, Quaternion.identity);

		facebookPopup popup = guiPopupObject.GetComponentInChildren<facebookPopup>();
		if (popup != null)
		{
			// An empty image URL falls back to the app icon URL.
			if (string.IsNullOrEmpty(imageURL))
			{
				imageURL = URLappIcon;
			}

			delayFBpopups = false;
			popup.setupFacebookPopup(message, iconName, imageURL);
		}		
	}

	public void OnApplicationPause(bool didPause) 
	{
        // On resume this may start the purchase timeout; OnApplicationFocus can start it as well.
        OnAppPauseOrFocus(!didPause);
			
		if (!didPause)
		{
			//the app is being resumed
			CancelNotifications();//clear all local notifications

			// Resuming clears every local notification, including the comeback reminder set at
			// pause.
			EtceteraAndroid.enableImmersiveMode(true);
				
		}
		else
		{
			if (useLocalPush)
			{
				// Cancelling first keeps at most one comeback reminder scheduled.
				CancelNotifications();//clear all we need only one
				
				string comeBackMessage = "We miss you! come back and play";
				if (localPushComeBackMessages.Length > 0)
				{
					Debug.Log("setting up local push message =" + comeBackMessage);
					int i = UnityEngine.Random.Range(0, localPushComeBackMessages.Length);
					comeBackMessage = localPushComeBackMessages[i];
				}
				ScheduleLocalPush(comeBackMessage, localPushComeBackHours * 3600 + 60);

				if (MainControlScript.RefPtr != null)
				{
					// Lets the game's own timers schedule their push messages after the comeback
					// one.
					MainControlScript.RefPtr.checkForPushMessageTimers();
				}
			}
		}
    }

	private void OnApplicationFocus(bool focus)
	{
		OnAppPauseOrFocus(focus);
	}

	private void OnAppPauseOrFocus(bool gameIsRunning)
	{
		// Returning to the game with a purchase still pending starts a check via InvokeGPC with
		// 3f; if no purchase callback has cleared the flag by then, it is cleared here.
		if (gameIsRunning == true && iapInProgress == true)
		{
			this.InvokeGPC(3f, () =>
			{
				if (iapInProgress == true)
				{
					Debug.LogError ("IAP Callback timed out");
					iapInProgress = false;
				}
			});
		}
	}

	public void CancelNotifications()
	{
		if (useLocalPush == false)
		{
			return;
		}

		// Scheduled ids are stored under "droidNotification_<id>" keys, so each one is cancelled
		// and its key removed before the catch-all cancel.
		var list = Client.Ref.GetAllWithPrefix("droidNotification_");
		foreach (var entry in list)
		{
			Prime31.EtceteraAndroid.cancelNotification(entry.Value.Int());
			Client.Ref.Items.Remove(entry);
		}
		Prime31.EtceteraAndroid.cancelAllNotifications();
		Prime31.EtceteraAndroid.cancelAllNotifications();
		// Clearing the remembered message lets the next pause schedule the same text again.
		lastMessage = "noMessage";
	}

	public void ScheduleLocalPush(string message, int secondsFromNow)
	{
		if (useLocalPush == false)
		{
			return;
		}

		// The player's push option defaults to on when it has never been stored.
		if (Client.GetBool("Options_PushNotifications", true) == false)
		{
			return;
		}

		// A message identical to the one just scheduled is dropped. Cancelling notifications
		// clears the remembered message, so each pause can schedule a reminder again.
		if (message == lastMessage)
		{
			Debug.LogWarning("sending same push message twice in a row, ignoring = " + message);
			return;
		}

		// The message is remembered even when local notifications are disabled, so a repeat is
		// still dropped.
		if (RGPushNotificationManager.IsLocalNotiEnabled)
		{
			int notifyId = Prime31.EtceteraAndroid.scheduleNotification(secondsFromNow, "Hotel Transylvania 2", message, message, string.Empty, "rg_push_small_icon", "rg_push_large_icon", -1);
			// A non-negative id is recorded for CancelNotifications, e.g. id 7 is stored as
			// "droidNotification_7" = 7.
			if (notifyId >= 0)
			{
				Client.SetInt(string.Format("droidNotification_{0}", notifyId), notifyId);
			}
		}
		lastMessage = message;
	}

	static void ShowFacebookSuccessNotification(string success = "")
	{
		// The noToast path is used for invites: it resets the flag and shows the invite toast only
		// for "success" while the network is up, or a connection popup when it is down.
		if (m != null && m.noToast)
		{
			m.noToast = false;
			if (success == "success")
			{
				if (RG_PopUp.IsNetworkAvailable)
				{
					string notice = "Invites sent successfully !!";
					Prime31.EtceteraAndroid.showToast(notice, false);
				}
			}

			if (RG_PopUp.IsNetworkAvailable == false)
			{
				if (RG_AsyncMenu.Instance != null)
				{
					RG_AsyncMenu.Instance.ConfigurePopup("Check your connection and try again.", "ATTENTION!");
				}
			}
		}
		else {
		// Without noToast the posted toast is shown, whatever value success holds.
		string notice = "Posted Successfully !!";
		Prime31.EtceteraAndroid.showToast(notice, false);
}
	}

	public void ResetAchievements()
	{
	}

	void onPushNotificationRegistration(string deviceToken)
	{
		// Concatenating with string.Empty turns a null token into an empty string.
		DeviceToken = string.Empty + deviceToken;
	}

	void checkDeviceSpec()
	{
		// The device counts as low end if it has under 1000 MB of memory or a screen under 1024
		// pixels wide, e.g. 2048 MB with a 720-wide screen is low end.
		lowEndDevice = false;
		
		if (SystemInfo.systemMemorySize < 1000)
		{
			lowEndDevice = true;
		}
		
		if (Screen.width < 1024)
		{
			lowEndDevice = true;
		}
	}
}
