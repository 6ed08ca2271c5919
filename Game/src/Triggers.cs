using UnityEngine;

/// <summary>
/// Relays animation events to this object and its ancestors. DontRequireReceiver means an event
/// with no handler does nothing.
/// </summary>
public class Triggers : MonoBehaviour {


	public void TriggerLeftHandTrailOn(){
		
		SendMessageUpwards("LeftHandTrailOn", SendMessageOptions.DontRequireReceiver);

	}

	public void TriggerLeftHandTrailOff(){
		SendMessageUpwards("LeftHandTrailOff", SendMessageOptions.DontRequireReceiver);
		
	}


	public void TriggerRightHandTrailOn(){
		
		SendMessageUpwards("RightHandTrailOn", SendMessageOptions.DontRequireReceiver);
		
	}

	public void TriggerRightHandTrailOff(){
		
		SendMessageUpwards("RightHandTrailOff", SendMessageOptions.DontRequireReceiver);

	}

	// <summary>
	// temp trigger for boss to hit Player right/left. usually let animation handle this, but some animations were hard coded recordings.
	// <summary>
	
	public void TriggerHitPlayerRightPaw(){

		// Hit events reach the same handlers an animation would call directly.
		SendMessageUpwards("HitPlayerRightPaw", SendMessageOptions.DontRequireReceiver);

	}
	public void TriggerHitPlayerLeftPaw(){

		SendMessageUpwards("HitPlayerLeftPaw", SendMessageOptions.DontRequireReceiver);

	}
	public void TriggerHitPlayerBlockable(){
		
		SendMessageUpwards("HitPlayerBlockable", SendMessageOptions.DontRequireReceiver);
		
	}
	
}
