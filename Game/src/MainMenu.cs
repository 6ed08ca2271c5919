/*
 * Drives the settings menu on top of MenuScript, with options, about and game-services panels;
 * opening any one of them closes the other two. Start sends the player to the "0LoadFirst" scene
 * when MainControlScript.Instance is missing. Otherwise it sets Ref, requests a launch
 * interstitial and reads a remote flag that can remove the achievements button. Network-dependent
 * actions check InternetChecker.m.hasInternet and fall back to a popup that hides this menu until
 * it is dismissed. Closing the options panel saves only when OptionsMenu.Ref reports a change.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using RGAdWaterfall;
using RGPlugins;
using RGPlugins.Utilities;

public class MainMenu : MenuScript {
    #region Singleton
    public static MainMenu Ref = null;

    #endregion
    public GameObject achievementButton;
    public GameObject ButtonAbout;
    public Transform uiOptions;
    public Transform uiAbout;
	public Transform uiGPS;


	protected override void Start () {
		// Returning before base.Start means the menu is never added to allMenus and never
		// subscribes to the escape key without the main controller.
		if(MainControlScript.Instance == null){
			Application.LoadLevel("0LoadFirst");
			gameObject.SetActive(false);
			return;
		}
		
		// Lookup by object name, used as a fallback when the inspector field is unset.
		if(achievementButton == null){
			achievementButton = GameObject.Find("ButtonAchievements");
		}

		base.Start();
        Ref = this;

        ShowGameLaunchAds();


        Plugins.show_game_service_outside = PluginsManager.GetVariableValue<int>("show_game_service_outside");

        // Negative values are clamped to 0, and the button is only removed when the value is
        // exactly 1.
        if (Plugins.show_game_service_outside <= 0)
        {
            Plugins.show_game_service_outside = 0;
        }

        if (Plugins.show_game_service_outside == 1 && achievementButton != null)
        {
            UnityEngine.Object.Destroy(achievementButton);
        }

        
    }

    void ShowGameLaunchAds() {

        RGPluginsLogs.Log("Show Ads On GameLaunch-MainMenu !!");
        // The ad result is only logged, in onExtAdFinishEvent; nothing else waits on it.
        AdsManager.ShowInterstitialsAd(AdsManager.GAME_LAUNCH_PLACEMENT, onExtAdFinishEvent);

    }

    void ShowGameExitAds()
    {

        RGPluginsLogs.Log("Show Ads On GameExit-MainMenu !!");
        AdsManager.ShowInterstitialsAd(AdsManager.GAME_EXIT_PLACEMENT, onExtAdFinishEvent);
    }

    private void onExtAdFinishEvent(RGAdMediationResult result)
    {
        if (result.IsSuccess)
        {
            string successString = "RGAdMediationPlugin : Success : " +
                                "Placement : " + result.Placement + " " +
                                 "SDK : " + result.SDKEnum.ToString() + " " +
                                "AdType : " + result.SDKAdType.ToString() + " " +
                                "CurrencyName : " + result.CurrencyName + " " +
                                "Amount : " + result.RewardAmount;


            RGPluginsLogs.Log(successString);
        }
        else
        {
            string failureString = "RGAdMediationPlugin : Failure : " +
                                "Placement : " + result.Placement + " " +
                                 "SDK : " + result.SDKEnum.ToString() + " " +
                                "AdType : " + result.SDKAdType.ToString();
            RGPluginsLogs.Log(failureString);
        }        
        
    }


    void ExitMainMenu()
    {
    	CloseButton ();
    }
	public override void OpenMenu ()
	{
		base.OpenMenu ();
		OpenUiOptions ();
	}


	public override void CloseButton ()
	{
		base.CloseButton();
		CloseUiAbout();
		CloseUiOptions ();
	}

	protected override void OnGetEscapeKeyUp () {
        // The exit ad is requested on every escape press, before checking whether the menu is
        // open.
        ShowGameExitAds();
		if((isOpen && closeOnGetEscapeKeyUp)) {
			// Escape from the about panel goes back to options instead of closing the whole menu.
			if(uiAbout.gameObject.activeSelf){
				OpenUiOptions();
			}
			else{
				CloseButton();
            }
		}
    }

    void ShowAchievements()
    {
    	Plugins.m.sendRGA("Settings","Achievements;;;;;;;;;"+MainControlScript.Instance.PlayerLevel+";");


      if(InternetChecker.m.hasInternet)
        OpenUiGPS();
      else
        DisplayInternetConnectionRequired();

    }

     void ShowLeaderboardDuckShoot()
    {
     
      if(InternetChecker.m.hasInternet)
           Plugins.m.showLeaderboardPopup( Plugins.m.leaderboardDuckID);
      else
        DisplayInternetConnectionRequired();

    }

    void ShowLeaderboardBeaverShoot()
    {
     if(InternetChecker.m.hasInternet)
            Plugins.m.showLeaderboardPopup( Plugins.m.leaderboardBeaverID);
      else
        DisplayInternetConnectionRequired();
    }
    void butOff(string butName){
		Debug.Log("turn button off ="+butName);

    	// GameObject.Find only returns active objects, so a button that is already hidden takes
    	// the not-found branch.
    	GameObject but= GameObject.Find(butName);
    	if( but !=null)
    		but.SetActive(false);
    	else
    		Debug.Log("could not find button ="+butName);
    }


    //  make sure to add ui pieces to the close all menus function in each of these open functions ...
    void OpenUiOptions ()
    {
		 Plugins.m.sendRGA("Settings","Options;;;;;;;;;"+MainControlScript.Instance.PlayerLevel+";");
    	
    	uiOptions.SetActive (true);
    	butOff("GameCenter");
    	CloseUiAbout ();
    	CloseUiGPS ();
    }

    
    void CloseUiOptions ()
    {
    	uiOptions.SetActive (false);
		// Saves only when a change was flagged, then clears the flag so the next close does not
		// save again; OpenUiAbout and OpenUiGPS also reach this through CloseUiOptions.
		if (OptionsMenu.Ref.optionChanged) {
			MainControlScript.Save ();
			OptionsMenu.Ref.optionChanged = false;
		}
    }

    void OpenUiAbout ()
    {
    	uiAbout.SetActive (true);
    	CloseUiOptions ();
    	CloseUiGPS ();
    	Plugins.m.sendRGA("Settings","About;;;;;;;;;"+MainControlScript.Instance.PlayerLevel+";");
    	
    }

    void CloseUiAbout ()
    {
    	uiAbout.SetActive (false);
    }
    
    public void DisplayInternetConnectionRequired ()
    {	gameObject.SetActive (false);
		closeOnGetEscapeKeyUp = false;
		MessagePopupMenu.Ref.OpenMenu ("No Internet Connection", "Check your connection and try again.", false, (string option) => {
			gameObject.SetActive (true);
			this.InvokeGPC (0, delegate() {
				closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
				});
		});
		
    }
    void AppQuit(){
    	Plugins.m.sendRGA("Settings","Exit_App;;;;;;;;;"+MainControlScript.Instance.PlayerLevel+";");
    	Application.Quit();
    }




	void OpenUiGPS ()
    {

        Debug.Log ( "Application.platform>>" +Application.platform);
        // When the player is not signed in, only authentication is started; the panel is not
        // opened, so the player has to press again.
        if( !PlayGameServices.isSignedIn())
        {
            PlayGameServices.authenticate();
        }
        else
        {
          uiGPS.SetActive (true);
          CloseUiOptions ();
          CloseUiAbout ();
        }
    }

    void CloseUiGPS ()
    {
    	uiGPS.SetActive (false);
    }
    



    void OpenGPSAchievements()
    {
     if(InternetChecker.m.hasInternet){
      // Missed achievements are updated before the achievements view is shown, and then the
      // settings menu closes.
      Achievements.UpdateMissedAchievements();
      PlayGameServices.showAchievements(); 
      CloseUiGPS (); 
      ExitMainMenu();
    }
      else
        DisplayInternetConnectionRequired();

    }

    void GPSLogOut(){
     if(InternetChecker.m.hasInternet){
      PlayGameServices.signOut (); 
      CloseUiGPS (); 
      ExitMainMenu();
    }
      else
        DisplayInternetConnectionRequired();
    }
     void OpenHelp(){
     	ExitMainMenu();
	Debug.Log("Open Help..........");
	// The settings menu closes even when HelpMenu.Ref is null; the help menu and its event are
	// only handled when the reference exists.
	if(HelpMenu.Ref){
		HelpMenu.Ref.OpenMenu();
			Plugins.m.sendRGA("Settings","Help;;;;;;;;;" + MainControlScript.Instance.PlayerLevel+";");
		}
	}

}
