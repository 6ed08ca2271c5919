// Stand-in for the Unity engine (not the real engine): UnityEngine.SocialPlatforms — the local user is always signed out.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string userName { get; } string id { get; } bool isFriend { get; } }
	public interface ILocalUser : IUserProfile { void Authenticate(Action<bool> callback); bool authenticated { get; } bool underage { get; } IUserProfile[] friends { get; } void LoadFriends(Action<bool> callback); }
	public interface IAchievement { string id { get; set; } double percentCompleted { get; set; } bool completed { get; } void ReportProgress(Action<bool> callback); }
	public interface ISocialPlatform { ILocalUser localUser { get; } void ReportProgress(string id, double progress, Action<bool> callback); void ReportScore(long score, string board, Action<bool> callback); void ShowAchievementsUI(); void ShowLeaderboardUI(); }

	internal class SignedOutUser : ILocalUser
	{
		public string userName => ""; public string id => ""; public bool isFriend => false; public bool authenticated => false; public bool underage => false;
		public IUserProfile[] friends => new IUserProfile[0];
		public void Authenticate(Action<bool> cb) { Debug.Log("Social: sign-in unavailable (signed out)"); cb?.Invoke(false); }
		public void LoadFriends(Action<bool> cb) => cb?.Invoke(false);
	}
	internal class OfflinePlatform : ISocialPlatform
	{
		public ILocalUser localUser { get; } = new SignedOutUser();
		public void ReportProgress(string id, double p, Action<bool> cb) => cb?.Invoke(false);
		public void ReportScore(long s, string b, Action<bool> cb) => cb?.Invoke(false);
		public void ShowAchievementsUI() { } public void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new OfflinePlatform();
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string id, double progress, Action<bool> callback) => Active.ReportProgress(id, progress, callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
	}
}
