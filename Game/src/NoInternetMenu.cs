using UnityEngine;

// this menu pops up when you attempt to manually check for internet connection and can't find it
public class NoInternetMenu : MenuController
{
	// internal instance
	public static NoInternetMenu m = null;
	
	// set the instance and hide the menu
	protected override void AWAKE()
	{
		m = this;
		
		// force this off to hide in editor
		_camera.enabled = false;
		enabled = false;
	}
	
	// open up the menu
	public void Open()
	{
		// enable the camera and the script
		_camera.enabled = true;
		enabled = true;
		// Open reverses what AWAKE turns off; the camera and the script must both be on.
		SetMenu(this,false,false);	// set menu
	}
	
	// all bundles loaded
	public override void AllBundlesLoaded()
	{
	}
	
	// called when a menu button is pressed down - return false if input should not be eaten
	public override bool Button_Pressed(string button_name)
	{
		bool retVal = true;
		switch (button_name)
		{
		case "Button_Back":
		case "Close":
			BackButtonPressed();
			break;
		default:
			// Unmatched names return false so the input passes on to other handlers.
			retVal = false;
			break;
    	}

	    // return
	    return retVal;
	}
	
	// back button pressed
	public override void BackButtonPressed()
	{
		enabled = false;
		_camera.enabled = false;
		GoBackOneMenu();
	}
	
}
