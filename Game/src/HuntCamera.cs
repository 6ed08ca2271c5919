/*
 * Runs the first-person hunting camera. setupCamera, called from Awake, wires up the main,
 * weapon-and-hands and skybox cameras, builds the hands model under the weapon node and binds a
 * shared scope render texture to the lens mesh. Each LateUpdate then switches on camMode to apply
 * drag or joystick aim, breathing sway, recoil, jump, lean and block offsets, or the dying fall.
 * ScopeOn and ScopeOff send the main and skybox cameras into that square texture and back, and
 * ScopeZoomControl sets field of view from the weapon's zoom. StartSloMo unparents the camera so
 * trackProjectile can fly it along a kill-cam path every frame until StopSloMo restores it. Much
 * state is shared with HuntController.m and PlayerData.m, and DoWeaponReady waits until Start has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HuntCamera : MonoBehaviour
{
    /// <summary>
    /// Depth at which the weapon camera's far clip and the main camera's near clip meet, so the two
    /// split the view without overlap. It is also the default x-ray kill-cam distance in
    /// trackProjectile.
    /// </summary>
    const float weapCamAndMyCamMeetDist = 1.35f; 
    /// <summary>
    /// Clamp range, in degrees, for the z euler angle of the zoom dial pivot in ScopeZoomControl.
    /// </summary>
    const float dialMaxRot             = 315f; 
    const float dialMinRot = 230f;
    
    /// <summary>
    /// When true, Start moves the camera 6 back, 2 up and 3 left of home and points it at home, and
    /// setupCamera does not start DoWeaponReady.
    /// </summary>
    public bool doCameraZoom = false;
    public Camera skyBoxCamera = null;
    public Camera weapAndHandsCamera = null;
    /// <summary>
    /// LateUpdate switches on this value. DoWeaponReady sets playing, and dying turns into dead
    /// once the pivot's rigidbody sleeps.
    /// </summary>
    public enum cameraModes
    {
        zoomIn,
        playing,
        idle,
        dying,
        dead
    };
    /// <summary>
    /// Chooses how doDodge responds: none returns 0, leanBlock routes to a lean or a block, and
    /// anything else runs the jump hop in updateRecoilAndOffsets.
    /// </summary>
    public enum dodgeTypes
    {
        none,
        jump,
        leanBlock
    };
    
    /// <summary>
    /// Enables the slow idle sweep in Update_CamModePlaying after idleTime seconds with no aim
    /// input.
    /// </summary>
    public bool doIdleCam = false;
    Vector3 momentum = Vector3.zero;
    /// <summary>
    /// Seconds without aim input. Any drag resets it, and WobbleCamera stops the breathing sway
    /// once it reaches idleTime.
    /// </summary>
    float   idle = 0f;
    Vector3 forwardTarget;
    /// <summary>
    /// Working aim direction. It is built from pivot.forward plus input, clamped, and then written
    /// back to the pivot.
    /// </summary>
    Vector3 forwardCam;
    
    Camera myCam;
    GameObject scopeLens = null;
    GameObject weaponNode;

    int charAnimState;

    /// <summary>
    /// Rest local position of the weapon node, captured in setupCamera. Recoil and per-weapon
    /// offsets are added on top of it every frame.
    /// </summary>
    Vector3 weaponNodeOffset = Vector3.zero;
    Quaternion weaponNodeRotation;


    /// <summary>
    /// Static, so the render texture is created once and reused by later instances. The main and
    /// skybox cameras draw into it while scoped.
    /// </summary>
    public static RenderTexture scopeTexture = null;
    MeshRenderer scopeMesh = null;
    
    Transform zoomDialPivot;
    Vector3 zoomPivotEulerStart;

    float defaultFOV;
    public GameObject player = null;
    public GameObject hands;
    /// <summary>
    /// Transform that aiming, wobble and recoil rotate. It is the scene object named pivot, or the
    /// root of this camera when none exists.
    /// </summary>
    [HideInInspector] public Transform pivot;
    /// <summary>
    /// Position that StopSloMo restores. It is captured in setup and Start, then again in
    /// StartSloMo after the camera is unparented.
    /// </summary>
    private Vector3 homePos;
    private Vector3 homeLook;
    
    Quaternion lastOrientation;
    
    bool sloMo = false;
    public bool finishedZoom;
    Transform myParent;

    /// <summary>
    /// Sign multipliers for horizontal and vertical drag; a value of -1 inverts that axis.
    /// </summary>
    public float flipXaim = 1.0f;
    public float flipYaim = 1.0f;
    public float dragSpeed = 0.01f;
    /// <summary>
    /// Limits on the aim direction. y is kept between lookDownMax and lookUpMax, and z is floored
    /// at lookSideMax before normalizing, which holds aim within a cone around world +Z.
    /// </summary>
    public float lookUpMax = 0.2f;
    public float lookSideMax = 0.2f;
    public float lookDownMax = -0.2f;
    public float dragDamping = 0.5f;

    /// <summary>
    /// Sway used by WobbleCamera: a sine at breatheFrequency moves the aim vertically and a cosine
    /// at wobbleFrequency moves it sideways, each scaled by its magnitude and the weapon's
    /// stability.
    /// </summary>
    public float breatheFrequency = 2.0f;
    public float breatheMag = 0.4f;
    public float wobbleFrequency = 1.56f;
    public float wobbleMag = 0.2f;

    public float idleTime = 10f;
    public float rotateIdle = 0.25f;

    private float zoomValue = 1.0f;
    /// <summary>
    /// Current magnification. Field of view is defaultFOV divided by it, and aim speed is divided
    /// by it too, so aiming slows while zoomed. ScopeOff resets it to 1.
    /// </summary>
    [HideInInspector] public float currentZoomMag = 1;
    private float zoomMultiplier = 1.0f;
    private bool mouseInput = true;

    public cameraModes camMode = cameraModes.playing;
    /// <summary>
    /// Where the camera sits around the impact point in the viewKillXray kill cam, chosen at random
    /// by chooseTrackMode.
    /// </summary>
    enum xRayViews
    {
        none,
        left,
        right,
        leftLow,
        rightLow,
        front
    };
    xRayViews xRayView = xRayViews.right;
    public dodgeTypes dodgeType = dodgeTypes.none;

    /// <summary>
    /// Kill-cam behaviour during slow motion. chooseTrackMode draws at random from followSide
    /// through pullBack, because the int Random.Range excludes its maximum zoomIn. viewKillXray is
    /// only ever set directly, when the impact is close.
    /// </summary>
    enum trackBulletMode
    {
        none,
        followSide,
        bulletCam,
        swingLeftRight,
        pullBackRight,
        pullBackLeft,
        pullBack,
        zoomIn,
              
        numModes,
                    
        viewKillXray
    }
    /// <summary>
    /// Reset to none on every LateUpdate that is not in slow motion, so each slow-motion shot picks
    /// a fresh mode on its first tracked frame.
    /// </summary>
    trackBulletMode trackMode = trackBulletMode.none;

    private GameObject TempIntroGun = null;
    Quaternion HandEndPos;
    /// <summary>
    /// Euler offset that the weapon node is turned away by at the start of DoWeaponReady and then
    /// eased back from. The dying pose uses the same 30, -30, -10 angles.
    /// </summary>
    private Vector3 RotateHandsForIntroAmount = new Vector3 (30.0f, -30.0f, -10.0f);
    /// <summary>
    /// Singleton set in Awake; if several instances wake, the last one is kept.
    /// </summary>
    public static HuntCamera m = null;
    /// <summary>
    /// Set at the end of Start. DoWeaponReady polls it, so the intro rotation begins only after
    /// Start has placed the weapons.
    /// </summary>
    private bool startDONE = false;

    /// <summary>
    /// Sets the singleton and runs setupCamera before any Start method, so the cameras and m are
    /// ready early.
    /// </summary>
    void Awake()
    {
        m = this;

        finishedZoom = false;
        setupCamera();
    }
    
    /// <summary>
    /// Local position of the secondary weapon, saved before Start pushes it out of view and
    /// restored by playZoomWeaponAnim.
    /// </summary>
    Vector3 wepPos;
    void Start()
    {
        // The home pose is recorded before the optional zoom offset, so it keeps the unshifted
        // position and direction.
        homePos = transform.position;
        homeLook = transform.forward;

        if( doCameraZoom )
        {
            // Moves the camera in its own space and then faces it back toward home. easeIn
            // restarts at 0.
            transform.position -= transform.forward * 6f;
            transform.position += transform.up * 2f;
            transform.position -= transform.right * 3f;
            transform.forward = (homePos - transform.position).normalized;
            easeIn = 0f;
        }

        // Shows the secondary weapon and moves it 6 units forward and 4 down from the camera,
        // keeping its local position in wepPos so it can be restored.
        if( !UniqueToolItem.IsNullOrEmpty( PlayerData.m.otherWeapon ) )
        {
            PlayerData.m.otherWeapon.gameObject.SetActive( true );
            wepPos = PlayerData.m.otherWeapon.transform.localPosition;
            PlayerData.m.otherWeapon.transform.position += transform.forward*6f;
            PlayerData.m.otherWeapon.transform.position -= transform.up * 4f;

        }
        
        if( HuntController.m.currentWeapon != null )
        {
            // The active weapon enters its aim state as play begins.
            HuntController.m.currentWeapon.changeState( projectileWeapon.weaponStates.aim );
        }

        startDONE = true;
    }  
    /// <summary>
    /// Caches the camera, its default FOV and aspect, looks up the lens, pivot, weapon node and
    /// zoom dial by name, builds the hands, and binds the scope texture to the lens material.
    /// CreateHandsObject turns this object off when PlayerData.m is null, and weaponNode must be
    /// found before its pose is read.
    /// </summary>
    void setupCamera()
    {
        Debug.Log( "HuntCamera  setupCamera()" );
        forwardCam = transform.forward;
        myCam = GetComponent<Camera>();

        defaultFOV = myCam.fieldOfView;

        // The weapon camera copies the main FOV so the two layers match in perspective.
        weapAndHandsCamera.fieldOfView = myCam.fieldOfView;

		int zoomResolution = 1024;
        // ScopeOff restores this aspect after ScopeOn has forced it to 1.0.
        oldCameraAspect = myCam.aspect;
        myParent = transform.parent;
        scopeLens = transform.root.FindRecursive("zoomLens").gameObject;
        scopeLens.SetActive(true);
        
		if(scopeTexture == null)
        {
            // A square texture with a 32-bit depth buffer, matching the 1.0 aspect that ScopeOn
            // sets.
            scopeTexture = new RenderTexture (zoomResolution, zoomResolution,32);
        }

        player = transform.root.gameObject;
        GameObject pivotObj = GameObject.Find("pivot");
        // Falls back to the root transform when no object named pivot exists.
        pivot  = pivotObj != null ? pivotObj.transform : null;

        if (pivot == null)
        {
            pivot = transform.root;
        }

        CreateHandsObject();

        scopeMesh = scopeLens.GetComponent<MeshRenderer>();
        scopeMesh.material.SetTexture ("_MainTex", scopeTexture);    
        scopeMesh.material.mainTexture = scopeTexture;

        weaponNode = GameObject.Find("weaponNode");
        weaponNodeOffset = weaponNode.transform.localPosition;
        weaponNodeRotation = weaponNode.transform.localRotation;
        
        // The dial pivot is found under the HuntController. ScopeZoomControl keeps its starting x
        // and y euler angles.
        zoomDialPivot    = GameUtil.FindChild (HuntController.m.transform, "ZoomRotatePivot");
        zoomPivotEulerStart = zoomDialPivot.eulerAngles;
        
        // The lens stays hidden until ScopeOn.
        scopeMesh.enabled = false;
        homePos          = transform.position;
        homeLook         = transform.forward;

        // Without the camera zoom intro, the weapon-raise coroutine starts at once and waits
        // inside itself for Start.
        if( !doCameraZoom )
        {
            StartCoroutine( DoWeaponReady() );
        }
    }

    /// <summary>
    /// Local position of the hands under the weapon node, used together with a 180 degree yaw in
    /// CreateHandsObject.
    /// </summary>
    private readonly Vector3 handsStartPos = new Vector3(0f, -1.482834f, -0.08136003f);

    /// <summary>
    /// Loads a hands prefab from Resources. It picks the arctic variant when the upper-body
    /// clothing's region is Region2 and adds an LOD suffix from DATA.m.lodInt; for example, lodInt
    /// 1 gives Character/hands_arctic-lod1. It then copies every clip from a temporary
    /// handsAnimBundle instance onto the hands and destroys that instance.
    /// </summary>
    void CreateHandsObject()
    {
        // With no player data there are no hands to build, so the whole camera object is turned
        // off.
        if (PlayerData.m == null)
        {
            gameObject.SetActive(false);
            return;
        }
       
        Debug.Log( "HuntCamera  CreateHandsObject()" );
        string path = "hands_shortSleves";

        // The checks short-circuit left to right, so the region is only read after the item
        // passes, and regionType only after the region passes.
        if( !UniqueToolItem.IsNullOrEmpty( PlayerData.m.upperBody.item ) &&
            !UniqueToolItem.IsNullOrEmpty( (PlayerData.m.upperBody.item as Clothing).region ) && 
            (PlayerData.m.upperBody.item as Clothing).region.regionType == RegionTypes.Region2 )
        {
            path = "hands_arctic";
        }

        hands = Instantiate(Resources.Load("Character/" + path + "-lod" + DATA.m.lodInt)) as GameObject;
        hands.name = "hands";
        // Parented under weaponNode, so the hands follow the weapon's recoil and dying motion.
        hands.transform.parent = GameObject.Find("weaponNode").transform;

        // Set to start pos
        hands.transform.localPosition = handsStartPos;
        hands.transform.localEulerAngles = new Vector3(0f, 180, 0f);

        // The bundle object only carries animation clips and is destroyed once they are copied.
        Animation anim = ((GameObject)Instantiate(Resources.Load("Character/" + "handsAnimBundle"))).animation;

        foreach (AnimationState animState in anim)
        {
            hands.animation.AddClip(animState.clip, animState.clip.name);
        }

        Destroy(anim.gameObject);
    }

    void OnLevelWasLoaded(int level)
    {
    }

    SkyDome skyDome;

    /// <summary>
    /// Hooks the scene's SkyDome, if one exists, to follow this camera.
    /// </summary>
    void setupSkyDome()
    {
        Debug.Log("setupSkyDome()");
        skyDome = GameObject.FindObjectOfType(typeof(SkyDome)) as SkyDome;
        if (skyDome != null)
        {
            skyDome.AssignFollow(myCam.transform);
        }

    }
    
    /// <summary>
    /// Sends the main and skybox cameras into scopeTexture with a square aspect, so the world shows
    /// only on the lens mesh. It also hides the weapon through HuntController and turns off every
    /// hands renderer. ScopeOff reverses each step.
    /// </summary>
    public void ScopeOn()
    {
        scopeMesh.enabled = true;
        
        myCam.targetTexture    = scopeTexture;
        skyBoxCamera.targetTexture = scopeTexture;
        
        HuntController.m.setWeaponRender(false);
        
        // Aspect 1.0 matches the square render texture, so the image is not stretched.
        myCam.aspect     = 1.0f;
        skyBoxCamera.aspect = 1.0f;
        
        // clear of skybox to prevent showing up in lens
        HuntController.m._camera.clearFlags       = CameraClearFlags.SolidColor;
        
        Renderer [] rends = hands.GetComponentsInChildren<Renderer>();
        foreach( Renderer comp in rends )
        {
            comp.enabled = false;
        }
    }

    /// <summary>
    /// Undoes ScopeOn and also resets the FOV on all three cameras and the magnification to 1, so
    /// the next time the scope is used it starts unzoomed.
    /// </summary>
    public void ScopeOff()
    {
        myCam.targetTexture = null;
        skyBoxCamera.targetTexture = null;

        HuntController.m.setWeaponRender(true);

        myCam.fieldOfView = defaultFOV;
        weapAndHandsCamera.fieldOfView = myCam.fieldOfView;
        skyBoxCamera.fieldOfView = defaultFOV;
        currentZoomMag = 1f;

        myCam.aspect = oldCameraAspect;
        skyBoxCamera.aspect = oldCameraAspect;
        // CameraClearFlags.Nothing leaves the controller camera's buffer uncleared again.
        HuntController.m._camera.clearFlags = CameraClearFlags.Nothing;

        Renderer[] rends = hands.GetComponentsInChildren<Renderer>();
        foreach (Renderer comp in rends)
        {
            comp.enabled = true;
        }
    }

    private float oldCameraAspect = 0f;
    private bool playedZoomAnim = false;
    /// <summary>
    /// Puts the secondary weapon back at its saved local position and hides it, then snaps the
    /// weapon node to a zero local pose. DoWeaponReady calls this as it finishes.
    /// </summary>
    void playZoomWeaponAnim()
    {
        if( !playedZoomAnim )
        {
            if( !UniqueToolItem.IsNullOrEmpty( PlayerData.m.otherWeapon ) )
            {
                PlayerData.m.otherWeapon.transform.localPosition = wepPos;
                PlayerData.m.otherWeapon.gameObject.SetActive( false );
            }

            if( weaponNode!= null )
            {
                weaponNode.transform.localRotation = Quaternion.Euler( Vector3.zero ); 
                weaponNode.transform.localPosition = Vector3.zero;
            }
        }
    }

    float easeIn;
    void doZoomIn()
    {
    }

    /// <summary>
    /// Weapon-raise intro. It waits until HuntController has a weaponNode and Start is done, then
    /// tilts that node by minus RotateHandsForIntroAmount. Each frame it lerps the local rotation
    /// back toward the saved pose. Unity's quaternion comparison is approximate, so the loop ends
    /// once the rotation is close enough. It then places the weapons, tells HuntController the
    /// zoom-in is complete and switches to playing.
    /// </summary>
    IEnumerator DoWeaponReady()
    {
        while( HuntController.m.weaponNode == null || !startDONE )
        {
            // yield return 0 waits one frame.
            yield return 0;    
        }
        
        HandEndPos = HuntController.m.weaponNode.transform.localRotation;

        HuntController.m.weaponNode.transform.Rotate( -RotateHandsForIntroAmount );
        
        while( HuntController.m.weaponNode.transform.localRotation != HandEndPos )
        {
            Vector3 AmountToRotate = Time.deltaTime * RotateHandsForIntroAmount;

            // A deltaTime*4 lerp closes a fixed share of the remaining angle each frame, about
            // 6.7% at 60 fps, so the motion eases out.
            HuntController.m.weaponNode.localRotation = Quaternion.Lerp( HuntController.m.weaponNode.localRotation, HandEndPos, Time.deltaTime * 4f );
            
            yield return 0;
        }

        playZoomWeaponAnim();
        HuntController.m.CameraZoomInComplete();
        camMode = HuntCamera.cameraModes.playing;
    }
    
    bool doubleTap = false;
    /// <summary>
    /// Input is read in Update so that trackProjectile, which runs in LateUpdate, sees this frame's
    /// double tap.
    /// </summary>
    void Update()
    {
        doubleTap = INPUT.doubleTap;
    }
    
    /// <summary>
    /// Runs after the other Update methods so the camera uses final positions. zoomIn returns early
    /// after the optional intro, skydome and recoil steps, and slow motion with a projectile
    /// returns early after the FOV ease and tracking. Otherwise trackMode is cleared, the mode
    /// switch runs, the skybox FOV is synced and the active doobers are updated.
    /// </summary>
    void LateUpdate()
    {
        if (camMode == cameraModes.zoomIn)
        {
            if (doCameraZoom)
                doZoomIn();

            if (SkyDome.m != null)
                SkyDome.m.updateSkydome();

            // Recoil and offsets still update during zoomIn, so the weapon node keeps its rest
            // pose.
            updateRecoilAndOffsets();
            return;
        }

        if ( sloMo && projectile != null )
        {
            // Eases the FOV 2% of the gap toward defaultFOV each frame. With defaultFOV 60 and
            // slow motion starting at 85, the first frame gives 85 - 25*0.02 = 84.5.
            sloMoFOV += (defaultFOV - base.camera.fieldOfView) * 0.02f;
            myCam.fieldOfView = skyBoxCamera.fieldOfView = weapAndHandsCamera.fieldOfView = sloMoFOV;
            trackProjectile();
            SkyDome.m.updateSkydome();
            
            // The zoom sound loop is paused while the kill cam runs.
            if( scopeZoomSound != null && scopeZoomSound.isPlaying )
            {
                scopeZoomSound.Pause();
            }
            return;
        }
        
        trackMode = trackBulletMode.none;
        switch (camMode)
        {
        case cameraModes.zoomIn:
            WobbleCamera();
            updateWeaponSwap();
            updateRecoilAndOffsets();
            break;
        case cameraModes.playing:
            Update_CamModePlaying();
            WobbleCamera();
            updateWeaponSwap();
            updateRecoilAndOffsets();
            break;
        // Dying and dead skip updateRecoilAndOffsets, which would otherwise overwrite the weapon
        // node's dying pose.
        case cameraModes.dying:
            Update_CamModeDying();
            break;
        case cameraModes.dead:
            Update_CamModeDead();
            break;
        default:
            WobbleCamera();
            updateWeaponSwap();
            updateRecoilAndOffsets();
            break;
        }
        // Keeps the skybox FOV equal to the main camera after any zoom change this frame.
        skyBoxCamera.fieldOfView = myCam.fieldOfView;
        // Walks the list from the end, dropping null entries and updating the rest.
        for (int i = KillStreakScript.m.ActiveDoobers.Count -1; i >= 0; i-- )
        {
            if (KillStreakScript.m.ActiveDoobers[i] == null)
            {
                KillStreakScript.m.ActiveDoobers.Remove(KillStreakScript.m.ActiveDoobers[i]);
                continue;
            }
            KillStreakScript.m.ActiveDoobers[i].UpdateDoober();
        }
    }

    /// <summary>
    /// Adds breathing sway to pivot.forward: a sine offset along world up and a cosine offset along
    /// the camera's right, each scaled by 0.002, weapon statStability and the magnitude field. It
    /// uses real time, so the rate ignores timeScale. It is skipped after idleTime seconds without
    /// input or while the steady-shot boost is on. Example: stability 1 and breatheMag 0.4 give a
    /// peak vertical offset of 0.0008.
    /// </summary>
    void WobbleCamera()
    {
        if (idle < idleTime && !HuntController.m.SteadyShotBoostOn)
        {
            float breatheAmt = HuntController.m.currentWeapon.statStability;
            float sloMoValue = 1.0f;

            float t = Time.realtimeSinceStartup;
            float dx = 0.002f * breatheAmt * sloMoValue * Mathf.Sin( t * breatheFrequency * sloMoValue ) * breatheMag;
            
            Vector3 teleWeast = pivot.forward;
            
            teleWeast += Vector3.up * dx;
            
            dx = 0.002f * breatheAmt * sloMoValue * Mathf.Cos( t * wobbleFrequency * sloMoValue ) * wobbleMag;
            
            teleWeast += transform.right.normalized * dx;
            
            pivot.forward = teleWeast;
        }
    }

    /// <summary>
    /// Turns drag input (doubled) plus joystick axes (times 5) into aim. The pivot forward is
    /// pushed along its right and up by the input times dragSpeed divided by magnification, then
    /// clamped. It also syncs the weapon camera's enabled flag and clip planes, drives scope zoom
    /// while scoped outside slow motion, runs the idle sweep, and eases any upward overshoot back
    /// toward lookUpMax.
    /// </summary>
    void Update_CamModePlaying()
    {
        Vector3 dragXY = INPUT.m.dragXY * 2;

        // Any connected joystick turns on stick input, and its axes are added to the drag.
        if( Input.GetJoystickNames().Length > 0 )
        {
            Vector3 joystickDrag = Vector3.zero;

            joystickDrag.x = Input.GetAxis("Horizontal");
            joystickDrag.y = Input.GetAxis("Vertical");
            float JoyStickSpeed = 5.0f;

            dragXY += joystickDrag * JoyStickSpeed;
        }
        
        weapAndHandsCamera.enabled = myCam.enabled;

        // The clip planes meet at one distance, so the hands and weapon draw only in front of it
        // and the world only beyond it.
        weapAndHandsCamera.farClipPlane = weapCamAndMyCamMeetDist;
        myCam.nearClipPlane = weapCamAndMyCamMeetDist;
        if (HuntController.m.scoped && !HuntController.m.sloMo)
        {
            ScopeZoomControl();
        }
        else
        {
            // Leaving the scope, or entering slow motion, pauses the zoom sound and clears its
            // pause countdown.
            if (scopeZoomSound != null && scopeZoomSound.isPlaying)
            {
                scopeZoomSound.Pause();
                scopeZoomSound_pauseTimer = 0f;
                Debug.Log("===============Turning off Scope Zoom Sound, in slomo");
            }
        }

        if (dragXY.sqrMagnitude > 0f)
        {
            forwardCam = pivot.forward; 
            
            // Example: at 4x magnification the aim moves a quarter as far for the same drag.
            float thresholdZoom = 1f/currentZoomMag;
            
            forwardCam += pivot.right * dragXY.x * dragSpeed * flipXaim * thresholdZoom;
            forwardCam += pivot.up    * dragXY.y * dragSpeed * flipYaim * thresholdZoom;

			// z is floored before normalizing. With lookSideMax 0.2, a direction with z 0.1
			// becomes 0.2, which stops the aim turning past the side limit from world +Z.
			if (forwardCam.z < lookSideMax)
			{
				forwardCam.z = lookSideMax;
			}

			forwardCam.Normalize();
			// The y limits are applied after normalizing, and the pivot's forward setter takes the
			// result as a direction.
			if (forwardCam.y > lookUpMax)
            {
                forwardCam.y = lookUpMax;
            }

			if (forwardCam.y < lookDownMax)
            {
                forwardCam.y = lookDownMax;
            }
            
            pivot.up = Vector3.up;
            pivot.forward = forwardCam;
            idle = 0;
        }
        else if (doIdleCam)
        {
            // Idle time builds only when doIdleCam is set. After idleTime the pivot turns right by
            // rotateIdle*dragSpeed every frame.
            idle += Time.deltaTime;
            if (idle > idleTime && rotateIdle != 0f)
            {
                forwardCam += pivot.right * rotateIdle * dragSpeed;
                pivot.forward = forwardCam;
            }
        }

        // Re-read from the pivot so that this correction also catches tilt from wobble or recoil.
        // The part above lookUpMax shrinks by about 20% of itself per second.
        forwardCam = pivot.forward;
		if (forwardCam.y > lookUpMax)
		{
			forwardCam.y += (lookUpMax - forwardCam.y) * 0.2f * Time.deltaTime;
			pivot.forward = forwardCam.normalized;
		}
    }

    float dyingTimer;

    /// <summary>
    /// Dying sequence. It rolls the pivot until its right vector points at world up or down, and
    /// over half a second lowers and tilts the weapon node. On the first frame it adds a gravity
    /// rigidbody and a bouncy sphere collider to the pivot so the view drops to the ground. When
    /// that rigidbody sleeps, camMode becomes dead.
    /// </summary>
    void Update_CamModeDying()
    {  
        bool effect_rotateCamLikeDeath = false;
        if (effect_rotateCamLikeDeath)
        {
            bool inReach = true;
            
            if (transform.eulerAngles.x > 180f)
            {
                if (transform.eulerAngles.x < 330f)
                {
                    inReach = false;
                }
            }
            
        
            if (inReach)
            {
                transform.Rotate(-25 * Time.deltaTime, 0, 0);
            }
            
            if (pivot.eulerAngles.z < 80f || pivot.eulerAngles.z > 180f)
            {
                pivot.Rotate(0f, 0f, 55 * Time.deltaTime);
            }
        }
        else if (camMode != cameraModes.dead)
        {
            // The target for pivot.right is world up or world down, whichever the pivot already
            // leans toward.
            Vector3 gotoRight = Vector3.up * Mathf.Sign(pivot.right.y);
            if (gotoRight.sqrMagnitude == 0f)
                gotoRight = Vector3.up;
            
            // While the squared gap is above 0.1 it closes at a constant 1.5 per second. Between
            // 0.05 and 0.1 the step is proportional to the gap, and below 0.05 it stops.
            if ((gotoRight - pivot.right).sqrMagnitude > 0.1f)
            {
                pivot.right += (gotoRight - pivot.right).normalized * Time.deltaTime * 1.5f;
            }
            else if ((gotoRight - pivot.right).sqrMagnitude > 0.05f)
            {
                pivot.right += (gotoRight - pivot.right) * Time.deltaTime * 1.5f;
            }
        }
        
        projectileWeapon weap = HuntController.m.currentWeapon;
        dyingTimer += Time.deltaTime;
        // lerp reaches 1 after 0.5 s. At 0.25 s, for example, the weapon is tilted 15, -15, -5
        // degrees and lowered 0.75.
        float lerp = Mathf.Clamp01(dyingTimer * 2);
        weap.swapAngleOffset.x = 30 * lerp;
        weap.swapAngleOffset.y = -30 * lerp;
        weap.swapAngleOffset.z = -10 * lerp;
        weap.swapPositionOffset.y = -1.5f * lerp;
        weaponNode.transform.localRotation = Quaternion.Euler(weap.swapAngleOffset);
        weaponNode.transform.localPosition = HuntController.m.currentWeapon.swapPositionOffset;
        
        // Physics is added only once; later frames find the rigidbody and skip this block.
        if (pivot.rigidbody == null)
        {
            if (!effect_rotateCamLikeDeath || (transform.localEulerAngles.x > 310 && transform.localEulerAngles.x < 345))
            {
                Debug.Log("Make Player fall to ground, lerp=" + lerp);
                Rigidbody rbd = pivot.gameObject.AddComponent<Rigidbody>();
                rbd.interpolation = RigidbodyInterpolation.Interpolate;
                rbd.collisionDetectionMode = CollisionDetectionMode.Continuous;
                rbd.useGravity = true;
                // Only vertical movement is allowed, so the pivot drops straight down without
                // tipping.
                rbd.constraints =
                    RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ |
                    RigidbodyConstraints.FreezeRotation;
                rbd.drag = 1;
                // Bounciness 0.6 with Maximum combine makes the body bounce on landing whatever
                // the ground's material.
                PhysicMaterial material = new PhysicMaterial("NewPhysicMaterial");
                material.bounciness = 0.6f;
                material.bounceCombine = PhysicMaterialCombine.Maximum;
                
                SphereCollider sphereCollider = pivot.gameObject.AddComponent<SphereCollider>() as SphereCollider; 
                sphereCollider.material = material;
                sphereCollider.radius = 0.2f;

                AudioClip DefeatedHitSound = FX.m.sfx_bodyToGround;
                if (DefeatedHitSound != null)
                {
                    AUDIO.m.DelayPlay( DefeatedHitSound, 0.55f );
                }
            }
        }

        // Once the rigidbody sleeps the bounce has settled, and the state becomes dead.
        if (pivot.rigidbody != null && pivot.rigidbody.IsSleeping() )
        {
            camMode = cameraModes.dead;
        }
    }

    void Update_CamModeDead()
    {
    }

    public void updateWeaponSwap()
    {
    }

    /// <summary>
    /// A kick is running while recoilTime is above 0. It grows by deltaTime*recoilSpeed, and the
    /// kick ends above 5, when recoilTime is set to -1.
    /// </summary>
    private float recoilTime = 0f;
    private float recoilSpeed = 2f;
    private float recoilMag = 0f;
    private Vector3 recoilOff = Vector3.zero;
    /// <summary>
    /// Starts a kick of the given size; a negative size, as endDodge uses, moves the weapon forward
    /// and the view down. Starting at 0.2 keeps it inside the recoilTime &gt; 0 test, and oldAng is
    /// zeroed so the pivot change is measured from this kick.
    /// </summary>
    public void doWeaponRecoil( float recoilMagnitude )
    {
        oldAng = 0f;
        recoilMag = recoilMagnitude;   
        recoilTime = 0.2f;
    }

    const float dodgeDistance = 2.0f;
    Vector3 dodgeFacing = Vector3.zero;

    /// <summary>
    /// Length of the current jump. currentDodgeTime counts down from it, and their ratio drives the
    /// hop arc.
    /// </summary>
    public float totalDodgeTime = 0f;
    [HideInInspector] public float currentDodgeTime = 0f;
    [HideInInspector] public bool dodgeRight = true;
    float dodgeY = 0f;

    /// <summary>
    /// Denominator for lean and block progress; doLeanBlock writes it as well.
    /// </summary>
    float totalLeanTime = 0f;
    [HideInInspector] public float currentLeanTime = 0f;
    [HideInInspector] public float currentBlockTime = 0f;

    /// <summary>
    /// Public flags that are true only in the middle of a lean (progress 0.2 to 0.8) or a block
    /// (0.1 to 0.8).
    /// </summary>
    [HideInInspector] public bool leaning = false;
    [HideInInspector] public bool blocking = false;
    /// <summary>
    /// Position the player returns to. It follows the player every frame while no lean is running.
    /// </summary>
    [HideInInspector] public Vector3 dodgeHome;

    /// <summary>
    /// Starts a side lean lasting leanTime and records the start position. updateRecoilAndOffsets
    /// then moves the player along a half-sine arc. The side comes from dodgeRight, which doDodge
    /// sets before calling this.
    /// </summary>
    public float doLeanDodge( bool dodgeRt, float leanTime )
    {
        if (dodgeRight)
            Debug.Log("start doDodge LEAN RIGHT Defense");
        else
            Debug.Log("start doDodge LEAN LEFT Defense");
        totalLeanTime = currentLeanTime = leanTime;
        dodgeHome = player.transform.position;
        return leanTime;
    }

    /// <summary>
    /// Puts the weapon into its block state and holds the block for blockTime, or for the weapon's
    /// nextStateTime when that is over 1 s. It cancels any lean and returns the length used.
    /// </summary>
    public float doLeanBlock( float blockTime )
    {
        Debug.Log("start Blocking Defense");
        HuntController.m.currentWeapon.changeState( projectileWeapon.weaponStates.block );
        if (HuntController.m.currentWeapon.nextStateTime > 1f)
        {
            blockTime = HuntController.m.currentWeapon.nextStateTime;
        }
        currentLeanTime = 0f;
        totalLeanTime = currentBlockTime = blockTime;
        dodgeHome = player.transform.position;
        return blockTime;
    }

    /// <summary>
    /// Entry point for defensive moves. With dodgeType none it returns 0. With leanBlock it runs a
    /// block or a lean lasting dodgeTime*1.4, so dodgeTime 1 returns 1.4. Otherwise it starts a
    /// jump lasting dodgeTime, plays the jump sound at a pitch between 0.9 and 1, and adds a small
    /// recoil.
    /// </summary>
    public float doDodge( bool dodgeRt, float dodgeTime, bool block = false )
    {
        dodgeRight = dodgeRt;
        dodgeFacing = transform.forward;
        dodgeFacing.y = 0;
        dodgeFacing.Normalize();
        if (dodgeType == dodgeTypes.none)
        {
            Debug.LogWarning("DODGING, but no dodgeType set !!!");
            return 0f;
        }
        if (dodgeType == dodgeTypes.leanBlock)
        {
            if (block)
            {
                return doLeanBlock(dodgeTime * 1.4f);
            }
            else
            {
                return doLeanDodge(dodgeRt, dodgeTime *1.4f);
            }
        }

        // Jump Dodge or Block
        totalDodgeTime = currentDodgeTime = dodgeTime;

        // In jump mode a block request still runs the lean block and returns the 1.4-scaled time.
        if (block)
        {
            Debug.LogWarning("should not be here, in Block mode, should be jump-block only !!!");
            doLeanBlock(dodgeTime * 1.4f);
            return dodgeTime * 1.4f;
        }
        else
        {
            if (dodgeRight)
                Debug.Log("start doDodge JUMP RIGHT");
            else
                Debug.Log("start doDodge JUMP LEFT");
            AudioClip clip = FX.m.sfx_playerJump;
            float pitch = UnityEngine.Random.Range(0.9f, 1f);
            AUDIO.m.PlaySound(clip, m.transform.position, pitch, 1f, false, null, 40);
            doWeaponRecoil(1f);
            return dodgeTime;
        }
    }

    /// <summary>
    /// Called when the jump timer runs out. It plays the landing sound, applies a reverse recoil
    /// and queues a sound event at the camera position with HuntController.
    /// </summary>
    public void endDodge()
    {
        float pitch = UnityEngine.Random.Range(0.9f, 1f);
        AudioClip clip = FX.m.sfx_playerLand;
        AUDIO.m.PlaySound(clip, m.transform.position, pitch, 1f, false, null, 40);
        doWeaponRecoil(-1f);
        HuntController.m.QueueEvent(HuntController.events.sound, transform.position);
    }

	/// <summary>
	/// Angle the previous recoil frame added to the pivot. Only the change since then is applied,
	/// so the view follows the curve without drifting.
	/// </summary>
	private float oldAng = 0f;
    /// <summary>
    /// Per-frame weapon and body offsets. The weapon node rests at its captured offset plus the
    /// weapon's statWeaponNodeOffset. During recoil the node is pushed back along z and the pivot
    /// tilts up by the curve 3t/(1+t^4). The method then advances the jump hop and the lean and
    /// block timers, each using progress = 1 - remaining/total.
    /// </summary>
    void updateRecoilAndOffsets()
    {
        Vector3 weaponOffset = Vector3.zero;
        if( HuntController.m != null && HuntController.m.currentWeapon != null )
        {
            weaponOffset = HuntController.m.currentWeapon.statWeaponNodeOffset;
        }

        if (recoilTime > 0f)
        {
            recoilTime += Time.deltaTime * recoilSpeed;
            if (recoilTime > 5f)
            {
                recoilTime = -1f;

                weaponNode.transform.localPosition = weaponNodeOffset + weaponOffset;

                recoilOff = Vector3.zero;
                return;
            }
            else
            {

                float time = recoilTime;
                // The curve is about 0.6 at t=0.2, peaks near 1.71 at t=0.76 and falls to about
                // 0.024 at t=5, when the kick ends. At recoilSpeed 2 that takes 2.4 s.
                float amount = (3f * time) / (1f+Mathf.Pow(time, 4) );
                Vector3 doGun = weaponNodeOffset + weaponOffset;
                
                // With recoilMag 1 at the peak, the weapon moves back 1.71*0.015, about 0.026
                // units.
                doGun.z -= amount * recoilMag * 0.015f;
                
                recoilOff = doGun;
                
                weaponNode.transform.localPosition = doGun;
                
                float angAmt = amount * recoilMag*0.05f;
                
                Vector3 camPivot = pivot.forward; 
                
                float dif = angAmt - oldAng;
                camPivot += transform.up * dif;
                camPivot.Normalize();
                
                // Caps the recoil lift so the y of the normalized view direction is at most 0.6.
                if (camPivot.y > 0.6f)
                {
                    camPivot.y = 0.6f;
                }
                
                camPivot.Normalize();
                pivot.forward = camPivot;
                
                oldAng = angAmt;
            }
        }
        else
        {
            weaponNode.transform.localPosition = weaponNodeOffset + weaponOffset;
        }

        if (currentDodgeTime > 0)
        {
            currentDodgeTime -= Time.deltaTime;

            // Height is 0.3*sin(progress*180 degrees), so the player is 0.3 up mid-jump. The
            // height is written as an absolute world y.
            float lerp = 1f - (currentDodgeTime / totalDodgeTime);
            // On expiry lerp is set to 0, so the write below puts the player back at y 0.
            if (currentDodgeTime <= 0f)
            {
                lerp = 0f;
                dodgeY = 0f;
                endDodge();
                currentDodgeTime = 0f;
            }
            dodgeY = 0.3f * Mathf.Sin(lerp * 180 * Mathf.Deg2Rad);
            
            Vector3 pos = player.transform.position;
            pos.y = dodgeY;
            player.transform.position = pos;
        }

        if (currentLeanTime > 0)
        {
            currentLeanTime -= Time.deltaTime;
            
            // The lean follows the same half-sine. At progress 0.5 the player is 1 unit to the
            // side and 0.35 below dodgeHome, mirrored for a left lean.
            float lerp = 1f - (currentLeanTime / totalLeanTime);

            if (lerp > 0.2f && lerp < 0.8f)
                leaning = true;
            else
                leaning = false;
        
            Vector3 offset = Vector3.zero;
        
            offset.y = -0.35f * Mathf.Sin( lerp * 180 * Mathf.Deg2Rad );
            offset.x =  1f * Mathf.Sin( lerp * 180 * Mathf.Deg2Rad );
            if (!dodgeRight)
                offset.x *= -1f;

            player.transform.position = dodgeHome + offset;

            // On expiry the player snaps exactly to dodgeHome.
            if (currentLeanTime <= 0f)
            {
                lerp = 0f;
                currentLeanTime = 0f;
                player.transform.position = dodgeHome;
            }
        }
        else
        {
            // While no lean runs, dodgeHome follows the player, so the next lean starts from the
            // current spot.
            dodgeHome = player.transform.position;
        }

        if (currentBlockTime > 0)
        {
            currentBlockTime -= Time.deltaTime;
            
            // totalLeanTime here is the block length that doLeanBlock stored.
            float lerp = 1f - (currentBlockTime / totalLeanTime);
            
            if (lerp > 0.1f && lerp < 0.8f)
                blocking = true;
            else
                blocking = false;
            

            // When the block ends, the lean timer is cleared and the player goes back to
            // dodgeHome.
            if (currentBlockTime <= 0f)
            {
                lerp = 0f;
                currentLeanTime = 0f;
                player.transform.position = dodgeHome;
            }
        }

    }

    /// <summary>
    /// Looping zoom sound, created on the first zoom change and reused. It pauses 0.1 s after the
    /// zoom stops changing.
    /// </summary>
    AudioSource scopeZoomSound;
    float scopeZoomSound_pauseTimer;
    
    /// <summary>
    /// Sets magnification and FOV while scoped. zoomValue is fixed at 1, so currentZoomMag works
    /// out to maxZoom, or maxZoom+2 with the 2x boost. FOV is defaultFOV divided by that, clamped
    /// to 1..180: defaultFOV 60 with maxZoom 4 gives 15, or 10 with the boost. The dial keeps its
    /// starting x and y, with z clamped to the dial range.
    /// </summary>
    void ScopeZoomControl()
    {
        float zoomLowerLim = HuntController.m.currentWeapon.maxZoom;
		float zoomUpperLim = HuntController.m.currentWeapon.maxZoom;

        zoomValue = 1f;
		float zoomAmount = zoomLowerLim;
		
        if (HuntController.m.Scope2xBoostOn)
        {
            zoomAmount += 2.0f;
        }

        zoomAmount -= zoomUpperLim;
        Vector3 zoomRot = zoomDialPivot.eulerAngles;

        zoomRot.x = zoomPivotEulerStart.x;
        zoomRot.y = zoomPivotEulerStart.y;
		
        float oldZ = zoomValue;
        
        zoomRot.z = Mathf.Clamp(zoomRot.z, dialMinRot, dialMaxRot );
        
        zoomDialPivot.eulerAngles = zoomRot;
		zoomValue = Mathf.Clamp( zoomValue, 0, 1 );

		currentZoomMag = zoomUpperLim + zoomValue * zoomAmount;

        myCam.fieldOfView = Mathf.Clamp( defaultFOV / currentZoomMag, 1, 180 );

        weapAndHandsCamera.fieldOfView = myCam.fieldOfView;

        // When zoomValue changes, the loop plays or resumes at pitch 0.9 for a decrease and 1 for
        // an increase, and the 0.1 s pause countdown restarts.
        if (zoomValue != oldZ)
        {
            if( scopeZoomSound == null )
            {
                // PlaySound can return null; then no source is kept and the next change tries
                // again.
                var BulShootSFXPlay = AUDIO.m.PlaySound(FX.m.sfx_scopeZooming ,transform.position, 1f, 0.7f, true, gameObject, 200);
                if( BulShootSFXPlay != null )
                {
                    scopeZoomSound = BulShootSFXPlay.audio;
                }
            }
            if (scopeZoomSound != null)
            {
                scopeZoomSound.pitch = zoomValue < oldZ ? 0.9f : 1f;
                if (!scopeZoomSound.isPlaying)
                {
                    scopeZoomSound.Play();
                }
            }
            scopeZoomSound_pauseTimer = 0.1f;
        }
        else if (scopeZoomSound_pauseTimer > 0f)
        {
            scopeZoomSound_pauseTimer -= Time.deltaTime;
            if (scopeZoomSound_pauseTimer <= 0f && scopeZoomSound != null)
            {
                scopeZoomSound.Pause();
            }
        }
    }

    void PinchToZoomControl()
    {
    }

    Projectile projectile;
    bool bigAnimal;
    float sloMoFOV;
    
    /// <summary>
    /// Starts the kill cam for a projectile. It flags big animals, which get a wider x-ray
    /// distance, saves the local rotation and shows the weapon. It then unparents the camera so
    /// tracking can move it in world space, widens the FOV by 25 degrees and records the world
    /// position for StopSloMo. LateUpdate tracks only while sloMo is true and projectile is set.
    /// </summary>
    public void StartSloMo(Projectile proj)
    {
        Debug.Log("START SLOMO  HuntCamera.StartSloMo()");
        
        projectile = proj;
        
        sloMo = true;
        
        bigAnimal = false;
        
        if (projectile.targetAnimal != null && projectile.targetAnimal.bigAfrica)
        {
            bigAnimal = true;
        }
        
        lastOrientation  = transform.localRotation;
        
        HuntController.m.setWeaponRender( true );

        transform.parent = null;

        float fov = defaultFOV + 25;
        myCam.fieldOfView      = sloMoFOV = fov;

        homePos = transform.position;
    }  
    
    /// <summary>
    /// Reverses StartSloMo: the main and weapon FOV go back to default, then the camera is
    /// reparented and its local rotation and world position restored. The next LateUpdate resyncs
    /// the skybox FOV.
    /// </summary>
    public void StopSloMo()
    {
        sloMo                = false;
        myCam.fieldOfView    = defaultFOV;
        weapAndHandsCamera.fieldOfView = myCam.fieldOfView;
        HuntController.m.setWeaponRender(true);
        transform.parent     = myParent;
        transform.localRotation  = lastOrientation;
        transform.position       = homePos;
    }
    
    /// <summary>
    /// Picks a kill-cam mode at random from followSide to pullBack, or viewKillXray when the impact
    /// is under 10 units away. The x-ray side comes from successive 20% rolls: left 20%, right 16%,
    /// rightLow 12.8%, leftLow about 10.2%, and front the remaining 41%. startingOffset becomes the
    /// gap from projectile to camera, shifted for arrows, so tracking begins from the current view.
    /// </summary>
    void chooseTrackMode()
    {
        int max = (int)trackBulletMode.zoomIn;
        trackMode = (trackBulletMode)UnityEngine.Random.Range((int)trackBulletMode.followSide, max);

        if( projectile.rangeToImpact < 10f )
        {
            trackMode = trackBulletMode.viewKillXray;
        }

        if ( UnityEngine.Random.value < 0.2f )
        {
            xRayView = xRayViews.left;  
            startingOffset = 0.3f * -transform.forward - 0.2f * transform.right;
        }
        else if (UnityEngine.Random.value < 0.2f )
        {
            xRayView = xRayViews.right;
            startingOffset = 0.3f * -transform.forward + 0.2f * transform.right;
        }
        else if (UnityEngine.Random.value < 0.2f)
        {
            xRayView = xRayViews.rightLow;  
            startingOffset = 0.3f * -transform.forward + 0.2f * transform.right;
        }
        else if (UnityEngine.Random.value < 0.2f )
        {
            xRayView = xRayViews.leftLow;
            startingOffset = 0.3f * -transform.forward - 0.2f * transform.right;
        }
        else
        {
            xRayView = xRayViews.front;
            startingOffset = 0.25f * -transform.forward - 0.25f * transform.right;
        }

        startingOffset = transform.position - projectile.transform.position;

        if (projectile.arrow)
        {
            startingOffset += 0.3f * transform.forward;
            startingOffset -= 0.15f * transform.right;
            startingOffset += 0.2f * transform.up;
        }

        Debug.LogWarning("KILL CAM trackMode = " + trackMode);
        easeIn = 0f;
    }
    
    private Vector3 startingOffset;
    float freqOff;
    /// <summary>
    /// Places the camera for the current mode on each slow-motion frame. X-ray views sit around the
    /// impact point. Pull-back modes blend from one offset to another as real slow-motion time
    /// passes. Swing, bulletCam and followSide ride just behind the projectile. Modes other than
    /// x-ray add sine sway and the decaying startingOffset, and then the camera looks at the chosen
    /// point.
    /// </summary>
    void trackProjectile()
    {
        if (trackMode == trackBulletMode.none)
        {
            chooseTrackMode();
        }

        // Within 2 units of impact, x-ray is turned on once for the target and the mode locks to
        // viewKillXray. Otherwise a double tap moves the projectile ahead with skipToTarget(2f).
        if (projectile.rangeToImpact <= 2)
        {
            if (trackMode != trackBulletMode.viewKillXray)
            {
                if (projectile.targetAnimal != null)
                {
                    projectile.targetAnimal.ActivateXray(true);
                }
                trackMode = trackBulletMode.viewKillXray;
            }
        }
        else if ( doubleTap )
        {
            projectile.skipToTarget(2f);
        }

        float freq     = 0f, 
            ampLeftRight = 0f, 
            freqUpDown   = 0f, 
            ampUpDown    = 0f;

        Vector3 dirNorm = projectile.move.normalized;

        // Horizontal right vector, from turning the flight direction 90 degrees about y: flight
        // along +Z gives +X. Purely vertical flight gives zero, and Normalize leaves it zero.
        Vector3 rightNorm = new Vector3(dirNorm.z, 0f, -dirNorm.x);
        rightNorm.Normalize ();
        Vector3 impactPoint = projectile.targetImpactPos;

        Vector3 lookAtPoint = impactPoint;
        Vector3 pos = impactPoint;

        if (trackMode == trackBulletMode.viewKillXray)
        {
            // Distance is 1.35, or 2 for big animals. The right view, for example, sits 1.215 back
            // along the flight, 1.35 to the right and 0.2 up from the impact.
            float dist = weapCamAndMyCamMeetDist;
            if (bigAnimal)
            {
                dist = 2f;
            }

            if ( xRayView == xRayViews.right)
            {
                pos -= dirNorm * dist * 0.9f;
                pos += rightNorm * dist;
                pos.y += 0.2f;
            }
            else if ( xRayView == xRayViews.left )
            {
                pos -= dirNorm * dist * 0.9f;
                pos -= rightNorm * dist;
                pos.y += 0.2f;
            }
            else if (xRayView == xRayViews.rightLow)
            {
                pos -= dirNorm * dist * 0.95f;
                pos += rightNorm * dist * 0.7f;
                pos.y += -0.1f;
            }
            else if (xRayView == xRayViews.leftLow)
            {
                pos -= dirNorm * dist * 0.95f;
                pos -= rightNorm * dist * 0.7f;
                pos.y += -0.1f;
            }
            else
            {
                pos -= dirNorm * dist * 0.95f;
                pos -= rightNorm * dist * 0.1f;
                pos.y += 0.7f;
            }

            lookAtPoint = projectile.targetImpactPos;
        }
        else if (trackMode == trackBulletMode.pullBackRight ||
                 trackMode == trackBulletMode.pullBackLeft ||
                 trackMode == trackBulletMode.pullBack ||
                 trackMode == trackBulletMode.zoomIn
            )
        {
            // zoom/pull cam back to show bullet passing
            Vector3 bulletPos   = projectile.transform.position;
            Vector3 fromTargetWhere = Vector3.zero;
            Vector3 fromBullet  = Vector3.zero;
            float easeOut   = 0f;

            float easeInAmount = 0.6f;
            // Nothing eases until 0.6 s of real slow-motion time. easeIn then reaches 1 after
            // another 2/3 s, and easeOut after 4/3 s for zoomIn or 8/3 s for the other modes.
            if( HuntController.m.sloMoRealTime > easeInAmount )
            {
                if( trackMode == trackBulletMode.zoomIn )
                {
                    easeOut   = 1.5f * (HuntController.m.sloMoRealTime - easeInAmount)/2f;
                    ampLeftRight = 0.14785f;
                    freq = 0.0025f;
                    freqUpDown = 0.1545f;
                    ampUpDown = 0.001f;
                    freqOff = -1.5707964f;
                }
                else
                    easeOut = 1.5f * (HuntController.m.sloMoRealTime - easeInAmount)/4f;

                easeIn = Mathf.Clamp01( 1.5f * (HuntController.m.sloMoRealTime - easeInAmount) );
            }
            
            easeOut = Mathf.Clamp01(easeOut);

            lookAtPoint = projectile.transform.position;
            lookAtPoint.y += 0.1f;
            lookAtPoint += dirNorm * 0.4f;
            
            if (trackMode == trackBulletMode.zoomIn && projectile.arrow )
            {
                fromTargetWhere += dirNorm * 0.3f;
                fromTargetWhere -= rightNorm * 0.2f;
                fromTargetWhere += transform.up * 0.15f;
                
                lookAtPoint.y += 0.35f;
            }

            if (trackMode == trackBulletMode.pullBack)
            {
                fromTargetWhere = -dirNorm * 0.25f;
                fromTargetWhere -= rightNorm * 0.1f;
                fromTargetWhere += transform.up * 0.15f;
                
                if (projectile.arrow)
                {
                    fromTargetWhere += dirNorm * 0.2f;
                    fromTargetWhere -= rightNorm * 0.1f;
                    fromTargetWhere += transform.up * 0.15f;
                }
                
                fromBullet = -dirNorm * 0.6f;
                fromBullet += transform.up * 0.25f;
            }
            else if (trackMode == trackBulletMode.pullBackRight)
            {
                fromTargetWhere = -dirNorm * 0.25f;
                fromTargetWhere -= rightNorm * 0.15f;
                fromTargetWhere += transform.up * 0.13f;

                if (projectile.arrow)
                {
                    fromTargetWhere += dirNorm * 0.2f;
                    fromTargetWhere -= rightNorm * 0.1f;
                    fromTargetWhere += transform.up * 0.15f;
                }
                
                fromBullet = -dirNorm * 0.6f;
                fromBullet += rightNorm * 0.25f;
                fromBullet += transform.up * 0.25f;
            }
            else if (trackMode == trackBulletMode.pullBackLeft)
            {
                fromTargetWhere = -dirNorm * 0.25f;
                fromTargetWhere += rightNorm * 0.15f;
                fromTargetWhere += transform.up * 0.13f;

                if (projectile.arrow)
                {
                    fromTargetWhere += dirNorm * 0.25f;
                    fromTargetWhere += rightNorm * 0.15f;
                    fromTargetWhere += transform.up * 0.17f;
                }
                
                fromBullet = -dirNorm * 0.6f;
                fromBullet -= rightNorm * 0.25f;
                fromBullet += transform.up * 0.25f;
            }
            else
            {
                fromTargetWhere = -dirNorm * 0.4f;
                fromTargetWhere -= rightNorm * 0.1f;
                fromTargetWhere += transform.up * 0.3f;
                fromBullet      = -dirNorm * 0.045f;
                fromBullet         += transform.up * 0.015f;

                lookAtPoint = projectile.transform.position + dirNorm * 1f;
                lookAtPoint.y += 0.1f;
            }

            // The blend factor is easeOut*easeIn, so the camera starts at fromTargetWhere relative
            // to the bullet and slides to fromBullet.
            bulletPos += Vector3.Lerp(fromTargetWhere, fromBullet, easeOut * easeIn);
            pos = bulletPos; 

        }
        else if (trackMode == trackBulletMode.swingLeftRight)
        {
            // Swing out to side while tracking projectile
            transform.forward = projectile.move.normalized;
            
            pos = projectile.transform.position;
            pos -= transform.forward * 0.13f;
            pos += transform.up * 0.025f;
            
            // Looks 2 units ahead and slightly low while the sway below swings the camera from
            // side to side.
            lookAtPoint = pos + transform.forward * 2f;
            lookAtPoint.y -= 0.05f;
            
            ampLeftRight = 0.12f;
            freq         = 0.05f;
            
            freqUpDown   = 0.0845f;
            ampUpDown    = 0f;
            freqOff = -1.5707964f;
        }
        else if (trackMode == trackBulletMode.bulletCam)
        {
            transform.forward = projectile.move.normalized;
            
            pos = projectile.transform.position;
            
            pos -= transform.forward * 0.045f;
            pos += transform.up * 0.015f;
            
            lookAtPoint = pos + transform.forward * 10f;
            // Looks 10 units ahead at the impact height, so the view levels toward the target.
            lookAtPoint.y = projectile.targetImpactPos.y;
            ampLeftRight = 0.14785f;
            freq = 0.002f;
            
            freqUpDown   = 0.1545f;
            ampUpDown    = 0.002f;
            freqOff = 0f;
        }

        else
        {
            transform.forward = projectile.move.normalized;
            
            pos = projectile.transform.position;
            pos -= dirNorm * 0.1f;
            pos -= rightNorm * 0.03f;
            pos += transform.up * 0.02f;
            
            lookAtPoint = pos + dirNorm * 100f;
            lookAtPoint.y = projectile.targetImpactPos.y;
            
            ampLeftRight = 0.07785f;
            freq = 0.006f;
            
            freqUpDown =   0.08453f;
            ampUpDown = 0.005f;
            // Picks a random phase from 0 to 9 and keeps it while freqOff is non-zero.
            if (freqOff == 0f)
                freqOff = UnityEngine.Random.Range(0, 10);
            
        }
        
        if (trackMode != trackBulletMode.viewKillXray)
        {   
            if (freq > 0f)
            {
                // In this formula freq is the side amplitude and ampLeftRight the cycles per real
                // slow-motion second, and likewise ampUpDown and freqUpDown for vertical sway.
                // followSide, for example, sways ±0.006 about 0.078 times a second.
                float dx = freq * Mathf.Sin ( freqOff +  HuntController.m.sloMoRealTime * ampLeftRight *3.1415927f * 2f);
                pos += dx * rightNorm;
            }
            
            if (ampUpDown > 0f)
            {
                float dx = ampUpDown * Mathf.Sin ( freqOff +  HuntController.m.sloMoRealTime * freqUpDown *3.1415927f * 2f);
                pos += dx * transform.up;
            }
            
            if (projectile.arrow)
            {
                // Arrows are followed from a further 0.35 back.
                pos -= dirNorm * 0.35f;
            }
            pos += startingOffset;
        }

        // startingOffset shrinks 7% each frame, so the camera glides from the old view onto the
        // track; about 11% remains after 30 frames.
        startingOffset *= 0.93f;
        transform.position   = pos;
        transform.forward    = (lookAtPoint - transform.position).normalized;
    }

    /// <summary>
    /// Returns true when objTran is within about 20 degrees of the camera's forward. The dot
    /// product of two unit vectors is the cosine of the angle between them, and 0.9397 is the
    /// cosine of 20 degrees. An object at the camera's own position gives a zero direction and
    /// returns false.
    /// </summary>
    public bool AimingAtObject( Transform objTran )
    {
        Vector3 targetDir = (objTran.position - transform.position).normalized;
        float angleLimitVal = 0.9397f;
        float dot = Vector3.Dot( transform.forward, targetDir );

        if( dot > angleLimitVal )
        {
            return true;
        }
        return false;
    }

    public void setDodgeType( dodgeTypes typ )
    {
        dodgeType = typ;
    }
}
