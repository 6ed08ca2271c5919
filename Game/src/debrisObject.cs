/*
 * Moves a piece of debris under constant gravity each frame until it drops below the water height,
 * then triggers a small splash and ripple on the water mesh and destroys itself.
 */
using UnityEngine;

public class debrisObject : MonoBehaviour {

	[HideInInspector]
	public MeshWave	waterMesh;
	private GameObject WaterObject;
	[HideInInspector]
	public Vector3 move;
	private float waterY;
	// Use this for initialization
	void Start () {
		// Starts from the object's own height, and the MeshWave's baseY replaces it once the water
		// mesh is found.
		waterY = transform.position.y;
		WaterObject = GameObject.FindGameObjectWithTag("WaterPlane");
		if(WaterObject != null){
			
			
			waterMesh = WaterObject.GetComponentInChildren<MeshWave>();
			if(waterMesh == null){
				Debug.LogError("Error,  'WaterObject' is missing component MeshWave");
				return;
			}
			waterY = waterMesh.baseY;
		}else{
			Debug.LogError("Error, missing 'WaterObject' from scene");
			return;
		}
	}
	
	// Update is called once per frame
	void Update() {
		Vector3 pos;
		pos = transform.position;
		pos +=  move*Time.deltaTime;
		// Gravity changes the velocity after the position step, so it only shows up on the next
		// frame; at 60 fps, move.y falls by 0.15 each frame.
		move.y += -9.0f*Time.deltaTime;
		transform.position = pos;
		if(pos.y < waterY){
			pos.y = waterY;
			waterMesh.fxPlopSmall( pos );
			waterMesh.fxRippleSmall( pos );
			Destroy(gameObject);
		}
	}
}
