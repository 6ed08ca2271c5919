/*
 * Plays a series of animations on a character for a task until the task is collected, then resets
 * the character and destroys itself. Setup subscribes to the park controller's task-collected
 * callback, marks the character DoingTask and starts DoAnimation. OnTaskCollected only sets
 * taskCollected, which the coroutine checks between steps before it calls
 * FinishTaskAnimsAndDestroy.
 */
using UnityEngine;
using System.Collections;

public class CharacterTask_GenericPlayAnimation : MonoBehaviour {

	public bool forceStopOnTaskCollected;
	
	public TaskEmoteSelectionType animSelectionType;
	public ddAnimData[] animations;
	
	
	internal TaskData taskData;
	
	internal ddCharacter Char;
	internal ParkWalkerScript npcWalkScript;
	internal ddAnimData currentAnimData;
	
	private int animIdx;
	private bool taskCollected;
	
	public virtual void Setup(TaskData task) {
		MainControlScript.parkSceneController.OnTaskCollectedCallback += OnTaskCollected;
		
		taskData = task;
		
		Char = task.ddChar;
		Char.SetState(ddCharState.DoingTask);
		
		npcWalkScript = Char.npcWalkScript;
		
		StartCoroutine(DoAnimation());
	}
	
	/// <summary>
	/// The loop only runs while animations has entries; once it ends, the task waits for collection
	/// and then cleans up.
	/// </summary>
	IEnumerator DoAnimation() {
		bool doingAnim = true;
		
		while(doingAnim && animations.Length > 0) {
			ddAnimData animToDo = null;
			if(animations.Length > 0) {
				switch(animSelectionType) {
					case TaskEmoteSelectionType.random:
						animToDo = animations[Random.Range(0, animations.Length)];
						break;
					case TaskEmoteSelectionType.cycle:
						// Cycle mode wraps the index before reading it, so with three animations
						// the picks run 0, 1, 2, 0, 1 and so on.
						if(animIdx >= animations.Length) {
							animIdx = 0;
						}
						animToDo = animations[animIdx];
						animIdx++;
						break;
				}
				currentAnimData = animToDo;
				
				if(taskCollected) {
					FinishTaskAnimsAndDestroy();
					yield break;
				}
		
				// This check is passed to PlayAnimCR so playback can end early once the task is
				// collected; it stays null unless forceStopOnTaskCollected is set.
				System.Func<bool> StopAnimCheck = null;
				if(forceStopOnTaskCollected) {
					StopAnimCheck = StopAnimationOnTaskCollected;
				}
				

				if(TasksMenuScript.faceTowardsCamBeforeAnim) {
					npcWalkScript.AstarScript.movementEnabled = false;
					Vector3 fwdFrom = npcWalkScript.transform.forward;
					Vector3 fwdTo = (Camera.main.transform.position - npcWalkScript.transform.position).normalized;
					fwdTo.y = 0f;
					npcWalkScript.AstarScript.SetTargetForward(fwdTo);
					float timer = 0f;
					// Turns the walker toward the camera over about 2.5 seconds, holding movement
					// off every frame, until it faces within 5 degrees.
					while(Vector3.Angle(npcWalkScript.transform.forward, fwdTo) > 5f) {
						timer += Time.deltaTime;
						npcWalkScript.AstarScript.movementEnabled = false;
						npcWalkScript.transform.forward = Vector3.Lerp(fwdFrom, fwdTo, timer / 2.5f);
						yield return 0;
					}
					npcWalkScript.AstarScript.movementEnabled = true;			
				}
		
				// The failure callback clears doingAnim, so the loop ends after this pass and the
				// task then waits for collection.
				yield return GameUtil.surrogateMono.StartCoroutine( npcWalkScript.PlayAnimCR(animToDo, null, ()=> {
					Debug.LogError(string.Format("{0} could not play animation {1} right now", npcWalkScript.name, animToDo.name));
					doingAnim = false;
				}, StopAnimCheck) );
		
	
				if(taskCollected) {
					FinishTaskAnimsAndDestroy();
					yield break;
				}
	
				bool doDefaultBehavior = true;
				float tryAgainDuration = 0f;
				
				// If a duration is set, the loop repeats after waiting GetDuration seconds; a
				// result of zero or less repeats at once and skips the IdleNotHome reset. With no
				// duration, only a single animation plays.
				bool doAnimWait = currentAnimData.duration != null	&& currentAnimData.duration.Length > 0;
				if(doAnimWait) {
					tryAgainDuration = currentAnimData.GetDuration();
					if(tryAgainDuration <= 0f) {
						doDefaultBehavior = false;
					}
				}
				
				if(doDefaultBehavior) {
					npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome);
				}
	
				if(doAnimWait) {
					if(tryAgainDuration > 0) {
						yield return new WaitForSeconds(tryAgainDuration);
					}
					if(taskCollected) {
						FinishTaskAnimsAndDestroy();
						yield break;
					}
				} else {
					doingAnim = false;
				}
			
			}
		}
		
		// Checked once per frame until OnTaskCollected sets the flag.
		while(!taskCollected) {
			yield return null;
		}
		FinishTaskAnimsAndDestroy();
		yield break;
	}
	
	
	
	void OnTaskCollected(TaskData task) {
		if(task == taskData) {
			if(!taskCollected) {
				taskCollected = true;
				MainControlScript.parkSceneController.OnTaskCollectedCallback -= OnTaskCollected;
			}
		}
	}
	public void FinishTaskAnimsAndDestroy() {
		Char.SetState(ddCharState.Idle);
		npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleNotHome);
		
		// Also unsubscribes when the task finishes before it is collected, so no callback arrives
		// after Destroy.
		if(!taskCollected) {
			taskCollected = true;
			MainControlScript.parkSceneController.OnTaskCollectedCallback -= OnTaskCollected;
		}
		
		Destroy(gameObject);
	}
	
	private bool StopAnimationOnTaskCollected() {
		if(taskCollected) {
			return true;
		}
		return false;
	}
}
