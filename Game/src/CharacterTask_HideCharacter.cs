/*
 * Hides a character's model for as long as a task runs, marking the character DoingTask and
 * long-term idle until the matching task finishes.
 */
using UnityEngine;

public class CharacterTask_HideCharacter : MonoBehaviour {

	internal TaskData taskData;
	
	internal ddCharacter Char;
	
	public virtual void Setup(TaskData task) {
		MainControlScript.parkSceneController.OnTaskFinished += OnTaskFinished;		

		taskData = task;
		
		Char = task.ddChar;
		Char.SetState(ddCharState.DoingTask);
		
		Char.npcWalkScript.SetState(ParkWalkerScript.WalkerState.LongTermIdleNotHome);
		
		Char.SetModelActive(false);
	}
	
	protected virtual void OnTaskFinished(TaskData task) {
		// Finish events for other tasks are ignored; for its own task it shows the model again,
		// sends the walker home and destroys itself.
		if(task == taskData) {
			MainControlScript.parkSceneController.OnTaskFinished -= OnTaskFinished;
			
			Char.SetModelActive(true);
			Char.SetState(ddCharState.Idle);
			Char.npcWalkScript.SetState(ParkWalkerScript.WalkerState.IdleHome);
			
			Destroy(gameObject);
		}
	}
}
