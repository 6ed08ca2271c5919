/*
 * Turns Unity touches, or mouse buttons in PC_MimicDeviceInput, into Cursor records in the static
 * Cursors dictionary, keyed by finger id or mouse button index. Other code reads these along with
 * the static results swipe, doubleTap, dragXY and tapObj. Each Update first drops the cursors
 * queued in Remove_Cursors, then updates or creates cursors and expires old double-tap trackers.
 * It then goes over every cursor to add up drag, detect a double tap, advance the swipe state and
 * raycast through the GUI camera. DoRayCast sends OnCursor messages to the objects it hits and
 * queues finished cursors for removal on the next frame. LateUpdate clears the one-frame flags
 * after every Update has had the chance to read them.
 */
using System.Collections.Generic;
using UnityEngine;

public class INPUT : MonoBehaviour
{
    /// <summary>
    /// Trackers expire once this many frames have passed since their downFrame, counted with
    /// Time.frameCount rather than real time.
    /// </summary>
    public const int frameDeltaToDoubleTap = 15;
    /// <summary>
    /// Largest distance allowed between the two taps of a double tap, as a fraction of
    /// Screen.width; on a screen 1080 pixels wide that is 54 pixels.
    /// </summary>
    public const float doubleTapMaxMoveDelta = 0.05f;
    /// <summary>
    /// When false, cursors in the Moved phase are not raycast, so OnCursorDrag is never sent and
    /// the touched object is not refreshed while a finger drags.
    /// </summary>
    public static bool rayCastOnDrag = false;
    /// <summary>
    /// Created in Awake and emptied by ClearInput; keys are touch fingerIds, or mouse buttons 0-2
    /// when mouse input is mimicked.
    /// </summary>
    public static Dictionary<int, Cursor> Cursors;
    /// <summary>
    /// Copied into the instance field menu on each Update; LEVEL sets it to Loading while a level
    /// loads and back to None when loading finishes.
    /// </summary>
    public static Menu MENU = Menu.None;
    /// <summary>
    /// Cleared in LateUpdate, so a true value lasts at most until the end of the frame in which it
    /// was set.
    /// </summary>
    public static bool ACTIVATION_KEY = false;
    /// <summary>
    /// Gates all swipe tracking in Update; while it is false numSwipes stays zero, so this class
    /// only ever resets swipe to None.
    /// </summary>
    public static bool runSwipeCode = false;
    public static swipeDirections swipe;
    /// <summary>
    /// Set in Update when a release completes a double tap and cleared in LateUpdate, so it is true
    /// for one frame only.
    /// </summary>
    public static bool doubleTap = false;
    /// <summary>
    /// Pending first taps: one is added for each Began cursor that has no button, and each is
    /// removed after frameDeltaToDoubleTap frames or by ClearInput.
    /// </summary>
    public static List<DoubleTapTracker> doubleTapTracker = new List<DoubleTapTracker>();

    /// <summary>
    /// Set back to true on every scene load; while it is true, an Escape release under the
    /// conditions checked in Update makes that Update return before any touch is processed.
    /// </summary>
    public static bool acceptBackButton = true;
    public static bool doSceneCamRay = false;

	// Keep track of object we're interacting with the most recently
	[HideInInspector] public static GameObject tapObj = null;
    
    /// <summary>
    /// Static, so it outlives scene changes; findCam looks it up again in Awake, after each load,
    /// and whenever Update finds it null.
    /// </summary>
    static Camera _touchCamera;
    public static Camera touchCamera
    {
        get { return _touchCamera; } 
        set { _touchCamera = value; }
    }
    /// <summary>
    /// Per-instance copy of touchCamera, refreshed each Update; this copy is what DoRayCast
    /// receives.
    /// </summary>
    public Camera touchCam;
    public Menu menu;
    public tk2dSprite m_Sprite;
    
    /// <summary>
    /// Cursor keys queued for removal by DoRayCast and PC_MimicDeviceInput and drained at the start
    /// of the next Update, so a cursor stays in Cursors for the frame that reports its Ended phase.
    /// </summary>
    List<int> Remove_Cursors;
    /// <summary>
    /// Bitmask for the GUI and GUIPOPUP layers, or -1 (every layer) after findCam falls back to
    /// Camera.main.
    /// </summary>
    protected int Layer_Mask;
    
