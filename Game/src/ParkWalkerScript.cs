/*
 * Drives one park character through a small state machine on top of an AstarAIScript mover.
 * SetState switches movement, rotation and animation flags for the new state, Update dispatches
 * per-state logic each frame, and callbacks for reaching a destination, close-up zoom and
 * confirmed park edits feed back into it. The static refreshAllWalkerPaths flag is shared by every
 * walker: any of them raises it on a node change or arrival, and whichever Update sees it first
 * clears it and asks the layout to recalculate paths at most about once a second. Idle walkers
 * periodically start wandering while the fraction of active walkers stays under a settings-driven
 * cap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;

/// <summary>
/// RequireComponent makes Unity add the mover, so the GetComponent call in Init finds one.
/// </summary>
[RequireComponent(typeof(AstarAIScript))]
public class ParkWalkerScript : MonoBehaviour {

	/// <summary>
	/// Idle states stop path following, Wander and GoToBuilding follow a path, and Static turns off
	/// both movement and rotation.
	/// </summary>
	public enum WalkerState
	{
		IdleHome,
		IdleNotHome,
		LongTermIdleNotHome,
		Wander,
		GoToBuilding,
		Static,
	}

	/// <summary>
	/// Raised by UpdateMyNodes and OnDestinationReached on any walker; consumed in Update, which
	/// clears it and calls LayoutScript.Ref.reCalcPaths only if more than one second has passed
	/// since lastRefreshAllPathsTime.
	/// </summary>
	public static bool refreshAllWalkerPaths = false;
	/// <summary>
	/// Written by RefreshAllPaths in realtimeSinceStartup seconds; Update compares against it to
	/// throttle recalculation.
	/// </summary>
	public static float lastRefreshAllPathsTime = 0f;
	/// <summary>
	/// Lets a batch of walkers snapping at the same time share one AstarPath scan; cleared again by
	/// the zero-delay callback handed to InvokeOBMELIA.
	/// </summary>
	static bool didAstarScanCheckForTeleportThisFrame = false;

    /// <summary>
    /// Init forces debugThis to false while this is off, so per-walker logs only appear when debug
    /// is on.
    /// </summary>
    [System.NonSerialized]
    static bool debug = false;
    public bool swarmer = false;

    /// <summary>
    /// Runs on arrival; returning true skips the default emote, face-camera and next-state
    /// handling, though the path refresh flag is still raised.
    /// </summary>
    public System.Func<bool> OnDestinationReachedOverrideBehavior;

	/// <summary>
	/// Re-requests a path to each walker's current target node so routes follow layout changes;
	/// walkers with no target node are skipped. The flag is cleared first and the timestamp written
	/// last.
	/// </summary>
	public static void RefreshAllPaths(){

        if (debug)
        {
            Debug.Log((Time.realtimeSinceStartup + "\t[ParkWalkerScript.RefreshAllPaths]").Fmt());
        }

		refreshAllWalkerPaths = false;
		
		foreach( ParkWalkerScript walker in MainControlScript.parkSceneController.npcParkWalkers ){
			if( walker.AstarScript.targetNode != null ){
				Path p = walker.AstarScript.SetTargetDestination( (Vector3) walker.AstarScript.targetNode.position );
				if( p.error ){
					Debug.LogError(Time.realtimeSinceStartup + "\t[ParkWalkerScript.UpdateMyNodes] {0}, cannot get a path to ".Fmt( walker.name, walker.AstarScript.targetNode.position ), walker );
				}
			}
		}

		lastRefreshAllPathsTime = Time.realtimeSinceStartup;
		
	}

    public bool debugThis = false;

	public float walkSpeed;
    public float runSpeed;

    public float rotateSpeedWalking;
	public float rotateSpeedRunning;

	/// <summary>
	/// Restored when close-up zoom ends; SetRunningEnabled also refreshes it so a run-mode change
	/// before zoom-in is kept.
	/// </summary>
	[System.NonSerialized]
	internal float preZoomInRotateSpeed;

	/// <summary>
	/// The two set flags below act as one-shot inspector switches: Update applies each one and
	/// clears it.
	/// </summary>
	public bool runningEnabledDefaultValue;
	public bool setRunningEnabledTrue;
	public bool setRunningEnabledFalse;

	/// <summary>
	/// Makes Init idempotent, since both Start and SetState call it.
	/// </summary>
	internal bool inited = false;

	internal AstarAIScript AstarScript;

	internal ViewableItem data;
	internal ddCharacter ddChar;
	internal ddCharacterModel model;
	/// <summary>
	/// When false, SetAnim returns at once and any "Animation" entry in state data is ignored;
	/// SetState reads it from the "Animation Control Enabled" key.
	/// </summary>
	internal bool hasAnimationControl = true;
	/// <summary>
	/// The parent at Init time; Init then detaches the walker, and OnParkEditConfirmed only snaps
	/// walkers with no parent.
	/// </summary>
	internal Transform home;

	/// <summary>
	/// Nearest graph node, kept by UpdateMyNodes and SnapToWalkableGridCoord; previousNode holds
	/// the one before the last change.
	/// </summary>
	internal Node currentNode;
	internal Node previousNode;

	public WalkerState state;
	public WalkerState oldState;
	/// <summary>
	/// Seconds until the next idle emote: the first after 10, later ones after 90 to 120.
	/// </summary>
	float nextEmoteTimer = 10f;

	/// <summary>
	/// Countdown between attempts to leave idle; zoom-in sets it to 5.
	/// </summary>
	float nextTryWalkTimer;
	int currentNodeOldPenalty;

	bool zoomedInOn;
	bool wasEnabledB4ZoomIn;
	bool updateStuckWasEnabled;

	bool runningEnabled;

	float timeSpentNotMoving;

	void Start(){
		Init();
	}

	/// <summary>
	/// Order matters: AstarScript must be fetched before SetRunningEnabled, which writes its speed
	/// and rotateSpeed.
	/// </summary>
	public void Init(){
		if( inited )
			return;
		
		inited = true;

		AstarScript = GetComponent<AstarAIScript>();

		ddChar = GetComponent<ddCharacter>();

		SetRunningEnabled( runningEnabledDefaultValue );

		MainControlScript.parkSceneController.npcParkWalkers.Add( this );

		home = transform.parent;
		transform.parent = null;
		
		AstarScript.OnReachedDestination += OnDestinationReached;

		ParkSceneScript.m.OnEditConfirmed += OnParkEditConfirmed;
		
		// With a loading screen present, snapping waits for the first Update in which
		// AstarPath.active exists.
		if( LoadingScreenScript.m && ddChar && ddChar.unlocked ){
			snapToWalkableGridCoordWhenReady = true;
		}

        if (!debug)
        {
            debugThis = false;
        }

	}

	/// <summary>
	/// Unsubscribes the edit callback and removes this walker from the list only while
	/// ParkSceneScript.m still exists.
	/// </summary>
	void OnDestroy(){
		if( ParkSceneScript.m ){
			ParkSceneScript.m.OnEditConfirmed -= OnParkEditConfirmed;
			ParkSceneScript.m.npcParkWalkers.Remove( this );
		}
	}

	public void Setup( ViewableItem Data ){
		data = Data;
	}

	public void SetupModel( ViewableItem Data ){
		model = ddCharacterModel.CreateModel(Data, transform, false);
	}

    /// <summary>
    /// Picks the matching speed and rotation pair; the current animation is untouched, and the next
    /// move in SetState picks Run or Walk from this value.
    /// </summary>
    public void SetRunningEnabled(bool canRun)
    {
        runningEnabled = canRun;

        if (runningEnabled)
        {
            AstarScript.speed = runSpeed;
            AstarScript.rotateSpeed = rotateSpeedRunning;
        }
        else
        {
            AstarScript.speed = walkSpeed;
            AstarScript.rotateSpeed = rotateSpeedWalking;
        }

        preZoomInRotateSpeed = AstarScript.rotateSpeed;
    }

	/// <summary>
	/// Wraps a random reachable point in a "Destination" entry and restarts Wander with it.
	/// </summary>
	public void pickNewWanderSpot(){
		var dest = GetRandomDestination();

    	SetState( WalkerState.Wander, new SerializableSortedStrings(
    		"Destination", dest.Serialize()
    	));
	}

	/// <summary>
	/// Reads the data keys "Animation Control Enabled", "Animation" and "Destination". Resetting
	/// currentStateTimer to 0 tells UpdateIdleToMovement the state was just set.
	/// </summary>
	public void SetState( WalkerState newState, SerializableSortedStrings Data = null, ddCharAnimVariationData[] variations = null){

		Init();

        switch( state ){
            case WalkerState.IdleHome:
                break;
			case WalkerState.IdleNotHome:
				break;
			case WalkerState.LongTermIdleNotHome:
				break;
			case WalkerState.Wander:
                break;
			case WalkerState.GoToBuilding:
                break;
            case WalkerState.Static:
                break;

        }

		oldState = state;
		state = newState;

        currentStateTimer = 0;

		ddCharAnims animState = ddCharAnims.Idle;
		bool isPlayingCustomAnim = false;

		if( Data != null ){

			if( Data.Exists("Animation Control Enabled")){
				hasAnimationControl = Data["Animation Control Enabled"].Bool();
			}

			if( hasAnimationControl && Data.Exists("Animation")){
				// Enum.Parse throws ArgumentException for a name that is not a ddCharAnims member.
				animState = (ddCharAnims)System.Enum.Parse( typeof(ddCharAnims), Data["Animation"] );

				// Idle counts as no custom animation, so moving states keep their Walk or Run.
				if( animState != ddCharAnims.Idle )
					isPlayingCustomAnim = true;

			}
		}

		switch( state ){
			case WalkerState.Static:

				AstarScript.movementEnabled = false;
				AstarScript.rotationEnabled = false;
                UpdateMyNodes();

			break;
        	case WalkerState.IdleHome:
			case WalkerState.IdleNotHome:
			case WalkerState.LongTermIdleNotHome:
				
				var idleAnim = ddCharAnims.Idle;
				if( isPlayingCustomAnim )
					idleAnim = animState;

				SetAnim( idleAnim, variations );

				AstarScript.movementEnabled = false;
				AstarScript.rotationEnabled = true;
                UpdateMyNodes();

				switch( state ){
        			case WalkerState.IdleHome:
					break;
					case WalkerState.IdleNotHome:
					break;
					case WalkerState.LongTermIdleNotHome:
					// Stuck detection stays off until Wander or GoToBuilding turn it back on.
					AstarScript.allowUpdateStuck = false;
					AstarScript.rotationEnabled = false;
					break;

				}

				break;
			case WalkerState.Wander:
			case WalkerState.GoToBuilding:

				var movementAnim = runningEnabled ? ddCharAnims.Run : ddCharAnims.Walk;
				if( isPlayingCustomAnim )
					movementAnim = animState;
				
				SetAnim( movementAnim, variations );

				// Movement stays off here; clearing the two fields below re-arms
				// UpdateIdleToMovement, which turns movement on once the walker faces its first
				// waypoint.
				AstarScript.movementEnabled = false;

				waitingToFacePathTargetCR = null;
				didIdleToMovementProcedure = false;

				AstarScript.rotationEnabled = true;
				AstarScript.allowUpdateStuck = true;
				
				if( Data != null && Data.Exists("Destination")){
					var dest = Data["Destination"].Vector();
					
					var p = AstarScript.SetTargetDestination(dest);
			
					if( p.error ){

                        // A walker that is not a swarmer falls back to IdleHome through a nested
                        // SetState; a swarmer instead schedules a new random wander with zero
                        // delay and returns.
                        if (!swarmer)
                        {
                            Debug.LogWarning("Cannot reach Destination position " + dest, this);
                            SetState(WalkerState.IdleHome);
                        }
                        else
                        {
                            Debug.LogWarning("cannot reach destination, trying a new random one");
                            this.InvokeOBMELIA( 0f, () => pickNewWanderSpot() );
                            return;
                        }
					}
				}
				else{
					// if no target, go to anywhere!
					AstarScript.movementEnabled = true;
				}

				break;

		}

	}

	/// <summary>
	/// Emote is only started from Idle or Emote and not while the walker is turning toward its
	/// path; every other request goes to the model whenever animation control is on.
	/// </summary>
	public void SetAnim( ddCharAnims animState, ddCharAnimVariationData[] variations = null ){
		
		if( !hasAnimationControl )
			return;

		if( animState == ddCharAnims.Emote ){
			
			if( model.currentAnim != ddCharAnims.Idle && model.currentAnim != ddCharAnims.Emote ){
				return;
	
			}

			// if we're currently walking to a node on our path, don't bother with the emote until we're at the destination
			if( waitingToFacePathTargetCR != null )
				return;

		}

		if( animState == ddCharAnims.Emote ){
			if( model.currentAnim == ddCharAnims.Walk || model.currentAnim == ddCharAnims.Run ){
				return;
			}
		}

		model.SetAnim( animState, variations );

	}


	/// <summary>
	/// Yields one frame at a time until the mover stops waiting for its path callback.
	/// </summary>
	public IEnumerator WaitForPathCompleteCR(){
		while( AstarScript.waitingOnPathCompleteCallback ){
			yield return null;
		}
	}

	/// <summary>
	/// Finishes after 0.05 s of unbroken facing, or of having no target direction; any frame not
	/// facing resets the timer, so at 60 fps about three facing frames in a row are needed.
	/// </summary>
	public IEnumerator WaitForFaceTargetCR(){
		float timer = 0f;

		// wait until we've been facing the target and stopped turning
		while( timer < .05f ){
			if( AstarScript.targetForward == Vector3.zero || AstarScript.facingTargetForward ){
				timer += Time.deltaTime;
			}
			else{
				timer = 0f;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Starts the animation through TryPlayAnimData, then waits 0.1 s so the animator can begin its
	/// transition, and loops while the animator is in transition or in the state named after
	/// data.anim. The loop ends early on StopAnimation or timeout, and the effect and prop are then
	/// destroyed.
	/// </summary>
	public IEnumerator PlayAnimCR( ddAnimData data, System.Action OnSuccessCallback=null, System.Action OnFailedCallback=null, System.Func<bool> StopAnimation=null){

		Debug.Log("PlayAnimCR "+ data.name);

		if( TryPlayAnimData( data ) == false ){
			if( OnFailedCallback != null ){
				Debug.Log("failed PlayAnimCR "+ data.name);
				OnFailedCallback();
			}
			yield break;
		}

		if( OnSuccessCallback != null ){
			Debug.Log("success played PlayAnimCR "+ data.name);
			OnSuccessCallback();
		}
		
		yield return new WaitForSeconds( .1f );
		
		float timeOut = data.GetDuration();
		
		while( model.anim.IsInTransition(0) || model.anim.GetCurrentAnimatorStateInfo(0).IsName(data.anim.ToString())){

			if( StopAnimation != null && StopAnimation() ){
				break;
			}

			if( data.enableTimeOutFromDuration ){
				// Counts down only while positive, so a duration of zero or less disables the
				// timeout.
				if( timeOut > 0f && (timeOut -= Time.deltaTime) <= 0f )
					break;
			}
		
			yield return 0;
			
		}
		
		data.DestroyEffect();
		data.DestroyProp();

	}

	/// <summary>
	/// Returns false only for null or unnamed data. Adds an "Animation" key to the passed
	/// dictionary, so the caller's instance is modified, then enters animData.walkerState through
	/// SetState before creating the effect and prop.
	/// </summary>
	public bool TryPlayAnimData( ddAnimData animData, SerializableSortedStrings data = null ){

		if( animData == null || string.IsNullOrEmpty( animData.name ) )
			return false;

		if( data == null )
			data = new SerializableSortedStrings();

		data.Add("Animation", animData.anim.ToString());
		animData.generatedData = data;
		
		SetState( animData.walkerState, data, animData.animationVariation );

		// After Init has detached the walker the parent is null unless something re-parented it,
		// so the effect normally attaches to the walker itself.
		var effectParent = transform.parent;
		if( !effectParent )
			effectParent = this.transform;

		animData.CreateEffect( effectParent, ddChar );
		animData.CreateProp( this.transform, ddChar );

		return true;
	}

	/// <summary>
	/// Counts walkers in IdleNotHome, Wander or GoToBuilding; IdleHome, LongTermIdleNotHome and
	/// Static count as inactive. With ten walkers of which three wander, the result is 3, or 2 if
	/// one of them is this walker and includeThis is false.
	/// </summary>
	int GetTotalNumberWalkersActive( bool includeThis ){

		return MainControlScript.parkSceneController.npcParkWalkers.Count( entry => {
				bool result = false;
				switch( entry.state ){

					case ParkWalkerScript.WalkerState.IdleHome:
						result = false;
						break;
					case ParkWalkerScript.WalkerState.LongTermIdleNotHome:
						result = false;
						break;
					case ParkWalkerScript.WalkerState.IdleNotHome:
						result = true;
						break;
					case ParkWalkerScript.WalkerState.Wander:
						result = true;
						break;
					case ParkWalkerScript.WalkerState.GoToBuilding:
						result = true;
						break;
				}

				// don't count this character
				if( !includeThis && entry == this )
					result = false;

				return result;
			} );
	}

	/// <summary>
	/// Picks a random path decoration, takes its grid coordinate and finds the nearest walkable
	/// node in the same graph area as the walker's node, so the target is reachable. The state
	/// field is set directly, bypassing SetState, so animation and movement flags stay as they
	/// were.
	/// </summary>
	void SetTargetToRandomPathDecoration(){
		List<Decoration> paths = LayoutScript.Ref.GetDecorationsOfType( DecorationInfo.DecorationType.Path, false );
		
		if( paths.Count == 0 )
			return;
		
			
		Vector3 pathPos = new Vector3();
		
		var myNode = (Node) AstarPath.active.GetNearest( transform.position );
		
		// pick a random path
		Transform pickedPath = paths[ Random.Range( 0, paths.Count ) ].sceneObject.transform;
		pathPos = PathNodesManager.GetGridCoord( pickedPath.position );
		
		var nnc = NNConstraint.Default;
		nnc.area = myNode.area;
		nnc.constrainArea = true;
		nnc.constrainWalkability = true;
		
		var dest = (Node) AstarPath.active.GetNearest( pathPos, nnc, myNode );
		
		if( dest == null )
			return;
		
		AstarScript.SetTargetDestination( (Vector3) dest.position );
		
		state = ParkWalkerScript.WalkerState.Wander;
		
	}

	/// <summary>
	/// Reacts only when the reporting mover is this walker's own.
	/// </summary>
	void OnDestinationReached( AstarAIScript ai ){
		
		if( ai != this.AstarScript )
			return;

		bool didDoCustomBehavior = false;
		if( OnDestinationReachedOverrideBehavior != null ){
			didDoCustomBehavior = OnDestinationReachedOverrideBehavior();
		}
        
        if( debugThis ){
            Debug.Log(Time.realtimeSinceStartup + "\t[ParkWalkerScript.OnDestinationReached] {0}, override default behavior = {1}".Fmt( name, didDoCustomBehavior), this);
        }
        
        if( !didDoCustomBehavior )
        {
            var data = new SerializableSortedStrings();

            float emoteChance = 0.25f;
            // Delay falls between 1.5 and 2.5 seconds.
            float delayRange = 1.5f + Random.value;
            if( Random.value <= emoteChance ){
                this.InvokeOBMELIA( delayRange, () => SetAnim( ddCharAnims.Emote ) );
            }
            
    		// face the direction of the main camera
    		var lookDir = MainControlScript.Instance.CameraToDrag.transform.position - ai.CacheTransform.position;
    		// Zeroing y keeps the turn about the vertical axis.
    		lookDir.y = 0f;
			ai.SetTargetForward( lookDir.normalized );

			if( swarmer ){
				pickNewWanderSpot();
				return;
			}
			else{
    			SetState( WalkerState.IdleHome, data );
			}
        }

        refreshAllWalkerPaths = true;
	}

	/// <summary>
	/// Stores rotateSpeed and turns at 180 while stopped and facing the camera. Disabling the
	/// component stops Update until zoom-out restores the earlier enabled state.
	/// </summary>
	void OnCloseUpCameraZoomIn(){

		preZoomInRotateSpeed = AstarScript.rotateSpeed;
		AstarScript.rotateSpeed = 180f;

		zoomedInOn = true;

		// turn off movement and make sure we're facing the camera
		AstarScript.movementEnabled = false;
		var lookDir = MainControlScript.Instance.CameraToDrag.transform.position - transform.position;
		lookDir.y = 0f;
		AstarScript.SetTargetForward( lookDir.normalized );

		model.SetSpeedNormalized( 0f );

		updateStuckWasEnabled = AstarScript.allowUpdateStuck;
		AstarScript.allowUpdateStuck = false;

		wasEnabledB4ZoomIn = this.enabled;
		this.enabled = false;

		nextTryWalkTimer = 5f; // this is to prevent refreshing the walking routine right after this walker has cancelled it, in Update()
	}

	/// <summary>
	/// Static is not in the switch below, so its movement flag is left as it was.
	/// </summary>
	void OnCloseUpCameraZoomOut(){
		
		zoomedInOn = false;

		if( wasEnabledB4ZoomIn )
			this.enabled = true;

		AstarScript.rotateSpeed = preZoomInRotateSpeed;

		switch( state ){
			case WalkerState.IdleHome:
			case WalkerState.IdleNotHome:
			case WalkerState.LongTermIdleNotHome:
				AstarScript.movementEnabled = false;
				break;
			case WalkerState.Wander:
			case WalkerState.GoToBuilding:
				AstarScript.movementEnabled = true;
				break;
		}

		AstarScript.allowUpdateStuck = updateStuckWasEnabled;
	}

	/// <summary>
	/// editObj is not used; parented or locked characters are skipped.
	/// </summary>
	void OnParkEditConfirmed( GameObject editObj ){

		if( transform.parent != null )
			return;

		if( ddChar && !ddChar.unlocked ){
			return;
		}

		SnapToWalkableGridCoord();

	}

	bool snapToWalkableGridCoordWhenReady = false;
	/// <summary>
	/// Starts from the current node's position rather than the transform, so a walker mid-step
	/// returns to the node it was on. The graph is rescanned so the closest-node lookup reflects
	/// the edit, and speeds and oldPos are reset so the mover does not read the jump as motion.
	/// </summary>
	public void SnapToWalkableGridCoord(){
		
		snapToWalkableGridCoordWhenReady = false;
		
		var oldNode = currentNode;
		var oldPosition = transform.position;
		if( oldNode != null ){
			oldPosition = (Vector3) oldNode.position;
		}

		if( !didAstarScanCheckForTeleportThisFrame ){
			didAstarScanCheckForTeleportThisFrame = true;
			AstarPath.active.Scan();
			this.InvokeOBMELIA( 0f, () => {
					didAstarScanCheckForTeleportThisFrame = false;
				} );
		}

        var newNode = AstarScript.GetClosestNode( oldPosition );

        // only for debugging
        if (debug || debugThis) {
        	if( oldNode != null && newNode.position != oldNode.position ){
            	Debug.LogError("Detected building placed on {0}, teleporting from {1} to {2}".Fmt( name, transform.position, (Vector3)newNode.position ) );
        	}
            else {
                Debug.Log("Edit mode confirmed, centering {0} on current node, position goes from {1} to {2}".Fmt(name, transform.position, (Vector3)newNode.position));
            }
        }

		var offset = Vector3.zero;
		if( model.hipBone ){
			// use the hipBone value to calculate the dragToCenter
			offset = transform.position - model.hipBone.position;
			offset.y = 0;
		}

		// send this direct to the new node
		transform.position = (Vector3) newNode.position  + offset;
			
		currentNode = newNode;

		AstarScript.currentSpeed = AstarScript.currentSpeedSmooth = 0f;
		AstarScript.oldPos = transform.position;

		SpawnPrefab.ResetPositions(gameObject);
	}

	/// <summary>
	/// Samples map points until one lies within 5 units of its closest node, since 25 is compared
	/// with a squared distance. Example: sample (510,0,500) with node (512,0,501) gives 4+1=5,
	/// which is accepted.
	/// </summary>
	public Vector3 GetRandomDestination () {
		float miniumnRangeInUnits = 25;
		bool isFound = false;
		Vector3 randomDestination = Vector3.zero;
		while (!isFound) {
			var tempDest = GetRandMapPos ();

			var closestNode = AstarScript.GetClosestNode (tempDest);
			var destinationPos = (Vector3) closestNode.position;

			// check if it's close enough
			var difference = tempDest - destinationPos;
			if (difference.sqrMagnitude < miniumnRangeInUnits ) {
				randomDestination = destinationPos;
				isFound = true;
			}

		}

		return randomDestination;
	}

	/// <summary>
	/// x falls in 449 to 559 and z in 464 to 544, with y at 0.
	/// </summary>
	Vector3 GetRandMapPos(){
		float xmin = 55;
		float zmin = 40;

		var mapCenter = new Vector3(504, 0, 504);

		mapCenter.x += Random.Range( -xmin, xmin );
		mapCenter.z += Random.Range( -zmin, zmin );

		return mapCenter;
	}

	/// <summary>
	/// For each concession, picks a point 6, 7 or 8 units away in a random horizontal direction
	/// from its home pivot (or the building position) and snaps it to a node. Points already
	/// targeted by any walker are dropped, one of the rest is chosen at random, and if none remain
	/// a nearby point within 15 units is used. Integer Random.Range excludes 9.
	/// </summary>
	Vector3 GetRandomDestinationInFrontOfBuilding(){
		
		if( MainControlScript.Instance.concessionDatas.Count < 0 ){
			return this.transform.position;
		}
		
		
		var availableNodes = MainControlScript.Instance.concessionDatas.Select( entry => {
			
			// Here the walker's own position is used without snapping it to a node.
			if( entry.sceneObject == null )
				return this.transform.position;
			
			var entryDd = entry.sceneObject.GetComponent<ddBuilding>();
			
			var pos = new Vector3();
			if( entryDd.characterHomePivot != null ){
				pos = entryDd.characterHomePivot.position;
			}
			else{
				pos = entryDd.transform.position;
			}
			
			var randOffset = Random.onUnitSphere;
			randOffset.y = 0;
			randOffset.Normalize();

            randOffset *= Random.Range(6, 9);
			
			pos += randOffset ;
			pos.y = 0;
			
			var centerNode = AstarScript.GetClosestNode( pos );
			
			return (Vector3)centerNode.position;
		}).Where( pos => !MainControlScript.parkSceneController.npcParkWalkers.Exists( npc => npc.AstarScript.targetNode != null && ((Vector3)npc.AstarScript.targetNode.position) == pos ) ).ToArray();;

        Vector3 newPos = new Vector3();
		
		if( availableNodes != null && availableNodes.Length > 0 ){
			newPos = availableNodes[ Random.Range( 0, availableNodes.Length ) ];
		}
		else{
            newPos = GetRandomNeabyPosition( 15f );
		}
		
		return newPos;
	}

    /// <summary>
    /// Offsets the position by up to ±range on x and z, then snaps to the closest node.
    /// </summary>
    Vector3 GetRandomNeabyPosition( float range ){

        var pos = transform.position;
        pos += new Vector3(
            Random.Range(-range, range),
            0,
            Random.Range(-range, range));

        var node = AstarScript.GetClosestNode( pos );
        
        return (Vector3) node.position;
    }
	
	/// <summary>
	/// On a node change, raises the shared refresh flag and shifts the node history. A walker with
	/// movement on and running off pauses for 4 seconds when another moving walker shares its new
	/// node and faces within 60 degrees of it, for example 30 degrees apart but not 90. The delayed
	/// callback skips resuming while the walker is zoomed in.
	/// </summary>
	void UpdateMyNodes(){
		var node = AstarScript.GetClosestNode( transform.position );

		if( currentNode == null || currentNode.position != node.position ){
			refreshAllWalkerPaths = true;
			previousNode = currentNode;
			currentNode = node;

            if( 
                // only stop running characters
                AstarScript.movementEnabled && !runningEnabled
                && 
                MainControlScript.parkSceneController.npcParkWalkers.Any( entry => {
                
				if( entry == this || entry.currentNode == null )
					return false;

				if( entry.currentNode.position != currentNode.position )
					return false;

				if( !entry.AstarScript.movementEnabled )
					return false;

				var ang = Vector3.Angle( transform.forward, entry.transform.forward );

				if( debug || debugThis ){
					Debug.Log( Time.realtimeSinceStartup +"\t[ParkWalkerScript.UpdateMyNodes] {0}, {1} Angle = {2}".Fmt( name, entry.name, ang), this );
				}
				if( ang > 60f ){
					return false;
				}

			   if( debug || debugThis ){
                   Debug.LogWarning(Time.realtimeSinceStartup +"\t[ParkWalkerScript.UpdateMyNodes] {0}, {1} is walking on this same node, going to stop and wait a bit before walking again".Fmt( name, entry.name), this );
			   }

				return true;
			})){
				AstarScript.movementEnabled = false;
				this.InvokeOBMELIA( 4f, () => {
					if( !zoomedInOn ){
						AstarScript.movementEnabled = true;
                        if ( debug || debugThis ){
                            Debug.LogWarning(Time.realtimeSinceStartup +"\t[ParkWalkerScript.UpdateMyNodes] {0}, turning movement back on".Fmt( name ), this);
                        }
					}
					else
                        if ( debug || debugThis ){
                		    Debug.LogWarning(Time.realtimeSinceStartup +"\t[ParkWalkerScript.UpdateMyNodes] {0}, NOT turning movement back on, zoomed in on".Fmt( name ), this);
                        }
				});
			}
		}
	}
	
	/// <summary>
	/// Normalised against runSpeed, so walking at walkSpeed 2 with runSpeed 5 gives 0.4.
	/// </summary>
	void UpdateSpeedForAnims(){
		model.SetSpeedNormalized( AstarScript.currentSpeedSmooth / runSpeed );
	}

	/// <summary>
	/// Only unlocked characters try to walk, every 3, 4 or 5 seconds. Example: ten walkers with two
	/// others active and a setting of 30 give 0.2 &lt; 0.3, so the walker wanders. The else branch
	/// runs on every other frame, so locked characters still emote.
	/// </summary>
	void Update_IdleHome(){
		if( ddChar != null && ddChar.unlocked && (nextTryWalkTimer -= Time.deltaTime) < 0f ){
            nextTryWalkTimer = 3 + UnityEngine.Random.Range(0, 3);

            float numWalkers = GetTotalNumberWalkersActive( false );
            if ((numWalkers / MainControlScript.parkSceneController.npcParkWalkers.Count) < ToolHelper.generalSettings["Max Percent Characters Walking About"].Float() / 100f)
            {
                var randomDest = GetRandomDestinationInFrontOfBuilding();

                var data = new SerializableSortedStrings(
                    "Destination", randomDest.Serialize()
                );

                SetState(WalkerState.Wander, data);
            }
		}
		else{
			if( (nextEmoteTimer -= Time.deltaTime) < 0f ){
				nextEmoteTimer = Random.Range( 90, 120 );
				SetAnim( ddCharAnims.Emote );
			}
		}
	}

	/// <summary>
	/// Unlike IdleHome, this does not check the unlock state and waits for a settled Idle animator
	/// state; the float Range gives 3 to 6 seconds.
	/// </summary>
	void Update_IdleNotHome(){
		if( (nextTryWalkTimer -= Time.deltaTime) < 0f && !model.anim.IsInTransition(0)
			&& model.anim.GetCurrentAnimatorStateInfo(0).IsName(ddCharAnims.Idle.ToString() ) ){

			nextTryWalkTimer = 3f + UnityEngine.Random.Range( 0f, 3f );

			float numWalkers = GetTotalNumberWalkersActive( false );

			if( numWalkers / MainControlScript.parkSceneController.npcParkWalkers.Count < ToolHelper.generalSettings[ "Max Percent Characters Walking About" ].Float() / 100f ){
			
				var randomDest = GetRandomDestinationInFrontOfBuilding();
			
				var data = new SerializableSortedStrings(
					"Destination", randomDest.Serialize()
				);
			
				SetState( WalkerState.Wander, data);

			}

		}
		else{
			if( (nextEmoteTimer -= Time.deltaTime) < 0f ){
				nextEmoteTimer = Random.Range( 90f, 120f );
				SetAnim( ddCharAnims.Emote );
			}
		}

	}

	void Update_LongTermIdleNotHome(){

	}

	void Update_Wander(){

	}

	void Update_GoToBuilding(){

	}

    /// <summary>
    /// Seconds since the last SetState; 0 marks the frame the state was set.
    /// </summary>
    float currentStateTimer = 0;

	Coroutine waitingToFaceTargetCR;
		
	bool oldWatingOnPathComplete;
	Coroutine waitingToFacePathTargetCR;
	/// <summary>
	/// Update refreshes this each frame from whether the face-path coroutine is pending.
	/// </summary>
	bool waitingToFacePathTarget;

	/// <summary>
	/// True once the face-then-move step has finished for the current state; SetState clears it.
	/// </summary>
	internal bool didIdleToMovementProcedure;

	/// <summary>
	/// Once the state has had a frame, waits for animation control to be off or the model to be
	/// Idle, then for the path callback. The walker then turns toward the first waypoint and
	/// enables movement after the facing coroutine ends, or at once if there is no direction.
	/// </summary>
	void UpdateIdleToMovement(){

		// wait to turn on movement, until we've turned to face our path target
        if (AstarScript.movementEnabled || didIdleToMovementProcedure)
        {
            return;
        }

		if( currentStateTimer == 0f ){ // state was just set
			AstarScript.movementEnabled = false;
		}
		else if( waitingToFacePathTargetCR == null ){
			
			// only begin walking, if the idle or busy anim has ended
			if( !hasAnimationControl || model.currentAnim == ddCharAnims.Idle ){

				if( !AstarScript.waitingOnPathCompleteCallback ){
					
					var targetDir = Vector3.zero;
					// vectorPath[0] is the path start, so [1] is the first point to head for;
					// shorter paths leave targetDir zero.
					if( AstarScript.path != null && AstarScript.path.vectorPath != null && AstarScript.path.vectorPath.Length > 1 ){
						targetDir = AstarScript.path.vectorPath[1] - AstarScript.CacheTransform.position;
						targetDir.y = 0;
						targetDir.Normalize();
						
						AstarScript.SetTargetForward( targetDir );
					}
					
					if( targetDir == Vector3.zero ){
						if( !zoomedInOn )
							AstarScript.movementEnabled = true;
						
						didIdleToMovementProcedure = true;
					}
					else{
						
						waitingToFacePathTargetCR = this.StartCoroutine( GameUtil.OnWaitForRoutine( this.StartCoroutine( WaitForFaceTargetCR() ), ()=>{
							
							if( !zoomedInOn ){
								AstarScript.movementEnabled = true;
								// Starting at walkSpeed avoids a standing start, even for runners.
								AstarScript.currentSpeed = AstarScript.currentSpeedSmooth = walkSpeed;
							}
							
							waitingToFacePathTargetCR = null;
							didIdleToMovementProcedure = true;
						}));
						
					}
					
				}

			}
			
		}
		
		oldWatingOnPathComplete = AstarScript.waitingOnPathCompleteCallback;
	}

	/// <summary>
	/// Does nothing until the model exists and the layout and park are loaded. A refresh request
	/// arriving within a second of lastRefreshAllPathsTime is cleared without recalculating.
	/// </summary>
	void Update () {

		waitingToFacePathTarget = (waitingToFacePathTargetCR != null);

		if( model == null || !LayoutScript.initialized || !ParkSceneScript.m.loadedPark )
			return;
		
		if( snapToWalkableGridCoordWhenReady && AstarPath.active != null )
			SnapToWalkableGridCoord();

		if( setRunningEnabledTrue ){
			setRunningEnabledTrue = false;
			SetRunningEnabled(true);
		}

		if( setRunningEnabledFalse ){
			setRunningEnabledFalse = false;
			SetRunningEnabled(false);
		}
		
		if( refreshAllWalkerPaths && !LayoutScript.Ref.running_reCalcPathsCR ){
			refreshAllWalkerPaths = false;

			if( Time.realtimeSinceStartup - lastRefreshAllPathsTime > 1f ){
				LayoutScript.Ref.reCalcPaths();
			}
		}
		
		// Moving states run the face-then-move step before node tracking.
		switch( state ){
			case WalkerState.IdleHome:
				Update_IdleHome();
				break;
			case WalkerState.IdleNotHome:
				Update_IdleNotHome();
				break;
			case WalkerState.LongTermIdleNotHome:
				Update_LongTermIdleNotHome();
				break;
			case WalkerState.Wander:
				UpdateIdleToMovement();
				Update_Wander();
				UpdateMyNodes();
				break;
			case WalkerState.GoToBuilding:
				UpdateIdleToMovement();
				Update_GoToBuilding();
				UpdateMyNodes();
				break;
		}

        // Incremented after dispatch, so the frame that calls SetState leaves the timer at 0 for
        // the next frame's check.
        currentStateTimer += Time.deltaTime;

		UpdateSpeedForAnims();

	}
	
	/// <summary>
	/// Draws a blue sphere at the current node, a magenta sphere at the target node, and a
	/// unit-length line from the walker toward the target.
	/// </summary>
	void OnDrawGizmos(){
		
		if( currentNode != null ){
			Gizmos.color = new Color(0, 0, 1, 0.5f);
			Gizmos.DrawSphere( (Vector3)currentNode.position, 0.2f );
		}
		
		if( AstarScript != null && AstarScript.targetNode != null ){
			Gizmos.color = new Color(1, 0, 1, 0.5f);
			Gizmos.DrawSphere( (Vector3)AstarScript.targetNode.position, 0.2f );

			Gizmos.color = new Color(1, 0, 1, 1f);
			Gizmos.DrawLine( transform.position + Vector3.up * 0.05f, transform.position + ((Vector3)AstarScript.targetNode.position - transform.position).normalized );

		}
		
	}
	
}
