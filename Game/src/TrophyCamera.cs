/*
 * Flies the scene's CampCamera in to a close-up on a target and back out again. CO_DoCloseUp
 * disables the camera, eases it toward the target until it is within stoppingDist, then hands the
 * target to CampCamera and re-enables it; CO_EndCloseUp does the same toward the stored start
 * position and the pivot. The shared inCloseUp flag lets each coroutine quit when the other flips
 * it. LateUpdate resets the sky dome's rotation every frame.
 */
using UnityEngine;
using System.Collections;

public class TrophyCamera : MonoBehaviour
{	
	private const float closeUpDistance = 1.75f;
	
	public  Transform camPivot;
	public  Transform skyDomeObj;

	private CampCamera campCam;
	private Quaternion skyDomeStartRot;
	private Vector3 sceneCamStartPos;
	private GameObject closeUpTarget; 				//the gameobject that we are closing into
		
	public bool inCloseUp { get; private set; }
	
	public bool running_CO_DoCloseUp = false;
	public bool running_CO_EndCloseUp = false;
	
	public float estTimeForCloseUp = 1.262866f;
	[HideInInspector] public float stoppingDist = closeUpDistance;
	void Start()
	{
		//cache the original sky dome rotation, so it can be reset back per-frame.
		skyDomeStartRot = skyDomeObj.rotation;
		// Start reads skyDomeObj without a null check and needs a CampCamera in the scene.
		campCam = FindObjectOfType(typeof(CampCamera)) as CampCamera;
		sceneCamStartPos = campCam.transform.localPosition;
	}
	
	void LateUpdate()
	{
		if(skyDomeObj != null)
		{
			skyDomeObj.rotation = skyDomeStartRot;
		}
	}
	
	public void DoCloseUp( GameObject target) 
	{
		// Ignored while a close-up is already active.
		if( !inCloseUp ){
			StartCoroutine( CO_DoCloseUp( target, null) );
		}
	}
	
	public void DoCloseUp( GameObject target, AnimalAi animal)
	{
		if (!inCloseUp)
		{
			StartCoroutine(CO_DoCloseUp(target, animal));
		}
	}
	
	IEnumerator CO_DoCloseUp( GameObject target, AnimalAi animal )
	{
		running_CO_DoCloseUp = true;
		
		inCloseUp = true;
		closeUpTarget = target;
		
		float timer = 0;			//how long the transition from scene camera, to close up has been happening
		Vector3 fromPos = campCam.transform.position;
		Vector3 toPos = target.transform.position;
		
		Vector3 fromFwd = campCam.transform.forward;
		Vector3 toFwd = (toPos - fromPos).normalized;
		
		CalculateStoppingDistance( animal );	
		
		// The loop ends as soon as either the camera is within stoppingDist or its forward matches
		// the direction to the target.
		while(Vector3.Distance( campCam.transform.position, toPos ) > stoppingDist && campCam.transform.forward != (toPos- campCam.transform.position).normalized)
		{
			// EndCloseUp clears inCloseUp, so this abandons the approach and leaves the camera to
			// CO_EndCloseUp.
			if( !inCloseUp )
			{
				running_CO_DoCloseUp = false;
				yield break;
			}
			
			// Kept disabled every frame so CampCamera's own movement does not fight the manual
			// motion.
			campCam.enabled = false;
			
			timer += Time.deltaTime;
			
			if(Vector3.Distance( campCam.transform.position, toPos ) > stoppingDist)
			{
				MoveCam( fromPos, toPos, fromFwd, (toPos -campCam.transform.position).normalized, timer );
			}
			else
			{
				Debug.Log("Done moving, just rotating now");
				MoveCam( campCam.transform.position, campCam.transform.position, fromFwd, (toPos -campCam.transform.position).normalized, timer );			
			}
			
			
			yield return null;
		}
		
		closeUpTarget = target;
		
		campCam.SetTarget(closeUpTarget );
		campCam.enabled = true;
		running_CO_DoCloseUp = false;
	}
    /// <summary>
    ///  Calculates the stopping distance based on the camera's field of view and what we will be following (for animals that are larger than others)
    ///  Returns the stopping distance
    /// </summary>
    public float CalculateStoppingDistance(AnimalAi animal)
    {
        stoppingDist = closeUpDistance;
		
		if(animal != null)
		{
			Bounds animalRendBounds = animal.largestRenderer.bounds;
			
			if(animal.myData.animationBundleName.Contains("Moose-Anim"))
			{
				// The Moose animation bundle uses fixed bounds: extents (1.1, 1.569, 0.388) have
				// magnitude about 1.956, so stoppingDist becomes about 2.15.
				animalRendBounds = new Bounds(new Vector3(0f,1f, 0.1f), new Vector3(2.200385f, 3.1389542f, .7760334f));
			}
			// Half the bounds' diagonal plus 10%, so larger animals keep the camera farther away.
			stoppingDist = animalRendBounds.extents.magnitude * 1.10f;
		}
		
		// With the Moose value of 2.15 this limit is clamped to 2.
		campCam.sideDistanceLimit = Mathf.Clamp(stoppingDist, .1f, 2f);
        return stoppingDist;
    }

