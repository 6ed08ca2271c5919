/*
 * Runs the app's launch sequence. Update steps through the splash textures on a timer, OnGUI draws
 * the current one centred, and the Start coroutine waits on the shared showSplashScreens flag
 * before running the remaining gates in order. Those gates are the unsupported and corrupt-save
 * windows, an internet-time check with a retry button, and a wait of up to ten seconds for game
 * variables. It then loads InitObjects additively and hands off to ParkScene through the loading
 * screen. On a reload with the async menu, the splash sequence is skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RGPlugins.NativeProgressBar;

public class SplashScreenScript : MonoBehaviour {
	private float Timer;
	private float splashTimer;
	public float Splash1Time = 3f;
	public Texture2D[] SplashScreens;
	public int sizePercent = 150;
	public GameObject unsupportedWindow;
	public GameObject connectToInternetWindow;
	public GameObject msgBoxLoadingData;
	public bool testUnsupportedWindowInEditor;
	public GameObject backgroundImage;
	public Texture2D WhiteTexture;

	private bool showSplashScreens = true;
	private bool testingInternet = false;
	private UILabel LoadingLabel;
	private UILabel ConnectToInternetLabel;
	private string loadingDotDotDot = string.Empty;
	private float dotDotDotTimer;
	private GameObject RetryIntenetButton;
	private Texture2D splash;
	private int showScreenID;
	/// <summary>
	/// Counts the warm-up frames spent on WhiteTexture before the first real splash; Update
	/// compares it with ResizeFrameCount.
	/// </summary>
	private int frame;
	public int ResizeFrameCount = 5;

	IEnumerator Start() {
		// Keeps the device screen from dimming while the launch steps below run.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		LoadingLabel = transform.FindRecursive("Loading Label").label();
		ConnectToInternetLabel = connectToInternetWindow.FindRecursive("Desc").label();
		RetryIntenetButton = connectToInternetWindow.FindRecursive("RetryButton").gameObject;

		msgBoxLoadingData.SetActive(false);
		unsupportedWindow.SetActive(false);
		connectToInternetWindow.SetActive(false);


		splash = SplashScreens[0];
		splashTimer = Splash1Time;

		// On a reload, the flag is cleared here so the wait loop below exits at once and only the
		// last splash texture is kept.
		if (Plugins.m.useAsyncMenu && RG_AsyncMenu.IsGameReloaded) {
			showSplashScreens = false;
			showScreenID = SplashScreens.Length - 1;
			splash = SplashScreens[showScreenID];
			splashTimer = 0;
		}

		// Each yield return 0 waits one frame; Update clears this flag when the last splash has
		// timed out.
		while (showSplashScreens){
			yield return 0;
		}

		ShowUnsupporetdMsgBox();

		while (unsupportedWindow.activeSelf){
			yield return 0;
		}

		//If the game savefile was changed to non valid values, we now reseted this file. Inform the player about that.
		if (Plugins.m.cheaterDetectedSaveFileReset) {
			// The same window is reused with new text, and the coroutine stays here until it is
			// closed.
			unsupportedWindow.SetActive(true);
			unsupportedWindow.FindRecursive("Desc").SetText("Saved data is corrupt!");
			while (unsupportedWindow.activeSelf) {
				yield return 0;
			}
		}

		if (MainControlScript.requireInternetOnAppLaunch && !RG_AsyncMenu.IsGameReloaded) {
			// Loops every frame until a valid time arrives; testingInternet, set by
			// RetryConnection, switches between the connecting text and the retry button.
			while (!InternetChecker.m.hasValidTime){
				if (!connectToInternetWindow.activeSelf){
					Debug.Log(Time.realtimeSinceStartup + "\t[SplashScreenScript.Continue] Show Connect to Internet window");
					connectToInternetWindow.SetActive(true);
				}
				if (testingInternet){
					RetryIntenetButton.SetActive(false);
					dotDotDotTimer -= Time.deltaTime;
					if (dotDotDotTimer <= 0){
						dotDotDotTimer = 0.75f;
						// Cycles one to three dots every 0.75 s: "Connecting.", "Connecting..",
						// "Connecting...", then back to one dot.
						if (loadingDotDotDot.Length >= 3){
							loadingDotDotDot = string.Empty;
						}
						loadingDotDotDot += ".";
					}
					ConnectToInternetLabel.text = string.Format("Connecting{0}", loadingDotDotDot);
				} else {
					RetryIntenetButton.SetActive(true);
					ConnectToInternetLabel.text = string.Format("Could not connect to server.\nPlease check your internet connection.");
				}
				yield return 0;
			}
		}
		if (connectToInternetWindow.activeSelf){
			connectToInternetWindow.SetActive(false);
		}

		//Wait for download of GameVars
		if (Plugins.m.useRGGameVariables) {
			// Waits at most ten seconds of frame time for a non-empty variable list; on timeout it
			// logs an error and continues without them.
			float maxWaitForGameVarTimer = 10f;
			while (Plugins.m.rgGameVariables == null || Plugins.m.rgGameVariables.Length == 0) {
				maxWaitForGameVarTimer -= Time.deltaTime;
				if (maxWaitForGameVarTimer <= 0) {
					Debug.LogError("Game Variable download timed out");
					break;
				}
				yield return 0;
			}
		}

		splashTimer = 99999;

		if (Plugins.m.useAsyncMenu && RG_AsyncMenu.IsGameReloaded) {
			showSplashScreens = false;
			showScreenID = SplashScreens.Length - 1;
			splash = SplashScreens[showScreenID];
			splashTimer = 0;
		}

		// Waits for InitObjects to finish loading, then one more second, before hiding the loading
		// screen and moving to ParkScene.
		yield return Application.LoadLevelAdditiveAsync("InitObjects");

		yield return new WaitForSeconds(1);

		if (Plugins.m.useAsyncMenu && RG_AsyncMenu.IsGameReloaded) {
			LoadingScreenScript.HideLoadingScreen();
		}

		RGSocialShare.Initialize();

		Debug.Log("All of Splash Screen script processing took: " + Time.timeSinceLevelLoad);
		LoadingScreenScript.LoadLevel("ParkScene", true);
	}

	void ShowUnsupporetdMsgBox() {
		Debug.Log("ShowUnsupporetdMsgBox() default = false;   checking...");
		unsupportedWindow.SetActive(false);
	}


	void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
            PopupToast.Ref.ShowGuiMessageBackBtnDisabled();
		}
	
		if (showSplashScreens) {
			// A tap or the fastSplashScreen cheat zeroes the timer, so the current splash ends
			// this frame.
			if (Input.GetMouseButtonUp(0) || (CheatsUI.m && CheatsUI.m.settings.fastSplashScreen)) {
				splashTimer = 0;
			}
			splashTimer -= Time.deltaTime;
			// For the first ResizeFrameCount frames WhiteTexture is shown and the timer is reset,
			// so timing starts only once SplashScreens[0] is set on the last of these frames.
			if (frame < ResizeFrameCount) {
				frame++;
				splash = WhiteTexture;
				splashTimer = Splash1Time;
				backgroundImage.SetActive(false);
				if (frame >= ResizeFrameCount) {
					showScreenID = 0;
					splash = SplashScreens[showScreenID];
				}
			}
			else if (splashTimer <= 0) {
				// Advances to the next texture; the final one is drawn at 128 percent.
				if (showScreenID < SplashScreens.Length - 1) {
					showScreenID += 1;
					if (showScreenID == SplashScreens.Length - 1)
						sizePercent = 128;
					splash = SplashScreens[showScreenID];
					splashTimer = Splash1Time;
				}
				else {
					// After the last texture expires, the flag the Start coroutine waits on is
					// cleared, and the background and native progress bar take over.
					showSplashScreens = false;
					backgroundImage.SetActive(true);
					RGPlugins.NativeProgressBar.RGProgressBar.ShowInfiniteProgressBar(new string[]{
						"bg_progress_bar.png",
						"scooter.png"
					});
				}
			}
		}
	}
	void PlayVideo() {
	}

	void HideUnsupportedWindow() {
		string url = string.Empty;
		url = "https://store.example/apps/details?id=com.example.hotelgame";
		Application.OpenURL(url);
	}

	private void RetryConnection(){
		// Asks InternetChecker to try again and shows the connecting text until the delayed
		// callback clears testingInternet; the retry button then returns if there is still no
		// valid time.
		InternetChecker.m.retry = true;
		testingInternet = true;

		this.InvokeGPC(10, () => {
			testingInternet = false;
		});
	}

	public void DeleteSAVE () {
		Debug.LogWarning("Deleting all Saves / Client");
		Client.DeleteAll();
		Client.Ref.Save();
	}

	void OnGUI () {
		if (showSplashScreens) {
			// Sizes are computed in integers before becoming floats: a 400x300 texture at 150
			// percent gives 600x450.
			float sizeWidth = splash.width * sizePercent / 100;
			float sizeHeight = splash.height * sizePercent / 100;
			//if larger than the screen resize
			if (sizeHeight > Screen.height * 3/4) {
				// Caps the height at three quarters of the screen while keeping the aspect: on an
				// 800 px tall screen, a 900 px height is scaled by 600/900, about 0.67.
				float ratio = Screen.height * 3f/4f / sizeHeight;
				sizeWidth *= ratio;
				sizeHeight *= ratio;
			}

			GUI.depth = 2;
			Rect texturePos = new Rect(Screen.width/2 - sizeWidth/2, Screen.height/2 - sizeHeight/2, sizeWidth, sizeHeight);
			GUI.DrawTexture(new Rect(Screen.width / 2 - sizeWidth / 2, Screen.height / 2 - sizeHeight / 2, sizeWidth, sizeHeight), splash, ScaleMode.ScaleToFit);
		}
	}
}
