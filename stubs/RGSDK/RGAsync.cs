// Stand-in for the studio's async-multiplayer SDK (not the real SDK): the account stays signed out, so the player
// is always in their own park; cloud save, sign-in and friend requests write a log line and answer "not signed in".
// ReloadGame destroys the scene objects and loads the first scene ("0LoadFirst") again, as the SDK's reload does.
// ConfigurePopup shows the game's RG_PopUp single popup (found by reflection: the stand-ins don't name game types).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RGPlugins.Utilities;
using Object = UnityEngine.Object;

public static class RG_ServerLayer
{
	public static bool IsEnabled;
}

public class RG_Login
{
	public string name;
}

public class RG_Friend
{
	public string id, firstName, lastName, userName, picUrl;
}

public class RG_User
{
	public class GameData
	{
		public Dictionary<string, string> attributes = new Dictionary<string, string>();
		public string GetAttribute(string key) { string v; return attributes.TryGetValue(key, out v) ? v : null; }
	}

	public string userName = string.Empty, firstName = string.Empty;
	public GameData gameData = new GameData();
	public bool IsFBLinked { get { return false; } }
	public bool IsFBLinkedWith(string fbId) { return false; }
}

// Hidden host object for the SDK's coroutines.
public class RGSDKRunner : MonoBehaviour
{
	static RGSDKRunner instance;
	public static RGSDKRunner Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("_RGSDK").AddComponent<RGSDKRunner>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}
}

public class RG_AsyncMenu
{
	public enum eMenuScreens { None, LoginScreen, AccountInfoScreen, CreateUserNameScreen, MultipleProfilesScreen, LinkAccountsScreen, SelectMapScreen, FriendListScreen }
	public enum eLevelType { OwnLevel, FriendLevel, MavisLevel, DracLevel }

	public const string FirstScene = "0LoadFirst";
	public static readonly RG_AsyncMenu Instance = new RG_AsyncMenu();
	public static bool IsGameReloaded, IsInReload, IsReloadFromProgressionReward;

	public bool IsOwnScene = true;
	public eLevelType LevelType = eLevelType.OwnLevel;
	public List<RG_Login> ValidLoginDetails = new List<RG_Login>();
	public bool IsFBLoggedIn { get { return false; } }
	public string FB_ID { get { return string.Empty; } }

	public static void Init() { RGPluginsLogs.Log("Async menu started: signed out"); }

	// Signed out, the SDK has no screen flow of its own to follow.
	public void ShowScreen(eMenuScreens screen) { }

	public void ConfigurePopup(string message, string title)
	{
		RGPluginsLogs.Log("Popup '" + title + "': " + message);
		Type popupType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("RG_PopUp")).FirstOrDefault(t => t != null);
		Object popup = popupType == null ? null : popupType.GetField("Ref").GetValue(null) as Object;
		if (popup != null)
			popupType.GetMethod("ShowPopUp").Invoke(popup, new object[] { title, message, "OK", null, null });
	}

	static void SignedOut(string action) { RGPluginsLogs.Log(action + ": not available, the account stays signed out"); }
	public void CreateLogin(object obj) { SignedOut("Create login"); }
	public void ToggleFBLogin(object obj) { SignedOut("Facebook login"); }
	public void TryFBLogin() { SignedOut("Facebook login"); }
	public void TryLinkFBAccount(object obj) { SignedOut("Link Facebook account"); }
	public void LoginWith(object obj) { SignedOut("Login"); }
	public void TrySaveAndUpdate(object obj) { SignedOut("Cloud save"); }
	public void TrySaveAndUpdate(bool force) { SignedOut("Cloud save"); }

	public void ReloadGame(object obj = null)
	{
		IsGameReloaded = true;
		IsInReload = true;
		RGPluginsLogs.Log("Reloading the game (" + LevelType + ")");
		RGSDKRunner.Instance.StartCoroutine(Reload());
	}

	// Waits a frame so the caller's settings after ReloadGame (LevelType, IsOwnScene) apply to the new load.
	static IEnumerator Reload()
	{
		yield return null;
		GameObject host = RGSDKRunner.Instance.gameObject;
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
			if (t != null && t.parent == null && t.gameObject != host)
				Object.Destroy(t.gameObject);
		Application.LoadLevel(FirstScene);
	}
}

public class RG_AsyncMultiplayer
{
	public enum RG_Friend_Status { Playing }

	public static readonly RG_AsyncMultiplayer Instance = new RG_AsyncMultiplayer();
	public static event Action<RG_User, Dictionary<string, object>, string> OnGetUserSavedDataSuccessEvent;
	public static event Action<int, string, string> OnGetUserSavedDataFailureEvent;
	public static event Action<RG_User, string> OnGetProfileSuccessEvent;
	public static event Action<int, string, string> OnGetProfileFailureEvent;

	public const int NotSignedIn = 401;
	public static bool IsLoginCreated { get { return false; } }
	public static string UserName { get { return string.Empty; } }
	public static string DisplayName { get { return string.Empty; } }
	public bool IsUserLoggedIn { get { return false; } }
	public RG_User CurrentPlayer = new RG_User();

	public static void Init() { RGPluginsLogs.Log("Async multiplayer: signed out"); }

	public void GetUserSavedData(string userName, string tag)
	{
		RGPluginsLogs.Log("Get saved data of '" + userName + "': not signed in");
		if (OnGetUserSavedDataFailureEvent != null) OnGetUserSavedDataFailureEvent(NotSignedIn, "Not signed in", tag);
	}

	public void GetFriendList(RG_Friend_Status status, int offset, int count, Action<List<RG_Friend>> callback)
	{
		RGPluginsLogs.Log("Friend list: not signed in, no friends");
		if (callback != null) callback(new List<RG_Friend>());
	}
}

public class RG_WWWRequest
{
	public delegate void OnSuccess(object result);
	public delegate void OnFailure(string error);

	readonly string url, name;
	readonly OnSuccess onSuccess;
	readonly OnFailure onFailure;

	public RG_WWWRequest(string url, string name, OnSuccess onSuccess, OnFailure onFailure)
	{
		this.url = url; this.name = name; this.onSuccess = onSuccess; this.onFailure = onFailure;
	}

	public void Start() { RGSDKRunner.Instance.StartCoroutine(Load()); }

	IEnumerator Load()
	{
		if (string.IsNullOrEmpty(url)) { if (onFailure != null) onFailure("No URL for " + name); yield break; }
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error)) { if (onSuccess != null) onSuccess(www.texture); }
		else if (onFailure != null) onFailure(www.error);
	}
}
