// Stand-in for the Unity engine (not the real engine): UnityEngine.SocialPlatforms — the local user is always signed out.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string id { get; } }
	public interface ILocalUser : IUserProfile { void Authenticate(Action<bool> callback); IUserProfile[] friends { get; } }
	public interface ISocialPlatform { ILocalUser localUser { get; } void ReportProgress(string id, double progress, Action<bool> callback); void ReportScore(long score, string board, Action<bool> callback); void ShowAchievementsUI(); void ShowLeaderboardUI(); }

	internal class SignedOutUser : ILocalUser
	{
		public string id => "";
		public IUserProfile[] friends => new IUserProfile[0];
		public void Authenticate(Action<bool> cb) { Debug.Log("Social: sign-in unavailable (signed out)"); cb?.Invoke(false); }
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
	}
}
