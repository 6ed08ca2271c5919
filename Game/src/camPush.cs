using UnityEngine;

public class camPush : MonoBehaviour {
	private GameObject node;
	public float pushDist = 0.16f;
	public float slideBackDist = 0.035f;

	private Transform parentTran;

	private Transform pushCamera;

	// Use this for initialization
	void Start () {
		node = new GameObject ("pushNode");
		node.transform.position = transform.position;
		node.transform.rotation = transform.rotation;
		GameObject cam = GameObject.Find ("HuntCamera");
		if (cam != null) {
			pushCamera = cam.transform;
		}
		// The new node takes the original parent and pose, and this object becomes its child.
		// LateUpdate can then offset it from a stable base.
		parentTran = node.transform.parent = transform.parent;
		transform.parent = node.transform;

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void LateUpdate () {
		
		Vector3 camPos;
		//if we aren't using hunt cam, push from Camera.main
		if (pushCamera != null) {
			camPos = pushCamera.position;
		} else {
			// Falls back to the main camera when no object named HuntCamera exists.
			camPos = Camera.main.transform.position;
		}
		Vector3 predir = node.transform.position - camPos;
		Vector3 pushdir = predir.normalized * pushDist;
		// Moves pushDist away from the camera and slideBackDist down the parent's up axis (world up
		// when there is no parent). With the defaults that is 0.16 away and 0.035 down.
		Vector3 upAxis = parentTran != null ? parentTran.up : Vector3.up;
		transform.position = node.transform.position + pushdir - (slideBackDist * upAxis);
	}
}
