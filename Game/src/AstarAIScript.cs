/*
 * Moves a CharacterController-driven character along a path from the A* Seeker and turns it to
 * face a requested direction once it stops. SetTargetDestination snaps the target to the nearest
 * walkable node and starts an asynchronous path request, and MyCompleteFunction stores the result
 * and restarts the waypoint index. Each Update follows the path or, when not moving, turns toward
 * targetForward, then samples speed every 0.25 s from the displacement since oldPos, and finally
 * runs UpdateStuck. The sampled speed, oldPos and currentWaypoint are shared by the path follower
 * and the stuck check, and teleports reset all three.
 */
using UnityEngine;
using System;
using Pathfinding;
using Pathfinding.RVO;

/// <summary>
/// Awake fetches both components with GetComponent, so this attribute guarantees they exist.
/// </summary>
[RequireComponent(typeof(Seeker),typeof(CharacterController))]
public class AstarAIScript : MonoBehaviour
{
    public bool debugThis = false;
	//The calculated path
	public Path path;
	
	public bool movementEnabled = true;
	
	//The AI's speed per second
	public float speed = 100;
	
	//The max distance from the AI to a waypoint for it to continue to the next waypoint
	public float nextWaypointDistance = 1;

    /// <summary>
    /// Fired once per arrival, because AtTargetNode latches true until SetTargetDestination clears
    /// it.
    /// </summary>
    public Action<AstarAIScript> OnReachedDestination; 

    public Node targetNode;
    public Transform CacheTransform;
	
	//used to smooth speed for animations
	public float currentSpeed;
	public float currentSpeedSmooth;
	internal float speedLastFrame;
    public bool AtTargetNode = false;
	
	internal Seeker seeker;
	internal CharacterController controller;

    public Vector3 targetForward;
    public bool facingTargetForward;

    /// <summary>
    /// True from StartPath until MyCompleteFunction runs, whether the request succeeded or failed.
    /// </summary>
    public bool waitingOnPathCompleteCallback = false;




    public float rotateSpeed = 5f;


	//enabled by default
	public bool rotationEnabled = true;





	public void Awake () { 
		seeker = GetComponent<Seeker>();
        controller = GetComponent<CharacterController>();		
		CacheTransform = base.transform;
		// Seeding oldPos here keeps the first speed sample from measuring the distance from the
		// world origin.
		oldPos = CacheTransform.position;
		debugThis = false;
		maxTimeStuck = maxTimeStuckDefault;
	}

    /// <summary>
    /// Clears the wait flag in every case, but only a successful path is stored and restarts the
    /// waypoint index at 0.
    /// </summary>
    public void MyCompleteFunction(Path p)
    {
        waitingOnPathCompleteCallback = false;
        if (!p.error)
        {
            path = p;
            currentWaypoint = 0;
        }
    }

	/// <summary>
	/// The path ends at the centre of the nearest walkable node rather than at Target itself. The
	/// returned Path is not computed yet; its waypoints arrive later through MyCompleteFunction.
	/// </summary>
	public Path SetTargetDestination(Vector3 Target) {
        AtTargetNode = false;

        targetNode = GetClosestNode(Target);

        path = seeker.GetNewPath(CacheTransform.position, (Vector3)targetNode.position);

        facingTargetForward = false;

        waitingOnPathCompleteCallback = true;
        seeker.StartPath(path, MyCompleteFunction);

        return path;
	}

    public void SetTargetForward(Vector3 Target)
    {
        targetForward = Target;
        targetForward.y = 0;
        // After flattening, a purely vertical input such as (0,5,0) normalizes to zero, which
        // UpdateRotateToFwd treats as already facing.
        targetForward.Normalize();

        facingTargetForward = false;

        if (debugThis)
        {
            Debug.Log(string.Format("{0}\t[AstarAIScript.SetTargetForward] {1}, targetForward = {2}", Time.realtimeSinceStartup, name, targetForward), this);
        }
    }

    /// <summary>
    /// Returns the nearest walkable node, or null after logging an error when none is found.
    /// </summary>
    public Node GetClosestNode(Vector3 pos)
    {
        NNConstraint constraint = new NNConstraint();

        constraint.constrainWalkability = true;
        if (AstarPath.active == null)
        {
            Debug.Log("astarpath error");
        }
        Node Target = (Node)AstarPath.active.GetNearest(pos, constraint, null); // NNInfo.node

        if (Target == null) { Debug.LogError("Target Node is null"); }

        return Target;
    }

