/*
 * Moves this object once, at Start, so its x and/or y lie on a camera's view edges, converting
 * viewport corners to world points at the near clip plane. It uses snapCamera, or else a scene
 * object named GUICamera.
 */
using UnityEngine;

public class SnapGui : MonoBehaviour {
	
	public bool snapLeft;
	public bool snapRight;
	public bool snapTop;
	public bool snapBottom;
	
	public Camera snapCamera;
	
	// Use this for initialization
	void Start () {
		SnapToEdge();
	}
	
	void SnapToEdge()
	{
		Camera cam = snapCamera;
		if(cam == null)
		{
			GameObject gcam = GameObject.Find("GUICamera");
			if(gcam == null)
			{
				Debug.LogError("SnapGui ERROR, cant find object named 'GUIcamera' in this scene");
				return;
			}
			 
			cam = gcam.GetComponent<Camera>();
			if(cam == null)
			{
				Debug.LogError("SnapGui ERROR, cant find Camera component on 'GUIcamera'");
				return;
				
			}
		}
		
		Vector3 pos = transform.position;
		
		// Left wins over right and top over bottom when both are set; an axis with neither flag
		// keeps its current value.
		if(snapLeft)
		{
			pos.x = cam.ViewportToWorldPoint(new Vector3(0,0,cam.nearClipPlane)).x;
		}
		else if(snapRight)
		{
			pos.x = cam.ViewportToWorldPoint(new Vector3(1,0,cam.nearClipPlane)).x;
		}
		
		if(snapTop)
		{
			pos.y = cam.ViewportToWorldPoint(new Vector3(0,1,cam.nearClipPlane)).y;
		}
		else if(snapBottom)
		{
			pos.y = cam.ViewportToWorldPoint(new Vector3(0,0,cam.nearClipPlane)).y;
		}
		
		transform.position = pos;
		
		
		
	}
}
