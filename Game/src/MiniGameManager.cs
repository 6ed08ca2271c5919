using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class MinigameToolNames
{
	public const string SpinGame = "Spin Game";
}


public class MiniGameManager : MonoBehaviour
{
	public bool autoLoadMiniGame = false;

	public static int gunIndex = 0;
	
	internal ViewableItem					currentMiniGameData;

	//Weapon to be Tested
	internal List<ViewableItem> toolWeapons;
	internal List<ViewableItem> validMiniGameWeapons;
	internal ViewableItem currentWeaponData;

	internal List<ViewableItem> validBoosts;				//the boosts that the player is carrying into the minigame

	
	public string miniGameLevelName = "SpinWheel";
	public string postGameLevelName = string.Empty;

	public bool duckShoot = true;
	
	//Threshold for Score --> Prize
    public int scorePrizeThreshold = 5000;

    //Multiplier Percent for Score --> XP
    public int scoreXpPercent = 5;

    //Multiplier Percent for Score --> Cash
    public int scoreCashPercent = 10;

	public int lastMiniGameScore, lastMiniGameXp, lastMiniGameCash, lastMiniGamePrizes;
	public int testFreeBoosts;
	
	[HideInInspector] public bool isLoading = false;
	internal float timeStartedGame;
	
	public static MiniGameManager m = null;
	
	private GameObject mainCam;
	
	void Awake()
	{
		m = this;
        LoadingScreenScript.delayHide = true;
    }

    void Start()
    {
        if( autoLoadMiniGame )
        {
            StartMiniGame(null);
        }
    }

    void getToolWeaponsData()
	{
		// The guns of this mini-game's type, and the duck calls that can be taken along as boosts.
		toolWeapons = GenericEditor.GetGroup("Group_Weapons") ?? new List<ViewableItem>();
		validMiniGameWeapons = toolWeapons.FindAll(w => w["Mini Game Type"] == currentMiniGameData["Mini Game Type"]);
		validBoosts = (GenericEditor.GetGroup(ToolHelper.Group_Items) ?? new List<ViewableItem>()).FindAll(i => !string.IsNullOrEmpty(i["Duck Call Type"]));
    }


	public void StartMiniGame(ViewableItem MiniGameData)
	{
    	currentMiniGameData = MiniGameData;
		duckShoot = MiniGameData["Mini Game Type"] != "Varmint Hunting";
		getToolWeaponsData();
			
		StoreMenuScript sms = ParkSceneScript.m.StoreMenu;
#if UNITY_WEBPLAYER		  
#else
		sms.transform.parent = null;
		DontDestroyOnLoad(sms.gameObject);
		DontDestroyOnLoad(Popup.Ref.gameObject);
		Popup.Ref.transform.parent = null;
#endif
		LoadingScreenScript.LoadLevel(miniGameLevelName, false, () => LoadingFinished(miniGameLevelName));
	}
	

	#region Rewards
	//This Could be a ton of fun to tweek
	public void setRewards(int score)
	{
		score = 0;
		lastMiniGamePrizes = 1;
	}
	#endregion
	
	public void GameOver(int score)
	{
		setRewards(score);
		
		TimeSpan timeTaken = GameUtil.TimeSpanFromMinutes((Time.realtimeSinceStartup - timeStartedGame) / 60);
		Debug.Log( "Plugin: " + Plugins.m);
		Debug.Log( "Weapon: " + MiniGameManager.m.currentWeaponData);
		
		if( mainCam != null ){
			mainCam.SetActive(true);
		}
		
		LoadingScreenScript.LoadLevel( postGameLevelName , true);
	}
	
	//After instantiating the ParkScript object at the start of the post game, we need to fix the camera issue
	void checkTwoCameras()
	{
		mainCam = GameObject.Find("Main Camera");
			
		if(mainCam != null){
			mainCam.SetActive(false);
		}
	}

	void LoadingFinished(string justLoaded)
	{
		if( justLoaded == "Hunting")
		{
			LoadExtraResources();
			checkTwoCameras();
			if(LoadingScreenScript.m != null)
			{
				LoadingScreenScript.HideLoadingScreen();
			}
		}
		else if( justLoaded == miniGameLevelName){
			StartCoroutine( LoadThisLevelAdd("Hunting") );
		}
		else if( justLoaded == "0LoadMiniGame"){
			StartCoroutine( LoadThisLevelAdd(miniGameLevelName) );
		}
		
	}
	
	IEnumerator LoadThisLevelAdd(string levName)
	{
		isLoading = true;
		yield return Application.LoadLevelAdditiveAsync(levName);
		isLoading = false;
		LoadingFinished(levName);
	}
	
	IEnumerator LoadThisLevel(string levName)
	{
		isLoading = true;
		yield return Application.LoadLevelAsync(levName);
		isLoading = false;
		LoadingFinished(levName);
	}

	void LoadExtraResources()
	{
	}
}
