/*
 * Shakes a bush at random intervals and turns a tap on the shaking bush into a spawn request.
 * LateUpdate alternates between an idle wait of 5 to 20 seconds and an active phase of up-and-down
 * jitter bursts with rests. A touch that begins on the bush's mesh collider during the active
 * phase marks it spawned, plays a rustle sound and restores its resting position. When a
 * HuntController exists, the bush removes itself if birdVarmintHunt is off or nothing has been
 * queued through addSpawnAnimal.
 */
using UnityEngine;
using System.Collections.Generic;

public class BushShake : MonoBehaviour {

public enum AnimalType { None,Bird,Wolf}
public int MaxAnimals=4;

	[HideInInspector]public int NumberToSpawn=0;
	public bool ShakeOnlyOnce;
	private GameObject BirdPrefab;
	private Animation AnimationComponent;
	private Transform CacheTransform;
	private Transform SpawnTransform;
	private Camera HuntCam;
	
	private Vector3 OriginalBushPos;
	
	/// <summary>
	/// Six direction flips make one burst, after which the bush rests for TimeToPauseBetweenShakes
	/// seconds.
	/// </summary>
	private int NumberOfShakesTillPause=6;
	private int CurNumberOfShakes;
	private bool Active;
	private bool Positive;
	private bool neverAgain;
	
	private bool ActiveButNoShake;
	private bool GotMouseDown;
	private bool MouseDownHit;
	
	
	private float TimeBetweenShakes=.1f;
	/// <summary>
	/// Vertical speed in units per second, so one 0.1 s half-shake moves the bush about 0.08 units.
	/// </summary>
	private float Scalor=.8f;
	private float TimeToPauseBetweenShakes=4;
	private float BushShakeTimer;
	private float TimeTillShake;
	
	
	private float LowRandomActiveTime=5;
	private float HighRandomActiveTime=20;
	
	[HideInInspector] public bool spawned=false;
	

	private bool shakeEnabled = true;
	
	// Use this for initialization
	void Start () {

		CacheTransform=transform;
		AnimationComponent=GetComponent<Animation>();
		SpawnTransform=transform.FindChild("SpawnTransform").transform;
		
		
		
		OriginalBushPos=transform.position;
		
		TimeTillShake=Random.Range(LowRandomActiveTime,HighRandomActiveTime);

		spawned = false;
	
	}

     public bool addSpawnAnimal(GameObject prefab)
     {
        // The count is checked before it is incremented, so with MaxAnimals at 4 calls succeed
        // while the count is 0 to 4.
        if (NumberToSpawn > MaxAnimals)
        {
            return false;
        }

        NumberToSpawn++;
        BirdPrefab = prefab;

        // Clearing spawned lets LateUpdate run again, but neverAgain stays set once a tap has
        // spawned, so no new shaking starts.
        spawned = false;
        return true;
      }
	
