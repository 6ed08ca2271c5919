// Stand-in for Prime31's Facebook plug-in (not the real plug-in): the session stays logged out; logins fail through
// FacebookManager.loginFailedEvent, and requests and posts call back with an error, on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;

namespace Prime31
{
	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();
		const string NoSession = "not logged in to Facebook";

		public void getSessionPermissionsOnServer(Action<string, List<string>> completionHandler) { P31Dispatcher.Later(() => completionHandler(NoSession, new List<string>())); }
		public void checkSessionValidityOnServer(Action<bool> completionHandler) { P31Dispatcher.Later(() => completionHandler(false)); }
		public void graphRequest(string graphPath, Action<string, object> completionHandler) { Fail(completionHandler); }
		public void postMessage(string message, Action<string, object> completionHandler) { Fail(completionHandler); }
		public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler) { Fail(completionHandler); }
		static void Fail(Action<string, object> h) { if (h != null) P31Dispatcher.Later(() => h(NoSession, null)); }
	}

	public static class FacebookCombo
	{
		/// <summary>
		/// init, logout and the share dialog only log or do nothing here, and sessionOpenedEvent is
		/// never raised; Prime31's plug-in starts and ends a native Facebook session and shows the
		/// native dialog.
		/// </summary>
		public static void init() { }
		public static string getAppLaunchUrl() { return null; }
		public static List<string> getSessionPermissions() { return new List<string>(); }
		public static void showFacebookShareDialog(Dictionary<string, object> parameters) { Debug.Log("[Facebook] share dialog not available"); }
		public static void loginWithReadPermissions(string[] permissions) { FacebookManager.Login(); }
		public static void logout() { }
	}

	public static class FacebookAndroid
	{
		public static void loginWithPublishPermissions(string[] permissions) { FacebookManager.Login(); }
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		internal static void Login()
		{
			Debug.Log("[Facebook] login: not available, staying logged out");
			P31Dispatcher.Later(() => loginFailedEvent?.Invoke(new P31Error { message = "Facebook login not available" }));
		}
	}
}

namespace P31RestKit
{
	public class P31Error { public string message; public override string ToString() { return message; } }
}
