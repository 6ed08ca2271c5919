/*
 * Drives a tutorial overlay made from a GameObject's direct children. Each frame Update shows the
 * children only when no prerequisite tutorial is still alive and no blocker is active. It then
 * detects the switch from inactive to active and, while active, runs Update_Active to freeze time,
 * count down the auto-complete timer, handle tap-to-close and step through the ordered buttons the
 * player must press. Completion is saved in the Client store, and CompleteAndDestroy sets it,
 * restores time scale and buttons, and destroys the object. The static members (allTutorials,
 * activeTutorial, buttonsInScene) are shared by every Tutorial, so one active tutorial's button
 * disabling reaches all buttons it has found.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;


/**
 * Fairly generic tutorial helper.  
 * The intent is it should be possible to build tutorials in the inspector
 * Dimmer is activated when the tutorial is active
 * Each component of the tutorial object is activated when its previous prereqs are complete.
 * Waits for player to tap screen to deactivate tutorial
 * can optionally add blockers on tutorial to hold off activating until those other tutorials are complete
 * can optionally add buttons to use and when they are pressed progresses forward through each button
 */
public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// The completion key is keyPrefix plus the GameObject name, so tutorials with the same name
	/// share one completed flag; ResetAllTutorials clears every key with this prefix.
	/// </summary>
	public const string keyPrefix = "tutorialComplete_";
	
	/// <summary>
	/// A prerequisite counts as done once its object is destroyed, because Unity then compares it
	/// equal to null; completing, or being found already completed in Awake, destroys it.
	/// </summary>
	public List<Tutorial> prerequisites = new List<Tutorial>();
	// makes this tutorial wait until those tutorials are complete
	// will not actvate/show anything and releases action back to player until blocker tutorials are complete
	// 	prerequisites should still be used if this has tap to close or any children, otherwise prerequisites and blockers can be accomplished the same
	public List<Tutorial> blockers = new List<Tutorial>();
	
	public System.Action<Tutorial> OnActivated;
	public System.Action<Tutorial> OnCompleted;

	// if true will destroy this tutorial when the player is requested to press a gui button
	// if destroyTimer is <= 0f will wait until waitingToPressGUIButtonBeforeDestroy is false
	public List<GpcBtn> buttonsToPress = new List<GpcBtn>();
	public bool tapToClose = false;
	public bool freezeTime = false;
	public float destroyTimer = 0f;
	// i.e. mask
	public GameObject matchActiveState;
	public string desc;
	
	// what is matched up by prerequisites, etc
	private List<GameObject> children = new List<GameObject>();
	
	public Transform myDimmer;
	public bool moveButtonInFrontOfDimmer = true;
	
	public  bool tutorialActive { get; private set; }
	private bool timeFrozen = false;
	private bool flag_inited = false;
	private float oldTimeScale = 1f;
	/// <summary>
	/// The setter saves and logs only when the stored value really changes, and fires OnCompleted
	/// only on a change to true, so calling CompleteAndDestroy again does not fire it twice.
	/// </summary>
	public bool completed
	{
		get
		{
			return client[ keyPrefix + name ].Bool();
		}
		set
		{
			if( value != client[ keyPrefix + name ].Bool() )
			{
				client[ keyPrefix + name ] = value.ToString();
				
				MainControlScript.Save();
				
				// If the tutorial never activated, startTime falls back to now and the logged time
				// taken is zero.
				if( startTime == 0 )
					startTime = Time.realtimeSinceStartup;
				int timeTakenSeconds = Mathf.RoundToInt( Time.realtimeSinceStartup - startTime );

				if( printDetails || thisPrintDetails )
					Debug.Log( name + "  completed = " + value + ", time taken = " + timeTakenSeconds  + "\n" + Time.realtimeSinceStartup );
					
				if( value && OnCompleted != null )
					OnCompleted( this );
			}
		}
	}
	
	private bool waitForNoInputBeforeTapToCloseTimer;
	private int btnsIdx;
	private float destroyTime;
	/// <summary>
	/// realDeltaTime is measured from realtimeSinceStartup so the tap delay keeps counting while
	/// freezeTime holds Time.timeScale at 0.
	/// </summary>
	private float realDeltaTime, timeLastFrame;
	/// <summary>
	/// Counts down one second of real time before tap-to-close accepts a release, and is reset to
	/// the full duration on every deactivation.
	/// </summary>
	private float tapDisabledTimer = tapDisabledDuration;
	private const float tapDisabledDuration = 1f;
	
	private bool firstUpdate = true;
	public float startTime = 0;
	
	public static SerializableSortedTable allTutorials = new SerializableSortedTable();
	public static string allTutorialsLogMetricData = string.Empty;
	[NonSerialized]
	public static bool printDetails = false;
	private static bool staticInited = false;

	private static Client client { get{ return Client.Ref; } }
		
	/// <summary>
	/// Shared by all tutorials; FindButtonsInScene only appends new buttons and prunes destroyed
	/// ones, so a button stays listed until it is destroyed.
	/// </summary>
	private static List< GpcBtn > buttonsInScene = new List<GpcBtn>();
	
	public bool thisPrintDetails;
	public bool editor_knownDuplicate = false;
	
	private bool movedButtonToPress;
	private float oldButtonsZ;
	
	/// <summary>
	/// Only one tutorial is tracked; the last one to run Update_Active in a frame holds it.
	/// </summary>
	private static Tutorial _activeTutorial = null;
	
	public static bool skipTutorials
	{
		get
		{
			return client[ "skipTutorials" ].Bool();
		} 
		set
		{
			client[ "skipTutorials" ] = value.ToString();
			MainControlScript.Save();
		}
	}
	
	public static Tutorial activeTutorial
	{
		get{  return _activeTutorial;  }
		set
		{
			if( _activeTutorial != value )
			{
				_activeTutorial = value;
			}
		}
	}
	
	public static Tutorial Get( string name )
	{
		return allTutorials[ name ] as Tutorial;
	}
	
	public static Tutorial Get( string name, Transform parent )
	{
		// Passing true includes inactive children in the search; the static overload instead looks
		// up the shared allTutorials table.
		Tutorial[] all = parent.GetComponentsInChildren<Tutorial>( true );
		return all.FirstOrDefault( tut => tut.name == name );
	}
	
	private static void InitStatic()
	{
		if( staticInited == false )
		{
			staticInited = true;
			FindButtonsInScene();
		}
	}
	
	private GpcBtn btnWaitingToPress
	{
		get
		{
			if( btnsIdx < buttonsToPress.Count )
				return buttonsToPress[btnsIdx];
			else
				return null;
		}
	}
	
	// **** CALLBACKS ****
	private void Awake()
	{
		if( MainControlScript.Instance == null )
		{
			this.gameObject.SetActive( false );
			return;
		}
		staticInited = false;
		
		// Completed or globally skipped tutorials destroy themselves before registering, so they
		// never reach allTutorials and already satisfy anything that lists them as a prerequisite.
		if( completed || Tutorial.skipTutorials )
		{
			if( printDetails || thisPrintDetails )
				Debug.Log( name + "  destroys itself, already completed\n" + Time.realtimeSinceStartup );
			Destroy( gameObject );
			return;
		}
		
		// because the editor wont call OnDestroy so we can't remove it from the static list on level changes
		if( allTutorials.Items != null )
			allTutorials.Items.RemoveAll( a => a == null );
		allTutorials.Add( name, this );
		// Only direct children are collected; these are what SetChildrenActiveState toggles and
		// what Update checks for activation.
		for( int i = 0; i < transform.childCount; i++ )
			children.Add( transform.GetChild(i).gameObject );
		
		// Buttons and tap-to-close exclude each other: with buttons, progress comes only from
		// pressing them in order.
		if( buttonsToPress.Count > 0 )
		{
			if( tapToClose )
				Debug.LogWarning( name + "   tapToClose is true but tutorial also has buttonsToPress" );
			tapToClose = false;
			
			foreach( GpcBtn btn in buttonsToPress )
			{
				if( btn != null )
					btn.OnClickCallback += OnButtonPressed;
			}
			
			FindButtonsInScene();
		}
		
		if( myDimmer == null )
		{
			myDimmer = GameUtil.FindChild( transform, "Dimmer" );
		}
		if( printDetails || thisPrintDetails )
			Debug.Log( name + "   Awake done\n" + Time.realtimeSinceStartup );
	}
	
	private void Start()
	{
		Tutorial.FindButtonsInScene();
		timeLastFrame = Time.realtimeSinceStartup;
	}
	
	private void Update()
	{
		if( firstUpdate )
		{
			//unity has to spawn other things before we determine when tutorial things acutally start
			firstUpdate = false;
			if( printDetails || thisPrintDetails )
				Debug.Log( name + "   firstUpdate done\n" + Time.realtimeSinceStartup );
		}
		
		// When CheatsUI.m is set and skipping is on, the tutorial completes at once instead of
		// running.
		if( CheatsUI.m && Tutorial.skipTutorials )
		{
			CompleteAndDestroy();
			return;
		}
		// completed can become true while this instance is alive, for example through another
		// tutorial with the same name, so this one finishes too.
		if( completed )
		{
			CompleteAndDestroy();
			return;
		}
		realDeltaTime = Time.realtimeSinceStartup - timeLastFrame;
		timeLastFrame = Time.realtimeSinceStartup;
		// The previous frame's state is kept so the change can be detected after the state is
		// recomputed from the children.
		bool lastFrameState = tutorialActive;
		
		tutorialActive = false;
		SetChildrenActiveState();
		
		// An empty or all-null children list counts as active, so a childless tutorial activates
		// at once whatever its prerequisites.
		bool allChildrenActiveInHier = true; // isn't necessarily
		foreach( GameObject go in children )
		{
			if( go != null )
			{
				if( go.activeSelf == false || go.activeInHierarchy == false )
				{
					allChildrenActiveInHier = false;
					break;
				}
			}
		}
		
		//if children state just changed then do some stuff
		if( lastFrameState == false && allChildrenActiveInHier )
			OnActivation();
		else if( lastFrameState && allChildrenActiveInHier == false )
			OnDeactivation();
		
		tutorialActive = allChildrenActiveInHier;
		
		if( tutorialActive )
			Update_Active();
	}
	
	/// <summary>
	/// Returns true only when every entry is null (destroyed or unset) or this tutorial itself. For
	/// example, with prerequisites [A, B], A destroyed and B alive, it returns false until B is
	/// destroyed too.
	/// </summary>
	public bool PrerequisitesCompleted()
	{
		bool areCompleted = true;
		foreach(var tut in prerequisites)
		{
			if( tut != null && tut != this )
			{
				areCompleted = false;
				break;
			}
		}
		return areCompleted;
	}
	
	/// <summary>
	/// Unlike prerequisites, a blocker holds this tutorial back only while it is currently active,
	/// not until it completes.
	/// </summary>
	public bool AnyBlockerActive()
	{
		foreach(var tut in blockers)
		{
			if( tut != null && tut.tutorialActive && tut != this )
				return true;
		}
		return false;
	}

	private void SetChildrenActiveState()
	{
		// if any prereqs is still active then set children to deactivated
		//now check for blockers
		bool prereqsCom = PrerequisitesCompleted();
		if( prereqsCom && AnyBlockerActive() )
			prereqsCom = false;
		
		foreach( GameObject go in children )
		{
			if( go != null && go.activeSelf != prereqsCom )
				go.SetActive( prereqsCom );
		}
		
		// When matchActiveState is set, the children also follow its hierarchy state, so the
		// tutorial is active only while that object is.
		if( prereqsCom && matchActiveState != null )
		{
			foreach( GameObject go in children )
			{
				if( go != null && go.activeInHierarchy != matchActiveState.activeInHierarchy )
					go.SetActive( matchActiveState.activeInHierarchy );
			}
		}
	}
	
	// just became fully active
	private void OnActivation()
	{
		if( printDetails || thisPrintDetails )
			Debug.Log( name + "  OnActivation\n" + Time.realtimeSinceStartup );
		
		// This setup runs once. Later reactivations, after a blocker or matchActiveState toggles,
		// keep the first deadline: with destroyTimer 3 and activation at 10 s, the deadline is 13
		// s real time.
		if( flag_inited == false )
		{
			flag_inited = true;

			destroyTime = Time.realtimeSinceStartup + destroyTimer;
			startTime = Time.realtimeSinceStartup;
			if( freezeTime )
			{
				foreach( var anim in GetComponentsInChildren<Animation>(true) )
					GameUtil.surrogateMono.StartCoroutine( DATA.Play( anim, null, false ) );
			}

			// If a finger or mouse button is already down when the tutorial appears, tap-to-close
			// waits until all input is released, so the press that was in progress can't close it.
			if( Input.touchCount > 0 || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2) )
				waitForNoInputBeforeTapToCloseTimer = true;
			else
				waitForNoInputBeforeTapToCloseTimer = false;
			
			if( printDetails || thisPrintDetails )
				Debug.Log( name + "     Tutorial Started\n" + Time.realtimeSinceStartup );
			
			startTime = Time.realtimeSinceStartup;
			
			activeTutorial = this;
			
			if( OnActivated != null )
				OnActivated( this );
		}
		
		// Each activation rescans the scene, since new buttons may have spawned, then leaves only
		// the expected button clickable.
		if( buttonsToPress.Count > 0 )
		{
			FindButtonsInScene();
			DisableOtherButtons( btnWaitingToPress );
		}
	}
	
	// just deactivated now
	private void OnDeactivation()
	{
		bool prevActive = tutorialActive;
		if( printDetails || thisPrintDetails )
			Debug.Log( name + "  OnDeactivation\n" + Time.realtimeSinceStartup );
		
		if( activeTutorial == this )
			activeTutorial = null;
		
		tutorialActive = false;
		// Restores the full tap delay so the next activation again ignores taps for one second.
		tapDisabledTimer = tapDisabledDuration;
		// Restores the time scale that Update_Active saved before forcing it to 0.
		if( timeFrozen )
		{
			timeFrozen = false;
			Time.timeScale = oldTimeScale;
			if( printDetails || thisPrintDetails )
				Debug.Log( name + "  setting time scale back to " + oldTimeScale + "\n" + Time.realtimeSinceStartup );
		}
		
		if( prevActive && buttonsToPress.Count > 0 )
			EnableAllButtons();
	}
	
	private void Update_Active()
	{
		activeTutorial = this;
		
		//Nag about back button being disabled
		if( MainControlScript.Instance )
		{
			// The back button is disabled on every active frame, and releasing Escape shows a
			// toast instead.
			MainControlScript.Instance.GameInput.backButtonEnabled = false;
			if( Input.GetKeyUp( KeyCode.Escape ) )
				PopupToast.Ref.ShowGuiMessageBackBtnDisabled();
		}
		
		// A destroyTimer of 0 or less turns the timeout off; the deadline is checked only while
		// the tutorial is active.
		if( destroyTimer > 0 && Time.realtimeSinceStartup > destroyTime )
		{
			CompleteAndDestroy();
			return;
		}
		
		if( waitForNoInputBeforeTapToCloseTimer == true )
		{
			if( Input.touchCount == 0 && Input.GetMouseButton(0) == false
				&& Input.GetMouseButton(1) == false && Input.GetMouseButton(2) == false )
			{
				waitForNoInputBeforeTapToCloseTimer = false;
				if( printDetails || thisPrintDetails )
					Debug.Log( name + "     no longer touching screen, can start tapToClose wait\n" + Time.realtimeSinceStartup );
			}
		}
		else
		{
			if( tapDisabledTimer > 0 )
				tapDisabledTimer -= realDeltaTime;
			// Closes on the release, not the press, of any of the three mouse buttons, and only
			// once the delay has run out.
			if( tapDisabledTimer <= 0 && tapToClose )
			{
				for( int i = 0; i < 3; i++ )
				{
					if( Input.GetMouseButtonUp(i) )
					{
						if( printDetails || thisPrintDetails )
							Debug.Log( name + "  destroys itself, player tapped screen\n" + Time.realtimeSinceStartup );
						CompleteAndDestroy();
						return;
					}
				}
			}
		}
		
		// Adds OnButtonPressed again only when the button's callback has no delegate aimed at this
		// tutorial, which restores a lost subscription without adding duplicates.
		foreach( GpcBtn btn in buttonsToPress )
		{
			if( btn != null )
			{
				if( btn.OnClickCallback == null ||
					btn.OnClickCallback.GetInvocationList().Where( entry => entry.Target == this ).Any() == false )
					btn.OnClickCallback += OnButtonPressed;
			}
		}
		
		if( buttonsToPress.Count > 0 )
			DisableOtherButtons( btnWaitingToPress );
		
		//freeze game only when tutorial is active , unfreeze when inactive/child destroyed
		//  since some families call this script on other objects, lock onto the first object to call it
		if( freezeTime && timeFrozen == false )
		{
			// The old scale is saved only when it is nonzero; if time is already stopped, nothing
			// is saved and the check repeats next frame.
			if( Time.timeScale != 0 )
			{
				timeFrozen = true;
				oldTimeScale = Time.timeScale;
				if( printDetails || thisPrintDetails )
					Debug.Log( name + "  overrides time scale to 0, when finished will set back to " + oldTimeScale );
			}
		}
		
		// Applied again every active frame so the freeze holds until deactivation or completion
		// restores oldTimeScale.
		if( timeFrozen == true )
			Time.timeScale = 0;
	}
	
	
	private void OnButtonPressed( GpcBtn btn )
	{
		if( tutorialActive == false )
			return;
		
		if( buttonsToPress.Count == 0 )
		{
			Debug.LogWarning( name + "   OnButtonPressed called but buttonsToPress list is empty" );
			return;
		}
		
		if( btnWaitingToPress != null )
		{
			if( btn == btnWaitingToPress )
			{
				if( printDetails || thisPrintDetails )
					Debug.Log( name + "      Button " + btn.name + " pressed, progress tutorial\n" + Time.realtimeSinceStartup );
				
				// The position must be restored before btnsIdx++, because btnWaitingToPress comes
				// from btnsIdx. With buttons [A, B], A is restored at index 0, then index 1 makes
				// B the button that is moved and enabled.
				ResetButtonPosition();
				
				btnsIdx++;
				
				//done waiting on buttons to press
				if( btnsIdx >= buttonsToPress.Count )
				{
					if( printDetails || thisPrintDetails )
						Debug.Log( name + "  destroys itself, all buttons pressed\n" + Time.realtimeSinceStartup );
					CompleteAndDestroy();
				}
				else
				{
					FindButtonsInScene();
					DisableOtherButtons( btnWaitingToPress );
				}
			}
			else
				Debug.LogWarning( name + "      Button " + btn.name + " was pressed, but Tutorial was expecting " + btnWaitingToPress.name + "\n" + Time.realtimeSinceStartup );
		}
		else
			Debug.LogWarning( name + "      Button " + btn.name + " was pressed, but Tutorial is not waiting on a button press\n" + Time.realtimeSinceStartup );
	}
	
	private void ResetButtonPosition()
	{
		//move the button back in place
		if( movedButtonToPress && btnWaitingToPress != null )
		{
			movedButtonToPress = false;
			Vector3 pos = btnWaitingToPress.transform.position;
			pos.z = oldButtonsZ;
			btnWaitingToPress.transform.position = pos;
		}
	}
	
	public void DisableOtherButtons()
	{
		if( btnWaitingToPress != null )
		{
			FindButtonsInScene();
			DisableOtherButtons( btnWaitingToPress );
		}
	}
	
	private void DisableOtherButtons( GpcBtn onlyBtnEnabled )
	{
		// The button's z is set 0.2 below the dimmer's z (dimmer at 1, button at 0 gives 0.8), and
		// the original z is saved for ResetButtonPosition.
		if( onlyBtnEnabled && moveButtonInFrontOfDimmer && myDimmer != null )
		{
			// It moves again only when not yet moved or back at the saved z, so calling this every
			// frame never overwrites oldButtonsZ with the moved value.
			if( movedButtonToPress == false || onlyBtnEnabled.transform.position.z == oldButtonsZ )
			{
				movedButtonToPress = true;
				Vector3 pos = onlyBtnEnabled.transform.position;
				oldButtonsZ = pos.z;
				pos.z = myDimmer.position.z - 0.2f;
				onlyBtnEnabled.transform.position = pos;
			}
		}
		
		// Every known button except onlyBtnEnabled becomes unclickable; with null, all of them are
		// disabled.
		foreach( GpcBtn btn in buttonsInScene )
		{
			if( btn != onlyBtnEnabled )
				btn.clickable = false;
			else
				btn.clickable = true;
		}
	}
	
	private void EnableAllButtons()
	{
		FindButtonsInScene();
		foreach( GpcBtn btn in buttonsInScene )
		{
			btn.clickable = true;
		}
	}
	
	public static void FindButtonsInScene()
	{
		//remove deleted objects
		buttonsInScene.RemoveAll( temp => temp == null );
		
		// FindObjectsOfType returns only active objects, so inactive buttons are left out until a
		// later scan finds them active.
		foreach( GpcBtn btn in GameObject.FindObjectsOfType( typeof(GpcBtn) ) )
		{
			if( buttonsInScene.Contains( btn ) == false )
				buttonsInScene.Add( btn );
		}
	}
	
	public static void ResetAllTutorials()
	{
		client.RemoveAllWithPrefix( keyPrefix );
		MainControlScript.Save();
	}
	
	public static void SkipTutorials()
	{
		// Toggles the persisted flag; turning it on completes every Tutorial in the scene at once.
		skipTutorials = !skipTutorials;
		
		if( skipTutorials )
		{
			//complete any tutorials opened
			foreach( Tutorial tut in GameObject.FindObjectsOfType( typeof( Tutorial ) ) )
				tut.CompleteAndDestroy();
		}
	}
	
	public void CompleteAndDestroy()
	{
		if( printDetails || thisPrintDetails )
			Debug.Log( name + "  CompleteAndDestroy\n" + Time.realtimeSinceStartup );
		// completed is set first so OnCompleted fires before cleanup, and the button handlers are
		// removed so destroyed tutorials receive no clicks.
		completed = true;
		if( timeFrozen )
		{
			Time.timeScale = oldTimeScale;
			if( printDetails || thisPrintDetails )
				Debug.Log( name + "  setting time scale back to " + oldTimeScale + "     CompleteAndDestroy()") ;
		}
		
		OnDeactivation();
		foreach( GpcBtn btn in buttonsToPress )
		{
			if( btn )
				btn.OnClickCallback -= OnButtonPressed;
		}
		Destroy( gameObject );
	}

	private void OnDestroy()
	{
		if( printDetails || thisPrintDetails )
			Debug.Log( name + "  OnDestroy\n" + Time.realtimeSinceStartup );
		ResetButtonPosition();
	}
	
	private void OnDisable()
	{
		if( printDetails || thisPrintDetails )
			Debug.Log( name + "  OnDisable\n" + Time.realtimeSinceStartup );
		// Disabling the object runs deactivation, so a frozen time scale is restored even when the
		// tutorial never completes.
		OnDeactivation();
	}
	
	private void OnEnable()
	{
		if( printDetails || thisPrintDetails )
			Debug.Log( name + "  OnEnable\n" + Time.realtimeSinceStartup );
	}
}
