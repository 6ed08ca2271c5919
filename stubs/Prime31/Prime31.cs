// Stand-in for the Prime31 plug-ins' shared parts (not the real plug-ins): the manager that delivers their events on
// the next frame, EtceteraAndroid (notifications/toasts/review prompts write a log line), JSON helpers (via JsonTree), Utils.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	// The plug-ins answer on a later frame, as the native side does; this hidden object runs the queued answers.
	internal class P31Dispatcher : MonoBehaviour
	{
		static P31Dispatcher inst;
		static readonly List<Action> queue = new List<Action>();

		public static void Later(Action a)
		{
			if (inst == null)	// first use, or the engine was reset: answers meant for the old session are dropped
			{
				queue.Clear();
				var go = new GameObject("Prime31Manager");
				DontDestroyOnLoad(go);
				inst = go.AddComponent<P31Dispatcher>();
			}
			queue.Add(a);
		}

		void Update()
		{
			var now = queue.ToArray();
			queue.Clear();
			foreach (var a in now) a();
		}
	}

	public static class EtceteraAndroid
	{
		static int nextId;
		static void Log(string s) { Debug.Log(string.Format("[EtceteraAndroid {0:yyyy-MM-dd HH:mm:ss}] {1}", DateTime.Now, s)); }

		public static void enableImmersiveMode(bool on) { }
		public static void showToast(string text, bool useShortDuration) { Log("toast: " + text); }
		public static void askForReviewNow(string title, string message, bool isAmazonAppStore) { Log("review prompt: " + title + " / " + message); }
		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
		{ Log("review prompt scheduled: " + title + " / " + message); }

		// Logs the notification with the time it would fire and returns its id.
		public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
		{
			int id = nextId++;
			Log(string.Format("notification {0} at {1:yyyy-MM-dd HH:mm:ss}: {2} - {3}", id, DateTime.Now.AddSeconds(secondsFromNow), title, subtitle));
			return id;
		}
		public static void cancelNotification(int notificationId) { Log("cancel notification " + notificationId); }
		public static void cancelAllNotifications() { Log("cancel all notifications"); }
	}

	public static class JsonExtensions
	{
		public static Dictionary<string, object> dictionaryFromJson(this string json) { return JsonTree.Parse(json) as Dictionary<string, object>; }
	}

	public static class Utils
	{
		public static void logObject(object obj) { Debug.Log(obj == null ? "null" : obj.ToString()); }
	}
}

// Prime31's MiniJSON helper as AmazonS3 calls it: a JSON object as a Hashtable (empty when the text is not one).
public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string json)
	{
		var h = new Hashtable();
		var d = JsonTree.Parse(json) as Dictionary<string, object>;
		if (d != null) foreach (var kv in d) h[kv.Key] = kv.Value;
		return h;
	}
}
