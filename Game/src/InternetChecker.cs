using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps a clock based on a time server so changing the device date has no effect, and persists it
/// in Client under "DateTimeNow" and "HasValidTime".
/// </summary>
public class InternetChecker : MonoBehaviour
{
	public const float recheckFrequencyInSeconds = 5*60;    // default = 5*60
	public const float responseTimeoutInSeconds = 10;

	public static InternetChecker m;
	public static Action OnTryConnectingCallback, OnConnectionFailedCallback, OnConnectionEstablishedCallback;
	public static Action<DateTime> OnGotValidTime;

	static public DateTime dateTimeFromServer { get; private set; }	// This can only be set when the internet is able to get the time from the server.  Otherwise it still just holds the last time the player started the game.
	/// <summary>
	/// Advances the last server time by real seconds elapsed since it was set. For example, server
	/// time parsed at realtime 100 s and read at 160 s gives server time plus 60 s. Outside play
	/// mode it returns the stored value unchanged.
	/// </summary>
	public static DateTime dateTimeNow { get { return Application.isPlaying ? dateTimeFromServer.AddSeconds(Time.realtimeSinceStartup - realtimeSinceStartupWhenParsedServerTime) : dateTimeFromServer; } }
	
	static float realtimeSinceStartupWhenParsedServerTime;

	// ************** Defaults **************
	public string pingURL;
	public bool simulateOfflineMode;
	public bool automaticRetryWhenConnectionFails;

	// ************** Internal **************
	internal bool hasValidTime;
	
	float realDeltaTime, lastUpdateTime;

	public bool waitingForPing { get; private set; }
	public bool hasInternet { get; private set; }
	internal bool retry = false;
	
	SerializableSortedStrings.SerializableStringEntry saveEntryDateTimeNow;

	int lastSavedFrame;

	void Awake()
	{
		m = this;

		hasInternet = false;

		// Anchors the saved time to this startup, so the clock advances from it until a server
		// reply replaces it.
		realtimeSinceStartupWhenParsedServerTime = Time.realtimeSinceStartup; 

		// Once "HasValidTime" exists, "DateTimeNow" also holds a tick string, because the else
		// branch always writes both.
		if (Client.HasKey("HasValidTime"))
		{
			dateTimeFromServer = new DateTime(long.Parse(Client.GetString("DateTimeNow")));
		}
		else
		{
			Client.SetBool("HasValidTime", false);

			// Save the current time once so we always have a valid date time even if the game is never able to get the time from the server.
			dateTimeFromServer = DateTime.Now;
			Client.SetString("DateTimeNow", dateTimeFromServer.Ticks.ToString());
		}
		
		// This is per session and stays false until a reply parses this run; the saved
		// "HasValidTime" flag persists across runs.
		hasValidTime = false;

		saveEntryDateTimeNow = Client.Ref.GetEntry("DateTimeNow");	// This is needed because one of the golden rules of Client.cs is NEVER SAVE THE CURRENT DATE TIME, which is what we're going to do in InternetChecker.Update (when time is valid).
	}

	IEnumerator Start()
	{
		if (string.IsNullOrEmpty(pingURL))
		{
			Debug.LogError("InternetChecker has no url to ping");
			yield break;
		}
		
		while (true)
		{
			//--------- Check if we have internet.
			float timer = responseTimeoutInSeconds;

			WWW server = null;
			server = new WWW(pingURL);
			
			waitingForPing = true;
			OnTryConnectingCallback?.Invoke();

			while  ((timer -= realDeltaTime) > 0 && server == null)
				yield return null;
			
			if (server != null)
			{
				while (!server.isDone)
					yield return null;
			}

			waitingForPing = false;
			timer = recheckFrequencyInSeconds;
			retry = false;

			var oldValue = hasInternet;
			hasInternet = server != null && string.IsNullOrEmpty(server.error);

			if (hasInternet != oldValue)
				Debug.Log("Internet connection has changed, has internet = " + hasInternet + "\n" + Time.realtimeSinceStartup);

			if (hasInternet)
			{
				//---- Check if the person is using a valid time.  They aren't allowed to simply adjust the date time on their device to get unlimited free cokes!  Hah!
				DateTime parsedTime = default(DateTime);

				if (DateTime.TryParse(server.text, out parsedTime))
				{
					// Captured before the anchor and base time change, so listeners receive the
					// clock as it was before the server correction.
					var oldTime = dateTimeNow;

					realtimeSinceStartupWhenParsedServerTime = Time.realtimeSinceStartup;
					dateTimeFromServer = parsedTime;
					Client.SetString("DateTimeNow", dateTimeNow.Ticks.ToString());
					
					Debug.Log("DateTimeNow = " + dateTimeNow.ToString() + "\nConnected to internet = True");

					hasValidTime = true;

					// These notifications fire only the first time the saved flag flips, not on
					// every successful ping.
					if (!Client.GetBool("HasValidTime"))
					{ 
						Client.SetBool("HasValidTime", true);
						MainControlScript.HasValidTimeHasChanged(oldTime);
						OnGotValidTime?.Invoke(oldTime);
					} 
				}
				else
				{
					Debug.LogError("Could not parse time from " + server.text + "\nConnected to internet = True");
					OnConnectionFailedCallback?.Invoke();
				}
			}
			
			if (hasInternet)
			{
				OnConnectionEstablishedCallback?.Invoke();
			}
			else 
			{ 
				if (automaticRetryWhenConnectionFails)
					retry = true;

				OnConnectionFailedCallback?.Invoke(); 
			}

			// No further ping happens until retry is set, either by a failed check with automatic
			// retry on or by resume or focus after the first 3 seconds.
			while (!retry)
			{
				yield return new WaitForSeconds(1);
			}

			yield return null;
		}
	}
	
	void Update()
	{
		realDeltaTime = Time.realtimeSinceStartup - lastUpdateTime;
		lastUpdateTime = Time.realtimeSinceStartup;

		// Written every frame so any save already holds the current clock.
		saveEntryDateTimeNow._baseValue = dateTimeNow.Ticks.ToString();	// This is our equivalent of entry.Value = dateTimeNow.Ticks.ToString();, but without the CheckAutoSave, because we don't want to wait until the end of the frame to save the date.
	}

	void OnApplicationFocus(bool focus)
	{
		OnAppPauseOrFocus(focus);
	}
	
	void OnApplicationPause(bool pause)
	{ 
		OnAppPauseOrFocus(!pause);
	}

	void OnAppPauseOrFocus(bool gameIsRunning)
	{
		if (gameIsRunning)
		{
			if (Time.realtimeSinceStartup > 3)	// Ignore when we're just launching the game (EditorApplication.isPaused can be pre-set (from the last time) so when changing platform the first call is Pause() and is immediately called and then the second call is Resume().  To avoid this we can simply ignore when the game is just getting started).
			{ 
				retry = true;	// Check if we have internet connection from time to time only.
			}
		}
		else
		{ 
			Client.SetString("DateTimeNow", dateTimeNow.Ticks.ToString());

			if (MainControlScript.Instance)
				MainControlScript.Save();
			else if (lastSavedFrame != Time.frameCount)
			{ 
				MainControlScript.SaveNow();
				lastSavedFrame = Time.frameCount;
			}
		}
	}
}
