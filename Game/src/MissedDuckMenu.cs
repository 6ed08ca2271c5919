using UnityEngine;

// this menu pops up when you miss a duck but have the golden duck bonus occur and your health is < 25%
public class MissedDuckMenu : MenuController
{
	// internal instance
	public static MissedDuckMenu m = null;
	
	// set the instance and hide the menu
	protected override void AWAKE()
	{
		// The static instance always points at the most recently awakened copy of this menu.
		m = this;
		base.AWAKE();
		
		// force this off to hide in editor
		_camera.enabled = false;
		// Camera and script stay off until Open, so nothing draws or updates while hidden.
		enabled = false;
	}
	
	// open up the menu with the lostCash
	public void Open(float lostCash)
	{
		// find message 1 and set the text
		GameObject msg1Obj = GameObject.Find("Message1");
		// GameObject.Find only sees active objects, so an inactive Message1 leaves the text as it
		// was.
		if (msg1Obj != null)
		{
			tk2dTextMesh msg1 = msg1Obj.GetComponentInChildren<tk2dTextMesh>();
			if (msg1 != null)
			{
				string msg1String = "A golden duck carrying $$$ escaped.";
				
				msg1.text = msg1String;
				// A tk2dTextMesh shows text changes only after Commit rebuilds it.
				msg1.Commit();
			}
		}
		
		// enable the camera and the script
		_camera.enabled = true;
		enabled = true;
		SetMenu(this,false,true);	// set menu
	}
	
	// all bundles loaded
	public override void AllBundlesLoaded()
	{
	}
	
	// called when a menu button is pressed down - return false if input should not be eaten
	public override bool Button_Pressed(string button_name)
	{
		Debug.Log("hit this button name is "+button_name);
		// Any name, matched or not, reports the input as eaten.
		bool retVal = true;
		switch (button_name)
		{
		case "Button_BackMissedDuck":
			BackButtonPressed();
			break;
    	}

	    // return
	    return retVal;
	}
	
	// back button pressed
	public override void BackButtonPressed()
	{
		base.BackButtonPressed();
		enabled = false;
		_camera.enabled = false;
		GoBackOneMenu();
	}
	
}
