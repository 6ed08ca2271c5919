/*
 * Controls one placed building in the park scene. Init uses the saved ConcessionData to work out
 * whether the building is a new purchase, came back from storage, is still under construction or
 * is already finished. After that, Update advances construction each frame, checks whether output
 * is ready, and turns clicks into a collection, a menu or an edit move depending on the park
 * state. RefreshIndicators shows at most one indicator tile above the building, chosen by name,
 * and it is called after most state changes. A placement ends in ConfirmButton, CancelButton or
 * DestroyButton, which adjust inventory counts and remove the object through LayoutScript. Static
 * fields hold state shared by all buildings: a global click switch, two callbacks and a map from
 * building type to one live instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using RGPlugins.Utilities;

public class ConcessionScript : MonoBehaviour
{

	/// <summary>
	/// Each of these constants is the name of a child tile under the indicator "ui" transform.
	/// RefreshIndicators shows a tile only when its name equals the chosen string exactly.
	/// </summary>
	private const string uiNameResourcesReady = "dollar";
	/// <summary>
	/// Format string that takes the building type, so "Kitchen" produces the tile name "craft ready
	/// - Kitchen".
	/// </summary>
	private const string uiNameCraftBuildingAllItemsReady = "craft ready - {0}";
	private const string uiNameMiniGameReady = "joystick";
	private const string uiNameUnderConstruction = "progress bar";
	private const string uiNameConstructionFinished = "check";
	private const string uiNameRewardsDepotFreeItemReady = "box timer";
	private const string uiNameVideo = "video";

	/// <summary>
	/// Saved record for this building. LayoutSetup assigns it, and Init reads it straight away, so
	/// LayoutSetup has to run before Start.
	/// </summary>
	internal ConcessionData concessionData;
	/// <summary>
	/// Update handles input only while both this per-building flag and the static clickable flag
	/// are true.
	/// </summary>
	internal bool thisClickable = true;
	public static bool clickable = true;

	/// <summary>
	/// Raised at the end of OnConstructionFinished, except for buildings restored from storage.
	/// </summary>
	public static Action<ConcessionData> OnConstructionFinishedCallback = null;
	/// <summary>
	/// Raised after every Collect, with the record and the reward list that was queued for display.
	/// </summary>
	public static Action<ConcessionData, List<SerializableSortedStrings>> OnCollectedResources = null;
	/// <summary>
	/// Keyed by the "Building Type" field. Init adds the first instance of each type, and replaces
	/// the stored instance once that object has been destroyed and compares equal to null. Collect
	/// uses the "Cinema" entry to refresh that building's indicator.
	/// </summary>
	public static Dictionary<string,ConcessionScript> buildingsOfEachType = new Dictionary<string, ConcessionScript>();

	internal ViewableItem data { get { return concessionData.data; } }
	/// <summary>
	/// LayoutSetup copies width and height into the decoration's tool data.
	/// </summary>
	public int width = 5;
	public int height = 5;
	/// <summary>
	/// When this is left unassigned in the inspector, SetupIndicators creates an "Indicators"
	/// transform above the building.
	/// </summary>
	public Transform indicatorRoot;
	private Transform uiIndicators;
	private GameObject indicatorCollider;
	/// <summary>
	/// Set when a Clicked state triggered a collection, so the Released state that follows does not
	/// also open a menu. It is cleared on every Released.
	/// </summary>
	internal bool collectedOnLastInput = false;
	/// <summary>
	/// True only when the record's "Generation Frequency in Minutes" field is non-empty. Buildings
	/// without that field never become ready to collect.
	/// </summary>
	internal bool validCollectionBuilding = false;
	public bool readyToCollect { get; protected set; }
	public bool waitingForConstructionFinishConfirm { get; protected set; }
	/// <summary>
	/// True while a new placement has not been confirmed. Update skips construction and collection
	/// checks during this time.
	/// </summary>
	internal bool awaitingPurchaseConfirmation = false;
	/// <summary>
	/// Stays null until UpdateCollectionTimes or SetAsConstructed fills it. CheckReadyToCollect
	/// ignores a null value.
	/// </summary>
	public DateTimeWrapper nextCollectTime;
	public GameObject modelConstructionPrefab;

	private ClickControllerScript ccs;
	internal bool initialPlacementConfirmed = false;
	internal bool canEditPlacement = true;
	GameObject buildFX;
	GameObject constructionModel;
	GameObject finishBuildingFX;
	float finishBuildingFXEndTime = 0;

	private bool inited;

	internal ddCharacter myCharacter;

	void Start()
	{
        Init();
	}

	public void Init()
	{
		// Init runs from Start, CreatedFromInventoryStorage, CancelButton and PlacementFailed, and
		// this flag lets only the first call do any work. The call nested inside
		// CreatedFromInventoryStorage therefore returns at once.
		if (inited)
			return;

		inited = true;

		ccs = GetComponent<ClickControllerScript>();
		ccs.dragPlane = MainControlScript.Instance.CameraDragPlane.collider;
		gameObject.layer = LayerMask.NameToLayer("Obstacles");

		readyToCollect = false;
		// An empty frequency field marks a building that produces nothing to collect.
		validCollectionBuilding = !string.IsNullOrEmpty(concessionData.data["Generation Frequency in Minutes"]);
		canEditPlacement = !data["Uneditable"].Bool();

		// Registers this building for its type, or takes over a slot whose previous building has
		// been destroyed.
		if (!buildingsOfEachType.ContainsKey (data ["Building Type"])) {
			buildingsOfEachType.Add (data ["Building Type"], this);
		} else if (buildingsOfEachType [data ["Building Type"]] == null) {
			buildingsOfEachType [data ["Building Type"]] = this;
		}

        // Treats the object as placed from storage when LoadingScreenScript.m is not set and at
        // least one stored unit of the item exists. That path sets up the record as already
        // finished at level 1.
        if (!LoadingScreenScript.m && Inventory.GetItemStoredQuantity(data.ID) > 0)
        {
            CreatedFromInventoryStorage();
        }

		// A fresh purchase that did not come from storage starts out under construction.
		if (!createdFromInventoryStorage && LayoutScript.Ref.IsPurchase(gameObject))
			concessionData.underConstruction = true;

		SetupIndicators ();

		ViewableItem generalSettings = ToolHelper.generalSettings;

		// The configured starting building, at level 0 and not yet owned, is finished immediately
		// with no purchase step.
		if (concessionData.level <= 0 && concessionData.toolId == generalSettings["Starting Building"]
		    && Inventory.GetItemQuantity(concessionData.toolId) <= 0)
		{
			concessionData.level = 1;
			concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow);
			concessionData.underConstruction = false;
			OnConstructionFinished();
		}
		else if (concessionData.level > 0)
		{
			// Restored building: it is either finished on the spot or resumes its construction
			// timer.
			if (!concessionData.underConstruction)
			{
				// A storage placement goes through OnConstructionFinished so that the inventory
				// gains its unit back, and its purchase is confirmed straight away.
				if (createdFromInventoryStorage)
				{
					OnConstructionFinished();
					LayoutScript.Ref.ConfirmDecorationPurchase();
				}
				else
					SetAsConstructed();
			}
			else
			{
				// A building still under construction keeps its saved finish time, so the timer
				// carries on from where it was.
				awaitingPurchaseConfirmation = false;
				BeginConstruction();
			}
		}
		else
		{
			// New purchase: level 0 becomes level 1. The object waits for ConfirmButton, which
			// recalculates the finish time from the moment of confirmation.
			concessionData.level = 1;
            concessionData.level = 1;
			awaitingPurchaseConfirmation = true;
			// Provisional finish time equal to now plus "Minutes to Complete". For example, a
			// value of 30 gives now plus 30 minutes.
			concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(data["Minutes to Complete"].Float()));
			// Puts the new object into move mode, so the player can position it before confirming.
			LayoutScript.Ref.moveObject(gameObject);
			
			LayoutScript.Ref.ConfirmDecorationPurchase();
			LayoutScript.Ref.consideringPurchase = LayoutScript.Ref.getDecoration(gameObject);

			// If the item has redeemable units, one is used up by this placement. DestroyButton
			// gives it back only when wasRedeemPurchase is set.
			int invRedeemable = Inventory.GetItemRedeemableQuantity (data.ID);
			if (invRedeemable > 0) {
				if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase)
					Debug.Log (string.Format ("{0}\t[ConcessionScript.Start] Consume redeemable item. Old Count {1} new count {2}, "
					                         + "createdFromInventoryStorage = {3}\n{4}"
					                         , Time.realtimeSinceStartup
					                         , invRedeemable
					                         , invRedeemable - 1
					                         , createdFromInventoryStorage
					                         , data)
					           , this);
				--invRedeemable;
				Inventory.SetItemRedeemableQuantity (data.ID, invRedeemable);
				didAdjustInventoryRedeemQuantity = true;
			}

			MainControlScript.Save();
		}
		RefreshIndicators();

		// Any inventory change refreshes the indicators, because crafting readiness depends on
		// inventory counts. OnDestroy removes this handler.
		Inventory.OnItemQuantityChanged += OnItemQuantityChanged;

		collectedAsGuest = false;

        // Visiting another player's scene when the friend manager does not allow collecting: the
        // building is marked as already collected, so CheckReadyToCollect keeps its indicator
        // hidden.
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene && Plugins.currentFriendManager != null
		    && !Plugins.currentFriendManager.CanCollect())
			collectedAsGuest = true;
	}

	void OnDestroy()
	{
		Inventory.OnItemQuantityChanged -= OnItemQuantityChanged;
	}

	/// <summary>
	/// Each call instantiates a new indicator prefab, so it depends on Init's guard to run only
	/// once per building.
	/// </summary>
	void SetupIndicators()
	{
		if (indicatorRoot == null)
		{
			// Places the indicator root one unit above the top of the bounds of the renderer with
			// the largest mesh, directly over the building's pivot.
			var renderer = GameUtil.FindRendererWithLargestMesh(gameObject, true);
			var bounds = renderer.bounds;
			indicatorRoot = new GameObject("Indicators").transform;
			indicatorRoot.parent = transform;
			Vector3 newVec = transform.position;
			newVec.y = bounds.max.y + 1;
			indicatorRoot.position = newVec;
		}

		GameObject uiObj = GameObject.Instantiate(MainControlScript.parkSceneController.prefabBuildingIndicators,
		                                          indicatorRoot.transform.position,
		                                          Quaternion.identity) as GameObject;
		uiObj.transform.parent = indicatorRoot;
		uiIndicators = uiObj.transform.FindChild("ui");
		indicatorCollider = uiIndicators.FindChild("_Collision").gameObject;

		// Adds the indicator's collision object to the click controller's tertiary colliders.
		// RefreshIndicators switches that object on and off.
		ccs.tertiaryCollider.Add(indicatorCollider.collider);
	}

	void OnItemQuantityChanged(string id, int amount)
	{
		RefreshIndicators();
	}

	/// <summary>
	/// A non-null argument forces that tile name. Otherwise one name is chosen from the current
	/// state. When several checks match, the later assignment wins.
	/// </summary>
	public void RefreshIndicators(string UiToShow = null)
	{
		string uiToShow = string.Empty;
		bool animateIndicators = true;
		if (UiToShow == null)
		{
			// Covers both active construction and a placement that has not been confirmed yet.
			// Before confirmation, no tile is chosen.
			if (concessionData.underConstruction || !initialPlacementConfirmed)
			{
				// Construction has finished and is waiting for a tap. The check tile appears only
				// in the player's own scene.
				if (waitingForConstructionFinishConfirm)
				{
					if (RG_AsyncMenu.Instance != null && RG_AsyncMenu.Instance.IsOwnScene)
						uiToShow = uiNameConstructionFinished;
				}
				else if (initialPlacementConfirmed)
				{
					// The progress bar does not animate. Its timer receives the total duration in
					// seconds, so 5 minutes becomes 300.
					animateIndicators = false;
					uiToShow = uiNameUnderConstruction;
					Transform uiUnderConstruction = uiIndicators.FindChild(uiNameUnderConstruction);
					if (uiUnderConstruction)
					{
						TimerBarScript timerBar = uiUnderConstruction.GetComponent<TimerBarScript>();
						timerBar.SetupTimer(concessionData.constructionFinishTime, data["Minutes to Complete"].Float() * 60);
					}
				}
			}
			else if (validCollectionBuilding)
			{
				// Collection readiness selects the dollar tile first. The type-specific checks
				// below can then replace it.
				if (readyToCollect)
					uiToShow = uiNameResourcesReady;

				// No case matches "Standard" and "Character" buildings or unlisted types, so the
				// dollar tile choice stands for them.
				var buldingType = concessionData.data["Building Type"];
				switch (buldingType)
				{
					case "Standard":
					case "Character":
						break;
					case "Kitchen":
					case "Potions":
                    case "Water Vehicles":
                    case "Land Vehicles":
                    case "Duck Call Factory":
                    case "Gunsmith":
						// For crafting buildings, an item counts as ready when it is not on a
						// timer, none is held in inventory, and every unlock entry has Available
						// at least equal to Total. An empty unlock list also passes, because All
						// returns true on an empty sequence.
						var items = CraftingMenu.GetItems(concessionData.data["Building Type"]);
						foreach (ViewableItem item in items)
						{
							CraftItem craftItem = MainControlScript.Instance.craftItems.FirstOrDefault(a => a.ID == item.ID);
							if (craftItem != null && craftItem.onTimer)
								continue;

							var inInv = Inventory.GetItemQuantity(item.ID);
							var hasMore = inInv > 0;
							if (!hasMore)
							{
								var unlockList = UnlockItemHelper.GetUnlockData(item.ID);
								if (unlockList != null)
								{
									if (unlockList.All(entry => entry["Available"].Int() >= entry["Total"].Int()))
										uiToShow = string.Format(uiNameCraftBuildingAllItemsReady, buldingType);
								}
							}
						}
						break;

					case "Duck Hunting":
					case "Varmint Hunting":
					case "Spin Game":
						// Uses the mini-game group entry whose "Mini Game Type" equals this
						// building type. Its ID forms the save key for the next play time.
						ViewableItem miniGame = GenericEditor.GetGroup("Group_MiniGames")
						.FirstOrDefault(entry => entry["Mini Game Type"] == buldingType);

						bool show = true;
						if (Client.HasKey(string.Format("MiniGame_NextPlayTime_{0}", miniGame.ID)))
						{
							// The saved value holds DateTime ticks as text. While that time is
							// still in the future, the joystick tile stays hidden.
							var lastTime = new DateTime(Int64.Parse(Client.GetString(string.Format("MiniGame_NextPlayTime_{0}", miniGame.ID))));
							if (InternetChecker.dateTimeNow < lastTime)
								show = false;
						}

						if (show)
							uiToShow = uiNameMiniGameReady;
						break;

					case "Rewards Depot":
						var allBoxes = GenericEditor.GetGroup("Group_RewardsBoxes");

						// Only the first box that can be opened now and costs nothing selects the
						// tile. The inner break leaves only the box loop.
						foreach (ViewableItem box in allBoxes)
						{
							bool boxShow = true;
							string key = string.Format("RewardsBoxNextCanOpenTime_{0}", box.ID);
							if (Client.HasKey(key))
							{
								var currentTime = InternetChecker.dateTimeNow;
								var lastTime = new DateTime(Int64.Parse(Client.GetString(key)));
								if (lastTime > currentTime)
									boxShow = false;
							}
							
							if (boxShow && ToolHelper.GetItemCost(box, 1) <= 0)
							{
								uiToShow = uiNameRewardsDepotFreeItemReady;
								break;
							}
						}
						break;

					case "Cinema":
						// Cinema chooses between the video tile and an empty name, so a ready
						// dollar tile is replaced on this building type.
						uiToShow = (AdsManager.IsDeviceCapableToShowAds () 
						           && AdsManager.cinemaAdsEnabled
						           && RGMainMenuAdSDK.isVideoAdAvail) ? uiNameVideo : string.Empty;
						break;
				}
			}

		}
		else
			uiToShow = UiToShow;

		// The parent's animation plays unless the progress bar was chosen above.
		uiIndicators.parent.animation.enabled = animateIndicators;
		bool hasUI = false;

		foreach (Transform uiTile in uiIndicators)
		{
			// A name that matches no child leaves every tile inactive.
			var show = uiTile.name == uiToShow;
			uiTile.gameObject.SetActive(show);
			if (show)
				hasUI = true;
		}
		
		// The indicator collider is enabled only while some tile is visible.
		indicatorCollider.SetActive(hasUI);
	}

	/// <summary>
	/// Ready state is only ever set to true here, apart from the guest case. Collect clears it in
	/// the player's own scene. In both branches, the indicators refresh only when the value
	/// changes.
	/// </summary>
	void CheckReadyToCollect()
	{
		if(validCollectionBuilding)
		{
            // When visiting, readiness follows whether the guest may still collect, not the timer.
            // Disallowed buildings also hide the whole indicator root.
            if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
			{
				if (collectedAsGuest || (Plugins.currentFriendManager != null && !Plugins.currentFriendManager.CanCollect()))
				{
					if (readyToCollect)
					{
						readyToCollect = false;
						RefreshIndicators();
						uiIndicators.gameObject.SetActive(false);
						indicatorRoot.gameObject.SetActive(false);
					}
				}
				else if (!readyToCollect) // Check to see if there are resources to collect
				{
					uiIndicators.gameObject.SetActive(true);
					indicatorRoot.gameObject.SetActive(true);
					readyToCollect = true;
					RefreshIndicators();
				}
			}
			else if (nextCollectTime != null && InternetChecker.dateTimeNow > nextCollectTime) // Check to see if there are resources to collect
			{
				if (!readyToCollect)
				{
					readyToCollect = true;
					RefreshIndicators();
				}
			}
		}
	}

	/// <summary>
	/// Binds this object to the saved record whose uniqueId matches the decoration, and makes the
	/// record point back at this script.
	/// </summary>
	public void LayoutSetup(Decoration decor)
	{
		concessionData = null;

		// find my concessionData
		if (!string.IsNullOrEmpty(decor.uniqueId))
		{
			foreach (ConcessionData cdata in MainControlScript.Instance.concessionDatas)
			{
				if (cdata.uniqueId == decor.uniqueId)
				{
					concessionData = cdata;
					concessionData.sceneObject = this;
					break;
				}
			}
		}

		// create on if not found
		if (concessionData == null)
		{
			// No match was found, so a new record is created and saved straight away.
			concessionData = ConcessionData.newConcessionData(decor.uniqueId, decor.toolId, this);
			MainControlScript.Save();
		}

		decor.toolData.width = width;
		decor.toolData.height = height;
	}

	bool collectedAsGuest = false;
	FriendCollectionManager friendCollectManager;
	/// <summary>
	/// Gives the rewards, shows them, reports a metric, restarts the generation timer and updates
	/// the indicators. It also refreshes the cinema building and may preload videos.
	/// </summary>
	public void Collect()
	{
		List<SerializableSortedStrings> reward = new List<SerializableSortedStrings>();
        if (RG_AsyncMenu.Instance != null && RG_AsyncMenu.Instance.IsOwnScene)
        {
			// In the player's own scene, the rewards come from the building's data.
			reward = Rewards.GiveRewards(data, true, true);
        }
        else
        {
            // In another player's scene, the reward is one currency entry of the configured
            // amount: soft currency when the configured type is 0 or less, otherwise hard
            // currency.
            var rewardType = Plugins.m.friends_city_reward_type <= 0
                ? MainControlScript.CurrencyTypes.SoftCurrency
                : MainControlScript.CurrencyTypes.HardCurrency;
            reward.Add(new SerializableSortedStrings(
                "Display Name", ToolHelper.GetCurrencyName(Plugins.m.friends_city_reward_amount, rewardType),
                "Amount", Plugins.m.friends_city_reward_amount.ToString(),
				"Icon", rewardType == MainControlScript.CurrencyTypes.SoftCurrency ? "icon-coins" : "icon-keys",
				"Icon Path", "Icons/Items/",
                "metricType", rewardType == MainControlScript.CurrencyTypes.SoftCurrency ? "SoftCurrency" : "HardCurrency"));

            // The friend amount is added to a static running total on FriendCollectionManager, and
            // the reward type is overwritten each time.
            FriendCollectionManager.AmountToReward += Plugins.m.friends_city_reward_amount;
            FriendCollectionManager.RewardType = rewardType;

            if (Plugins.currentFriendManager != null)
                Plugins.currentFriendManager.Collect();
        }

		SplashDooberScript.QueueSplashDoobers(reward, gameObject);

		// Picks the first reward that is not hard currency, soft currency or XP. The metric uses
		// it as the resource that was collected.
		var splashRes = reward.FirstOrDefault(entry => 
		                                  {
		                                      if (entry["metricType"] == "HardCurrency"
		                                          || entry["metricType"] == "SoftCurrency"
		                                          || entry["metricType"] == "XP")
		                                          return false;
		                                      return true;
		                                  });

		MainControlScript.CurrencyTypes currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
		// Hard currency takes priority over soft currency. The lambda records which of the two was
		// found in currencyType. When neither exists, the metric receives "-1" for type, amount
		// and balance.
		var currencyReward = reward.FirstOrDefault(entry => 
		                                           {
		                                               if (entry["metricType"] == "HardCurrency")
		                                               {
		                                                   currencyType = MainControlScript.CurrencyTypes.HardCurrency;
		                                                   return true;
		                                               }
		                                               return false;
		                                           });
		if (currencyReward == null)
			currencyReward = reward.FirstOrDefault (entry => 
			{
				if (entry["metricType"] == "SoftCurrency")
				{
					currencyType = MainControlScript.CurrencyTypes.SoftCurrency;
					return true;
				}
				return false;
			});

		// The detail string has eleven semicolon-separated fields. Fields without data stay empty,
		// and the last field is the literal "Source".
		Plugins.m.sendStoreRGA("Building_Reg_Reward",
		                       string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}", 
		                                     data["Display Name"],
		                                     data["Display Name"],
		                                     splashRes != null ? splashRes["Display Name"] : string.Empty,
		                                     splashRes != null ? splashRes["Amount"] : string.Empty,
		                                     string.Empty,
		                                     string.Empty,
		                                     string.Empty,
		                                     data["XP Reward"],
		                                     MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP), 
		                                     MainControlScript.Instance.PlayerLevel,
		                                     "Source"),
		                       currencyReward != null ? ((int)currencyType).ToString() : "-1",
		                       currencyReward != null ? currencyReward["Amount"] : "-1",
		                       currencyReward != null ? MainControlScript.Instance.GetCurrency(currencyType).ToString() : "-1");

		UpdateCollectionTimes();

		MainControlScript.Save();

        // During a visit, readiness is left set here. CheckReadyToCollect clears it on the next
        // frame, because collectedAsGuest is then true.
        if (RG_AsyncMenu.Instance == null || RG_AsyncMenu.Instance.IsOwnScene)
			readyToCollect = false;

		RefreshIndicators();

		if (OnCollectedResources != null)
			OnCollectedResources(concessionData, reward);

		ConcessionScript cinemaScript = null;
		// The cinema building's tile depends on ad availability, so that building refreshes after
		// every collection. The script check skips a building that has been destroyed.
		if (buildingsOfEachType.TryGetValue ("Cinema", out cinemaScript)) {
			if (cinemaScript) {
				cinemaScript.RefreshIndicators ();
			}
		}

		// When cinema ads are enabled but no video is ready, a new video preload is requested.
		if (AdsManager.IsDeviceCapableToShowAds()
		   && AdsManager.cinemaAdsEnabled
		   && !RGMainMenuAdSDK.isVideoAdAvail
		    && FyberManager.Instance != null
		   ) {
			RGPluginsLogs.Log ("Refreshing Preload Videos");
			FyberManager.Instance.PreloadVideos ();
		}
	}

	/// <summary>
	/// Records the current time as the last collection and sets the next one to now plus the
	/// generation frequency. For example, 60 gives now plus one hour, and the quick-timer cheat
	/// uses 0.06 minutes, which is 3.6 seconds.
	/// </summary>
	private void UpdateCollectionTimes()
	{
		concessionData.lastCollectTime = InternetChecker.dateTimeNow;
		float cacheTime = data["Generation Frequency in Minutes"].Float();
		if (CheatsUI.m && CheatsUI.m.quickTimers)
			cacheTime = 0.06f;

		// Reuses the existing wrapper when there is one, so only its time changes.
		if (nextCollectTime == null)
			nextCollectTime = new DateTimeWrapper();

		nextCollectTime.time = InternetChecker.dateTimeNow.AddMinutes(cacheTime);
	}

	/// <summary>
	/// Replaces any earlier finish effect at the building's position. Each effect is destroyed
	/// after 5 seconds.
	/// </summary>
	public void MakeFinishBuildingFX()
	{
		if (finishBuildingFX)
			Destroy(finishBuildingFX);

		finishBuildingFX = Instantiate(MainControlScript.parkSceneController.CollectFX) as GameObject;
		finishBuildingFX.transform.position = transform.position;
		Destroy(finishBuildingFX, 5);
	}

	void Update()
	{
		// Construction and collection checks run only on a confirmed building at level 1 or
		// higher.
		if (concessionData.level > 0 && !awaitingPurchaseConfirmation)
		{
			if (concessionData.underConstruction)
			{
				// When the finish time passes, the building switches once to waiting for a
				// confirming tap and drops the build effect. The tap is handled later in the
				// Normal state.
				if(!waitingForConstructionFinishConfirm && InternetChecker.dateTimeNow > concessionData.constructionFinishTime)
				{
					waitingForConstructionFinishConfirm = true;
					if (buildFX)
						Destroy (buildFX);
					RefreshIndicators ();
				}
			}
			else
				CheckReadyToCollect();
		}

		// Input is handled only when both click flags allow it. At the end, the controller state
		// returns to Idle, so each click is processed once.
		if (clickable && thisClickable)
		{		
			if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Edit)
			{
				if (canEditPlacement)
				{
					ccs.check = true;

					// The building currently being edited follows the drag plane. When it is
					// released, LayoutScript checks the move.
					if (MainControlScript.parkSceneController.CurrentEditObject == gameObject)
					{
						ccs.dragPlane = MainControlScript.Instance.CameraDragPlane.collider;
						if (ccs.state == ClickControllerScript.ClickStates.Released || ccs.state == ClickControllerScript.ClickStates.ReleasedOff)
							LayoutScript.Ref.checkObjectMove(gameObject);
					}
					else if (MainControlScript.parkSceneController.CurrentEditObject == null 
					         || !LayoutScript.Ref.IsPurchase(MainControlScript.parkSceneController.CurrentEditObject))
					{
						ccs.dragPlane = null;
						if (ccs.state == ClickControllerScript.ClickStates.Released)
							MainControlScript.parkSceneController.SelectEditObject(gameObject);
					}
				}
			}

				#region CONCESSIONMENU

			else if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Normal)
			{
				ccs.dragPlane = null;
				ccs.check = true;

				// The Clicked state collects. The menus wait for the Released state that follows.
				if (ccs.state == ClickControllerScript.ClickStates.Clicked)
				{
					if (!waitingForConstructionFinishConfirm && readyToCollect && !concessionData.underConstruction)
					{
						Collect();
						collectedOnLastInput = true;
					}
				}
				else if (ccs.state == ClickControllerScript.ClickStates.Released)
				{
					// The first release after construction ends completes the build, gives its
					// rewards and plays the finish effect.
					if (waitingForConstructionFinishConfirm)
					{
						waitingForConstructionFinishConfirm = false;
						OnConstructionFinished();
						MakeFinishBuildingFX();
						return;
					}
					if (!collectedOnLastInput)
					{
						// Click on building indicators
						if (concessionData.underConstruction)
						{
							// Tapping a building under construction opens BUgMenu with its record.
							MainControlScript.parkSceneController.BUgMenu.OpenMenu(concessionData);
						}
						else
						{
							var buldingType = data["Building Type"];
							switch (buldingType)
							{
								case "Character":
								case "Standard":
									MainControlScript.parkSceneController.ConcessionMenu.OpenMenu(concessionData);
									break;
								
								case "Duck Hunting":
								case "Varmint Hunting":
								case "Spin Game":
									var miniGames = GenericEditor.GetGroup("Group_MiniGames");
									if (miniGames != null)
									{
										// Opens the menu for the mini-game whose "Mini Game Type"
										// matches this building type, when such an entry exists.
										var miniGame = miniGames.FirstOrDefault(a => a["Mini Game Type"] == data["Building Type"]);
										if (miniGame)
											LoadMiniGameMenu.Ref.OpenMenu(miniGame);
									}
									break;
								
								case "Rewards Depot":
									DepotBuildingMenu.Ref.OpenMenu();
									Plugins.m.sendRGA("Gift_Shop", "Tapped;;;;;;;0;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP)
									                  + ";" + MainControlScript.Instance.PlayerLevel + ";");
									break;
									// Plays a rewarded video when ads are possible and the video
									// tile is showing, and hides that tile. Without internet, it
									// shows the connection-required message instead.
									case "Cinema":
									Debug.Log(AdsManager.cinemaAdsEnabled + " if "+ RGMainMenuAdSDK.isVideoAdAvail);
									var videoAdShown = false;
									if(AdsManager.IsDeviceCapableToShowAds () 
										&& AdsManager.cinemaAdsEnabled
										&& RGMainMenuAdSDK.isVideoAdAvail)
									{
									Debug.Log("show video ad.........");
										foreach (Transform uiTile in uiIndicators)
										{
											if (uiTile.name == uiNameVideo && uiTile.gameObject.activeSelf)
											{	
												videoAdShown = true;
												if(!InternetChecker.m.hasInternet)
													MainMenu.Ref.DisplayInternetConnectionRequired ();
												else
												{
													AdsManager.SetFyberToastNotification (true);
													RGAdWaterfall.RGAdMediationManager.ShowVideoRewardAd (AdsManager.MAIN_MENU_VIDEO_REWARD,RGMainMenuAdSDK.onExtAdSuccessEvent);
												}
												uiTile.gameObject.SetActive (false);
											}
										}
									}
									// When no video was shown, a Yes/No popup appears instead. Yes
									// opens the configured video URL when one is set.
									if (!AdsManager.cinemaAdsEnabled || !RGMainMenuAdSDK.isVideoAdAvail || !videoAdShown)
								{
										MessagePopupMenu.Ref.OpenMenu ("The HT Cinema", "\nWould you like to view the Hotel Transylvania 2 film trailer?", false, (string option) => 
										                                        {
											if (option == "Yes") {
												Debug.Log ("user clicked on CinemaBuilding, showing HT movie AD");
												if(!string.IsNullOrEmpty(Plugins.m.HTvideoAdURL))
													Application.OpenURL(Plugins.m.HTvideoAdURL);
												else
												{
													Debug.LogWarning("Plugins.m.HTvideoAdURL is NULL");
                                                }
											}
										}, "Yes", "No");
								}
									break;
								// Other types, such as the crafting buildings, open the crafting
								// menu. A linked character that is not yet unlocked blocks access
								// with a message.
								default:
									if (myCharacter && !myCharacter.unlocked)
									{
										MessagePopupMenu.Ref.OpenMenu(data["Display Name"],
										                              string.Format("You need to unlock {0} character before accessing {1}", 
										                                            myCharacter.data["Display Name"],
										                                            data["Display Name"]),
										                              false, null);
									}
									else
										CraftingMenu.Ref.OpenMenu(data.Properties);
									break;
							}
						}
					}

					collectedOnLastInput = false;
				}
			}
			#endregion


			else if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Visit)
			{
				ccs.dragPlane = null;
				ccs.check = true;

				if (ccs.state == ClickControllerScript.ClickStates.Clicked)
				{
					// Click on building indicators
					if (!waitingForConstructionFinishConfirm && readyToCollect && !concessionData.underConstruction
					    && Plugins.currentFriendManager != null && Plugins.currentFriendManager.CanCollect())
					{
						Collect();
						collectedAsGuest = true;
						collectedOnLastInput = true;
					}
				}
				else if (ccs.state == ClickControllerScript.ClickStates.Released)
				{
					collectedOnLastInput = false;
				}
			}
			else
			{
				// In any other park state, the controller stops checking this building for clicks.
				ccs.dragPlane = null;
				ccs.check = false;
			}

			ccs.state = ClickControllerScript.ClickStates.Idle;
		}
	}

	/// <summary>
	/// Set only by CreatedFromInventoryStorage. It skips the currency refund and purchase metrics,
	/// and it makes DestroyButton return a redeemable unit.
	/// </summary>
	private bool wasRedeemPurchase = false;
    private bool createdFromInventoryStorage = false;
    private bool didAdjustInventoryQuantity = false;
    private bool didAdjustInventoryRedeemQuantity = false;
    /// <summary>
    /// Prepares a storage placement as a finished level-1 building that still waits for
    /// confirmation. It uses up one redeemable unit and one stored unit before Init continues.
    /// </summary>
    void CreatedFromInventoryStorage()
    {
        createdFromInventoryStorage = true;
		awaitingPurchaseConfirmation = true;
		concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow);
		wasRedeemPurchase = true;
		concessionData.underConstruction = false;
        concessionData.level = 1;

		int oldRedeemQuantity = Inventory.GetItemRedeemableQuantity(data.ID);

		// decrement one unit of the item's redeemable quantity
		Inventory.IncrementItemRedeemableQuantity(data.ID, -1);
		didAdjustInventoryRedeemQuantity = true;
        // decrement one unit of the item's stored quantity
        Inventory.IncrementItemStoredQuantity(data.ID, -1);

		if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase)
			Debug.Log (string.Format ("{0}\t[ConcessionScript.CreatedFromInventoryStorage] oldRedeemQuantity = {1}, "
			                         + "newRedeemQuantity = {2}, "
			                         , Time.realtimeSinceStartup
			                         , oldRedeemQuantity
			                         , Inventory.GetItemRedeemableQuantity(data.ID)
			                         )
			           , this);

        Init();
    }

    /// <summary>
    /// Removes the record and the object, together with any spawned character, without changing
    /// inventory counts.
    /// </summary>
    void PlaceInStorage()
    {
        if (buildFX)
            Destroy(buildFX);

        MainControlScript.Instance.concessionDatas.Remove(concessionData);

        LayoutScript.Ref.destroyObject(gameObject);

        if (myCharacter != null)
            myCharacter.Destroy();
    }

	/// <summary>
	/// For a normal new placement, the finish time is restarted from the moment of confirmation and
	/// construction begins. Storage placements skip this, because Init already finished them.
	/// </summary>
	public void ConfirmButton()
	{
        if (awaitingPurchaseConfirmation && !createdFromInventoryStorage)
        {
            concessionData.constructionFinishTime = new DateTimeWrapper(InternetChecker.dateTimeNow.AddMinutes(data["Minutes to Complete"].Float()));
            Sound.Play(Sounds.Purchase);
            BeginConstruction();

            if (!wasRedeemPurchase)
            {
                string type = "Building";
				if (!string.IsNullOrEmpty (data ["Character"])) {
					type = "Character";
				}
					
                int price = ToolHelper.GetItemCost(data, 1);
                MainControlScript.CurrencyTypes currency = ToolHelper.GetCurrencyType(data);
                int currentBalance = 0;

				// When the park scene has a purchase-price event currency ID, the reported balance
				// is read from that currency instead of the item's usual one.
				if (string.IsNullOrEmpty (MainControlScript.parkSceneController.PurchasePriceEventCurrencyID)) {
					currentBalance = MainControlScript.Instance.GetCurrency(currency);
				} else {
					currentBalance = MainControlScript.Instance.GetCurrency(MainControlScript.parkSceneController.PurchasePriceEventCurrencyID);
				}

				// For one specific character building, matched by its display name, the starter
				// pack button is hidden and its tween repeat is switched off.
				if (type == "Character")
				if (data ["Display Name"] == "The HT Stage")
				if (MainControlScript.parkSceneController != null)
				if (MainControlScript.parkSceneController.StarterPackAnimButton != null) {
					MainControlScript.parkSceneController.StarterPackAnimButton.SetActive (false);
					MainControlScript.parkSceneController.bTweenRepeate = false;
				}
                
                if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase)
						Debug.Log (string.Format ("{0}\t[ConcessionScript.ConfirmButton] log Buy_VI; awaitingPurchaseConfirmation && !wasRedeemPurchase {1}"
						                         , Time.realtimeSinceStartup
						                         , data != null ? data.ToString () : "null")
						          , this);
				
				// Items without an event currency send a store metric with price and balance.
				// Event items send an event-store metric with their event currency cost.
				if (string.IsNullOrEmpty (data["Event Currency"])) {
					Plugins.m.sendStoreRGA ("Buy_VI", type + ";" + data ["Display Name"] + ";;;;;;0;" + MainControlScript.Instance.GetCurrency (MainControlScript.CurrencyTypes.XP)
					                       + ";" + MainControlScript.Instance.PlayerLevel + ";Sink",
						((int)currency).ToString (), price.ToString (), currentBalance.ToString ());
				} else {
					Plugins.m.LogMetricGPC2("Event_Store", EventManager.m.GetEventFromCurrency(data["Event Currency"]).data["Display Name"], data["Display Name"]
					, null, null, null, null, null, null, MainControlScript.Instance.PlayerXP.ToString(), MainControlScript.Instance.PlayerLevel.ToString()
					, "Sink", MainControlScript.CurrencyTypes.EventCurrency, data ["Event Currency Cost"].Int (), data["Event Currency"]);
				}
            }
        }

		// These steps run for every call, even when no purchase was waiting.
		awaitingPurchaseConfirmation = false;
		Decoration newDecoration = LayoutScript.Ref.getDecoration(gameObject);
		LayoutScript.Ref.cleanUpPaths(newDecoration);
	}
	
	/// <summary>
	/// Does nothing unless a placement is still waiting for confirmation. For a normal purchase, it
	/// refunds one unit's cost in the item's currency or event currency, then removes the building.
	/// </summary>
	public void CancelButton()
	{
        Init();
        if (awaitingPurchaseConfirmation)
        {
			if (!wasRedeemPurchase) {
				var type = ToolHelper.GetCurrencyType (data);
				if (type != MainControlScript.CurrencyTypes.EventCurrency) {
					MainControlScript.Instance.AdjustCurrency (ToolHelper.GetItemCost (data, 1),
					                                          type);
				} else {
					MainControlScript.Instance.AdjustCurrency (ToolHelper.GetItemCost (data, 1),
					                                          data["Event Currency"]);
				}
			}
			DestroyButton ();
        }
	}

    /// <summary>
    /// When a placement is waiting, CancelButton already calls DestroyButton, and the destroying
    /// flag turns the second call into a no-op.
    /// </summary>
    void PlacementFailed()
    {
        Init();
        CancelButton();
        DestroyButton();
    }

    /// <summary>
    /// Removes one owned unit along with the record, the object and any character.
    /// </summary>
    void SoldItem()
    {
        Inventory.IncrementItemQuantity(data.ID, -1);

        if (buildFX)
            Destroy(buildFX);

        MainControlScript.Instance.concessionDatas.Remove(concessionData);
        LayoutScript.Ref.destroyObject(gameObject);

        if (myCharacter != null)
            myCharacter.Destroy();
    }

	/// <summary>
	/// Makes DestroyButton run only once per object.
	/// </summary>
	private bool destroying;
	/// <summary>
	/// Takes one unit off the inventory count, returns any redeemable or stored unit this placement
	/// used up, then removes the record, the object and any spawned character.
	/// </summary>
	public void DestroyButton()
	{
		if (destroying)
			return;

		destroying = true;

		int oldInvQuantity = Inventory.GetItemQuantity(data.ID);

		// decrement one unit of inventory
		Inventory.IncrementItemQuantity(data.ID, -1);

		if (wasRedeemPurchase)
		{
			Inventory.IncrementItemRedeemableQuantity(data.ID, 1);
		}

        if (createdFromInventoryStorage)
        {
            // return one unit to the item's stored quantity
            Inventory.IncrementItemStoredQuantity(data.ID, 1);
        }

		if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase)
			Debug.Log (string.Format ("{0}\t[ConcessionScript.DestroyButton] oldInvQuantity = {1}, "
			                         + "new quantity = {2}, "
			                         + "wasRedeemPurchase = {3}, "
			                         + "createdFromInventoryStorage = {4}"
			                         , Time.realtimeSinceStartup
			                         , oldInvQuantity
			                         , Inventory.GetItemQuantity(data.ID)
			                         , wasRedeemPurchase
			                         , createdFromInventoryStorage
			                         )
			           , this);
		if (buildFX)
			Destroy(buildFX);

		MainControlScript.Instance.concessionDatas.Remove(concessionData);
		LayoutScript.Ref.destroyObject(gameObject);

		if (myCharacter != null)
			myCharacter.Destroy();
    }

    /// <summary>
    /// Does nothing in another player's scene. It hides the building's children except the
    /// indicators and secondary collider, then adds the build effect and the optional construction
    /// model.
    /// </summary>
    void BeginConstruction()
	{
		if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
			return;

		Sound.Play(ParkSceneScript.m.sfxStartConstruction);
		concessionData.underConstruction = true;
		waitingForConstructionFinishConfirm = false;
		initialPlacementConfirmed = true;

		GameUtil.SetChildrenActive(transform, false);
		indicatorRoot.gameObject.SetActive(true);
		if (ccs.secondaryCollide)
			ccs.secondaryCollide.gameObject.SetActive(true);
		RefreshIndicators();

		// Uses the second entry of the construction prefabs, placed at the building's local
		// origin.
		buildFX = Instantiate(MainControlScript.parkSceneController.constructionPrefabs[1]) as GameObject;
		buildFX.transform.parent = transform;
		buildFX.transform.localPosition = Vector3.zero;
		buildFX.transform.localRotation = Quaternion.identity;

		if (modelConstructionPrefab)
		{
			constructionModel = Instantiate(modelConstructionPrefab, transform.position, transform.rotation) as GameObject;
			constructionModel.transform.parent = transform;
			constructionModel.SetLayerRecursive(LayerMask.NameToLayer("Obstacles"));
		}
	}

	/// <summary>
	/// Adds the owned unit, gives construction rewards (but not for storage placements), starts the
	/// collection timer and switches to the finished model.
	/// </summary>
	void OnConstructionFinished()
	{
		if (buildFX)
			Destroy(buildFX);

        int oldInvQuantity = Inventory.GetItemQuantity(data.ID);
        Inventory.IncrementItemQuantity(data.ID, 1);
        didAdjustInventoryQuantity = true;
        if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase)
			Debug.Log (string.Format ("{0}\t[ConcessionScript.OnConstructionFinished] oldInvQuantity = {1}, "
			                          + "new quantity = {2}, "
			                          + "wasRedeemPurchase = {3}, "
			                          + "createdFromInventoryStorage = {4}"
			                          , Time.realtimeSinceStartup
			                          , oldInvQuantity
			                          , Inventory.GetItemQuantity(data.ID)
			                          , wasRedeemPurchase
			                          , createdFromInventoryStorage
			                          )
			           , this);

        if (!createdFromInventoryStorage)
        {
            List<SerializableSortedStrings> reward = Rewards.GiveRewards(data, false, false, " On Construction Complete");
            SplashDooberScript.QueueSplashDoobers(reward, gameObject);
        }

		UpdateCollectionTimes();
		SetAsConstructed();

		if (!createdFromInventoryStorage && OnConstructionFinishedCallback != null)
			OnConstructionFinishedCallback(concessionData);

		RefreshIndicators();
	}

	/// <summary>
	/// Reads the inventory count before anything else. Below, a count of 0 or less is reset to 1.
	/// </summary>
	void SetAsConstructed()
	{
		var qty = Inventory.GetItemQuantity(data.ID);
        if (CheatsUI.m && CheatsUI.m.settings && CheatsUI.m.settings.debugDecorationPurchase)
			Debug.Log (string.Format ("{0}\t[ConcessionScript.SetAsConstructed] invCount = {1}, "
			                          + "redeemCount = {2}, "
			                          + "wasRedeemPurchase = {3}, "
			                          + "createdFromInventoryStorage = {4}"
			                          , Time.realtimeSinceStartup
			                          , qty
			                          , Inventory.GetItemRedeemableQuantity(data.ID)
			                          , wasRedeemPurchase
			                          , createdFromInventoryStorage
			                          )
			           , this);

		concessionData.underConstruction = false;
		initialPlacementConfirmed = true;

		if (constructionModel)
		{
			constructionModel.transform.parent = null;
			UnityEngine.Object.Destroy(constructionModel);
		}

		// Shows every child again and hides the grid placement guide.
		GameUtil.SetChildrenActive(transform, true);
		transform.FindChild("Grid Placement Guide(Clone)").SetActive(false);
		var ddBuilding = GetComponent<ddBuilding>();
        // When the item names a character, it is spawned through the ddBuilding component and kept
        // for menu checks and removal.
        if (!string.IsNullOrEmpty(data["Character"]))
        {
			var charItem = GenericEditor.GetItem(data["Character"]);

            myCharacter = ddBuilding.SpawnCharacter(charItem);
        }

		switch (data["Building Type"])
		{
			case "Standard":
				break;
			case "Character":
				break;
			case "Gunsmith":
				break;
			case "Duck Call Factory":
				break;
			case "Land Vehicles":
				break;
			case "Water Vehicles":
				break;
			case "Kitchen":
				break;
			case "Varmint Hunting":
				break;
			case "Duck Hunting":
				break;
		}

        if (validCollectionBuilding)
        {
            // Next collection equals the last collection plus the frequency. When this runs after
            // OnConstructionFinished, the last collection was just set to now, so 30 minutes gives
            // now plus 30 minutes.
            nextCollectTime = new DateTimeWrapper(concessionData.lastCollectTime.AddMinutes(data["Generation Frequency in Minutes"].Float()));
        }

		Decoration newDecoration = LayoutScript.Ref.getDecoration(gameObject);
		LayoutScript.Ref.cleanUpPaths(newDecoration);

        // A finished building counts as at least one owned unit, so a count of 0 or less is forced
        // to 1.
        if (qty <= 0)
        {
			Debug.LogError (string.Format ("Uh oh! Somehow the inventory quantity for {0} is {1}, even though the construction is finished! Setting inventor to 1", data["Display Name"], qty));
			Inventory.SetItemQuantity (data.ID, 1);
			didAdjustInventoryQuantity = true;
        }

		MainControlScript.Save();
	}
}
