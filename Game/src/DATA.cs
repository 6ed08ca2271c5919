/*
 * Loads prefabs from Resources through a queue, starting the next load when the current one ends.
 * It hands each requester its own instantiated copy and keeps a hidden template per name, so later
 * requests are served from cache. GetBundleObject counts each request in bundlesToCreate, then
 * replays a cached template, joins the waiters of a load in flight, or queues a new load.
 * ResourcesLoadBundle and BundleObjectLoaded finish a load, and RetrieveNextBundle starts the next
 * one. Every delivery raises bundlesCreated; once it reaches bundlesToCreate and sprites are
 * ready, an AllBundlesLoaded message goes to callbackAllBundlesLoaded. Static helpers cover word
 * wrapping, mesh fitting and unscaled animation playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum LOD
{
	high,
	med,
	low	
}

/// <summary>
/// One pending request for a named bundle: who receives the copy, by which message, and the cache
/// priority recorded if this request starts the load.
/// </summary>
[System.Serializable]
public class CallbackOnLoad
{
	public GameObject callback;
	public string callbackFunction;
	public string bundle;
	public int priority;
	
	public CallbackOnLoad(GameObject Callback, string CallbackFunction, string bundleName, int Priority)
	{
		this.callback = Callback;
		this.callbackFunction = CallbackFunction;
		this.bundle = bundleName;
		this.priority = Priority;
	}
	
	/// <summary>
	/// Makes a copy when callback and function are both set or both empty, but sends it only in the
	/// first case. With a callback and no function it logs a warning and makes nothing. With a
	/// function and no callback it makes nothing either. bundlesCreated rises in every case, so
	/// each request still counts toward completion.
	/// </summary>
	public void SendWantsBundle(GameObject objLoaded)
	{
		GameObject newObj = null;
		if(callback != null && !string.IsNullOrEmpty(callbackFunction) ||
		   callback == null && string.IsNullOrEmpty(callbackFunction))
		{
			//This needs to be a duplicate of the original so the original can be cached
			newObj = Object.Instantiate(objLoaded) as GameObject;
			// Cached templates are kept inactive and Instantiate copies that state, so the copy is
			// switched on here.
			newObj.SetActive(true);
		}
		
		if(callback != null && string.IsNullOrEmpty(callbackFunction))
		{
			Debug.LogWarning("No function specified for callback '"+callback.name+"' and bundle '"+objLoaded.name+"' ... Duplicate bundle not made");
		}
		
		//If we have a non-null callback and a non empty function name, then we will proceed with callback
		if(callback != null &&
			!string.IsNullOrEmpty(callbackFunction) &&
			newObj != null)
		{
			callback.SendMessage(callbackFunction, newObj);
		}
		
		// Counted even when nothing was delivered, so a bad request does not block the completion
		// check.
		DATA.m.bundlesCreated++;
		DATA.m.CheckForAllBundlesLoaded();
	}
	
	/// <summary>
	/// Cache hits wait one fixed-update step, so the callback never runs inside the GetBundleObject
	/// call that asked for it.
	/// </summary>
	public IEnumerator SendCache(GameObject objLoaded)
	{
		yield return new WaitForFixedUpdate();
		SendWantsBundle(objLoaded);
	}
	
	public void RetrieveBundle()
	{
		// Starts the actual Resources load for this request's bundle name.
		DATA.m.retrieveBundle(bundle, priority, callback);
	}
}

/// <summary>
/// Handles bundle requests and caching.
/// </summary>
public class DATA : MonoBehaviour
{
	/****** Variables and Properties *****/
	public static DATA m;
	
	public string buildVersion = "Dev Build: 001";
	public bool isTestBuild = true; //Set this at publish to false to keep cheats from showing up on final build
	public bool cheatsEnabled = true;
	/// <summary>
	/// When set, ResourcesLoadBundle holds each load until LEVEL.m.isLoading turns false.
	/// </summary>
	public bool waitForLevelB4LoadingBundles;
	
	public bool unsupported = false;
	
	public LOD lodEnum = LOD.high;
		
	public static bool usingResourcesLoad { get { return true; } }
	/// <summary>
	/// Numeric form of lodEnum through LodToInt: high 0, med 1, low 2.
	/// </summary>
	public int lodInt { get {
			return LodToInt(lodEnum); } }
	
	public List<CallbackOnLoad> bundlesThatAreLoading = new List<CallbackOnLoad>();
	
	public bool testDeleteAll;
	
	/// <summary>
	/// Latches true once per loading round; Reset and OnLevelWasLoaded clear it, so completion is
	/// announced again.
	/// </summary>
	public bool allBundlesLoaded;
	public GameObject callbackAllBundlesLoaded;
	/// <summary>
	/// Raised once per GetBundleObject call and lowered for failed loads; completion needs
	/// bundlesCreated to reach it.
	/// </summary>
	public int bundlesToCreate;
	public int bundlesCreated;
	
	/// <summary>
	/// Name to inactive template under bundleCache; holds only bundles whose load finished and that
	/// are cacheable.
	/// </summary>
	private Dictionary<string,GameObject> bundlesLoaded = new Dictionary<string,GameObject>();
	/// <summary>
	/// Name to every request waiting on a load in flight; the entry lives from the first request
	/// until the load succeeds or fails.
	/// </summary>
	private Dictionary<string, List<CallbackOnLoad> > bundlesLoading = new Dictionary
		<string, List<CallbackOnLoad> >();
	/// <summary>
	/// Loads waiting to start; the head is the load in progress, and RetrieveNextBundle dequeues it
	/// when it ends.
	/// </summary>
	private Queue<CallbackOnLoad> retrieveBundleQueue = new Queue<CallbackOnLoad>();
	
	public int numResourcesLoaded;
	// the lower the number the more important this bundle is to remain in memory
	private Dictionary<string, int> cachePriorities = new Dictionary<string, int>();
	
	public static bool IsJailBrokenOrCracked { get {
		return false;
		}
	}

	// Use this for initialization
	void Awake()
	{
		UnityEngine.Time.timeScale = 1f;
		
		// Static instance that CallbackOnLoad and other callers reach through DATA.m.
		m = this;
		
		// With About and About the priority stays -1, so this clears queues and counters but keeps
		// any cached templates.
		Reset();
		
		if(!isTestBuild)
		{
			cheatsEnabled = false;	
		}
		
		unsupported = false;
		
		// Per device model, sets the touch drag speed on INPUT.m and the detail level, plus the
		// wait-for-level flag for one model. INPUT.m must already be assigned when this Awake
		// runs.
		switch (SystemInfo.deviceModel)
		{
		case "Acer A700":
			INPUT.m.dragSpeed = 2f;
			lodEnum = LOD.high;
			break;
		case "LGE Nexus 4":
			INPUT.m.dragSpeed = 1.5f;
			lodEnum = LOD.high;
			waitForLevelB4LoadingBundles = true;
			break;
		case "samsung SGH-I717M":
			INPUT.m.dragSpeed = 1.5f;
			lodEnum = LOD.low;
			break;
		case "samsung Nexus 10":
		case "asus Nexus 7":
		case "samsung SGH-I317M":
			INPUT.m.dragSpeed = 1.5f;
			lodEnum = LOD.high;
			break;
		case "samsung SGH-I337M":
		case "Sony C6506":
		case "samsung GT-I9195":
			lodEnum = LOD.high;
			break;
		case "Sony Ericsson LT26i":
		case "samsung SGH-I747M":
		case "samsung SGH-I757M":
		case "samsung GT-P7510":
		case "samsung Galaxy Nexus":
		case "HTC HTC One S":
		case "motorola MB860":
		case "samsung SGH-I957M":
		case "samsung GT-P5210":
		case "TOSHIBA AT200":
		case "HTC HTC One mini":
			lodEnum = LOD.med;
			break;
		case "samsung GT-P5113":
		case "Sony Ericsson R800at":
		case "Sony LT22i":
		case "HTC HTC Desire HD A9191":
		case "HTC HTC Vision":
		case "HTC HTC Sensation 4G":
		case "LGE LG-P990hN":
			
		case "LGE LG-P930":
		case "motorola XT910":
			lodEnum = LOD.low;
			break;
		default:
			// Among unknown models, only the editor and the Windows player are graded. Example: a
			// 1280x720 window with 1024 MB of graphics memory gets high, while an 800x480 player
			// gets low. Other platforms keep the current value.
			if( Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer )
			{
				if( Screen.width >= 1000 && Screen.height >= 500 || Application.isEditor)
				{
					if(SystemInfo.graphicsMemorySize > 768)
					{
						lodEnum = LOD.high;
					}
					else if(SystemInfo.systemMemorySize > 512)
					{
						lodEnum = LOD.med;
					}
				}
				else
				{
					lodEnum = LOD.low;	
				}
			}
			break;
		}
		//OVERRIDE
		lodEnum = LOD.high;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Creates the bundleCache holder, which Awake's Reset leaves out because its priority is
		// -1; BundleObjectLoaded parents cached templates to it.
		ClearCache();
		SpriteTextureLoader.m.FindSprites();
	}
	
	void OnLevelWasLoaded(int i)
	{
		// Lets the completion check fire again for the newly loaded level.
		allBundlesLoaded = false;
		
		if(Application.loadedLevelName == "0LoadFirst")
		{
			return;
		}
	}
	
	public int memoryWarningCount;
	/// <summary>
	/// Drops every cached template whatever its priority; later requests reload them from
	/// Resources.
	/// </summary>
	public void receivedMemoryWarning()
	{
		memoryWarningCount++;
		//first clear all bundle-object specific assets
		ClearCache();
	}
	
	public void Reset()
	{
		Reset(Level.About, Level.About);	
	}
	
	/// <summary>
	/// Starts a new loading round: zeroes the counters, forgets queued and in-flight requests and
	/// replaces the holder for non-cached bundles. The cache is cleared when priority ends at 0.
	/// That happens when the current level is not a menu screen or the target is Store, EquipItems,
	/// Hunting or ShootingGallery; moving from menu to menu keeps the cache.
	/// </summary>
	public void Reset(Level curLvl, Level toLoad)
	{
		allBundlesLoaded = false;
		
		bundlesCreated = bundlesToCreate = 0;
		numResourcesLoaded = 0;
		
		bundlesLoading.Clear();
		bundlesThatAreLoading.Clear();
		retrieveBundleQueue.Clear();
		// Destroying the old holder also destroys the non-cached templates parented to it.
		if(nonCachedBundles != null)
		{
			Destroy(nonCachedBundles);
		}
		
		nonCachedBundles = new GameObject("NonCachedBundles");
		int priority = 0;
		switch(curLvl)
		{
		case Level.SplashScreens:
		case Level.MainMenu:
		case Level.About:
		case Level.Options:
			priority = -1;
			break;
			
		case Level.Store:
		case Level.EquipItems:
			priority = 0;
			break;
			
		case Level.Hunting:
			priority = 0;
			break;
			
		default:
			priority = 0;
			break;
		}
		
		switch(toLoad)
		{
		case Level.Store:
			priority = 0;
			break;
			
		case Level.EquipItems:
			priority = 0;
			break;
			
		case Level.Hunting:
			priority = 0;
			break;
			
		case Level.ShootingGallery:
			priority = 0;
			break;
			
		case Level.Options:
			break;
		}
		
		if(priority == 0)
		{
			ClearCache();
		}
		else if(priority == -1)
		{
			//DO NOTHING!!!!! WE WILL BE STAYING ON THIS SCREEN!
		}
		else
		{
			DeleteBundlesWithPriority(priority);	
		}
	}

	/// <summary>
	/// Deletes the cached bundles whose priority number is not greater than the input (0 is the most important)
	/// </summary>
	
	public void DeleteBundlesWithPriority(int priority)
	{
		// Names are gathered first because bundlesLoaded cannot be changed while it is being
		// enumerated.
		List<string> list = new List<string>();
		foreach(string bundleName in bundlesLoaded.Keys)
		{
			int bundlePriority = priority;
			// On a miss TryGetValue writes 0 into bundlePriority, so a name with no recorded
			// priority counts as 0. Example: with priority 1, names at 0 and 1 are deleted and a
			// name at 2 stays.
			cachePriorities.TryGetValue(bundleName, out bundlePriority);
			
			if(priority >= bundlePriority)
			{
				list.Add(bundleName);
			}
		}
		
		
		
		string deletedListing = "Destroying assets with priority " + priority + " or " +
			"higher:\n";
		foreach (var v in list)
		{
			GameObject bundle = null;
			if (bundlesLoaded.TryGetValue(v, out bundle))
			{
				deletedListing += v + "\n";
				Destroy(bundle); // for GameObjects to not return fakenull when null, they
					// need to be destroyed manually
				bundlesLoaded.Remove(v);
				cachePriorities.Remove(v);
			}
			else
			{
				Debug.LogError("bundle not found: " + v);
			}
		}
		
		// Frees asset memory that the destroyed templates no longer reference, then forces a
		// managed collection.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	
	//BUNDLE CACHE
	void ClearCache()
	{
		//Clear past levels
		cachePriorities.Clear();
		bundlesLoaded.Clear();
		// Destroying bundleCache destroys every template under it, which is why the dictionary is
		// emptied alongside. The fresh holder is made a child of this object.
		if(bundleCache != null)
		{
			Destroy(bundleCache);	
		}
		bundleCache = new GameObject("bundleCache");
		bundleCache.transform.parent = transform;
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	/// <summary>
	/// Asks for a copy of the named Resources prefab, delivered later by
	/// SendMessage(callbackFunction, copy) to callback. Each call must end in SendWantsBundle or
	/// the failure path, or completion never fires.
	/// </summary>
	public void GetBundleObject(string bundleName, GameObject callback, 
		string callbackFunction, int priority)
	{
		// Empty names return before counting, so they never hold back completion.
		if(string.IsNullOrEmpty(bundleName))
		{
			Debug.LogWarning("bundleName is null");
			return;
		}
		
		bundlesToCreate++;
			
		GameObject retObj = null;
		CallbackOnLoad onLoad = new CallbackOnLoad(callback, callbackFunction,
			bundleName, priority);
		List<CallbackOnLoad> loadingList = null;
		
		// Bundle is loaded, just resend through callback so it can be re-used
		if(bundlesLoaded.TryGetValue(bundleName, out retObj))
		{
			StartCoroutine(onLoad.SendCache(retObj));
		}
		else if(bundlesLoading.TryGetValue(bundleName, out loadingList))
		{
			// Joins the load in flight; BundleObjectLoaded walks this list, so the request is
			// served from that same load.
			loadingList.Add(onLoad);
		}
		// Not loaded yet, first time retrieving bundle, so load it (using callback system, won't happen instantaneously)
		else
		{
			loadingList = new List<CallbackOnLoad>();
			loadingList.Add(onLoad);
			bundlesLoading.Add(bundleName, loadingList);
			retrieveBundleQueue.Enqueue(onLoad);
			
			// Only the first request for a name sets its cache priority; later priorities for that
			// name are ignored until the entry is removed.
			if(!cachePriorities.ContainsKey(bundleName))
			{
				cachePriorities.Add(bundleName, priority);
			}
			
			// Starts the load only when it is the sole queued item; otherwise RetrieveNextBundle
			// starts it once the loads ahead of it end.
			if(retrieveBundleQueue.Count == 1)
			{
				onLoad.RetrieveBundle();
			}
		}
	}
	
	/// <summary>
	/// Parent of all cached templates; ClearCache creates it, so it is null until Start or a cache
	/// clear runs.
	/// </summary>
	GameObject bundleCache;
	
	////////////////// NEW RESOURCES LOAD TYPE STUFF ////////////////
	
	// Holds everything that doesn't need to be cached
	private GameObject nonCachedBundles;

	/// <summary>
	/// Only the name is used; the load runs as a coroutine on this object.
	/// </summary>
	public void retrieveBundle(string bundleName, int priority, GameObject callback)
	{
		StartCoroutine(ResourcesLoadBundle(bundleName));
	}
	
	IEnumerator ResourcesLoadBundle (string bundleName)
	{
		// Waits frame by frame until LEVEL.m reports that the level load has finished.
		if(waitForLevelB4LoadingBundles)
		{
			while(LEVEL.m.isLoading)
			{
				yield return null;
			}
		}
		
		// Yielding a plain value pauses the coroutine for one frame, here before the load and
		// again before instantiation.
		yield return 10;
		
		Object obj = Resources.Load(bundleName);
		
		numResourcesLoaded++;
		
		yield return 10;
		
		if(obj != null)
		{
			// The template is an instance rather than the asset, renamed to bundleName because
			// Instantiate changes the name and BundleObjectLoaded finds waiters by name.
			GameObject bundle = Instantiate (obj as GameObject) as GameObject;
			
			if(bundle != null)
			{
				bundle.name = bundleName;
				BundleObjectLoaded(bundle);
			}
			else
			{
				Debug.LogError("GameObject could not be made from: " + bundleName);
			}
		}
		else
		{
			Debug.LogError("Bundle loaded is null: " + bundleName);
			
			List<CallbackOnLoad> failedList = null;
			// Waiters are counted before their entry is removed below, with 1 as the fallback when
			// no entry exists. Example: three requests for a missing prefab lower bundlesToCreate
			// by three.
			int failedCount = bundlesLoading.TryGetValue(bundleName, out failedList) ? failedList.Count : 1;
			if(!bundlesLoading.Remove(bundleName))
			{
				Debug.LogError("Could not remove bundle from loading dictionary");
			}
			
			// Moves the queue on so later loads are not stuck behind the failed one.
			RetrieveNextBundle();
			// The requests for a failed load will never be created, so they are taken off the expected count.
			bundlesToCreate -= failedCount;
			CheckForAllBundlesLoaded();
		}
	}
	
	/// <summary>
	/// Dequeues the load that just ended, which is the head, and starts the new head if there is
	/// one. With an empty queue it only rechecks completion.
	/// </summary>
	public void RetrieveNextBundle()
	{
		if(retrieveBundleQueue.Count > 0)
		{
			CallbackOnLoad item = retrieveBundleQueue.Dequeue();
			if(retrieveBundleQueue.Count > 0)
			{
				retrieveBundleQueue.Peek().RetrieveBundle();
			}
		}
		else
		{
			CheckForAllBundlesLoaded();
		}
	}
	
	// Called when Resource Request loads a Bundle/GameObject.
	public void BundleObjectLoaded (GameObject bundle)
	{
		// If the name has no waiter entry, for example after Reset cleared bundlesLoading
		// mid-load, nothing is sent or cached and the instance stays active.
		List<CallbackOnLoad> loadingList = null;
		
		// Retrieve the list of event callbacks for the created bundle
		if(bundlesLoading.TryGetValue(bundle.name, out loadingList))
		{
			// All callbacks send new, independent bundles to the parent
			// This adds an overhead, but allows for bundles to be cached with the new system
			foreach(CallbackOnLoad item in loadingList)
			{
				// Each waiter gets its own instance while the template is still active, and each
				// call raises bundlesCreated.
				item.SendWantsBundle(bundle);
			}
			
			bundlesLoading.Remove(bundle.name);
		
			// Does this bundle asset object need to be cached
			BundleObject bundleObj = bundle.GetComponent<BundleObject>();
			
			// Without a BundleObject component the template is cached; with one, its cacheThis
			// decides. Non-cached templates sit under nonCachedBundles until the next Reset
			// destroys them.
			if(bundleObj == null || bundleObj.cacheThis)
			{
				bundlesLoaded.Add(bundle.name, bundle);
				bundle.transform.parent = bundleCache.transform;
			}
			else
			{
				if(nonCachedBundles == null)
				{
					nonCachedBundles = new GameObject("NonCachedBundles");
				}
				bundle.transform.parent = nonCachedBundles.transform;
			}
			// Hides the template; SendWantsBundle activates each copy made from it.
			bundle.SetActive(false);
		}
		
		// Runs whether or not waiters were found, so the queue always advances.
		RetrieveNextBundle();
	}
	
	public void LoadDummyBundle()
	{
		// The copy goes to DummyBundleLoaded, which destroys it, and the request still counts
		// toward completion.
		GetBundleObject("DummyBundle", gameObject, "DummyBundleLoaded", 2);
	}
			
	public void DummyBundleLoaded(GameObject dummy)
	{
		Destroy (dummy);
	}
	
	public void RetrieveBundle(bool retrieved)
	{
		// Message handler that only logs when a requested bundle reports it was not retrieved.
		if(!retrieved)
		{
			Debug.LogWarning("Some bundle requested by '" + this.name + "' was not retrieved");
		}
	}
	
	//END OF RESOURCES LOAD NEW SYSTEM STUFF
	
	float failSafeDuration
	{
		get
		{
			// Lower detail waits longer between failsafe checks: low 15 s, med 10 s, high 5 s.
			float duration = 5f;
			switch(lodEnum)
			{
			case LOD.low:
				duration = 15f;
			break;
			
			case LOD.med:
				duration = 10f;
				break;
			
			case LOD.high:
				duration = 5f;
				break;
			}
			return duration;
		}
	}
	/// <summary>
	/// Counts down in Update while completion is pending; reset to failSafeDuration otherwise.
	/// </summary>
	float failSafeTimer = 0f;
	
	// Update is called once per frame
	void Update ()
	{
		// Failsafe: once every counted request is created and sprites are ready but completion is
		// not flagged, it rechecks every failSafeDuration seconds. This runs only in levels with
		// index above 1. Example at high detail: the first recheck comes 5 s after the counts
		// match.
		if(bundlesCreated >= bundlesToCreate)
		{
			if(!allBundlesLoaded && SpriteTextureLoader.m.ready)
			{
				if(Application.loadedLevel > 1)
				{
					failSafeTimer -= Time.deltaTime;
					if(failSafeTimer < 0)
					{
						Debug.LogWarning("=== DATA    failsafe checking for all bundles loaded");
						
						CheckForAllBundlesLoaded();
						failSafeTimer = failSafeDuration;
					}
				}
			}
			else
			{
				failSafeTimer = failSafeDuration;
			}
		}
		else
		{
			failSafeTimer = failSafeDuration;
		}
	}
	
	public void CheckForAllBundlesLoaded()
	{
		// All three must hold: every counted request delivered, sprites ready, and completion not
		// yet flagged. Zero of zero requests also passes.
		if(bundlesCreated >= bundlesToCreate
			&& SpriteTextureLoader.m.ready
			&& !allBundlesLoaded)
		{
			StartCoroutine(WaitAndCheckForAllLoaded());
		}
	}
	
	IEnumerator WaitAndCheckForAllLoaded()
	{
		yield return new WaitForFixedUpdate();
		// Retested after one fixed step, because requests made in the meantime raise
		// bundlesToCreate and defer completion.
		if(bundlesCreated >= bundlesToCreate
			&& SpriteTextureLoader.m.ready
			&& !allBundlesLoaded)
		{
			allBundlesLoaded = true;

			// Lists any waiters still recorded when completion is flagged.
			if(bundlesLoading.Count != 0)
			{
				string stillLoading = "Bundles Still Loading:\n";
				foreach(List<CallbackOnLoad> list in bundlesLoading.Values)
				{
					foreach(CallbackOnLoad pair in list)
					{
						stillLoading += pair.ToString() + "\n";
					}
				}
				Debug.LogWarning (stillLoading);
			}
			
			Debug.Log("=== DATA    AllBundlesLoaded - total created: " + bundlesCreated + " / " + bundlesToCreate + ", bundles in cache: " +
				bundlesLoaded.Count + ", bundles still loading: " + bundlesLoading.Count +
				(callbackAllBundlesLoaded == null ? string.Empty : "\nSending message to " +
					callbackAllBundlesLoaded.name)
				+ "\nTime: " + Time.timeSinceLevelLoad + "\n");

			//message the object and bundles that are needed
			if(callbackAllBundlesLoaded != null)
			{
				// Sent once per round at most, since allBundlesLoaded stays true until Reset or a
				// level load.
				callbackAllBundlesLoaded.SendMessage("AllBundlesLoaded");
			}
			
			yield return Resources.UnloadUnusedAssets();
		}
	}
	
	public static int LodToInt(LOD lod)
	{
		int retVal = 0;
		
		switch(lod)
		{
			case LOD.high:
				retVal = 0;
				break;
			
			case LOD.med:
				retVal = 1;
				break;
	
			case LOD.low:
				retVal = 2;
				break;
		}
		
		return retVal;
	}
	
	public static bool Contains(string source, string toCheck, System.StringComparison comp) 
	{ 
		// Case handling follows comp; throws if source or toCheck is null.
		return source.IndexOf(toCheck, comp) >= 0; 
	}

	public static string WrapString(string str, int numCharsOnLine)
	{
		int numLines;
		return WrapString(str, numCharsOnLine, out numLines);
	}
	
	// Used to format text into a specific width (word-wrap)
	public static string WrapString(string str, int numCharsOnLine, out int numLines)
	{
		// A null input yields a fixed placeholder text and one line instead of throwing.
		if(str == null)
		{
			Debug.LogWarning("error WrapString() param is null!!, returning empty string");
			numLines = 1;
			return "null string oops!";
		}
		// Each newline gets a space after it, so Split ends a word with the newline; such words
		// are never merged with the next, which keeps explicit breaks.
		str = str.Replace("\n", "\n ");
		string[] words = str.Split(new char[] { ' ' });
		List<string> finalParsedArrayList = new List<string>();
		int i = 0;
		while(i < words.Length)
		{
			string sTemp = words[i];
			++i;
			if(sTemp.Contains("\n") == false)
			{
				// Merges words while the line plus the next word stays under the limit, so with
				// the joining space a line holds at most numCharsOnLine characters. Example: 'ab
				// cd ef' at 6 gives 'ab cd' then 'ef'. A merged word carrying a newline ends the
				// line and loses the newline, which the build loop adds back.
				while(i < words.Length && sTemp.Length + words[i].Length < numCharsOnLine)
				{
					sTemp += " " + words[i];
					++i;
					if(sTemp.Contains("\n"))
					{
						sTemp = sTemp.Replace("\n", string.Empty);
						break;
					}
				}
			}

			finalParsedArrayList.Add(sTemp);
		}
		
		//build string
		str = string.Empty;
		
		for(i = 0; i < finalParsedArrayList.Count; i++)
		{
			string s = finalParsedArrayList[i];
			//if its not the last string, add carriage return
			if( s != "\n" &&
				i != finalParsedArrayList.Count - 1 &&
				!s.Contains("\n"))
			{
				s += "\n";
			}
			str += s;
		}
		
		numLines = finalParsedArrayList.Count;
		
		return str;
	}
	
	/// <summary>
	/// Fits the mesh's largest extent to the shorter side of the min-max box, then moves it so its
	/// bounds center sits where its pivot was.
	/// </summary>
	public static void ScaleAndCenterMesh( GameObject mesh, Vector2 min, Vector2 max )
	{
		float width, height;
		width = Mathf.Abs( max.x - min.x );
		height = Mathf.Abs( max.y - min.y );
		ScaleMeshToWidth( mesh, width < height ? width : height );
		CenterMeshFromBounds( mesh );
	}
	
	public static float ScaleMeshToWidth(GameObject mesh, float width)
	{
		// Returns 0 and changes nothing when the object or its MeshFilter is missing.
		if( mesh == null )
		{
			return 0.0f;	
		}
		MeshFilter mf = mesh.GetComponent<MeshFilter>();
		if( mf == null )
		{
			return 0.0f;	
		}
		Mesh m = mf.mesh;
		if(m == null)
		{
			Debug.LogError("Mesh not found on " + mesh.name);
			return 0.0f;	
		}
		width = Mathf.Abs(width);
		float scale = 1.0f;
		float curWidth = 0.0f;
		m.RecalculateBounds();
		Vector3 vec = m.bounds.size;
		curWidth = vec.x;
		if(vec.y > curWidth)
		{
			curWidth = vec.y;
		}
		if(vec.z > curWidth)
		{
			curWidth = vec.z;
		}
		//scale mesh to fit width exactly
		scale = width - curWidth;
		// The three steps reduce to scale = width / curWidth, where curWidth is the largest local
		// bounds axis. Example: width 2 and a mesh 4 units along its longest axis give 0.5.
		scale = (width - scale) / width;
		scale = 1.0f / scale;
		mesh.transform.localScale = new Vector3(scale, scale, scale);
		// GetComponentsInChildren includes the root, hence the instance ID check; each descendant
		// gets unit local scale, so only the root's scale applies.
		Transform[] children = mesh.GetComponentsInChildren<Transform>();
		foreach(Transform t in children)
		{
			if(t.GetInstanceID() != mesh.transform.GetInstanceID())
			{
				t.localScale = Vector3.one;
			}
		}
		return scale;
	}
	
	public static void CenterMeshFromBounds(GameObject mesh)
	{
		if(mesh == null)
		{
			Debug.LogError("GameObject mesh is null");
			return;
		}
		MeshFilter mesh_filter = mesh.GetComponent<MeshFilter>();
		if(mesh_filter != null)
		{
			Mesh m = mesh_filter.mesh;
			if(m != null)
			{
				m.RecalculateBounds();
				// The move equals position minus the world bounds center, so that center ends
				// where the pivot was; when they already match, nothing moves.
				Vector3 bounds_center = mesh.transform.TransformPoint(m.bounds.center);
				mesh.transform.Translate
					((mesh.transform.position - bounds_center).normalized * 
						Vector3.Distance(mesh.transform.position, 
							bounds_center), Space.World);
			}
			else
			{
				Debug.LogError("Mesh not found on " + mesh.name);
			}
		}
		else
		{
			Debug.Log("MeshFilter not found on " + mesh.name);
		}
	}
	
	/// <summary>
	/// This play contains the option to use the game's time scale, which the regular Unity Play function does not.
	/// 
	/// Call this function like so:
	///   StartCoroutine(Play(anim, string.Empty, false));
	///   
	///   
	/// If the string is empty, the first clip it finds is played.
	/// </summary>
	public static IEnumerator Play( Animation animation, string clipName, bool useTimeScale )
	{
		// An empty name picks the first state in the Animation; an unknown name falls back to the
		// default clip when one is set.
		if( string.IsNullOrEmpty( clipName ) )
		{
			foreach( AnimationState aState in animation )
			{
				clipName = aState.name;
				break;
			}
		}
		else if( animation.clip != null && animation[ clipName ] == null )
		{
			clipName = animation.clip.name;
		}
		if( animation[ clipName ] == null )
		{
			Debug.LogError( animation.name + " is missing clip " + clipName);
			yield break;
		}
		// Keeps its own clock from realtimeSinceStartup and samples the state each frame, so
		// playback continues while Time.timeScale is 0. Looping states restart at 0; others stop
		// once progress reaches the clip length.
		if( useTimeScale == false )
		{
			AnimationState _currState = animation[clipName];
			bool isPlaying = true;
			float _progressTime = 0.0F;
			float _timeAtLastFrame = 0.0F;
			float _timeAtCurrentFrame = 0.0F;
			float deltaTime = 0.0F;
			animation.Play(clipName);
			_timeAtLastFrame = Time.realtimeSinceStartup;		
			
			while (isPlaying) 
			{	
				// Stops quietly if the Animation or its state is destroyed mid-playback.
				if( animation == null || _currState == null )
				{
					break;	
				}
				_timeAtCurrentFrame = Time.realtimeSinceStartup;
				deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
				_timeAtLastFrame = _timeAtCurrentFrame;
				
				_progressTime += deltaTime;
				_currState.normalizedTime = _progressTime / _currState.length;
				animation.Sample();
				if (_progressTime >= _currState.length)
				{
					if(_currState.wrapMode != WrapMode.Loop)
					{
						isPlaying = false;
					}
					else
					{
						_progressTime = 0.0f;
					}
				}
				yield return new WaitForEndOfFrame(); 
			}
			yield return null;
		}
		else
		{
			// Scaled path: a normal Play, and the coroutine ends at once.
			animation.Play(clipName);	
		}
	}
	
	public static void TurnOffOnSprite(GameObject parent)
	{
		// Deactivates each child object named On that has a tk2dSprite; by default
		// GetComponentsInChildren skips inactive children.
		tk2dSprite[] sprites = parent.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites)
		{
			if(sprite.gameObject.name == "On")
			{
				sprite.gameObject.SetActive(false);
			}
		}
	}
}
