using UnityEngine;

public class EditModeScript : MonoBehaviour {
	
	ClickControllerScript ccs;
	
	void Start()
	{
		ccs = GetComponent<ClickControllerScript>();
		ccs.dragPlane = MainControlScript.Instance.CameraDragPlane.collider;
	}
	
	
	void Update () 
	{
		// Outside edit mode this component does nothing, and ccs.check is left at its last value.
		if (MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Edit)
		{
			ccs.check = true;
			if (MainControlScript.parkSceneController.CurrentEditObject == gameObject)
			{
				if (ccs.state == ClickControllerScript.ClickStates.Released ||
				    ccs.state == ClickControllerScript.ClickStates.ReleasedOff)
				{
					LayoutScript.Ref.checkObjectMove(gameObject);
				}
			}
			else
			{
				// An object with this script that is not the current edit object makes
				// itself the current one when a click on it is released.
				if (ccs.state == ClickControllerScript.ClickStates.Released)
				{
					MainControlScript.parkSceneController.SelectEditObject(gameObject);
				}
			}
			
		}
		
	}
}
