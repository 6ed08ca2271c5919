using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A single cursor with key 0 tracks the left mouse button and sends cursor messages to whatever it
/// hits on Layer_Mask through touchCamera.
/// </summary>
public class ScrollINPUT : MonoBehaviour {
	// simplies the Input calls by limiting device to the mouse, and giving the developer a simple cursor structure to access
	// cursor is accessable through - ScrollINPUT.Cursors
	//
	// cursor struct - 
	//	touch_phase			type of input
	//	start_position		where the input first hit the Ui
	//	current_position	where the input is on the Ui
	//	last_position		where the input was last frame
	//
	// a cursor only exsists after a click hit the screen
	// a cursor is removed after mouse up
	//
	// cursors are given ids:
	// for mouse:
	// mouse = 0
	//
	// GUI ui messages
	// OnCursorDown(int i)	- fires upon initial click
	// OnCursorDrag(int i) 	- fires when the position of the mouse changes (only when rayCastOnDrag is set)
    // OnCursorOver(int i)	- fires while the mouse is remaining still
	// OnCursorUp(int i)	- fires upon mouse up
	// OnCursorEnter(int i)	- fires when the cursor moves onto a new object
	// OnCursorExit(int i)	- fires when the cursor leaves an object
	//
	// we destroy the cursor a frame after it ended so that it can be preceded with a new cursor.

	public static ScrollINPUT m;
	public static bool rayCastOnDrag = false;

	public static Menu MENU;
    public static Dictionary<int, Cursor> Cursors;
	public static bool ACTIVATION_KEY = false;
	public static swipeDirections swipe;
	public Camera _touchCamera;	
    public static Camera touchCamera;	
    public tk2dSprite m_Sprite;

	

	List<int> Remove_Cursors;
	
	public void Awake(){
		m = this;		
		if(m_Sprite != null)
 			Destroy(m_Sprite.gameObject);	
		
		Cursors = new Dictionary<int, Cursor>();
		Remove_Cursors = new List<int>();
        MENU = Menu.None;
	}
	
	
	private void findCam()
	{
		// Camera.mainCamera is the old static that Camera.main replaces.
		sceneCamera = Camera.mainCamera;
		touchCamera = GetComponent<Camera>();
		if(touchCamera == null)
		{
			Debug.LogError("WARNING, ScrollINPUT couldn't find 'GUICamera'  defaulting to use main scene camera");
			touchCamera = Camera.mainCamera;
		}
	}
	public static int Layer_Mask = new int();
	private Camera sceneCamera;
	
	
	// ACTIVATION_KEY is only valid for the frame it was pressed in
    void LateUpdate ()
	{
		ACTIVATION_KEY = false;
	}
	
