/*
 * Drives a camera that orbits a fixed target point within limits set by touch drag. SetTarget
 * snapshots the target position, a home position and the current distance. Each Update moves the
 * camera opposite the drag, caps the step, and keeps the camera within a band above the target and
 * near home. It then pushes the camera back to the same distance and aims it at the target.
 * Resetting and screenshot capture run as coroutines alongside Update.
 */
using UnityEngine;
using System.Collections;

public class CampCamera : MonoBehaviour 
{
	[HideInInspector]public GameObject targetObject;
    [HideInInspector]public Vector3 homePos;
    
    private Vector3 homeLook;
    private Vector3 targPos;
    private float range;
    
    public static CampCamera m;
    
    [HideInInspector]public int fbScreenShot;
	     
    public float dragSpeed = .03f;
    private float dragMaxVecLen = .3f;
    public float sideDistanceLimit = 1.0f;
    
    private string userTypedMessage = string.Empty;
    
    void Start () 
    {
        m = this;
        
		// Without an object named CamTarget or camTarget, targetObject stays null and Update does
		// nothing.
		targetObject = GameObject.Find("CamTarget");
		if (targetObject == null){
			targetObject = GameObject.Find("camTarget");
		}
		if (targetObject == null){
			return;
		}
		SetTarget(targetObject);
	  }// Start()
	
     public void SetTarget(GameObject newTarget)
     {
     	SetTarget(newTarget, true);
     }
     
	public void SetTarget(GameObject newTarget, bool resetHomePos)
    {
		targetObject = newTarget;
		// The position is copied once, so later movement of the target is not followed until
		// SetTarget is called again.
		targPos = targetObject.transform.position;
		if (resetHomePos)
		{
			homePos = transform.position;
		}
		homeLook = (targPos - transform.position).normalized;
		range=(targPos - transform.position).magnitude;
		
		
	}
	
	void  Update (){
		
		if(targetObject == null)
		{
			return;
		}
		
			Vector3 CamPos = transform.position;
		
	
	Vector3 dragHorz = transform.right * INPUT.m.dragXY.x;
    // A drag of 100 at dragSpeed 0.03 over a 0.016 s frame gives 0.048 units, below the 0.27
    // horizontal cap; the vertical cap is 0.09.
    dragHorz *= (dragSpeed * Time.deltaTime);
    
    // limit the lateral movement
    if(dragHorz.magnitude > dragMaxVecLen*.9f)
    {
    	dragHorz = dragHorz.normalized * (dragMaxVecLen*.9f);
    }
	
	CamPos -= dragHorz;
	
    Vector3 dragVert = transform.up * INPUT.m.dragXY.y;
    dragVert *= (dragSpeed * Time.deltaTime);
    
    // limit the veritical movement
    if(dragVert.magnitude > dragMaxVecLen*.3f)
    {
    	dragVert = dragVert.normalized * (dragMaxVecLen*.3f);
    }
	
	CamPos -= dragVert;
	
		//clap it LOW
	if (CamPos.y < targPos.y)
    {
		CamPos.y = targPos.y;
	}//if
	
	//clamp it high
	if (CamPos.y > targPos.y + 1){
		CamPos.y = targPos.y + 1;
	}//if
	
	// limit the lateral movement
	Vector3 nowTravel = CamPos - homePos;
    float distFromHome = nowTravel.magnitude;
    if(distFromHome > sideDistanceLimit)
    {
    	CamPos = homePos + (nowTravel.normalized * sideDistanceLimit);
    }
    
	
	//clap it LOW
	if (CamPos.y < targPos.y)
    {
		// The height is clamped again because pulling the point back toward home can move it out
		// of the band.
		CamPos.y = targPos.y;
	}//if
	
	//clamp it high
	if (CamPos.y > targPos.y + 1){
		CamPos.y = targPos.y + 1;
	}//if
	
	
	
	
	
	
		//make sure it stays in range
		nowTravel = CamPos - targPos;
		// Projecting onto a sphere of the original range around the target keeps the orbit
		// distance constant.
		nowTravel = nowTravel.normalized * range;
		
		CamPos = targPos + nowTravel;
		
		
		transform.position = CamPos;
		transform.forward = -nowTravel.normalized;

	}// Update()
	
	
	public void ResetPosition(){
		StartCoroutine(CO_ResetPosition());
	}// ResetPosition()
	
	private IEnumerator CO_ResetPosition(){
		// Update is disabled so it cannot fight the two-second ease back toward homePos.
		this.enabled = false;
		
		float timer = 2;
		while ((timer -= Time.deltaTime) > 0){
			transform.LookAt(targetObject.transform);
			transform.position = Vector3.Lerp(transform.position, homePos, Time.deltaTime *2);
			yield return null;
		}//while
		this.enabled = true;
		
	}// CO_ResetPosition()
	
	
	public void TakeFBscreenShot(string msg)
    {
		userTypedMessage = msg;
		fbScreenShot = 2;
	}// TakeFBbscreenShot()
	
	void OnPostRender()
    {
		
		// Decrementing to 1 before starting the coroutine stops later renders from starting a
		// second capture, and the coroutine sets it back to 0.
		if(fbScreenShot == 2)
        {
			Debug.Log("OnPostRender() facebook screenShot !");
			fbScreenShot--;
			StartCoroutine(DoFacebookPost());
		}
	}//OnPostRender()
	
	IEnumerator DoFacebookPost ()
    {
		
		Texture2D texture = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
		
		// Pixels are read only after the frame has finished rendering.
		yield return new WaitForEndOfFrame ();
		texture.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply ();
		
		yield return 0;
		byte[] imageBytes = texture.EncodeToPNG ();
	
		
		Object.DestroyObject(texture);

		fbScreenShot = 0;
	}// DoFacebookPost()
	
	
}// CampCamera
