/*
 * Runs a vehicle-style task on a character: a mount animation, repeated trips to random path nodes
 * with idle pauses between them, then a dismount animation and cleanup. Setup hooks the walker's
 * destination-reached override, schedules up to three delayed spawns (two props on named bones and
 * an effect on the root) and starts TaskCR. The override only sets reachedDestination, and
 * OnTaskFinished only sets stopAndDestroyTask. TaskCR polls both flags every frame, so teardown
 * runs from TaskCR after getOffPropAnim has played.
 */
using UnityEngine;
using System.Collections;
using Pathfinding;

public class CharacterTask_MoveAroundTownOnVehicle : MonoBehaviour {

	public bool debug;
	public bool runningEnabled;
	[Range(3f, 80f)]
	public float[] newPositionDistanceRange = new float[] { 6f, 30f };

	[Range(0, 60f)]
	public float[] newPositionDelay = new float[] { 3f, 6f };
	
	public Vector3 propLocalPosition = Vector3.zero;
	public Vector3 propLocalEuler = Vector3.zero;
	public Vector3 propLocalScale = Vector3.one;
	public Vector3 prop2LocalPosition = Vector3.zero;
	public Vector3 prop2LocalEuler = Vector3.zero;
	public Vector3 prop2LocalScale = Vector3.one;
	public Vector3 effectLocalPosition = Vector3.zero;
	public Vector3 effectLocalEuler = Vector3.zero;
	public Vector3 effectLocalScale = Vector3.one;
	
	
	public ddAnimData getOnPropAnim;
	public ddAnimData stayOnPropAnim;
	public ddAnimData getOffPropAnim;
	public float propCreateDelay;
	public GameObject propPrefab;
	public float prop2CreateDelay;
	public GameObject prop2Prefab;
	public float effectCreateDelay;
	public GameObject effectPrefab;
	
	internal TaskData taskData;
	internal ddCharacter Char;
	internal ParkWalkerScript npcWalkScript;
	
	
	private SerializableSortedStrings parameters;
	private GameObject prop;
	private GameObject prop2;
	private GameObject effect;
	private Vector3 target;
	private Vector3 oldTarget;
	/// <summary>
	/// Set by the walker's override on arrival, and cleared by SetDestination at the start of each
	/// trip.
	/// </summary>
	private bool reachedDestination;
	/// <summary>
	/// Set by OnTaskFinished; it makes TaskCR leave its waits and its loop, play the dismount and
	/// tear down.
	/// </summary>
	private bool stopAndDestroyTask;

	

	public virtual void Setup(TaskData task) {
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;		

		taskData = task;
		parameters = task.prefabParameters;

		Char = task.ddChar;
		Char.SetState(ddCharState.DoingTask);
		
		npcWalkScript = Char.npcWalkScript;
		npcWalkScript.OnDestinationReachedOverrideBehavior += OnDestinationReachedOverrideBehavior;
	
	
		npcWalkScript.SetRunningEnabled(runningEnabled);
		oldTarget = npcWalkScript.transform.position;
		
		SpawnPropsAndFx();
	
		StartCoroutine(TaskCR());
	}
	
	private void SpawnPropsAndFx() {
		if(propPrefab) {
			// Each spawn is delayed by its own create delay, so prop, prop2 and effect may still
			// be null when the first trip starts.
			this.InvokeOBMELIA(propCreateDelay, ()=>{
				Transform propNode = Char.FindRecursive("PROP_NODE");
				if(propNode) {
					prop = Instantiate(propPrefab) as GameObject;
					prop.transform.ParentTo(propNode);
					prop.transform.localScale = propLocalScale;
					prop.transform.localPosition = propLocalPosition;
					prop.transform.localEulerAngles = propLocalEuler;
				} else {
					Debug.LogError("Missing PROP_NODE on " + Char.name, Char);
				}
			});
		}
		if(prop2Prefab) {
			this.InvokeOBMELIA(prop2CreateDelay, ()=>{
				Transform propNode2 = Char.FindRecursive("PROP_NODE2");
				if(propNode2) {
					prop2 = Instantiate(prop2Prefab) as GameObject;
					prop2.transform.ParentTo(propNode2);
					prop2.transform.localScale = prop2LocalScale;
					prop2.transform.localPosition = prop2LocalPosition;
					prop2.transform.localEulerAngles = prop2LocalEuler;
				} else {
					Debug.LogError("Missing PROP_NODE2 on " + Char.name, Char);
				}
			});
		}
		if(effectPrefab != null) {
			this.InvokeOBMELIA(effectCreateDelay, ()=>{
				effect = Instantiate(effectPrefab) as GameObject;
				effect.transform.ParentTo(Char.transform);
				effect.transform.localScale = effectLocalScale;
				effect.transform.localPosition = effectLocalPosition;
				effect.transform.localEulerAngles = effectLocalEuler;
			});
		}
	}
	

