/*
 * Makes a task character repeatedly turn toward a random nearby node, play an animation, vanish
 * below the ground and reappear there. Setup hooks the park controller's task-finished event and
 * the walker's destination-reached callback, puts the walker into a long-term idle state and
 * starts TeleportCR. TeleportCR loops until the component is destroyed: it picks a destination,
 * rotates, animates, hides at y = -10 for teleportDuration, restores y = 0, faces the camera,
 * animates, then waits a random delay. OnTaskFinished unhooks everything and resets the height.
 */
using UnityEngine;
using System.Collections;
using Pathfinding;

/// <summary>
/// Do whatever tasks you need.  Based on the ddAnimation system.
/// </summary>

[AddComponentMenu("Scripts/Character Tasks/CharacterTask_TeleportAroundTown")]
public class CharacterTask_TeleportAroundTown:MonoBehaviour
{
	public bool debug = false;

	public float[] newPositionDistanceRange = new float[] { 3, 6 };

	public float[] doTeleportDelayRange = new float[] { 5, 8 };
	public float teleportDuration = 1;
	public ddAnimData preTeleportAnim;
	public ddAnimData postTeleportAnim;


	//################################################################################
	internal TaskData taskData;
	internal ddCharacter Char;
	internal ParkWalkerScript npcWalkScript;
	SerializableSortedStrings parameters;
	//################################################################################



	public virtual void Setup(TaskData task)
	{
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;
		
		taskData = task;
		parameters = task.prefabParameters;
		Char = task.ddChar;
		npcWalkScript = Char.npcWalkScript;
		Char.SetState(ddCharState.DoingTask);

		npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome);
		npcWalkScript.OnDestinationReachedOverrideBehavior += OnDestinationReachedOverrideBehavior;

		StartCoroutine(TeleportCR());
	}



	protected virtual void OnTaskFinished(TaskData task)
	{
		if (task == taskData)
		{
			Char.SetState(ddCharState.Idle);
			npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome);
			npcWalkScript.SetRunningEnabled(false);
			MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
			npcWalkScript.OnDestinationReachedOverrideBehavior -= OnDestinationReachedOverrideBehavior;
			Vector3 pos = npcWalkScript.transform.position;
			// Flattens the height so that a task ending mid-teleport, while the character is at y
			// = -10, does not leave them underground.
			pos.y = 0;
			npcWalkScript.transform.position = pos;
			Destroy(gameObject);
		}
	}

	IEnumerator TeleportCR()
	{
		while (true)
		{
			//get random position
			Vector3 dest = GetDestination();
			int failSafe = 5;
			// failSafe is decremented from 5 before the test, so up to four resamples are tried to
			// get a point at least the minimum range away. After that the last sample is used even
			// if it is closer.
			while (--failSafe > 0 && npcWalkScript.transform.Distance(dest) < newPositionDistanceRange[0])
			{
				dest = GetDestination();
			}

			//signal for them to start rotating
			Vector3 toDest = (dest - npcWalkScript.transform.position).normalized;
			npcWalkScript.AstarScript.SetTargetForward((dest - npcWalkScript.transform.position).normalized);
			npcWalkScript.AstarScript.rotationEnabled = true;

			//wait until they've almost rotated
			while (Vector3.Angle(npcWalkScript.transform.forward, toDest) > 5)
			{
				yield return new WaitForSeconds(0.1f);
			}

			yield return StartCoroutine(npcWalkScript.PlayAnimCR(preTeleportAnim));

			{
				//move far away
				Vector3 pos = dest;
				// The character is moved to the destination's x and z but 10 units below ground,
				// hidden for teleportDuration before rising to y = 0.
				pos.y = -10;
				npcWalkScript.transform.position = pos;
				yield return new WaitForSeconds(teleportDuration);

				//move back to original pos
				pos.y = 0;
				npcWalkScript.transform.position = pos;

				//look at camera
				this.InvokeGPC(0.05f, () => 
				{
					npcWalkScript.AstarScript.SetTargetForward((Camera.main.transform.position - npcWalkScript.transform.position).normalized);
					npcWalkScript.AstarScript.rotationEnabled = true;
				});
			}

			yield return StartCoroutine(npcWalkScript.PlayAnimCR(postTeleportAnim));

			//delay
			float delay = UnityEngine.Random.Range(doTeleportDelayRange[0], doTeleportDelayRange[1]);
			yield return new WaitForSeconds(delay);
		}
	}


	Vector3 GetDestination()
	{
		//get a point in a direction from their current location
		float dist = UnityEngine.Random.Range(newPositionDistanceRange[0], newPositionDistanceRange[1]);
		// A normalized unit-circle sample is a random direction, so the point lies on a ring at
		// the chosen distance before it is snapped to the nearest node. With the defaults that
		// ring is 3 to 6 units out.
		Vector2 pt = UnityEngine.Random.insideUnitCircle.normalized * dist;

		//find closest node from that destination
		Node n = npcWalkScript.AstarScript.GetClosestNode(Char.transform.position + new Vector3(pt.x, 0, pt.y));

		//return the node's position
		return n.position;
	}


	bool OnDestinationReachedOverrideBehavior()
	{
        return true;
	}

}
