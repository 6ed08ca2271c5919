// Stand-in for Prime31's Google Play Game Services plug-in (not the real plug-in): the player stays signed out;
// sign-in attempts fail through GPGManager.authenticationFailedEvent on the next frame; achievements and scores
// are not sent.
using System;
using UnityEngine;
using Prime31;

public static class PlayGameServices
{
	public static void enableDebugLog(bool on) { }
	public static bool isSignedIn() { return false; }
	public static void authenticate()
	{
		Debug.Log("[PlayGameServices] authenticate: not available, staying signed out");
		P31Dispatcher.Later(() => GPGManager.OnAuthFailed("sign-in not available"));
	}
	public static void signOut() { }
	public static void showAchievements() { }
	public static void showLeaderboard(string leaderboardId) { }
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { }
	public static void incrementAchievement(string achievementId, int numSteps) { }
	public static void submitScore(string leaderboardId, long score, string scoreTag) { }
}

public static class GPGManager
{
	public static event Action<string> authenticationFailedEvent;
	internal static void OnAuthFailed(string error) { authenticationFailedEvent?.Invoke(error); }
}
