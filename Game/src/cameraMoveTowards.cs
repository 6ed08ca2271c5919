using UnityEngine;

public class cameraMoveTowards : MonoBehaviour {
	private Transform cameraTransform;
	public float pullDistance=0.2f;
	// Use this for initialization
	void Start () { if(Camera.main) cameraTransform = Camera.main.transform; }
	
	// Update is called once per frame
	void LateUpdate () {
		// Retried each frame in case the main camera appears after Start.
		if(cameraTransform==null && Camera.main) cameraTransform = Camera.main.transform;
		if(!cameraTransform) return;
		
		// Needs a parent; the object is kept pullDistance units from the parent toward the camera,
		// 0.2 by default.
		Vector3 thisTarget = transform.parent.position;
		Vector3 moveVector = (cameraTransform.position-thisTarget).normalized * pullDistance;
		thisTarget+= moveVector;//offsettead target
		
		transform.position = thisTarget;
	}
}
