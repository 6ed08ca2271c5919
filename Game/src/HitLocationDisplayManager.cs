using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows floating result labels above animals, drawn by a second camera kept aligned with the
/// gameplay camera.
/// </summary>
public class HitLocationDisplayManager : MonoBehaviour 
{
    public const float visibleDuration = 2.5f;
    
	public static HitLocationDisplayManager m;
    
    public Camera displayCam;          // should not be the same as the gameplay camera.
    public Camera matchThisCamera;     // we need this camera so we can match up the FOV
    public tk2dTextMesh textTemplate;
    public tk2dTextMesh textTemplate2;
    
    // keep a list of the animals with text displayed
    private List<AnimalAi> animalsWithHitText = new List<AnimalAi>();
    
    private float  camFovOnStart;   // we need to scale the text based on fov changes
    
    void Awake()
    {
    	m = this;
    	displayCam = GetComponentInChildren<Camera>();
    }
    
	// Use this for initialization
	void Start () 
    {
        // Called directly so the display camera's FOV matches before camFovOnStart is recorded.
        OnGUI();       // we need to make sure the camera is in position before start()
		camFovOnStart = displayCam.fieldOfView;
	}// Start()

    void OnGUI()
    {
        // since they may be moving the camera pos during gameplay....
        displayCam.transform.position = matchThisCamera.transform.position;
        displayCam.transform.rotation = matchThisCamera.transform.rotation;
        displayCam.fieldOfView = matchThisCamera.fieldOfView;
    }
    
    
    public void DisplayText(string msg, Vector3 pos, Transform followObj)
    {
        tk2dTextMesh txt = CreateTextDisplay(pos);
        txt.text = msg;
        txt.Commit();
        
        StartCoroutine(CO_DisplayText(txt, followObj));
    }// DisplayText()
    
    public void AnimalKilled(AnimalAi ai, AnimalHitLocations hitLocation, bool wasAiRunning, bool headShot)
    {
        if (ai == null){
            return;
        }
        
        // this should never happen, but if it does we do not want to display more than 1 per animal
        if (animalsWithHitText.Contains(ai)){
            Debug.LogError(ai.name + " already has a hit location displayed, not going to show: " + hitLocation);
            return;
        }
        
        animalsWithHitText.Add(ai);
        animalsWithHitText.RemoveAll(temp => temp == null);   // cleanup, there could be a null entry...
        
        //first determine the height (always used for determining min height)
        Transform followObj = ai.transform;
        if( ai.transHeart != null )
            followObj = ai.transHeart;
        else if( ai.transLung != null )
            followObj = ai.transLung;
            
        // A lean root or head bone takes priority over the heart or lung chosen just above.
        if( ai.leanRoot != null )
           followObj = ai.leanRoot;
            else if(ai.headBone != null ){
            followObj = ai.headBone;
        }
        //create the text
        Vector3 txtPos = followObj.position;
        if( ai.largestRenderer != null ){
            txtPos.y =ai.largestRenderer.bounds.max.y;
        }
      
        tk2dTextMesh txt = CreateTextDisplay( txtPos);
        
        // Headshot-check starts true only for animals with neither a heart nor lung transform; any
        // heart, lung or head shot clears it.
        bool headShotCheck = true;
        if( ai.transHeart != null )
           headShotCheck = false;         
        if( ai.transLung != null )
            headShotCheck = false;
        
        string exclaim = string.Empty;
        
        switch (hitLocation){
            case AnimalHitLocations.heart:
                 headShotCheck = false;
                exclaim = "Heart Shot";
                break;
            case AnimalHitLocations.lungs:
                headShotCheck = false;
                exclaim = "Lung Shot";
                break;
            default:
                exclaim = "Hit";
                break;
        }//switch
        
        if ( headShot )
        { 
        	headShotCheck = false;
        	exclaim="Hit";
        }
        
        // With the check cleared, a kill on a running animal always shows "Speed Shot", overriding
        // the hit-location text.
        if ( wasAiRunning && !headShotCheck)
        {
          	exclaim = "Speed Shot";
        }
        	
        txt.text= exclaim;
        
        txt.Commit();
        
        //hide text on creation for animation
        txt.transform.localScale = Vector3.zero;
        // add to the scene
        StartCoroutine(CO_DisplayText(txt, followObj));
    }// AnimalKilled()
    
