/*
 * At Start, moves this object to the main camera's position plus offset, then parents it to the
 * camera so it follows.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour	
{	
	public Vector3 offset;
	
	// Use this for initialization
	void Start ()
	{
		if(Camera.main != null)
		{
			GameObject cam = Camera.main.gameObject;
			
			if(cam != null)
			{
				Vector3 camOffset = cam.transform.position + offset;
				transform.position = camOffset;
				transform.parent = cam.transform;
			}
		}
	}
}
