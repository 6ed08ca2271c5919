using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Do whatever tasks you need.  Based on the ddAnimation system.
/// </summary>

[AddComponentMenu("Scripts/Character Tasks/CharacterTask_WalkSomewhereThenTaskLoop")]
public class CharacterTask_WalkSomewhereThenTaskLoop:MonoBehaviour
{
	public bool debug = false;
	public bool runningEnabled = false;

	public float propCreateDelay = 0;
	public GameObject propPrefab;
	public Vector3 propLocalPosition = Vector3.zero;
	public Vector3 propLocalEuler = Vector3.zero;
	public Vector3 propLocalScale = Vector3.one;
	GameObject prop;

	public TaskEmoteSelectionType emoteSelectionType;
	public ddAnimData onArrivedData;
	public ddAnimData loopData;
	public ddAnimData[] emoteData;

	public float effectCreateDelay = 0;
	public GameObject effectPrefab;
	public Vector3 effectLocalPosition = Vector3.zero;
	public Vector3 effectLocalEuler = Vector3.zero;
	public Vector3 effectLocalScale = Vector3.one;
	GameObject effect;




	//################################################################################
	internal ddAnimData currentAnimData;
	internal TaskData taskData;
	internal ddCharacter Char;
	internal ParkWalkerScript npcWalkScript;
	SerializableSortedStrings parameters;
	Decoration destinationDec;
	Transform destinationTrans;
	bool movingToDestination = false;
	int emoteDataIdx = 0;
	bool doSmokeVanishFxIfNeeded = true;
	//################################################################################



	public virtual void Setup(TaskData task)
	{
		//check for delete
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;
		// Collection tears the task down unconditionally, while a finish event only does so in the
		// cases checked in OnTaskFinished.
		MainControlScript.parkSceneController.OnTaskCollectedCallback += OnTaskCollected;
		
		this.taskData = task;
		parameters = task.prefabParameters;
		Char = task.ddChar;
		Char.SetState(ddCharState.DoingTask);
		npcWalkScript = Char.npcWalkScript;
		npcWalkScript.OnDestinationReachedOverrideBehavior += OnDestinationReachedOverrideBehavior;
		npcWalkScript.SetRunningEnabled(this.runningEnabled);

		//make sure they clear it out of the path if blocked 
		npcWalkScript.AstarScript.maxTimeStuck = 0.5f;
		npcWalkScript.AstarScript.allowUpdateStuck = true;

		movingToDestination = true;
		// Both parameters must be present; the indexer is used without a check.
		string destinationID = parameters["Destination"];
		string attachPoint = parameters["Attach Point"];
		Decoration fallbackDestination = null;
		
		// Concessions still under construction are excluded; decorations with no ConcessionScript
		// always qualify.
		List<Decoration> decs = MainControlScript.Instance.decorations
			.Select(decor => new { decor, cd = decor.sceneObject ? decor.sceneObject.GetComponent<ConcessionScript>() : null })
			.Where(a => a.decor.toolId == destinationID && (a.cd == null || !a.cd.concessionData.underConstruction))
			.Select(a => a.decor)
			.ToList();

		// randomize list
		for (int i = decs.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			Decoration tmp = decs[i];
			decs[i] = decs[j];
			decs[j] = tmp;
		}

		foreach (var dec in decs)
		{
			if (dec == null || dec.sceneObject == null)
				continue;
			
			// The last decoration with a scene object is remembered even if it has no free attach
			// point, so the task can still go there.
			fallbackDestination = dec;
			
			//look for a destination in the scene
			var potentialDestinations = dec.sceneObject.GetComponentsInChildren<Transform>(true)
				.Where(child => child.name == "TaskLocation-" + attachPoint && child.childCount == 0)
				.ToList();

			//destination found, get it's location
			if (potentialDestinations != null && potentialDestinations.Count > 0)
			{
				destinationDec = dec;
				destinationTrans = potentialDestinations[UnityEngine.Random.Range(0, potentialDestinations.Count)];
				// The shared overflow point is never marked, so any number of tasks can use it.
				if (destinationTrans.name != "TaskLocation-AttachPointsFull")
				{
					destinationTrans.name = "*" + destinationTrans.name;	//add a * to let us know if this loc is already occupied by another task
																			//I can't add a child to it, because we're looping though a list of childrenComponents above, which might get stale if I modify it's children
				}

				//just in case they're blocked in the interim, we need to wait so they don't stay at their current position forever
				StartCoroutine(TimeOutCheckForDestinationReached());

				break;
			}
		}
		
		//no destinations
		if (destinationDec == null && fallbackDestination == null)
		{
			Debug.LogError(string.Format("Could not find a valid location for {0} task. parameters =\n{1}\ndata\n{2}", Char.name, parameters, taskData.data), Char);
			//turn off task
			Destroy();
			return;
		}

		//give destination a location
		if (destinationDec == null)
		{
			destinationDec = fallbackDestination;
			
			// scene defaults to having an AttachPointsFull transform which is a child of the scene object
			destinationTrans = fallbackDestination.sceneObject.FindRecursive("TaskLocation-AttachPointsFull");
			
			//something went wrong, still couldn't find the AttachPointsFull attachment dec, so we'll make it up
			if (destinationTrans == null)
			{
				// A disabled placeholder at the decoration's origin. OnTaskFinished treats an
				// inactive or overflow point as the case that needs teardown.
				destinationTrans = new GameObject("TaskLocation-AttachPointsFull").transform;
				destinationTrans.parent = destinationDec.sceneObject.transform;
				destinationTrans.localPosition = Vector3.zero;
				destinationTrans.SetActive(false);
			}
		}

		taskData.attachedToDecoration = destinationDec;
		npcWalkScript.SetState(ParkWalkerScript.WalkerState.GoToBuilding, new SerializableSortedStrings("Destination", destinationTrans.position.Serialize()));


		//while loading, skip the walk and arrive right away
		if (LoadingScreenScript.m != null || (Time.realtimeSinceStartup - LoadingScreenScript.timeAtLoadingScreenHidden) < 3.0f)
		{
			doSmokeVanishFxIfNeeded = false;
			OnDestinationReachedOverrideBehavior();
		}
	}