     public void StreakDisplay(string Text,AnimalAi ai,int CurStreak)
     {
         if (ai == null){
            return;
          }
        
        // this should never happen, but if it does we do not want to display more than 1 per animal
        if (animalsWithHitText.Contains(ai)){
            Debug.LogError(ai.name + " already has a hit location displayed, not going to show: ");
            return;
        }
        
        animalsWithHitText.Add(ai);
        animalsWithHitText.RemoveAll(temp => temp == null);   // cleanup, there could be a null entry...
        
        //first determine the height (always used for determining min height)
        Transform followObj = ai.transform;

        //create the text
        Vector3 txtPos = followObj.position;
        if( ai.largestRenderer != null ){
            txtPos.y =ai.largestRenderer.bounds.max.y;
        }
      
        // This label uses the second template and is driven by its DooberControler, not by
        // CO_DisplayText.
        tk2dTextMesh txt = CreateTextDisplayDuckHunt( txtPos);
        
        bool headShotCheck = true;
        if( ai.transHeart != null )
           headShotCheck = false;         
        if( ai.transLung != null )
            headShotCheck = false;
        
        string exclaim=Text;

        txt.text= exclaim;
        txt.Commit();
    	DooberControler doober=txt.gameObject.GetComponent<DooberControler>();
        
        doober.DoIt(txtPos,CurStreak);

        KillStreakScript.m.ActiveDoobers.Add(doober);
    }// StreakDisplay()
    
    private tk2dTextMesh CreateTextDisplayDuckHunt(Vector3 pos)
    {
     
        
        tk2dTextMesh txt = Instantiate(textTemplate2, pos, Quaternion.identity) as tk2dTextMesh;
        txt.gameObject.SetActive(true);
        txt.transform.parent = this.transform;        // keep in the hierarchy
        
        return txt;
    }

    private tk2dTextMesh CreateTextDisplay(Vector3 pos)
    {
        // adjust the height, since only x/y values effect our soar.
        pos.z = 0;
        
        tk2dTextMesh txt = Instantiate(textTemplate, pos, Quaternion.LookRotation(pos - displayCam.transform.position)) as tk2dTextMesh;
        txt.gameObject.SetActive(true);
        txt.transform.parent = this.transform;        // keep in the hierarchy

        return txt;
    }
	
	private IEnumerator CO_DisplayText(tk2dTextMesh txt, Transform follow)
	{
		float timer = visibleDuration;
        float deltaTime = 0;
        Vector3 hFollowPos = txt.transform.position;
        float yPos = hFollowPos.y;
		
		do{
			yield return null;
			
            deltaTime = Time.deltaTime;
            // Time is frozen while paused or in slow motion, so the label neither moves nor counts
            // down.
            if (Time.timeScale <= 0 || HuntController.m.sloMo)
            {
                deltaTime = 0;
            }
		
			// follow the target
            Vector3 newPos = Vector3.Lerp(txt.transform.position, new Vector3(follow.position.x, yPos, follow.position.z), deltaTime);
            // The label follows the target only in x and z; its height stays where it was created.
            if (newPos.y != yPos){
                newPos.y = yPos;
            }
            txt.transform.position = newPos;
            
            
            
			
			// scale the text based on distance and FOV
            Vector3 viewPoint = displayCam.WorldToViewportPoint(txt.transform.position);

            float depth = Mathf.Abs(viewPoint.z);
            float scale = HuntController.m.sloMo ? 0 : 2;
            // Base scale is 2, or 0 in slow motion. Closer than 3 it shrinks linearly, farther
            // than 6 it grows: at depth 12 it is 4.
            if (depth < 3){
                scale *= depth / 3;
            }
            else if (depth > 6){
                scale *= depth / 6;
            }
            
            // A FOV zoomed to half its start value halves the label size.
            scale *= displayCam.fieldOfView / camFovOnStart;
            
            txt.transform.localScale = new Vector3(scale, scale, 1);
			
            txt.transform.rotation = Quaternion.LookRotation( (txt.transform.position - displayCam.transform.position).normalized);
            
			timer -= deltaTime;
		} while (timer > 0);
		
		Destroy(txt.gameObject);
		
	}// CO_DisplayText()


}// HitLocationDisplayManager
