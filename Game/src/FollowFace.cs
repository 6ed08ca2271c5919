using UnityEngine;

/// <summary>
/// When doFace is on, the forward axis is set to a fixed world direction every frame.
/// </summary>
public class FollowFace : MonoBehaviour {
	
	public bool doFace = false;
	
	public Vector3 facingForward = Vector3.forward;
	
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
		if(doFace)
		{
			transform.forward = facingForward;
		}
	}
}
