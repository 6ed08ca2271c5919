using UnityEngine;

/// <summary>
/// One fired shot. processBullet runs in two modes: a dry test from the muzzle (testCrit) that
/// predicts an organ hit, and the live per-frame move that applies damage, effects and sticking.
/// </summary>
public class Projectile : MonoBehaviour
{   
	//We set these vars from our weapon script when we fire a new bullet
	projectileWeapon weapon;
	[HideInInspector]
	public Vector3 move;
	private Vector3 startPos;
	private Vector3 lastPos;
	private Vector3 newPos;
	[HideInInspector]
	public float bulletTravelTime;
	[HideInInspector]
	public float bulletTravelDist;
	[HideInInspector]
	public float rangeToImpact = 10000f;
	float sloMoTime = 2.5f;
	[HideInInspector]
	public AnimalAi targetAnimal;
	float bulletRadius = 0.1f;
	[HideInInspector]
	public Vector3 targetImpactPos;
	[HideInInspector]
	public bool tooClose;
	bool destroyMe;
	private float CurSpinRot; //Adds a bit of spiral so the bullet looks cooler
	private float bulletSpeed;
	[HideInInspector]
	public float distanceMoved;
	bool willCrit = false;
	bool willCritHeart;
	bool willCritLung;
	bool willCritHead;
	bool doneCritDamage;
	float damagePreCalc;
	GameObject critObj;
	public Transform critTargetNode;
	float destroyTime;
	bool hitSkin =  false;
	bool inside = false;
	float insideDist = 0f;
	bool stuckIn = false;
	bool alwaysCrit = true;
	GameObject insideColliderObj;
	bool tumbleMe;
	GameObject trl1;
	GameObject trl2;
	[HideInInspector]
	public  bool arrow = false;
	float sloMoSpeed = 250f;  // 250
	float speedMul = 1f;
	bool hitCrit;
	public Transform tipNode;
	bool straight = false;
	public bool HitDuck;
	
	/// <summary>
	/// Counts frames since spawn. The renderer is switched on at count 1, so the bullet is never
	/// drawn on the frame it spawns.
	/// </summary>
	private int bulletFrameCount;  //frame 0 we dont show bullet to prevent the center starburst when first firing
	
	void Start ()
	{
		//Hide bullet at first frame
		renderer.enabled = false;
		if (DuckFX.m.iceActive())
		{
			// With the ice effect active the shotgun spherecast uses a wider radius, so pellets
			// hit more easily.
			bulletRadius = 0.3f;
		}
	}
	
	/// <summary>
	/// Resets the per-shot state and attaches two trails, one slightly behind the bullet and one
	/// slightly ahead. setupProjectile always returns false.
	/// </summary>
	public bool setupProjectile (Vector3 start, Vector3 mve, projectileWeapon wep, bool forceKillCam, bool isArrow, bool straightShot)
	{
		weapon = wep;
		move = mve;
		lastPos = start;
		startPos = start;
		bulletSpeed = mve.magnitude;
		willCrit = false;
		critObj = null;
		speedMul = 1f;
		straight = straightShot;
		alwaysCrit = forceKillCam;
		arrow = isArrow;
		bool isxray =  false;
		
		move = mve;
		lastPos = start;
		startPos = start;
		bulletSpeed = mve.magnitude;
		speedMul = 1f;
		//Add our bullet particle trail
		transform.up = mve.normalized;
		
		Vector3 delta = mve.normalized * -0.01f;
		trl1 = (GameObject)Instantiate(HuntController.m.VFXbulletTrail,transform.position + delta , Quaternion.identity);
		trl1.transform.parent = transform;
		
		delta = mve.normalized * 0.02f;
		trl2 = (GameObject)Instantiate(HuntController.m.VFXbulletTrailFat,transform.position + delta , Quaternion.identity);
		trl2.transform.parent = transform;
		
		// willCrit was cleared a few lines above, so this range update does not run here.
		// rangeToImpact is kept current by the homing step instead.
		if ( willCrit && critTargetNode != null)
		{
			rangeToImpact = (critTargetNode.position - transform.position).magnitude;
		}
		return isxray;
	}
	
	
	