	void LateUpdate ()
    {
		if (spawned)
        {
            return;
        }

		if(!shakeEnabled){
			return;
		}
		
		// The whole GameObject is destroyed when birdVarmintHunt is off, while only this component
		// is removed when nothing is queued.
		if(HuntController.m!=null)
        {
			if (!HuntController.m.birdVarmintHunt)
            {
				Destroy(gameObject);
				return;
			}
            if (NumberToSpawn == 0)
            {
                Destroy(this);
                return;
            }
		}
		
		if(Active)
        {
		  if(ActiveButNoShake)
          {
			BushShakeTimer+=Time.deltaTime;
			if(BushShakeTimer>= TimeToPauseBetweenShakes)
            {
				BushShakeTimer=0;
				ActiveButNoShake=false;
				CurNumberOfShakes=0;
				
			}
		   }
		  else
          {
			BushShakeTimer+=Time.deltaTime;
			Vector3 MyPos=CacheTransform.position;
			 
		   if(Positive)
            {
				MyPos=new Vector3(MyPos.x,MyPos.y+(Time.deltaTime*Scalor),MyPos.z);
			}
		   else
           {
				MyPos=new Vector3(MyPos.x,MyPos.y-(Time.deltaTime*Scalor),MyPos.z);
			}
			 
		  // The direction flips every 0.1 s, and any time past that boundary is scaled by Scalor
		  // and applied to x.
		  if( BushShakeTimer>=TimeBetweenShakes )
          {
		    
			float ValueBack=BushShakeTimer-TimeBetweenShakes;
			BushShakeTimer=0;
			 
			if(ValueBack>0)
            {
			   if(Positive)
               {
			      MyPos=new Vector3(MyPos.x-(ValueBack*Scalor),MyPos.y,MyPos.z);
			      }
			    else
                {
				  MyPos=new Vector3(MyPos.x+(ValueBack*Scalor),MyPos.y,MyPos.z);
				}
			}
			   
			
			Positive=!Positive;
			CurNumberOfShakes++;
					
					
			if(CurNumberOfShakes>= NumberOfShakesTillPause)
            {
				ActiveButNoShake=true;
			}
				
		   }
					
				CacheTransform.position=MyPos;
      }
				
				
		// A hit ends the active phase and puts the bush back at its start position, so the jitter
		// leaves no drift.
		if(Active&&RayCastHitUs())
        {
				SpawnAnimals();

				//play bush rustle sound going here
                AudioClip sfx = FX.m.sfx_bushRustle;
                AUDIO.m.PlaySound(sfx, transform.position, Random.Range(.85f, 1f), 1f, false, null, 49);


				Active=false;
				ActiveButNoShake=false;
				CurNumberOfShakes=0;
				CacheTransform.position=OriginalBushPos;
				
		}

    } // if active
    else if (!neverAgain)
    {
				BushShakeTimer+=Time.deltaTime;
				
				if(BushShakeTimer>=TimeTillShake)
                {
					Active=true;
					BushShakeTimer=0;
					
					// Repeating bushes draw a fresh 5–20 s wait, while ShakeOnlyOnce bushes block
					// any further idle timing.
					if(!ShakeOnlyOnce)
                    {
						TimeTillShake=Random.Range(LowRandomActiveTime,HighRandomActiveTime);
					
					}
					else
                    {
						neverAgain=true;
					}
				}
				
	   }
		
	} // LateUpdate()
		
		
	public bool RayCastHitUs()
    {
		
		// Only touches in their Began phase count, with a ray from HuntCamera.m's camera cast
		// against this object's mesh collider up to 45 units. A hit clears the double-tap state
		// and records this object on the cursor.
		if (INPUT.Cursors.Count >0)
        {
			foreach(KeyValuePair<int, Cursor> pair in INPUT.Cursors){
				Cursor cur=pair.Value;
				
				if(cur.touch_phase==TouchPhase.Began){
					
					Vector3 MousePos=cur.current_position;

					
					
					int layerForScrollControl = LayerMask.NameToLayer("TouchScroll");
					
					RaycastHit Hit;
					if(GetComponent<MeshCollider>().Raycast(HuntCamera.m.camera.ScreenPointToRay(MousePos),out Hit,45))
                    {
						
						INPUT.doubleTap = false;
						INPUT.doubleTapTracker.Clear();   // clear our double tap tracker
						pair.Value.touched_object = this.gameObject;
						
						return true;
					}
				}
			}
			
		} // if count >0
		
		return false;
	}
		
/// <summary>
/// Setting spawned stops LateUpdate at its first check, and neverAgain keeps the idle timer from
/// starting another shake.
/// </summary>
void  SpawnAnimals (){
		
	
	spawned = true;
		
	neverAgain=true;


}// SpawnAnimals()
		
		
		
		
 public void SpawnBirds (){

}// SpawnBirds()
		
		
		
		
	
public void SpawnWolves() {

}// SpawnWolves()

}// BushShake
