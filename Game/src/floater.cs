/*
 * Keeps an object riding the animated water. Each frame it samples the MeshWave's wave height at
 * its position, then either snaps to that height (thinScum) or springs toward it, damped and
 * pushed up by buoyancy. Start waits one frame before finding the tagged water plane, and Update
 * does nothing until a MeshWave is found. Optional spin around Y, sine tilt bobbing, and a scum
 * drift that returns toward its starting point are layered on top of this float step.
 */
using UnityEngine;
using System.Collections;

public class floater : MonoBehaviour {
	public float yOffset = 0.05f;
	public float buoyancy = 1.0f;
	public float myFloatRadius = 0.4f;
	
	public bool matchSurfaceAngle;

	public float bobAngleSpeed=2.0f;
	public float bobAngleDeviation=2.0f;
	
	public bool thinScum;
	private float boatDragScumRate = 0.4f;
	private float dragSlow = 0.98f;

	

	public float randRotate;
	/// <summary>
	/// Degrees turned around Y each frame; it is picked in Start within plus or minus randRotate,
	/// and baseRotate keeps that pick so myRotate can ease back to it.
	/// </summary>
	private float myRotate;
	private float baseRotate;
	
	public bool bobAngle;



	private GameObject WaterObject;
	private MeshWave waterMesh;
	private float storedWaterY;
	private bool atHome=true;
	
	private Vector3 move;
	/// <summary>
	/// Position recorded in Start that the scum creeps back toward whenever atHome is false.
	/// </summary>
	private Vector3 home;
	
	private float waveHi;
	// Use this for initialization
	IEnumerator Start () {
		yield return null;
		
		WaterObject = GameObject.FindGameObjectWithTag("WaterPlane");
		if(WaterObject != null){
			
			
			waterMesh = WaterObject.GetComponentInChildren<MeshWave>();
			if(waterMesh == null){
				Debug.LogError("Error,  'WaterObject' is missing component MeshWave");
				yield break;
			}
		}else{
			Debug.LogError("Error, missing 'WaterObject' from scene");
			yield break;
		}
		
		
		storedWaterY = WaterObject.transform.position.y;
		waveHi = storedWaterY;
		
		
		if(randRotate != 0){
			myRotate = Random.Range(-randRotate,randRotate);
			baseRotate = myRotate;
		}
		move = Vector3.zero;
		home = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if(waterMesh == null)return;
		bool means100thsecond = true;
		Vector3 pushDir = Vector3.zero;
			
		
		if(means100thsecond){
			Vector3 pos = transform.position;
			waveHi = waterMesh.getWaveHeight( pos, true);
			
			floatMe();
			
			
			
			if(randRotate != 0)
				transform.Rotate(0,myRotate,0);

			if(thinScum){
				float pushDist = pushDir.sqrMagnitude;
				if(pushDist < 2.25f){ // 2.25 = ((1.5^2)

					Vector3 push = Vector3.zero;
					
						push *= boatDragScumRate;
						move += (push - move)* Time.deltaTime;
					
					float pushDistSqrt = pushDir.magnitude;
					float mult = 1.0f;
					move += mult*pushDir.normalized*(1.5f - pushDistSqrt)*Time.deltaTime;
					
					myRotate += (baseRotate*4 - myRotate)*Time.deltaTime*2.0f;
					
					atHome = false;
					
				}
				if(myRotate != 0){
						myRotate += (baseRotate - myRotate)*Time.deltaTime*0.5f;
					}
				
				/// if the object gets pushed too far, it'll try to return home.
				if(!atHome){
						pushDir = home - transform.position;
					// Counts as home within 0.02 units, compared as squared lengths; otherwise it
					// moves back at 0.1 units per second.
					if(pushDir.sqrMagnitude < 0.02f*0.02f){
							atHome = true;
					}else{
						transform.position += pushDir.normalized*0.1f*Time.deltaTime; 
					}
				}
				
				
				if(move.sqrMagnitude > 0){
					transform.position += move*Time.deltaTime;
					// At 60 fps each frame keeps 1 - 0.98/60, about 98.4 percent of the drift
					// velocity.
					move *= 1.0f- Time.deltaTime*dragSlow;
				}
				
			}else if(bobAngle){
				doBobAngle();
			}
		}	
	}
	
	void doBobAngle(){
		Vector3 myRot = transform.eulerAngles;
		// The Z tilt runs its sine 0.7465 times as fast as X, so the two tilts drift out of phase
		// instead of rocking together.
		myRot.x = (Mathf.Sin(Time.time*bobAngleSpeed))*bobAngleDeviation;
		myRot.z = (Mathf.Sin(Time.time*bobAngleSpeed*0.7465f))*bobAngleDeviation;
		transform.eulerAngles = myRot;
	}
	
	//// focus on the floating logic
	void floatMe(){
		Vector3 pos = transform.position;
	
		float tmpY = waveHi + yOffset;
	
		
		
		if(thinScum){
			pos.y = tmpY; 
			transform.position = pos;
			
		}else{
		
			// dif is how far the top of the float radius sits above the target height, clamped to
			// 0..1. Zero means fully under, so only the buoyancy lift applies. For example, at
			// pos.y equal to the target with radius 0.4, dif is 0.4 and move.y gains (-1.2 +
			// 2.4*buoyancy)*deltaTime*0.01.
			float dif = pos.y + myFloatRadius;
			dif -= tmpY;
			dif = Mathf.Clamp(dif,0,1.0f);
			
			if(dif > 0){
				move.y += -3.0f*dif*(Time.deltaTime*0.01f);
				move.y += 4.0f*(1.0f - dif)*buoyancy*(Time.deltaTime*0.01f);
			}else{		
				move.y += 4.0f*buoyancy*(Time.deltaTime*0.01f);
			}
			
			// Damping is strongest when submerged: at dif 0 the velocity loses 2*deltaTime of
			// itself per frame, and at dif 1 it loses none.
			move.y *= (1.0f- ((1.0f-dif)*2.0f)*Time.deltaTime);
			
			
		
			// move.y is added as a per-frame displacement, not multiplied by deltaTime here.
			pos.y +=  move.y;
	
			transform.position = pos;

		}
	}
	
	void LateUpdate(){
	}
}