	//For SlowMo, make sure we hit first enemy we are aiming at BEFORE we actually shoot and slowmo the bullet
	public bool preCheckForCritHit ()
	{
		Debug.Log("Enter preCheckForCritHit() ");
		willCrit = false;
		bool willDie = false;
		
		Debug.Log("start processBullet()");
		willCrit = processBullet(true);
		Debug.Log("end processBullet()");
		//reset these vars so our test cast dosnt erase our indicator on the enemy during slomo
		
		if (willCrit && targetAnimal != null && targetAnimal.health <= 0)
		{
			willCrit = false;
			Debug.Log("willCrit=false 1");
		}
		else if (willCrit && critTargetNode != null)
		{
			float distMoved = (critTargetNode.position - startPos).magnitude;
			float dmg = calcHitDamage(distMoved, critTargetNode.parent.tag);
			// Keep the highest predicted damage. The live hit will never deal less than this
			// value.
			if (dmg > damagePreCalc)
			{
				damagePreCalc = dmg;
			}
			if (dmg >= targetAnimal.statHealth ) 
			{
				willDie = true;
			}
			
			
			float tdist = (critTargetNode.position - Camera.mainCamera.transform.position).magnitude;
			// An organ within 8 units of the camera is flagged tooClose so the caller can skip the
			// kill cam. willCrit itself is left unchanged.
			if ( tdist < 8f )
			{
				tooClose = true;
				Debug.Log("willCrit=false 2, killrange=" + tdist);
			}
			
		}
		
		Debug.Log("Results preCheckForCritHit()  willCrit=" + willCrit + "     will die = " + willDie + "      too close=" + tooClose);
		
		transform.position = startPos;
		hitSkin = false;
		destroyMe = false;
		distanceMoved = 0;
		
		// Returns true only when the shot is predicted both to reach an organ and to kill.
		if (willCrit && willDie)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	void doBulletUpdate()
	{
		if(bulletFrameCount == 1)
			renderer.enabled = true;
		bulletFrameCount++;
		processBullet(false);
		if (inside && !stuckIn)
		{
			checkExitWound();
		}
		
		if(destroyMe)
			DestroyBullet();
	}
	void Update ()
	{
		doBulletUpdate();
	}
	
	void addBloodImpact (GameObject fxPrefab, RaycastHit hit, Vector3 moving, float extraPullBack, bool fixedFacing )
	{
		// adjustedPos is computed but never used. The effect spawns at hit.point.
		Vector3 adjustedPos = hit.point  - (moving.normalized * (0.03f + extraPullBack));
		
		GameObject extraFX = (GameObject)Instantiate(fxPrefab, hit.point, Quaternion.identity);
		GameObject hitObj = hit.collider.gameObject;
		
		if (extraFX != null)
		{
			extraFX.transform.forward = -moving.normalized;
			
			FollowFace ff = extraFX.AddComponent<FollowFace>();
			extraFX.transform.parent = hitObj.transform;
			ff.facingForward = -moving.normalized;
			ff.doFace = fixedFacing;
		}
	} 
	void checkExitWound()
	{
	}
	
	/// <summary>
	/// Parents the projectile to stickTo, falling back to the last flesh collider entered. If there
	/// is no object to stick to, the projectile is queued for destruction instead. In slow motion a
	/// stuck projectile stays until sloMoTime runs out.
	/// </summary>
	void stickIn (GameObject stickTo, float pushIn, bool checkCritErr)
	{	
		if (stickTo == null)
		{
			stickTo = insideColliderObj;
		}
		
		if ( stickTo != null)
		{
			speedMul = 0f;
			if ( pushIn > 0 )
			{
				transform.Translate(move.normalized * pushIn);
			}
			
			transform.parent = stickTo.transform;
			tumbleMe = false;
			stuckIn = true;
			
			if (HuntController.m.sloMo && destroyTime <= 0)
			{
				destroyTime = sloMoTime;
			}
		}
		else
		{
			destroyMe = true;
		}
		Debug.Log("stickIn()");
		if (checkCritErr)
		{
			checkCritError(getAnimal(insideColliderObj));
		}
	}
	
	/// <summary>
	/// Used when a predicted crit never reached its organ. Applies the precomputed damage once at
	/// the organ's position, with the target chosen as head, then heart, then lung. doneCritDamage
	/// stops it being applied twice.
	/// </summary>
	void checkCritError(AnimalAi ai)
	{
		if (ai == null && insideColliderObj != null)
		{
			ai = getAnimal(insideColliderObj);
		}
		if (ai == null)
		{
			Debug.LogWarning (" WARNING, checkCritError(animal is null)");
			return;
		}
		if (willCrit && !doneCritDamage)
		{
			Debug.LogWarning (" WARNING, checkCritError() projectile missed CRIT ORGAN, Applying damage anyway !!");
			Vector3 targPos = ai.transform.position;
			float dmg = damagePreCalc;
			
			
			AnimalHitLocations type = AnimalHitLocations.lungs;
			if (ai.transLung != null)
			{ 
				targPos = ai.transLung.position;
			}
			if (willCritHead)
			{
				type = AnimalHitLocations.body;
				if (ai.transBrain != null)
				{ 
					targPos = ai.transBrain.position;
				}
			}
			else if (willCritHeart)
			{
				type = AnimalHitLocations.heart;
				if (ai.transHeart != null)
				{ 
					targPos = ai.transHeart.position;
				}
			}
			
			if (ai.angry)
			{
				dmg *= 0.5f;
			}
			bool killed = ai.OnGotShot(dmg,targPos,move,willCrit, willCritHead, type);
			doneCritDamage = true;
		}
			
	}
	
	AnimalAi getAnimal (GameObject hitObj)
	{
		if (hitObj == null)
		{
			Debug.Log("Projectile, getAnimal(), hitObj = null");
			return null;
		}
		
		AnimalAi ai = hitObj.GetComponent<AnimalAi>();
		
		Transform par = hitObj.transform.parent;
		// The AnimalAi may sit on any ancestor of the hit collider, so walk up the hierarchy until
		// one is found.
		while (ai == null && par != null)
		{
			ai = par.GetComponent<AnimalAi>();
			par = par.parent;
		}
		return ai;
	}
	
	/// <summary>
	/// Full damage up to effective range, then a linear falloff down to the minimum damage at max
	/// range. Example: with effective range 50, max range 150, damage 100 and minimum 20, a hit at
	/// 100 gives ratio 0.5 and damage 60, before hide and crit adjustments.
	/// </summary>
	float calcHitDamage (float distMoved, string hitObjTag)
	{
		if (targetAnimal == null)
		{
			Debug.LogError("calcHitDamage() called with targetAnimal==null");
			return 0;
		}
		hitObjTag = hitObjTag.ToLower();
		float dmgToBeDone = weapon.statDamage;
		if (distMoved >= weapon.statMaxRange)
		{
			dmgToBeDone = weapon.statMinimumDamage;
		}
		else if (distMoved > weapon.statEffectiveRange)
		{
			//calculate damage dropoff
			//range = max - effective    = total range for this tool
			//distDiff = distTravelled - effectiveRange   =  amount of damage to remove
			//dmgRatio = distDiff/range  = where in our tool range we are at (a ratio).  eg if distdiff == total range, damage will be min!
			
			float distDiff = distMoved - weapon.statEffectiveRange;
			float dmgRatio = distDiff / (weapon.statMaxRange - weapon.statEffectiveRange);
			dmgToBeDone = Mathf.Lerp(dmgToBeDone,weapon.statMinimumDamage,dmgRatio);
			
		}
		
		//animals bonus Damage 
		if (weapon.weaponData.bonusDmgToAnimals.Contains(targetAnimal.myData) && weapon.weaponData.dmg_animalBonusMultiplier > 1f)
		{
			dmgToBeDone *= weapon.weaponData.dmg_animalBonusMultiplier;
		}
		// Hide toughness is subtracted before anything else can zero the damage. The shotgun split
		// by 8 spreads one shot's damage across its pellets.
		dmgToBeDone -= targetAnimal.statHideToughness; 
		if (dmgToBeDone < 0)
		{
			dmgToBeDone = 0; 
		}
		
		if (weapon.statType == WeaponType.Shotgun)
		{
			dmgToBeDone /= 8f;
		}
		else
		{
			//if not shotgun, check if penetration allows us to do damage..  e.g skin type
			if (weapon.statPenetration < targetAnimal.statHideToughness)
			{
				dmgToBeDone = 0;
			}
		}
		// Damage below roughly one point is treated as no damage.
		if (dmgToBeDone < 0.99f)
		{
			dmgToBeDone = 0f;
		}
		
		float critMul = weapon.statCritMultiplier * targetAnimal.statCritMultiplier;
		if (critMul <= 0)
		{
			Debug.LogWarning("calcHitDamage() weapon or animal crit tool data error 0 or null. critMul=" + critMul);
			critMul = 1f;
		}
		string critStr = "No Crit";
		
		bool canDoCrit = false;
		// Crits need some penetration, at least equal to hide toughness, and damage that has not
		// fallen below the weapon's minimum.
		if (weapon.statPenetration > 0.1f && weapon.statPenetration >= targetAnimal.statHideToughness )
		{
			canDoCrit = true;
		}
		if ( canDoCrit && dmgToBeDone >= weapon.statMinimumDamage ) 
		{			
			if (hitObjTag.Contains("brain"))
			{
				dmgToBeDone *= critMul;
				critStr = " head-shot";
			}
			else if (hitObjTag.Contains("heart"))
			{
				dmgToBeDone *= critMul;
				critStr = " heart-shot";
			}
			else if (hitObjTag.Contains("lung"))
			{
				dmgToBeDone *= 1.33f;
				critStr = " lung-shot";
			}
		}
		
		// critStr is never empty, so the double-damage boost applies to every hit, not just crits.
		if (critStr != string.Empty && HuntController.m.DoubleDamageBoostOn)
		{
			dmgToBeDone *= 2f;
		}
		
		if (!HuntController.m.miniGame && PlayerData.m.currentMission.eliteFlag)
		{
			dmgToBeDone *= 0.5f;
		}
		return dmgToBeDone;
	}
	public void setHomingTarget (Transform tran, bool forceCritCheat)
	{
		critTargetNode = tran;
		
		Debug.LogWarning("!!!!!!!!!!!  WILLCRIT, setHomingTarget() NODE = " + critTargetNode.name);
		
		if (forceCritCheat)
		{
			critObj = tran.gameObject;
			willCrit = true;
			if (!HuntController.m.sloMo)
			{
				HuntController.m.StartSloMo(this);
			}
		}
	}
	
	/// <summary>
	/// In slow motion, jumps the bullet to targetRange short of the homing node along the current
	/// line. The skipped distance is added to distanceMoved so the damage range stays correct.
	/// </summary>
	public void skipToTarget( float targetRange)
	{
		Debug.Log(" ======   skipToTarget()  ======");
		if (!HuntController.m.sloMo)
		{
			return;
		}
		if (critTargetNode == null)
		{
			return;
		}
		
		Vector3 target = critTargetNode.position;
		Vector3 deltaToAimNode =  target - transform.position;
		float rangeToAim = deltaToAimNode.magnitude;
		deltaToAimNode.Normalize();
		
		Vector3 newPos = critTargetNode.position - (deltaToAimNode.normalized * targetRange);
		
		//move towards target
		deltaToAimNode =  newPos - transform.position;
		float distSkipped = deltaToAimNode.magnitude;
		
		transform.position = newPos;
		distanceMoved += distSkipped;
		Debug.Log(" ======   skipped " + distSkipped + " meters forwards.  =======");
		
		//recalc movespeed after skip
		HuntController.m.setSloMoSpeed();
	}
	
	
	bool checkRearCollider(GameObject hitObj)
	{
		AnimalAi ai = getAnimal(hitObj);
		
		if (ai != null && hitObj == ai.rearCollider && ai.rearCollider != null)
		{
			Debug.LogWarning("checkRearCollider = TRUE, hitObj=" + hitObj.name); 
			return true;
		}
		Debug.LogWarning("checkRearCollider = FALSE, hitObj=" + hitObj.name);
		return false;
	}
	
	public bool processBullet( bool testCrit)
	{	
		// The destroyTime countdown runs on the real, unscaled delta so the slow-motion pause
		// lasts in wall time. A stuck bullet removes only this component, leaving the visual
		// attached to the animal.
		if (!testCrit)
		{
			if (destroyTime > 0)
			{
				destroyTime -= HuntController.m.sloMoRealDelta;
				if (destroyTime <= 0)
				{
					if (stuckIn)
					{
						checkSloMo();
						Destroy(this);
						return false;
					
					}
					else
					{
						destroyMe = true;
					}
				}
			}
		}
		
		if(stuckIn) //since we are now stuck to the animal
		{
			return false;
		}
		
		//if sloMo,modify our angle towards our target.. I dont want to draw a target line for the player so..
		//we'll just use our crit indicator or lock the head/organ targeting for our guide to hitting the enemy
		if (HuntController.m.sloMo && !hitCrit && !tumbleMe && critTargetNode != null)
		{
			Vector3 target = critTargetNode.position;
			Vector3 deltaToAimNode =  target - transform.position;
			float rangeToAim = deltaToAimNode.magnitude;
			deltaToAimNode.Normalize();
			rangeToImpact = rangeToAim;
			
			float speed = move.magnitude;
			Vector3 deltaMove = move.normalized * sloMoSpeed * HuntController.m.myTimeDelta;
			
			if (rangeToAim > deltaMove.magnitude)
			{
				//go towards target without slerping
				float d = Vector3.Dot ( move.normalized, deltaToAimNode);
				if (d > 0.98480f) //10 degrees
				{
					move = speed * deltaToAimNode;
				}
				else
				{
					move = speed * deltaToAimNode;
					Debug.LogWarning("homing has a problem... needs to turn more than 10 degrees to face target, ignoring");
				}
			}
			else
			{
				HuntController.m.setSloMoSpeed();
				if (speed > 0) {
					move = speed * deltaToAimNode;
				}
				//we're about to hit the target, so make sure we're pointed straight at it!
				//.. this fixes problems with slomo and shotgun
				Debug.LogWarning("about to hit target, turning off critTargetNode, dist =" + deltaMove.magnitude);
				critTargetNode = null;
			}
			
		}
		
		// Outside slow motion the speed is effectively instant, so a single raycast reaches
		// anything ahead. The dry test always uses this speed.
		float mSpeed = 1000000f;
		if (HuntController.m.sloMo)
		{
			mSpeed = sloMoSpeed;
		}
		if (testCrit)
		{
			//quick test settings here
			mSpeed = 1000000f;
		}
		
		// Arrows cast from the tip node, because that is the part the player sees hit.
		if (tipNode != null)
		{
			//for arrow movement, we want our tip node from our linerenderer to do all collisions
			//since that's what the user will see
			lastPos = tipNode.position;
		}
		else
		{
			//if we're not an arrow, use our bullet collider
			//for the start of our move
			lastPos = transform.position;
		}
		
		Vector3 deltaPos = (move.normalized * mSpeed * HuntController.m.myTimeDelta); 
		newPos =  lastPos + deltaPos;
		
		if (!testCrit)
		{
			float rt = HuntController.m.sloMoRealDelta;
			if (tumbleMe)
			{	
				move.y -= 9.8f * HuntController.m.myTimeDelta * 0.15f;
				transform.Translate((speedMul * move.normalized ) * mSpeed * HuntController.m.myTimeDelta, Space.World);
			}
			else
			{
				transform.up = move.normalized;
				transform.Translate((speedMul * move.normalized ) * mSpeed * HuntController.m.myTimeDelta, Space.World);
			}
			
			if (tumbleMe)
			{
				transform.Rotate(rt * 97f, rt * 186f, rt * 144f);
			}
			else
			{
				CurSpinRot += -Time.deltaTime * 140; // spin the bullet towards our forward direction as we move..
				transform.RotateAround(move.normalized,CurSpinRot);
			}
			distanceMoved += mSpeed * Time.deltaTime;
		}
		
		RaycastHit hit;
		// Start from all layers and remove the non-blocking ones. Each removal assumes the layer
		// is not already cleared, because subtracting an absent bit would corrupt the mask.
		int mask = -1 ;
		mask -= 1 << LayerMask.NameToLayer("Non Projectile Blocking"); //this should make the animals line of sight collider pass through our bullet...
		mask -= 1 << LayerMask.NameToLayer("TouchScroll");
		mask -= 1 << LayerMask.NameToLayer("leaves");
		mask -= 1 << LayerMask.NameToLayer("GUI");
		// After entering skin, or during the test, the skin layer is skipped so the cast reaches
		// the organs inside. alwaysCrit narrows the cast to just the skin and critical layers.
		if (hitSkin || testCrit)
		{
			mask -= 1 <<  LayerMask.NameToLayer("animal");
			if (alwaysCrit)
			{
				mask = (1 << LayerMask.NameToLayer("animal") | 1 << LayerMask.NameToLayer("critical"));
			}
		}
		
		bool hitSomething = false;
		bool foundBigAss = false;
		
		Vector3 rayDeltaPos = lastPos + deltaPos;
		
		// A shotgun takes a flesh hit from the wide spherecast. For other surfaces it recasts a
		// thin ray so scenery is hit from the pellet's center.
		if (weapon.statType == WeaponType.Shotgun && Physics.SphereCast (lastPos, bulletRadius, deltaPos.normalized, out hit, deltaPos.magnitude, mask))
		{
			//use the first item hit by the spherecast.
			//if it's flesh, then use this spherecast instead
			//otherwise, use a raycast to get the closest item from the center of the pellet holes
			FX.surfaces surface = FX.m.getSurfaceFromTag(hit.collider.gameObject.tag);
			
			if (surface == FX.surfaces.flesh)
			{
				HitDuck = true;
				hitSomething = true;
			}
			else
			{ 
				//use raycast instead of spherecast for non-flesh surface
				if(Physics.Raycast(lastPos, deltaPos.normalized, out hit, deltaPos.magnitude, mask))
				{
					hitSomething = true;
				}
			}
		}
		else if(Physics.Raycast(lastPos, deltaPos.normalized, out hit, deltaPos.magnitude, mask))
		{
			hitSomething = true;
			
			FX.surfaces surface = FX.m.getSurfaceFromTag(hit.collider.gameObject.tag);
			if (surface == FX.surfaces.flesh)
			{
				HitDuck = true;
			}
			
			if (testCrit && weapon.statType != WeaponType.Shotgun) //not for shotgun lol
			{
				//TEST FOR CRIT, check more accurately!
				//casting a ray again 0.01 into the first one should hit the nearest body part with a crit tag
				Vector3 endpoint = hit.point;
				
				GameObject hitOBB = hit.collider.gameObject;
				string tg = hitOBB.tag;
				Debug.LogWarning("CRIT TESTING...");
				Debug.LogWarning("hitSomething :-" + hitOBB.name + "  tag:" + tg );
				if (tg.ToLower().Contains("heart"))
				{
					willCrit = willCritHeart = true;
				}
				else if (tg.ToLower().Contains("lung"))
				{
					willCrit = willCritLung = true;
					//test again, if there is a heart behind this lung
					RaycastHit hit2;
					// Cast again just past the lung to see whether a heart lies behind it. If so,
					// the shot is upgraded to a heart crit.
					if (Physics.Raycast(hit.point + (deltaPos.normalized * 0.01f), deltaPos.normalized, out hit2, deltaPos.magnitude, mask) && hit2.collider.gameObject.tag.ToLower().Contains("heart" ))
					{
						endpoint = hit2.point;
						willCrit = willCritHeart = true; willCritLung = false;
					}
				}
				
				if (willCrit)
				{
					//check if lung/heart hit is behind a BIG ASS.
					Debug.LogWarning("CRIT = TRUE, so checking for a BIG ASS");
					int mask2 = 1 << LayerMask.NameToLayer("animal");
					RaycastHit hit3;
					if (Physics.Raycast(lastPos, deltaPos.normalized, out hit3, deltaPos.magnitude, mask2))
					{
						GameObject hitObj = hit3.collider.gameObject;
						Debug.LogWarning("Hit Skin, so checkRearCollider()");
						foundBigAss = checkRearCollider(hitObj);
						// If a rear collider or a "block"-tagged skin is nearer than the organ,
						// the predicted crit is cancelled and that skin becomes the hit.
						if (foundBigAss || hitObj.tag.ToLower().Contains("block"))
						{
							float dist1 = (endpoint - startPos).sqrMagnitude;
							float dist2 = (hit3.point - startPos).sqrMagnitude;
							
							if (dist2 < dist1)
							{
								willCrit = willCritHeart = willCritLung = false;
								Debug.LogWarning("POTENTIAL CRIT BLOCKED BY A BIG ASS !");
								hit = hit3; 
							}
						}
						
					}
					
				}
			}
		}
		
		if (hitSomething)
		{
			GameObject hitObj = hit.collider.gameObject;
			
			string tg = hitObj.tag;
			
			FX.surfaces surface = FX.m.getSurfaceFromTag(tg);
			
			if (!testCrit)
			{
				//Destroy Our trail Particles when we hit something
				if (trl1 != null)
				{
					Destroy(trl1);
					trl1 = null;
				}
				if (trl2 != null)
				{
					Destroy(trl2);
					trl2 = null;
				}
				
				HuntController.m.QueueEvent(HuntController.events.sound, hit.point);
				
				
				AudioClip imSound = FX.m.getsoundFXFromSurface(surface, arrow);
				if (imSound != null)
				{
					float vol = Random.Range(0.8f,1.2f);
					if(AUDIO.m.PlaySound (imSound, hit.point, vol,1.2f, false, null, 0x00000031) != null) 
					{
						Debug.Log("play Impact Sound :" + imSound.name);
					}
				}
				
			}
			
			if (surface == FX.surfaces.flesh)
			{	
				if (!willCrit)
				{
					distanceMoved = (hit.point - startPos).magnitude;
					bulletTravelDist = distanceMoved; 
					bulletTravelTime = (bulletTravelDist / sloMoSpeed);
				}
				AnimalAi ai = getAnimal(hitObj);
				targetAnimal = ai;
				
				float dmg = calcHitDamage (distanceMoved, hitObj.tag);
				
				// Damage is raised to at least the precomputed value, so slow-motion steering or
				// extra range cannot reduce a predicted kill.
				if (damagePreCalc > dmg)
				{
					dmg = damagePreCalc;
				}
				else
				{
					damagePreCalc = dmg;
				}
				
				if (!HuntController.m.sloMo)
				{
					targetImpactPos = hit.point;
				}
				bool killed = false;
				if (ai != null)
				{
					if (!testCrit)
					{
						AnimalHitLocations loc = AnimalHitLocations.body;
						float damageMul = 1f;
						bool doCrit = false;
						bool crHead = false;
						// Once crit damage has been dealt, later contacts by the same bullet deal
						// nothing.
						if (doneCritDamage)
						{
							damageMul = 0f;
						}
						if (HuntController.m.sloMo)
						{
							if (checkRearCollider(hitObj) && hitObj.tag.ToLower().Contains("flesh"))
							{
								willCrit = false;
								doCrit = false;
								foundBigAss = true;
								Debug.Log("SLOMO HIT BIG ASS, BLOCKING Projectile !");
							}
							else if (hitObj.tag.ToLower().Contains("brain") )
							{
								Debug.Log("crit head");
								willCrit = willCritHead = true;
								doCrit = true;
								crHead = true;
							}
							else if (hitObj.tag.ToLower().Contains("heart"))
							{
								Debug.Log("crit HEART");
								willCrit = willCritHeart = true;
								doCrit = true;
								loc = AnimalHitLocations.heart;	
							}
							else if (hitObj.tag.ToLower().Contains("lung"))
							{
								if (!willCritHeart)
								{
									Debug.Log("crit LUNG, (lung crit is 50% less than heart/brain crit.  e.g. 2x crit, will be 1.5");
									willCrit = willCritLung = true;
									doCrit = true;
									loc = AnimalHitLocations.lungs;	
								}
								else
								{
									Debug.Log("hit LUNG, damage=0 for now, but will hit HEART shortly!");
									damageMul = 0f;
								}
							}
							else if (willCrit)
							{
								//process anyway, for now...
								Debug.Log("bullet will CRIT organ shortly, but hit skin for now with 0 damage");
								damageMul = 0f;
							}
						}
						
						
						if (!doneCritDamage)
						{
							if ( willCrit && !HuntController.m.sloMo)
							{
								Debug.Log("non sloMo Crit, applying damage :" + dmg);
								//for non kill cam types of games
								if (willCritHeart)
								{
									willCrit = true;
									doCrit = true;
									loc = AnimalHitLocations.heart;
									damageMul = 1f;
								}
								else if (willCritLung)
								{
									willCrit = true;
									doCrit = true;
									loc = AnimalHitLocations.lungs;
									damageMul = 1f;
								}
								else //no head damage for these games
								{
									willCrit = true;
									doCrit = true;
									loc = AnimalHitLocations.body;
									damageMul = 1f;
								}
							}
						}
						
						
						if (doCrit)
						{
							Debug.Log("damage=" + dmg + "   damageMul=" + damageMul + "   weapon.statCritMultiplier=" + weapon.statCritMultiplier + "    targetAnimal.statCritMultiplier=" + targetAnimal.statCritMultiplier);
						}
						
						if (!doneCritDamage && doCrit)
						{
							doneCritDamage = true;
						}
						
						//reduce damage against attacking animals when not critting
						if (ai.angry && !willCrit)
						{
							if (ai.state == AnimalAi.animalStates.attack ||  ai.state == AnimalAi.animalStates.attackLoop)
							{
								dmg *= 0.5f;
							}
						}
						
						if (dmg * damageMul > 0)
						{
							killed = ai.OnGotShot(dmg * damageMul, hit.point, move, willCrit, crHead, loc);					
						}
						
					}
				}
				else
				{
					Debug.LogWarning("couldnt find AnimalAi component on flesh that we shot !!!!!!!!!!!!");
				}
				
				
				if (dmg <= 1) { surface = FX.surfaces.generic;  tg = "flesh"; willCrit = false;}
				// A flesh hit with no animal component is treated as a non-flying target.
				if (ai != null && ai.canFly)
				{
					surface = FX.surfaces.bird;
				}
				
				if (!testCrit)
				{
					bool smallGun = arrow;
					if (dmg <= 20f){ smallGun = true; }
					//Instantiate our surface impact
					GameObject fx = FX.m.getImpactFXFromSurface(surface, smallGun);
					float distExtra = 0f;
					
					addBloodImpact(fx,hit,move, distExtra, false);					
				}
				
				if (tg == "flesh")
				{
					hitSkin = true;
					inside = true;
					insideDist = 0;
					
					if (!testCrit)
					{
						insideColliderObj = hitObj;
					}
					
					// On kill-cam shots the first skin contact returns true at once. During the
					// test it also creates a homing point parented to the animal, so the point
					// moves with it.
					if (alwaysCrit)
					{
						//move animal backwards so it looks like bullet is pushing it
						if (ai != null)
						{
							ai.moveBack(bulletTravelTime);
						}
						critObj = hitObj;
						if (testCrit)
						{
							GameObject critObj1 = new GameObject("hitPos");
							critObj1.transform.position = hit.point;
							critObj1.transform.parent = hitObj.transform;
							critObj1.transform.position = hit.point;
							Debug.Log("always crit");
							setHomingTarget(critObj1.transform, false);
						}
						return willCrit = true;
					}
					else
					{
						if (foundBigAss)
						{
							if (!HuntController.m.sloMo)
							{
								transform.position = hit.point;
							}
							if (!testCrit)
							{
								//die before reaching the big ass lol, push the bullet inside the skin a bit first
								stickIn(hitObj, 0.1f,false);
								return false;
							}
						}
					}
				}
				else if ( tg.Contains("brain") || tg.Contains("heart") || tg.Contains("lung") )
				{
					//hit organ
					willCrit = true;
					
					// An organ hit is only a crit if the weapon penetrates the hide and the damage
					// is above both the weapon minimum and the hide toughness. Otherwise an arrow
					// sticks in and a bullet is destroyed.
					if (ai.statHideToughness > weapon.statPenetration || dmg <= weapon.statMinimumDamage || dmg <= ai.statHideToughness)
					{
						willCrit = false;
						if (!testCrit)
						{
							//destroy bullet/arrow
							if (arrow)
							{
								stickIn(hitObj,0f,true);
								return false;
							}
							destroyMe = true;
							
						}
						return false;
					}
					if (testCrit)
					{
						//dont do a crit sloMo for a brain shot (bullet will fly past brain), and we dont want that to happen (rear collider issue...)
						if (tg.Contains("brain"))
						{
							return false;
						}
						critObj = hitObj;
						GameObject critObj1 = new GameObject("hitPos");
						critObj1.transform.position = hit.point;
						critObj1.transform.parent = hitObj.transform;
						critObj1.transform.position = hit.point;
						setHomingTarget(critObj1.transform, false);
						ai.moveBack(bulletTravelTime);
						return true;
					}
					hitCrit = true;
					//wait a moment before doing other stuff for effect
					destroyTime = sloMoTime;
					critObj = hitObj;
					
					return true;
				}
				if (!willCrit)
				{
					if (!testCrit) 
					{	
						destroyMe = true;  
					}
					return false;
				}
			}
			else
			{	
				//play static/terrain-level FX at current position/time
				//Instantiate our surface impact
				if (!testCrit)
				{
					GameObject fx = FX.m.getImpactFXFromSurface(surface, arrow);
					
					if (fx != null)
					{
						Instantiate(fx, hit.point, Quaternion.identity);
					}
				}
				//not an animal or crit blah, so destroy or stickIn
				if (!testCrit)
				{
					// Arrows stick only into generic surfaces. Other surfaces end the projectile,
					// unless a slow-motion timer is still running, in which case it is only
					// hidden.
					if (arrow && surface == FX.surfaces.generic)
					{
						stickIn(hitObj, 0.1f, false);
						return false;
					}
					if (destroyTime > 0)
					{
						renderer.enabled = false;
					}
					else
					{	
						destroyMe = true;
					}
				}
				
				return false;
			}
		}
		
		// Give up after 100 units of travel without a hit.
		if (distanceMoved > 100f)
		{
			if (!testCrit) 
			{	
				destroyMe = true;  
			}
			return false;
		}
		return false;
	}

	void DestroyBullet ()
	{
		checkSloMo();

  		Destroy(gameObject);
	}
	
	/// <summary>
	/// Ends slow motion and turns off the target's x-ray, so neither stays on after this bullet is
	/// gone.
	/// </summary>
	void checkSloMo ()
	{
		if (HuntController.m.sloMo)
		{  
			HuntController.m.StopSloMo();
			if (targetAnimal != null)
			{
				targetAnimal.ActivateXray(false);
			}
		}
	}
}
