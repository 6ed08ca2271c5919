/*
 * Drives one hunted animal through a timed state machine. Start copies its stats from myData and
 * applies mission overrides. The skeleton, mesh, skin and animation bundles then arrive through
 * the *Loaded coroutines, each adding one to numBundlesLoaded, and SetReady waits for that count
 * before it enables the component and sets ready. Each frame Update counts down nextStateTimer,
 * calls changeState(nextState) when it expires, then runs the movement code for the current state;
 * updateLegacyAnims then picks the clip that matches. changeState first lets exitOldState clean up
 * the state being left, then sets the new state's speeds, targets and timers. Noises, shots,
 * explosions, shocks and triggers arrive through OnGotEvent, OnTriggerEnter and the OnGot*
 * methods, and the single HuntController.m.angryAnimal slot allows only one attacker at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RGPlugins;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class AnimalAi : MonoBehaviour
{
	/// <summary>
	/// Despite its name, the code uses this 10 as a general multiplier: it scales walk and run
	/// durations from statActivity, sets how far past the player a charge carries on in
	/// setChargePoint, and scales the lerpHard speed bonus in chaseTarget.
	/// </summary>
	private const float timeTrial_corpseStayDuration = 10f;
	/// <summary>
	/// Read only as the 30-second nextStateTimer for a flee that leads out of the area in
	/// changeState(runningFlee).
	/// </summary>
	private const float maxPitchAngle = 30f;
	public int killScore = 100;
	/// <summary>
	/// Names of the hit-zone child objects. _SkeletonLoaded compares them case-insensitively with
	/// lowercased names, while _SkinLoaded compares them exactly with the renderer names in the
	/// skin bundle.
	/// </summary>
	public string strBrain = "Hitzone_Brain";
	public string strHeart = "Hitzone_Heart";
	public string strLung = "Hitzone_Lungs";
	/// <summary>
	/// Seconds between new random flight heights that updateNavAgent picks for flyers, between
	/// minHeight and maxHeight.
	/// </summary>
	public float updateNavHeightFrequency = 3f;
	/// <summary>
	/// Distance in front of the player that setPreAttackTarget aims for while charging is true;
	/// melee approaches use attackRange instead.
	/// </summary>
	public float attackStagingRange = 7f;
	/// <summary>
	/// Start overwrites this with 2.75 in every case. preAttackRun hands over to the attack when
	/// the animal is within 1.5 times this value, so 4.125 units.
	/// </summary>
	private float attackRange = 2.15f;
	/// <summary>
	/// Stats from here down are defaults; Start replaces them from myData unless the hunt is a mini
	/// game. Values such as statActivity, statSkittish and statJumpy are treated as 0–1 chances,
	/// compared with Random.value or fed to Mathf.Lerp.
	/// </summary>
	public float statScale = 1f;
	public float statHealth = 100f;
	public float statAccel = 4f;
	public float statTurn = 1.5f;
	public float statHideToughness = 5f;
	public float walkSpeed = 1.25f;
	public float runSpeed = 3.75f;
	public float statDamage = 1f;
	public float statAttackSpeed = 1f;
	public int statAttackComboMin = 1;
	public int statAttackComboMax = 2;
	public float statDelayBetweenCombosMin = 1f;
	public float statDelayBetweenCombosMax = 3f;
	public float statProximity = 0.5f;
	public float statProximityRun = 0.5f;
	public float statActivity = 0.5f;
	public float statAgression = 0.5f;
	public float statSkittish = 0.2f;
	public float statJumpy = 0.5f;
	public bool statCharge = true;
	public float statCritMultiplier = 1f;
	private List<AudioClip> FootstepSFXsList = new List<AudioClip>();
	/// <summary>
	/// Goes true only at the end of SetReady, once every bundle has loaded; Update skips all state
	/// logic until then.
	/// </summary>
	public bool ready { get; protected set; }

	public bool canFly;
	public bool legacy;
	public bool varmint;
	[HideInInspector]
	public bool popup;
	
	public float minHeight;
	public float maxHeight;
	[HideInInspector]
	public AnimalSpawnPoint spawnPoint;

	/// <summary>
	/// Resting height of each foot, filled in by SetReady once the feet are known. The list gets
	/// four zero entries in Start so that SetReady can index it.
	/// </summary>
	private List<float> FeetOrginalY = new List<float>();
	/// <summary>
	/// Four foot bones found in _SkeletonLoaded. Slots 2 and 3 hold the pair with the lower z and
	/// double as the hands for the claw trails; slots 1 and 0 hold the other pair. Within each pair
	/// the lower x goes into the odd slot.
	/// </summary>
	private Transform[] Feet = new Transform[4];
	private bool[] FootGrounded = new bool[4];

	private bool lazyAgent = true;
	/// <summary>
	/// True while the attack is a charge. setPreAttackTarget then stops at attackStagingRange
	/// rather than at melee range.
	/// </summary>
	private bool charging = true;
	/// <summary>
	/// Speed above which the run clip and run-style animRate are used. CalculateMovementSpeeds sets
	/// it to 0.55×walk + 0.45×run, so walk 1.25 and run 3.75 give 2.375.
	/// </summary>
	private float runSpeedTransition = 2f;
	/// <summary>
	/// Playback speed for the current clip. Update resets it to 1 every frame before the state code
	/// and setMovingAnimRate set it again.
	/// </summary>
	private float animRate = 1f;
	public float health { get; protected set; }
	private float healthBarAlpha = 1f;
	/// <summary>
	/// Leaving the area, whether by exit target or by the leftArea state, needs both this and exit
	/// to be true.
	/// </summary>
	private bool doFlee = false;
	public bool statEatGrass;
	public int statWeight;
	public bool statPassiveUntilShotAt;
	public bool statAttackWhenShotAt;
	public bool statPredator;
	public bool statChasePrey;
	public bool statMelee;
	/// <summary>
	/// Set at the end of Start. _SkeletonLoaded waits for it, so that bone setup runs after the
	/// imported stats are in place.
	/// </summary>
	private bool statsReady;
	private List<Transform> ChildlessTransforms = new List<Transform>();

	public AudioClip HitSFX;
	public AudioClip takeOffSFX;
	public AudioClip DeathSFX;
	private float DeathSFXDelay = 0f;
	private AudioClip AttackBlockableSFX;
	private AudioClip AttackDodgeableSFX;
	private AudioClip AttackPrepSFX;
	private AudioClip NormalSFX;
	/// <summary>
	/// Last visibility applied by SetRendering, which returns early when asked for the same value.
	/// It starts true, to match renderers that are enabled on load.
	/// </summary>
	private bool rend = true;
	/// <summary>
	/// Flips on each square-path call of getTargetPos, so that targets alternate between moving
	/// along x and moving along z.
	/// </summary>
	private bool movedHorizontal;

	//startle look at player
	public bool startledLookAtPlayer;
	public AnimalData myData;
	public int numBundlesWanted;
	public int numBundlesLoaded;
	public bool inXrayMode;
	public Transform transBrain;
	public Transform transHeart;
	public Transform transLung;

	[HideInInspector]
	public AnimalHitLocations lastHitInLocation;

	[HideInInspector]
	public Animation anim;
	public GameObject rearCollider;
	private float currentSpeed;
	private float actualSpeed;
	private float targetSpeed;
	public string leanRootName;
	public Transform leanRoot;
	private float lean;
	private float leanTarget;
	/// <summary>
	/// Seconds since the last changeState. The charge state treats the target as reached after 5 s
	/// of this.
	/// </summary>
	private float stateTime;
	/// <summary>
	/// Countdown between random death animations while a flyer falls in CO_FallToGround.
	/// </summary>
	private float deathFlapTimer = .3f;
	private bool exit;
	/// <summary>
	/// slowApproach eases slowingMult toward a factor from these values; slowingMin is reset to
	/// 0.15 or 0.3 by the attack states.
	/// </summary>
	private bool doSlowing = true;
	private float slowingMult = 1f;
	private float slowingMin = 0.1f;
	/// <summary>
	/// Set when a death sound could not play because slow motion was on. Update clears it once slow
	/// motion ends.
	/// </summary>
	private bool delayDeathSound;
	
	public GameObject BoostBox;
	private Vector3 startPos;

	private GameObject navigator;
	private  NavMeshAgent navAgent;

	private Animator ator;
	private GameObject targetActor;
	[HideInInspector]
	public Vector3 currentTargetPos;
	/// <summary>
	/// Target seen by the last CheckForInfiniteCirclingBug call; when the target changes, the
	/// circling counters reset.
	/// </summary>
	private Vector3 oldTargetPos = Vector3.zero;
	/// <summary>
	/// World velocity from chaseTarget, cleared at the start of each Update. moveBack reverses it,
	/// and CO_FallToGround uses 0.7 of its horizontal part as the fall's starting velocity.
	/// </summary>
	private Vector3 lastMove;
	private Vector3 lastMoveDelta;
	private bool gotTargetPos;
	private GameObject mesh;
	private Bounds largestBounds;
	[HideInInspector]
	public Renderer largestRenderer;
	/// <summary>
	/// Seconds left before an angry animal that keeps moving away from the player is calmed; see
	/// CheckForAngryAiRunningAwayBug.
	/// </summary>
	private float angryTimeoutFailSafe = 5f;
	private float rigidbodyIdleTimer;
	private GameObject healthBar;
	private StatsMesh healthMeter;

	private float hitTime;
	private Vector3 homePos;
	[HideInInspector]
	public Material[] mats;
	[HideInInspector]
	public Material matHorn;
	[HideInInspector]
	public bool storedMats;

	
	//every frame
	private float randomThisFrame;
	/// <summary>
	/// Both flags are rebuilt every Update from HuntController's freeze and reverse timers. Freeze
	/// wins over reverse.
	/// </summary>
	private bool backwards;
	private bool frozen;
	/// <summary>
	/// Starts far above the 0.55 slope, so the first checkExitLevel call cannot count as a
	/// crossing.
	/// </summary>
	private float oldGradient = 10000f;

	//staggered
	private int frameSlice;
	private int collisionCount;
	/// <summary>
	/// Shared by every animal. checkForCrossedPaths gives each animal the next value, masked to
	/// 0–3; the first caller gets 3 and the counter then wraps to 0.
	/// </summary>
	public static int sliceIX = 3;

	//state machine
	public enum animalStates
	{
		/// <summary>
		/// Order matters: exitOldState compares states with &lt; and &gt;, so every attack state
		/// has to stay between unused_first_attack_state and unused_last_attack_state.
		/// </summary>
		pickRandom, //0
		idle,
		getUp,
		relax,
		startled,
		walking,
		runningCasual,

		duckShootFly,
		varmintShootrun,
		varmintShootPopup,
		varmintShootPopWait,
		varmintShootPopdown,
		varmintShootPopShot,
		varmintShootPopDestroy,

		runningFlee,
		/// <summary>
		/// Bracketing values only; no code enters these two states. They mark the range of attack
		/// states.
		/// </summary>
		unused_first_attack_state,
		preAttackRun,
		attackLoop,
		attack,
		charge,
		postAttack,
		unused_last_attack_state,

		dying,
		dead,
		inBush,
		leftArea,
	}//enum animalStates
	/// <summary>
	/// Written only by changeState, as its last step, so nested changeState calls that return early
	/// keep the state they set.
	/// </summary>
	[HideInInspector]
	public animalStates state { get; protected set; } //current state
	/// <summary>
	/// State that Update passes to changeState when nextStateTimer reaches zero.
	/// </summary>
	private animalStates nextState; //state that will happen after some time

	 
	private animalStates lastState; //previous state (not including pickRandom)
	/// <summary>
	/// Run state that was asked for while relaxing; getUp plays first and then moves on to this.
	/// </summary>
	private animalStates savedState; //for placing get up states in front of future states	
	private float nextStateTimer; //when this hits zero, change to next state
	/// <summary>
	/// Starts as a name no clip uses, so the first updateLegacyAnims call always starts a clip.
	/// </summary>
	private string lastAnim = "nothing";
	private string currentAnim = string.Empty;
	private string overlayAnim = string.Empty;
	private string lastFrameAnim = string.Empty;
	/// <summary>
	/// Time.time at which a flyer next picks a new heightOffset. The idle, relax and leftArea
	/// branches push it out so that the landing height holds.
	/// </summary>
	private float nextUpdateNavHeight;
	private float heightOffset;
	[HideInInspector]
	public Transform headBone;
	[HideInInspector]
	public bool angry;
	private float agentSpeed;
	private bool agentAtTarget;

	//state checking vars
	public bool printDetails;
	/// <summary>
	/// Attacks wanted in the current combo, and attacks made so far. The attack state resets the
	/// tracker to 0 when it reaches the target.
	/// </summary>
	private int attackComboTargetCount;
	private int attackComboTracker;
	private int attackLoopFaceTargetFailCount;
	private const int attackLoopFaceTargFailMax = 2;
	/// <summary>
	/// Circling-detection state. A check runs every circleBug_updateRate seconds (0.1); closestDist
	/// is -1 when no best distance has been recorded.
	/// </summary>
	private float circleBug_timeToCheck;
	private float circleBug_closestDist;
	private int circleBug_numFails;
	private const float circleBug_maxTimeAllowed = 2.5f;
	private const float circleBug_updateRate = 0.1f;
	private float distToPlayer;
	private float prevDistToPlayer;
	/// <summary>
	/// With showControlTips on, the attack state steps through left, right and then blockable,
	/// until each has been shown once.
	/// </summary>
	private bool hasAttackedLeft;
	private bool hasAttackedRight;
	private bool hasAttackedBlock;
	private float neckLerp;
	private const float angryTimeoutDuration = 5f;
	/// <summary>
	/// Frame on which death flags were set on the Animator. Update clears those bools once more
	/// than one frame has passed.
	/// </summary>
	private int setFlagFrame;
	
	//used by special models that track where rear is pointing
	public class previousPos
	{
		/// <summary>
		/// One sample of the ring buffer that storeOld writes every frame.
		/// </summary>
		public Vector3 prevPos;
		public Quaternion prevRot;
		public float prevTime;
		public bool valid;
	} //class previousPos
	/// <summary>
	/// Next slot to write in prevP, wrapping at 10.
	/// </summary>
	[HideInInspector]
	public int prevIX;
	[HideInInspector]
	public previousPos[] prevP;
	private static Transform navBotContainer;
	//death
	private bool headShot;
	private bool hitLeft;
	private bool diedRunning;
	private bool diedSitting;

	//x-ray boost
	private bool xRay;
	private Material myMaterial;

	//antlers
	[HideInInspector]
	public Transform myAntlers;

	//smart charge attack
	private int chargePoint;
	
	//if animal is in bush, the bush is this object
	private BushShake myBush;

	//ice
	private bool GonnaHitWater;
	/// <summary>
	/// True while CO_FallToGround is driving the body. The loop ends when this goes false, on ice,
	/// when at rest, or when no rigidbody exists.
	/// </summary>
	private bool fallingToGround;
	private bool onIce;
	private Vector3 oldVel;
	private GameObject shadow;
	private shadowBlobs blobs;
    /// <summary>
    /// Makes sure the water raycast runs only once per fall.
    /// </summary>
    private bool checkedWaterHit;
	[HideInInspector]
	public bool bigAfrica;
	[HideInInspector]
	public MaterialSwapper skinBundle;

	//birds
	private bool tired;
	/// <summary>
	/// Seconds spent flapping; Bird_CheckToFlapWings sets tired once this goes past 4.
	/// </summary>
	private float timeFlapping;

	//claw trails
	private Vector3 lastRight;
	/// <summary>
	/// Claw-trail positions from this frame and the previous one, with z pinned to 15 so that only
	/// screen-plane movement shows in the hand-move vectors.
	/// </summary>
	private Vector3 lastLeft;
	private Vector3 currRight;
	private Vector3 currLeft;
	private GameObject trailRight;
	private GameObject trailLeft;


	void Awake()
	{
	}

	/// <summary>
	/// Runs before any bundle arrives and sets up stats, the starting state and the first target.
	/// The component is then disabled outside mini games until SetReady enables it again.
	/// </summary>
	void Start()
	{
		homePos = transform.position;

		// All three multipliers are 1, so health, damage and hide toughness are copied unchanged
		// from myData.
		float hMultiply = 1f;
		float speedMultiply = 1f;
		float toughnessMultiply = 1f;
		
		// Overrides the field initializer; every later range check uses 2.75.
		attackRange = 2.75f;
		
		// Imported stats apply only to full hunts. Mini games keep the values set on the prefab.
		if(HuntController.m!=null && !HuntController.m.miniGame)
		{
			statHealth = myData.health * hMultiply;
			statDamage = myData.damage * speedMultiply;
			statHideToughness = myData.hideToughness * toughnessMultiply;
			
			statScale = myData.scale;
			statAccel = myData.acceleration;
			statTurn = myData.turn;
			statEatGrass = myData.eatGrass;
			walkSpeed = myData.walkSpeed;
			runSpeed = myData.runSpeed;
			statProximity = myData.proximity;
			statActivity = myData.activity;
			statAgression = myData.aggression;
			statSkittish = myData.skittishness;
			statPassiveUntilShotAt = myData.passiveUntilShotAt;
			statPredator = myData.predator;
			statChasePrey = myData.chasePrey;
			statCharge = myData.charge;
			statAttackWhenShotAt = myData.AttackWhenShotAt;
			statCritMultiplier = myData.critMultiplier;
			DeathSFXDelay = myData.DeathSFXDelay;

			statCharge = myData.charge;

			
			
			statProximityRun = myData.proximityRun;
			statJumpy = myData.jumpy;

			// The integer Random.Range excludes its upper bound, so the +1 lets weightMax come up.
			// Min 50 and max 52 give 50, 51 or 52.
			statWeight = Random.Range(myData.weightMin,myData.weightMax+1);

			statAttackSpeed = myData.attackSpeed;
			statAttackComboMin = myData.attackComboMin;
			statAttackComboMax = myData.attackComboMax;
			statDelayBetweenCombosMin = myData.delayBetweenCombosMin;
			statDelayBetweenCombosMax = myData.delayBetweenCombosMax;

			//safety checks on imported stats
			if(statTurn<1.3f)
				statTurn = 1.3f;
			if(statScale==0f)
				statScale = 1f;
			if(walkSpeed==0f)
				walkSpeed = 1f;
			if(runSpeed==0f)
				runSpeed = 2f;
			
			
			if(float.IsNaN(statAttackSpeed) || float.IsInfinity(statAttackSpeed))
			{
				Debug.LogError(name+" statAttackSpeed is infinity or nan");
				statAttackSpeed = 1f;
			}
			
			// Survival and time-trial missions replace the proximity values with fixed ones, and
			// survival also takes its attack timing from the mission.
			switch(PlayerData.m.currentMission.missionType)
			{
				case MissionType.useObjectives:
					break;
				case MissionType.survival:
					{
                        // circleBug_updateRate is 0.1 here, so survival animals keep proximity
                        // 0.1, which places their targets close to the front.
                        statProximity = circleBug_updateRate;
	                    statProximityRun = .2f;
						Mission m = PlayerData.m.currentMission;
						statAttackSpeed = m.Survival_GetAttackSpeed();
						statAttackComboMin = m.Survival_GetAttackComboMin();
						statAttackComboMax = m.Survival_GetAttackComboMax();
						statDelayBetweenCombosMin = m.Survival_GetDelayBetweenCombosMin();
						statDelayBetweenCombosMax = m.Survival_GetDelayBetweenCombosMax();
					}
					break;
				case MissionType.timeTrial:
	                statProximity = circleBug_updateRate;
	                statProximityRun = 0.2f;
					break;
			}//switch()
		}//if(HuntController.m)

		// Without a hunt controller the AI component removes itself. The earlier block is skipped
		// in that case too.
		if(!HuntController.m)
		{
			Destroy(this);
			return;
		}

		// Varmint status comes only from the object name, for rabbit, hare, turkey or beaver; this
		// picks the run or popup mini-game states further down.
		varmint = false;
		{
			string lName = name.ToLower();
			if(lName.Contains("rabbit") ||
				lName.Contains("hare") ||
				lName.Contains("turkey") ||
				lName.Contains("beaver")
			)
				varmint = true;
		}
		
		//warrior animal things
		if(HuntController.m.miniGame)
		{
			setupShadowsAndStuff();
			if(legacy)
				setupLegacyAnims();
		}
		
		// Fills four slots so that SetReady can write FeetOrginalY[i] by index.
		for(int i = 0; i < 4; i++)
		{
			FootGrounded[i] = false;
			FeetOrginalY.Add(0);
		}

		// Ten-slot history of position and rotation, filled by storeOld every ready frame.
		prevP = new previousPos[10];
		for(int i=0;i<10;i++)
			prevP[i] = new previousPos();
		
		startPos = transform.position;
		// setMyBush may already have put the animal in inBush. Otherwise it idles for 1 s and then
		// picks a random activity.
		if(state != animalStates.inBush)//inBush is set by setMyBush() before Start()
		{
			state = animalStates.idle;
			nextState = animalStates.pickRandom;
			nextStateTimer = 1f;
		}

		currentSpeed = targetSpeed = actualSpeed = 0f;
		
		// UpdateHealth needs the scene objects named HeadShot, Body, body2 and AnimalStats to
		// exist, as it looks them up on every call.
		health = statHealth;
		if(HuntController.m!=null)
		{
			UpdateHealth();
			
			if(HuntController.m.navBotPrefab!=null)
			{
				if(HuntController.m!=null && HuntController.m.miniGame)
				{
					currentTargetPos = startPos + transform.forward*50f;
					// Mini-game animals that start below a height of 1 begin at a quarter of walk
					// speed and accelerate, while higher ones start at full walk speed.
					if(homePos.y < 1f)
						currentSpeed = actualSpeed = walkSpeed * .25f;
					else
						currentSpeed = actualSpeed = walkSpeed;

					targetSpeed = walkSpeed;
					// Duck-shoot speed scales between a clamped starting share and full speed by
					// difficulty. With duckStartSpeedMult 0.2 and lerpHard 0.25: minStart 0.4,
					// hardAmt 0.5, factor 0.4 + 0.5×0.6 = 0.7 of walkSpeed.
					if(MiniGameManager.m.duckShoot)
					{
						float minStart = HuntController.m.duckStartSpeedMult*2f;
						float hardAmt = HuntController.m.lerpHard*2f;
						hardAmt = Mathf.Clamp01(hardAmt);
						minStart = Mathf.Clamp(minStart,.25f,1f);
						targetSpeed = targetSpeed * (minStart + hardAmt * (1f - minStart));
					}
					
					if(varmint)
					{
						if(popup)
							changeState(animalStates.varmintShootPopup);
						else
							changeState(animalStates.varmintShootrun);
					}
					else
						changeState(animalStates.duckShootFly);
					
				}
				else
				{
					//move ahead 1 unit to start off
					currentTargetPos = transform.position + transform.forward*1f;
				}
			}
			else
			{
				Debug.LogError("Missing navbot prefab from hunt controller !!");
			}
		}
		
		// Update stays off during a hunt until SetReady re-enables the component, once the bundles
		// have loaded.
		if(!HuntController.m.miniGame)
			enabled = false;

		statsReady = true;
		if(takeOffSFX !=null && AUDIO.m != null)
			AUDIO.m.PlaySound(takeOffSFX,transform.position,UnityEngine.Random.Range(0.8f,1.1f),0.8f,false,null,5);
		// SetReady waits for bundles and then turns the component on; Start itself never sets
		// ready.
		StartCoroutine(SetReady());
	}//Start()

	/// <summary>
	/// Picks the first sphere collider whose name has "pelvis". Until one is found, the first
	/// "spine1" collider is kept as a fallback, and a later pelvis still replaces it.
	/// </summary>
	private void findRearCollider()
	{
		rearCollider = null;
		SphereCollider[] all = gameObject.GetComponentsInChildren<SphereCollider>();
		foreach(SphereCollider col in all)
		{
			if(col.gameObject.name.ToLower().Contains("pelvis"))
			{
				rearCollider = col.gameObject;
				return;
			}
			else if(rearCollider == null)
			{
				if(col.gameObject.name.ToLower().Contains("spine1"))
					rearCollider = col.gameObject;
			}
		}
	}//findRearCollider()

	//call on/off directly
	public void iceMe()
	{
		// Marks the animal as iced, so that CO_FallToGround shatters it when it lands below a
		// height of 0.5 away from water.
		onIce = true;
		Debug.LogWarning("DUCK ICED !! ");
	}//iceMe()
	
	/// <summary>
	/// Hides every current child and parents a roast model at the local origin. CO_FallToGround
	/// finds the clone by its "(Clone)" name and puts the rigidbody on it.
	/// </summary>
	public void SwapForRoastDuckModel()
	{
		if(!MiniGameManager.m.duckShoot)
			return;
		foreach(Transform child in transform)
			child.gameObject.SetActive(false);
		GameObject duckModel = (GameObject)Instantiate(HuntController.m.RoastDuckModel,Vector3.zero,Quaternion.identity);
		duckModel.transform.parent = transform;
		duckModel.transform.localRotation = Quaternion.identity;
		duckModel.transform.localPosition = Vector3.zero;
	}//SwapForRoastDuckModel()
	public void SwapForBurntDuckModel()
	{
		if(!MiniGameManager.m.duckShoot)
			return;
		foreach(Transform child in transform)
			child.gameObject.SetActive(false);
		GameObject duckModel = (GameObject)Instantiate(HuntController.m.BurntDuckModel,Vector3.zero,Quaternion.identity);
		duckModel.transform.parent = transform;
		duckModel.transform.localRotation = Quaternion.identity;
		duckModel.transform.localPosition = Vector3.zero;
	}//SwapForBurntDuckModel()

	static readonly float footFloorMargin = 0.02f;

	/// <summary>
	/// Starts a coroutine, so that many animals answering one call do not all switch on the same
	/// frame.
	/// </summary>
	public void AnimalCallBoostSetUpStates()
	{
		StartCoroutine(CO_AnimalCallBoostSetUpStates());
	}//AnimalCallBoostSetUpStates

	IEnumerator CO_AnimalCallBoostSetUpStates()
	{
		// The integer Random.Range gives 0, 1 or 2 seconds of wait. Subtracting the current
		// deltaTime first means a 0 roll skips the loop at once.
		for(float wait = Random.Range(0,3) - Time.deltaTime;wait>0;wait-= Time.deltaTime)
		{
			yield return null;
		}

		exit = false;
		// Angry or hidden animals keep their current behavior and only lose the exit flag.
		if(!angry && state != animalStates.inBush)
			changeState(animalStates.pickRandom);
	}//CO_AnimalCallBoostSetUpStates

	/// <summary>
	/// Ends the loading sequence. It needs every requested bundle counted and an Animation present,
	/// then one physics step, before it enables Update; ready is set only after the global data
	/// bundles finish as well.
	/// </summary>
	IEnumerator SetReady()
	{
		
		//wait for external bundles to load
		while(numBundlesLoaded < numBundlesWanted || anim == null)
		{
			yield return null;
		}

		yield return new WaitForFixedUpdate();
		
		if(HuntController.m != null)
		{
			if(legacy)
				updateLegacyAnims();
			enabled = true;
		}
		else
		{
			if(rigidbody)
				Destroy(rigidbody);
		}

		while(!DATA.m.allBundlesLoaded)
		{
			yield return null;
		}
		
		// The skeleton was parked far below the world in _SkeletonLoaded; this brings it back onto
		// the animal.
		mesh.transform.localPosition = Vector3.zero;
		ready = true;

		// Resting foot heights are taken here, after animation has settled, rather than while the
		// skeleton was loading.
		for (int i = 0; i < 4; i++)
		{
			if(Feet[i] != null)
				FeetOrginalY[i] = Feet[i].position.y;
		}
	}//SetReady()

	void setupLegacyAnims()
	{
		anim = GetComponentInChildren<Animation>();
	}//setupLegacyAnims()

	/// <summary>
	/// Tries the exact rig head name first and then any child containing "Head" or "head"; it only
	/// logs when all three fail.
	/// </summary>
	void findHeadBone()
	{
		headBone = GameUtil.FindChild(transform,"CATRigHead");

		if(headBone == null)
			headBone = GameUtil.FindChildContaining(transform,"Head");

		if(headBone == null)
			headBone = GameUtil.FindChildContaining(transform,"head");

		if(headBone==null)
			Debug.Log("Couldn't find Head Bone on animal :"+transform.name+" --------------------------------------------");
	}//findHeadBone()

	/// <summary>
	/// Turns the heart, lung and brain renderers on or off together and passes each changed organ
	/// to checkPull. An organ whose renderer was removed at load is skipped.
	/// </summary>
	public void DisplayVitalOrgans(bool Display)
	{
		int tempInt = 10000;

		if (transHeart != null && transHeart.GetComponent<Renderer>() != null)
		{
			transHeart.GetComponent<Renderer>().enabled = Display;
			checkPull(transHeart,Display);
		}

		if (transLung != null && transLung.GetComponent<Renderer>() != null)
		{
			transLung.GetComponent<Renderer>().enabled = Display;
			checkPull(transLung,Display);
		}

		if (transBrain != null && transBrain.GetComponent<Renderer>() != null)
		{
			transBrain.GetComponent<Renderer>().enabled = Display;
			checkPull(transBrain,Display);
		}
	}//DisplayVitalOrgans()

	public void SkeletonLoaded(GameObject Mesh)
	{
		StartCoroutine(_SkeletonLoaded(Mesh));
	}//SkeletonLoaded

	/// <summary>
	/// Sets up the skeleton bundle: tags and layers every bone, records hit zones and the lean
	/// root, keeps the largest renderer for health-bar placement, finds the four feet, and then
	/// measures movement speeds before it counts itself as loaded.
	/// </summary>
	IEnumerator _SkeletonLoaded(GameObject Mesh)
	{
		// Parked far out of view until Start has finished, so a half-built animal is never seen.
		Mesh.transform.position = new Vector3(0,-99999,0);

		while(!statsReady)
		{
			yield return null;
		}

		mesh = Mesh;
		mesh.transform.parent = transform;
		mesh.transform.localRotation = Quaternion.identity;
		anim = mesh.GetComponent<Animation>();

		//if bundle is corrupted in some way, our triggers will be destroyed and the game view will be blocked
		//so we need to add them here 
		mesh.AddComponent<Triggers>();
		
		if ( anim == null )
			Debug.LogError(name+" has no animation on skeleton: "+mesh.name);
		
		foreach (Transform AnimalPart in mesh.GetComponentsInChildren<Transform>() )
		{
			AnimalPart.localScale = Vector3.one;
			AnimalPart.tag = "flesh";
			AnimalPart.gameObject.layer = LayerMask.NameToLayer("animal");
			
			string tName = AnimalPart.name.ToLower();
			
			// Hit zones get their own tags and the "critical" layer, so that shots can tell organs
			// from flesh. Only the brain's renderer is removed here; heart and lung keep theirs
			// for x-ray display.
			if (tName == strBrain.ToLower())
			{
				transBrain = AnimalPart;
				transBrain.tag = "flesh-brain";
				transBrain.gameObject.layer = LayerMask.NameToLayer("critical");
				
				if ((transBrain.renderer != null))
					Destroy(transBrain.renderer);
				
			}
			else if (tName == strHeart.ToLower())
			{
				transHeart = AnimalPart;
				transHeart.tag = "flesh-heart";
				transHeart.gameObject.layer = LayerMask.NameToLayer("critical");
				
			}
			else if (tName == strLung.ToLower())
			{
				transLung = AnimalPart;
				transLung.tag = "flesh-lung";
				transLung.gameObject.layer = LayerMask.NameToLayer("critical");
			}
			else if(tName == leanRootName.ToLower())
			{
				leanRoot = AnimalPart;
			}
			else
			{
				if(tName == "hitzone_brain_skill" || tName == "hitzone_heart_skill")
				{
					if(AnimalPart.renderer != null)
						Destroy(AnimalPart.renderer);
				}
			}
			
			// Keeps the renderer with the largest bounds extents; Update_Health later places the
			// health bar above its top.
			if(AnimalPart.renderer!=null)
			{
				Bounds v = AnimalPart.renderer.bounds;
				if(v.extents.sqrMagnitude > largestBounds.extents.sqrMagnitude)
				{
					largestRenderer = AnimalPart.renderer;
					largestBounds = AnimalPart.renderer.bounds;
				}
			}
		}
		
		DisplayVitalOrgans(false);
		
		setupShadowsAndStuff();
		if(name.ToLower().Contains("rhino") || mesh.name.ToLower().Contains("rhino"))
			bigAfrica = true;
		if(name.ToLower().Contains("elephant") || mesh.name.ToLower().Contains("elephant"))
			bigAfrica = true;

		// Feet are found only for ground animals that are not turkeys. Only the first top-level
		// child that has children is searched.
		if(!canFly && !mesh.name.Contains("turkey"))
		{
			//find feet
			Quaternion currot = mesh.transform.rotation;
			mesh.transform.rotation = new Quaternion(0f,0f,0f,mesh.transform.rotation.w);
			foreach(Transform trans in mesh.transform)
			{
				if(trans.childCount != 0)
				{
					LookForchildlessTranforms(trans);
					break;
				}
			}

			// Leaf bones are sorted lowest first, and the four lowest are taken as feet, so the
			// rig needs at least four leaf bones without renderers.
			ChildlessTransforms.Sort((Transform t1,Transform t2) => { return t1.position.y.CompareTo(t2.position.y);});

			List<Transform> FindFrontFeetList = new List<Transform>();
			for (int i = 0; i < 4; i++)
			{
				FindFrontFeetList.Add(ChildlessTransforms[i]);
			}

			// Sorting by z splits the feet into the pair with lower z (slots 3 and 2) and the
			// other pair (slots 1 and 0).
			FindFrontFeetList.Sort((Transform t1, Transform t2) => { return t1.position.z.CompareTo(t2.position.z); });
			if (FindFrontFeetList[0].transform.position.x < FindFrontFeetList[1].transform.position.x)
			{
				Feet[3] = FindFrontFeetList[0];
				Feet[2] = FindFrontFeetList[1];
			}
			else
			{
				Feet[3] = FindFrontFeetList[1];
				Feet[2] = FindFrontFeetList[0];
			}
			
			if (FindFrontFeetList[2].transform.position.x < FindFrontFeetList[3].transform.position.x)
			{
				Feet[1] = FindFrontFeetList[2];
				Feet[0] = FindFrontFeetList[3];
			}
			else
			{
				Feet[1] = FindFrontFeetList[3];
				Feet[0] = FindFrontFeetList[2];
			}

			mesh.transform.rotation = currot;
		}

		//calc running/walking speeds
		if(HuntController.m!=null)
			yield return StartCoroutine(CalculateMovementSpeeds());


		// Counted only after the speed sampling has finished, so SetReady cannot enable the animal
		// with default speeds.
		numBundlesLoaded++;
	}//CO_SkeletonLoaded()

	/// <summary>
	/// Finds the mesh, animator, rear collider and lean root, and gives ground animals a shadow
	/// blob. A blob already present in the children is reused, not duplicated.
	/// </summary>
	void setupShadowsAndStuff()
	{
		if (mesh == null)
		{
			SkinnedMeshRenderer smr = GetComponentInChildren<SkinnedMeshRenderer>();
			mesh = smr.gameObject;
		}

		ator = mesh.GetComponentInChildren<Animator>();
		if (ator != null)
			Debug.Log("found " + transform.name + "'s Animator OK");

		findRearCollider();

		if(leanRoot==null)
		{
			Debug.LogError(name+" could not find lean root: "+leanRootName);
		}

		bool showBlobs = true;
		if(canFly)
			showBlobs = false;
		
		if(showBlobs)
		{
			blobs = GetComponentInChildren<shadowBlobs>();
			if(blobs == null && HuntController.m!=null)
			{
				GameObject go = null;
				if(canFly)
					go = HuntController.m.shadowBlobSmall;
				else if(varmint)
					go = HuntController.m.shadowBlobBeaver;
			
				if(go!=null)
				{
					GameObject s = (GameObject)Instantiate(go,transform.position,transform.rotation); 
					if(s!=null)
					{
						s.transform.parent = transform;
						blobs =s.GetComponentInChildren<shadowBlobs>();
						if(blobs!=null)
						{
							// Small animals get a squared scale for the blob: statScale 0.8 gives
							// 0.64, while 1.5 stays 1.5.
							float mul = statScale;
							if(mul<1f)
								mul = statScale * statScale;
							blobs.scaleMultiplier = mul;
						}
					}//if inst not null
				}
				else
				{
					Debug.LogWarning("couldn't put shadowBlobs onto animal :"+name);
				}
			}//if blobs == null
		}//if showBlobs
	}//setupShadowsAndStuff()

		
	/// <summary>
	/// Depth-first search that adds every leaf transform carrying no MeshRenderer or
	/// SkinnedMeshRenderer to ChildlessTransforms; a branch is recursed into only when it has
	/// children.
	/// </summary>
	public void LookForchildlessTranforms(Transform Parent)
	{
		foreach(Transform RigEnd in Parent)
		{
			if(RigEnd.childCount == 0)
			{
				if(!RigEnd.GetComponent<MeshRenderer>()
				&& !RigEnd.GetComponent<SkinnedMeshRenderer>())
				{
					ChildlessTransforms.Add(RigEnd);
				}
			}
			else
				LookForchildlessTranforms(RigEnd);
		}
	}

	/// <summary>
	/// Measures real walk and run speeds from the clips, so that movement matches the footfalls.
	/// The root is pinned at the identity pose while each clip is stepped one frame at a time and a
	/// foot's world position is recorded. Exits with no changes when there is no foot.
	/// </summary>
	IEnumerator CalculateMovementSpeeds()
	{
		while(anim==null)
		{
			yield return null;
		}

		// Uses Feet[0], or else the first non-null foot.
		Transform foot = null;
		if(Feet!=null)
		if(Feet.Length>0)
		{
			foot = Feet[0];
			if(foot==null)
			{
				foreach(Transform t in Feet)
				{
					if(t!=null)
					{
						foot = t;
						break;
					}
				}
			}
		}
		if(foot == null)
		{
			yield break;
		}
		//reset all to look down forward
		Quaternion oldRot = transform.rotation;
		transform.rotation = Quaternion.identity;
		Vector3 pos = transform.position;

		while(anim["run"]==null || anim["walk"]==null)
		{
			yield return null;
		}
		yield return new WaitForEndOfFrame();

		//sample run
		AnimationState aState = anim["run"];
		anim.Play(aState.name);
		List<Vector3> footPosPoints = new List<Vector3>();

		float timer = 0f;
		// Steps by one clip frame per iteration and samples the pose at once, so the whole clip is
		// read in a single frame, with no real playback time.
		while(timer < aState.length)
		{
			timer += 1f/aState.clip.frameRate;
			aState.normalizedTime = timer / aState.length;
			anim.Sample();
			transform.position = pos;
			transform.rotation = Quaternion.identity;
			footPosPoints.Add(foot.position);
		}

		//runs are calculated in high stride.
		runSpeed = CalculateSpeed(footPosPoints, aState.length) * 2.25f;
		
		//sample walk
		aState = anim["walk"];
		anim.Play(aState.name);
		footPosPoints.Clear();
		timer = 0f;
		while(timer < aState.length)
		{
			timer += 1f/aState.clip.frameRate;
			aState.normalizedTime = timer / aState.length;
			anim.Sample();
			transform.position = pos;
			transform.rotation = Quaternion.identity;
			footPosPoints.Add(foot.position);
		}
		walkSpeed = CalculateSpeed(footPosPoints,aState.length);

		if(name.ToLower().Contains("bear") ||
			name.ToLower().Contains("grizzly")
		)
			runSpeed*=2f;
		// Recomputed after any bear or grizzly doubling, so the run threshold follows the final
		// run speed.
		runSpeedTransition = (walkSpeed*.55f + runSpeed*.45f);

		//play idle so when we stop animating, we're not halfway through a scary move
		anim.Play("idle");
		transform.rotation = oldRot;
	}//CalculateMovementSpeeds()

	/// <summary>
	/// Estimates speed from foot samples. Only samples within 0.03 of the lowest height that also
	/// moved forward in z count as ground contact; their horizontal steps are summed and divided by
	/// the clip time scaled by the share of contact samples. With 30 samples, 10 in contact, 1.0
	/// units and a 1 s clip: 1.0 / (1 × 1/3) = 3.
	/// </summary>
	float CalculateSpeed(List<Vector3> trackPoints,float time)
	{
		Vector3 pos = trackPoints[0];
		float dist = 0f;
		float ycrit = 0f;
		bool usedAssign = false;
		foreach(Vector3 p in trackPoints)
		{
			if(p.y < ycrit || !usedAssign)
			{
				usedAssign = true;
				ycrit = p.y;
			}
		}//foreach(p)
		ycrit+=0.03f;

		int onPlainPointCount = 0;

		// pos starts at the first sample, which cannot beat its own z, so the first step never
		// counts. With no contact samples the result is 0/0.
		foreach(Vector3 p in trackPoints)
		{
			if(p.y <= ycrit && p.z > pos.z)
			{
				Vector3 op = pos;
				Vector3 p2 = p;
				op.y = p2.y = 0;
				dist += Vector3.Distance(op,p2);
				onPlainPointCount++;
			}
			pos = p;
		}//foreach(p)

		float percentOnPlain = (float)onPlainPointCount / (float)trackPoints.Count;

		float calcSpeed = dist / (time * percentOnPlain);
		return calcSpeed;
	}//CalculateSpeed()

	public void MeshLoaded(GameObject meshSwapper)
	{
		StartCoroutine(_MeshLoaded(meshSwapper));
	}//MeshLoaded

	/// <summary>
	/// Waits for the skeleton, applies the mesh to it, counts the bundle and destroys the bundle
	/// object.
	/// </summary>
	IEnumerator _MeshLoaded(GameObject meshSwapper)
	{
		while(mesh == null)
		{
			yield return null;
		}
		
		MeshSwapper meshSwap = meshSwapper.GetComponent<MeshSwapper>();
		if(meshSwap != null)
		{
			meshSwap.SetMesh(mesh);
		}
		else
		{
			Debug.LogError(meshSwapper.name+"     missing MeshSwapper");
		}
		
		//wait for skeleton to load and counter variable to update so we can increment the counter
		numBundlesLoaded++;
		
		Destroy(meshSwapper);
	}//CO_MeshLoaded

	public void SkinLoaded(GameObject skin)
	{
		StartCoroutine(_SkinLoaded(skin));
	}//SkinLoaded

	/// <summary>
	/// Swaps the organ materials in the skin bundle for the shared heart and lung/brain materials
	/// before SetSkin, so the x-ray organs use those instead of the bundle's own.
	/// </summary>
	IEnumerator _SkinLoaded(GameObject skin)
	{
		while(mesh == null)
		{
			yield return null;
		}
		
		skinBundle = skin.GetComponent<MaterialSwapper>();
		
		if(FX.m!=null && skinBundle != null)
		{
			foreach(MaterialSwapper.MatSwapData skinData in skinBundle.matSwaps)
			{
				if(skinData.rendererObjectName == strHeart)
				{
					for(int i =0;i<skinData.materials.Length;i++)
						skinData.materials[i] = (Material)FX.m.mat_heart;
				}
				else if(skinData.rendererObjectName==strBrain || skinData.rendererObjectName==strLung)
				{
					for(int i =0;i<skinData.materials.Length;i++)
						skinData.materials[i] = (Material)FX.m.mat_lungOrBrain;
				}
			}
		}//if(FX.m!=null)

		if(skinBundle != null)
		{
			skinBundle.SetSkin(mesh);
		}
		else
		{
			Debug.LogError(skin.name+"     missing MaterialSwapper");
		}
		
		// An animal that loads while x-ray is already on gets it applied at once.
		if(HuntController.m!=null)
			if(HuntController.m.XRayBoostOn)
			{
				HuntController.m.ApplyXRay(this,true);
			}

		//wait for skeleton to load and counter variable to update so we can increment the counter
		numBundlesLoaded++;
		
		skin.transform.parent = transform;
		skin.transform.localPosition = Vector3.zero;
	}//CO_SkinLoaded()

	/// <summary>
	/// Sizes mats to the total number of materials on all child renderers; no array is made when
	/// the total is zero.
	/// </summary>
	void saveMaterials()
	{
		//save all the mats into an array for easy access later
		int totalMats = 0;
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer ren in renderers)
		{
			totalMats += ren.materials.Length;
		}

		if(totalMats>0)
		mats = new Material[totalMats];
	}//saveMaterials()

	public void AnimsLoaded(GameObject animBundle)
	{
		StartCoroutine(_AnimsLoaded(animBundle));
	}//AnimsLoaded

	/// <summary>
	/// Copies every clip from the animation bundle into the skeleton's Animation, skipping names
	/// already there, then decides whether melee is possible.
	/// </summary>
	IEnumerator _AnimsLoaded(GameObject animBundle)
	{
		while(anim == null)
		{
			yield return null;
		}
				
		//scan Animations building animationlist
		foreach(AnimationState aState in animBundle.animation)
		{
			if (aState.clip != null)
			{
				if(anim[aState.clip.name]==null)
				{
					anim.AddClip(aState.clip,aState.clip.name);
				}
				else
				{
					Debug.LogWarning(anim.name+" already contains an animation state named "+aState.clip.name);
				}
			}//if(aState.clip != null)
		}
		//check for melee moves
		statMelee = true;
		if(anim["agressive_attack"]==null)
		{
			statMelee = false;
		}
		if(anim["agressive_attack_left"]==null)
		{
			statMelee = false;
		}
		if(anim["agressive_attack_right"]==null)
		{
			statMelee = false;
		}

		//wait for skeleton to load and counter variable to update so we can increment the counter
		numBundlesLoaded++;
		Destroy(animBundle);
	}//CO_AnimsLoaded()

	/// <summary>
	/// Picks one antler child. The array skips the enum's first value, none, so an enum of none, A
	/// and B gives two slots, A at index 0. A match for myData.antlers wins, or any antler when
	/// myData.antlers is none.
	/// </summary>
	void FindAntlers()
	{
		Transform[] possibleAntlers = new Transform[System.Enum.GetValues(typeof(AntlerTypes)).Length - 1];
		// Stays true until any antler is found; the second pass runs only after a find.
		bool AnyAntlers = true;
		
		for (int i = 0; i < possibleAntlers.Length; i++)
		{
			AntlerTypes type = (AntlerTypes)(i+1); //none is first enum
			possibleAntlers[i] = GameUtil.FindChildContaining(mesh.transform, type.ToString());
			
			if (possibleAntlers[i] != null)
			{
				if(printDetails)
					Debug.Log(name+" FOUND antler "+type.ToString());
				
				AnyAntlers = false;
				if(myAntlers==null)
				{
					if(myData.antlers == AntlerTypes.none
					|| type == myData.antlers
					)
					{
						myAntlers = possibleAntlers[i];
						if(printDetails)
							Debug.Log(name+" (1)USE antler "+type.ToString());
					}
				}
			}//if antler type found
		}//foreach(antlerType)
		
		// When nothing matched, falls back to the first antler found, and destroys every other
		// antler object so that only one shows.
		if(!AnyAntlers)
		foreach(Transform antler in possibleAntlers)
		{
			if(antler!=null)
			{
				if(myAntlers==null)
				{
					myAntlers = antler;
					if(printDetails)
						Debug.Log(name+" (2)USE antler "+myAntlers.name);
				}
				else
				{
					if(antler!=myAntlers)
					{
						if(printDetails)
							Debug.Log(name+" DESTROY antler "+antler.name);
						Destroy(antler.gameObject);
					}
				}
			}//if antle not null
		}//foreach(antler)
	}//FindAntlers()
	
	void setTargetSpeed(float spd,bool slowDown)
	{
		targetSpeed = spd;
		doSlowing = slowDown;
	}//setTargetSpeed()

	/// <summary>
	/// Starts an attack only once loading is done and the shared angry slot was won; otherwise it
	/// returns false and the state is unchanged.
	/// </summary>
	public bool StartAttack()
	{
		if(ready)
		{
			if(setAngry(true))
			{
				Debug.Log(name+" ATTACK PLAYER !");
				changeState(animalStates.preAttackRun);
				exit = false;
				return true;
			}
		}
		return false;
	}//StartAttack

	/// <summary>
	/// Reacts to hunt events in a fixed order: mini games, dying or dead animals, angry animals and
	/// hidden animals ignore them. Running animals only get their run extended. Others may startle,
	/// flee or attack, depending on distance and random rolls against statJumpy and statSkittish.
	/// </summary>
	public void OnGotEvent(HuntController.events evt,Vector3 pos)
	{
		if(HuntController.m!=null)
		if(HuntController.m.miniGame)
			return;

		if(state == animalStates.dying
		|| state == animalStates.dead
		|| state == animalStates.varmintShootPopShot
		)
		{
			return;
		}

		if(angry)
		{
			return;
		}//if angry

		if(state == animalStates.inBush)
		{
			return;
		}

		bool fleeingStage = false;
		if(state == animalStates.runningCasual || state == animalStates.runningFlee)
		{
			fleeingStage = true;
			// A running animal under 5 s from its next state gets 3–6 s more, so noise keeps it
			// running without choosing a new state.
			if(nextStateTimer < 5f)
			{
				nextStateTimer = (3f + UnityEngine.Random.value * 3f);
			}
			return;
		}

		Vector3 ab = transform.position - pos;
		float dist2 = ab.magnitude;
	
		switch(evt)
		{
		case HuntController.events.animalCall:
			if(UnityEngine.Random.value < 0.5f)
				changeState(animalStates.pickRandom);
			break;

		// Noise counts within 20 units and only without the silence boost. It clears
		// statPassiveUntilShotAt, and the first roll under statJumpy ignores the sound entirely;
		// with statJumpy 0.5, half of all sounds do nothing.
		case HuntController.events.sound:
			if(!fleeingStage)
			if(dist2 < 20f
			&& !HuntController.m.SilenceBoostOn
			)
			{
				statPassiveUntilShotAt = false;
					if(UnityEngine.Random.value < statJumpy)
						break;
					else
					if(UnityEngine.Random.value < statJumpy && state != animalStates.startled)
						changeState(animalStates.startled);
					else if(UnityEngine.Random.value < statSkittish)
					{
						Debug.Log("skittish, flee level");
						gotTargetPos = false;
						if(doFlee)
							exit = true;
						changeState(animalStates.runningFlee);
					}
					else
					{
						changeState(animalStates.startled);
					}
			}
			break;
		case HuntController.events.gunShot:
		case HuntController.events.animalDeath:
			// Gunshots reach 35 units and other animals' deaths 20. An already startled animal
			// reacts at any distance.
			float dist3 = 35f;
			if(evt == HuntController.events.animalDeath)
				dist3 = 20f;
			
			if(!fleeingStage)
			if(!HuntController.m.SilenceBoostOn)
			{
				statPassiveUntilShotAt = false;
				// An animal that attacks when shot at, and that the player is aiming at, tries to
				// attack instead. If it won the angry slot, nothing else runs.
				if(statAttackWhenShotAt)
				if(HuntCamera.m.AimingAtObject(transform))
				{
					if(!angry)
						StartAttack();
					if(angry)
						return;
				}

				if(dist2 < dist3 || state == animalStates.startled)
				{
					// Fleeing needs both rolls to pass, so statJumpy 0.5 and statSkittish 0.2 give
					// a 10% chance; otherwise the animal is startled.
					if(UnityEngine.Random.value < statJumpy && UnityEngine.Random.value < statSkittish)
					{
						gotTargetPos = false;
						exit = true;
						changeState(animalStates.runningFlee);
					}
					else
						changeState(animalStates.startled);
				}
				else
					if(UnityEngine.Random.value < statJumpy)
						changeState(animalStates.startled);
			}
			break;
		default:
			break;
			
		}//switch(evt)
	}//OnGotEvent(evt)
	
	public void stopCurrentOverlay()
	{
		if(overlayAnim != string.Empty)
		{
			anim.Stop(overlayAnim);
			overlayAnim = string.Empty;
		}
	}//stopCurrentOverlay()
	
	/// <summary>
	/// Only flyers call this. It disables and re-enables the first capsule collider for any new
	/// state except inBush.
	/// </summary>
	void turnOnCollider(animalStates newState)
	{
		if(newState != animalStates.inBush)
		{
			CapsuleCollider colli = gameObject.GetComponentInChildren<CapsuleCollider>();
			if(colli!=null)
			{
				colli.enabled = false;
					colli.enabled = true;
			}
		}
	}//turnOnCollider()
	
	/// <summary>
	/// Clean-up for the state being left, run before changeState moves on; it reads the old state,
	/// not newState.
	/// </summary>
	public void exitOldState(animalStates newState)
	{
		if(printDetails)
			Debug.Log(name+" exitOldState Position: "+transform.position+"\n"+Time.timeSinceLevelLoad);
		
		stopCurrentOverlay();
		
		if(canFly)
			turnOnCollider(newState);
		
		switch(state)
		{
		case animalStates.inBush:
			//look a random direction
			if(myBush!=null)
			{
				// Random.value is never negative, so the new facing always lies between +x and +z;
				// zero falls back to forward.
				Vector3 dir = new Vector3(Random.value,0f,Random.value);
				if(dir.sqrMagnitude == 0f)
					dir = Vector3.forward;
				dir.Normalize();
				
				transform.forward = dir;
			}
			
			SetRendering(true);
			CapsuleCollider colli = gameObject.GetComponentInChildren<CapsuleCollider>();
			if(colli!=null)
			{
				colli.enabled = false;
					colli.enabled = true;
			}
			break;
		case animalStates.idle:
		case animalStates.relax:
			fallingToGround = false;
			break;
		case animalStates.leftArea:
			exit = false;
			if(!mesh.activeInHierarchy)
				mesh.SetActive(true);
			break;
		case animalStates.preAttackRun:
		case animalStates.attackLoop:
		case animalStates.attack:
		case animalStates.charge:
			//cancel attack music if necessary
			bool cancelMusic = false;
			slowingMin = 0.15f;
			// Attack music stops only when the animal leaves the attack range of states for a
			// state outside it and nextState also lies outside it. Going from attack to attackLoop
			// keeps it playing.
			if((newState < animalStates.unused_first_attack_state) || 
				(newState > animalStates.unused_last_attack_state)
			)
			{
			cancelMusic = true;
				if((nextState >= animalStates.unused_first_attack_state) && 
					(nextState <= animalStates.unused_last_attack_state)
				)
				{
					cancelMusic = false;
				}
			}
			
			// Death always ends the attack, releases the angry slot and stops the music, whatever
			// the state order.
			if(newState == animalStates.dying || newState == animalStates.dead || nextState == animalStates.dying)
			{
				HuntController.m.AnimalAttackEnded();
				cancelMusic = true;
			}
			if(cancelMusic)
			if(angry)
			{
				setAngry(false);
			}
			if(cancelMusic)
			if(AUDIO.m != null)
			{
				Debug.Log("StopAttackMusic() because new animal state ="+newState+"   angry="+angry);
				AUDIO.m.StopAttackMusic();
			}
			break;
		}//switch(state)
	}//exitOldState()
	
	/// <summary>
	/// Sends the animal to a point in front of the player along world +z. Charges stop at
	/// attackStagingRange; melee uses attackRange plus extra reach for large species, e.g. 2.75 +
	/// 0.9 = 3.65 for a rhino.
	/// </summary>
	void setPreAttackTarget()
	{
		float inRange = attackStagingRange;
		if(!charging)
		{
			inRange = attackRange;
			if(name.ToLower().Contains("moose") || mesh.name.ToLower().Contains("moose"))
				inRange += 0.4f;
			if(name.ToLower().Contains("rhino") || mesh.name.ToLower().Contains("rhino"))
				inRange += 0.9f;
			if(name.ToLower().Contains("elephant") || mesh.name.ToLower().Contains("elephant"))
				inRange += 1.9f;
		}

		gotTargetPos = true;
		currentTargetPos = HuntCamera.m.player.transform.position;
		//move in front of player
		currentTargetPos += Vector3.forward * inRange;
		
		if(!setNavTarget())
			Debug.LogWarning("problem setting attack target");
	}//setPreAttackTarget()
	
	/// <summary>
	/// Point 0 aims at the player; any other point aims 10 units beyond the player along the line
	/// from the animal, so a charge runs through and past. Speed is set to run, with no slowing.
	/// </summary>
	bool setChargePoint(int point)
	{
		Debug.LogWarning("setChargePoint("+point+")");
		chargePoint = point;

		Vector3 dir = (HuntCamera.m.player.transform.position - transform.position).normalized;
		if(point == 0)
			currentTargetPos = HuntCamera.m.player.transform.position;
		else
			currentTargetPos = HuntCamera.m.player.transform.position + dir*timeTrial_corpseStayDuration;
		
		gotTargetPos = true;
		setTargetSpeed(runSpeed,false);
		
		if(!setNavTarget())
		{
			Debug.LogWarning("problem setting target to charge player!!");
			return false;
		}
	
		return true;
	}//setChargePoint()

	/// <summary>
	/// Records the bush. When inside, it hides the animal there, at ground height or 0.02 up for
	/// flyers; changeState(inBush) hides the renderers.
	/// </summary>
	public void setMyBush(BushShake bush,bool inside)
	{
		myBush = bush;
		if(inside)
		{
			changeState(animalStates.inBush);
			Vector3 pos = bush.gameObject.transform.position;
			if(!canFly)
				pos.y = 0f;
			else
				pos.y = 0.02f;//move up above barf plain
			
			Debug.Log("setMyBush() pos="+pos+"  name:"+name);
			
			if(pos.y < 0)
				pos.y = 0;
			transform.position = pos;
		}
		Debug.Log(name+" setMyBush, inside="+inside);
	}//setMyBush()

	/// <summary>
	/// Enables or disables every child renderer; the skinned renderer also keeps updating offscreen
	/// so that its bounds stay current.
	/// </summary>
	private void SetRendering(bool renderMe)
	{
		if(rend == renderMe)
			return;
		if(mesh == null)
			return;
		
		rend = renderMe;
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer renderable in renderers)
		{
			renderable.enabled = renderMe;
		}
		
		SkinnedMeshRenderer smr = GetComponentInChildren<SkinnedMeshRenderer>();
		if(smr!=null)
		{
			smr.enabled = renderMe;
			smr.updateWhenOffscreen = true;
		}
	}//SetRendering()
	
	/// <summary>
	/// Maps world z to 0–1: (z − 5) / 50 clamped, so z 30 gives 0.5, z ≤ 5 gives 0 and z ≥ 55 gives
	/// 1. pickRandom compares this with statProximity.
	/// </summary>
	public float getMyProximity()
	{
		Vector3 startP = transform.position;
		startP.z -= 5f;
		
		float rp = startP.z / 50f;
		
		rp = Mathf.Clamp01(rp);
		return rp;
	}//getMyProximity()
	
	/// <summary>
	/// The single entry point for state changes. Dead is final, and dying only allows dead. Some
	/// requests are rerouted (relax to getUp first, startled in survival to attack); exitOldState
	/// runs, then the new state's speeds, timers and targets are set, and state is written last.
	/// </summary>
	public void changeState(animalStates newState)
	{
		if(state == animalStates.dead)
			return;
		if(state == animalStates.dying)
		if(newState != animalStates.dead)
			return;
		
		if(state == animalStates.relax)
		{
			// Relaxing animals cannot set off running at once: the run is saved and getUp plays
			// for 0.75 s first.
			if(newState == animalStates.runningCasual
			|| newState == animalStates.runningFlee
			)
			{
				savedState = newState;
				newState = animalStates.getUp;
			}
		}

		if(newState == animalStates.startled)
		if(PlayerData.m.currentMission.missionType == MissionType.survival)
		{
			if(StartAttack())
				return;
			else
				newState = animalStates.pickRandom;
		}

		//exit old state
		exitOldState(newState);
		
		//store it;
		if(state != animalStates.pickRandom)
			lastState = state;
		
		stateTime = 0f;
		gotTargetPos = false;
		// The agent stops until the new state sets a speed.
		if(navAgent != null)
			navAgent.speed = 0f;//don't move until we say so

		doSlowing = true;
		
		if(printDetails)
			Debug.Log(name+" changeState ("+newState+")\n"+Time.timeSinceLevelLoad);
		
		switch(newState)
		{
		case animalStates.inBush:
			nextState = animalStates.pickRandom;
			// The long timer means only Update's bush check, which waits for myBush.spawned, takes
			// the animal out.
			nextStateTimer = 10000f;
			SetRendering(false);//make invis
			break;
		// pickRandom never stays as the state outside survival. Each branch calls changeState
		// again and returns before state is written.
		case animalStates.pickRandom:
			if(PlayerData.m.currentMission.missionType != MissionType.survival)
			{
				slowingMin = 0.15f;
				// turn off any melee attack
				if(angry)
					setAngry(false);
					
				if(canFly)
				{
					changeState(animalStates.runningCasual);
					return;
				}
				
				// statActivity 0.5 gives 0.5. With no animal-call boost, a roll above it, or
				// passive-until-shot, means idle or relax at even odds; otherwise a second roll
				// picks walking or a casual run.
				float randomActivity = Mathf.Lerp(0.1f,0.9f,statActivity);
				
				
				
				float currentProx = getMyProximity();
				float proxDiff = Mathf.Abs(statProximity - currentProx);
				// An animal more than 0.6 away from its preferred proximity walks toward a new
				// target first; statProximity 0.2 at proximity 0.9 gives 0.7, so it walks.
				if(proxDiff > 0.6f)
				{
					changeState(animalStates.walking);
					return;
				}
				
				if(HuntController.m.AnimalCallBoostOn == false
				&& (Random.value > randomActivity
				|| statPassiveUntilShotAt
				))
				{
					if(Random.value<0.5f)
						changeState(animalStates.idle);
					else
						changeState(animalStates.relax);
				}
				else
				if(Random.value > randomActivity)
				{
					changeState(animalStates.walking);
				}
				else
				{
					changeState(animalStates.runningCasual);
				}
				return;
			}
			else
			{
				// Survival keeps trying to attack every 0.5 s until the hunt leaves initializing
				// and the angry slot is free.
				if(HuntController.m.state != HuntController.HuntState.initializing)
				{
					if(StartAttack())
					{
						return;
					}
				}

				if(printDetails)
					Debug.Log(name+", cannot start attack, going to retry");
				nextState = animalStates.pickRandom;
				nextStateTimer = 0.5f;
			}
			break;
		case animalStates.preAttackRun:
			if(!angry)
			{
				Debug.LogWarning("animal in not ANGRY, but is in attack state somehow, changing to pickrandom !!");
				changeState(animalStates.pickRandom);
				return;
			}
			// Melee animals, and every survival animal, close in to melee range; the rest charge.
			// Both use a 1000 s timer, so movement code triggers the next state on arrival.
			if(statMelee
			|| PlayerData.m.currentMission.missionType == MissionType.survival
			)
			{
				Debug.Log("animal got ANGRY, entering 'MELEE' ATTACK MODE !!!");
				setTargetSpeed(runSpeed,false);
				charging = false;
				setPreAttackTarget();
				nextStateTimer = 1000f;
				nextState = animalStates.attackLoop;
			}
			else
			{
				//charge attack
				Debug.Log("animal got ANGRY, entering 'CHARGE' ATTACK MODE !!!");
				slowingMin = 0.3f;
				setTargetSpeed(runSpeed,false);
				charging = true;
				setPreAttackTarget();
				nextStateTimer = 1000f;
				nextState = animalStates.charge;
			}
			break;
		case animalStates.attackLoop:

			if(AttackPrepSFX != null)
				AUDIO.m.PlaySound(AttackPrepSFX, transform.position, UnityEngine.Random.Range(0.9f, 1.1f), 1f, false, gameObject, 1);

			// Dust needs all four feet; it plays when a level name contains "africa".
			if(Application.loadedLevelName.ToLower().Contains("africa"))
			{
				Instantiate(FX.m.vfx_footDustAfrica, Feet[0].position, Quaternion.identity);
				Instantiate(FX.m.vfx_footDustAfrica, Feet[1].position, Quaternion.identity);
				Instantiate(FX.m.vfx_footDustAfrica, Feet[2].position, Quaternion.identity);
				Instantiate(FX.m.vfx_footDustAfrica, Feet[3].position, Quaternion.identity);
			}
			
			HuntCamera.m.setDodgeType(HuntCamera.dodgeTypes.leanBlock);
			
			HuntController.m.AnimalAttackStarted();
			
			// A new combo waits a random time between min and max first, or only 0.2 s for the
			// very first. The combo size comes from the integer Random.Range, whose max is
			// excluded, so min 1 and max 2 always give 1.
			if(attackComboTracker<=0)
			{
				nextStateTimer = Random.Range(statDelayBetweenCombosMin,statDelayBetweenCombosMax);
				if(attackComboTargetCount<=0)
					nextStateTimer = 0.2f;
				attackComboTargetCount = Random.Range(statAttackComboMin,statAttackComboMax);
			}
			else
				nextStateTimer = Time.deltaTime;
			
			nextState = animalStates.attack;
			break;
			
		// Picks one of the three melee attacks, tells the controller which dodge to expect, and
		// times the state to the clip length divided by attack speed: a 1.2 s clip at 1.5 gives
		// 0.8 s.
		case animalStates.attack:
			agentAtTarget = false;
			HuntCamera.m.setDodgeType(HuntCamera.dodgeTypes.leanBlock);
			HuntController.m.AnimalAttackStarted();

			currentAnim = string.Empty;
			//int 0 =blockable
			int attackType = 0;
			AudioClip attackSFX = AttackDodgeableSFX;
			bool random = true;
			// With control tips on, attacks run left, right and then blockable, one of each,
			// before random choice resumes.
			if(PlayerData.m.currentMission.showControlTips)
			{
				random = false;
				if(!hasAttackedLeft)
					attackType = 1;
				else if(!hasAttackedRight)
					attackType = 2;
				else if(!hasAttackedBlock)
					attackType = 0;
				else
					random = true;
			}

			if(random)
			{
				// Blockable about one time in three, then left on half of the rest, else right;
				// each choice also needs its clip.
				if(UnityEngine.Random.value < 0.3334f
				&& anim["agressive_attack"] != null
				)
				{
					attackType = 0;
				}
				else if(UnityEngine.Random.value < 0.5f
				&& anim["agressive_attack_left"] != null
				)
				{
					attackType = 1;
				}
				else if(anim["agressive_attack_right"] != null)
				{
					attackType = 2;
				}
			}

			switch(attackType)
			{
			case 0:
				currentAnim = "agressive_attack";
				attackSFX = AttackBlockableSFX;
				HuntController.m.AnimalAboutToAttackBlockable();
				hasAttackedBlock = true;
				break;
			case 1:
				currentAnim = "agressive_attack_left";
				attackSFX = AttackDodgeableSFX;
				HuntController.m.AnimalAboutToAttackLeft();
				hasAttackedLeft = true;
				break;
			case 2:
			default:
				currentAnim = "agressive_attack_right";
				attackSFX = AttackDodgeableSFX;
				HuntController.m.AnimalAboutToAttackRight();
				hasAttackedRight = true;
				break;
			}

			if(currentAnim == string.Empty)
			{
				Debug.LogWarning("Error, couldn't find melee attack animation on "+name);
			}
			else
			{
					Debug.Log("Melee attack := "+currentAnim);
					animRate = statAttackSpeed;
					nextStateTimer = anim.GetClip(currentAnim) != null ? anim.GetClip(currentAnim).length / animRate : 0f;
			}
			
			if(nextStateTimer <= 0f)
			{
				Debug.LogWarning("Error, couldn't find attack animation length for :"+currentAnim);
				nextStateTimer = 4f;
			}
			
			//increment combo tracker
			attackComboTracker++;
			// When the combo is done, an aggression roll (always passed in survival) starts a new
			// combo 0.3 s sooner; otherwise the animal may flee or run off casually.
			if(attackComboTracker >= attackComboTargetCount)
			{
				attackComboTracker = 0;
				//too many attacks in a row
				if(Random.value < statAgression || PlayerData.m.currentMission.missionType == MissionType.survival)
				{
					nextState = animalStates.attackLoop;
					nextStateTimer -= 0.3f;
				}
				else if(Random.value < statSkittish)
					nextState = animalStates.runningFlee;
				else
					nextState = animalStates.runningCasual;
			}
			else
			{
				//just finished attack, continue staring him down
				nextState = animalStates.attackLoop;
			}
			
			AUDIO.m.DelayPlay(attackSFX,transform.position,Random.Range(0.9f,1.1f),1f,Random.Range(.8f,1.2f));
			break;
			
		// Heads straight for the player with the jump dodge; Update's charge code handles arrival,
		// the hit check and the run past.
		case animalStates.charge:
			agentAtTarget = false;
			HuntCamera.m.setDodgeType(HuntCamera.dodgeTypes.jump);
			
			setChargePoint(0);
			HuntController.m.AnimalAttackStarted();
			
			nextStateTimer = 1000f;//until we reach target
			nextState = animalStates.postAttack;
			break;
		case animalStates.postAttack:
			break;
			
		case animalStates.getUp:
			actualSpeed = currentSpeed = 0f;
			targetSpeed = 0f;
			nextState = savedState;
			nextStateTimer = 0.75f;
			break;
		// A flyer still above its agent more than 0.15 first walks (flies) down, then idles after
		// 2 s, and holds its height for 4 s with offset 0.1.
		case animalStates.idle:
			// turn off any melee attack
			if(angry)
				setAngry(false);

			if(canFly)
			{
				if(transform.position.y > navAgent.transform.position.y + 0.15f)
				{
					changeState(animalStates.walking);
					nextState = animalStates.idle;
					nextStateTimer = 2f;
					nextUpdateNavHeight = Time.time + nextStateTimer * 2f;
					heightOffset = circleBug_updateRate;
					return;
				}
			}
			
			actualSpeed = currentSpeed = 0f;
			targetSpeed = 0f;
			nextState = animalStates.pickRandom;
			// Idle lasts Random.Range(2, 4 + (1 − activity)×4); activity 0.5 gives 2–6 s.
			float s = 4f + (1f-statActivity)*4f;
			nextStateTimer = Random.Range(2f,s);
			if(canFly)
			{
				heightOffset = circleBug_updateRate;
				nextUpdateNavHeight = Time.time + nextStateTimer;
				timeFlapping = 0f;
			}
			break;
		case animalStates.relax:
			// turn off any melee attack
			if(angry)
				setAngry(false);
	
			if(canFly)
			{
				if(transform.position.y > navAgent.transform.position.y + 0.06f)
				{
					changeState(animalStates.walking);
					nextState = animalStates.relax;
					nextStateTimer = 2f;
					nextUpdateNavHeight = Time.time + nextStateTimer * 2f;
					heightOffset = .05f;
					return;
				}
			}

			actualSpeed = currentSpeed = 0f;
			targetSpeed = 0f;
			nextState = animalStates.pickRandom;
			
			// Relax lasts 3 to 4 + (1 − activity)×6 seconds; activity 0.5 gives 3–7 s.
			float relaxTime = 4f + (1f-statActivity)*6f;
			
			nextStateTimer = Random.Range(3f,relaxTime);
			if(canFly)
			{
				heightOffset = .05f;
				nextUpdateNavHeight = Time.time + nextStateTimer;
				timeFlapping = 0f;
			}
			break;
			
		case animalStates.startled:
			// turn off any melee attack
			if(angry)
				setAngry(false);

			if(!canFly)
			{
				actualSpeed = currentSpeed = 0f;
				targetSpeed = 0f;
			}
			else
				timeFlapping = 0f;

			// After 2–5 s a startled animal flees with chance statSkittish, except in survival,
			// where it always goes back to pickRandom.
			float chance = statSkittish;
			if(Random.value >= chance
			|| PlayerData.m.currentMission.missionType == MissionType.survival
			)
			{
				nextState = animalStates.pickRandom;
			}
			else
			{
				nextState = animalStates.runningFlee;
			}
			
			nextStateTimer = Random.Range(2f,5f);
			break;
		case animalStates.walking:
			
			agentAtTarget = false;
			// turn off any melee attack
			if(angry)
				setAngry(false);

			setTargetSpeed(walkSpeed,true);
			nextState = animalStates.pickRandom;
			
			float walkTime = 3f;
			// Walks last 3 + activity×10×0.5 to 3 + activity×10×1.5 seconds; activity 0.5 gives
			// 5.5–10.5 s. A new target is always forced.
			float actWalk = statActivity * timeTrial_corpseStayDuration;
			nextStateTimer = Random.Range(walkTime + actWalk*.5f,walkTime + actWalk*1.5f);
			getTargetPos(true,true,true,statProximity);
			
			break;
		// Mini-game movers keep their own state; the 5000 s timer only re-enters it, and reaching
		// the target ends the animal in Update.
		case animalStates.duckShootFly:
			nextState = animalStates.duckShootFly;
			nextStateTimer = 5000f;
			break;
		case animalStates.varmintShootrun:
			nextState = animalStates.varmintShootrun;
			nextStateTimer = 5000f;
			break;
		// Popup sequence: jump up for 1.5 s, wait the controller's popup time, drop down for 3 s,
		// then deactivate; a shot varmint goes to the destroy step 3 s later.
		case animalStates.varmintShootPopup:
			nextState = animalStates.varmintShootPopWait;
			nextStateTimer = 1.5f;
			break;
		case animalStates.varmintShootPopWait:
			nextState = animalStates.varmintShootPopdown;
			nextStateTimer = HuntController.m.varmintPopupWaitTime;
			break;
		case animalStates.varmintShootPopdown:
			nextState = animalStates.varmintShootPopDestroy;
			nextStateTimer = 3;
			break;

		case animalStates.varmintShootPopShot:
			nextState = animalStates.varmintShootPopDestroy;
			nextStateTimer = 3;
			break;
		case animalStates.varmintShootPopDestroy:
			break;
		case animalStates.runningCasual:
			agentAtTarget = false;

			setTargetSpeed(runSpeed, true);

			// Angry animals keep their run target. Others may slow to a walk next and run for 3 +
			// 5×activity to 3 + 10×activity seconds.
			float walkChance = Mathf.Lerp(0.1f, .9f, statActivity);
			if(!angry)
			{
				if(Random.value > walkChance)
					nextState = animalStates.walking;
				else
					nextState = animalStates.runningCasual;
				
				float runTime = 3f;
				
				actWalk = statActivity * timeTrial_corpseStayDuration;
				
				nextStateTimer = Random.Range(runTime + actWalk*.5f,runTime + actWalk);
				getTargetPos(true,true,true,statProximity);
			}
			break;
		case animalStates.runningFlee:
			agentAtTarget = false;
			{
				setTargetSpeed(runSpeed,true);
				
				float fleeRunChance = Mathf.Lerp(0.2f, .8f, statActivity);
				
				if(Random.value > fleeRunChance)
					nextState = animalStates.runningCasual;
				else
					nextState = animalStates.runningFlee;
				
				float pRun = .8f;
				
				pRun = statProximityRun;
				
				// A flee toward the exit gets 30 s to get there; an ordinary flee uses the casual
				// run timing.
				if(exit && doFlee)
				{
					
					nextStateTimer = maxPitchAngle;
					getTargetPos(true,true,true,pRun);
				}
				else
				{
					//flee
					float runTime = 3f;
					actWalk = statActivity * timeTrial_corpseStayDuration;
				
					nextStateTimer = Random.Range(runTime + actWalk*.5f,runTime + actWalk);
					getTargetPos(true,true,true,pRun);
				}
			}
			break;
			
		case animalStates.dying:
			nextState = animalStates.dead;

			if(canFly)
				nextStateTimer = 4f;
			else
				nextStateTimer = 2f;//deathSequenceLength;
			
			// Dying keeps 96% of the current speed. Flyers check for water below and start their
			// physics fall.
			actualSpeed = currentSpeed = targetSpeed = currentSpeed * .96f;
			
			if(canFly)
			{
				GonnaHitWater = checkWillHitWater(transform.position);
				FallToGround();
			}
			
			if(angry)
				setAngry(false);
			
			break;

		case animalStates.dead:
			if(popup)
			if(spawnPoint!=null)
			{
				spawnPoint.used = false;
			}
			if(HuntController.m.miniGame)
			{
				Invoke("MoveOffScreenAndDestroy",1f);
			}
			// turn off any melee attack
			if(angry)
				setAngry(false);
			actualSpeed = currentSpeed = 0f;
			targetSpeed = 0f;
			nextState = animalStates.dead;
			nextStateTimer = 50000f;
			break;
		case animalStates.leftArea:
			// turn off any melee attack
			if(angry)
				setAngry(false);

			if(canFly)
			{
				if(transform.position.y > navAgent.transform.position.y + 0.06f)
				{
					changeState(animalStates.walking);
					nextState = animalStates.leftArea;
					nextStateTimer = 2f;
					nextUpdateNavHeight = Time.time + nextStateTimer * 2f;
					heightOffset = .05f;
					return;
				}
			}
			
			actualSpeed = currentSpeed = 0f;
			targetSpeed = 0f;
			
			mesh.SetActive(false);//so animation doesn;t cause glitches
			nextStateTimer = 5f;
			nextState = animalStates.walking;
			break;
		default:
			// Unhandled states reset to pickRandom, but the line after this switch still stores
			// newState.
			state = nextState = animalStates.pickRandom;
			break;
		}//							switch(newState)
		// Reached only by branches that did not return after a nested changeState.
		state = newState;

		updateAnimatorFlags();
		updateAnimatorSpeed();
	}//changeState
	
	/// <summary>
	/// Casts straight down from the animal for up to 10000 units against the water box collider
	/// alone, fetching that collider first if needed; any hit counts as landing in water.
	/// </summary>
	public bool checkWillHitWater(Vector3 posn)
	{
		if(HuntController.m.WaterBoxCollider == null)
			HuntController.m.GetWaterCollision();
		
		RaycastHit hit = new RaycastHit();
		if(	HuntController.m.WaterBoxCollider.Raycast(new Ray(transform.position,Vector3.down), out hit, 10000))
		{
			return true;
		}
		else
		{
			return false;
		}
	}//checkWillHitWater()
	
	void FallToGround()
	{
		StartCoroutine(CO_FallToGround());
	}//FallToGround()

	

	/// <summary>
	/// Drives a flyer's death fall with a rigidbody until it rests, shatters on ice or loses its
	/// body, then freezes it for a second and removes the rigidbody. Freeze time pauses and later
	/// restores the velocity.
	/// </summary>
	IEnumerator CO_FallToGround()
	{
		if(!checkedWaterHit)
		{
			GonnaHitWater = checkWillHitWater(gameObject.transform.position);
			checkedWaterHit = true;
		}
		
		fallingToGround = true;
		//add a little spin
		Rigidbody MyRigidbody =null;
		// The rigidbody goes on a roast or charred clone when one is present, so the swapped model
		// is the part that falls; an existing rigidbody on the root skips all of this, and the
		// loop then stops at once.
		GameObject GameObjectToPutRigidBodyOn = gameObject;
		if(rigidbody==null)
		{
			
			if(transform.FindChild("CharredChicken(Clone)") !=null)
			{
				GameObjectToPutRigidBodyOn = transform.FindChild("CharredChicken(Clone)").gameObject;
			}
			else if(transform.FindChild("RoastChicken(Clone)") !=null)
			{
				GameObjectToPutRigidBodyOn = transform.FindChild("RoastChicken(Clone)").gameObject;
			}
			
			MyRigidbody = GameObjectToPutRigidBodyOn.AddComponent<Rigidbody>();
			lastMove.y = 0;
			// Carries on 70% of the last horizontal movement, so the bird tumbles forward along
			// its path.
			MyRigidbody.velocity = lastMove * 0.7f;
			MyRigidbody.useGravity = true;
			MyRigidbody.angularDrag = 0.9f;
			MyRigidbody.drag = 0.95f;
			MyRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
			MyRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			MyRigidbody.constraints = RigidbodyConstraints.None;
			//add spin
			float rand1 = Random.Range(-100,100);
			float rand2 = Random.Range(-100,100);
			float rand3 = Random.Range(-100,100);
			
			MyRigidbody.angularVelocity = new Vector3(rand1,rand1,rand3);
			
			if(HuntController.m.freezeTimer>0)
			{
				oldVel = MyRigidbody.velocity;
				MyRigidbody.Sleep();
			}
		}
		
		deathFlapTimer = Random.Range(0.1f,0.4f);
		
		while(fallingToGround)
		{
			while(HuntController.m.freezeTimer>0)
			{
				//turn off physics
				if(MyRigidbody!=null)
				if(!MyRigidbody.IsSleeping())
				{
					oldVel = MyRigidbody.velocity;
					MyRigidbody.Sleep();
				}
				yield return null;
			}
			
			//resume physics
			if(MyRigidbody!=null)
			if(MyRigidbody.IsSleeping())
			{
				MyRigidbody.WakeUp();
				MyRigidbody.constraints = RigidbodyConstraints.None;
				MyRigidbody.useGravity = true;
				MyRigidbody.velocity = oldVel;
				MyRigidbody.AddForce(Physics.gravity * -.95f);
			}
			
			if(MyRigidbody==null)
			{
				fallingToGround = false;
				break;
			}
			
			//check if we landed on an ice patch
			if(onIce)
			{
				// Landing on ice below a height of 0.5, away from water, plays the smash, sinks
				// the body 2 units and ends the fall.
				if(transform.position.y < .5f && !GonnaHitWater)
				{
					if(FX.m.vfx_iceSmash!=null)
						Instantiate(FX.m.vfx_iceSmash,transform.position, Quaternion.identity);
					AUDIO.m.PlaySound(AUDIO.m.sfx_shatter,transform.position,1f,0.7f, false, null, 50);
					fallingToGround = false;
					gameObject.transform.position += Vector3.up*-2f;
				}
			}
			
			//too slow for too long
			if(MyRigidbody.velocity.sqrMagnitude < .1f)
			{
				// Near the ground and almost still: each frame under 0.1 squared speed counts down
				// the idle timer, and any faster frame resets it to 2 s. The timer starts at 0, so
				// a fall that begins slow and low ends at once.
				if(transform.position.y < 0.5f)
				{
					rigidbodyIdleTimer-=Time.deltaTime;
					if(rigidbodyIdleTimer<=0f)
						fallingToGround = false;
					yield return null;
					continue;
				}
			}
			rigidbodyIdleTimer = 2f;
			
			//flap
			deathFlapTimer -= Time.deltaTime;
			if(deathFlapTimer < 0f)
			{
				// Picks a new death clip every 0.2–0.6 s: inAirDeath 30%, fly 21% and falling 49%,
				// each with a fallback when the clip is missing.
				string newAnim = "death_running";
				if(Random.value < 0.3f)
				{
					newAnim = "inAirDeath";
					if(null == anim.GetClip(newAnim))
						newAnim = "run";
				}
				else if(Random.value < 0.3f)
				{
					newAnim = "fly";
					if(null == anim.GetClip(newAnim))
						newAnim = "death_body_left";
				}
				else
				{
					newAnim = "falling";
					if(null == anim.GetClip(newAnim))
						newAnim = "death_body_right";
				}
				
				if(newAnim != currentAnim)
				{
					anim.CrossFade(newAnim,Random.Range(0.1f,0.3f));
				}
				else
					anim.Play(newAnim);
				
				deathFlapTimer = Random.Range(0.2f,0.6f);
				currentAnim = newAnim;
			}
			
			// The first time a fall over water drops below 0.3, it splashes and plays the sound
			// once.
			if(MyRigidbody.transform.position.y < .3f && GonnaHitWater)
			{
				GonnaHitWater = false;
				DuckFX.m.WaterSplash(MyRigidbody.transform.position);
				AUDIO.m.PlaySound(AUDIO.m.sfx_splash,MyRigidbody.transform.position,1f,1f, false, null, 100);
			}
			yield return null;
		}
		
		//reset physics to freeze duck on ground
		if(MyRigidbody)
		{
			// Frozen in place for one second with velocity cleared each frame, then the rigidbody
			// is destroyed.
			MyRigidbody.useGravity = false;
			MyRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
			MyRigidbody.interpolation = RigidbodyInterpolation.None;
			MyRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
		
		float timer = 1f - Time.deltaTime;
		while(timer>0)
		{
			if(MyRigidbody)
			{
				anim.Stop();
				MyRigidbody.velocity = Vector3.zero;
				MyRigidbody.velocity = Vector3.zero;
			}
			yield return null;
			timer-=Time.deltaTime;
		}
		
		//kill duck
		if(MyRigidbody)
			Destroy(MyRigidbody);
	}//CO_FallToGround()
	
	void updateAnimatorFlags()
	{
	}//updateAnimatorFlags()

	/// <summary>
	/// Applies animRate to the playing animation. Freeze stops the clip, reverse plays it
	/// backwards, legacy sets the clip speed and Mecanim gets the speed parameter; NaN or infinite
	/// rates fall back to 1.
	/// </summary>
	void updateAnimatorSpeed()
	{
		if(health <= 0)
		{
			animRate = 1f;
		}

		if(frozen)
		{
			if(anim[currentAnim]!=null)
				anim[currentAnim].speed = 0f;
		}
		else if(backwards)
		{
			if(anim[currentAnim]!=null)
				anim[currentAnim].speed = -animRate;
			
		}
		else
		{
			if(float.IsNaN(animRate) || float.IsInfinity(animRate))
				animRate = 1f;
			if(legacy)
			{
				if(anim != null 
				&& currentAnim != null 
				&& currentAnim!=string.Empty
				)
				{
					if(anim[currentAnim]!=null)
						anim[currentAnim].speed = animRate;
				}
			}
			else if(!legacy && ator != null)
			{
				ator.SetFloat("speed",actualSpeed);
				ator.speed = animRate;
			}
		}
	}//updateAnimatorSpeed()

	/// <summary>
	/// Writes the current pose into the ring buffer and wraps after 10, so prevP always holds the
	/// last ten frames.
	/// </summary>
	void storeOld()
	{
		prevP[prevIX].prevPos = transform.position;
		prevP[prevIX].prevRot = transform.rotation;
		prevP[prevIX].prevTime = Time.timeSinceLevelLoad;
		prevP[prevIX].valid = true;
		prevIX++;
		if(prevIX>=prevP.Length)
			prevIX = 0;
	}//storeOld()

	/// <summary>
	/// Turns forward a step toward the direction from dodgeHome to the animal, at speed×deltaTime.
	/// Returns true when the facing before this step was within dot 0.9986 of that direction.
	/// </summary>
	private bool forceMeToFaceTarget(float speed)
	{
		Vector3 target = HuntCamera.m.dodgeHome;
		Vector3 mydir = -(target - transform.position);
		mydir.y = 0f;
		mydir.Normalize();
		float a = Vector3.Dot(mydir, transform.forward);
		transform.forward = transform.forward + (mydir - transform.forward) * Time.deltaTime * speed;

		float maxFacingDotProduct = 0.9986f;//4 degree

		if(a > maxFacingDotProduct)
			return true;
		else
			return false;
	}//forceMeToFaceTarget()

	/// <summary>
	/// Steps toward currentTargetPos horizontally at speedMul×runSpeed per second and returns true
	/// once the target is within one step.
	/// </summary>
	bool forceMeToTargetPos(float speedMul)
	{
		Vector3 target = currentTargetPos;

		Vector3 a2t = target - transform.position;
		a2t.y = 0f;
		float d = a2t.magnitude;
		float p2substep = speedMul * runSpeed * Time.deltaTime;

		if(d > p2substep)
		{
			transform.Translate(a2t.normalized * p2substep);
			return false;
		}
		else
			return true;
	}//forceMeToTargetPos

	// Update is called once per frame
	void Update()
	{
		// Runs even before ready, so mini-game animals that cross the exit slope leave at once.
		checkExitLevel();
		
		backwards = false;

		frozen = false;
		
		// Nothing below runs until some clip name has been chosen.
		if(string.IsNullOrEmpty(currentAnim))
			return;

		if(anim[currentAnim] != null)
			anim[currentAnim].speed = animRate;
		if(HuntController.m!=null)
		{
			if(HuntController.m.freezeTimer>0f)
			{
				frozen = true;
			}
			else if(HuntController.m.reverseTimer>0f)
			{
				backwards = true;
			}
		}

		// One roll per frame, shared with OnGotShot's aggression check.
		randomThisFrame = Random.value;// 0-1
		
		
		
		if(!ready)
			return;
		
		storeOld();
		CheckForFootStep();

		updateTrails();

		// Mecanim death triggers last two frames and are then cleared, so the death transition is
		// not replayed.
		if(Time.frameCount > (setFlagFrame+1))
		if(!legacy)
		{
			ator.SetBool("died-running",false);
			ator.SetBool("died-left",false);
			ator.SetBool("died-right",false);
			ator.SetBool("died-head-left",false);
			ator.SetBool("died-head-right",false);
		}
		
		stateTime += Time.deltaTime;
		
		// The expiring timer switches state first, so the state code below already runs for the
		// new state on the same frame.
		if(nextStateTimer > 0)
		{
			nextStateTimer-= Time.deltaTime;
			
			if(nextStateTimer <= 0)
			{
				if(printDetails)
				{
					Debug.Log("nextStateTimer <=0 changeState("+nextState);
				}
				changeState(nextState);
			}
		}
		
		#region current state
		// Lean, rate, speed and lastMove are rebuilt from defaults each frame; states that don't
		// set them get neutral values.
		leanTarget = 0f;
		animRate = 1f;
		actualSpeed = currentSpeed;
		lastMove = Vector3.zero;//track our movement for source of impact
		switch(state)
		{
			#region duckShootFly
		case animalStates.duckShootFly:
			animRate = 1f;
			// Climbing speeds up the flap rate: forward.y 0.5 gives 1.5.
			if(transform.forward.y > 0f)
			{
				animRate += Mathf.Abs(transform.forward.y);
			}
			// Reaching the end point counts as an escape for the spawner and miss tracker, and
			// removes the animal from play.
			if(chaseTarget())
			{
				if(HuntController.m!=null)
				if(HuntController.m.miniGame==true)
				{
					HuntController.m.updateDuckSpawns(gameObject, false, false);
					ShotgunBulletMissManager.m.DuckGone();
				}
				gameObject.SetActive(false);
				return;
			}
			else
			{
				checkReachedTarget(true);
			}
			
			break;
			#endregion duckShootFly
			#region varmintShootrun
		case animalStates.varmintShootrun:
			animRate = 1f;
			if(chaseTarget() && popup == false)
			{
				if(HuntController.m!=null)
				if(HuntController.m.miniGame==true)
				{
					HuntController.m.updateDuckSpawns(gameObject, false, false);
					ShotgunBulletMissManager.m.DuckGone();
				}
				Debug.LogWarning("Varmint reached target, turning off");
				gameObject.SetActive(false);
				return;
			}
			else
			{
				checkReachedTarget(true);
			}
			
			break;
			#endregion varmintShootrun
			#region varmintShootPopUp
			
		case animalStates.varmintShootPopup:
			break;
		case animalStates.varmintShootPopWait:
			break;
		case animalStates.varmintShootPopdown:
			break;

		case animalStates.varmintShootPopShot:
			break;
			#endregion varmintShootPopUp

		case animalStates.varmintShootPopDestroy:
			if(popup)
			if(spawnPoint!=null)
			{
				spawnPoint.used = false;
			}

			// Only a live popup counts as an escape; a shot one was already counted when it died.
			if(health > 0)
			{
				HuntController.m.updateDuckSpawns(gameObject, false, false);
				ShotgunBulletMissManager.m.DuckGone();
			}
			gameObject.SetActive(false);
			return;
			#region inBush
		case animalStates.inBush:
			if(rend == true)
				SetRendering(false);
			if(myBush != null)
			{
				// Waits until the bush releases it, then snaps a ground animal to y 0, picks a new
				// activity and turns its collider back on.
				if(myBush.spawned)
				{
					if(printDetails)
						Debug.Log(name+" spawn from bush1. Position:\n"+transform.position);
					//nav mesh was screwing up, becoming e.g. (0.0000045,1.1593,0.0002945)
					if(!canFly)
					{
						Vector3 pos = transform.position;
						pos.y = 0f;
						transform.position = pos;
					}
					if(printDetails)
						Debug.Log(name+" spawn from bush2. Position:\n"+transform.position);
					
					//make sure we get out of the bush, cause that would be dumb
					changeState(animalStates.pickRandom);
					
					
					if(canFly)
					{
						AudioClip takeoffclip = FX.m.sfx_birdTakeOff;
						AUDIO.m.PlaySound(takeoffclip,transform.position,Random.Range(0.85f,1f),1f, false, null, 99);
					}
					
					Collider col = GetComponentInChildren<Collider>();
					
					if(col!=null)
						col.enabled = true;
					
					if(printDetails)
						Debug.Log(name+" spawn from bush3. Position:\n"+transform.position);
					return;
				}
			}
			else
			{
				Debug.LogError("i am in a bush but without a parent bush object !! "+name);
				changeState(animalStates.pickRandom);
				return;
			}
			break;
			#endregion inBush
		case animalStates.pickRandom:
			break;
			#region idle
		case animalStates.idle:
			animRate = 1f;
			break;

			#endregion idle
		case animalStates.getUp:
			animRate = 1f;
			break;

			#region relax
		case animalStates.relax:
			animRate = 1f;
			break;
			#endregion relax

			#region startled
		case animalStates.startled:
			animRate = 1f;
			if(canFly)
			{
				updateNavAgent();
				chaseNavAgent();
				checkReachedTarget(true);
				setMovingAnimRate();
			}
			break;
			#endregion startled

			#region walking
		case animalStates.walking:
			updateNavAgent();
			chaseNavAgent();
			checkReachedTarget(true);
			setMovingAnimRate();
			break;
			#endregion walking

			#region preAttackRun
		case animalStates.preAttackRun:
			slowingMin = 0.3f;
			updateNavAgent();
			chaseNavAgent();
			setMovingAnimRate();
			// Arrival needs the target within about 0.9 and the player within 1.5 × attackRange,
			// 4.125 units; otherwise it keeps chasing.
			if(checkReachedTarget(false))
			{
				//close enough, agent just stops at stop distance 2.7
				if(Vector3.Distance(transform.position,HuntCamera.m.player.transform.position) < attackRange*1.5f)
				{
					Debug.Log("***** reached pre attack Target, changing to state :"+nextState);
					changeState(nextState);
					return;
				}
			}
			break;
			#endregion preAttackRun
			
			#region attackLoop
		case animalStates.attackLoop:
			forceMeToTargetPos(.3f);
			// Not yet facing the player pushes the pending attack back 0.25 s whenever less than
			// that is left, so it never strikes sideways.
			if(!forceMeToFaceTarget(4f))
			{
				if(nextStateTimer < 0.25f)
				{
					nextStateTimer += 0.25f;
					if(printDetails)
						Debug.Log("not facing player, delay next state");
				}
			}
			break;
			#endregion attackLoop
			#region attack
		case animalStates.attack:
			animRate = statAttackSpeed;
			break;
			#endregion attack
			#region charge
		case animalStates.charge:
			updateNavAgent();
			chaseNavAgent();
			setMovingAnimRate();
			
			bool chargeCheckReachedTarget = false;
			// After 5 s of charging, the target counts as reached even if the animal is not there.
			if(stateTime > 5f)
				chargeCheckReachedTarget = true;
			if(checkReachedTarget(false) || chargeCheckReachedTarget)
			{
				// First arrival checks for a hit on the player and then sets the run-past point;
				// the second arrival picks a new target 8 units to the side and decides whether to
				// keep attacking.
				if(chargePoint == 0)
				{
					//hit player ??
					checkHitPlayer();
					HuntController.m.AnimalAttackEnded();
					setChargePoint(1);
					nextStateTimer = 1000f;//until we reach target!
				}
				else
				{
					Vector3 pos = transform.position;
					Vector3 offset = Vector3.zero;
					if(Random.value < 0.5f)
					{
						offset = Vector3.right*8f;
					}
					else
					{
						offset = Vector3.right*8f;
					}
					pos+=offset;
					navAgent.transform.position = pos;
					navAgent.transform.forward = Vector3.forward;
					transform.Translate(offset);
					getTargetInFront();
					transform.Translate(-offset);
					// Calms down with chance 1 − statAgression; otherwise it runs casually for 15
					// s with its target kept, then starts a new pre-attack run.
					if(Random.value > statAgression)
					{
						Debug.Log(name+" finished charge attack. and is calming down. NOT ATTACKING anymore");
						if(angry)
							setAngry(false);
						gotTargetPos = false;
						changeState(animalStates.runningCasual);
						return;
					}
					else
					{
						Debug.Log(name+" finished charge attack. will continue attacking.");
						gotTargetPos = true;//we have 1 right in front of us
						changeState(animalStates.runningCasual);
						nextStateTimer = 15f;
						nextState = animalStates.preAttackRun;
					}
				}
			}//else check reached target
			break;
			#endregion charge
		case animalStates.postAttack:
			break;
			#region runningCasual
		// An angry animal that reaches a casual run target moves straight on to a new attack
		// approach.
		case animalStates.runningCasual:
			updateNavAgent();
			chaseNavAgent();
			if(checkReachedTarget(true))
				if(angry)
					changeState(animalStates.preAttackRun);
			setMovingAnimRate();
			break;
			#endregion runningCasual
			
			#region runningFlee
		case animalStates.runningFlee:
			updateNavAgent();
			chaseNavAgent();
			checkReachedTarget(true);
			setMovingAnimRate();
			break;
			#endregion runningFlee
			#region dying
		case animalStates.dying:
			break;
			#endregion dying
			#region dead
		case animalStates.dead:
			break;
			#endregion dead
			#region leftArea
		case animalStates.leftArea:
			break;
			#endregion leftArea
		}
		#endregion current state
		
		//rotate lean target
		if(health <= 0f)
			leanTarget = 0f;

		//set animation values
		if(legacy)
		{
			updateLegacyAnims();
		}
		
		updateAnimatorSpeed();
		
		if(delayDeathSound && !HuntController.m.sloMo)
		{
			delayDeathSound = false;
		}
	

	}//Update()
	
	/// <summary>
	/// Manages the one shared angry slot on HuntController. Flyers never get angry. In survival an
	/// empty slot forces a request to become angry. Returns true only when the slot was just taken,
	/// false when calming, and otherwise the current angry value.
	/// </summary>
	public bool setAngry(bool ang)
	{
		if(canFly)
			return false;
		
		// Clearing angry first lets the branch below take the empty slot.
		if(HuntController.m.angryAnimal == null
		&& PlayerData.m.currentMission.missionType == MissionType.survival
		)
		{
			angry = false;//always start as false
			ang = true;
		}
		if(angry)
		{
			if(!ang)
			{
				angry = ang;

				if(HuntController.m.angryAnimal == this)
				{
					HuntController.m.angryAnimal = null;
					HuntController.m.AnimalAttackEnded();
				}
				return false;
			}
		}
		else
		{
			if(ang)
			{
				// Only the first animal to ask gets the slot, the attack music and the attack
				// role; the rest stay calm.
				if(HuntController.m.angryAnimal == null	)
				{
					HuntController.m.angryAnimal = this;
					
					HuntController.m.SetAngryAnimal(this);
					
					angry = true;
					exit = false;
					if(AUDIO.m != null)
						AUDIO.m.StartAttackMusic();
					return true;
				}
			}
		}
		return angry;
	}//setAngry()
	
	/// <summary>
	/// Matches leg animation to ground speed. Attack states keep their own rate, and flyers always
	/// use 1.
	/// </summary>
	void setMovingAnimRate()
	{
		if(state == animalStates.attack
		|| state == animalStates.attackLoop)
			return;//these states have their own anim rate

		if(health <= 0)
		{
			animRate = 1f;
		}

		if(!canFly)
		{
			if(actualSpeed <= runSpeedTransition)
			{
				// Walk rate is speed / walkSpeed clamped to 0.3–1.5; speed 1 at walk 1.25 gives
				// 0.8.
				animRate = Mathf.Clamp(actualSpeed/walkSpeed,0.3f,1.5f);
			}
			else
			{
				// Run rate goes from 1 at walk speed up to 2 at run speed (0.5 and 1.5 for big
				// African animals): speed 3.75, walk 1.25, run 3.75 gives 1 + 1 = 2.
				float diff = runSpeed - walkSpeed ;
				if(diff == 0)
					diff = 1f;

				animRate = actualSpeed - walkSpeed;
				animRate = animRate / diff;

				if(bigAfrica)
					animRate += 0.5f;
				else
					animRate += 1f;
			}
		}
		else
		{
			animRate = 1f;
		}

		//zebra speed adjust
		if(name.ToLower().Contains("zebra"))
			if(actualSpeed > runSpeedTransition)
				animRate*=0.5f;
			
	}//setMovingAnimRate()
	
	/// <summary>
	/// A charge hits when the animal is within 1.5 units horizontally of the camera (squared 2.25),
	/// and the player is not dodging, injured or leaning.
	/// </summary>
	bool checkHitPlayer()
	{
		Vector3 dist = (transform.position - HuntCamera.m.gameObject.transform.position);
		dist.y = 0f;
		float distCrit = 2.25f;
		if(dist.sqrMagnitude < distCrit)
		{
			if(HuntController.m.dodgeTimer <= 0)
			if(HuntController.m.injuredTimer <= 0)
			if(!HuntCamera.m.leaning)
			{
				Debug.Log(name+" charged into player! doing damage = " + statDamage);
				HuntController.m.damagePlayer(statDamage);
				
				doWoundDecal(1);//center

				return true;
			}
		}
		return false;
	}//checkHitPlayer()
	
	/// <summary>
	/// Signals arrival at currentTargetPos on the horizontal plane. Inside 1 unit it waits; inside
	/// squared 0.8 (about 0.89 units) it clears the target, ends the state timer for the next
	/// Update and returns true, or goes to leftArea when leaving the level.
	/// </summary>
	bool checkReachedTarget(bool orAgent)
	{
		Vector3 dist = currentTargetPos - transform.position;
		dist.y = 0f;

		Vector3 distFromAgent = (currentTargetPos - transform.position);
		distFromAgent.y = 0f;

		if(dist.sqrMagnitude < 1f
		|| ((distFromAgent.sqrMagnitude<1f) && orAgent))
		{
			if(dist.sqrMagnitude < 0.8f)
			{
				gotTargetPos = false;
				nextStateTimer = 0.0001f;
				if(exit && doFlee)
				{
					changeState(animalStates.leftArea);
					return false;
				}
				return true;
			}
		}
		return false;
	}//checkReachedTarget

	void getTargetInFront()
	{
		getTargetPos(true,false,false,.2f);
	}
	
	/// <summary>
	/// Collision radius: 0.35 for varmints, 1.4 for big African animals, 0.7 for others.
	/// </summary>
	float getMyRad()
	{
		if(varmint)
			return 0.35f;

		if(bigAfrica)
			return 1.4f;

		return 0.7f;
	}//getMyRad

	/// <summary>
	/// True when hitPoint lies in the half-space that forwardVec points into.
	/// </summary>
	bool didHitFront(Vector3 myPos, Vector3 forwardVec, Vector3 hitPoint)
	{
		Vector3 pos2hit = (hitPoint - myPos).normalized;
		Vector3 collideDir = forwardVec.normalized;

		float dot = Vector3.Dot(collideDir,pos2hit);

		if(dot > 0f)//90 degrees
			return true;

		return false;
	}//didHitFront

	/// <summary>
	/// Separates ground animals that overlap. When only one has the contact point in front along
	/// its −forward, it stops for 1 s and the other is sent moving if stopped; otherwise the faster
	/// mover is pushed clear. After 35 straight frames of contact on both, one is idled for 2 s.
	/// </summary>
	bool checkForCrossedPaths()
	{
		if(canFly)
			return false;
		if(health <= 0f)
			return false;
		
		bool hitSomething = false;
		//staggered
		if(frameSlice == 0)
		{
			// Assigned only while zero, from the shared counter masked to 0–3.
			frameSlice = sliceIX++;
			sliceIX&=3;//0-3, we slice 4 frames
		}

		float myRad = getMyRad();
		foreach(AnimalAi other in HuntController.m.animalsAlive)
		{
			if(other == this)
				continue;
			if(other.canFly)
				continue;

			float otherRad = other.getMyRad();
			
			Vector3 dist = other.transform.position - transform.position;
			dist.y = 0f;
			
			float rAdd =  myRad + otherRad;
			
			float dmag = dist.magnitude;
			
			// Radii add up: two animals of 0.7 overlap under 1.4 apart, and at 1.0 apart they are
			// pushed by 0.401.
			if(dmag < rAdd)
			{
				Vector3 collidePoint = (transform.position + other.transform.position) * 0.5f;

				bool did1HitFront = false;
				bool did2HitFront = false;
				did1HitFront = didHitFront(transform.position,-transform.forward,collidePoint);
				did2HitFront = didHitFront(other.transform.position,-other.transform.forward,collidePoint);

				float pushDist = rAdd - dmag + 0.001f;
				Vector3 move = dist.normalized*pushDist;

				// Exactly one of the two faces the contact point, so the one facing it yields
				// while the other goes on.
				if(did1HitFront != did2HitFront)
				{
					if(did1HitFront)
					{
						if(! other.angry)
						{
							if(other.currentSpeed < circleBug_updateRate)
							{
								//move
								if(currentSpeed>runSpeedTransition)
									other.changeState(animalStates.runningCasual);
								else
									other.changeState(animalStates.walking);
							}
						}
						
						if(! angry)
						{
							//stop
							nextState = state;
							changeState(animalStates.idle);
							nextStateTimer = 1f;
						}
					}
					else
					{
						if(! angry)
						if(currentSpeed < circleBug_updateRate)
						{
							//move
							if(other.currentSpeed>other.runSpeedTransition)
								changeState(animalStates.runningCasual);
							else
								changeState(animalStates.walking);
						}

						if(!other.angry)
						{
							//stop
							other.nextState = state;
							other.changeState(animalStates.idle);
							other.nextStateTimer = 1f;
						}
					}
				}
				else
				{
					//can't cross paths, too busy
					//give way to animal moving faster
					if(lastMoveDelta.sqrMagnitude > other.lastMoveDelta.sqrMagnitude)
					{
						//move ME
						transform.Translate(-move,Space.World);
						// The faster mover is moved back along the line between them and takes the
						// adjusted speed, with its facing eased away from that direction.
						Vector3 inputMove = lastMoveDelta - move;
						currentSpeed = inputMove.magnitude;
						transform.forward = transform.forward - (inputMove.normalized - transform.forward) * 1f * Time.deltaTime;
					}
					else
					{
						//move THEM
						other.transform.Translate(move,Space.World);
						Vector3 inputMove = other.lastMoveDelta + move;
						other.currentSpeed = inputMove.magnitude;

						other.transform.forward = other.transform.forward - (inputMove.normalized - other.transform.forward) * 1f * Time.deltaTime;
					}
				}

				// Both animals stuck more than 35 frames: the one with the smaller last move is
				// idled for 2 s, unless it is angry.
				if(collisionCount > 35 && other.collisionCount>35)
				{
					//My Move is BIGGER
					if(lastMoveDelta.sqrMagnitude > 0f
					&& other.lastMoveDelta.sqrMagnitude > 0f)
					{
						if(lastMoveDelta.sqrMagnitude > other.lastMoveDelta.sqrMagnitude && !angry)
						{
							other.nextState = other.state;
							other.changeState(animalStates.idle);
							other.nextStateTimer = 2f;
						}
						else if(! other.angry)
						{
							nextState = state;
							changeState(animalStates.idle);
							nextStateTimer = 2f;
						}
					}
					else if(lastMoveDelta.sqrMagnitude > 0f && !angry)
					{
						nextState = state;
						changeState(animalStates.idle);
						nextStateTimer = 2f;
					}
					else if (!other.angry)
					{
						other.nextState = other.state;
						other.changeState(animalStates.idle);
						other.nextStateTimer = 2f;
					}
				}
				
				hitSomething = true;
			}//if hit
		}//foreach(animal)

		// Counts consecutive frames with any contact and resets on the first clear frame.
		if(hitSomething)
			collisionCount++;
		else
			collisionCount = 0;

		return hitSomething;
	}//checkForCrossedPaths()
	
	/// <summary>
	/// Picks a new roaming target measured from the world origin. Forward distance runs from 5 to
	/// 55 units (20 for flyers) by proximity, with sideways spread up to ±60 (±25); the result is
	/// kept inside a wedge where |x| ≤ 1.5|z|.
	/// </summary>
	void getTargetPos(bool forceNew, bool doLR, bool squarePath, float proximity)
	{
		// While the animal call boost is on, targets come closer, with proximity a random value up
		// to half the given one, and are always recomputed.
		if(HuntController.m.AnimalCallBoostOn == true)
		{
			proximity = Random.Range(0f, proximity * 0.5f);
			forceNew = true;
		}
		// An existing target is kept unless forceNew.
		if(gotTargetPos && !forceNew)
			return;

		proximity = Mathf.Clamp01(proximity);

		Vector3 playerPos = Vector3.zero;
		playerPos.y = 0f;
		Vector3 startPos = transform.position - playerPos;

		if(printDetails)
			Debug.Log(name+" getTargetPos1. Position:\n"+transform.position);
		
		float minDist;
		Vector3 forwardDist;
		// Heading for the exit returns before currentTargetPos is touched, so the previous target
		// stays.
		if(exit && doFlee)
		{
			//escape
			if(myBush!=null)
			{
				forwardDist = myBush.gameObject.transform.position;
				forwardDist.y = 0f;
				Vector3 offset = forwardDist - Camera.mainCamera.transform.position;
				offset.y = 0f;
				offset *= .5f;
				forwardDist += offset;
			}
			else
			{			
				forwardDist = HuntController.m.GetExitPos();
			}
			if(printDetails)
				Debug.Log(name+" getTargetPos 2a. Position:\n"+transform.position);
			return;
		}
		else
		{
			float closeRange = 5f;
			float farRange = 55f;
			float farMaxOffset = 60f;
			if(canFly)
			{
				closeRange = 5f;
				farRange = 20f;
				farMaxOffset = 25f;
			}
			float randomLerp = proximity*Random.Range(0.9f,1.1f);
			minDist = Mathf.Lerp(closeRange,farRange,randomLerp);
			
			forwardDist = playerPos;
			float pval = proximity;
			if(state == animalStates.runningFlee
			&& !HuntController.m.AnimalCallBoostOn
			)
			{
				pval = statProximityRun;
			}
			// Forward distance is Lerp(5, 55, pval + 0..0.2); pval 0.5 with an extra 0.1 gives 35
			// units. Fleeing uses statProximityRun for pval.
			float plerp = pval + Random.Range(0f,0.2f);
			
			float fwdLerp = Mathf.Lerp(closeRange,farRange,plerp);
			Vector3 pfwd = Vector3.forward * fwdLerp;
			
			
			Vector3 pSides = Vector3.zero;
			if(doLR)
			{
				plerp = Random.value;
				pSides = Vector3.right * Mathf.Lerp(-farMaxOffset,farMaxOffset,plerp);
				
				// Square paths alternate: one call keeps the current x and changes only z, the
				// next keeps the current z and changes only x.
				if(squarePath)
				{
					if(movedHorizontal)
					{
						movedHorizontal = false;
						forwardDist.x = transform.position.x;
						pSides = Vector3.zero;
					}
					else
					{
						movedHorizontal = true;
						forwardDist.z = transform.position.z;
						pfwd = Vector3.zero;
						
					}
				}
				if(printDetails)
					Debug.Log(name+" getTargetPos 2b. Position:\n"+transform.position);
			}
			else
			{
				// Without side movement the target keeps roughly the current x, within ±4, and
				// changes only its forward distance.
				plerp = Random.value;
				forwardDist.x = transform.position.x;
				pSides = Vector3.right * Mathf.Lerp(-4f,4f,plerp);
				if(printDetails)
					Debug.Log(name+" getTargetPos 2c. Position:\n"+transform.position);
			}
			forwardDist += pfwd + pSides;
		}
		
		
		float abs_x = Mathf.Abs(forwardDist.x);
		float abs_z = Mathf.Abs(forwardDist.z);


		// Keeps the target within the wedge: z 20 and x 45 is too wide, since 45 > 30, so x
		// becomes 30 × 0.7–0.95, e.g. 24, with its sign kept.
		if(abs_x > abs_z * 1.5f)
		{
			forwardDist.x = (abs_z * 1.5f) * Random.Range(.7f,.95f) * Mathf.Sign(forwardDist.x);
		}
			
		
		forwardDist.y = 0f;
		if(printDetails)
			Debug.Log(name+" getTargetPos 3. Position:\n"+transform.position);
		currentTargetPos = forwardDist;
		if(!setNavTarget())
		{
			gotTargetPos = false;
			Debug.LogWarning(name+" had some trouble picking a new Ai target pos ");
			if(printDetails)
				Debug.Log(name+" getTargetPos 4a. Position:\n"+transform.position);
		}
		else
		{
			//reset 
			currentTargetPos = forwardDist;
			gotTargetPos = true;
			if(printDetails)
				Debug.Log(name+" getTargetPos 4b. Position:\n"+transform.position);
		}
	}//getTargetPos()

	/// <summary>
	/// Returns true, so getTargetPos always marks the target as set.
	/// </summary>
	bool setNavTarget()
	{
		return true;
	}//setNavTarget()

	/// <summary>
	/// Flyers pick a random height between minHeight and maxHeight every updateNavHeightFrequency
	/// seconds; ground animals keep 0.
	/// </summary>
	void updateNavAgent()
	{
		if(canFly)
		{
			if(Time.time > nextUpdateNavHeight)
			{
				nextUpdateNavHeight = Time.time + updateNavHeightFrequency;
	
					heightOffset = Random.Range(minHeight,maxHeight);
			}
		}
		else
		{
			heightOffset = 0f;
		}
	}//updateNavAgent()

	/// <summary>
	/// Eases slowingMult toward a slowdown factor. In the last 3 s of a state the factor fades with
	/// the timer; within settleDist of the target it shrinks with distance, down to slowingMin ×
	/// 0.3.
	/// </summary>
	void slowApproach()
	{
		float power = 1f;
		if(nextStateTimer < 3f)
		{
			power = nextStateTimer/3f;
			power = Mathf.Clamp01(power);
		}

		float mySlowing = 1f;
		float lerp = 1f;
		float settleDist = 12f;

		// settleDist is runSpeed × 1.5 clamped to 8–16, so run 3.75 gives 5.6, raised to 8.
		settleDist = runSpeed*1.5f;
		settleDist = Mathf.Clamp(settleDist,8f,16f);

		Vector3 distTarget = currentTargetPos - transform.position;
		distTarget.y = 0f;
		// At 4 units with settleDist 8 the factor is 0.5 times power, eased in at rate 2; away
		// from the target it eases toward power at rate 5.
		if(distTarget.magnitude < settleDist)
		{
			float dist = distTarget.magnitude/settleDist;
			if(canFly)
				slowingMin = .9f;
			dist = Mathf.Clamp(dist,slowingMin*0.3f,1f);
			dist*=power;
		
			mySlowing = dist;

			lerp = 2f;
		}
		else
		{
			mySlowing = 1f*power;
			lerp = 5f;
		}

		slowingMult += (mySlowing-slowingMult) * Time.deltaTime * lerp;
	}
	/// <summary>
	/// Moves straight toward currentTargetPos in 3D, with no turning. Target speed is scaled by 1 +
	/// lerpHard × 10 and approached exponentially at statAccel per second. Returns true within
	/// about 0.55 units (squared 0.3).
	/// </summary>
	bool chaseTarget()
	{
		Vector3 dir = currentTargetPos - transform.position;

		// lerpHard 0.25 makes speed 3.5 × targetSpeed.
		float speed = targetSpeed + HuntController.m.lerpHard * targetSpeed * timeTrial_corpseStayDuration;
		currentSpeed = currentSpeed + ((speed - currentSpeed) * statAccel * Time.deltaTime);
		

		Vector3 move = (dir.normalized) * currentSpeed;

		if(!frozen)
		{
			if(backwards)
			{
				transform.Translate(-move * Time.deltaTime,Space.World);
				lastMove = -move;
			}
			else
			{
				transform.Translate(move * Time.deltaTime,Space.World);
				lastMove = move;
			}
		}

		if(dir.sqrMagnitude < 0.3f)
			return true;
		
		return false;
	}//chaseTarget
	
	/// <summary>
	/// Detects an animal that keeps moving without getting closer to an unchanged target. Every 0.1
	/// s the distance must drop by 0.75 of a frame's travel below the best so far; 25 misses in a
	/// row, about 2.5 s, choose a fresh target, or a fresh attack point when angry.
	/// </summary>
	void CheckForInfiniteCirclingBug()
	{
		//target moved, so reset counter
		Vector3 old= oldTargetPos;
		// A changed target or standing still resets the counters, as neither counts as circling.
		oldTargetPos = currentTargetPos;
		if(old != currentTargetPos)
		{
			circleBug_closestDist = -1f;
			circleBug_numFails = 0;
			return;
		}
		else if(actualSpeed <= 0f)
		{
			//if we are staying still, it's okay to circlea
			circleBug_closestDist = -1f;
			circleBug_numFails = 0;
			return;
		}
		
		if(Time.time < circleBug_timeToCheck)
			return;
		circleBug_timeToCheck = Time.time + circleBug_updateRate;
		
		float dist = Vector3.Distance(transform.position,currentTargetPos);
		if(dist == circleBug_closestDist)
		{
			circleBug_closestDist = -1f;
			circleBug_numFails = 0;
		}
		else
		{
			float distTravelled = actualSpeed * Time.deltaTime * .75f;
			
			if(circleBug_closestDist < 0f || dist < circleBug_closestDist - distTravelled)
			{
				//OK, this is our new low score
				circleBug_closestDist = dist;
				circleBug_numFails = 0;
			}
			else
			{
				//we are circling ...
				if(++circleBug_numFails >= Mathf.RoundToInt(25f))
				{
					if(printDetails)
						Debug.Log("Infinite circling bug detected on '"+name+"' ID = "+GetInstanceID()+"\n"+Time.timeSinceLevelLoad);
					circleBug_closestDist = -1f;
					circleBug_numFails = 0;

					if(angry)
						setPreAttackTarget();
					else
						getTargetPos(true,true,true,statProximity);
				}
			}
		}
	}//CheckForInfiniteCirclingBug()
	
	void checkForPlayerCollision()
	{
	}//checkForPlayerCollision
	
	
	/// <summary>
	/// An angry animal that stays beyond attackRange while the distance to the player grows for 5 s
	/// in total gives up the attack. Any frame in range or getting closer pauses the countdown
	/// without resetting it.
	/// </summary>
	void CheckForAngryAiRunningAwayBug()
	{
		prevDistToPlayer = distToPlayer;
		distToPlayer = Vector3.Distance(transform.position,HuntCamera.m.player.transform.position);
		
		if(!angry)
		{
			angryTimeoutFailSafe = angryTimeoutDuration;
			return;
		}
		if(distToPlayer <= attackRange || distToPlayer < prevDistToPlayer)
			return;
		
		angryTimeoutFailSafe -= Time.deltaTime;
		if(angryTimeoutFailSafe <= 0f)
		{
			angryTimeoutFailSafe = angryTimeoutDuration;
			Debug.Log(name+" is angry but running away, setAngry false");
			setAngry(false);
		}
	}//CheckForAngryAiRunningAwayBug()
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawLine(transform.position,transform.position+transform.forward);
		
		if(headBone != null)
		{
			Vector3 hpos = headBone.transform.position;
			Gizmos.color = Color.red;
			Gizmos.DrawLine(hpos,hpos+headBone.transform.forward);
		}
	}//OnDrawGizmos
	
	
	/// <summary>
	/// Steps back along the last frame's movement by moveTime; slow motion ignores it.
	/// </summary>
	public void moveBack(float moveTime)
	{
		if(HuntController.m.sloMo)
			return;
		
		transform.Translate(-lastMove * moveTime,Space.World);
	}//moveBack()
	
	/// <summary>
	/// Runs after animation, so the head turn and lean overwrite the animated pose each frame.
	/// neckLerp blends the head look in while startled and out otherwise.
	/// </summary>
	void LateUpdate()
	{
		if(state == animalStates.startled)
		{
			neckLerp += (1f - neckLerp)*Time.deltaTime*10f;
			
			neckLerp = 1;
		}
		else
		{
			neckLerp += (0f - neckLerp)*Time.deltaTime*5f;
		}
		if(neckLerp>0.01f
		&& startledLookAtPlayer
		&& headBone!=null
		)
		{
            Vector3 oldFwd = headBone.forward;
			
			// The look target is blended from a point straight behind the head, at the camera's
			// distance, toward the camera itself.
			Vector3 target = Camera.mainCamera.transform.position;
			float projDist = (target - transform.position).magnitude;
			target = Vector3.Lerp(headBone.position - transform.forward*projDist,target,neckLerp);//look direcly at player in middle of level regardless of current camera position lerp
			
			
			Vector3 dir = (target - headBone.position).normalized;
			
			Vector3 cross = Vector3.zero;
			
			// Turns the flat direction 90° about the vertical: (dx, dz) becomes (−dz, dx), which
			// is used as the head bone's forward before the fixed roll.
			cross.x = -dir.z;
			cross.z = dir.x;
			
			
			cross.Normalize();
			
			headBone.forward = cross;
			
			float newX = -110f;
			headBone.RotateAround(headBone.forward,Mathf.Deg2Rad * newX);
			
			Vector3 headLook = headBone.forward;
		}
		
		if(health <= 0f)
			leanTarget = 0f;
		
		// Lean eases toward leanTarget at rate 5 per second and is applied as a yaw on leanRoot;
		// dead animals ease back to 0.
		lean += (leanTarget - lean) * Time.deltaTime * 5f;
		
		if(leanRoot != null)
		{
			leanRoot.transform.Rotate(0f,lean,0f);
		}
		
	}//LateUpdate

	/// <summary>
	/// Called on each hit. A dead animal loses its health bar; a live one shows it at full alpha
	/// with the new health ratio, the hit time is stamped, and four named HUD sprites get override
	/// materials.
	/// </summary>
	void UpdateHealth()
	{
		if (health <= 0)
		{
			if (healthBar)
			{
				Destroy(healthBar);
				healthBar = null;
				healthMeter = null;
			}
			return;
		}
		else
		{
			if(!HuntController.m.sloMo)
				if(healthBar!=null)
					healthBar.SetActive(true);

			if(healthBar != null)
			{
				healthBarAlpha = 1f;
				healthMeter.SetRatio(health / statHealth);
			}
		}
		hitTime = Time.time;
		tk2dSprite[] sprites = { (tk2dSprite)GameObject.Find("HeadShot").GetComponent<tk2dSprite>(), (tk2dSprite)GameObject.Find("Body").GetComponent<tk2dSprite>(), (tk2dSprite)GameObject.Find("body2").GetComponent<tk2dSprite>(), (tk2dSprite)GameObject.Find("AnimalStats").GetComponent<tk2dSprite>() };
		foreach (tk2dSprite SpriteApply in sprites)
			SpriteApply.usesOverrideMaterial = true;
	}//UpdateHealth()

	/// <summary>
	/// Places and fades the health bar. It hides in slow motion or at full health, sits above the
	/// top of the largest renderer and faces the camera, and fades at 1/3 per second, so it hides
	/// about 3 s after the last hit.
	/// </summary>
	void Update_Health()
	{
		if(healthBar)
		{
			if(HuntController.m.sloMo || health == statHealth)
			{
				healthBar.SetActive(false);
				return;
			}
			else
				healthBar.SetActive(true);
			
			Vector3 centerHealth;
			if(headBone)
			{
				centerHealth = headBone.transform.position;
			}
			else
			{
				centerHealth = transform.position;
			}

			largestBounds = largestRenderer.bounds;

			centerHealth.y = largestBounds.max.y;
			healthBar.transform.position = centerHealth;
			
			healthBar.transform.LookAt(HuntCamera.m.camera.transform);

			Vector3 screenPos = HuntCamera.m.camera.WorldToViewportPoint(centerHealth);
			
			healthBarAlpha -= Time.deltaTime * 0.333f;
			
			float distance = Mathf.Abs(screenPos.z);
			float div = .3f;
			float healthMaxScale = 5f;
			float close = 6f;
			float brazillDistance = 20f;
			
			// Size follows camera distance: under 6 units it shrinks in proportion, over 20 it
			// grows; distance 3 gives 2.5 and 40 gives 10.
			if(distance < close)
				healthMaxScale *= (distance/close);
			else if(distance > brazillDistance)
				healthMaxScale *= (distance/brazillDistance);
			
			healthBar.transform.localScale = new Vector3(healthMaxScale,healthMaxScale,1f);
			
			healthMeter.SetRatio(health/statHealth);

			if(healthBarAlpha<=0f)
			{
				healthBar.SetActive(false);
			}
		}
	}//Update_Health()


	/// <summary>
	/// Only mini games remove the animal here, counting it as gone for the spawner and miss
	/// tracker.
	/// </summary>
	public void ExitLevel()
	{
		Debug.LogWarning(name+" ExitLevel() ");
		
		if(HuntController.m!=null)
			if(HuntController.m.miniGame == true)
		{
			ShotgunBulletMissManager.m.DuckGone();

			HuntController.m.updateDuckSpawns(gameObject, false, false);

			gameObject.SetActive(false);
			return;
		}
	}//ExitLevel()
	
	/// <summary>
	/// Measures the x/z slope from a point 20 units behind the camera to the animal. Crossing from
	/// under 0.55 to 0.55 or more between two frames leaves the level. A z difference of 0 gives an
	/// infinite slope, which counts as beyond it.
	/// </summary>
	void checkExitLevel()
	{
		//when it passes a gradient slope of 0.55		
		Vector3 start =	Camera.mainCamera.transform.position;
		start.z -= 20f;
		Vector3 diff = transform.position - start;
		
		float xz = (diff.x / diff.z);
		
		float critSlope = 0.55f;
		if(Mathf.Abs(oldGradient)<critSlope
		&& Mathf.Abs(xz)>=critSlope)
		{
			ExitLevel();
			return;
		}
		oldGradient = xz;
	}//checkExitLevel()
	
	/// <summary>
	/// Live animals touching a collider on the duckTrigger layer leave the level.
	/// </summary>
	public void OnTriggerEnter(Collider col)
	{
		Debug.LogWarning(name+" Entered Trigger! collider name is "+col.name);
		if(col.gameObject.layer == LayerMask.NameToLayer("duckTrigger")
		&& health > 0
		)
		{
			Debug.LogWarning("DUCK OnTriggerEnter  leaving play ZONE!");
			ExitLevel();
		}
	}//OnTriggerEnter()
	
	
	/// <summary>
	/// Applies a shot and returns true when the animal is, or just became, dead. An already dead
	/// animal only returns the crit flag. Mini games deal 1000 damage. On death it fires effects,
	/// sounds, death animation flags and the dying state; on survival it reacts by attacking,
	/// fleeing or running.
	/// </summary>
	public bool OnGotShot(float damage, Vector3 hitPos, Vector3 trajectory,bool crit,bool headSht, AnimalHitLocations hitLocation)
	{
		bool diedNow = false;
		if (health <= 0)
		{
			diedNow = true;

			if(!crit)
				return false;

			return true;
		}
		if(HuntController.m!=null)
			if(HuntController.m.miniGame==true)
		{
			HuntController.m.updateDuckSpawns(gameObject, true, false);
			HuntController.m.duckStatsKilled();
			HuntController.m.duckStatsShotHit();
		}
		if(HuntController.m.miniGame==false)
			PlayerData.m.currentMission.AnimalShot(HuntCamera.m.player.transform.position,transform.position);
		
		Debug.Log(name+" OnGotShot() hp:"+health+"  damage:"+damage+"  crit="+crit+"  loc="+hitLocation+"  headShot="+headSht+" ============== SHOT ! >>>>>>>>");

		if(HuntController.m!=null)
		if(HuntController.m.miniGame)
		{
			damage = 1000f;
		}
		
		// Negative damage is clamped to 0 so that a shot cannot heal.
		if(damage<0)
			damage = 0;

		health -= damage;
		lastHitInLocation = hitLocation;
		

		UpdateHealth();

		// Queued death events startle nearby animals through OnGotEvent within 20 units.
		if(health <= 0)
		{
			HuntController.m.QueueEvent(HuntController.events.animalDeath,transform.position);

			if(popup)
			if(spawnPoint!=null)
			{
				spawnPoint.used = false;
			}
			//spawn Blood/meat/coins etc
			DeathFX fx = gameObject.GetComponentInChildren<DeathFX>();
			if(fx!=null)
				if(fx.deathPrefab!=null)
				{
					Instantiate(fx.deathPrefab,fx.gameObject.transform.position,Quaternion.identity);
					if(fx.deathPrefab.name.Contains("coins"))
					{
						AUDIO.m.PlaySound(AUDIO.m.sfx_coinSplash,transform.position,1f,1f, false, null, 10);
					}
				}

			if(currentAnim != string.Empty)
			if(anim[currentAnim]!=null)
			{
				anim[currentAnim].speed = 1f;
				animRate = 1f;
			}
			
			// health is pinned to -1 here, so any later shot takes the already-dead path.
			headShot = headSht;
			setFlagFrame = Time.frameCount;
			//if hit sound SFX
			health =-1f;
			if(diedNow)
				return true;

			if(DeathSFX)
			{
				if(!HuntController.m.sloMo)
				{
					if(!diedSitting)
					AUDIO.m.DelayPlay(DeathSFX,transform.position,Random.Range(0.8f,1.2f),1f,DeathSFXDelay);
				}
				else
					if(!diedSitting)
						delayDeathSound = true;
			}
			
			
			if(lastFrameAnim == "relax_sit" || lastAnim == "relax_sit")
			{
				diedSitting  = true;
			}
			
			
			
			
			// Within 8 units and outside slow motion the side is random; a fast runner uses the
			// running death; otherwise the side comes from where the hit landed.
			Vector3 forward = Camera.mainCamera.transform.position - transform.position;
			
			if(!HuntController.m.sloMo && forward.magnitude < 8f)
			{
				if(Random.value < 0.5f)
					hitLeft = false;
				else
					hitLeft = true;
			}
			else if(currentSpeed > runSpeed*0.5f && !HuntController.m.sloMo)
			{
				if(!legacy)
					ator.SetBool("died-running",true);
				diedRunning = true;
			}
			else
			{
				//Play different death anims based on angle of attack
				hitLeft = true;
				
				
				Vector3 dirToHit = (hitPos - transform.position);
				dirToHit.y = 0f;
				dirToHit.Normalize();
				
				Vector3 forwardFlat = transform.forward;
				forwardFlat.y = 0f;
				
				// With forward +z and a hit point to the +x side, the cross product's y is +1, so
				// hitLeft is set; points to the −x side give −1 and the right-side death.
				if(Vector3.Cross(forwardFlat,dirToHit).y < 0f)
					hitLeft = false;
				else
					hitLeft = true;
				
				headShot = false;

				
				
				if(!legacy)
				{
					if(headShot)
					{
						if(hitLeft)
							ator.SetBool("died-head-left",true);
						else
							ator.SetBool("died-head-right",true);
					}
					else if(hitLeft)
						ator.SetBool("died-left",true);
					else
						ator.SetBool("died-right",true);
				}
			}

			if(HuntController.m!=null)
				if(HitLocationDisplayManager.m!=null)
					KillStreakScript.m.KillForKillStreak(this);
			
			// Removing the capsule collider stops further shots and trigger hits.
			Destroy(this.gameObject.GetComponentInChildren<CapsuleCollider>());
			
			DuckFX.m.DeadDuckDoFX(gameObject);
			if(state != animalStates.dying && state != animalStates.dead)
				if(popup)
					changeState(animalStates.varmintShootPopShot);
				else
					changeState(animalStates.dying);

			return true;
		}
		else
		{
			// An angry animal ignores non-lethal hits. Others try to attack, by trait or by this
			// frame's aggression roll, and failing that flee on a skittish roll or run off.
			if(angry)
				return false;
			if(statAttackWhenShotAt && setAngry(true))
				changeState(animalStates.preAttackRun);
			else if(randomThisFrame < statAgression && setAngry(true))
			{
				changeState(animalStates.preAttackRun);
			}
			else if(Random.value < statSkittish)
			{
				if(Random.value < statSkittish && doFlee)
					exit = true;

				changeState(animalStates.runningFlee);
			}
			else
			{
				changeState(animalStates.runningCasual);
			}
			
			if(HitSFX)
			{
				if(HuntController.m.sloMo)
				{
					AUDIO.m.PlaySound(HitSFX,transform.position,UnityEngine.Random.Range(0.6f,0.65f),0.5f, false, gameObject, 1);
				}
				else
				{
					AUDIO.m.PlaySound(HitSFX,transform.position,UnityEngine.Random.Range(0.8f,1.2f),1f, false, gameObject, 1);
				}
			}
			return false;
		}
	}//OnGotShot()
	/// <summary>
	/// Kills at once with the same death sequence as a lethal shot, minus the hit-side choice and
	/// the kill-streak report; it plays the explosion effect.
	/// </summary>
	public void OnGotExploded()
	{
		health = 0;
		
		if (health <= 0)
		{
			if(HuntController.m!=null)
				if(HuntController.m.miniGame==true)
				{
					if(popup)
					if(spawnPoint!=null)
					{
						spawnPoint.used = false;
					}
					HuntController.m.updateDuckSpawns(gameObject, true, false);
					HuntController.m.duckStatsKilled();

				}
			
			HuntController.m.QueueEvent(HuntController.events.animalDeath,transform.position);
			
        
			
			//spawn Blood/meat/coins etc
			DeathFX fx = gameObject.GetComponentInChildren<DeathFX>();
			if(fx!=null)
				if(fx.deathPrefab!=null)
				{
					Instantiate(fx.deathPrefab,fx.gameObject.transform.position,Quaternion.identity);
				}
			
			if(currentAnim != string.Empty)
			if(anim[currentAnim]!=null)
			{
				anim[currentAnim].speed = 1f;
				animRate = 1f;
			}
			setFlagFrame = Time.frameCount;
			health = -1f;
			
			//if hit sound SFX
			//play sound instantly at location
			if(DeathSFX)
			{
				if(!HuntController.m.sloMo)
				{
					if(!diedSitting)
						AUDIO.m.DelayPlay(DeathSFX,transform.position,Random.Range(0.8f,1.2f),1f,DeathSFXDelay);

				}
				else
					if(!diedSitting)
						delayDeathSound = true;
					
			}
			
			
			if(lastFrameAnim == "relax_sit" || lastAnim == "relax_sit")
			{
				diedSitting  = true;
			}
			
			
			
			
			
			Vector3 forward = Camera.mainCamera.transform.position - transform.position;
			
			if(!HuntController.m.sloMo && forward.magnitude < 8f)
			{
				if(Random.value < 0.5f)
					hitLeft = false;
				else
					hitLeft = true;
			}
			else if(currentSpeed > runSpeed*0.5f && !HuntController.m.sloMo)
			{
				if(!legacy)
					ator.SetBool("died-running",true);
				diedRunning = true;
			}
			
			
			
			
			Destroy(this.gameObject.GetComponentInChildren<CapsuleCollider>());
			
			DuckFX.m.ExplodeDuck(gameObject);
			if(state != animalStates.dying && state != animalStates.dead)
				if(popup)
					changeState(animalStates.varmintShootPopShot);
				else
					changeState(animalStates.dying);

			
		}
	}//OnGotExploded()
	/// <summary>
	/// Kills at once with the same death sequence as a lethal shot, minus the hit-side choice.
	/// </summary>
	public void OnGotShocked()
	{
			
		health =-1;
		
		if (health <= 0)
		{
			if(HuntController.m!=null)
				if(HuntController.m.miniGame==true)
				{
					if(popup)
					if(spawnPoint!=null)
					{
						spawnPoint.used = false;
					}
					HuntController.m.updateDuckSpawns(gameObject, true, false);
					HuntController.m.duckStatsKilled();
				}
			
			HuntController.m.QueueEvent(HuntController.events.animalDeath,transform.position);
			
			
			
			//spawn Blood/meat/coins etc
			DeathFX fx = gameObject.GetComponentInChildren<DeathFX>();
			if(fx!=null)
				if(fx.deathPrefab!=null)
				{
					Instantiate(fx.deathPrefab,fx.gameObject.transform.position,Quaternion.identity);
				}
			
			if(currentAnim != string.Empty)
			if(anim[currentAnim]!=null)
			{
				anim[currentAnim].speed = 1f;
				animRate = 1f;
			}
			setFlagFrame = Time.frameCount;
			health =-1;
			
			//if hit sound SFX
			//play sound instantly at location
			if(DeathSFX)
			{
				if(!HuntController.m.sloMo)
				{
					if(!diedSitting)
						AUDIO.m.DelayPlay(DeathSFX,transform.position,Random.Range(0.8f,1.2f),1f,DeathSFXDelay);

				}
				else
					if(!diedSitting)
						delayDeathSound = true;
				
			}
			
			
			if(lastFrameAnim == "relax_sit" || lastAnim == "relax_sit")
			{
				diedSitting  = true;
			}
			
			
			
			
			
			Vector3 forward = Camera.mainCamera.transform.position - transform.position;
			
			if(!HuntController.m.sloMo && forward.magnitude < 8f)
			{
				if(Random.value < 0.5f)
					hitLeft = false;
				else
					hitLeft = true;
			}
			else if(currentSpeed > runSpeed*0.5f && !HuntController.m.sloMo)
			{
				if(!legacy)
					ator.SetBool("died-running",true);
				diedRunning = true;
			}
			
			
			if(HuntController.m!=null)
				if(HitLocationDisplayManager.m!=null)
					KillStreakScript.m.KillForKillStreak(this);
			
			
			
			Destroy(this.gameObject.GetComponentInChildren<CapsuleCollider>());
			
			DuckFX.m.DeadDuckDoFX(gameObject);
	        if(state != animalStates.dying && state != animalStates.dead)
				if(popup)
					changeState(animalStates.varmintShootPopShot);
				else
					changeState(animalStates.dying);
	        
			
		}
	}//OnGotShocked()

	/// <summary>
	/// Sets xRay when activate is true and it was off; in any other call while xRay is on, it
	/// clears it.
	/// </summary>
	public void ActivateXray(bool activate)
	{
		if(activate && !xRay)
			xRay = true;
		else if(xRay)
			xRay = false;
		Debug.Log("XRAY = "+activate);
	}//ActivateXray()

	/// <summary>
	/// Plays the idle call on every 32nd frame with chance 2.5%, so about once every 21 s at 60
	/// fps.
	/// </summary>
	void checkVocal()
	{
		if((Time.frameCount & 31) == 0
		&& Random.value < 0.025f
		&& NormalSFX != null
		)
			AUDIO.m.PlaySound(NormalSFX,transform.position,Random.Range(0.9f,1.1f),0.7f,false,gameObject,1);
	}//checkVocal()
	
	/// <summary>
	/// Picks the legacy clip for the current state, using fallbacks when a clip is missing. A
	/// crossfade starts only when the clip changes; an unchanged clip that stopped is restarted. A
	/// missing clip sends the animal to pickRandom on the next frame.
	/// </summary>
	void updateLegacyAnims()
	{
		//if we change something here, change the one in range animal controller as well ?
		lastFrameAnim = currentAnim;
		float crossFadeTime = 0.25f;
		bool playImmediate = true;
		float blendWeight = 1f;

		animalStates nxtState = animalStates.idle;
		bool useNextState = false;
		bool decrementHide = false;//fly away after getup anim
		
		switch(state)
		{
		case animalStates.idle:
			crossFadeTime = 0.25f;
			currentAnim = "idle";
			checkVocal();
			break;
		case animalStates.getUp:
			crossFadeTime = 0.2f;
			currentAnim = "idle";
			checkVocal();
			break;

		case animalStates.duckShootFly:
			crossFadeTime = 0.2f;
			currentAnim = "walk";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "fly";

			break;
		case animalStates.varmintShootrun:
			crossFadeTime = 0.2f;
			currentAnim = "walk";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "run";
			
			break;


		case animalStates.varmintShootPopup:
			crossFadeTime = 0.2f;
			currentAnim = "jump_up";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "emote_01";
			break;

		case animalStates.varmintShootPopWait:
		case animalStates.varmintShootPopDestroy:
			crossFadeTime = 0.2f;
			currentAnim = "idle";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "emote_02";

			break;
		case animalStates.varmintShootPopdown:
			crossFadeTime = 0.2f;
			currentAnim = "jump_down";
			if(null == anim.GetClip(currentAnim))
			{
				Debug.LogWarning("missing animation ="+currentAnim);
				currentAnim = "emote_02";
			}

			break;

		case animalStates.varmintShootPopShot:
			crossFadeTime = 0.0f;
			currentAnim = "jump_die";
			if(null == anim.GetClip(currentAnim))
			{
				Debug.LogWarning("missing animation ="+currentAnim);
				currentAnim = "emote_02";
			}
			
			break;
		case animalStates.relax:
			checkVocal();
			// A relax clip is picked once per stay: eat 1 in 3 when it eats grass, then look on
			// half of the rest, else sit.
			if(!currentAnim.Contains("relax"))
			{
			if(Random.value < 0.333f && statEatGrass)
			{
				crossFadeTime = 0.5f;
				currentAnim = "relax_eat";
			}
			else if(Random.value < 0.5f)
			{
				crossFadeTime = 0.5f;
				currentAnim = "relax_look";
			}
			else
			{
				currentAnim = "relax_sit";
				crossFadeTime = 0.7f;
			}
			}// else match
			break;
		case animalStates.startled:
			if(!canFly)
			{
				currentAnim = "allert";
				if(null == anim.GetClip(currentAnim))
					currentAnim = "relax_look";
				if(null == anim.GetClip(currentAnim))
					currentAnim = "idle";
			}
			else
			{
				// Flyers take their clip and crossfade from Bird_CheckToFlapWings.
				crossFadeTime = Bird_CheckToFlapWings();
				break;
			}
			break;
		case animalStates.walking:
		case animalStates.runningCasual:
		case animalStates.runningFlee:
		case animalStates.preAttackRun:
			if(!canFly)
			{
				// Walk versus run follows the same runSpeedTransition threshold that
				// setMovingAnimRate uses.
				if(actualSpeed <= runSpeedTransition)
				{
					crossFadeTime  = 0.15f;
					currentAnim = "walk";
					if(null == anim.GetClip(currentAnim))
						currentAnim = "walk1";
				}
				else
				{
					crossFadeTime = 0.25f;
					currentAnim = "charge";
					if(null == anim.GetClip(currentAnim))
						currentAnim = "run";
					if(null == anim.GetClip(currentAnim))
						currentAnim = "run1";
				}
			}
			else
			{
					crossFadeTime = Bird_CheckToFlapWings();
			}

			break;
		case animalStates.attackLoop:
			playImmediate = true;
			crossFadeTime = 0.3f;
			currentAnim = "idle_agressive";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "idle";
			break;
		case animalStates.attack:
			crossFadeTime = 0.2f;
			// The attack clip chosen in changeState stays as currentAnim; its "_trigger" overlay
			// is started below when the clip changes.
			overlayAnim = currentAnim + "_trigger";
			break;
		case animalStates.charge:
			crossFadeTime = 0.3f;
			currentAnim = "charge";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "run";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "run1";
			break;
		case animalStates.dying:
			if(canFly)
			{
				if(hitLeft)
					currentAnim = "falling";
				else
					currentAnim = "falling";
			}else if(varmint){
				currentAnim = "die";
			}else if(diedRunning)
				currentAnim = "death_running";
			else if(diedSitting)
			{
				currentAnim = "death_sitting";
				// Without a sitting death, the side death starts 40% of the way in.
				if(anim.GetClip(currentAnim) == null)
				{
					if(hitLeft)
						currentAnim = "death_body_left";
					else
						currentAnim = "death_body_right";
						
					decrementHide = true;
				}
			}
			else if(headShot)
			{
				if(hitLeft)
				{
					currentAnim = "death_head_left";
					if(anim.GetClip(currentAnim) == null)
						currentAnim = "death_head_left";
				}
				else
					currentAnim = "death_head_right";
			}
			else if(hitLeft)
				currentAnim = "death_body_left";
			else
				currentAnim = "death_body_right";
			
			blendWeight = 1f;
			crossFadeTime = 0.05f;
			break;
		case animalStates.pickRandom:
		case animalStates.dead:
		default:
			return;
		}//	switch()
		if(currentAnim!=lastAnim
			&& currentAnim!=string.Empty
		)
		{
			// Leaving a sitting pose blends over 0.8 s.
			if(lastAnim == "relax_sit")
				crossFadeTime = 0.8f;

			if(anim[currentAnim]==null)
			{
				Debug.LogError(name+" is missing clip: "+currentAnim);
				nextStateTimer = 0.0001f;
				nextState = animalStates.pickRandom;
				return;
			}
			float animLength = anim[currentAnim].length;
			if(playImmediate)
				anim.CrossFade(currentAnim,crossFadeTime);
			else
				anim.Play(currentAnim);
			
			if(decrementHide)
			{
				decrementHide = false;
				float timeLength = anim[currentAnim].length;
				anim[currentAnim].time = timeLength * 0.4f;
			}
		
			// PlayOverlay returns an empty name when no overlay clip exists, which clears
			// overlayAnim.
			if(overlayAnim != string.Empty)
			{
				//the timer for next anim is overriden by the attack animation
				overlayAnim = PlayOverlay(overlayAnim,true);
			}

		
			lastAnim = currentAnim;//rememebr our anim type

			if(useNextState)
			{
				nextStateTimer = animLength - .2f;
				nextState = nxtState;
			}
		}
		else
		{
			if(!string.IsNullOrEmpty(currentAnim))
			if(!anim.IsPlaying(currentAnim))
				anim.Play(currentAnim);
		}
	}//updateLegacyAnims()

	
	/// <summary>
	/// Chooses flapping or gliding for a flyer and returns the crossfade time. It flaps when below
	/// the agent height plus offset, when speed is off target, when alarmed or when under 0.9 high;
	/// after 4 s of flapping it is tired and only those last two force flapping until gliding
	/// brings the count back to 0.
	/// </summary>
	float Bird_CheckToFlapWings()
	{
		float crossFade = 0.15f;

		Vector3 navPos = navAgent.transform.position;
		navPos.y = navPos.y + heightOffset;
		float navHeight = navPos.y;

		// lazy agent method, make birds flap if not facing the way they're going
		bool lazyTooLow = false;

		// Fleeing, startled or head-tracking birds reset the flap time and play at 1.25×.
		bool hasSound = state == animalStates.runningFlee
			|| state == animalStates.startled
			|| startledLookAtPlayer;

		if(hasSound)
		{
			timeFlapping = 0f;
		}
		
		if(timeFlapping <= 0f)
		{
			timeFlapping = 0f;
			tired = false;
		}

		if(!tired)
		if(navHeight > transform.position.y + .1f
		|| Mathf.Abs(targetSpeed - actualSpeed) > .1f
		)
			lazyTooLow = true;
		
		animRate = hasSound ? 1.25f : 1f;
		
		if(hasSound || transform.position.y < 0.9)
		{
			lazyTooLow = true;
		}

		if(lazyTooLow)
		{
			crossFade = 0.15f;
			currentAnim = "fly";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "walk";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "walk1";

			timeFlapping += Time.deltaTime;
			if(timeFlapping > 4f)
				tired = true;
		}
		else
		{
			crossFade = 0.2f;
			currentAnim = "fly";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "run";
			if(null == anim.GetClip(currentAnim))
				currentAnim = "run1";

			if(timeFlapping > 0)
				timeFlapping-= Time.deltaTime;
		}
		
		return crossFade;
	}//Bird_CheckToFlapWings()
	
	/// <summary>
	/// Plays an existing clip on layer 1 in blend mode from the start, at animRate during attacks,
	/// and returns its name; an empty string means no such clip.
	/// </summary>
	public string PlayOverlay(string overlayName, bool showMissing)
	{
		if(float.IsNaN(animRate) || float.IsInfinity(animRate))
		{
			Debug.LogError(name+" animRate is infinity or nan");
			animRate = 1f;
		}

		foreach(AnimationState as1 in anim)
		{
			if(as1.name == overlayName)
			{
				anim[overlayName].layer = 1; // needs higher layer value then main state
				anim[overlayName].blendMode = AnimationBlendMode.Blend; // blend higher layer if gets priority
				anim[overlayName].weight = 0f;
				if(state == animalStates.attackLoop || state == animalStates.attack)
				{
					as1.speed = animRate;
				}
		
				anim.Rewind(overlayName);
				anim.Stop(overlayName);
				anim.Play(overlayName);

				return overlayName;
			}

		}
		if(showMissing)
		{
			Debug.LogWarning(name+" MISSING OVERLAY  : "+overlayName);
		}
		return string.Empty;
	}//PlayOverlay()

	public void doWoundDecal(int hitLocation)
	{
	}//DoWoundDecal()
	
	/// <summary>
	/// The right paw hits unless the player leans with dodgeRight off.
	/// </summary>
	public void HitPlayerRightPaw()
	{
		if(!HuntCamera.m.leaning || HuntCamera.m.dodgeRight)
		{
			Debug.Log(name+" did MELEE hit on player RightPaw");
			HuntController.m.damagePlayer(statDamage);
			doWoundDecal(2);
		}
		else
		{
			Debug.Log(" player dodged melee attack from :"+name);
		}
	}//HitPlayerRightPaw()
	
	/// <summary>
	/// The left paw hits unless the player leans with dodgeRight on.
	/// </summary>
	public void HitPlayerLeftPaw()
	{
		if(!HuntCamera.m.leaning || !HuntCamera.m.dodgeRight)
		{
			Debug.Log(name+" did MELEE hit on player LeftPaw");
			HuntController.m.damagePlayer(statDamage);
			doWoundDecal(0);
		}
		else
		{
			Debug.Log(" player dodged melee attack from :"+name);
		}
	}//HitPlayerLeftPaw()
	
	/// <summary>
	/// Hits both sides unless the player is blocking; a block plays the weapon's block impact.
	/// </summary>
	public void HitPlayerBlockable()
	{
		if(!HuntCamera.m.blocking)
		{
			Debug.Log(name+" did MELEE hit on player Blockable");
			HuntController.m.damagePlayer(statDamage);
			doWoundDecal(2);
			doWoundDecal(0);
		}
		else
		{
			Debug.Log(" player blocked melee attack from :"+name);
			HuntController.m.currentWeapon.changeState(projectileWeapon.weaponStates.block_impact);
		}
	}//HitPlayerBlockable()
	
	/// <summary>
	/// Direction the right claw moved since last frame in the x/y plane, with depth pinned; zero
	/// when no trail is active.
	/// </summary>
	public Vector3 getRightHandScreenMove()
	{
		if(trailRight != null)
		{
			return (currRight - lastRight).normalized;
		}
		return Vector3.zero;
	}
	public Vector3 getLeftHandScreenMove()
	{
		if(trailLeft != null)
		{
			return (currLeft - lastLeft).normalized;
		}
		return Vector3.zero;
	}
	/// <summary>
	/// Shifts current claw positions to last and samples new ones each ready frame, pinning z to
	/// 15.
	/// </summary>
	private void updateTrails()
	{
		if(trailRight != null)
		{
			lastRight = currRight;
			currRight = trailRight.transform.position;
			currRight.z = 15.0f;
		}

		if(trailLeft != null)
		{
			lastLeft = currLeft;
			currLeft = trailLeft.transform.position;
			currLeft.z = 15.0f;
		}
	}//updateTrails()
	/// <summary>
	/// Feet[3] serves as the right hand. The trail is parented to it so that it follows the swipe.
	/// </summary>
	public void RightHandTrailOn()
	{
		if(Feet[3]!=null)
		{
			Transform hand = Feet[3];
			trailRight = (GameObject)Instantiate(HuntController.m.VFXclawSwipeTrail,hand.position,Quaternion.identity);
			trailRight.transform.parent = hand;
		}
		else
		{
			Debug.Log("RightHandTrailOn()  missing hand Transform");
		}
	}//RightHandTrailOn()

	/// <summary>
	/// Detaches the trail and drops the reference; the trail object itself stays where it is.
	/// </summary>
	public void RightHandTrailOFF()
	{
		if(trailRight != null)
		{
			trailRight.transform.parent = null;
			trailRight = null;
		}
	}//RightHandTrailOFF()
	public void LeftHandTrailOn()
	{
		if(Feet[2]!=null)
		{
			Transform hand = Feet[2];
			trailLeft = (GameObject)Instantiate(HuntController.m.VFXclawSwipeTrail,hand.position,Quaternion.identity);
			trailLeft.transform.parent = hand;
		}
		else
		{
			Debug.Log("LeftHandTrailOn()  missing hand Transform");
		}
	}//LeftHandTrailOn()

	public void LeftHandTrailOFF()
	{
		if(trailLeft != null)
		{
			trailLeft.transform.parent = null;
			trailLeft = null;
		}
	}//LeftHandTrailOFF()
	
	bool isDestroying;//flag

	/// <summary>
	/// Starts the removal only once, however often it is called.
	/// </summary>
	public void MoveOffScreenAndDestroy()
	{
		if (isDestroying == false)
		{
			isDestroying = true;
			StartCoroutine(CO_MoveOffScreenAndDestroy());
		}
	}//MoveOffScreenAndDestroy()

	/// <summary>
	/// Waits 1 s not counting slow motion, removes shadows, sinks the body 1 unit over 5 s (0.2 per
	/// second) and then destroys it.
	/// </summary>
	IEnumerator CO_MoveOffScreenAndDestroy()
	{
		AnimationState aState = anim[currentAnim];

		float timer = 1f;
		while(HuntController.m.sloMo || (timer -= Time.deltaTime) > 0f)
		{
			yield return null;
		}
		
		DestroyShadows();
		
		float distance =  1f;
		float timeInSeconds = 5f;

		float speed = distance / timeInSeconds;

		while ((timeInSeconds -= Time.deltaTime) > 0f)
		{
			transform.Translate(Vector3.down * speed * Time.deltaTime);
			
			yield return null;
		}
		DestroySelf();
	}//CO_MoveOffScreenAndDestroy()

	public void DestroyShadows()
	{
		if(blobs == null)
			blobs = GetComponentInChildren<shadowBlobs>();
		
		if(blobs)
		{
			//kill shadows
			if(blobs.shadows!=null && blobs.shadows.Length > 0)
			foreach(GameObject shadow in blobs.shadows)
			{
				if(shadow)
				{
					Destroy(shadow);
				}
			}
			
			Destroy(blobs);
		}
	}//DestroyShadows()

	/// <summary>
	/// Removes the animal from the controller's list first, then destroys its shadows, its
	/// navigator and its own object.
	/// </summary>
	public void DestroySelf()
	{
		HuntController.m.allAnimals.Remove(this);
		DestroyShadows();
		Destroy(navigator);
		Destroy(gameObject);
	}//DestroySelf()
}//class AnimalAi
