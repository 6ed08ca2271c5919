/*
 * Spins an effect about its Y axis. With fixedHome it circles its start position at rootOffset
 * distance along its facing. Otherwise it spins and drifts forward at notFixedSpeed, using
 * HuntController.m's slow-motion delta when present.
 */
using UnityEngine;

/// <summary>
/// FXrotate used on FX dragonfly, flower petals etc. 
/// </summary>
public class FXrotate : MonoBehaviour {
	public float rotateSpeed=5.0f;
	public bool fixedHome;
	public Vector3 home;
	public float rootOffset=3.0f;
	public float notFixedSpeed=4.0f;

	void Start () {
		home = transform.position;
	}
	
	void Update () {
		
		// Degrees per frame: rotateSpeed 5 at 60 fps gives 5 × (1/60) × 30 = 2.5, or 150 per
		// second.
		float rot = rotateSpeed*Time.deltaTime*30.0f;
		if(fixedHome) {
			transform.Rotate(0.0f, rot, 0.0f);
			transform.position = home + transform.forward*rootOffset;	
		}
		else {
			float deltaTime;
			if(HuntController.m!=null) deltaTime = HuntController.m.sloMoRealDelta; //can change with bulletime invaders
			else deltaTime = Time.deltaTime;
			
			transform.Rotate(0.0f, rot, 0.0f);
			transform.localPosition = transform.localPosition + (transform.forward*notFixedSpeed*deltaTime);	
		}
	}
}