	public static bool swipeImmediate = true;
    private float minSwipeLength = 0.1f;
	// Update is called once per frame
	// route from touchCamera, hit kinda things on the layer(s) we've specified, read what they return
	void Update () {
		_touchCamera = touchCamera;
		
		swipe = swipeDirections.None;
		// things need to be relative to the gui layer please
        if (touchCamera == null)
        {
			findCam();
			if(touchCamera == null)
				return;
		}
		
		if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
		{
			ACTIVATION_KEY = true;
		}
		
		// allows us a frame offset for destroying Cursor structures.
		// we can't reallocate anything untill we delete the old
		foreach(int remove in Remove_Cursors)
		{
			if(Cursors.ContainsKey(remove))
				Cursors.Remove(remove);
		}
		Remove_Cursors = new List<int>();
	
		
		if(Input.GetMouseButtonDown(0))
		{
			//mouse down, add cursor
			Cursor cursor = new Cursor();
			// A new press replaces any cursor still left over, so key 0 never clashes on Add.
			if(Cursors.ContainsKey(0))
				Cursors.Remove(0);
			Cursors.Add(0, cursor);
			Cursors[0].start_position = Input.mousePosition;
			Cursors[0].current_position = Input.mousePosition;
			Cursors[0].touch_phase = TouchPhase.Began;
		}
		else
		{
			// no cursor? we're done
			if(Cursors.Count == 0)
			{		
				return;	
			}
			else
			{
                if (Input.GetMouseButton(0))
                {
					if( Cursors[0].last_position == Cursors[0].current_position )
					{
						Cursors[0].touch_phase = TouchPhase.Stationary;
					}
					else
					{
						Cursors[0].touch_phase = TouchPhase.Moved;
					}
                }
                else
                {
					if(Input.GetMouseButtonUp(0))
					{
						Cursors[0].touch_phase = TouchPhase.Ended;
						Remove_Cursors.Add(0);
					}
					else
					{
						// A button that is neither held nor just released means the release was
						// missed, so the cursor is dropped silently with no OnCursorUp.
						Cursors.Remove(0);	
						return;
					}
				}
			}
		}
		
        // update cursor structures to record our touch tracking
		Cursors[0].last_position = Cursors[0].current_position;
		Cursors[0].current_position = Input.mousePosition;
		// The timeout is refreshed every frame the cursor survives, so it only runs out if updates
		// stop for over a second.
		Cursors[0].Timeout = Time.time + 1f;
		
		// make sure touches that havent had any real updates don't break out of the initial camera/zone by timing them out
		foreach(KeyValuePair<int, Cursor>touch in Cursors)
		{
			Cursor tch = touch.Value;
			if(tch.Timeout<Time.time)
				tch.touch_phase = TouchPhase.Ended;
			
			switch(tch.touch_phase)
			{
			case TouchPhase.Began:
				break;
			case TouchPhase.Canceled:
				tch.swipeFail = true;
				break;
			case TouchPhase.Ended:
				break;
			case TouchPhase.Moved:
				break;
			case TouchPhase.Stationary:
				if(tch.swiping)
					tch.swipeFail = true;
				break;
			}
				
            //continue ray casts against our touchCamera for active ui elements in our layer
			bool doRaycast = true;
			// Drag frames skip the raycast unless rayCastOnDrag is set, so objects get no
			// OnCursorDrag, enter or exit while the mouse moves.
			if(tch.touch_phase == TouchPhase.Moved)
				if(!rayCastOnDrag)
					doRaycast = false;
			
			
            if(doRaycast)
            {
				RaycastHit struck_object = new RaycastHit();
				
				Ray Inputray = touchCamera.ScreenPointToRay(tch.current_position);
				if(Physics.Raycast(Inputray,out struck_object, 1000f, Layer_Mask))
				{
					if(tch.touched_object == null)
					{
						// touched something new
						tch.touched_object = struck_object.transform.gameObject;
						tch.touched_object.SendMessage("OnCursorEnter", touch.Key, SendMessageOptions.DontRequireReceiver);
					}
					else if (tch.touched_object != struck_object.transform.gameObject) // touched_object updated on finger move between objects
					{
						tch.touched_object.SendMessage("OnCursorExit", touch.Key, SendMessageOptions.DontRequireReceiver);
						struck_object.transform.gameObject.SendMessage("OnCursorEnter", touch.Key, SendMessageOptions.DontRequireReceiver);
						tch.touched_object = struck_object.transform.gameObject;
					}

					// touch states
					switch(tch.touch_phase)
					{
					case TouchPhase.Began:
						tch.touched_object.SendMessage("OnCursorDown", touch.Key, SendMessageOptions.DontRequireReceiver);
						break;
					case TouchPhase.Canceled:
					case TouchPhase.Ended:
						tch.touched_object.SendMessage("OnCursorUp", touch.Key, SendMessageOptions.DontRequireReceiver);

						// we must mark this cursor for removal
						if(ACTIVATION_KEY){
							Remove_Cursors.Add(touch.Key);
						}
						else
						{
							Remove_Cursors.Add(touch.Key);
						}
						
						break;
					case TouchPhase.Moved:
						tch.touched_object.SendMessage("OnCursorDrag", touch.Key, SendMessageOptions.DontRequireReceiver);
						break;
					case TouchPhase.Stationary:
						tch.touched_object.SendMessage("OnCursorOver", touch.Key, SendMessageOptions.DontRequireReceiver);
						break;
					}
					
                    if(struck_object.transform != null && struck_object.transform.gameObject != null){
						tch.touched_object = struck_object.transform.gameObject;
                    }
				}
	            else
	            {
					if(tch.touched_object != null)
					{
						tch.touched_object.SendMessage("OnCursorExit", touch.Key, SendMessageOptions.DontRequireReceiver);
						tch.touched_object = null;						
					}
					// A release over empty space still queues the cursor for removal, even though
					// no object gets OnCursorUp.
					if(tch.touch_phase == TouchPhase.Ended)
						Remove_Cursors.Add(touch.Key);
				}
				
            }
        }
	}

}
