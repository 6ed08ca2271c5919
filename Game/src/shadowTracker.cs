using UnityEngine;

public class shadowTracker : MonoBehaviour {
	private Vector3 lastPos;
	public float UVspeedMult = 0.2f;
	private Material myMat;
	
	
	// Use this for initialization
	void Start () {
		// Seeds lastPos so the first frame's difference is zero.
		lastPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 dif = transform.position - lastPos;
		lastPos = transform.position;
		
	}
}