    Camera sceneCamera;
    int sceneLayerMask;

    /// <summary>
    /// Set in Awake to the last INPUT that woke up.
    /// </summary>
    public static INPUT m;
    /// <summary>
    /// Average per-frame movement of the cursors that moved this frame, in screen pixels scaled by
    /// dragSpeed; zeroed at the start of each Update.
    /// </summary>
    [HideInInspector] public Vector3 dragXY;
    [HideInInspector] public int numDrags;
	/// <summary>
	/// Fraction of Screen.width a swipe must cover to count; on a 1000-pixel screen that is 80
	/// pixels.
	/// </summary>
	float minSwipeLength = 0.08f;
	/// <summary>
	/// Number of Moved cursors the swipe code saw this frame; the next Update reads it to decide
	/// whether swipe is kept.
	/// </summary>
	int numSwipes;

	[HideInInspector] public float dragSpeed = 1;
	
	void Awake()
	{
        m = this;
        
        if (m_Sprite != null)
            Destroy(m_Sprite.gameObject);
        
        Cursors = new Dictionary<int, Cursor>();
        Remove_Cursors = new List<int>();
        // Each layer index becomes one bit, and together the two bits limit the raycast to the GUI
        // and GUIPOPUP layers.
        Layer_Mask = 1 << LayerMask.NameToLayer("GUI");
        Layer_Mask += 1 << (LayerMask.NameToLayer("GUIPOPUP") & 31);

        findCam();
    }

    /// <summary>
    /// The GUI camera belongs to the scene, so it has to be found again after every load.
    /// </summary>
    void OnLevelWasLoaded(int i)
    {
        acceptBackButton = true;
        findCam();
    }

    /// <summary>
    /// Looks for the camera by object name, trying GUICamera before Hunting GUI Camera; when
    /// neither gives a camera, Camera.main is used and the mask is widened to every layer.
    /// </summary>
    void findCam()
    {
        GameObject foo = GameObject.Find("GUICamera");
        if (foo == null)
        {
            foo = GameObject.Find("Hunting GUI Camera");
        }

        if (foo != null)
        {
            touchCamera = foo.GetComponent<Camera>();
        }

        if (touchCamera == null)
        {
            Debug.LogWarning("WARNING, INPUT.cs couldn't find 'GUICamera' or 'Hunting GUI Camera'  defaulting to use main scene camera");
            touchCamera = Camera.main;
            Layer_Mask = -1;
        }
    }

