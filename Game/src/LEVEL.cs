/*
 * Runs scene changes for the game. A Level value is turned into a scene name by its index, the
 * loading camera is shown, INPUT.MENU is switched to Loading, and the scene loads asynchronously,
 * either directly, from an asset bundle, or as a base scene with a level scene added on top.
 * Before each load, the scene name and an exitedAbnormally flag are written through Client, so a
 * later Start can tell that a load never finished and log a crash report. The loading screen stays
 * up until EndLoading is called with the level that was requested; FinishLoading then waits for
 * Timer, hands input back and clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;

    public class LEVEL : MonoBehaviour
    {
        public static LEVEL m;

        #region SerializeField
        /// <summary>
        /// Indexed by the integer value of a Level, so the order of entries must match the Level
        /// values; NonSerialized keeps the inspector from replacing the list.
        /// </summary>
        [System.NonSerialized]
        public string[] Level_Strings = new string[]
        	{
            "0LoadFirst",
            "SplashScreens",
			"MainMenu",
			"About",
			"Options",
			"Store",
			"EquipItemsNew",
			"Hunting",
			"ShootingGallery",
			"BetMenu",
			"DuckHunt",
        };
        #endregion

        #region public
        /// <summary>
        /// Start uses this to choose between loading SplashScreens and loading the current
        /// mission's level.
        /// </summary>
        public bool LOAD_TEST_LEVEL = true;
        /// <summary>
        /// True while LoadThisLevel or _LoadBattleScene is loading; BeginLoading refuses to start
        /// while it is set.
        /// </summary>
        public bool isLoading
        {
            get; private set;
        }
        
        /// <summary>
        /// Shown while a load is in progress; INPUT checks it to decide how to treat Escape and to
        /// drop all cursors.
        /// </summary>
        public Camera LoadingScreen_Camera;
        public tk2dTextMesh memoryWarning;
        public Transform loadingImage;
        public Transform loadingIcon;
        /// <summary>
        /// Only the local x of these two edges is used, in ScaleImageToScreenWidth.
        /// </summary>
        public Transform screenEdgeLeft;
        public Transform screenEdgeRight;
		float loadTime;
        bool startDone;

        const float checkRewardsFrequency = 900; // evey 15 min check if player earned a reward

        /// <summary>
        /// Kept through Client so that it outlives the process. It is set true just before a scene
        /// load and cleared by FinishLoading or OnAppPauseOrFocus; if it is still true when Start
        /// runs, the previous session is treated as having crashed during a load.
        /// </summary>
        bool exitedAbnormally
        {
            get
            {
                return Client.GetBool("LEVEL_exitedAbnormally", false);
            }
            set
            {
                Client.SetBool("LEVEL_exitedAbnormally", value);
            }
        }

        /// <summary>
        /// Name of the scene whose load started most recently; kept through Client for the crash
        /// report.
        /// </summary>
        string levelAboutToLoad
        {
            get
            {
                return Client.GetString("LEVEL_levelAboutToLoad", string.Empty);
            }
            set
            {
                Client.SetString("LEVEL_levelAboutToLoad", value);
            }
        }

        #endregion

        #region private

        float iconrot;
        GameObject Active_Loading_Screen;
        /// <summary>
        /// Level most recently requested; EndLoading checks the loaded level against it.
        /// </summary>
        public Level Current_Level;
        string Level_Name;
        /// <summary>
        /// Earliest Time.time at which FinishLoading may complete.
        /// </summary>
        float Timer;
        AudioListener audioListener;

        float lastRewardCheck;

        tk2dTextMesh txtTip;
        int tipIdx;

        public int tipCharsPerLine = 50;

        List<int> recentTips = new List<int>();

        string[] tips = new string[] 
        {
            "Look out for special prize ducks carrying big bags of ca$h!",
            "Shotguns are ideal for hunting ducks",
            "Its possible to hit multiple ducks with one shot!",
            "Some guns have a wider spread of shot, making it easier to hit the target",
            "Buy better guns to improve your hunting!",
        };
        #endregion
        
        #region MonoBehaviour Methods
        
        /// <summary>
        /// Stops a second _LoadBattleScene from running while one is already running.
        /// </summary>
        bool _LoadBattleScene_running = false;
        #endregion

        #region Public Methods

        void FixedUpdate()
        {
            if (isLoading)
            {
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so the icon turns 200
                // degrees per second of game time.
                loadingIcon.Rotate(0, Time.deltaTime * 200, 0);
            }
        }
        
        void Awake()
        {
            // Starts hidden; BeginLoading and _LoadBattleScene show it and FinishLoading hides it.
            LoadingScreen_Camera.enabled    = false;

            txtTip = GameUtil.FindChild(gameObject, "Tip").GetComponent<tk2dTextMesh>();
            // The int overload of Random.Range excludes its maximum, so any tip index can be
            // picked.
            tipIdx = Random.Range(0, tips.Length);
            ShowTip();
            droidCameraBlack();
        }

        void droidCameraBlack()
        {
            GameObject guiCamGO = GameObject.Find("GUICamera");
            if (guiCamGO != null)
            {
                Camera gameCam = guiCamGO.GetComponent<Camera>();
                if (gameCam != null)
                {
                    gameCam.backgroundColor = Color.black;
                }
            }
        }

        /// <summary>
        /// m is only assigned here and not in Awake, so LEVEL.m stays null for any code that runs
        /// before this Start.
        /// </summary>
        System.Collections.IEnumerator Start()
        {
            droidCameraBlack();

            if (exitedAbnormally)
            {
                StartCoroutine("SendCrashReport");
            }

			m = this;
            if( !LOAD_TEST_LEVEL ) {
				BeginLoading(Level.SplashScreens, false);
			} else {
				PlayerData.m.currentMission.LoadLevel();
			}
            
            // Yielding a plain value waits one frame, so startDone turns true on the frame after
            // Start began.
            yield return 5;
            
            startDone = true;
        }

        public System.Collections.IEnumerator SendCrashReport()
        {
            // An empty stored name is replaced with "unknown" before it is logged.
            if (string.IsNullOrEmpty(levelAboutToLoad))
            {
                levelAboutToLoad = "unknown";
            }
            Debug.LogError("Sending crash report, game previously crashed trying to load " + levelAboutToLoad);

            string device = "unknown";
            device = SystemInfo.deviceModel;

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("Loading Level", levelAboutToLoad);
            dict.Add("LOD", DATA.m.lodEnum.ToString());
            dict.Add("Device", device);

            yield return new WaitForSeconds(5);
        }

        
        public void ScaleImageToScreenWidth(GameObject image)
        {
            // If any of the three references is missing, the method does nothing.
            if (image == null || screenEdgeLeft == null || screenEdgeRight == null)
                return;
            float w = DATA.ScaleMeshToWidth(image, screenEdgeLeft.localPosition.x - screenEdgeRight.localPosition.x);
        }

        void OnLevelWasLoaded(int level)
        {
            Debug.Log("==========--=-=-=-=-=-=---=-=-=-=-=-=-\t\t\tOnLevelWasLoaded() !!!!!!! (" + level + "), " + Application.loadedLevelName);

            bool useTriplanarSankuaiLighting = false;

            useTriplanarSankuaiLighting = true;

            // The flag is set true just above, so this test always passes and every Light in the
            // loaded scene is forced to per-vertex lighting.
            if (DATA.m.lodInt > 0 || useTriplanarSankuaiLighting)
            {
                Light[] lights = FindObjectsOfType(typeof( Light )) as Light[];
                
                for(int i = 0; i < lights.Length; i++) {
                    lights[i].renderMode = LightRenderMode.ForceVertex;
                }
            }

            Debug.Log("calling flushMetrics()                 METRICS !!!!!!");
        }

        void LoadTest()
        {
            BeginLoading(Level.SplashScreens, false);
        }

        public void BeginLoading( Level level ) {
			BeginLoading(level, true);
		}
		
        public void BeginLoading(Level level, bool loading_screen)
        {
            // A request made while a load is running is logged and dropped, not queued.
            if (isLoading)
            {
                Debug.LogError("Already loading level " + Current_Level + ", cannot load " + level);
                return;
            }

            ShowTip();

            // ShootingGallery returns here, after the tip is shown but before any loading state
            // changes.
            if(level == Level.ShootingGallery)
                return;

            loadTime                = Time.realtimeSinceStartup;

            Debug.Log("BeginLoading (" + level);
            
            Time.timeScale          = 1;

            if( level != Current_Level )
            {
                // DATA is reset only when switching to a different level.
                DATA.m.Reset(Current_Level, level);
            }

            // The caller's loading_screen value is overwritten, so the loading camera appears for
            // every level except SplashScreens.
            loading_screen = true;

            if (level == Level.SplashScreens)
            {
                loading_screen = false;
            }

            if( loading_screen && level != Level.SplashScreens )
            {
                LoadingScreen_Camera.enabled = true;
            	INPUT.MENU              = Menu.Loading;
            }

            MenuController.Static_OnLevelExit(level);
            Current_Level           = level;
            // Gives FinishLoading a minimum wait of 0.1 seconds from this point.
            Timer                   = Time.time + 0.1f;
            Level_Name              = Level_Strings[(int)level];
            Debug.Log("\t\t\tBEGIN LOADING  (" + Level_Name + "\nTime: " + Time.timeSinceLevelLoad + "\n");

            // Names starting with "Streamed" come from an asset bundle; any other name is loaded
            // as a scene after unused assets are freed.
            if (Level_Name.StartsWith("Streamed"))
            {
                StartCoroutine(LoadStreamedLevel());
            } else {

                CleanUpScene();

                AsyncOperation async    = new AsyncOperation();
                StartCoroutine(LoadThisLevel(Level_Name));
            }
        }
        
        System.Collections.IEnumerator LoadThisLevel(string lvlName)
        {
            // The crash flag and the scene name are stored before the async load begins, so if the
            // process dies during the load the next Start finds exitedAbnormally true. isLoading
            // clears when the scene finishes loading, but the loading screen stays up until
            // FinishLoading.
            isLoading = true;

            exitedAbnormally = true;
            levelAboutToLoad = lvlName;

            yield return Application.LoadLevelAsync(lvlName);

            isLoading = false;
        }

        void CleanUpScene()
        {
            // Frees unused assets and forces a garbage collection, then shows the count of
            // low-memory warnings if DATA recorded any.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            if (DATA.m.memoryWarningCount > 0)
            {
                memoryWarning.text = "low memory warning! " + DATA.m.memoryWarningCount;
                memoryWarning.Commit();
            }
        }

        /// <summary>
        /// Loads sceneName in place of the current scene, then adds the level's scene on top of it.
        /// </summary>
        public void LoadSceneThenLevelOnTop( string sceneName, Level toLoadOnTop )
        {
            StartCoroutine( _LoadBattleScene(sceneName, toLoadOnTop) );
        }

        System.Collections.IEnumerator _LoadBattleScene( string sceneName, Level toLoadOnTop )
        {
            if (_LoadBattleScene_running == true)
            {
                Debug.LogError("One instance of _LoadBattleScene is already running");
                yield break;
            }

            // If sceneName is not in the build, only an error is logged and no flags or loading
            // screen change.
            if (Application.CanStreamedLevelBeLoaded(sceneName))
            {
                isLoading = true;

                exitedAbnormally = true;
                string tempSceneName = sceneName;
                levelAboutToLoad = tempSceneName;

                ShowTip();

                _LoadBattleScene_running = true;
                Time.timeScale = 1;
                LoadingScreen_Camera.enabled = true;
                INPUT.MENU = Menu.Loading;

                MenuController.Static_OnLevelExit(toLoadOnTop);

                DATA.m.Reset(Current_Level, toLoadOnTop);
                CleanUpScene();

                Current_Level = toLoadOnTop;

                Level_Name = Level_Strings[(int)Current_Level];
                Timer = Time.time + 0.15f;
                // Waiting for the end of the frame lets the newly shown loading camera render once
                // before the load starts.
                yield return new WaitForEndOfFrame();

                // This extra AudioListener exists only while both scenes load; it is destroyed
                // after the additive load, and AudioListenerCheck runs after each load.
                AudioListener temp = gameObject.AddComponent<AudioListener>();
                Debug.Log("\t\t\tBEGIN LOADING  (" + sceneName + "\nTime: " + Time.timeSinceLevelLoad + "\n");
                yield return Application.LoadLevelAsync(sceneName);
                Debug.Log(sceneName + " LOADED\nTime: " + Time.timeSinceLevelLoad + "\n");
                AUDIO.m.AudioListenerCheck();
                Debug.Log("\t\t\tBEGIN LOADING  (" + Level_Name + "\nTime: " + Time.timeSinceLevelLoad + "\n");
                // The additive load keeps the objects of sceneName in place.
                yield return Application.LoadLevelAdditiveAsync(Level_Name);
                Debug.Log("\t\t\tDONE LOADING  (" + Level_Name + "\nTime: " + Time.timeSinceLevelLoad + "\n");

                isLoading = false;

                Destroy(temp);
                
                AUDIO.m.AudioListenerCheck();

                _LoadBattleScene_running = false;
            } else {
                Debug.LogError(sceneName + " is not in the build settings");
            }
        }

        public void EndLoading(string level)
        {
            Timer = Time.time + 0.1f;
            
            // Compares against the name of the enum value, so a Current_Level of Hunting matches
            // "Hunting". A mismatch only warns, so the loading screen stays up, and Timer has been
            // pushed forward either way.
            if( Current_Level.ToString() == level )
            {
                StartCoroutine(FinishLoading());
            } else {
                Debug.LogWarning("Wrong level loaded!" +
                    "\nCurrent_Level = " + Current_Level +
                    " ; level = " + level);
            }
        }
        
        public void EndLoading(Level level)
        {
            Timer = Time.time + 0.1f;
            
            if( Current_Level == level )
            {
                StartCoroutine( FinishLoading() );
            } else {
                Debug.LogWarning("Wrong level loaded!" +
                    "\nCurrent_Level = " + Current_Level +
                    " ; level = " + level);
            }
        }
        
        public System.Collections.IEnumerator FinishLoading()
        {
            // Waits frame by frame until Timer passes; the logged time is measured from the
            // loadTime set in BeginLoading.
            while( Time.time < Timer )
            {
                yield return null;
            }

            INPUT.MENU              = Menu.None;
            LoadingScreen_Camera.enabled = false;

            exitedAbnormally = false;
            Debug.Log("FinishLoading, loading time = " + (Time.realtimeSinceStartup - loadTime));
        }

        #endregion
        
        #region Private Methods

        System.Collections.IEnumerator LoadStreamedLevel()
        {
            INPUT.MENU = Menu.Loading;
            
            // Requests the bundle, then checks every frame for up to 60 seconds whether it has
            // arrived.
            RESOURCES.DOWNLOAD_ASSETBUNDLE(Level_Name);
            
            float download_timeout = Time.time + 60;

            while (!RESOURCES.ASSETBUNDLE_TEMP.ContainsKey(Level_Name))
            {
                if (Time.time > download_timeout)
                {
                    // On timeout the loading screen and the input lock are released; isLoading was
                    // never set on this path.
                    LoadingScreen_Camera.enabled = false;
                    Debug.Log("Failed to download minigame " + Level_Name);
                    INPUT.MENU = Menu.None;
                    yield break;
                }
                yield return null;
            }
            
            AssetBundle TerrainBlock_Assetbundle = RESOURCES.RETRIEVE_ASSETBUNDLE(Level_Name);

            if (TerrainBlock_Assetbundle != null)
            {
                // Loads the scene named by the second hyphen-separated part of the name, so
                // "Streamed-Foo" loads "Foo".
                Application.LoadLevel(Level_Name.Split( new char[] { "-"[0] })[1]);
            }
        }

        void ShowTip()
        {
        }

        #endregion

        public void OnAppPauseOrFocus( bool gameIsPlaying ) {
            // Clearing the flag when play stops after Start has finished means a session that ends
            // while paused is not reported as a crash at the next launch.
            if( !gameIsPlaying && startDone ) {
                exitedAbnormally = false;
            }
        }
    }
