using UnityEngine;

// this menu shows the list of prizes
public class PrizeListMenu : MenuController
{
	// internal instance
	public static PrizeListMenu m = null;
	
	// set the instance and hide the menu
	protected override void AWAKE()
	{
		m = this;
		base.AWAKE();
		
		// force this off to hide in editor
		_camera.enabled = false;
		// Stays hidden until Open turns the camera and script back on.
		enabled = false;
	}
	
	// open up the menu
	public void Open()
	{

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
		// Every button name returns true, so this menu eats all input while open.
		bool retVal = true;
		switch (button_name)
		{
		case "Button_BackPrizeList":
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
		// Hide before going back so this menu no longer draws.
		enabled = false;
		_camera.enabled = false;
		GoBackOneMenu();
	}
	
}