	protected virtual void OnTaskFinished(TaskData task)
	{
		if (task == taskData)
		{
			//dec destroyed while npc still walking to destination
			if (!destinationTrans || 
				!destinationTrans.gameObject.activeSelf ||
				!Char.modelActive ||
				destinationTrans.name.Contains("AttachPointsFull"))
			{
				Destroy();
			}
		}
	}


	protected virtual void OnTaskCollected(TaskData task)
	{
		if (task == taskData)
		{
			Destroy();
		}
	}

	/// <summary>
	/// Also runs from Setup before a destination exists, so anything here that uses
	/// destinationTrans must check it first.
	/// </summary>
	void Destroy()
	{
		//this is all or nothing, you can't practially continue with a partial destroy
		MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
		MainControlScript.parkSceneController.OnTaskCollectedCallback -= OnTaskCollected;

		//remove the occupied marker from the attach point
		if (destinationTrans)
		{
			destinationTrans.name = destinationTrans.name.Replace("*", string.Empty);
		}

		// Unparent first so the snap below uses world space and the character doesn't go with the
		// decoration if it is destroyed.
		Char.transform.parent = null;

		//put Char back on a node, because they should always be on a walker node
		Pathfinding.Node n = npcWalkScript.AstarScript.GetClosestNode(Char.transform.position);
		Char.transform.position = n.position;

		//turn off task
		Char.SetModelActive(true);
		Char.SetState(ddCharState.Idle);
		npcWalkScript.OnDestinationReachedOverrideBehavior -= OnDestinationReachedOverrideBehavior;
		npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome);
		npcWalkScript.SetRunningEnabled(false);

		//return to normal maxTimeStuck
		npcWalkScript.AstarScript.maxTimeStuck = 5f;
		npcWalkScript.AstarScript.allowUpdateStuck = true;

		//turn off Prop
		if (prop)
		{
			Destroy(prop);
		}
		//turn off Effect
		if (effect)
		{
			Destroy(effect);
		}