    /// <summary>
    /// Only stores the camera and mask; nothing in this class reads them.
    /// </summary>
    public void SetSceneCam(Camera cam, int layerMask)
    {
        sceneCamera = cam;
        sceneLayerMask = layerMask;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so these flags can be read for the whole
    /// frame in which they were set and are false when the next frame starts.
    /// </summary>
    void LateUpdate()
    {
        ACTIVATION_KEY = false;
        doubleTap = false;
    }

    /// <summary>
    /// Drops all cursors and trackers without sending OnCursorUp or OnCursorExit and without
    /// cancelling buttons, because only the removal loop in Update calls CancelButton.
    /// </summary>
    public void ClearInput()
    {
        Debug.Log("clear INPUT");
        if (Cursors.Count > 0)
        {
            Cursors.Clear();
        }

        if (doubleTapTracker.Count > 0)
        {
            doubleTapTracker.Clear();
        }
    }
    
    /// <summary>
    /// The order of steps matters: removals queued last frame are applied before touches are read,
    /// so a finger id reused by a new touch starts a fresh Began cursor.
    /// </summary>
    public void Update()
    {
        // Reset this every frame
        tapObj = null;
        
        // catch the back button on Android	
        if (Input.GetKeyUp(KeyCode.Escape) && LEVEL.m && LEVEL.m.LoadingScreen_Camera)
        {
            Debug.Log("Got escape key up");
            // Processing stops only if the loading camera is off, all bundles are loaded, a menu
            // is current and acceptBackButton is set; tapObj has already been reset by this point.
            if (!LEVEL.m.LoadingScreen_Camera.enabled)
            {
                Debug.Log("Loading Screen camera is turned off ");
                if (DATA.m.allBundlesLoaded)
                {
                    Debug.Log("bundles are loaded");
                    if (MenuController._currentMenu != null)
                    {
                        Debug.Log("Menu controller is not null");
                        if (acceptBackButton)
                        {
                            Debug.Log("accept back buttons right now");
                            Debug.LogWarning("quit touch input early !!");
                            return;
                        }
                    }
                }
            }
        }
        
        touchCam = touchCamera;
        menu = MENU;
        // A swipe set during the previous frame survives only if that frame counted at least one
        // Moved cursor; otherwise it is reset to None here, before this frame's count begins.
        if (numSwipes == 0)
            swipe = swipeDirections.None;
        numSwipes = 0;
        
        // If no camera can be found, the whole frame is skipped and Cursors is left untouched.
        if (touchCamera == null)
        {
            Debug.LogWarning("touch camera is NULL !!");
            findCam();
            if (touchCamera == null)
            {
                return;
            }
        }
        // Clear out Cursors assigned to finished Touches
        List<int> whatsRemoved = Remove_Cursors;
        // Any button a removed cursor was holding is cancelled before the cursor is dropped.
        foreach(int id in whatsRemoved)
        {
            if( Cursors.ContainsKey(id) )
            {
                Cursor c        = null;
                Cursors.TryGetValue(id, out c);
                if (c != null && c.buttonTouched != null)
                {
                    c.buttonTouched.CancelButton(true);
                }
                Cursors.Remove(id);
            }
        }
        // A new list replaces the drained one, so ids queued later in this frame wait for the next
        // Update.
        Remove_Cursors = new List<int>();
        
        dragXY = Vector3.zero;
        numDrags = 0;
        
        if (Input.touchCount > 0)
        {
            // Setup or Modify Cursors based on touches and what phase they are in
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch currTouch = Input.GetTouch(i);
                
                // For a known finger, current moves into last so that the drag and swipe code can
                // use the movement within one frame.
                if( Cursors.ContainsKey(currTouch.fingerId) )
                {
                    Cursors[currTouch.fingerId].touch_phase      = currTouch.phase;
                    Cursors[currTouch.fingerId].last_position    = Cursors[currTouch.fingerId].current_position;
                    Cursors[currTouch.fingerId].current_position = currTouch.position;
                } else {
                    // A new finger always starts as Began, whatever phase Unity reports, with its
                    // start, last and current positions all equal.
                    Cursor newCursor            = new Cursor();
                    newCursor.current_position  = newCursor.start_position = newCursor.last_position = currTouch.position;
                    newCursor.touch_phase       = TouchPhase.Began;

                    Cursors.Add(currTouch.fingerId, newCursor);
                }
                
                // A finger Unity no longer reports stops getting this refresh; one second later
                // the loop below forces its cursor to Ended, but only while some other touch keeps
                // this block running.
                Cursors[currTouch.fingerId].Timeout = Time.time + 1.0f; // Set/reset timeout
            }
            
            if (LEVEL.m != null && LEVEL.m.LoadingScreen_Camera.enabled)
            {
                // Clear out all cursors while the loading screen camera is active
                // this is a precaution against recently buggy coroutine stuff
                ClearInput();
            }
            
            // Check if any active double-tap trackers have expired, remove them if so
            List<DoubleTapTracker> removeTracks = null;
            // Expired trackers are gathered first and removed afterwards, because the list cannot
            // change while it is being enumerated. Example: a tracker with downFrame 100 is
            // dropped at frame 115.
            foreach(var track in doubleTapTracker)
            {
                if (Time.frameCount - track.downFrame >= frameDeltaToDoubleTap) // Count frames, not realtime
                {
                    if (removeTracks == null)
                        removeTracks = new List<DoubleTapTracker>();
                    removeTracks.Add(track);
                }
            }
            if (removeTracks != null)
            {
                foreach(var remove in removeTracks)
                {
                    doubleTapTracker.Remove(remove);
                }
            }
            
            foreach(KeyValuePair<int, Cursor> entry in Cursors)
            {
                Cursor curCsr                   = entry.Value;
                
                // Handle cursors that have timed out
                if( curCsr.Timeout < Time.time )
                {
                    curCsr.touch_phase   = TouchPhase.Ended; // Force the cursor to be removed
                }
                
                // Handle drag input
                if( curCsr.touch_phase == TouchPhase.Moved )
                {
                    // Example: two fingers moving (10,0) and (20,0) with dragSpeed 1 add up to
                    // (30,0), and the division after the loop gives a dragXY of (15,0).
                    Vector3 diff        = curCsr.current_position - curCsr.last_position;
                    diff                *= dragSpeed;
                    dragXY              += diff;
                    numDrags++;
                }
                
                // Are can this possibly be a new double tap?
                //     Only if this was the release of a tap we've recorded,
                //     and the tap isn't left over from an earlier action
                //          i.e. finger was down while the app paused, then pressed screen when it resumed
                if ((curCsr.touch_phase == TouchPhase.Ended || curCsr.touch_phase == TouchPhase.Canceled))
                {
                    // A release completes a double tap when a tracker whose c is a different
                    // object from curCsr, with no buttonTouched, lies within the allowed distance,
                    // unless the released cursor is on an object with a BushShake component.
                    foreach (var track in doubleTapTracker)
                    {
                        // The cursors must be different
                        if (track.c.buttonTouched == null && track.c != curCsr)
                        {
                            Vector3 delta = curCsr.current_position - track.position;
                            // Example: with Screen.width at 1080 the limit is 54 pixels.
                            if (delta.magnitude <= Screen.width * doubleTapMaxMoveDelta)
                            {
                                if (curCsr.touched_object == null || curCsr.touched_object.GetComponent<BushShake>() == null)
                                {
                                    doubleTap = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                
                // SWIPE CODE ()
                if( runSwipeCode )
                {
                    // Ended and Stationary both close an open swipe, checking it first unless it
                    // has already failed or succeeded; Moved moves the swipe forward and counts
                    // toward numSwipes.
                    switch (curCsr.touch_phase)
                    {
                    case TouchPhase.Began:
                        curCsr.swipeFail = false;
                        break;
                    case TouchPhase.Canceled:
                        Debug.Log("swipe cancelled");
                        curCsr.swipeFail 	= false;
                        curCsr.swiping      = false;
                        break;
                    case TouchPhase.Ended:
                        // Treat last frame position as end position.
                        // If we don't do this, you have to press, drag, and pause
                        // before releasing to get an end position.
                        if( curCsr.swiping && !curCsr.swipeFail )
                        {
                            checkSwipeSuccess(curCsr);
                        }
                        curCsr.swiping      = false;
                        curCsr.swipeFail 	= false;
                        break;
                    case TouchPhase.Moved:
                        UpdateSwipe(curCsr);
                        numSwipes++;
                        break;
                    case TouchPhase.Stationary:
                        if( curCsr.swiping && !curCsr.swipeFail )
                        {
                            checkSwipeSuccess(curCsr);
                        }
                        curCsr.swiping      = false;
                        curCsr.swipeFail 	= false;
                        break;
                    default:
                        Debug.Log("illegal touch state !");
                        break;
                    }
                }
                // END SWIPE CODE()
            
                bool raycast = true;
                // Ended cursors are still raycast whenever the camera is usable, and DoRayCast is
                // where they get queued for removal.
                if (curCsr.touch_phase == TouchPhase.Moved && !rayCastOnDrag) raycast = false;

                if (raycast && touchCam != null && touchCam.enabled)
                    DoRayCast(touchCam, entry, Layer_Mask);
                
                // Add a double tap tracker if I need it
                if (!doubleTap && curCsr.touch_phase == TouchPhase.Began && curCsr.buttonTouched == null)
                {
                    var track = new DoubleTapTracker(curCsr);
                    doubleTapTracker.Add(track);
                }
            }
            
            // Averaging rather than summing means two fingers dragging together move things as far
            // as one finger does.
            if (numDrags > 0)
                dragXY /= numDrags;
        }
    }
    
    // In-editor testing only, mimics mouse input as if it was touch input
    void PC_MimicDeviceInput()
    {
        // Only the 3 mouse buttons
        for(int i = 0; i < 3; ++i)
        {
            // Mouse buttons map to cursor keys 0-2; a press always replaces any cursor under that
            // key with a fresh Began cursor.
            if( Input.GetMouseButtonDown(i) )
            {
                Cursor newCursor            = new Cursor();
                newCursor.swiping           = false;

				if( Cursors.ContainsKey(i) ) { Cursors.Remove(i); } // One shouldn't exist, but just in case...
                Cursors.Add(i, newCursor);
                Cursors[i].start_position   = Input.mousePosition;
                Cursors[i].current_position = Input.mousePosition;
                Cursors[i].touch_phase      = TouchPhase.Began;
            } else {
                Cursor foundCursor  = null;
                if( Cursors.TryGetValue(i, out foundCursor) )
                {
                    if( Input.GetMouseButton(i) )
                    {
                        // Only the left button can become Moved, and only if its position changed
                        // during the previous pass through the update at the end of this loop;
                        // other held buttons stay Stationary.
                        if( i != 0 || foundCursor.last_position == foundCursor.current_position )
                        {
                            foundCursor.touch_phase  = TouchPhase.Stationary;
                        } else {
                            foundCursor.touch_phase  = TouchPhase.Moved;
                        }
                    } else if( Input.GetMouseButtonUp(i) ) {
                        // A release marks the cursor Ended and queues it for removal; the removal
                        // happens at the start of the next Update.
                        foundCursor.touch_phase  = TouchPhase.Ended;
                        Remove_Cursors.Add(i);
                    } else {
                        // A button that is neither held nor just released has its cursor dropped
                        // at once.
                        Cursors.Remove(i);
                    }
                }
            }
            Cursor curCursor  = null;
            if( Cursors.TryGetValue(i, out curCursor) )
            {
                curCursor.last_position     = curCursor.current_position;
                if( i == 0 ) // Only update pos of left mouse button
                {
                    curCursor.current_position  = Input.mousePosition;
                }
                Cursors[i].Timeout              = Time.time + 1.0f; // Set/reset timeout
            }
        }
    }
    
    // Not using "ref" part of boolean hit is now NORMAL.
    bool DoRayCast(Camera cam, KeyValuePair<int, Cursor> c, int layerMask)
    {
        // Each guard logs a warning and reports no hit without touching the cursor.
        if (cam == null)
        {
            Debug.LogWarning("DoRayCast cam==null");
            return false;
        }

        if (!cam.enabled)
        {
            Debug.LogWarning("DoRayCast cam.enabled==false");
            return false;
        }

        if (c.Value == null)
        {
            Debug.LogWarning("DoRayCast cursor.Value==null");
            return false;
        }
        
        bool hit            = false;
        Cursor cursor       = c.Value;
        RaycastHit rchit    = new RaycastHit();
        // The ray runs up to 1000 units from the camera through the cursor's current screen
        // position, against the given layer mask.
        Ray ray = cam.ScreenPointToRay(cursor.current_position);
        if( Physics.Raycast(ray, out rchit, 1000, layerMask) )
        {
            hit                     = true;
            cursor.hit_position     = rchit.point;
			tapObj					= rchit.transform.gameObject;
            
            // When the hit object is not the one touched before, the old object gets OnCursorExit
            // and the new one OnCursorEnter before the phase message; all messages carry the
            // cursor key.
            if( cursor.touched_object == null )
            {
                cursor.touched_object   = rchit.transform.gameObject;
            } else if( cursor.touched_object != rchit.transform.gameObject ) {
                cursor.touched_object.SendMessage("OnCursorExit", c.Key, SendMessageOptions.DontRequireReceiver);
                rchit.transform.gameObject.SendMessage("OnCursorEnter", c.Key, SendMessageOptions.DontRequireReceiver);
                cursor.touched_object   = rchit.transform.gameObject;
            }
            // Any time the Cursor hits an object it really cares about, send phase messages.
            switch( cursor.touch_phase )
            {
            // Ended and Canceled both send OnCursorUp and queue the cursor for removal.
            case TouchPhase.Began:
                cursor.touched_object.SendMessage("OnCursorDown", c.Key, SendMessageOptions.DontRequireReceiver );
                ToggleSprite(true);
                break;
            case TouchPhase.Stationary:
                cursor.touched_object.SendMessage("OnCursorOver", c.Key, SendMessageOptions.DontRequireReceiver );
                break;
            case TouchPhase.Moved:
                cursor.touched_object.SendMessage("OnCursorDrag", c.Key, SendMessageOptions.DontRequireReceiver );
                break;
            case TouchPhase.Ended:
                ToggleSprite(false);
                cursor.touched_object.SendMessage("OnCursorUp", c.Key, SendMessageOptions.DontRequireReceiver );
                Remove_Cursors.Add(c.Key);
                break;
            case TouchPhase.Canceled:
                ToggleSprite(false);
                cursor.touched_object.SendMessage("OnCursorUp", c.Key, SendMessageOptions.DontRequireReceiver );
                Remove_Cursors.Add(c.Key);
                break;
            default:
                break;
            }
            
            // I think this is a null reference check
            // don't want to put this within the ray cast if statement
            // because the touch event
            // we're working out of (cursor.touch_phase) needs to check first
            if (rchit.transform != null)
            {
                if (rchit.transform.gameObject != null)
                {
                    cursor.touched_object = rchit.transform.gameObject;
                }
            }
            
        } else {
            Debug.Log("touch-cursor touched nothing");
            // On a miss, OnCursorExit is sent once to the previously touched object; only an Ended
            // cursor is queued for removal here.
            if (cursor.touched_object != null)
            {
                ToggleSprite(false);
                cursor.touched_object.SendMessage("OnCursorExit", c.Key, SendMessageOptions.DontRequireReceiver);
                cursor.touched_object = null;
            }

            if (cursor.touch_phase == TouchPhase.Ended)
                Remove_Cursors.Add(c.Key);
        }
        
        return hit;
    }
    
    /// <summary>
    /// Returns 3 if a cursor in the rect began, 5 if it ended, 1 for any other phase,
    /// and 0 if the rect contains no cursor
    /// </summary>
    public static int checkTouch(Rect rec)
    {
        // Converts from GUI coordinates, with the origin at the top left, to screen coordinates,
        // with the origin at the bottom left. Example: with Screen.height 800, a rect at y 100
        // with height 50 becomes y 650 and covers 650 to 700.
        rec.y = Screen.height - (rec.y + rec.height);
        // The first cursor inside the rect, in dictionary order, decides the result even if other
        // cursors are in it too.
        foreach (KeyValuePair<int, Cursor> entry in Cursors)
        {
            Cursor cursor = entry.Value;
            if (rec.Contains(cursor.current_position))
            {
                switch (cursor.touch_phase)
                {
                case TouchPhase.Began :
                    return 3;
                case TouchPhase.Ended:
                    return 5;
                default:
                    return 1;
                }
            }
        }
        
        return 0;
    }
    
    public static swipeDirections GetSwipeFromStr( string swipeStr )
    {
        // A string matching no case, null included, logs an error and gives None.
        swipeDirections swip = swipeDirections.None;
        switch( swipeStr )
        {
        case "toRight":
            swip = swipeDirections.toRight;
            break;
        case "toUpRight":
            swip = swipeDirections.toUpRight;
            break;
        case "toUp":
            swip = swipeDirections.toUp;
            break;
        case "toUpLeft":
            swip = swipeDirections.toUpLeft;
            break;
        case "toLeft":
            swip = swipeDirections.toLeft;
            break;
        case "toDownLeft":
            swip = swipeDirections.toDownLeft;
            break;
        case "toDown":
            swip = swipeDirections.toDown;
            break;
        case "toDownRight":
            swip = swipeDirections.toDownRight;
            break;
        default:
            Debug.LogError("Invalid swipe string: " + swipeStr);
            break;
        }
        return swip;
    }
    
    void newSwipe( Cursor cursor )
    {
        // Starts a swipe from this frame's movement alone, with length measured in screen widths,
        // so a 54-pixel move on a 1080-pixel screen gives 0.05.
        float screenWidth   = Screen.width;
        Vector3 diff 	    = cursor.current_position - cursor.last_position;
        float magnitude     = diff.magnitude / screenWidth;
        cursor.swipeVector 	= diff.normalized;
        cursor.swipeLen	 	= magnitude;
        cursor.swiping 		= true;
        cursor.swipeFail	= false;
    }
    
    void UpdateSwipe( Cursor cursor )
    {
	    float screenWidth   = Screen.width;
        // The threshold is compared with magPerSecond, so it is a speed of 0.1 screen widths per
        // second. At 60 frames per second on a 1000-pixel screen, a 2-pixel move in a frame gives
        // 0.12 and keeps the swipe going, while a 1-pixel move gives 0.06 and does not.
        float threshold     = .1f; // Free movement is anything under 10% of screen, no input considered

        // calculations - Magnitude is relative to screen width
        Vector3 diff        = cursor.current_position - cursor.last_position;
        float magnitude     = diff.magnitude / screenWidth;
        float magPerSecond  = magnitude / Time.deltaTime;
        
        // The first Moved frame only opens a swipe. A later fast frame adds to it. A slow frame
        // closes it: if checkSwipeSuccess passes, swipeFail is set so the gesture gives no second
        // result, and otherwise a new swipe starts.
        if( !cursor.swiping )
        {
			// Must start the swipe with a finger movement
            newSwipe( cursor ); // Also did the swipe start?
            return;
        } else {
            // We are in the process of swiping...
            if( magPerSecond > threshold )
            {
                cursor.swipeLen    += magnitude;
                cursor.swiping      = true;
            } else {
				// We stopped moving; if this is a success end the swipe, otherwise start a new one
                if( checkSwipeSuccess(cursor) )
                {
                    // End swipe evaluation
                    cursor.swipeFail    = true;
                } else {
                    // keep working with new swipe
                    newSwipe(cursor);
                }
                return;
            }
            
            // Make sure we're not changing direction.
            // If we are change direction, start a new swipe.
            if (cursor.swipeLen > 0.03f)
            {
                // Do we know which direction to move?
                cursor.swipeVector  = (cursor.current_position - cursor.start_position).normalized;
                
                // Test current command against previous; detect change of direction
                diff.Normalize();
                // The direction is measured from the touch's start_position, not from where the
                // current swipe began; a frame more than about 26 degrees off it (dot below 0.9)
                // restarts the swipe.
                float dot = Vector3.Dot(diff, cursor.swipeVector);
                if (dot < 0.9f) // trial and error val
                {
                    newSwipe(cursor);
                    return;
                }
                
                // After a success, swipeFail stops the same gesture from reporting again until a
                // slowdown or a turn starts a new swipe.
                if( cursor.swipeLen >= minSwipeLength && checkSwipeSuccess(cursor) )
                {
                    cursor.swipeFail = true;
                }
            }
        }
	}
    
    bool checkSwipeSuccess( Cursor cursor )
    {
		// Don't check swipes after failure
		if( cursor.swipeFail )
		{
			return false;
		}
		
		// Swipes shorter than minSwipeLength never set swipe.
		if( cursor.swipeLen >= minSwipeLength )
		{
			// Maps the direction to one of eight 45-degree sectors, counterclockwise from +x; the
			// 22.5 offset centres sector 0 on +x, and swipe gets the sector plus one. Example:
			// (0,1) gives 90, then 112.5, then 2.5, so sector 2 and value 3; a swipe at -6.3
			// degrees becomes 353.7, then 376.2, wraps to 16.2, so sector 0.
			float angle = Mathf.Atan2(cursor.swipeVector.y, cursor.swipeVector.x);
			angle 		*= Mathf.Rad2Deg;
			if( angle < 0.0f ) { angle += 360.0f; }
			angle		+= 22.5f;
			if( angle >= 360.0f ) { angle -= 360; }
			angle       /= 45.0f;
			int intAnngle = (int)angle;
			
            intAnngle       = Mathf.Clamp(intAnngle, 0, 7);
			swipe 			= (swipeDirections)(intAnngle+1);
			return true;
		}
        
		return false;
    }
    
    void ToggleSprite(bool toggle)
    {
    }
    
}