    /// <summary>
    /// Same lookup as GetClosestNode, but it returns Vector3.zero as the fallback when there is no
    /// active graph or no node.
    /// </summary>
    public Vector3 GetClosestNodePos(Vector3 pos)
    {
        NNConstraint constraint = new NNConstraint();

        constraint.constrainWalkability = true;
        if (AstarPath.active == null)
        {
            Debug.LogWarning("astarpath ERROR !, AstarPath.active == null");
            return Vector3.zero;
        }
        Node Target = (Node)AstarPath.active.GetNearest(pos, constraint, null); // NNInfo.node

        if (Target == null) { Debug.LogError("Target Node is null"); return Vector3.zero; }

        return (Vector3)Target.position;
    }

	/// <summary>
	/// Returns true only when it moved the character this frame; false lets Update turn toward
	/// targetForward instead.
	/// </summary>
	private bool UpdateFollowPath () {
		if (!movementEnabled) {
			return false;
		}
		if (path == null || path.vectorPath == null) {
			//we have no path to follow yet, so don't do anything
			return false;
		}
		
		//Direction to the next waypoint
        if (currentWaypoint >= path.vectorPath.Length)
        {
            if (!AtTargetNode)
            {
                AtTargetNode = true;
                if (OnReachedDestination != null)
                {
                    OnReachedDestination(this);
                }
            }
            return false;
        }
		// Height is dropped so slopes do not tilt the character.
		Vector3 dir = (path.vectorPath[currentWaypoint]-CacheTransform.position);
		dir.y = 0;
		dir.Normalize();

        UpdateRotateToFwd(dir);

        // Movement follows the current facing rather than dir, so the character arcs while
        // turning; a downward push of 10% of speed keeps it on the ground.
        Vector3 vel = CacheTransform.forward * speed * Time.deltaTime;
        vel.y = -speed * Time.deltaTime * 0.1f;

        controller.Move(vel);

        // oldPos only changes at each 0.25 s speed sample, so this is the distance since the last
        // sample, not the last frame.
        float DistanceTraveledSinceLastFrame = Vector3.Distance(CacheTransform.position, oldPos);
        
        if (DistanceTraveledSinceLastFrame > nextWaypointDistance)
        {
        }
        else
        {
            // The skip radius is the larger of that distance and nextWaypointDistance; with
            // nextWaypointDistance 1 and 2.4 units moved, every waypoint closer than 2.4 is
            // passed.
            DistanceTraveledSinceLastFrame = nextWaypointDistance;
        }

        if (currentSpeed == 0 && currentSpeedSmooth == 0)
        {
            // After a start or a teleport both speeds are zero; seeding them with speed stops
            // UpdateStuck from counting the character as stalled right away.
            currentSpeed = currentSpeedSmooth = speed;
        }

        // Several waypoints can be passed in one frame; the length check keeps the index from
        // going past the end.
        while (currentWaypoint < path.vectorPath.Length && Vector3.Distance(CacheTransform.position, path.vectorPath[currentWaypoint]) < DistanceTraveledSinceLastFrame)
        {
            currentWaypoint++;
        }
		
		return true;
	}

    /// <summary>
    /// Turns at most rotateSpeed degrees per second, converted to radians for RotateTowards; at the
    /// default 5, a 90° turn takes 18 s. Within 5° counts as facing.
    /// </summary>
    void UpdateRotateToFwd(Vector3 dir)
    {
        // A zero direction counts as facing before rotationEnabled is checked.
        if (dir == Vector3.zero)
        {
            facingTargetForward = true;
            return;
        }
        if (!rotationEnabled)
        {
            return;
        }

        dir.y = 0;
        float angle = Vector3.Angle(CacheTransform.forward, dir);
        if (angle >= 5f)
        {
            // Rotate towards
            facingTargetForward = false;
            CacheTransform.forward = Vector3.RotateTowards(CacheTransform.forward, dir, Mathf.Deg2Rad * rotateSpeed * Time.deltaTime, 0f);
        }
        else
        {
            facingTargetForward = true;
        }
    }
	
	internal Vector3 oldPos;
    float timeStuck = 0f;
	