	protected virtual void OnTaskFinished(TaskData task) {
		if(task == taskData) {
			MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
			npcWalkScript.OnDestinationReachedOverrideBehavior -= OnDestinationReachedOverrideBehavior;
			
			stopAndDestroyTask = true;
			
		}
	}
	/// <summary>
	/// This is a parameterless overload. The Destroy(prop), Destroy(prop2), Destroy(effect) and
	/// Destroy(gameObject) calls inside it take an argument, so they resolve to Unity's
	/// Object.Destroy and not back to this method.
	/// </summary>
	private void Destroy() {
		Char.SetState(ddCharState.Idle);
		// Hands the walker back in IdleNotHome with Animation Control Enabled set to true, the
		// opposite of the false value sent with each trip.
		npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome,
		 	new SerializableSortedStrings(
				new [] {
					"Animation Control Enabled",
					true.ToString()
				}
			)
		);
		npcWalkScript.SetRunningEnabled(false);		
		if(prop) {
			Destroy(prop);
		}
		if(prop2) {
			Destroy(prop2);
		}
		if(effect) {
			Destroy(effect);
		}
		Destroy(gameObject);
	}
	
	IEnumerator TaskCR() {
		yield return StartCoroutine(
			npcWalkScript.PlayAnimCR(getOnPropAnim)
		);
		npcWalkScript.TryPlayAnimData(stayOnPropAnim);
		
		while(!stopAndDestroyTask) {
			SetDestination();
			
			while(!reachedDestination) {
				if(stopAndDestroyTask) {
					break;
				}
				yield return 0;
			}
			if(stopAndDestroyTask) {
				break;
			}
			
			float nextDestinationDelay = 0f;
			// An empty delay array means no pause, one entry gives a fixed pause, and two or more
			// give a random pause between the first two values.
			if(newPositionDelay.Length > 0) {
				if(newPositionDelay.Length > 1) {
					nextDestinationDelay = Random.Range(newPositionDelay[0], newPositionDelay[1]);
				} else {
					nextDestinationDelay = newPositionDelay[0];
				}
			}
			if(nextDestinationDelay > 0) {
				npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome);
				// Counts down by frame time and exits early if the task is stopped during the
				// pause.
				while( (nextDestinationDelay -= Time.deltaTime) > 0) {
					if(stopAndDestroyTask) {
						break;
					}
					yield return 0;
				}
			}
			
			// Leaves one frame between the end of a pause and the start of the next trip.
			yield return 0;
		}
		
				yield return StartCoroutine(
			npcWalkScript.PlayAnimCR(getOffPropAnim)
		);		
		Destroy();
	}
	
	
	private void SetDestination() {
		reachedDestination = false;
		
		// These are the fallbacks when newPositionDistanceRange is empty: each trip is 3 units
		// long, with a 3-unit minimum distance from oldTarget.
		float minDistance = 3f;
		float distance = 3f;
		if(newPositionDistanceRange.Length > 0) {
			minDistance = newPositionDistanceRange[0];
			if(newPositionDistanceRange.Length > 1) {
				distance = Random.Range(newPositionDistanceRange[0], newPositionDistanceRange[1]);
			} else {
				distance = newPositionDistanceRange[0];
			}
		}
		int attempts = 3;
		Node newNode = null;
		// The pre-decrement allows only two samples: attempts goes 3 to 2 (sample), 2 to 1
		// (sample), then 1 to 0 (stop). The last node is used even if it is still closer than
		// minDistance to oldTarget.
		while( --attempts > 0 && (newNode == null || Vector3.Distance(newNode.position, oldTarget) < minDistance) ) {
			Vector2 randCircle = Random.insideUnitCircle.normalized * distance;
			newNode = npcWalkScript.AstarScript.GetClosestNode(Char.transform.position + new Vector3(randCircle.x, 0f, randCircle.y));
		}
		
		oldTarget = target;
		target = newNode.position;
		npcWalkScript.SetState(
			ParkWalkerScript.WalkerState.GoToBuilding,
			new SerializableSortedStrings ( 
				new [] { 
					"Destination", 
					target.Serialize(),
					"Animation Control Enabled",
					false.ToString()
				} 
			)
		);	
	}
	
	private bool OnDestinationReachedOverrideBehavior() {
		reachedDestination = true;
		return true;
	}
}