	public void EndCloseUp()
	{
		if( inCloseUp ){
			StartCoroutine( CO_EndCloseUp() );
		}
	}
	
	IEnumerator CO_EndCloseUp()
	{
		running_CO_EndCloseUp = true;
		
		// Clearing the flag first also stops a CO_DoCloseUp that is still running.
		inCloseUp = false;
		
		if(closeUpTarget != null && closeUpTarget.name == "CloseUpTarget")
		{
			// Only a target with exactly this name is destroyed; any other target stays in the
			// scene.
			Destroy(closeUpTarget);
		}
		
		float timer = 0;			//how long the transition from scene camera, to close up has been happening
		Vector3 fromPos = campCam.transform.position;
		Vector3 toPos = sceneCamStartPos;
		
		Vector3 fromFwd = campCam.transform.forward;
		Vector3 toFwd = (camPivot.transform.position - toPos).normalized;
		
		while(Vector3.Distance( campCam.transform.position, toPos ) > .04)
		{			
			// A new DoCloseUp sets inCloseUp again, which cancels this return.
			if( inCloseUp )
			{
				running_CO_EndCloseUp = false;
				yield break;
			}
			
			campCam.enabled = false;
			
			timer += Time.deltaTime;
			
			MoveCam( fromPos, toPos, fromFwd, toFwd, timer );
			
			yield return null;
		}
		
		campCam.SetTarget( camPivot.gameObject );
		campCam.enabled = true;
		running_CO_EndCloseUp = false;
	}
	
	void MoveCam( Vector3 fromPos, Vector3 toPos, Vector3 fromFwd, Vector3 toFwd, float t )
	{
		// Using Time.deltaTime as the blend moves a fraction of the remaining gap each frame,
		// about 1/60 at 60 fps, so the approach slows as it nears the target.
		campCam.transform.position = Vector3.Lerp(campCam.transform.position, toPos, Time.deltaTime);
			
		if(campCam.transform.position.y < toPos.y)
		{
			// Translate works in the camera's local space by default, nudging it 1.5 units per
			// second while it is below the target or more than 1 unit above it.
			campCam.transform.Translate(Vector3.up * 1.5f * Time.deltaTime);
		}
		else if(campCam.transform.position.y > toPos.y + 1f)
		{
			campCam.transform.Translate(Vector3.down * 1.5f * Time.deltaTime);
		}
		
		// t is elapsed seconds, so the facing reaches toFwd after one second, and Vector3.Lerp
		// clamps any larger t.
		campCam.transform.forward = Vector3.Lerp( fromFwd, toFwd, t );
	}

	public void ResetCam()
	{
		// Unlike EndCloseUp, this starts the return whether or not a close-up is active.
		StartCoroutine(CO_EndCloseUp()); 
	}
}
