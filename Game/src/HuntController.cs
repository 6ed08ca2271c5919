/*
 * Runs one hunting round as a state machine that moves through initializing, weaponSelect, play,
 * pause, results and gameOver. Update dispatches each frame to the current state, and ChangeState
 * runs exit work for the old state and then entry work for the new one, switching UI roots,
 * Time.timeScale and animal AI. In mini-game mode, Update_StatePlay calls updateDuckSpawns every
 * frame to spawn ducks or varmints, with difficulty ramping by spawnDuckID; callers pass a dead
 * duck to the same method to score it. AWAKE caches UI and sets the static m, Start spawns the
 * first animals, and AllBundlesLoaded starts WaitForReady, which finally sets ready. The results
 * state animates an XP bar that unlocks up to three reward crates, which the button handlers then
 * open and grant.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class HuntController : MenuController
{
	/// <summary>
	/// ChangeState is the only place that assigns a new value here. Pause is refused from results,
	/// from gameOver, from pause itself, and from play while slow motion runs.
	/// </summary>
	public enum HuntState	{	initializing, weaponSelect, play,	pause,	gameOver, results	}
	/// <summary>
	/// Values broadcast to every animal in animalsAlive through DoSoundEvent, after a short delay.
	/// </summary>
	public enum events	{	sound, gunShot, animalCall, animalDeath	}

	// ####################################################
	// ##                    variables                   ##################
	// ####################################################
	
	[HideInInspector]
	public bool miniGame = true;
	/// <summary>
	/// Index 0 of each Soft array is the normal spawn. The Cash arrays are indexed by specialDuck
	/// (0 to 3) while specialDuckTimer is positive, so they need entries at every index
	/// duckBoostCall can set.
	/// </summary>
	public GameObject[] duckPrefabsCash;//npc ducks prefabs
	public GameObject[] duckPrefabsSoft;//npc ducks prefabs
	public GameObject[] varmintPrefabsSoft;//npc varmint prefabs
	public GameObject[] varmintPrefabsCash;//npc varmint prefabs
	public GameObject duckPrefabBoost;
	
	/// <summary>
	/// Set true only at the very end of WaitForReady, after weapons are attached, animal AI is
	/// enabled and the hunt camera is on.
	/// </summary>
	internal bool ready; // becomes true after animals & playData are ready
	bool shootingDucks = true;
	
	public List<AnimalAi> duckList = new List<AnimalAi>();
	/// <summary>
	/// Copied into numDucks in AWAKE. Once numDucks is zero or below and no duck is active,
	/// updateDuckSpawns switches to the results state.
	/// </summary>
	int totalNumSpawnDucks = 100;
	public bool testDeviceInput = true;
	
	/// <summary>
	/// Assigned in AWAKE before base.AWAKE runs. SetStateToResultsDelayed reaches weaponNode
	/// through it.
	/// </summary>
	public static HuntController m;
	public Camera HuntGuiCamera;
	public Tutorial tutBasics;
	public Tutorial tutShakingBush;
	public Tutorial tutDangerousHunts;
	public Tutorial tutRareAnimals;
	public Tutorial tutUseBoost1;
	public Tutorial tutUseBoost2;
	public Tutorial tutUseBoost3;
	public Tutorial tutUseBoost4;
	public Tutorial tutUseBoost5;
	public Tutorial tutUseBoost6;
	public Tutorial tutUseBoost7;
	public Tutorial tutUseBoost8;
	/// <summary>
	/// Starts as initializing. ChangeState returns false when asked for the state already held, so
	/// re-entering the current state has no side effects.
	/// </summary>
	public HuntState state = HuntState.initializing;
	public Material xrayMaterial;
	public Material xrayCritMaterial;

	/// <summary>
	/// Nothing in this class invokes it; it is a public hook for other scripts.
	/// </summary>
	public System.Action<bool>							OnShotMissOrDuckLeftLevel;
	public System.Action								OnChangeStateToResults;
	/// <summary>
	/// Receives the crate index, whether the reward is granted, and the rolled item data, and
	/// returns the data to use instead. A null return makes revealReward log an error and return
	/// false.
	/// </summary>
	public System.Func<int, bool, SerializableSortedStrings, SerializableSortedStrings>	OnRevealRewardOverrideItem;

	public GameObject VFXbulletTrail, VFXbulletTrailFat, VFXclawSwipeTrail, VFXboxAward, VFXboxCollect, VFXscore, VFXguiImpact, RoastDuckModel, BurntDuckModel;
	[HideInInspector]
	public float FloorHeight;
	
	public GameObject shadowBlobBeaver;
	public GameObject shadowBlobSmall;
	
	public GameObject navBotPrefab;
	
	private int scoreBonusPercent = 0;
	// Boolean for special duck events
	[HideInInspector]
	public bool XRayBoostOn = false;
	[HideInInspector]
	public bool SteadyShotBoostOn = false;
	[HideInInspector]
	public bool DoubleDamageBoostOn = false;
	[HideInInspector]
	public bool SilenceBoostOn = false;
	[HideInInspector]
	public bool InvulnerableBoostOn = false;
	[HideInInspector]
	public bool TimeSlowBoostOn = false;
	[HideInInspector]
	public bool NoReloadBoostOn = false;
	[HideInInspector]
	public bool Scope2xBoostOn = false;
	[HideInInspector]
	public bool AnimalCallBoostOn = false;

	// Transforms for duck special events
	public Transform ChainLightningBoostTrans;
	public Transform FreezeTimeBoostTrans;
	public Transform IceShotBoostTrans;
	public Transform ExplosionBoostTrans;
	
	public BoostGuiButtonShakeScript ChainLightningGUIShakeScript;
	public BoostGuiButtonShakeScript FreezeTimeGUIShakeScript;
	public BoostGuiButtonShakeScript IceShotGUIShakeScript;
	public BoostGuiButtonShakeScript ExplosionGUIShakeScript;
	
	[HideInInspector]
	public bool birdVarmintHunt = false; // for adding to quest manager for in-game-during-play-quests
	
	// ====================================================
	// ## GUI REFERENCES
	// ====================================================
	GameObject uiPlay_main;
	GameObject uiPlay_hpBarRoot;
	GameObject uiPlay_objectiveRoot;
	GameObject uiPlay_scopedView;
	GameObject uiPlay_unscopedView;
	
	GameObject uiPause_root;
	GameObject uiPause_main;
	GameObject uiPause_exitConfirm;
	GameObject uiPause_boostPurchase;
	
	GameObject uiOver_objectivesComplete;
	/// <summary>
	/// Three slots. Null entries are skipped when the pause state greys out objectives.
	/// </summary>
	ObjectiveDisplay[] pause_objectives = new ObjectiveDisplay[3];
	
	public GameObject uiWeaponSelectRoot;
	public GameObject uiResultsRoot;
	public tk2dTextMesh gunZoomText;
	public Transform resultScore, resultXp, resultCash;
	public tk2dClippedSprite resultXpBar;
	public GameObject[] resultBoxes;
	public tk2dSprite[] resultFrames;
	public GameObject[] resultRewards;
	//
	ReportButton btnPauseResume, btnReload, btnFire, btnScopeInOut, btnStrafeLeft, btnStrafeRight, btnDodgeLeft, btnDodgeRight, btnDodgeBlock;
	ReportButton btnGalleryPrizes;
	ReportButton btnResultsContextual;
	
	[HideInInspector]
	public bool scoped = false;
	bool wasScoped = false;
	
	Transform animalsAliveContainer, animalsKilledContainer;
	float missionTimer;
	float gameOverTimer = 5;
	string gameOverTxt;
	/// <summary>
	/// While positive, Update_StateGameOver counts it down and waits. MissionOver sets it to 2.5
	/// after entering gameOver, because entering that state resets it to 0.
	/// </summary>
	float gameOverUiDelay = 0;
	const int gameOverTxtCharsPerLine = 26;
	const int txtObjectiveCharsPerLine = 45;
	List<GameObject> gameOver_windows = new List<GameObject>();
	List<GameObject> gameOver_objectives = new List<GameObject>();
	bool gameOver_showAddMoreTimePrompt = false;
	bool gameOver_didShowAddTimePrompt = false;
	bool gameOver_showObjectivesCompleteUI = false;
	
	const float rareAnimalPopupDuration = 2;
	
	// ====================================================
	// ## GAMEPLAY VARIABLES
	// ====================================================
	
	// -------------------------
	// HP bar
	StatsMesh hpBar;
	bool gettingAttacked = false;
	// -------------------------
	[HideInInspector]
	public HuntCamera huntCam;
	internal Transform weaponNode;
	
	[HideInInspector]
	public List<AnimalAi> animalsAlive = new List<AnimalAi>();
	public List<AnimalAi> allAnimals = new List<AnimalAi>();
	/// <summary>
	/// Thirteen ammo icons, found in AWAKE as children named Bullet0 to Bullet12. RefreshBulletsGUI
	/// hides the first bulletIdxOffset of them so that smaller clips fill the right-hand end.
	/// </summary>
	GameObject[] bullets = new GameObject[13];
	AnimalSpawnPoint[] spawnPoints;
	AnimalExitPoint[] exitPoints;
	public projectileWeapon currentWeapon, otherWeapon; // weapons are children of this script's gameobject for now
	MissionObjective currentObjective;
	int objectiveIdx = -1;
	tk2dTextMesh txtObjective;
	tk2dTextMesh txtTimer;
	tk2dSprite rareAnimalSpawned;
	KillCountDisplayManager killCountDisplay;
	
	// a number added to the current bullet index to get the correct bullet mesh displayed (hide unused bullets)
	int bulletIdxOffset = 0;
	/// <summary>
	/// Set through SetAngryAnimal. The attack-tip coroutine reads its attackSpeed and state.
	/// </summary>
	AnimalAi _angryAnimal;	[HideInInspector]	public AnimalAi angryAnimal{	get{	return _angryAnimal;}set{_angryAnimal = value;}	}
	/// <summary>
	/// Only one corpse is kept. When a new angry animal is set, or a new angry animal dies, the
	/// previous corpse is moved off screen and destroyed.
	/// </summary>
	AnimalAi angryAnimalCorpse;
	public bool useAccelSloMoTime = true;
	float timeSlowTimeScale;
	bool rareAnimalDidSpawn = false;
	
	/// <summary>
	/// Each dodge or block tip freezes time only while its own counter is below this value, so with
	/// 1 only the first tip of each kind pauses the game.
	/// </summary>
	const int tipCountMax = 1;
	int tipCount_dodgeR = 0;
	int tipCount_dodgeL = 0;
	int tipCount_block = 0;
	
	Transform boostTutorialDimmer = null;
	bool isDangerousHuntTutorial;
	bool tutorial_allowPauseFromAppLostFocus = true;

	public BoxCollider WaterBoxCollider = null;

	
	
	// ---------------------------
	// animal/duck missions
	
	// these get SET AT THE END OF EVERY MISSION, shot or miss or duck too long/got away.
	public int shotsFired = 0;
	public int shotsHit = 0;
	public int ducksKilled=0;
	public int totalBet = 0;
	public float wonSoft = 0;
	public float wonCash = 0;
	public int wonBoosts=0;
	/// <summary>
	/// realDuckHuntScore is copied from duckHuntScore after every shot kill, and it is the value
	/// posted to the leaderboards on entering results.
	/// </summary>
	public   int duckHuntScore = 0;
	public int realDuckHuntScore = 0;
	/// <summary>
	/// Advances only while freezeTimer is not positive. When it reaches maxPlayTime,
	/// Update_StatePlay starts the delayed switch to results.
	/// </summary>
	float timePlaying = 0;
	float maxPlayTime;
	internal float timeStartedGame = 0;
	Transform timeLeftLabel;
	
	/// <summary>
	/// Drives difficulty: updateDuckSpawns divides it by NumDuckMaxDiff and clamps the result to
	/// 0..1. This class only reads it.
	/// </summary>
	public int spawnDuckID;
	public float reverseTimer;
	/// <summary>
	/// While positive, the round clock in Update_StatePlay stops advancing. testfreezeTime sets it
	/// to 8.
	/// </summary>
	public float freezeTimer;
	
	[HideInInspector]
	public float lerpHard;
	public GameObject BoostExplosionDuckBoostFXPrefab;
	public GameObject BoostFreezeDuckBoostFXPrefab;
	public GameObject BoostIceShotDuckBoostFXPrefab;
	public GameObject BoostChainLightningDuckBoostFXPrefab;
	
	GameObject duckContainer;
	ViewableItem miniGameData;
	
	public tk2dSprite crossHairWide;
	public tk2dSprite crossHairPrecise;
	
	/// <summary>
	/// Saved when entering pause and restored when entering play. If the saved value is not
	/// positive, 1 is used instead, so play is never resumed frozen.
	/// </summary>
	float oldTimeScale = 1;
	float dodgeTime = 0.8f;
	[HideInInspector]
	public float myTimeScale = 1;
	[HideInInspector]
	public float myTimeDelta = 1;
	/// <summary>
	/// setSloMoSpeed starts slow motion at this scale, or at this times 0.03 when useAccelSloMoTime
	/// is on. Update then eases Time.timeScale toward sloMoTimeScaleFast by 2% of the gap per
	/// frame. Example: 0.015 x 0.03 = 0.00045, and one frame later 0.00045 + (0.05 - 0.00045) x
	/// 0.02 is about 0.00144.
	/// </summary>
	float sloMoTimeScale = 0.015f;
	float sloMoTimeScaleFast = 0.05f;
	
	[HideInInspector]
	public bool sloMo;
	[HideInInspector]
	public float sloMoTime;
	[HideInInspector]
	public float sloMoRealTime;
	[HideInInspector]
	public float sloMoRealDelta;
	[HideInInspector]
	public float sloMoTotalTime;
	[HideInInspector]
	public float injuredTimer;
	
	/// <summary>
	/// Goes true at the start of StartSloMo and false at the end of StopSloMo. While true, scoping
	/// is refused and Update_StateGameOver does nothing.
	/// </summary>
	public bool slowMo { get; private set; }
	
	/// <summary>
	/// XP bar progress in results, where 1.0 is a full bar. It starts at -0.25, so the bar waits
	/// about 1.7 s at 0.15 per second before it starts to fill.
	/// </summary>
	internal float xpLerp;
	float xpLerpTarg;
	/// <summary>
	/// Number of crates, from 0 to 3, whose XP threshold the bar has passed. openCrate and
	/// showUncollected grant only crates with an index below it.
	/// </summary>
	int cratesCanOpen;
	/// <summary>
	/// Set by SetStateToResultsDelayed so that repeated calls while the end animation runs do
	/// nothing.
	/// </summary>
	bool goingToResultsState;
	
	
	/// <summary>
	/// Resets the per-round counters. Start calls it in mini-game mode before the first spawn.
	/// </summary>
	void duckStatsInit()
	{
		shotsFired  = 0;
		shotsHit	= 0;
		ducksKilled = 0;
		wonSoft		= 0;
		wonCash		= 0;
		wonBoosts = 0;
		duckHuntScore = realDuckHuntScore = 0;
		timePlaying = 0;
	}
	public void duckStatsShoot()		{		shotsFired++;	}
	public void duckStatsShotHit()		{		shotsHit++;		}
	public void duckStatsKilled()		{		ducksKilled++;	}
	
	void debugPrintDuckStats()
	{
		Debug.LogWarning(" === DUCK SHOOT STATS === ");
		Debug.Log(" === shots Fired = " + shotsFired);
		Debug.Log(" === shots Hit = " + shotsHit);
		Debug.Log(" === ducks Killed = " + ducksKilled);
		Debug.Log(" === Boosts collected = " + wonBoosts);
		Debug.Log(" === won Soft currency = " + wonSoft);
		Debug.Log(" === won Cash currency = " + wonCash);
	}
	// For duck special affect reverse time
	private void testReverseTime()
	{
	    // Update counts this down by Time.deltaTime.
	    reverseTimer = 3.0f;
	}
	
	/// <summary>
	/// Stops the round clock for 8 seconds. The sound plays only when the audio and FX singletons
	/// and the clip all exist.
	/// </summary>
	public void testfreezeTime()
	{
		freezeTimer = 8.0f;
		if(AUDIO.m != null && FX.m != null && FX.m.sfx_timeFreeze != null)
		{
     		AUDIO.m.playMenuSound(FX.m.sfx_timeFreeze, 1.0f);
		}
	}
	// For Testing
	private void testLightning()
	{
		// Looks up two scene objects by name and draws a bolt between them. If either is missing,
		// chainLightning does nothing.
		GameObject t1 = GameObject.Find("pointOne");
		GameObject t2 = GameObject.Find("pointTwo");
		chainLightning (t1, t2);
	}
	
	// lightning effect
	public void chainLightning(GameObject t1, GameObject t2)
	{
		// Spawns the bolt prefab at t1 and aims it at t2. The two float arguments are passed
		// through to initLightning unchanged.
		if(FX.m != null && FX.m.vfx_lightningBolt != null && t1 != null && t2 != null)
		{
			GameObject go = (GameObject)Instantiate(FX.m.vfx_lightningBolt, t1.transform.position, Quaternion.identity);
			if(go != null)
			{
				LightningBolt lb = go.GetComponent<LightningBolt>();
				if(lb != null)
				{
					Debug.LogWarning("chainLightning() Created OK t1=" + t1.name + "   t2=" + t2.name);
					lb.initLightning(t1.transform, t2.transform, 0.4f, 0.7f);
				}
			}
			else
			{
				Debug.LogWarning("chainLightning() NOT created");
			}
		}
	}
	/// <summary>
	/// Once set, updateDuckSpawns uses a 0.1 s spawn delay and a cap of 50 live ducks for the rest
	/// of the round.
	/// </summary>
	bool spawnQuickBool = false;
	void spawnQuick()
	{
		spawnQuickBool = true;
	}
	/// <summary>
	/// Turns back every duck under duckContainer that is flying toward the side of x = 0 it is
	/// already on. A duck at x = 5 facing +x is flipped to face -x, and its target (8, y, z)
	/// becomes (-8, y, z). Ducks at exactly x = 0, or with no x heading, are left alone.
	/// </summary>
	private void ducksTurnBack()
	{
		if(duckContainer != null)
		{
			AnimalAi[] comps = duckContainer.GetComponentsInChildren<AnimalAi>();
			foreach(AnimalAi c in comps)
			{
				Vector3 temp = c.gameObject.transform.forward;
				bool sameSide = false;
				if(temp.x > 0)
				{
					if(c.gameObject.transform.position.x > 0)
					{
						sameSide = true;
					}
				}
				if(temp.x < 0)
				{
					if(c.gameObject.transform.position.x < 0)
					{
						sameSide = true;
					}
				}
				if(sameSide)
				{
					temp = -temp; 
					c.gameObject.transform.forward = temp;
					c.currentTargetPos = new Vector3(-c.currentTargetPos.x, c.currentTargetPos.y, c.currentTargetPos.z);
				}
			}
		}
	}
	/// <summary>
	/// Index into the Cash prefab arrays while a special spawn is active, or -1 when none is.
	/// Update resets it to -1 when specialDuckTimer runs out.
	/// </summary>
	private int specialDuck = -1;
	private float specialDuckTimer = 0;
	private int numDucksPerBoost = 13;
	/// <summary>
	/// NoReload makes the ducks turn back. ScoreX2, ChainLightning, FreezeTime and Explosion select
	/// Cash prefab 0, 1, 2 or 3 for the next 10 seconds of spawns. Any other type is ignored.
	/// </summary>
	public void duckBoostCall(DuckBoostFXType OneToTurnOn)
	{
		switch(OneToTurnOn)
		{
			case DuckBoostFXType.NoReload:
				// Do the ducks turn back affect
				ducksTurnBack();
			break;
			case DuckBoostFXType.ScoreX2:
				specialDuck = 0;
				specialDuckTimer = 10;
			break;
			case DuckBoostFXType.ChainLightning:
				specialDuck = 1;
				specialDuckTimer = 10;
			break;
			case DuckBoostFXType.FreezeTime:
				specialDuck = 2;
				specialDuckTimer = 10;
			break;
			case DuckBoostFXType.Explosion:
				specialDuck = 3;
				specialDuckTimer = 10;
			break;
		}
	}
	
	/// <summary>
	/// Cached transform of the scene object named ScoreLabel. The lookup is retried on each call
	/// until it succeeds, and the text is not set while it is missing.
	/// </summary>
	Transform score = null;
	private void updateScore() 
	{
		if(score==null)
		{
			GameObject gameObj = GameObject.Find("ScoreLabel");
			if(gameObj != null)
			{
				score = gameObj.transform;
			}
		}
		if(score == null)
			return;
		
		// Groups thousands with at least one digit shown: 1234567 becomes 1,234,567 and 0 becomes
		// 0.
		string voo = string.Format("{0:###,##0}", duckHuntScore);
		score.SetText(voo); 
	}
	
	/// <summary>
	/// Spawn bookkeeping for updateDuckSpawns. spawnTimer counts down per frame, ducksActive
	/// mirrors duckList.Count, and numSpawned counts every spawn this round.
	/// </summary>
	private int numDucks = 100;
	private float spawnTimer = 1;
	private int ducksActive;
	private int numSpawned;
	
	
	//
	float maxSpawnDelayEasy = 3;
	/// <summary>
	/// Each easy/hard pair below is blended by the difficulty fraction in updateDuckSpawns.
	/// setupGamePlayStats fills the unmarked pairs from the mini-game data or from the duck or
	/// varmint fields.
	/// </summary>
	float maxSpawnDelayHard = 0.5f;
	public float maxSpawnDelayEasyDuck = 4;
	public float maxSpawnDelayHardDuck = 0.5f;
	
	public float maxSpawnDelayEasyVarmint = 5;
	public float maxSpawnDelayHardVarmint = 0.5f;
	
	int maxAliveEasy = 2;
	int maxAliveHard = 10;
	public int maxAliveEasyDuck = 3;
	public int maxAliveHardDuck = 8;
	
	public int maxAliveEasyVarmint = 3;
	public int maxAliveHardVarmint = 8;
	
	[HideInInspector]
	public float varmintPopupWaitTime = 5;
	public float popupTimeEasy = 8;
	public float popupTimeHard = 3;
	
	int NumDuckMaxDiff = 120;
	public int maxDiffNumSpawnDuck = 120;
	public int maxDiffNumSpawnVarmint = 150;
	
	public float duckStartSpeedMult = 0.4f;
	
	/// <summary>
	/// Data from miniGameData takes precedence. Without it, the duck or varmint inspector values
	/// are used, depending on MiniGameManager.m.duckShoot. Only the data path sets maxPlayTime, so
	/// the other paths fall back to 120 s. Example: a Time Limit in Minutes of 1.5 gives 90 s.
	/// </summary>
	private void setupGamePlayStats()
	{
		// Without a MiniGameManager there is nothing to configure, so the whole object is switched
		// off.
		if(MiniGameManager.m == null)
		{
			gameObject.SetActive(false);
			return;
		}
		if (miniGameData != null)
		{
			maxPlayTime = miniGameData["Time Limit in Minutes"].Float() * 60.0f;
			maxSpawnDelayEasy = miniGameData["Spawn Delay"].FloatRange()[0];
			maxSpawnDelayHard = miniGameData["Spawn Delay"].FloatRange()[1];
			
			maxAliveEasy = miniGameData["Max Alive"].IntRange()[0];
			maxAliveHard = miniGameData["Max Alive"].IntRange()[1];
			
			NumDuckMaxDiff = miniGameData["Max Difficulty After Number Of Kills"].Int();
		}
		else if(MiniGameManager.m.duckShoot)
		{
			maxSpawnDelayEasy = maxSpawnDelayEasyDuck;
			maxSpawnDelayHard = maxSpawnDelayHardDuck;
			
			maxAliveEasy = maxAliveEasyDuck;
			maxAliveHard = maxAliveHardDuck;
			
			NumDuckMaxDiff = maxDiffNumSpawnDuck;
		}
		else
		{
			maxSpawnDelayEasy = maxSpawnDelayEasyVarmint;
			maxSpawnDelayHard = maxSpawnDelayHardVarmint;
			
			maxAliveEasy = maxAliveEasyVarmint;
			maxAliveHard = maxAliveHardVarmint;
			
			NumDuckMaxDiff = maxDiffNumSpawnVarmint;
		}
		//
		if (maxPlayTime <= 0)
		{
			maxPlayTime = 120;
		}
	}
	
	private void changeStateResults()
	{
		ChangeState(HuntState.results);
	}
	/// <summary>
	/// Values outside 0..100 reset the bonus to 0 rather than being clamped.
	/// </summary>
	public void setScoreBonusPercent(int bonus)
	{
		if(bonus >= 0 && bonus <= 100)
		{
			scoreBonusPercent = bonus;
		}
		else
		{
			scoreBonusPercent = 0;
		}
	}
	//
	public AnimalAi updateDuckSpawns(GameObject deadDuck, bool shot, bool forceSpawn = false)
	{	
		// Spawn Duck Variables
		float diff = ((float)spawnDuckID / (float)NumDuckMaxDiff);
		// Serves two roles. Update_StatePlay calls it with no dead duck to run the spawn timer,
		// and callers pass a dead duck to score it and update the live count. forceSpawn skips the
		// timer. Returns the spawned AnimalAi, or null when nothing spawned.
		diff = Mathf.Clamp01(diff);
		
		// With the duck defaults and spawnDuckID 60 out of 120, diff is 0.5. The delay is then
		// Lerp(4, 0.5, 0.5) = 2.25 s and the live cap is Lerp(3, 8, 0.5) = 5.5, which truncates to
		// 5.
		float maxSpawnDelay = Mathf.Lerp(maxSpawnDelayEasy, maxSpawnDelayHard, diff);
		float numAlive = Mathf.Lerp(maxAliveEasy, maxAliveHard, diff);
		varmintPopupWaitTime = Mathf.Lerp(popupTimeEasy, popupTimeHard, diff);
		
		int maxAlive = (int)numAlive;
		if(spawnQuickBool){
			maxSpawnDelay = 0.1f;
			maxAlive = 50;
		}
		
		
		// Quest and achievement kills are reported before the state check below, so kills that
		// land during results or gameOver still count there.
		if(shot)
		{
			QuestManager.OnAnimalKilled(deadDuck);
			Achievements.OnAnimalKilled(deadDuck);
		}
		
		// No scoring or spawning happens once the round is over.
		if(state == HuntState.results || state == HuntState.gameOver)
			return null;
		
		// When the duck budget is spent, the round ends only after the last active duck is gone.
		// Until then, the method returns without scoring.
		if(numDucks <= 0)
		{
			if(ducksActive <= 0)
			{
				Debug.LogWarning("updateDuckSpawns() DUCK HUNT GAME OVER, NO MORE DUCKS! ");
	    		debugPrintDuckStats();
    			ChangeState(HuntState.results);
			}
    		return null;
		}
		
		bool waitTimerGo = false;
		// Reward for dying
		if(deadDuck != null)
		{
			if(shot)
			{
				// Example with Score2x on: a killScore of 100 adds 200, and rainMaker adds 20
				// more. From 1000 that gives 1220. A 10% bonus then adds 122 of the whole running
				// total, giving 1342, and a streak of 3 adds 60, giving 1402. The integer division
				// drops fractions.
				int scoreMult = 1;
				if(BoostMangerScript.m.Score2xActive)
				{
					scoreMult = 2;
				}
				
				int killScore = 100;
				//
				AnimalAi deadDuckAi = deadDuck.GetComponentInChildren<AnimalAi>();
				if(deadDuckAi!=null && deadDuckAi.killScore > 0)
					killScore = deadDuckAi.killScore;
				duckHuntScore += (killScore * scoreMult);
				
				if(currentWeapon.ability == projectileWeapon.weaponAbility.rainMaker)
				{
					duckHuntScore += (10 * scoreMult);//some bonus for rainmaker
				} 
				if(scoreBonusPercent > 0)
				{
					duckHuntScore += (duckHuntScore*scoreBonusPercent/100);
				} 
				
				if(KillStreakScript.m != null && KillStreakScript.m.CurKillStreak > 0 )
				{
					duckHuntScore += ( KillStreakScript.m.CurKillStreak * 10 * scoreMult);
				}
				updateScore();
				if(deadDuckAi != null)
				{
					duckList.Remove(deadDuckAi);
				}
				realDuckHuntScore = duckHuntScore;
			}
			
			// ducksActive ends up equal to duckList.Count. Only a shot duck that has an AnimalAi
			// is removed from the list here.
			ducksActive--;
			ducksActive = duckList.Count;
		}
		else
		{
			// The timer runs only on per-frame calls. A spawn fires when it has expired and the
			// live count is under the cap.
			spawnTimer -= Time.deltaTime;
			if((spawnTimer <= 0 && ducksActive < maxAlive) || waitTimerGo)
			{
				waitTimerGo = true;
				// In varmint mode the first two resets use the difficulty delay. Every other reset
				// waits 3 s, so later spawns come at most every 3 s, however hard the difficulty
				// gets.
				if(!MiniGameManager.m.duckShoot && numSpawned <2)
				{
					spawnTimer = maxSpawnDelay;
				}
				else
				{
					spawnTimer = 3;//check again every 3 seconds...
				}
			}
		}
		
		if(forceSpawn)
			waitTimerGo = true;
			
		if(waitTimerGo)
		{
			AnimalSpawnPoint randomPos;
			bool popup = false;
			// Duck mode picks a non-popup point in any zone of 0 or above. Varmint mode asks for a
			// popup point half the time. The level must provide a matching point, because the
			// result is used without a null check.
			if(MiniGameManager.m.duckShoot)
			{
				popup = false;
				int closestSPAnimalzone =0; 
				randomPos = getAnySpawnPoint(popup, closestSPAnimalzone);
			}
			else
			{
				if(Random.Range(0,100) < 50)
				{
					popup = true;
				}
				randomPos = getAnySpawnPoint(popup);
			}
			
			Vector3 pos = randomPos.transform.position; 
			
			//choose duck or varmint
			GameObject randomPrefab = duckPrefabsSoft[0];
			if(!MiniGameManager.m.duckShoot)
				randomPrefab = varmintPrefabsSoft[0];
			
			if(specialDuckTimer > 0)
			{
				if(MiniGameManager.m.duckShoot)
				{
					randomPrefab = duckPrefabsCash[specialDuck];
				}
				else
				{
					randomPrefab = varmintPrefabsCash[specialDuck];
				}
			}
			
			GameObject go = (GameObject)Instantiate(randomPrefab, pos, randomPos.transform.rotation);
			
			if(go != null)
			{
				go.transform.forward = randomPos.transform.forward;
				// Ducks are spawned at double scale and varmints at unit scale.
				if(MiniGameManager.m.duckShoot)
				{
					go.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
				}
				else
				{
					go.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				AnimalAi ai = go.GetComponent<AnimalAi>();
				ai.enabled = true;
				
				ai.popup = popup;
				// Popup spawns start in the popup state; others keep the prefab's initial state.
				if(popup)
				{
					ai.changeState(AnimalAi.animalStates.varmintShootPopup);
				}
				
				ai.spawnPoint = randomPos;
				
				// The duck is tracked in duckList, and ducksActive is re-synced to the list so
				// that scoring and the game-over test read the same count.
				duckList.Add(ai);
				numSpawned ++;
				
				ducksActive ++;
				ducksActive = duckList.Count;
				
				// The container is created on the first spawn. ducksTurnBack finds ducks through
				// its children.
				if(duckContainer == null)
				{
					duckContainer = new GameObject("duckContainer");
					duckContainer.transform.position = Vector3.zero;
				}
				if(duckContainer != null)
				{
					go.transform.parent = duckContainer.transform;
				}
				
				return ai;
			}
		}
		return null;
	}
	
	protected override void AWAKE()
	{
		// Order matters here. miniGameData must be fetched before setupGamePlayStats reads it, and
		// m is set before base.AWAKE runs.
		if(MiniGameManager.m == null)
		{
			gameObject.SetActive(false);
			return;
		}
		miniGameData = MiniGameManager.m.currentMiniGameData;
		//
		ready = false;
		miniGame = true;
		numDucks = totalNumSpawnDucks;
		
		freezeTimer = 0;
		setupGamePlayStats();
		
		m = this;
		base.AWAKE();
		
		if(miniGameData == null)
		{
			Debug.LogError("tooldata miniGameData == null !!!!!!");
		}
		// Registers this controller as the starting menu. The camera, buttons and UI roots are
		// then cached by name from the children.
		MenuController.SetStartingMenu(this, false);
		huntCam = FindObjectOfType(typeof(HuntCamera)) as HuntCamera;
		
		
		// _camera comes from the MenuController base and is handed to the input system for touch
		// raycasts.
		INPUT.touchCamera = _camera;
		
		btnPauseResume = GetButton("PauseResume");
		btnScopeInOut = GetButton("ScopeButton");
		btnReload = GetButton("Reload");
		btnFire = GetButton("FireWeapon");
		btnStrafeLeft = GetButton("StrafeLeft");
		btnStrafeRight = GetButton("StrafeRight");
		btnDodgeLeft = GetButton("DodgeLeft");
		btnDodgeRight = GetButton("DodgeRight");
		btnDodgeBlock = GetButton("DodgeBlock");
		
		btnResultsContextual = GetButton("Results Button");
		
		rareAnimalSpawned = GetSprite("RareAnimalPopup");
		
		uiPause_root = GameUtil.FindChild(gameObject, "Pause UI");
		uiPause_main = GameUtil.FindChild(uiPause_root, "pauseMenu_main");
		uiPause_exitConfirm = GameUtil.FindChild(uiPause_root, "pauseMenu_exitConfirm");
		uiPause_boostPurchase = GameUtil.FindChild(uiPause_root, "PopupBoostMenu");
		// The pause UI starts hidden; the pause and play states toggle it later.
		uiPause_root.SetActive(false);
		uiPause_main.SetActive(false);
		uiPause_exitConfirm.SetActive(false);
		
		uiPlay_main = GameUtil.FindChild(gameObject, "Hunting UI");
		uiPlay_unscopedView = GameUtil.FindChild(uiPlay_main, "Unscoped");
		uiPlay_scopedView = GameUtil.FindChild(uiPlay_main, "Scoped");
		uiPlay_objectiveRoot = GameUtil.FindChild(uiPlay_main, "Objective");
		txtObjective = GameUtil.FindChild(uiPlay_main, "ObjText").GetComponent<tk2dTextMesh>();
		txtTimer = GameUtil.FindChild(uiPlay_main,"TxtTimer").GetComponent<tk2dTextMesh>();
		// Fills the 13 ammo slots by name; bullets.Length sets how many are looked up.
		for(int i = 0; i < bullets.Length; i++)
		{
			bullets[i] = GameUtil.FindChild(uiPlay_main, "Bullet" + i);
		}
		
		// Live animals are parented under the first container. AnimalKilled moves corpses to the
		// second.
		animalsAliveContainer = new GameObject("AnimalsAlive Container").transform;
		animalsKilledContainer = new GameObject("AnimalsKilled Container").transform;
		
		SetupBoostUI();
		
		killCountDisplay = FindObjectOfType(typeof(KillCountDisplayManager)) as KillCountDisplayManager;
		// The kill counter stays for survival and time-trial missions and is destroyed for
		// objective missions.
		if(killCountDisplay != null)
		{
			switch(PlayerData.m.currentMission.missionType)
			{
				case MissionType.survival:
				case MissionType.timeTrial: break;
				case MissionType.useObjectives: Destroy(killCountDisplay.gameObject); break;
			}
		}
		
		SpawnEnvironmentEffects();
	}
	
	void SetupBoostUI()
	{
	}
	void SetupTutorials()
	{
	}
	
	
	/// <summary>
	/// Spawns asset bundles, loads the tutorial prefab, and caches spawn points, exit points and
	/// the floor height from the scene object named Ground, which defaults to 0. Mini-game rounds
	/// then spawn their first animal, and missions spawn by type.
	/// </summary>
	void Start()
	{
		if(PlayerData.m != null)
		{
			PlayerData.m.SpawnAllBundles();
		}
		else
		{
			Debug.LogError("PlayerData.m is null at this point !");
		}
		
		GameObject tutorial = Res.Load("DuckShootTutorial", string.Empty); 
		tutorial.transform.position = Vector3.zero;
		GameObject.Find ("Directional light").light.renderMode = LightRenderMode.ForceVertex;
		
		spawnPoints = FindObjectsOfType(typeof(AnimalSpawnPoint)) as AnimalSpawnPoint[];
		exitPoints = FindObjectsOfType(typeof(AnimalExitPoint)) as AnimalExitPoint[];
		GameObject groundObj = GameObject.Find("Ground");
		FloorHeight = 0.0f;
		if(groundObj != null)
		{
			FloorHeight = groundObj.transform.position.y;
		}
		
		timeLeftLabel = this.transform.FindRecursive("TimeLeftLabel");
		
		// Outside mini-games, spawn points are dropped to floor height so animals start on the
		// ground whatever their authored height.
		if(!miniGame)
		{
			foreach(AnimalSpawnPoint sp in spawnPoints)
			{//spawning animals from passed points horizontal, no matter the angle
				Vector3 p = sp.transform.position;
				p.y = FloorHeight; 
				sp.transform.position = p;
			}
		}
		
		if(miniGame)
		{
			duckStatsInit();
			
			// For duck hunting, one duck is spawned at once and left disabled. The play state
			// enables it.
			if (miniGameData["Mini Game Type"] == "Duck Hunting")
			{
		    	AnimalAi spawnedAi = updateDuckSpawns(null, false, true);
				if(spawnedAi != null) 
				{ 
					spawnedAi.enabled = false;
				
				
					AnimalSpawnPoint closestPoint = null;
					float min = float.MaxValue;
			    	foreach (AnimalSpawnPoint sp in spawnPoints)
					{
						// Picks the spawn point nearest the world origin, with each distance
						// jittered by a random unit vector, so points at similar distances win at
						// random.
						float sqrDist = (sp.transform.position + Random.onUnitSphere).sqrMagnitude;
						if( sqrDist < min)
						{
							min = sqrDist;
							closestPoint = sp;
						}
					}
					if(closestPoint != null)
					{
						spawnedAi.spawnPoint = closestPoint;
						spawnedAi.transform.position = closestPoint.transform.position;
						spawnedAi.transform.forward = closestPoint.transform.forward;
					}
				}
			}
		}
		else
		{
			
			// Objective and time-trial missions spawn their whole roster at once. Survival removes
			// the rare-animal popup and spawns one animal at a time.
			switch(PlayerData.m.currentMission.missionType)
			{
		    case MissionType.useObjectives:
				Debug.LogWarning("SpawnAnimals_ObjectiveMission()  MissionType.useObjectives");
		       	SpawnAnimals_ObjectiveMission();
		        break;
		    case MissionType.survival:
				Debug.LogWarning("SpawnAnimals_ObjectiveMission()  MissionType.survival");

		       	Destroy(rareAnimalSpawned.gameObject);
		        StartCoroutine(CO_SpawnAnimals_SurvivalMode());
		        break;
		    case MissionType.timeTrial:
				Debug.LogWarning("SpawnAnimals_ObjectiveMission()  MissionType.timeTrial");
		       	SpawnAnimals_ObjectiveMission();
		        break;
			}
		}
		
		// The camera stays off until WaitForReady or the play state enables it.
		if(huntCam != null)
		{
		    huntCam.enabled = false;
		}
		else
		{
		    Debug.LogError("huntcam is null at this point!");
		}
		
		ChangeState(HuntState.initializing);
		findCrossHair();
		Debug.Log("HuntController Start DONE \n" + Time.timeSinceLevelLoad);
		
	}//end Start()
	void OnLevelWasLoaded()
	{
		GetWaterCollision();
		
	}

	
	/// <summary>
	/// Does nothing once a collider is cached. Otherwise it looks for the scene object named
	/// WaterCollision, which may leave the field null.
	/// </summary>
	public void GetWaterCollision()
	{
		if(WaterBoxCollider != null)
			return;
		
		GameObject WaterCollisionGO = GameObject.Find("WaterCollision");
		if(WaterCollisionGO != null)
		{
			WaterBoxCollider = WaterCollisionGO.GetComponent<BoxCollider>();
		}
	}	
	
	/// <summary>
	/// Looks up missing crosshair sprites under this object. Duck mode shows the wide crosshair and
	/// records its scale as the base for setReticleScaleUp; other modes show the precise one.
	/// </summary>
	void findCrossHair()
	{
		Transform t;
		if(crossHairWide == null)
		{
			t = GameUtil.FindChild(transform, "Crosshair");
			crossHairWide = t.GetComponentInChildren<tk2dSprite>();
		}
		if(crossHairPrecise == null)
		{
			t = GameUtil.FindChild(transform, "CrosshairPrecise");
			crossHairPrecise = t.GetComponentInChildren<tk2dSprite>();
		}
		
		if(crossHairWide == null || crossHairPrecise == null)
		{  
			Debug.LogError("MISSING CROSSHAIR SPRITES!!!!");
			return;
		}
		
		if(MiniGameManager.m.duckShoot == true)
		{
			crossHairWide.renderer.enabled = true;
		   	crossHairPrecise.renderer.enabled = false;
		
			shotgunCrosshairBaseScale = crossHairWide.scale;
		   	setReticleScaleUp(1f);
		}
		else
		{
			crossHairWide.renderer.enabled = false;
		   	crossHairPrecise.renderer.enabled = true;
		}
	}
	
	[HideInInspector]
	public Vector3 shotgunCrosshairBaseScale;
	/// <summary>
	/// Scales from the recorded base, not from the current scale, so repeated calls do not
	/// compound: 1.5 always means 150% of the base.
	/// </summary>
	public void setReticleScaleUp(float mul)
	{
		crossHairWide.scale = shotgunCrosshairBaseScale * mul;
	}
	
	
	/// <summary>
	/// Passing true shows the precise sprite and hides the wide one; false does the opposite.
	/// setCrossHairPrecise has the same effect and also logs.
	/// </summary>
	public void setCrossHairWide(bool precise)
	{
		if(crossHairPrecise == null || crossHairWide == null)
		{
			Debug.LogWarning("missing crossHair sprite !!!!!!!!!!!!!!!!!!!!!");
			return;
		}
		crossHairWide.renderer.enabled = !precise;
		crossHairPrecise.renderer.enabled = precise;
	
	}
	public void setCrossHairPrecise(bool precise)
	{
		if(crossHairPrecise == null || crossHairWide == null)
		{
			Debug.LogWarning("missing crossHair sprite !!!!!!!!!!!!!!!!!!!!!");
			return;
		}
		Debug.LogWarning("setCrossHairPrecise !!!!!!!!!!!!!!!!!!!!! = " + precise);
		crossHairWide.renderer.enabled = !precise;
		crossHairPrecise.renderer.enabled = precise;
	
	}
	
	const float cycleCurrentObjFrequency = 15;
	float currentObjCycleTimer;
	public void CycleCurrentObjective()
	{
	}
	
	/// <summary>
	/// Returns a random exit point, or Vector3.zero with an error when the level has none.
	/// </summary>
	public Vector3 GetExitPos()
	{
		if (exitPoints.Length > 0)
		{
			return exitPoints[Random.Range(0, exitPoints.Length)].transform.position;
		}
		Debug.LogError("couldn't find exit node for ai to run to !!");
		return Vector3.zero;
	}
	
	/// <summary>
	/// Starts at a random index and walks backward with wraparound for Length - 2 more checks. With
	/// 5 points and a start at 2, it checks 2, 1, 0 and 4, and returns null if none match.
	/// Non-popup points are not marked used. Popup points are marked used, but the first random
	/// pick ignores the used flag.
	/// </summary>
	private AnimalSpawnPoint getAnySpawnPoint(bool popUp, int closestZone = 0)
	{
		if(!popUp)
		{
			int size = spawnPoints.Length;
			int idx = Random.Range(0, size); 
			
			if(!spawnPoints[idx].popupPoint && spawnPoints[idx].zone >= closestZone)	{  return spawnPoints[idx];				}
			int tries = spawnPoints.Length-2;
			while(tries > 0)
			{
				tries --;
				idx--;	if(idx < 0)	idx = spawnPoints.Length-1;
				if(!spawnPoints[idx].popupPoint && spawnPoints[idx].zone >= closestZone)	{return spawnPoints[idx];			}
			}
		}
		else
		{
			// TRY TO FIND A POPUP SPAWN POINT INSTEAD!
			int size = spawnPoints.Length;
			int idx = Random.Range(0, size); 
			
			if(spawnPoints[idx].popupPoint && spawnPoints[idx].zone >= closestZone)	
			{ 
				spawnPoints[idx].used = true;
				return spawnPoints[idx];
			}
			int tries = spawnPoints.Length-2;
			while(tries > 0)
			{
				tries --;
				idx--;	if(idx < 0)	idx = spawnPoints.Length-1;
				if(spawnPoints[idx].popupPoint  &&  !spawnPoints[idx].used && spawnPoints[idx].zone >= closestZone)	
				{  
					spawnPoints[idx].used = true;
					return spawnPoints[idx];
				}  
			}
		}
		return null;
	}
	
	
	/// <summary>
	/// Survival missions, or any mission still initializing, search for an unused point in the zone
	/// matching the animal's proximity, then for any unused point, and finally take a random one.
	/// Otherwise the method picks at random among points in zones above 3, or among all points when
	/// none exist.
	/// </summary>
	private AnimalSpawnPoint getUnusedSpawnPoint(float proximity)
	{
		if(PlayerData.m.currentMission.missionType == MissionType.survival  ||  state == HuntState.initializing)
		{
			int size = spawnPoints.Length;
			int idx = Random.Range(0, size); 
			int tries = 0;
			
			// The zone is the proximity minus 5, divided by 10 and truncated. A proximity of 27
			// gives 2.2, so zone 2. A proximity of 3 gives -0.2, which truncates toward zero to
			// zone 0.
			float proxZ = (proximity - 5.0f) / 10.0f;
			int zn = (int)proxZ;
			for(; tries < size; tries ++)
			{
				//find a spawner in the requested zone.
				if(!spawnPoints[idx].used && spawnPoints[idx].zone == zn)
				{
					spawnPoints[idx].used = true;
					return spawnPoints[idx];
				}
				idx++;
				
				if(idx >= size)
					idx = 0;
			}
			Debug.LogWarning("WARNING, animal couldn't find an unused spawn point in requested range zone:" + zn);
			
			tries = 0;
			for(; tries < size; tries ++)
			{
				//find any unused spawner.
				if(!spawnPoints[idx].used)
				{
					spawnPoints[idx].used = true;
					return spawnPoints[idx];
				}
				idx++;
				if(idx >= size)
					idx = 0;
			}
			
			
			Debug.LogWarning("WARNING, animal couldn't find ANY unused spawn point in this level... add more !!!");
		}
		else
		{
			List<AnimalSpawnPoint> filter = new List<AnimalSpawnPoint>();
			foreach(AnimalSpawnPoint p in spawnPoints)
				if(p.zone > 3)
					filter.Add(p);
					
			if(filter.Count == 0)
				filter = spawnPoints.ToList<AnimalSpawnPoint>();
			
			return filter[Random.Range(0, filter.Count)];
		}
		return spawnPoints[Random.Range(0, spawnPoints.Length)];
	}
	
	/// <summary>
	/// Walks the groups named Shaking Bush Group 1, 2 and so on until a name is not found,
	/// destroying every group except the mission's. A gap in the numbering stops the walk there.
	/// </summary>
	void SelectShakingBushGroup()
	{
	    int i = 1;
	    while(true)
	    {
	        GameObject go = GameObject.Find("Shaking Bush Group " + i);
	        i++;
	        if(go == null)
	        {
	            break;
	        }
	        if(go.name != PlayerData.m.currentMission.shakingBushGroup)
	        {
	            Destroy(go);
	        }
	    }
	}
	
	/// <summary>
	/// Starts at a random tagged bush and wraps around once, returning the first bush that still
	/// has room for another animal, or null.
	/// </summary>
	private BushShake FindShakingBush()
	{
	    GameObject[] allBushes = GameObject.FindGameObjectsWithTag("spawnbush");
	    int count = allBushes.Length;
	    if(count > 0)
	    {
	        int idx = Random.Range(0, allBushes.Length);
	        for (int i = 0; i < count; i++)
	        {
	            BushShake b = allBushes[idx].GetComponent<BushShake>();
	            if(b != null)
	            {
	                if(b.NumberToSpawn < b.MaxAnimals)
	                {
	                    return b;
	                }
	            }
	            else
	            {
	                Debug.LogError("shaking bush missing component error");
	            }
	            idx = (idx + 1) % count;
	        }
	    }
	    return null;
	}
	
	void SpawnEnvironmentEffects()
	{
	}
	
	/// <summary>
	/// Instantiates at the origin and registers the animal in animalsAlive and allAnimals. Flyers,
	/// rabbits, hares and turkeys may hide in a shaking bush: flyers always when a bush is found,
	/// the others with an 80% chance. Animals not hidden are moved to a spawn point.
	/// </summary>
	private AnimalAi SpawnAnimal(AnimalData animalToSpawn)
	{
		bool shootingBush = false;
		bool inBush = false;
		BushShake bush = null;
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		
		AnimalAi ai = AnimalData.Instantiate(animalToSpawn, pos, rot).myAI;
		ai.transform.parent = animalsAliveContainer;
		animalsAlive.Add(ai);
		allAnimals.Add(ai);
		
		string animalNameLower = animalToSpawn.name.ToLower();
		// The name test is a lowercase substring match, so any animal name containing rabbit, hare
		// or turkey counts.
		if(ai.canFly || animalNameLower.Contains("rabbit") || animalNameLower.Contains("hare") || animalNameLower.Contains("turkey"))
		{
			shootingBush = true;
			birdVarmintHunt = true;
			bush = FindShakingBush();
			if(bush != null)
			{
				if(ai.canFly || Random.value < 0.8f)
				{
					inBush = true;
				}
			}
		}
		if(!inBush)
		{
			AnimalSpawnPoint sp;
			
			// Mini-games take any non-popup point. Missions pick by the animal's proximity stat.
			if(miniGame){  sp = getAnySpawnPoint(false, 0);	}
			else		{  sp = getUnusedSpawnPoint(ai.statProximity);				}
			
			
			pos = sp.transform.position;
			ai.transform.position = pos;
			
			// Only the yaw of the spawn point is kept, so animals stand upright even on tilted
			// points.
			Vector3 faceThat = sp.transform.eulerAngles;
			faceThat.x = 0;
			faceThat.z = 0;
			ai.transform.eulerAngles = faceThat;
		}
		
		// A bush-capable animal is registered with the bush even when it spawned outside it.
		// setMyBush then receives inBush false.
		if(shootingBush && bush != null)
		{
			if(bush.addSpawnAnimal(ai.gameObject))
			{
				ai.setMyBush(bush, inBush);
			}
		}
		
		return ai;
	}
	
	private void SpawnAnimals_ObjectiveMission()
	{
		foreach(AnimalData animal in PlayerData.m.currentMission.animals.Values)
		{
			int count = 0;
			// Animals with no count entry spawn zero times, because TryGetValue leaves the count
			// at 0.
			PlayerData.m.currentMission.amountToSpawn.TryGetValue(animal, out count);
			Debug.Log("Spawn " + count + " " + animal.name);
			for(int i = 0; i < count; i++ )
			{
				AnimalAi ai = SpawnAnimal(animal);
			}
		}
		Mission.RareAnimalSpawn rare = PlayerData.m.currentMission.TryGetRareAnimalSpawn();
		if(rare != null)
		{
			rareAnimalDidSpawn = true;
			// With an icon name, the generic popup sprite is replaced by the animal's icon at the
			// same position and parent. The temporary sprite collection object is destroyed once
			// the icon exists.
			if(!string.IsNullOrEmpty(rare.animal.rarePopupIcon))
			{
				GameObject spriteCollection = MenuController.SpawnSpriteCollectionPrefab("RareAnimalIcons");
				tk2dSprite realAnimalSprite = MenuController.CreateIcon(
					MenuController.GetIcon(rare.animal.rarePopupIcon, spriteCollection),
					rare.animal.rarePopupIcon,
					rareAnimalSpawned.transform.position,
					Quaternion.identity,
					rareAnimalSpawned.transform.parent
				);
				Destroy(rareAnimalSpawned.gameObject);
				rareAnimalSpawned = realAnimalSprite;
				Destroy(spriteCollection.gameObject);
			}
			for(int i = 0; i < rare.amountToSpawn; i++)
			{
				SpawnAnimal(rare.animal);
			}
		}
		else
		{
			// Without a rare spawn, the popup sprite is not needed and is removed.
			Destroy(rareAnimalSpawned.gameObject);
		}
		
		
	}
	
	Dictionary<AnimalData, int> spawnCount = new Dictionary<AnimalData, int>();
	/// <summary>
	/// Spawns one animal from among the species spawned least so far. Counts of deer 2, bear 1 and
	/// fox 1 give a random pick between bear and fox, and the chosen species' count then goes up by
	/// one. AnimalKilled restarts this for each survival kill.
	/// </summary>
	private IEnumerator CO_SpawnAnimals_SurvivalMode()
	{
	    int leastSpawnedCount = -1; // The count of the animal that has been spawned least
		foreach(AnimalData animal in PlayerData.m.currentMission.animals.Values)
	    {
	        int numTimeThisAnimalSpawned = 0;
	        spawnCount.TryGetValue(animal, out numTimeThisAnimalSpawned);
	        if(leastSpawnedCount == -1 || numTimeThisAnimalSpawned < leastSpawnedCount)
	        {
	            leastSpawnedCount = numTimeThisAnimalSpawned;
	        }
	    }
	    List<AnimalData> possibleAnimals = new List<AnimalData>();
	    foreach(AnimalData animal in PlayerData.m.currentMission.animals.Values)
	    {
	        int numTimeThisAnimalSpawned = 0;
	        spawnCount.TryGetValue(animal, out numTimeThisAnimalSpawned);
	        if(numTimeThisAnimalSpawned <= leastSpawnedCount)
	        {
	            possibleAnimals.Add(animal);
	        }
	    }
	    
	    AnimalData animalToSpawn = possibleAnimals[Random.Range(0, possibleAnimals.Count)];
	    AnimalAi ai = SpawnAnimal(animalToSpawn);
	    int numSpawns = 0;
	    if(spawnCount.TryGetValue(animalToSpawn, out numSpawns))
	    {
	        spawnCount.Remove(animalToSpawn);
	    }
	    numSpawns ++;
	    spawnCount.Add(animalToSpawn, numSpawns);
		    
		// ---------
		
		// Wait until ready..
		while(!ai.ready)
		{
		    // The new animal stays disabled until its own setup is ready and the controller has
		    // left the initializing state.
		    yield return null;
		}
		
	    while(state == HuntState.initializing)
	    {
	        yield return null;
	    }
	    
	    ai.enabled = true;
	    
		Debug.Log("animal/bird setup is READY!");
	}


	public override void AllBundlesLoaded()
	{
		Debug.Log("HuntController AllBundlesLoaded()");
		
		// Runs when every bundle has loaded. It sets up sprites, hides the scope and lays out the
		// HUD before waiting for the animals and the player.
		DATA.TurnOffOnSprite(gameObject);
		
		SetScopeEnable(false);
		FormatGUI();
		
		Debug.Log("HuntController WaitForReady()  num animalsAlive=" + animalsAlive.Count);
		
		StartCoroutine(WaitForReady());
	}//AllBundlesLoaded
	
	/// <summary>
	/// Missions wait for every live animal to report ready, while mini-games wait for a weapon to
	/// be assigned. Weapons are then attached, the HUD is hidden, and the coroutine waits for
	/// fingers to lift, for up to 60 s. After that it enables AI and the camera, waits one fixed
	/// step and sets ready.
	/// </summary>
	private IEnumerator WaitForReady()
	{
		if(!miniGame)
		{
			bool allReady = false;
			while(!allReady)
			{
				foreach(AnimalAi ai in animalsAlive)
				{
					if(!ai.ready)
					{
						allReady = false;
						break;
					}
					allReady = true;
				}
				if(!allReady)
				{
					yield return null;
				} 
			}
		}
		
		Debug.Log("animalsDone, next = player");
		if(miniGame)
		{
			while(currentWeapon == null)
			{
				yield return null;
			}
		}
		else
		{
			while(!PlayerData.m.ready)	{	yield return null;	}
		}
		
		Debug.Log("player data ready");
		
		setupWeapon();
		
		uiPlay_main.SetActive(false);
		uiPause_root.SetActive(false);
		
		if(btnPauseResume != null)
			btnPauseResume.Enable(false);

		// Wait until touches are released, up to the timeout.
		float timeout = 60.0f;
		// The timeout is decremented inside the condition, so at 60 fps the wait ends after about
		// 3600 frames even if a finger stays down.
		while(Input.touchCount != 0 && (timeout -= Time.deltaTime) > 0) {
			yield return null;
		}


		Debug.Log("enable ai");
		foreach (AnimalAi ai in animalsAlive)
			ai.enabled = true;

		Debug.Log("animal data & ai  ready");
		
	    huntCam.enabled = true;
		
		yield return new WaitForFixedUpdate();
		
		Debug.Log("HuntController WaitForReady()  EXIT OK");
		ready = true;
	}//WaitForReady
	
	/// <summary>
	/// Shows at most one of the dangerous-hunt, shaking-bush and rare-animal tutorials at a time,
	/// in that order. Each waits for its object to be destroyed, which makes the reference compare
	/// as null. Yielding 10 just waits one frame.
	/// </summary>
	private IEnumerator CO_ShowEarlyTutorials()
	{
		// Disable by default....
		if(tutShakingBush != null) tutShakingBush.gameObject.SetActive(false);
		if(tutRareAnimals != null) tutRareAnimals.gameObject.SetActive(false);
		
		// Do the dangerous hunt LAST, since the player must be given camera control immediately after loading level.
		if(tutDangerousHunts != null)
		{
			// The loading screen is ended and the coroutine waits until its camera turns off
			// before giving control, so the player can move the camera while this tutorial shows.
			isDangerousHuntTutorial = true;
			
			LEVEL.m.EndLoading(Level.Hunting);
			while(LEVEL.m.LoadingScreen_Camera.enabled)
				yield return null;
			
			OnGotControl();
		}
			while(tutDangerousHunts != null)
				yield return 10;
			
		if(tutShakingBush != null)
		{
			tutShakingBush.gameObject.SetActive(true);
			
			LEVEL.m.EndLoading(Level.Hunting);
			while(LEVEL.m.LoadingScreen_Camera.enabled)
				yield return null;
			
			OnGotControl();
		}
			while(tutShakingBush != null)
				yield return 10;
				
		if(tutRareAnimals != null)
		{
			// The rare-animal tutorial is shown only if a rare animal actually spawned; otherwise
			// it is destroyed so the wait below finishes at once.
			if(rareAnimalDidSpawn)
			{
				tutRareAnimals.gameObject.SetActive(true);
				
				LEVEL.m.EndLoading(Level.Hunting);
				while(LEVEL.m.LoadingScreen_Camera.enabled)
					yield return null;
				
				OnGotControl();
			}
			else
				Destroy(tutRareAnimals.gameObject);
		}
			while(tutRareAnimals != null)
				yield return 10;
	}
	
	// -------
	
	public void CameraZoomInComplete()
	{
		// Called when the intro zoom ends. It gives control, starts play, and removes the
		// rare-animal popup after rareAnimalPopupDuration seconds.
		OnGotControl();
		huntCam.finishedZoom = true;
		ChangeState(HuntState.play);
		if(rareAnimalSpawned != null)
		{
			Invoke("DestroyRareAnimalSprite", rareAnimalPopupDuration);
		}
	}

	/// <summary>
	/// Maps the region text to a zone index. American is checked first, so North American gives 0.
	/// Unmatched regions only produce a warning.
	/// </summary>
	private void logCurrentMissionToServer(string missionGuid, string region)
	{
		// 0 = america, 1 = north, 2 = africa
		int zone = -1;
		if(region.ToLower().Contains("american"))
		{
			zone = 0;
		}
		else if(region.ToLower().Contains("north"))
		{
			zone = 1;
		}
		else if(region.ToLower().Contains("africa"))
		{
			zone = 2;
		}
		
		if(zone < 0)
		{
			Debug.LogWarning("FFFFFFFFFFFF FACEBOOKCONTROLLER logCurrentMissionToServer couldn't parse 'zone', NOT updating player mission to Server");
		}
	}
	
	private void DestroyRareAnimalSprite()
	{
		if(rareAnimalSpawned != null)
		{
			Destroy(rareAnimalSpawned.gameObject);
		}
	}
	
	// Weapon controls
	public void setupWeapon()
	{
		// Mini-games attach the weapons assigned to this controller. Missions attach the player's
		// weapons through the Weapon overload.
		weaponNode = HuntCamera.m.hands.transform;
	    if(miniGame)
	    {
	        if(currentWeapon != null)
	        {
	            if(initWeapon(currentWeapon, true))
	            {
	                currentWeapon.activeWeapon = true;
	            }
	        }
	        if(otherWeapon != null)
	        {
	            if(initWeapon(otherWeapon, false))
	            {
					Debug.Log("setupWeapon() otherWeapon=" + otherWeapon.name);
	                otherWeapon.activeWeapon = false;
	            }
	        }
	    }
	    else
	    {
	    	Debug.Log("NOT DUCKHUNT  AGGG!!");
	        if(initWeapon(PlayerData.m.currentWeapon, true))
	        {
	            currentWeapon.activeWeapon = true;
	        }
	        if(initWeapon(PlayerData.m.otherWeapon, false))
	        {
	            otherWeapon.activeWeapon = false;
	        }
	    }
	}
	
	/// <summary>
	/// Parents the weapon to the camera's hands with a zero local pose. Its skinned meshes update
	/// off screen and its animation always plays, so the gun keeps moving even when its bounds
	/// leave the view.
	/// </summary>
	private bool initWeapon(projectileWeapon pwepn, bool current)
	{
	if(pwepn.gameObject == null)
	    {
			Debug.LogError("null weapon gameobject !!!!");
	        return false;
	    }
	    GameObject go = pwepn.gameObject;
	    if(weaponNode == null)
	    {
	        weaponNode = HuntCamera.m.hands.transform;
	    }
	    go.transform.parent = weaponNode;
	    go.transform.localPosition = Vector3.zero;
	    go.transform.localRotation = Quaternion.identity;
		// automatically stop culling for all weapon renderers at this point
		SkinnedMeshRenderer[] cRenderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer sr in cRenderers)
		{
			sr.updateWhenOffscreen = true;
		}
		go.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		
		return true;
	}
	
	private bool initWeapon(Weapon wepn, bool current)
	{
		// Empty items are rejected before the game object is touched.
		if(UniqueToolItem.IsNullOrEmpty(wepn))
		{
			return false;
		}
		if(wepn.gameObject == null)
		{
			Debug.LogError("null weapon gameobject");
	        return false;
	    }
	    GameObject go = wepn.gameObject;
	    go.transform.parent = weaponNode;
	    go.transform.localPosition = Vector3.zero;
	    go.transform.localRotation = Quaternion.identity;
		// automatically stop culling for all weapon renderers at this point
		SkinnedMeshRenderer[] cRenderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer sr in cRenderers)
		{
			sr.updateWhenOffscreen = true;
		}
		go.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		
		return true;
	}
	
	
	
	/// <summary>
	/// Moves the prize button and the bullseye counter into the HUD's SnapLeft anchors. With a
	/// sprite collection, the timer icon is reused as a high-resolution bullet counter.
	/// </summary>
	public void AddShootingGalleryUI(ReportButton prizeButton, Transform bullseyeCounter, tk2dSpriteCollectionData shootingGalleryCollection)
	{
		btnGalleryPrizes = prizeButton;
		btnGalleryPrizes.transform.parent = uiPlay_unscopedView.transform.Find("SnapLeft");
		bullseyeCounter.parent = uiPlay_main.transform.Find("SnapLeft");
		bullseyeCounter.localPosition = new Vector3(0.099f, 0.704f, -0.1f);
		if(shootingGalleryCollection) {
			tk2dSprite timerIcon = GameUtil.FindChild(base.gameObject, "TimerIcon").GetComponent<tk2dSprite>();
			timerIcon.Collection = shootingGalleryCollection;
			timerIcon.SetSprite("bullet-counter");
			SpriteTextureLoader.m.LoadHiResTexture(timerIcon, true);
			timerIcon.scale = Vector3.one * 0.65f;
			timerIcon.transform.localPosition = new Vector3(-0.158f, 0.032f, 0f);
		}
	}
	
	public void FormatGUI()
	{
		GameObject swapWep = GameUtil.FindChild(uiPlay_main, "SwapWeapons");

		bool controlsEnabled = true;
		// Duck mode hides and disables the scope button; other modes show it.
		controlsEnabled = (!MiniGameManager.m.duckShoot);
		if(btnScopeInOut != null)
		{
			btnScopeInOut.Enable(controlsEnabled);
			tk2dSprite[] spriteRender = btnScopeInOut.GetComponentsInChildren<tk2dSprite>();
			foreach(tk2dSprite sprite in spriteRender)
			{
				sprite.renderer.enabled = controlsEnabled;
			}
		}
		
		// Without two weapons the swap button is disabled and destroyed.
		if(currentWeapon == null || otherWeapon == null)
		{
			if(swapWep!=null)
			{
				swapWep.GetComponent<ReportButton>().Enable(false);
				Destroy(swapWep);
			}
		}
		
		float PsLeftFromLeft = -0.385f;
		float bulletSpacing = 0.021f;
		
		// ----BUTTONS LEFT AND CENTER--------
		
 		bulletIdxOffset = bullets.Length - currentWeapon.statClipSize;
		
		// bulletIdxOffset is the number of slots the clip does not use, and the reload button sits
		// just past them. A clip of 5 gives an offset of 8, and x = -0.385 + 8 x 0.021 + 0.015 =
		// -0.202.
		Vector3 p = btnReload.transform.localPosition;
		p.x = PsLeftFromLeft + (bulletIdxOffset * bulletSpacing) + 0.015f;
		btnReload.transform.localPosition = p;
		
		RefreshBulletsGUI(currentWeapon.statClipSize); 	// Refresh bullets display
	}
	
	// GAME LOOP
	private float fps;
	private float smoothFPS = 0;
	private Vector3 oldMousePos = Vector3.zero;
	
	
	private bool collectedGameOver = false; //at the game Over loop

	
	void Update()
	{//update
		fps = 1/Time.deltaTime;
		// An exponential average that moves 5% toward the current frame rate each frame.
		smoothFPS += (fps - smoothFPS) * 0.05f;
		//
		if(reverseTimer > 0)
		{
			reverseTimer -= Time.deltaTime;
		}
		// When the special-spawn window ends, spawns fall back to the normal prefab.
		if(specialDuckTimer > 0)
		{
			specialDuckTimer -= Time.deltaTime;
			if(specialDuckTimer <= 0)
			{
				specialDuck = -1;
			}
		}
	    if(sloMo)
	    {
	        sloMoTime += Time.deltaTime;
	        myTimeDelta = Time.deltaTime;
	        // Converts the scaled delta back to real time: at a time scale of 0.05 a delta of
	        // 0.0008 is 0.016 real seconds.
	        sloMoRealDelta = Time.deltaTime / Time.timeScale;
	        sloMoRealTime += sloMoRealDelta;
	        
	        if(useAccelSloMoTime)
	        {
	            float current = Time.timeScale;
	            current += (sloMoTimeScaleFast - current) * 0.02f;
	            Time.timeScale = myTimeScale = current;
	        }
	    }
	    else
	    {
	        sloMoRealTime += Time.deltaTime;
	        sloMoRealDelta = Time.deltaTime;
	    }
		
		switch(state)
		{
			#region state initializing
			case HuntState.initializing:
			{
				// Leaves initializing as soon as every bundle has loaded.
				if(DATA.m.allBundlesLoaded)
		        {
		            ChangeState(HuntState.weaponSelect);
		        }
				break;
			}
			#endregion
			#region state weaponSelect
			case HuntState.weaponSelect:
			{
				break;
			}
			#endregion
			#region state results
			case HuntState.results:
			{
				//buttons controlled in Button_Pressed
				
				//xp bar count up & box counter up
				if(xpLerp < xpLerpTarg)
				{
					// The bar fills at 0.15 per second. Crossing 0.333, 0.666 and 0.999 unlocks
					// crates 1 to 3, each crossing firing once because it compares with the
					// previous frame's value. From -0.25, a full bar takes about 8.3 s.
					float lastXpLerp = xpLerp;
					
					xpLerp += Time.deltaTime*0.15f;
					
					if(lastXpLerp < 0.333f && xpLerp >= 0.333f)
					{
						cratesCanOpen = 1;
						resultBoxes[0].renderer.material.color = Color.white;
						resultFrames[0].color = Color.white;
						Instantiate(VFXboxAward, resultBoxes[0].transform.position, Quaternion.identity);
					}
					if(lastXpLerp < 0.666f && xpLerp >= 0.666f)
					{
						cratesCanOpen = 2;
						resultBoxes[1].renderer.material.color = Color.white;
						resultFrames[1].color = Color.white;
						Instantiate(VFXboxAward, resultBoxes[1].transform.position, Quaternion.identity);
					}
					if(lastXpLerp < 0.999f && xpLerp >= 0.999f)
					{
						cratesCanOpen = 3;
						resultBoxes[2].renderer.material.color = Color.white;
						resultFrames[2].color = Color.white;
						Instantiate(VFXboxAward, resultBoxes[2].transform.position, Quaternion.identity);
					}
					
					resultXpBar.ClipRect = new Rect(0f, 0f, Mathf.Clamp01(xpLerp), 1f);
					// On reaching the target the bar is snapped exactly, and a score burst plays
					// if any XP was earned.
					if(xpLerp >= xpLerpTarg)
					{
						xpLerp = xpLerpTarg;
						resultXpBar.ClipRect = new Rect(0f, 0f, Mathf.Clamp01(xpLerpTarg), 1f);
						if(MiniGameManager.m.lastMiniGameXp > 0)
						{
							Instantiate(VFXscore, resultXp.gameObject.transform.position, Quaternion.identity);
						}
					}
					
					
					//xp popup number counter
					float medScoreLerp = Mathf.Clamp01(xpLerp) / xpLerpTarg;
					float countedXp = medScoreLerp * MiniGameManager.m.lastMiniGameXp;

					string voo = Mathf.Max((int)countedXp,0).ToString();

					resultXp.SetText(voo);
				}
				break;
			}
			#endregion
			#region state play
			case HuntState.play:
			{
				Update_StatePlay();
				break;
			}
			#endregion
			#region state pause
			case HuntState.pause:
			{
				break;
			}
			#endregion
			#region state gameOver
			case HuntState.gameOver:
			{
				Update_StateGameOver();
				break;
			}
			#endregion


		}//end switch update
		
		
	}//end update

	/// <summary>
	/// Runs each play frame. It spawns in mini-games, advances the round clock unless frozen,
	/// starts the results sequence when time runs out, and handles double-tap and joystick input.
	/// </summary>
	void Update_StatePlay()
	{
		if(miniGame)
		{
			updateDuckSpawns(null, false);
		}
		
		if(freezeTimer <= 0)	timePlaying += Time.deltaTime;
		
		float timeLeft = maxPlayTime - timePlaying;
		
		// SetStateToResultsDelayed is reached on every frame after time runs out, and its guard
		// makes the later calls return early.
		if(timeLeft <= 0) //END THE DUCK GAME!
		{
			timeLeft = 0;
			
			SetStateToResultsDelayed();
		}
		// The remaining time is passed in minutes.
		timeLeftLabel.SetText(GameUtil.FormatTimeSpan(timeLeft / 60.0f));
		
		// Show/Hide scope on double tap
		if(INPUT.doubleTap)
		{
			SetScopeEnable(!scoped);
		}
		
		// Mission game-over checks wait until the camera's intro zoom has finished.
		if(huntCam.finishedZoom)
		{
			CheckForGameOver();
		}
		
		// Joystick input is read only when at least one controller is connected.
		if(Input.GetJoystickNames().Length > 0)
		{
			if(Input.GetButton("Fire1"))
			{
				if(miniGame)
				{
					currentWeapon.changeState(projectileWeapon.weaponStates.shoot);
				}
			}
		     
		    if(Input.GetButton("Fire3"))
			{
				if(miniGame)
		        	currentWeapon.changeState(projectileWeapon.weaponStates.reload);
			}
		     
			if(Input.GetButton("Fire2")|| Input.GetButton("Scope"))
			{
				SetScopeEnable(!scoped);
			}
		}
	}//end Update_StatePlay()
	
	bool tutorial_playerGivenFreeCash
	{
		get
		{
			return Client.GetBool("tutorial_playerGivenFreeCash", false);
		}
		set
		{
			Client.GetBool("tutorial_playerGivenFreeCash", value);
		}
	}
	
	void Update_StateGameOver()
	{
		// Waits out slow motion and the post-mission UI delay before handing the score to
		// MiniGameManager.
		if(slowMo)		return;
		if(gameOverUiDelay > 0){			gameOverUiDelay -= Time.deltaTime;
			if(gameOverUiDelay > 0) return;		}


		MiniGameManager.m.GameOver(duckHuntScore);   
		
	}//end Update_StateGameOver()
	
	// function shortcut to update mission timer display
	void UpdateMissionTimerText()
	{
		// Round up to display
		float t = missionTimer + 1;
		// One second is added before truncating, so the display rounds up: 59.3 s shows as 1:00
		// and 8.5 s as 09. Minutes are omitted when zero.
		int mins = (int)t / 60;
		int secs = (int)t % 60;
		string output = mins > 0 ? mins.ToString() + ":" : "";
		output += secs < 10 ? "0" + secs : secs.ToString();
		
		txtTimer.text = output;
		txtTimer.Commit();
	}
	
	// --
	
	void OnGUI()
	{
	}
	
	void DoCollectGameOver()
	{
		ChangeState(HuntState.gameOver);
	}
	
	/// <summary>
	/// Snaps the XP bar to one frame short of its target, so the results state's finishing branch
	/// still runs. Every crate still shown is then opened: unlocked ones are granted, and the rest
	/// are revealed in grey without being granted.
	/// </summary>
	void showUncollected()
	{
		if(xpLerp < xpLerpTarg)
		{
			xpLerp = xpLerpTarg - Time.deltaTime;
		}
		
		for(int i=0; i<3; i++)
		{
			if(resultBoxes[i].activeInHierarchy)
			{
				resultBoxes[i].SetActive(false);
				if(i < cratesCanOpen)
				{
					Instantiate(VFXboxCollect, resultBoxes[i].transform.position, Quaternion.identity);
					revealReward(i, true);
					resultFrames[i].color = Color.white;
				}
				else
				{
					revealReward(i, false);
					resultFrames[i].color = Color.grey;
				}
			}
		}
	}
	
	/// <summary>
	/// Rolls a drop from the crate's reward group, lets OnRevealRewardOverrideItem replace it, then
	/// applies or only previews it. The prize name, icon and rarity are written into the crate's
	/// reward display. Returns false when there is no data or no item.
	/// </summary>
	bool revealReward(int crateID, bool grantIt)
	{
		resultRewards[crateID].SetActive(true);
		if(miniGameData != null)
		{
			// The group key joins Group_Rewards_, the one-based crate number, an underscore and
			// the mini-game ID, so crate 0 uses group 1.
			string crateRewardsGroupKey = string.Format("{0}{1}_{2}", "Group_Rewards_", crateID + 1, miniGameData.ID);
			
			ViewableItem item = Rewards.GetItemDrop(miniGameData, GenericEditor.GetGroup(crateRewardsGroupKey), true, null);
			SerializableSortedStrings itemData = (item != null) ? item.Properties : null;
			if(OnRevealRewardOverrideItem != null)
			{
				itemData = OnRevealRewardOverrideItem(crateID, grantIt, itemData);
			}
			if(itemData == null)
			{
				Debug.LogError("Rewards.GetItemDrop() = NULL");
				return false;
			}
			string iconPath = null;
			SerializableSortedStrings uiData = null;
			if(grantIt) 
			{// Give the item and get it's resulting UI data
				uiData = Rewards.ApplyReward(itemData);
			}
			else
			{// Get UI data without granting the item
				uiData = Rewards.GetRewardUiData(itemData, true, false);
			}
			iconPath = ToolHelper.GetIconPathWithName(uiData);
			Debug.Log(string.Format("BOX {0} PRIZE, grantIt {1} iconPath = {2}\nuiData\n{3}", crateID, grantIt, iconPath, uiData));
			
			// GUI
			string prizeText = string.Format("{0}{1}", (uiData["Amount"].Int() <= 1 ? string.Empty : (uiData["Amount"] + " ")), uiData["Display Name"]);
			// The prize text built above prefixes the amount only when it is above 1, giving 3
			// Coins but a bare Coins for one.
			tk2dTextMesh tm = OBMELIA_Class_Extenders.FindChild(resultRewards[crateID], "TextMesh").GetComponent<tk2dTextMesh>();
			if(tm != null)
			{tm.text = prizeText;}
			
			Transform prizeIcon = OBMELIA_Class_Extenders.FindChild(resultRewards[crateID], "prizeIcon");
			prizeIcon.SetIconKeepSizePreserveRatio(iconPath, true);
			//=================================
			ToolHelper.SetRarityIcon(OBMELIA_Class_Extenders.FindRecursive(resultRewards[crateID], "RarityCircle"), uiData);
			//================================
			Transform circleHighlightEffect = OBMELIA_Class_Extenders.FindRecursive(resultRewards[crateID], "Circle Highlight Effect");
			Color itemRarityColor = ToolHelper.GetItemRarityColor(uiData);
			// Items with a non-white rarity colour get a tinted highlight. Plain items lose the
			// highlight and their icon is set to 0.4 scale.
			if(itemRarityColor != Color.white)
			{
				OBMELIA_Class_Extenders.SetActive(circleHighlightEffect, true);
				GameUtil.SetColorUIRecursive(circleHighlightEffect, itemRarityColor, true);
			}
			else
			{
				OBMELIA_Class_Extenders.SetActive(circleHighlightEffect, false);
				prizeIcon.localScale = Vector3.one * 0.4f;
			}
				
			if(grantIt == false)
			{
				OBMELIA_Class_Extenders.SetActive(circleHighlightEffect, false);
				OBMELIA_Class_Extenders.SetColorUIRecursive(resultRewards[crateID], GameUtil.ColorDisabled, false);
			}
			return true;
		}
		Debug.LogError("toolData miniGameData is NULL !!!!");
		return false;
	}

	
	
	
	/// <summary>
	/// Opens a crate only in results and only when the XP bar has unlocked it.
	/// </summary>
	void openCrate(int crateID)
	{
		if(state == HuntState.results && crateID < cratesCanOpen)
		{
			Instantiate(VFXboxCollect, resultBoxes[crateID].transform.position, Quaternion.identity);
			resultBoxes[crateID].SetActive(false);
			
			if(revealReward(crateID, true))
			{
				resultRewards[crateID].SetActive(true);
			}
		}
	}
	
	//state changes are calling for a different UI
	public bool ChangeState(HuntState newState)
	{
		// Runs exit work for the current state, where some cases refuse the change, then entry
		// work for the new state, and only then stores it. A refused change returns false before
		// any of its own side effects.
		if(newState == state)
			return false;

		Debug.Log("HuntController ChangeState from " + state + " to " + newState + "\n" + Time.timeSinceLevelLoad);
		
		switch(state)
		{
			#region state initializing
			case HuntState.initializing:
			{				
				//
				uiPause_main.SetActive(false);
				uiPause_root.SetActive(false);
				uiWeaponSelectRoot.SetActive(true);
				uiResultsRoot.SetActive(false);
				
				WeaponCardSelector.m.SpawnWeaponCards();
				
				BoostMangerScript.m.boostUi.SetActive(false);
				
				
				updateScore();
				break;
			}
			#endregion
			#region state weaponSelect
			case HuntState.weaponSelect:
			{
				WeaponCardSelector.m.DestroyWeaponCards();
				if(MiniGameManager.m.duckShoot)
				{
					BoostMangerScript.m.boostUi.transform.position = BoostMangerScript.m.posHome.position;
				}
				break;
			}
			#endregion
			#region state results
			case HuntState.results:
			{
				if(newState == HuntState.pause)
					return false;

				break;
			}
			#endregion
			#region state play
			case HuntState.play:
			{
				if(sloMo && newState == HuntState.pause)
					return false;

				break;
			}
			#endregion
			#region state gameOver
			case HuntState.gameOver:
			{
				if(newState == HuntState.pause)
					return false;

				if(AUDIO.m != null && FX.m != null && FX.m.sfx_gameOver != null)
					AUDIO.m.playMenuSound(FX.m.sfx_gameOver, 1f);
				break;
			}
			#endregion
			#region state pause
			case HuntState.pause:
			{
				if(newState == HuntState.pause)
					return false;

				// Leaving pause resets the time scale to 1 before the new state's entry work
				// applies its own.
				Time.timeScale = 1;
				uiPause_main.SetActive(false);
				uiPause_root.SetActive(false);
				break;
			}
			#endregion
		}//end OLD state
		
		
		switch(newState)
		{
			#region state initializing
			case HuntState.initializing:
			{
				Time.timeScale = oldTimeScale = 1;
				Plugins.m.setDelayPopups(true);
				BoostMangerScript.m.boostUi.SetActive(false);
				break;
			}
			#endregion
			#region state weaponSelect
			case HuntState.weaponSelect:
			{
				Time.timeScale = oldTimeScale = 1;
				Plugins.m.setDelayPopups(true);
				uiWeaponSelectRoot.SetActive(true);
				if(MiniGameManager.m.duckShoot)
				{
					BoostMangerScript.m.boostUi.transform.position = BoostMangerScript.m.posWepSel.position;
				}
				BoostMangerScript.m.boostUi.SetActive(false);
				break;
			}
			#endregion
			#region state results
			case HuntState.results:
			{
				Plugins.m.setDelayPopups(false);
				Time.timeScale = oldTimeScale = 1;
				uiPause_main.SetActive(false);
				uiPause_root.SetActive(false);
				uiWeaponSelectRoot.SetActive(false);
				uiResultsRoot.SetActive(true);
				
				// Listeners run before the result boxes and rewards are reset below.
				if(OnChangeStateToResults != null)	OnChangeStateToResults();
				
				for(int i=0; i<3; i++)
				{
					resultFrames[i].color = Color.grey;
				}
					
				MiniGameManager.m.setRewards(duckHuntScore);
				
				//Achievements
				if(MiniGameManager.m.duckShoot)
				{
					Plugins.m.postLeaderboardScore(Plugins.m.leaderboardDuckID, this.realDuckHuntScore);
				}
				else
				{
					Plugins.m.postLeaderboardScore(Plugins.m.leaderboardBeaverID, this.realDuckHuntScore);
				}
				
				Achievements.OnMiniGameFinished(miniGameData, this.duckHuntScore, (Time.realtimeSinceStartup - timeStartedGame));
				
				string voo = string.Format("{0:###,##0}", duckHuntScore);
				resultScore.SetText(voo);
				
				voo = Mathf.Max(MiniGameManager.m.lastMiniGameXp,0).ToString();

				resultXp.SetText(voo);
				voo = MiniGameManager.m.lastMiniGameCash.ToString();
				resultCash.SetText(voo);
				
				// The bar target is the score over three prize thresholds, clamped to 1. With a
				// threshold of 1000, a score of 1500 gives 0.5, which unlocks one crate; 3000 or
				// more unlocks all three.
				xpLerpTarg = (float)duckHuntScore/(float)((float)MiniGameManager.m.scorePrizeThreshold * (float)3);
			    xpLerpTarg = Mathf.Clamp01(xpLerpTarg);
				
				xpLerp = -0.25f;
				resultXpBar.ClipRect = new Rect(0f, 0f, 0, 1f);
				
				cratesCanOpen = 0;
				btnResultsContextual.Button_Name = "CollectReward";
				// The label reads COLLECT when at least one crate will unlock and REVEAL
				// otherwise.
				btnResultsContextual.SetText(xpLerpTarg >= 1.0f/3.0f ? "COLLECT" : "REVEAL");
				
				for(int i=0; i<3; i++)
				{
					resultBoxes[i].SetActive(true);
					// Each box gets its own grey copy of its material. Update turns that copy
					// white when the crate unlocks.
					Material temp = new Material(resultBoxes[i].renderer.material);
					temp.color = Color.grey;
					resultBoxes[i].renderer.material = temp;
				}
				for(int i=0; i<3; i++)
				{
					resultRewards[i].SetActive(false);
				}
				
				break;
			}
			#endregion
			#region state play
			case HuntState.play:
			{
				if(MiniGameManager.m.duckShoot)
				{
					BoostMangerScript.m.boostUi.SetActive(true);
				}
				// Guards against resuming at a zero or negative time scale saved during a freeze.
				if(oldTimeScale <= 0)
				{
					Debug.LogWarning("Overriding oldTimeScale: " + oldTimeScale);
					oldTimeScale = 1;
				}
				Time.timeScale = oldTimeScale;
				timeStartedGame = Time.realtimeSinceStartup;
				
				uiPlay_main.SetActive(true);
				
				if(btnPauseResume != null)
				{
					btnPauseResume.Button_Name = "Pause";
					btnPauseResume.SetText(btnPauseResume.Button_Name);
					btnPauseResume.Enable(true);
				}
				
				uiPause_exitConfirm.SetActive(false);
				
				if(uiPause_boostPurchase)
					uiPause_boostPurchase.SetActive(false);
				uiPause_main.SetActive(false);

				uiPause_root.SetActive(false); 

				uiWeaponSelectRoot.SetActive(false);

				huntCam.enabled = true;
				huntCam.camMode = HuntCamera.cameraModes.playing;
				HitLocationDisplayManager.m.displayCam.enabled = true;
				foreach(AnimalAi ai in duckList)
				{
					ai.enabled = true;
				}
				foreach(AnimalAi ai in animalsAlive)
				{
					ai.enabled = true;
				}
				
				break;
			}
			#endregion
			#region state pause
			case HuntState.pause:
			{
				// The current scale is saved so that resuming restores any slow-motion or boost
				// speed.
				oldTimeScale = Time.timeScale;

				if(oldTimeScale <= 0)
				{
					oldTimeScale = 1;
				}

				Time.timeScale = 0;
				
				
				btnPauseResume.Enable(false);
				SetScopeEnable(false);
				
				uiPlay_main.SetActive(false);
				uiPause_root.SetActive(true);
				uiPause_main.SetActive(true);
				
				uiPause_exitConfirm.SetActive(false);
				if(uiPause_boostPurchase)
					uiPause_boostPurchase.SetActive(false);
				huntCam.enabled = false;
				HitLocationDisplayManager.m.displayCam.enabled = false;
				
				foreach(AnimalAi ai in animalsAlive)
					ai.enabled = false;

				foreach(ObjectiveDisplay disp in pause_objectives)
				{
					if(disp != null)
					{
						// Objectives that are empty or not yet unlocked are hidden in the pause
						// list.
						disp.GrayOutBasedOn_success();
						if(UniqueToolItem.IsNullOrEmpty(disp.objective) == true || disp.objective.isUnlocked == false)
						{
							disp.root.gameObject.SetActive(false);
						}
					}
				}
				
				
				break;
			}
			#endregion
			#region state gameOver
			case HuntState.gameOver:
			{
				Plugins.m.setDelayPopups(false);
				SetScopeEnable(false);
				
				if(btnPauseResume != null)
					btnPauseResume.Enable(false);
				
				uiPlay_main.SetActive(false);
				uiPause_root.SetActive(false);
				
				gameOver_showAddMoreTimePrompt = false;
				
				// MissionOver sets the real delay after this call.
				gameOverUiDelay = 0;
				
				shootingDucks = false;
				
				huntCam.camMode = HuntCamera.cameraModes.idle;
				
				break;
			}
			#endregion
		}//end NEW state
		
		state = newState;
		Debug.Log(" exit ChangeState() OK  state =" + newState);
		return true;
	}//end ChangeState()
	
	
	/// <summary>
	/// Hides the HUD and plays the end sequence. The outcome banner moves to the centre, the boost
	/// UI and a corner button slide off, and the hands rotate away. After 3.25 s the state switches
	/// to results. The guard makes later calls do nothing beyond turning the scope off.
	/// </summary>
	public void SetStateToResultsDelayed()
	{
		SetScopeEnable(false);
		if(goingToResultsState)	return;		 
		goingToResultsState = true;
				

		float animDurations = 1.75f; //should match result scaling animation
		float animStartTime = Time.realtimeSinceStartup;
		
		//ref. to boost & hud for animation
		Transform HunUI = transform.FindChild("Hunting UI/Unscoped");
		HunUI.SetActive(false);
		btnPauseResume.SetActive(false);
		Transform boostUI = BoostMangerScript.m.boostUi.transform;
		Transform bottomrightButton = transform.FindChild("Hunting UI/SnapRight");
		
		
		
		//hunt outcome display
		Transform gameOverUi = null;
		// Time's up wins over the fly-away and miss banners. For the others, their pending hide
		// calls are cancelled so they stay up during the animation.
		if(timePlaying>=maxPlayTime)
		{
			ShotgunBulletMissManager.m.TimesUpText.SetActive(true);
			
			gameOverUi = ShotgunBulletMissManager.m.TimesUpText.transform;
			ShotgunBulletMissManager.m.FlyAwayText.SetActive(false);
			ShotgunBulletMissManager.m.MissText.SetActive(false);
		}
		else if(ShotgunBulletMissManager.m.FlyAwayText.activeSelf)
		{
			gameOverUi = ShotgunBulletMissManager.m.FlyAwayText.transform;
			ShotgunBulletMissManager.m.CancelInvoke("TurnOffFlyAway");
		}
		else if(ShotgunBulletMissManager.m.MissText.activeSelf)
		{
			gameOverUi = ShotgunBulletMissManager.m.MissText.transform;
			ShotgunBulletMissManager.m.CancelInvoke("TurnOffMiss");
		}
		if(gameOverUi)
		{
			// The banner lerps over one real second to the centre and to triple size. The lerps
			// use realtimeSinceStartup, so the time scale does not affect them.
			int animTime = 1;
			Vector3 startPos = gameOverUi.localPosition;
			Vector3 endPos = Vector3.zero;
			Vector3 startScale = gameOverUi.localScale;
			Vector3 endScale = startScale * 3;
			this.InvokeRepeatingOBMELIA(0,animDurations, delegate()
			{
				gameOverUi.localPosition = Vector3.Lerp(startPos, endPos,Mathf.Clamp01((Time.realtimeSinceStartup - animStartTime)/animTime));
				gameOverUi.localScale = Vector3.Lerp(startScale, endScale,Mathf.Clamp01((Time.realtimeSinceStartup - animStartTime)/animTime));
			}
			);
		}
		
		//move boost for hand swing
		this.InvokeRepeatingOBMELIA(0,animDurations, delegate()
		{
			// The boost UI and the corner button drift off at 0.5 units per scaled second for the
			// 1.75 s window.
			boostUI.Translate(new Vector3(-1,-1)*0.5f * Time.deltaTime);//these values fit the anim curve
		}
		);
		
		this.InvokeRepeatingOBMELIA(0,animDurations, delegate()
		{
			bottomrightButton.Translate(new Vector3(1,-1)*0.5f * Time.deltaTime);
		}
		);
		
		
		// The hands' rotation lerps from its current Euler angles to these over the full 1.75 s.
		Vector3 HandEndPos = new Vector3(325,220,0);
		Vector3 HandStartPos = m.weaponNode.localEulerAngles;
		this.InvokeRepeatingOBMELIA(0,animDurations, delegate()
		{
			//the hands
			m.weaponNode.localEulerAngles =  Vector3.Lerp(HandStartPos, HandEndPos, Mathf.Clamp01((Time.realtimeSinceStartup - animStartTime)/animDurations));
		}
		);
		// Results start 1.5 s after the 1.75 s animation window, so the finished pose stays on
		// screen first.
		this.InvokeOBMELIA(animDurations+1.5f, delegate() 
		{
			ChangeState(HuntState.results);
		});
	}
	
	
	// PAUSE -- EXIT----
	void OnApplicationPause(bool pause)
	{
		// Pause and focus both arrive here as a single is-playing flag.
		OnAppPauseOrFocus(!pause);
	}

	void OnApplicationFocus(bool focus)
	{
		OnAppPauseOrFocus(focus);
	}
	
	void OnAppPauseOrFocus(bool gameIsPlaying)
	{
	}
	
	
	
	// Button clicks ---
	public override bool Button_Pressed(string button_name)
	{
		//Allow base class (MenuController) to handle this input if we can't process it
		bool processed = true;
		
		// Unrecognised names are passed to MenuController, and its answer becomes the return
		// value.
		switch(button_name)
		{
			#region Pause
			case "Pause":
			{
				ChangeState(HuntState.pause);
				break;
			}
			#endregion

			#region Resume
			case "Resume":
			{
				ChangeState(HuntState.play);
				break;
			}
			#endregion

			#region facebook_score
			case "facebook_score":{
				AUDIO.m.playMenuSound(AUDIO.m.sfx_ok, 0.8f);
				break;
			}
			#endregion

			#region ReturnTown
			case "ReturnTown":
			{
				ChangeState(HuntState.gameOver);
				break;
			}
			#endregion

			#region leaderboard
			case "leaderboard":
			{
				if(MiniGameManager.m.duckShoot == true)
				{
					Plugins.m.showLeaderboardPopup(Plugins.m.leaderboardDuckID);
				}else
				{
					Plugins.m.showLeaderboardPopup(Plugins.m.leaderboardBeaverID);
				}
				break;
			}
			#endregion

			#region CollectReward
			case "CollectReward":
			{
				// Collect works only once per round. It grants the round's cash and XP, opens the
				// remaining crates, saves, and turns the button into Continue.
				if(!collectedGameOver)
				{
					collectedGameOver = true;
					
					MainControlScript.Instance.AdjustSoftCurrency(MiniGameManager.m.lastMiniGameCash);
					MainControlScript.Instance.AdjustXP(MiniGameManager.m.lastMiniGameXp); 
					
					showUncollected();
					
					MainControlScript.Save();
					
					btnResultsContextual.Button_Name = "Results_Continue";
					btnResultsContextual.SetText("CONTINUE");
					
				}
				break;
			}
			#endregion

			#region CONTINUE
			case "Results_Continue":
			{
				DoCollectGameOver();
				break;
			}
			#endregion
			#region StartHunt
			case "StartHunt":
			{
				// Stores the next allowed play time, now plus the cooldown minutes, as a tick
				// count keyed by the mini-game ID, and saves before the hunt starts.
				Client.SetString(string.Format("MiniGame_NextPlayTime_{0}", miniGameData.ID), InternetChecker.dateTimeNow.AddMinutes(miniGameData["Replay Cooldown Minutes"].Float()).Ticks.ToString());
				MainControlScript.Save();
				// Start!
				ChangeState(HuntState.play);
				break;
			}
			#endregion
			#region Reload
			case "Reload":
			{
				if(currentWeapon != null)
		        {
		            // Reload is accepted only when the weapon is idle, aiming, or playing no
		            // animation, so it cannot cut into a shot or a swap.
		            if(!currentWeapon.animation.isPlaying || currentWeapon.animation.IsPlaying("aim_" + currentWeapon.animNameType) || currentWeapon.animation.IsPlaying("idle_" + currentWeapon.animNameType))
					{
		            	currentWeapon.changeState(projectileWeapon.weaponStates.reload);
					}
		        }
				break;
			}
			#endregion
			#region crates
			case "crate1":
			{
				openCrate(0);
				break;
			}
			case "crate2":
			{
				openCrate(1);
				break;
			}
			case "crate3":
			{
				openCrate(2);
				break;
			}
			#endregion
			#region SwapWeapons
			case "SwapWeapons":
			{
				if(currentWeapon.state != projectileWeapon.weaponStates.swapDown && currentWeapon.state != projectileWeapon.weaponStates.swapUp)
		        {
		            currentWeapon.changeState(projectileWeapon.weaponStates.swapDown);
		        }
				break;
			}
			#endregion
			#region ScopeButton
			case "ScopeButton":
			{
				SetScopeEnable(!scoped);
				break;
			}
			#endregion
			#region StrafeLeft
			case "StrafeLeft":
			{
				break;
			}
			#endregion
			#region StrafeRight
			case "StrafeRight":
			{
				break;
			}
			#endregion
			#region ZoomLevel
			case "ZoomLevel":
			{
				INPUT.rayCastOnDrag = false;
				break;
			}
			#endregion
			#region Exit
			case "Exit":
			case "Exit_Cancelled":
			case "PurchaseBoost_Canceled":
			{
				// An open boost-purchase popup is closed first; otherwise the exit confirmation
				// toggles. The main pause panel is shown exactly when the confirmation is hidden.
				if(uiPause_boostPurchase && uiPause_boostPurchase.activeInHierarchy)
				{
					uiPause_boostPurchase.SetActive(false);
				}
				else
				{
					uiPause_exitConfirm.SetActive(!uiPause_exitConfirm.activeInHierarchy);
				}
				uiPause_main.SetActive(!uiPause_exitConfirm.activeInHierarchy);
				break;
			}
			#endregion
			#region Exit_Confirmed
			case "Exit_Confirmed":
			{
				// Quit gameplay (Go back to main menu)
	            this.enabled = false;
				// The controller is disabled so that its Update stops before the main menu loads.
				LEVEL.m.BeginLoading(Level.MainMenu);
				break;
			}
			#endregion

			#region PurchaseBoost
			case "PurchaseBoost":
			{
				PurchaseBoostButton();
				break;
			}
			#endregion
			default:
				processed = base.Button_Pressed(button_name);
				break;
		}
		return processed;
	}//end Button_Pressed()
	
	/// <summary>
	/// Handles the moment a button goes down, for dodges, firing and drag-zoom, while
	/// Button_Pressed handles the release.
	/// </summary>
	public void Button_Down(string button_name)
	{
		Debug.Log(button_name);
		switch(button_name)
		{
			#region StrafeLeft
			case "StrafeLeft":
			{
				break;
			}
			#endregion
			#region StrafeRight
			case "StrafeRight":
			{
				break;
			}
			#endregion
			#region DodgeLeft
			case "DodgeLeft":
			{
				DodgingLeft();
				break;
			}
			#endregion
			#region DodgeRight
			case "DodgeRight":
			{
				DodgingRight();
				break;
			}
			#endregion
			#region DodgeBlock
			case "DodgeBlock":
			{
				DodgingBlock();
				break;
			}
			#endregion
			#region ZoomLevel
			case "ZoomLevel":
			{
				INPUT.rayCastOnDrag = true;
				break;
			}
			#endregion
			#region FireWeapon
			case "FireWeapon":
			{
				if(currentWeapon != null) 
				 {  
 					// Gives the weapon a chance to break out of a reload before checking whether
 					// it can fire.
 					currentWeapon.CheckIfReloadIsStopable();
					if(currentWeapon.canShoot) 
					{
						currentWeapon.changeState(projectileWeapon.weaponStates.shoot);
					}
				 }
				break;
			}
			#endregion

			#region ChainLightningBoost
			case "ChainLightningBoost":
			{			
				DuckFX.m.TurnOnFX(DuckBoostFXType.ChainLightning);
			    break;
			}
			#endregion
			
			#region ExplodeBoost
			case "ExplodeBoost":
			{			
				DuckFX.m.AllDucksInView(DuckBoostFXType.Explosion);
			    break;
			}
			#endregion
		}
	}//end Button_Down()
	
	/// <summary>
	/// Forces the scope off while any boost tutorial exists or any tutorial is active. Turning it
	/// on also needs a zoomable weapon, no slow motion and an aim or idle state. The view is
	/// swapped back only if it was scoped before.
	/// </summary>
	public void SetScopeEnable(bool scopeOn)
	{
		bool wasScoped = scoped;
		
		// Any remaining boost-tutorial reference counts as being in a tutorial; these become null
		// only when their objects are destroyed.
		bool isTutorial = (tutUseBoost1 != null || tutUseBoost2 != null || tutUseBoost3 != null || tutUseBoost4 != null || tutUseBoost5 != null || tutUseBoost6 != null || tutUseBoost7 != null || tutUseBoost8 != null);
		if(isTutorial)
		{
	        scopeOn = false;
		}
		
		if(Tutorial.activeTutorial != null)
		{
			scopeOn = false;
		}

		if(scopeOn)
		{	// Check for whether scope is available or not
	        if(currentWeapon.canZoom() && !slowMo &&
				(currentWeapon.state == projectileWeapon.weaponStates.aim || currentWeapon.state == projectileWeapon.weaponStates.idle))
			{
				uiPlay_unscopedView.SetActive(false);
				uiPlay_scopedView.SetActive(true);
	        	huntCam.ScopeOn();
			}
			else
			{
				scopeOn = false;
			}
		}
		
		if(!scopeOn && wasScoped)
		{
			uiPlay_unscopedView.SetActive(true);
			uiPlay_scopedView.SetActive(false);
			huntCam.ScopeOff();
		}
		
		// Outside tutorials the fire button is re-enabled and any press in progress is cancelled
		// after each scope change.
		if(!isTutorial)
		{
			btnFire.Enable(true);
			btnFire.CancelButton();
		}
		
		if(!isTutorial)	scoped = scopeOn;		else	scoped = false;
	}
	
	public void SetStrafeButtonsEnabled(bool enable)
	{
	}
	
	public void SetDodgeButtonsEnabled(bool enable)
	{
		if(btnDodgeLeft == null || btnDodgeRight == null) 
		{	
			return;
		}
		
		btnDodgeLeft.Enable(enable);
		btnDodgeRight.Enable(enable);
		
		// Block is always disabled with the dodge buttons, but is enabled only when the camera
		// uses the lean-block dodge type.
		if(!enable)
	{
			btnDodgeBlock.Enable(enable);
		}
		else if(HuntCamera.m.dodgeType == HuntCamera.dodgeTypes.leanBlock)
		{
			btnDodgeBlock.Enable(enable);
		}
	}
	
	[HideInInspector]
	public float dodgeTimer = 0;
	void DodgingLeft()
	{
		// Ignored while a dodge is still timing; doDodge's return value becomes the new timer.
		if(dodgeTimer > 0) 
			return;
		
	    dodgeTimer = HuntCamera.m.doDodge(false, dodgeTime, false);
	}
	
	void DodgingRight()
	{
		if(dodgeTimer > 0) 
			return;
		
		dodgeTimer = HuntCamera.m.doDodge(true, dodgeTime, false);
		Debug.Log("DODGE RIGHT  timer=" + dodgeTimer);
	}
	
	void DodgingBlock()
	{
		if(dodgeTimer > 0) 
			return;
		
		dodgeTimer = HuntCamera.m.doDodge(false, dodgeTime, true);
		Debug.Log("DODGE BLOCK  timer=" + dodgeTimer);
	}
	
	public override void OnItemPurchased(StoreItem item)
	{
	}
	
	
	
	public override void OnPopupClosed(PopupDuckShoot pop)
	{
		base.OnPopupClosed(pop);
	}
	
	
	public override void BackButtonPressed()
	{		
		base.BackButtonPressed();
		
		// From weapon select the back button ends the round, and during play it pauses. In pause
		// it closes the exit confirmation or the purchase popup first, then resumes.
		switch(state)
		{
			case HuntState.weaponSelect:
				ChangeState(HuntState.gameOver);
				break;
			case HuntState.results:
				break;
			case HuntState.play:
				ChangeState(HuntState.pause);
				break;
			case HuntState.pause:
				if(uiPause_exitConfirm.activeInHierarchy)
					Button_Pressed("Exit_Cancelled");
				else if(uiPause_boostPurchase && uiPause_boostPurchase.activeInHierarchy)
					Button_Pressed("PurchaseBoost_Canceled");
				else
					ChangeState(HuntState.play);
				break;
		}
	}
	
	public override void OnLevelExit(Level nextLevel)
	{
		base.OnLevelExit(nextLevel);
	}
	//
	
	public void PurchaseBoostButton()
	{
		// Pause is entered first because entering pause hides the purchase popup, which is then
		// shown.
		if(state != HuntState.pause)
			ChangeState(HuntState.pause);
		
		uiPause_boostPurchase.SetActive(true);
	}
	
	public void activateXray(bool xOn)
	{
		StartCoroutine(CO_activateXray(xOn));
	}
	
	private bool CO_activateXray_running = false;
	/// <summary>
	/// Only one pass runs at a time. It applies X-ray to one animal per frame over a snapshot of
	/// allAnimals, then re-applies synchronously wherever an animal's mode still differs.
	/// </summary>
	private IEnumerator CO_activateXray(bool xOn)
	{
		if(CO_activateXray_running)
		{
			Debug.LogError("One instance of CO_activateXray already running");
			yield break;
		}
		CO_activateXray_running = true;
		
		
		// A copy is iterated because allAnimals can change during the yields.
		List<AnimalAi> allAnimal = new List<AnimalAi>(allAnimals);
		
		foreach(AnimalAi ai in allAnimal)
		{
			ApplyXRay(ai, xOn);
			yield return 0;
		}
		foreach(AnimalAi ai in allAnimals)
		{
			if(ai != null && ai.inXrayMode != xOn)
			{
				Debug.LogWarning("Had to reapply xray " + xOn + " onto animal "  + ai.name);
				ApplyXRay(ai, xOn);
			}
		}
		
		CO_activateXray_running = false;
	}
	
	/// <summary>
	/// X-ray on replaces each renderer's materials with new X-ray copies, except the brain, which
	/// is hidden, and the heart, lungs, sprites, particles and text meshes. X-ray off restores the
	/// skin. Null animals are ignored.
	/// </summary>
	public void ApplyXRay(AnimalAi ai, bool xOn)
	{
		if(ai == null)
			return;

		ai.inXrayMode = xOn;
		ai.DisplayVitalOrgans(xOn);
		
		GameObject goSelf = ai.gameObject;
		// An inactive animal is briefly activated, because GetComponentsInChildren skips inactive
		// objects, and is deactivated again at the end.
		bool deleteSelf = goSelf.activeSelf == false;
		
		if(deleteSelf) goSelf.SetActive(true);
		
		if(xOn)
		{
			Renderer[] renderers = goSelf.GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in renderers)
			{
			    int renderMaterialsLength = renderer.materials.Length;
				bool applyXRayMaterial = true;

				if(renderer.gameObject.transform == ai.transBrain)
				{
					applyXRayMaterial = false;
					renderer.enabled = false;
				}
				else if(renderer.gameObject.transform == ai.transHeart)
				{
					applyXRayMaterial = false;
				}
				else if(renderer.gameObject.transform == ai.transLung)
				{
					applyXRayMaterial = false;
				}
				else if(renderer.GetComponent<tk2dSprite>() != null)
				{
					applyXRayMaterial = false;
				}
				else if(renderer is ParticleRenderer)
				{
					applyXRayMaterial = false;
				}
				else if(renderer.GetComponent<tk2dTextMesh>() != null)
				{
					applyXRayMaterial = false;
				}
				
				if(applyXRayMaterial && xOn)
				{
					Material[] randomNewMats = new Material[renderMaterialsLength];
					for(int i = 0; i < renderMaterialsLength; i++)
					{
						randomNewMats[i] = new Material(xrayMaterial);
					}
					if(renderMaterialsLength > 0)
					{
						renderer.materials = randomNewMats;
					}
				}
			}
		}
		else
		{//----NOT XRAY shader
			ai.skinBundle.SetSkin(ai.gameObject, false);
		}
		
		if(deleteSelf) goSelf.SetActive(false);

	}//end ApplyXRay()====
	
	
	
	
	const int tut_numBoostToGive= 5;
	/// <summary>
	/// Stored through Client, so the count persists across sessions.
	/// </summary>
	int tut_numBoostsGiven
	{
		get{	return Client.GetInt("tutorialBoostsGiven", 0);            }
		set{	Client.SetInt("tutorialBoostsGiven", value); 		    }
	}
	
	
	
	
	/// <summary>
	/// Flags the boost, switches every live animal into its call-response states and broadcasts an
	/// animal call from the main camera.
	/// </summary>
	void DoAnimalCall()
	{
		AnimalCallBoostOn = true;
		foreach(AnimalAi ai in animalsAlive)
		{
		    ai.AnimalCallBoostSetUpStates();
		}
		StartCoroutine(DoSoundEvent(events.animalCall, Camera.main.transform.position));
	}
	
	/// <summary>
	/// Slows the world while the player, current weapon and other weapon animate at 1 / scale, so
	/// they look unchanged. A scale of 0.5 gives an animation speed of 2.
	/// </summary>
	void DoTimeSlowBoost()
	{
		TimeSlowBoostOn = true;
		Time.timeScale = timeSlowTimeScale;
		foreach(AnimationState a in huntCam.player.GetComponentInChildren<Animation>())
		{
			a.speed = 1 / timeSlowTimeScale;
		}
		if(currentWeapon != null)
		{
			foreach(AnimationState a in currentWeapon.animation)
			{
				a.speed = 1 / timeSlowTimeScale;		
			}
		}
		if(otherWeapon != null)
		{
			foreach(AnimationState a in otherWeapon.animation)
			{
				a.speed = 1 / timeSlowTimeScale;		
			}
		}
	}
	/// <summary>
	/// Restores the normal time scale and animation speeds. StopSloMo also checks TimeSlowBoostOn
	/// when it restores time.
	/// </summary>
	public void EndTimeSlowBoost()
	{
		TimeSlowBoostOn = false;
		Time.timeScale = 1;
		foreach(AnimationState a in huntCam.player.GetComponentInChildren<Animation>())
		{
			a.speed = 1;
		}
		if(currentWeapon != null)
		{
			foreach(AnimationState a in currentWeapon.animation)
			{
				a.speed = 1;		
			}
		}
		if(otherWeapon != null)
		{
			foreach(AnimationState a in otherWeapon.animation)
			{
				a.speed = 1;		
			}
		}
	}
	
	/// <summary>
	/// Moves the animal from alive to killed and reports the kill to the mission. Survival then
	/// spawns another animal, and time-trial respawns the same species.
	/// </summary>
	public void AnimalKilled(AnimalAi ai, AnimalHitLocations hitLocation)
	{
		animalsAlive.Remove(ai);
		PlayerData.m.currentMission.AnimalKilled(ai.myData, PlayerData.m.currentWeapon, hitLocation);
		ai.transform.parent = animalsKilledContainer;
		
		// A killed angry animal becomes the single kept corpse; any older one is moved off screen.
		if(ai == angryAnimal)
		{
			if(angryAnimalCorpse)
			{
				angryAnimalCorpse.MoveOffScreenAndDestroy();
			}
			angryAnimalCorpse = ai;
		}
		
		switch(PlayerData.m.currentMission.missionType)
		{
		    case MissionType.useObjectives:
		        break;
		    case MissionType.survival:
		        StartCoroutine(CO_SpawnAnimals_SurvivalMode());
		        break;
		    case MissionType.timeTrial:
	        	SpawnAnimal(ai.myData);
		        break;
		}
		
		// Update the kill count display
		if(killCountDisplay != null)
		{
			killCountDisplay.AnimalKilled(ai.myData);
		}
	}
	
	public void SetAngryAnimal(AnimalAi ai)
	{
		if(angryAnimalCorpse)
		{
			angryAnimalCorpse.MoveOffScreenAndDestroy();
		}
		angryAnimal = ai;
	}
	
	/// <summary>
	/// During an attack the dodge buttons are enabled, and the objective panel is hidden for
	/// objective and time-trial missions.
	/// </summary>
	public void AnimalAttackStarted()
	{
Debug.Log("ANIMAL ATTACK STARTED!");
		gettingAttacked = true;
		SetStrafeButtonsEnabled(false);
		SetDodgeButtonsEnabled(true);
		
		switch(PlayerData.m.currentMission.missionType)
		{
		    case MissionType.useObjectives:
		        uiPlay_objectiveRoot.SetActive(false);
		        break;
		    case MissionType.survival:
		        break;
		    case MissionType.timeTrial:
		        uiPlay_objectiveRoot.SetActive(false);
		        break;
		}
	}
	/// <summary>
	/// Restores the objective panel and hides the HP bar for objective and time-trial missions.
	/// </summary>
	public void AnimalAttackEnded()
	{
		Debug.LogWarning("ANIMAL ATTACK ENDED!");
		gettingAttacked = false;
		SetStrafeButtonsEnabled(true);
		SetDodgeButtonsEnabled(false);
		
		switch(PlayerData.m.currentMission.missionType)
		{
		    case MissionType.useObjectives:
		        uiPlay_objectiveRoot.SetActive(true);
		        uiPlay_hpBarRoot.SetActive(false);
		        break;
		    case MissionType.survival:
		        break;
		    case MissionType.timeTrial:
		        uiPlay_objectiveRoot.SetActive(true);
		        uiPlay_hpBarRoot.SetActive(false);
		        break;
		}
	}
	
	/// <summary>
	/// Restores the objective panel after 5 s of scaled time, unless a new attack has started.
	/// </summary>
	private IEnumerator CO_AnimalAttackEnded()
	{
		float waitTimer = 5;
	    while((waitTimer-=Time.deltaTime)>0)
	        yield return 0;
	    if(!gettingAttacked) 
	    {
	        uiPlay_objectiveRoot.SetActive(true);
	    }
	}
	
	/// <summary>
	/// An attack from the left prompts a dodge to the right, and the one from the right prompts a
	/// dodge left.
	/// </summary>
	public void AnimalAboutToAttackLeft()
	{
		if(PlayerData.m.currentMission.showControlTips)
		{
			StartCoroutine(CO_AnimalAboutToAttack(btnDodgeRight, "Dodge Right", (tipCount_dodgeR < tipCountMax)));
			tipCount_dodgeR ++;
		}
	}
	
	public void AnimalAboutToAttackRight()
	{
		if(PlayerData.m.currentMission.showControlTips)
		{
			StartCoroutine(CO_AnimalAboutToAttack(btnDodgeLeft, "Dodge Left", (tipCount_dodgeL < tipCountMax)));
			tipCount_dodgeL ++;
		}
	}
	
	public void AnimalAboutToAttackBlockable()
	{
		if(PlayerData.m.currentMission.showControlTips)
		{
			StartCoroutine(CO_AnimalAboutToAttack(btnDodgeBlock, "Block", (tipCount_block < tipCountMax)));
			tipCount_block ++;
		}
	}
	
	/// <summary>
	/// Waits out the attack windup while noting any button touch, then pulses the suggested button.
	/// On a tip that freezes, time stops if nothing was touched. The pulse is sampled by hand until
	/// a touch happens or the angry animal stops attacking.
	/// </summary>
	private IEnumerator CO_AnimalAboutToAttack(ReportButton button, string message, bool freezeTime)
	{
		if(angryAnimal == null)
			yield break;
		
		Animation anim = button.GetComponentInChildren<Animation>();
		if(anim == null) 
		{
			yield break;
		}
		
		
		AnimationState aState = anim["tk2dSpriteScalePulse"];
		if(aState == null)
		{
			yield break;
		}
		
		if(!freezeTime)		GameUtil.SetText(GameUtil.FindChild(uiPlay_main, "HuntingMessage"), message);
		
		
		bool buttonTouched = false;
		
		// The windup shrinks with attack speed: a speed of 2 gives 0.625 s.
		float timer = 1.25f / angryAnimal.myData.attackSpeed;
		while((timer-=Time.deltaTime)>0)
		{
			foreach(Cursor c in INPUT.Cursors.Values)
			{
				if(c.buttonTouched!=null)
					buttonTouched=true;
			}
			yield return 0;
		}
		
		anim.Play(aState.clip.name);
		if(freezeTime)
		{
			GameUtil.SetText(GameUtil.FindChild(uiPlay_main, "HuntingMessage"), message);
			
			if(!buttonTouched)
			{
				Debug.Log("Duck hunt control tips on screen, freeze time");
				Time.timeScale = 0;
			}
		}
		
		timer = 0;
		while(!buttonTouched)
		{
			foreach(Cursor c in INPUT.Cursors.Values)
			{
				if(c.buttonTouched!=null)
					buttonTouched=true;
			}
			if(angryAnimal == null || angryAnimal.state != AnimalAi.animalStates.attack)
				buttonTouched = true;
			
			timer += Time.deltaTime;
			if(timer > aState.length || buttonTouched)
				timer = 0;
			
			aState.normalizedTime = timer / aState.length;
			anim.Sample();
			if(!buttonTouched)
				yield return null;
		}
		anim.Stop();
		// A freezing tip resets the time scale to 1 whether or not it froze time.
		if(freezeTime)
		{
			Debug.Log("Duck hunt control tips, set time scale back to 1");
			Time.timeScale = 1;
		}
		
		GameUtil.SetText(GameUtil.FindChild(uiPlay_main, "HuntingMessage"), string.Empty);
	}
	
	//End of animal attack
	public void setWeaponRender(bool onOff)
	{
	    if(currentWeapon != null)
	    {
	        currentWeapon.setWeaponRender(onOff);
	    }    
	}
	
	
	/// <summary>
	/// Mini-games return at once. Objective missions continue while any objective is neither failed
	/// nor complete, and fail on an expired objective until the add-time prompt has been shown, or
	/// on zero health. Survival ends with success at zero health, and time-trial ends with success
	/// on the timer or zero health.
	/// </summary>
	private void CheckForGameOver()
	{
		bool gameOver = true;
		bool success = false;
		
		// Mini games don't end through mission objectives
		if(miniGame == true)
		{
			return;
		}
		//
		switch(PlayerData.m.currentMission.missionType)
		{
		    case MissionType.useObjectives:
		        gameOver = true;
		        success = false;
		        foreach(MissionObjective obj in PlayerData.m.currentMission.objectives)
		        {
		            if(obj.state != MissionObjective.State.failed)
		            {
		                if(obj.state == MissionObjective.State.complete)
		                {
		                    success = true;
		                }
		                else
		                {
		                    gameOver = false;
		                    break;
		                }
		            }
		        }
		        if(gameOver_didShowAddTimePrompt == false)
		        {
		            foreach(MissionObjective obj in PlayerData.m.currentMission.objectives)
		            {
		                if(obj.timeLeft <= 0)
		                {
		                    success = false;
		                    break;
		                }
		            }
		        }
		        
		        if(PlayerData.m.health <= 0)
		        {
		            gameOver = true;
		            success = false;
		        }

				// With no animals left the mission ends, keeping whatever success the objectives
				// gave.
				if(this.animalsAlive.Count == 0)
				{
					gameOver = true;
					Debug.LogWarning("All animals killed");
				}
		        break;
		    case MissionType.survival:
		        if(PlayerData.m.health > 0)
		        {
		            gameOver = false;
		            success = true;
		        }
		        else
		        {
		            gameOver = true;
		            success = true;
		        }
		        break;
		    case MissionType.timeTrial:
		        if(missionTimer <= 0 || PlayerData.m.health <= 0)
		        {
		            gameOver = true;
		            success = true;
		        }
		        else
		        {
		            gameOver = false;
		            success = true;
		        }
		        break;
		}
		if(gameOver)
		{
			MissionOver(success);
		}
	}//end CheckForGameOver()
	
	public void MissionOver(bool success)
	{
		// Entering gameOver resets the UI delay, so the 2.5 s delay must be set afterwards.
		ChangeState(HuntState.gameOver);
		gameOverUiDelay = 2.5f;
		Debug.LogWarning("MissionOver success = " + success);
		
		if(success)
		{
			switch(PlayerData.m.currentMission.missionType)
			{
			    case MissionType.useObjectives:
			        gameOverTxt = "Objective Complete!";
			        gameOver_showObjectivesCompleteUI = true;
			        break;
			    case MissionType.survival:
			        bool scored = PlayerData.m.currentMission.currentScore > PlayerData.m.currentMission.survival_highScore;
			        // The plural is dropped only for exactly one wave: 1 gives 1 wave, and 0 or 3
			        // give waves.
			        gameOverTxt = "You survived " + 
			        		  PlayerData.m.currentMission.survival_currentWave + " wave" + 
			        		  (PlayerData.m.currentMission.survival_currentWave == 1 ? "" : "s") + 
			        		  " with a score of " + 
			        		  PlayerData.m.currentMission.currentScore + 
			        		  (scored ? ", your new record" : "") + 
			        		  "!";
			        break;
			    case MissionType.timeTrial:
			        bool scored2 = PlayerData.m.currentMission.currentScore > PlayerData.m.currentMission.timeTrial_highScore;
			        gameOverTxt = "You scored " + 
			        		  PlayerData.m.currentMission.currentScore + 
			        		  " point" + 
			        		  (PlayerData.m.currentMission.currentScore == 1 ? "" : "s") +
			        		  (scored2 ? ", your new record" : "") + 
			        		  "!";
			        break;
			}
		}
		else
		{
		    // Failure text picks the first cause: zero health, then no animals left, then an
		    // expired timer, which also queues the add-time prompt once per round.
		    bool timerOver = false;
		    foreach(MissionObjective obj in PlayerData.m.currentMission.objectives)
		    {
		        if(obj.timeLeft <= 0)
		        {
		            timerOver = true;
		            break;
		        }
		    }
		    
		    if(PlayerData.m.health <= 0)
		    {
		        gameOverTxt = "Hunt failed!";
		    }
		    else if(this.animalsAlive.Count == 0)
		    {
		    	gameOverTxt = "All animals hunted!";
		    }
			else if(missionTimer <= 0 || timerOver)
		    {
		        gameOverTxt = "You ran out of time!";
		        if(gameOver_didShowAddTimePrompt == false)
		        {
		            gameOver_didShowAddTimePrompt = true;
		            gameOver_showAddMoreTimePrompt = true;
		        }
		    }
		    else
		    {
		        gameOverTxt = "All objectives failed!";
		    }
		}
	}
	
	void GameOver_ShowUI()
	{
	}
	void GameOver_ShowObjectivesComplete()
	{
		uiOver_objectivesComplete.SetActive(true);
		List<string> objectivesTxt = new List<string>();
		foreach(MissionObjective obj in PlayerData.m.currentMission.objectives)
		{
		    if(obj.state == MissionObjective.State.complete)
		    {
		        objectivesTxt.Add(obj.GetObjText(true,false));
		    }
		}
		// Window index is the number of completed objectives minus one, so one completion shows
		// window 0 and none hides every window.
		GameOver_DisplayWindow(objectivesTxt.Count-1);
		foreach(GameObject go in gameOver_objectives)
		    go.SetActive(false);
		StartCoroutine(CO_GameOver_ObjectivesAnimation(objectivesTxt));
	}
	/// <summary>
	/// Reveals completed objectives one every 0.5 s of scaled time; slots beyond the completed
	/// count stay hidden.
	/// </summary>
	private IEnumerator CO_GameOver_ObjectivesAnimation(List<string> objectivesTxt)
	{
	    int i = 0;
	    while(i < gameOver_objectives.Count)
	    {
	        if(i < objectivesTxt.Count)
	        {
	            gameOver_objectives[i].SetActive(true);
	            
	            GameUtil.SetText(GameUtil.FindChild(gameOver_objectives[i], "Text"), objectivesTxt[i], 53);

	            foreach(Animation anim in gameOver_objectives[i].GetComponentsInChildren<Animation>())
	                anim.Play();
				AUDIO.m.DelayPlay(FX.m.sfx_gameOverShowObjectives,0.2f);
				float timer = 0.5f;
				while((timer-=Time.deltaTime)>0)
				    yield return null;
	        }
			i++;
		}
	}

	/// <summary>
	/// Activates only the window at idx and hides the rest; an out-of-range idx hides all of them.
	/// </summary>
	void GameOver_DisplayWindow(int idx)
	{
	    for(int i = 0; i < gameOver_windows.Count; i++)
	    {
	        if(i != idx)
	        {
	            gameOver_windows[i].SetActive(false);
	        }
	        else
	        {
	            gameOver_windows[i].SetActive(true);
	        }
	    }
	}
	
	void GameOver_ExtendMissionTime()
	{
	}
	
	void GameOver_CheckIfPlayerGaveUp()
	{
	}
	
	public void QueueEvent(events evt, Vector3 pos)
	{
		StartCoroutine(DoSoundEvent(evt, pos));
	}
	
	/// <summary>
	/// Holds the event until slow motion ends, then 0.25 s of scaled time and one more frame,
	/// before each live animal receives it.
	/// </summary>
	public IEnumerator DoSoundEvent(events evt, Vector3 pos)
	{
		while(sloMo == true)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.25f);
		
		yield return null;
		foreach(AnimalAi ani in animalsAlive)
		{
		    ani.OnGotEvent(evt, pos);
		}
	}
	
	/// <summary>
	/// Every slot is first shown with the shotgun ammo sprite. If bundles are still loading, all
	/// slots stay visible.
	/// </summary>
	public void RefreshBulletsGUI(int bulletsLeft)
	{
		foreach(GameObject go in bullets)
		{
			go.SetActive(true);
			
			tk2dSprite bulletSprite = go.GetComponent<tk2dSprite>();
			string spritename = "fire-button-ammo-shotgun";
			if(bulletSprite.spriteId != bulletSprite.GetSpriteIdByName(spritename))
			{
				bulletSprite.SetSprite(spritename);
			}
		}
		if(DATA.m.allBundlesLoaded == false)
			return;
		
		// Visible slots run from bulletIdxOffset up to bulletIdxOffset + bulletsLeft - 1. With an
		// offset of 8 and 3 bullets left, slots 8 to 10 show.
		for(int i = 0; i < bullets.Length; i++)
		{
			bullets[i].SetActive(i < bulletsLeft + bulletIdxOffset);
			if(i < bulletIdxOffset)
			{
				bullets[i].SetActive(false);
			}
		}
	}
	
	public void WeaponSwapEnded()
	{
	}
	
	/// <summary>
	/// Remembers whether the scope was up so that WeaponReloadEnd can restore it, and mutes the
	/// scope button's select sound meanwhile.
	/// </summary>
	public void WeaponReloadBegin()
	{
		wasScoped = scoped;
		SetScopeEnable(false);
		if(btnScopeInOut != null)		btnScopeInOut.soundClip = AudioClips.NotActive;
	}
	
	public void WeaponReloadEnd()
	{
		if(wasScoped)
			SetScopeEnable(true);
		if(btnScopeInOut != null)		btnScopeInOut.soundClip = AudioClips.Select;
	}
	
	/// <summary>
	/// With acceleration on, the start scale is 0.015 x 0.03 = 0.00045, and Update then ramps it
	/// toward 0.05.
	/// </summary>
	public void setSloMoSpeed()
	{
		Time.timeScale = myTimeScale = sloMoTimeScale;
		if(useAccelSloMoTime)
		{
			Time.timeScale = myTimeScale = sloMoTimeScale * 0.03f;
		}
	}
	
	/// <summary>
	/// slowMo is raised before the scope is dropped, so SetScopeEnable cannot re-open it. The HUD
	/// and pause button hide for the bullet's flight, and sloMoTotalTime is set to the projectile's
	/// travel time.
	/// </summary>
	public void StartSloMo(Projectile proj)
	{
	   	Debug.Log("START SLOMO HuntController.StartSloMo():" + proj.name);
		
		slowMo = true;
		
		setSloMoSpeed();
		
	        // Uses this frame's delta, which was produced under the previous scale.
	        myTimeDelta = Time.deltaTime * myTimeScale;     
	    
	    huntCam.StartSloMo(proj);
		sloMo = true;
		sloMoRealTime = 0;
		
	    wasScoped = scoped;
		SetScopeEnable(false);
		
		uiPlay_main.SetActive(false);
		btnPauseResume.Enable(false);
		
		float sloMoRealDuration = proj.bulletTravelTime;
		
	    sloMoTotalTime = sloMoRealDuration;
	    
	    sloMoTime = 0;
	}//end StartSloMo
	
	
	/// <summary>
	/// Restores normal time, or the boost scale if the time-slow boost is on. The HUD returns
	/// unless the round is over, and the scope stays down.
	/// </summary>
	public void StopSloMo()
	{
	    Debug.Log("STOP SLOMO");
	    Time.timeScale = myTimeScale = 1;
	    if(TimeSlowBoostOn)
	    {
	        Time.timeScale = timeSlowTimeScale;
	    }
	    
	    huntCam.StopSloMo();
		sloMo = false;
		
		if(state != HuntState.gameOver)
		{
			uiPlay_main.SetActive(true);
			btnPauseResume.Enable(true);
		}
		
		SetScopeEnable(false);
		wasScoped = false;
		
	    currentWeapon.SloMoStopped();
		slowMo = false;
	}
	
	/// <summary>
	/// Plays an impact sound even when the player is already dead. Health drops only when not
	/// invulnerable and not in gameOver. Ouch and flesh sounds play, the injured timer is set to
	/// 1.5 s, and the camera recoils.
	/// </summary>
	public void damagePlayer(float damage)
	{
		// Play hit sound
		AudioClip clip = FX.m.sfx_bodyMauled;
		// Each later roll can replace the clip, so slashed has the last say, then pummelled, and
		// mauled is used only when both rolls fail.
		if(UnityEngine.Random.value < 0.3f)
			clip = FX.m.sfx_bodyPummelled;
		if(UnityEngine.Random.value < 0.3f)
			clip = FX.m.sfx_bodySlashed;
		AUDIO.m.PlaySound(clip, HuntCamera.m.transform.position, UnityEngine.Random.Range(0.8f, 1.0f), UnityEngine.Random.Range(0.8f, 1.2f), false, null, 49);
		
		if(PlayerData.m.health <= 0){		return;		}
		
		if(UnityEngine.Random.value < 0.5f)
			clip = FX.m.sfx_playerOuch1;
		else
			clip = FX.m.sfx_playerOuch2;
		
		// The fatal ouch clip replaces the normal one only on the hit that takes health to zero or
		// below.
		if( !InvulnerableBoostOn && state != HuntState.gameOver )
		{
			PlayerData.m.health -= damage;
			if(PlayerData.m.health <= 0)
			{
				Debug.Log("PLAYER IS DEAD ! Health<=0");
				if(FX.m.sfx_playerOuchDead != null)
				{
					clip = FX.m.sfx_playerOuchDead;
				}
			}
		}

		float pitchrand = UnityEngine.Random.Range(0.9f, 1.1f);
		AUDIO.m.PlaySound(clip, HuntCamera.m.transform.position, pitchrand, 1f, false, null, 49);
		
		pitchrand = UnityEngine.Random.Range(0.8f, 1.2f);
		clip = FX.m.sfx_hitFlesh;
		AUDIO.m.PlaySound(clip, HuntCamera.m.transform.position, pitchrand, 1f, false, null, 49);
		
		injuredTimer = 1.5f;
		
		// Wobble Camera..
		huntCam.doWeaponRecoil(5);
	}
}//end HuntController