		Destroy(gameObject);

	}



	//################################################################################
	//################################################################################
	//################################################################################
	bool OnDestinationReachedOverrideBehavior()
	{
		//prevent multiple calls
		if (!movingToDestination)
		{
			return true;
		}

		movingToDestination = false;
		StartCoroutine(OnDestinationReachedCR());
		return true;
	}

	IEnumerator OnDestinationReachedCR()
	{
		Transform propNode = Char.FindRecursive("PROP_NODE");
		float distToDest = destinationTrans.Distance(npcWalkScript.transform.position);
		float retryTimer = 1.0f;

		AstarAIScript ai = npcWalkScript.AstarScript;

		//teleport into location if too far away
		Pathfinding.Node closestNodeToDestination = npcWalkScript.AstarScript.GetClosestNode(destinationTrans.position);
		float closestNodeDistToAttachPoint = destinationTrans.Distance((Vector3)closestNodeToDestination.position);

		if (LoadingScreenScript.m == null)
		{
			float maxDistToTeleportIntoAttachPoint = 6;
			Vector3 pos = new Vector3();
			
			//remember their speed so it can be restored after teleporting
			float oldSpeed = npcWalkScript.AstarScript.currentSpeedSmooth;
			
			// Teleport with smoke when the character isn't on the node nearest the attach point,
			// or that node is over 6 units from the point.
			if (npcWalkScript.currentNode.position != closestNodeToDestination.position ||
			    closestNodeDistToAttachPoint > maxDistToTeleportIntoAttachPoint)
			{
				//poof
				GameObject smoke = Res.Load("Character Vanish with Smoke", string.Empty) as GameObject;
				smoke.transform.position = npcWalkScript.transform.position;
				
				//go idle
				npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome);
				npcWalkScript.AstarScript.currentSpeedSmooth = ai.speed = 0;
				yield return new WaitForSeconds(1);
				
				//teleport
				pos = destinationTrans.position;
				// If the nearest node is within 6 units, land on the node and let the slide below
				// cover the rest; otherwise land straight on the attach point.
				if (closestNodeDistToAttachPoint < maxDistToTeleportIntoAttachPoint)
				{
					pos = closestNodeToDestination.position;
				}

				GameObject smoke2 = Res.Load("Character Vanish with Smoke", string.Empty) as GameObject;
				smoke2.transform.position = pos;
				
				yield return new WaitForSeconds(0.5f);
				
				npcWalkScript.transform.position = pos;
				
				yield return new WaitForSeconds(0.5f);
				npcWalkScript.SetState(ParkWalkerScript.WalkerState.GoToBuilding);
				npcWalkScript.AstarScript.currentSpeedSmooth = ai.speed = oldSpeed;
			}

			distToDest = destinationTrans.Distance(npcWalkScript.transform.position);
			if (distToDest > 0.1f)
			{
				//slide them the rest of the way into the attach point
				float timeToGetToDest = distToDest / npcWalkScript.runSpeed;
				Vector3 startPos = npcWalkScript.transform.position;
				float timer = 0;
				while ((timer += Time.deltaTime) < timeToGetToDest)
				{
					// Stuck detection is disabled while sliding, because the walker isn't moving
					// by its own pathing.
					npcWalkScript.AstarScript.allowUpdateStuck = false;
					Vector3 fwd = npcWalkScript.transform.forward;
					Vector3 targetPos = destinationTrans.position;
					Vector3 targFwd = (targetPos - npcWalkScript.transform.position).normalized;
					targFwd.y = 0;
					npcWalkScript.transform.forward = targFwd;
					npcWalkScript.transform.position = Vector3.Lerp(startPos, targetPos, Mathf.Clamp01(timer / timeToGetToDest));
					
					yield return 0;
				}
			}
		}

		//move to location
		if (destinationTrans && destinationTrans.childCount == 0 && !destinationTrans.name.Contains("AttachPointsFull"))
		{
			//remove the occupied marker from the attach point
			destinationTrans.name = destinationTrans.name.Replace("*", string.Empty);

			StartCoroutine(TaskLoopCR());

			//turn on props and attach them
			if (propPrefab && propNode)
			{
				this.InvokeGPC(propCreateDelay, () =>
				{
					prop = Instantiate(propPrefab) as GameObject;
					prop.transform.ParentTo(propNode);
					prop.transform.localScale = propLocalScale;
					prop.transform.localPosition = propLocalPosition;
					prop.transform.localEulerAngles = propLocalEuler;
				});
			}
		}
		else
		{
			//for places the character walks out of to arrive at a place, instead they will smoke
			if (doSmokeVanishFxIfNeeded)
			{
				//poof smoke
				GameObject smoke = Res.Load("Character Vanish with Smoke", string.Empty) as GameObject;
				smoke.transform.position = Char.transform.position;

				//go idle
				npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome);
				npcWalkScript.AstarScript.currentSpeedSmooth = ai.speed = 0;
				yield return new WaitForSeconds(1);
			}

			// A still-running task hides the character inside the decoration. A cancelled one is
			// cleaned up instead of seating them.
			if (taskData.inProgress)
			{
				//turn off NPC
				Char.SetModelActive(false);
			}
			//task has been cancelled during travel, and location task has been cleared out.  We need to remove task
			else
			{
				Destroy();
				yield break;
			}
		}

		// Parenting to the attach point makes the character follow the decoration while the task
		// loops.
		npcWalkScript.transform.parent = destinationTrans;
		npcWalkScript.transform.localPosition = Vector3.zero;
		npcWalkScript.transform.localRotation = Quaternion.identity;

		//stop'em from moving and rotating
		npcWalkScript.AstarScript.movementEnabled = false;
		npcWalkScript.AstarScript.rotationEnabled = false;

		//attach an effect
		if (effectPrefab != null)
		{
			this.InvokeGPC(effectCreateDelay, () =>
			{
				effect = Instantiate(effectPrefab) as GameObject;
				effect.transform.ParentTo(destinationTrans);
				effect.transform.localScale = effectLocalScale;
				effect.transform.localPosition = effectLocalPosition;
				effect.transform.localEulerAngles = effectLocalEuler;
				
				//restore parent if the destinationTrans is disabled, preventing the fx from working
				//NOTE:  I'm not sure if this will work for multiple events, since destinationTrans might be left disabled!  Caution!
				if (!destinationTrans.gameObject.activeSelf)
				{
					effect.transform.parent = destinationTrans.parent;
				}
			});
		}

		if (!propNode)
		{
			Debug.LogError("missing PROP_NODE on " + Char.name, Char);
		}
		
	}

	IEnumerator TaskLoopCR()
	{
		//go do their job
		yield return GameUtil.surrogateMono.StartCoroutine(npcWalkScript.PlayAnimCR(onArrivedData));

		while (true)
		{
			//play 'main' loop anim
			yield return GameUtil.surrogateMono.StartCoroutine(npcWalkScript.PlayAnimCR(loopData));

			//play an emote
			if (emoteData.Length > 0)
			{

				ddAnimData emoteToDo = null;
				switch (emoteSelectionType)
				{
					case TaskEmoteSelectionType.random:
						emoteToDo = emoteData[UnityEngine.Random.Range(0, emoteData.Length)];
					break;
					
					case TaskEmoteSelectionType.cycle:
						//reset
						if (emoteDataIdx >= emoteData.Length)
						{
							// The wrap check comes before indexing, so the array can shrink
							// between loops without going out of range.
							emoteDataIdx = 0;
						}
						emoteToDo = emoteData[emoteDataIdx];
						
						//increment
						emoteDataIdx++;

					break;
				}
				yield return GameUtil.surrogateMono.StartCoroutine(npcWalkScript.PlayAnimCR(emoteToDo));
			}

			yield return 0;
		}
	}

	IEnumerator TimeOutCheckForDestinationReached()
	{
		//I need to check if the NPC gets stuck in their path, and if so, send them a message to complete their task
		//doing this in ReachedDestination() doesn't work.  I also need this to be variable incase a player hasn't yet programmed an area to walk to for NPCs
		float maxIdleTime = 7;
		float idleTimer = 0;
		while (movingToDestination)
		{
			if (Char.model.SpeedNormalized < 0.05f)
			{
				if ((idleTimer += Time.deltaTime) > maxIdleTime)
				{
					Debug.LogError(string.Format(Time.realtimeSinceStartup + "\tCharacter {0} has timed out on reaching destination for task\n{1}", Char.name, taskData.data), Char);
					OnDestinationReachedOverrideBehavior();
					break;
				}
			}
			else
			{
				idleTimer = 0;
			}

			yield return null;
		}
	}
}
