/*
 * Sends an effect from this object toward a target over and over. Start destroys the object if
 * either reference is missing. It stores the home and target positions and sets the first wait to
 * delayTime. Update alternates between two states. While waiting, it counts down, then spawns
 * fxPrefab as a child. While moving, it steps toward the target until within about 0.55 units. It
 * then removes the effect, snaps home and waits about intervalTime again.
 */
using UnityEngine;

public class fxMover : MonoBehaviour {
	public GameObject fxPrefab;
	public Transform targetTransform;
	public float moveSpeed;
	public float delayTime,intervalTime;
	private Vector3 homePos;
	private float timer;
	private GameObject fxObj;
	private Vector3 move;
	private bool activeFX=false;
	private Vector3 targetPos;
	
	void Start () {
		if(targetTransform==null) {
			Debug.LogWarning("fxMover is missing a target Transform");
			Destroy(gameObject);
			return;
		}
		if(fxPrefab==null) {
			Debug.LogWarning("fxMover is missing an effect to spawn");
			Destroy(gameObject);
			return;
		}
		
		homePos=transform.position;
		timer = delayTime;
		activeFX=false;
		move = targetTransform.position-transform.position;
		// Captured once, so later moves of targetTransform are not followed.
		targetPos = targetTransform.position;
	}
	
	void Update () {
		float deltaTime = Time.deltaTime;
		if(activeFX) {
			// Recomputed each frame so the path keeps correcting toward targetPos.
			move = (targetPos-transform.position).normalized; //so we dont move too much off target 
			transform.Translate(move*moveSpeed*deltaTime);
			
			Vector3 v = targetPos-transform.position;
			if(v.sqrMagnitude < 0.3f) { //magnitude less than .. we are there!
				activeFX=false;
				// For intervalTime 4, the next wait falls between 3 and 5 seconds.
				timer = intervalTime*Random.Range(0.75f,1.25f); //+- vary the av time
				if(FX.m!=null) FX.m.shutDown(fxObj, 7.0f);
				else Destroy(fxObj);
				transform.position = homePos;
			}
		}
		else {
			timer-=deltaTime;
			if(timer<=0.0f) {
				fxObj = (GameObject)Instantiate(fxPrefab,transform.position,Quaternion.identity);
				// Parented so the effect travels along with the mover.
				fxObj.transform.parent = transform;
				activeFX=true;
			}
		}
	}
	
	private void shutDown() { }
}