	/// <summary>
	/// Interval in seconds between speed samples in Update.
	/// </summary>
	const float speedUpdateFrequency = 0.25f;
	float lastSpeedUpdate;
	
    internal int currentWaypoint;
	
	internal float maxTimeStuck;
	public const float maxTimeStuckDefault = 5f;
	public bool allowUpdateStuck = true;
	
	/// <summary>
	/// With movement enabled and a target node, stuck means farther than 1.5 × nextWaypointDistance
	/// from the target with a smoothed speed of at most 0.1. Otherwise it means touching something
	/// on the sides.
	/// </summary>
	void UpdateStuck () {

        if (!allowUpdateStuck)
        {
            return;
        }

        bool IsStuck = (controller.collisionFlags & CollisionFlags.Sides) != 0;

        bool Stuck = IsStuck;
        if (movementEnabled && targetNode != null)
        {
            bool far = Vector3.Distance((Vector3)targetNode.position, CacheTransform.position) > nextWaypointDistance * 1.5f;
            if (far && (currentSpeedSmooth <= 0.1f))
            {
                Stuck = true;
            }
            else
            {
                Stuck = false;
            }
        }
        

        if (Stuck)
        {
            timeStuck += Time.deltaTime;
            // After more than maxTimeStuck seconds (5 by default) of continuous stalling, the
            // character is teleported.
            if (timeStuck > maxTimeStuck)
            {
                timeStuck = 0;
                
                // get next waypoint instead
                if (path != null && path.vectorPath != null && currentWaypoint < path.vectorPath.Length)
                {
                    // Zeroing the speeds lets UpdateFollowPath reseed them, and resetting oldPos
                    // keeps the jump out of the next speed sample.
                    CacheTransform.position = path.vectorPath[currentWaypoint];
                    currentSpeed = currentSpeedSmooth = 0;
                    oldPos = CacheTransform.position;
                }
                else
                {

                    // can't get path? reset position to node
                    Vector2 RandomCirclePos = UnityEngine.Random.insideUnitCircle;
                    Node RandomTarget = null;
                    if (targetNode != null && timeStuck < 15)
                    {
                        RandomTarget = targetNode;
                    }
                    else
                    {
                        // Picks the node nearest a random point up to 6 local units around the
                        // character; TransformPoint also applies its scale.
                        RandomTarget = GetClosestNode(CacheTransform.TransformPoint((new Vector3(RandomCirclePos.x, 0f, RandomCirclePos.y) * 3f) * 2f));
                    }


                    // Only teleports when the chosen node is at least 3 units away; otherwise the
                    // stuck timer starts counting again from zero.
                    if (Vector3.Distance((Vector3)RandomTarget.position, CacheTransform.position) >= 3f)
                    {
                        timeStuck = 0;
                        CacheTransform.position = (Vector3)RandomTarget.position;
                        currentSpeed = currentSpeedSmooth = 0;
                        oldPos = CacheTransform.position;
                    }
                }
            }
        }
        else
        {
            // Any frame that is not stuck restarts the count.
            timeStuck = 0;
        }
    }
	
	public void Update () {
		// Captured before movement so it holds the previous frame's sampled speed.
		speedLastFrame = currentSpeed;

        if (!UpdateFollowPath()) {
            UpdateRotateToFwd(targetForward);
		}
		// Calculate speed
		if(Time.time >= lastSpeedUpdate + speedUpdateFrequency)
		{
			// Actual elapsed time, at least 0.25 s. Moving 1 unit over 0.25 s gives currentSpeed
			// 4, and a smoothed speed of 0 becomes 2 after the half-way Lerp.
			float delta = Time.time - lastSpeedUpdate;
			if (movementEnabled)
			{
				float distance = 0;
				if (CacheTransform.position != oldPos)
				{
					var diff = CacheTransform.position - oldPos;
					distance = diff.magnitude;
				}
				currentSpeed = distance / delta;
				currentSpeedSmooth = Mathf.Lerp(currentSpeedSmooth, currentSpeed, 1f / 2f);
			}
			else
			{
				currentSpeed = currentSpeedSmooth = 0;
			}
			// oldPos advances only here and on teleports, which the waypoint skip radius relies
			// on.
			oldPos = CacheTransform.position;
			lastSpeedUpdate = Time.time;
		}
		// Runs after sampling so the stuck test sees the fresh smoothed speed.
		UpdateStuck();
	}
}
