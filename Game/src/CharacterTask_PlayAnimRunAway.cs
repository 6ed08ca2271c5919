/*
 * Makes a task character repeatedly play an initial animation and then run to a random nearby
 * pathfinding node. Setup takes the character from the task data, hooks the walker's
 * destination-reached callback and the park controller's task-finished event, attaches an optional
 * prop and effect, and starts TaskCR. TaskCR plays the animation, enables running, picks a target
 * with SetDestination and polls the reachedDestination flag that the callback sets. It then sets
 * another target at walking pace and waits a delay before repeating. OnTaskFinished removes the
 * hooks and destroys the spawned objects and this component.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Do whatever tasks you need.  Based on the ddAnimation system.
/// </summary>

[AddComponentMenu("Scripts/Character Tasks/CharacterTask_PlayAnimRunAway")]
public class CharacterTask_PlayAnimRunAway:MonoBehaviour
{

	public ddAnimData initialAnim;
	public float rotateOnYAxisAfterInitialAnim = 0;

	/// <summary>
	/// Two entries give a random delay between them and one entry gives a fixed delay; any other
	/// length means no delay. With {8,12} the character waits 8 to 12 seconds before the initial
	/// animation plays again.
	/// </summary>
	public float[] replayInitialAnimDelay = new float[] { 8, 12 };
	/// <summary>
	/// The first entry is the minimum spacing from the previous target and, when there is a second
	/// entry, the lower bound of the random run distance ahead of the character. With no entries
	/// both values default to 3.
	/// </summary>
	public float[] newPositionDistanceRange = new float[] {6,30};

	public ddCharAnimVariationData[] animationVariationsWhenRunning;

	public GameObject propPrefab;
	public Vector3 propLocalScale = Vector3.one;
	public Vector3 propLocalPosition = Vector3.zero;
	public Vector3 propLocalEuler = Vector3.zero;
	GameObject prop;

	public GameObject effectPrefab;
	public Vector3 effectLocalScale = Vector3.one;
	public Vector3 effectLocalPosition = Vector3.zero;
	public Vector3 effectLocalEuler = Vector3.zero;
	GameObject effect;


	//################################################################################
	internal TaskData taskData;
	internal ddCharacter Char;
	internal ParkWalkerScript npcWalkScript;
	SerializableSortedStrings parameters;
	Vector3 target;
	Vector3 oldTarget;

	bool reachedDestination = false;
	bool stopAndDestroyTask = false;
	//################################################################################



	public virtual void Setup(TaskData task)
	{
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;
		
		this.taskData = task;
		parameters = task.prefabParameters;
		Char = task.ddChar;
		Char.SetState(ddCharState.DoingTask);
		npcWalkScript = Char.npcWalkScript;
		npcWalkScript.OnDestinationReachedOverrideBehavior += OnDestinationReachedOverrideBehavior;
		oldTarget = npcWalkScript.transform.position;

		//attach a prop to their hand
		if (propPrefab)
		{
			Transform propNode = Char.FindRecursive("PROP_NODE");
			if (propNode)
			{
				prop = Instantiate(propPrefab) as GameObject;
				prop.transform.ParentTo(propNode);
				prop.transform.localScale = propLocalScale;
				prop.transform.localPosition = propLocalPosition;
				prop.transform.localEulerAngles = propLocalEuler;
			}
			else
			{
				Debug.LogError("Missing PROP_NODE on " + Char.name, Char);
			}
		}

		if (effectPrefab != null)
		{
			effect = Instantiate(effectPrefab) as GameObject;
			effect.transform.ParentTo(Char.transform);
			effect.transform.localScale = effectLocalScale;
			effect.transform.localPosition = effectLocalPosition;
			effect.transform.localEulerAngles = effectLocalEuler;
		}

		SetDestination();

		StartCoroutine(TaskCR());

	}

	protected virtual void OnTaskFinished(TaskData task)
	{
		// The event is raised for every task, so only the task this component was set up with is
		// handled. Unsubscribing both handlers keeps the destroyed component from being called
		// again.
		if (task == taskData)
		{
			Char.SetState(ddCharState.Idle);
			npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome);
			npcWalkScript.SetRunningEnabled(false);
			MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
			npcWalkScript.OnDestinationReachedOverrideBehavior -= OnDestinationReachedOverrideBehavior;
			if (prop)
			{
				Destroy(prop);
			}
			if (effect)
			{
				Destroy(effect);
			}
			Destroy(gameObject);
		}
	}



	//################################################################################
	//################################################################################
	//################################################################################
	void SetDestination()
	{
		reachedDestination = false;

		//get a point in a direction from their current location
		float minDist = 3;
		float dist = 3;
		if (newPositionDistanceRange.Length > 0)
		{
			minDist = newPositionDistanceRange[0];
			if (newPositionDistanceRange.Length > 1)
			{
				dist = UnityEngine.Random.Range(newPositionDistanceRange[0], newPositionDistanceRange[1]);
			}
			else
			{
				dist = newPositionDistanceRange[0];
			}
		}
		
		int triesLeft = 3;
		Pathfinding.Node n = null;
		// triesLeft starts at 3 and is decremented before the test, so at most two samples are
		// taken: with triesLeft 2 straight ahead, then with triesLeft 1 six units to the left.
		// Sampling stops early once a node lies at least minDist from oldTarget.
		while (--triesLeft > 0 && (n == null || Vector3.Distance(n.position, oldTarget) < minDist))
		{

			float xRight = 0;
			if (triesLeft == 1)
				xRight = -6;
			else if (triesLeft == 0)
				xRight = 6;
			
			//pick a destination within the park
			Vector3 pos = npcWalkScript.transform.TransformPoint(xRight, 0, dist);

			//find closest node from that destination
			n = npcWalkScript.AstarScript.GetClosestNode(pos);
		}
		
		// oldTarget keeps the previous target so that the next call can keep its new point away
		// from it.
		oldTarget = target;
		target = n.position;

		//start walking
		npcWalkScript.SetState(ParkWalkerScript.WalkerState.GoToBuilding, new SerializableSortedStrings("Destination", target.Serialize()), animationVariationsWhenRunning);
	}



	bool OnDestinationReachedOverrideBehavior()
	{
		// Only sets the flag that TaskCR polls; the true result is handed back to the walker.
		reachedDestination = true;
        return true;
	}


	IEnumerator TaskCR()
	{
		while (true)
		{
			//play first anim (pleading, worried, excited)
			yield return StartCoroutine(npcWalkScript.PlayAnimCR(initialAnim));
			
			//only rotate if set
			if (rotateOnYAxisAfterInitialAnim != 0)
			{
				npcWalkScript.transform.Rotate(0, rotateOnYAxisAfterInitialAnim, 0);
			}
			//speed up new movement
			npcWalkScript.SetRunningEnabled(true);
			SetDestination();
			npcWalkScript.didIdleToMovementProcedure = true;
			npcWalkScript.AstarScript.movementEnabled = true;

			//wait to arrive
			while (!reachedDestination)
			{
				yield return 0;
			}

			//reset back to walking
			npcWalkScript.SetRunningEnabled(false);
			// SetDestination clears reachedDestination again and sets a new target at normal pace,
			// so the character keeps walking during the delay.
			SetDestination();


			//delay before playing first anim
			float timer = 0;
			if (replayInitialAnimDelay.Length == 1)
			{
				timer = replayInitialAnimDelay[0];
			}
			else if (replayInitialAnimDelay.Length == 2)
			{
				timer = UnityEngine.Random.Range(replayInitialAnimDelay[0], replayInitialAnimDelay[1]);
			}
			// Counts down by frame time, so a delay of 0 or less goes straight on to the next
			// loop.
			while ((timer -= Time.deltaTime) > 0)
			{
				yield return 0;
			}

			//do it all over again
			yield return 0;
		}
	}


}
