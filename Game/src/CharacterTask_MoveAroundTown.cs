/*
 * Sends a character wandering between random nearby path nodes while a task runs, optionally
 * carrying a prop and an effect. Setup marks the character DoingTask, hooks the walker's
 * destination-reached override, spawns the prop on PROP_NODE and the effect on the character root,
 * then picks the first destination. On each arrival the walker idles and the next SetDestination
 * is scheduled after a random delay. This repeats until OnTaskFinished unhooks everything and
 * destroys the spawned objects.
 */
using UnityEngine;
using Pathfinding;

public class CharacterTask_MoveAroundTown : MonoBehaviour {

	public bool debug;
	public bool runningEnabled;
	public Vector3 propLocalScale = Vector3.one;
	public Vector3 propLocalPosition = Vector3.zero;
	public Vector3 propLocalEuler = Vector3.zero;
	public Vector3 effectLocalScale = Vector3.one;
	public Vector3 effectLocalPosition = Vector3.zero;
	public Vector3 effectLocalEuler = Vector3.zero;
	public ddCharAnimVariationData[] animationVariations;
	public GameObject propPrefab;
	public GameObject effectPrefab;
	
	internal TaskData taskData;
	internal ddCharacter Char;
	internal ParkWalkerScript npcWalkScript;
	
	
	private SerializableSortedStrings parameters;
	
	private GameObject prop;
	private GameObject effect;
	private Vector3 target;
	private Vector3 oldTarget;
	
	public virtual void Setup(TaskData task) {
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;		

		taskData = task;
		parameters = task.prefabParameters;

		Char = task.ddChar;
		Char.SetState(ddCharState.DoingTask);
		
		npcWalkScript = Char.npcWalkScript;
		npcWalkScript.OnDestinationReachedOverrideBehavior += OnDestinationReachedOverrideBehavior;
	
	
		npcWalkScript.SetRunningEnabled(runningEnabled);
		// This is the starting point for the first distance check in SetDestination.
		oldTarget = npcWalkScript.transform.position;
		
		if(propPrefab) {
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
		}
		if(effectPrefab != null) {
			effect = Instantiate(effectPrefab) as GameObject;
			effect.transform.ParentTo(Char.transform);
			effect.transform.localScale = effectLocalScale;
			effect.transform.localPosition = effectLocalPosition;
			effect.transform.localEulerAngles = effectLocalEuler;
		}
		SetDestination();
	}
	
	
	protected virtual void OnTaskFinished(TaskData task) {
		if(task == taskData) {
			Char.SetState(ddCharState.Idle);
			npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome);
			npcWalkScript.SetRunningEnabled(false);
			
			MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
			npcWalkScript.OnDestinationReachedOverrideBehavior -= OnDestinationReachedOverrideBehavior;
			
			if(prop) {
				Destroy(prop);
			}
			if(effect) {
				Destroy(effect);
			}
			Destroy(gameObject);
		}
	}
	
	
	
	/// <summary>
	/// Minimum and maximum distance to the next destination; the minimum is also how far a new pick
	/// must land from oldTarget.
	/// </summary>
	public float[] newPositionDistanceRange = new float[] { 6f, 30f };
	/// <summary>
	/// Minimum and maximum number of seconds to idle at a destination before moving on.
	/// </summary>
	public float[] newPositionDelay = new float[] { 3f, 6f };
	
	private void SetDestination() {
		float distance = Random.Range(newPositionDistanceRange[0], newPositionDistanceRange[1]);
		// Normalising before scaling puts the point on a circle of exactly that radius: with
		// distance 18, the sample lies 18 units away in a random horizontal direction before it
		// snaps to the nearest node.
		Vector2 randCircle = Random.insideUnitCircle.normalized * distance;
		Node newNode = npcWalkScript.AstarScript.GetClosestNode(Char.transform.position + new Vector3(randCircle.x, 0f, randCircle.y));
		if(Vector3.Distance(newNode.position, oldTarget) < newPositionDistanceRange[0]) {
			MultipleDelays existingDelay = GetComponent<MultipleDelays>();
			if(existingDelay) {
				MultipleDelays.StopCurrentDelay();
			}
			// A pick too close to oldTarget is retried through InvokeOBMELIA with zero delay
			// instead of by a direct recursive call.
			this.InvokeOBMELIA(0f, ()=>{
				SetDestination();
			});
		} else {
			oldTarget = target;
			target = newNode.position;
			npcWalkScript.SetState(
				ParkWalkerScript.WalkerState.GoToBuilding,
				new SerializableSortedStrings ( 
					new string[] { 
						"Destination", 
						target.Serialize() 
					} 
				),
				animationVariations
			);	
		}
	}
	
	private bool OnDestinationReachedOverrideBehavior() {
		MultipleDelays existingDelay = GetComponent<MultipleDelays>();
		if(existingDelay) {
			MultipleDelays.StopCurrentDelay();
		} 
		// With the default range, this waits between 3 and 6 seconds before choosing a new
		// destination, while the walker idles long-term.
		this.InvokeOBMELIA(Random.Range(newPositionDelay[0], newPositionDelay[1]), ()=>{
			SetDestination();	
		});
		
		npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome, null, animationVariations);
		return true;
	}
}
