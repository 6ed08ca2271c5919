// Stand-in for the Unity engine (not the real engine): the host API that the start (Player/) and the tests drive.
//
//   EngineHost.Boot("Splash")         load every *.dll beside the program for type lookup, reset the engine (objects, time, input),
//                                     reload PlayerPrefs from the data folder, then load the scene view Resources/Scenes/Splash.view
//   EngineHost.Step()                 run one frame (FrameTime seconds of game time, scaled by Time.timeScale)
//   EngineHost.Run(10f)               run frames until 10 s of frame time have passed (stops early once Application.Quit was called)
//   EngineHost.FrameTime              seconds per frame (default 1/30); while a WWW request is in flight a frame also waits up to
//                                     that long in real time, so game-time timeouts stay close to real time
//   EngineHost.QuitRequested          true after Application.Quit()
//   EngineHost.Quit()                 OnApplicationQuit to all behaviours, destroy every object, save PlayerPrefs
//   EngineHost.Pause(true|false)      OnApplicationPause(paused) then OnApplicationFocus(!paused) to all behaviours (pausing saves PlayerPrefs)
//   EngineHost.Find("A/B/C")          an object by hierarchy path or by name: active objects first, then inactive ones; null if none
//   EngineHost.AllObjects()           every live scene object (prefab templates excluded)
//   EngineHost.Touch(x, y)            a tap at screen pixels (origin bottom-left): touch Began + mouse button 0 down on the next frame,
//                                     Ended + mouse up on the frame after
//   EngineHost.Drag(x1, y1, x2, y2)   Began at 1, Moved over several frames, Ended at 2 (mouse button 0 mirrored)
//   EngineHost.DragUntil(x, y, left)  a drag played at once (ten frames) that asks left() each frame how far it still has to go
//   EngineHost.TwoFinger(...)         two touches moving from their start to their end points (pinch / two-finger drag)
//   EngineHost.PressKey(KeyCode.Escape)  GetKeyDown on the next frame, GetKeyUp on the one after
//   EngineHost.InputPending           queued input frames not yet played
//   EngineHost.GuiShown               the IMGUI buttons and labels the last frame's OnGUI pass drew: kind, text, rect (GUI's origin, top left)
//   EngineHost.ResourcesPath          the Resources folder (default <program dir>/Resources)
//   EngineHost.LogWriter / Errors     where Debug.Log* lines go (default stdout) / every error and exception logged since Boot
//   EngineHost.InternetReachable      what Application.internetReachability reports (default true)
// The data folder (PlayerPrefs.json and Application.persistentDataPath) is $PLAYER_DATA_DIR, else ./PlayerData.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static TextWriter LogWriter { get; set; } = Console.Out;
		public static readonly List<string> Errors = new List<string>();
		public static bool InternetReachable { get; set; } = true;
		public static float FrameTime { get; set; } = 1f / 30f;
		internal static readonly SemaphoreSlim NetSignal = new SemaphoreSlim(0);

		public static void Boot(string firstScene)
		{
			var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
				if (!loaded.Contains(Path.GetFileNameWithoutExtension(f)))
					try { Assembly.LoadFrom(f); } catch (Exception) { }
			Engine.Reset(); Resources.Clear(); Views.Clear(); Input.Reset(); Errors.Clear();
			PlayerPrefs.Reload();
			Application.LoadLevel(firstScene);
		}

		public static void Step()
		{
			while (NetSignal.CurrentCount > 0) NetSignal.Wait(0);
			if (WWW.pending > 0) NetSignal.Wait(TimeSpan.FromSeconds(FrameTime));
			Engine.Step(FrameTime);
		}
		public static void Run(float seconds)
		{
			for (double t = 0; t < seconds - 1e-4 && !QuitRequested; t += FrameTime) Step();
		}
		public static bool QuitRequested => Application.quitRequested;
		public static void Quit()
		{
			foreach (var b in Engine.Behaviours()) if (b is MonoBehaviour) Messages.Call(b, "OnApplicationQuit");
			foreach (var g in Engine.Roots().ToList()) Engine.DestroyNow(g);
			PlayerPrefs.Save();
			Application.quitRequested = true;
		}
		public static void Pause(bool paused)
		{
			foreach (var b in Engine.Behaviours()) if (b is MonoBehaviour && b.go.activeInHierarchy) Messages.Call(b, "OnApplicationPause", paused, true);
			foreach (var b in Engine.Behaviours()) if (b is MonoBehaviour && b.go.activeInHierarchy) Messages.Call(b, "OnApplicationFocus", !paused, true);
			if (paused) PlayerPrefs.Save();
		}

		public static GameObject Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			var g = Engine.FindActive(path) ?? FindShown(path);
			if (g != null) return g;
			var live = Engine.Live().ToList();
			if (!path.Contains('/')) return live.FirstOrDefault(x => x.name == path);
			string p = path.TrimStart('/'); int i = p.IndexOf('/');
			string first = p.Substring(0, i), rest = p.Substring(i + 1);
			foreach (var x in live.Where(x => x.name == first).OrderBy(x => x.tr.parentField == null ? 0 : 1))
			{ var t = x.tr.Find(rest); if (t != null) return t.go; }
			return null;
		}
		// A path through shown objects only; "name[n]" takes the n-th shown one of that name (copies in a list share a name), e.g. "Grid/ItemTemplate[2]".
		static GameObject FindShown(string path)
		{
			Transform hit = null;
			foreach (string part in path.Trim('/').Split('/'))
			{
				var m = System.Text.RegularExpressions.Regex.Match(part, @"^(.*)\[(\d+)\]$");
				string name = m.Success ? m.Groups[1].Value : part;
				var level = hit == null ? Engine.Live().Where(x => x.name == name).OrderBy(x => x.tr.parentField == null ? 0 : 1).Select(x => x.tr) : Enumerable.Range(0, hit.childCount).Select(hit.GetChild);
				hit = level.Where(t => t.name == name && t.go.activeInHierarchy).Skip(m.Success ? int.Parse(m.Groups[2].Value) - 1 : 0).FirstOrDefault();
				if (hit == null) return null;
			}
			return hit?.go;
		}
		public static IEnumerable<GameObject> AllObjects() => Engine.Live();

		static Touch T(Vector2 p, TouchPhase ph, Vector2 d, int id = 0) => new Touch { fingerId = id, position = p, rawPosition = p, deltaPosition = d, phase = ph, tapCount = 1, deltaTime = FrameTime };
		static void Enqueue(Touch[] ts, Vector2 mouse, int? down, int? up) => Input.queue.Enqueue(new Input.Frame { touches = ts, mouse = mouse, mouseDown = down, mouseUp = up });
		public static void Touch(float x, float y)
		{
			var p = new Vector2(x, y);
			Enqueue(new[] { T(p, TouchPhase.Began, Vector2.zero) }, p, 0, null);
			Enqueue(new[] { T(p, TouchPhase.Ended, Vector2.zero) }, p, null, 0);
		}
		public static void Drag(float x1, float y1, float x2, float y2) => Drag(x1, y1, x2, y2, 8);
		public static void Drag(float x1, float y1, float x2, float y2, int moveFrames)
		{
			Vector2 a = new Vector2(x1, y1), b = new Vector2(x2, y2), last = a;
			Enqueue(new[] { T(a, TouchPhase.Began, Vector2.zero) }, a, 0, null);
			for (int i = 1; i <= moveFrames; i++) { var p = Vector2.Lerp(a, b, i / (float)moveFrames); Enqueue(new[] { T(p, TouchPhase.Moved, p - last) }, p, null, null); last = p; }
			Enqueue(new[] { T(b, TouchPhase.Ended, Vector2.zero) }, b, null, 0);
		}
		// Began at (x, y); each of the moves goes its share of what left() says is still to go (in pixels: the end may move, or
		// the drag turn the view); Ended where the last move put it.
		public static void DragUntil(float x, float y, Func<Vector2> left, int moveFrames = 8)
		{
			Vector2 p = new Vector2(x, y), d;
			Enqueue(new[] { T(p, TouchPhase.Began, Vector2.zero) }, p, 0, null); Step();
			for (int i = moveFrames; i > 0; i--) { d = left() / i; p += d; Enqueue(new[] { T(p, TouchPhase.Moved, d) }, p, null, null); Step(); }
			Enqueue(new[] { T(p, TouchPhase.Ended, Vector2.zero) }, p, null, 0); Step();
		}
		public static void TwoFinger(float ax1, float ay1, float bx1, float by1, float ax2, float ay2, float bx2, float by2, int moveFrames = 8)
		{
			Vector2 a1 = new Vector2(ax1, ay1), b1 = new Vector2(bx1, by1), a2 = new Vector2(ax2, ay2), b2 = new Vector2(bx2, by2), la = a1, lb = b1;
			Input.queue.Enqueue(new Input.Frame { touches = new[] { T(a1, TouchPhase.Began, Vector2.zero, 0), T(b1, TouchPhase.Began, Vector2.zero, 1) } });
			for (int i = 1; i <= moveFrames; i++)
			{
				float f = i / (float)moveFrames; Vector2 pa = Vector2.Lerp(a1, a2, f), pb = Vector2.Lerp(b1, b2, f);
				Input.queue.Enqueue(new Input.Frame { touches = new[] { T(pa, TouchPhase.Moved, pa - la, 0), T(pb, TouchPhase.Moved, pb - lb, 1) } }); la = pa; lb = pb;
			}
			Input.queue.Enqueue(new Input.Frame { touches = new[] { T(a2, TouchPhase.Ended, Vector2.zero, 0), T(b2, TouchPhase.Ended, Vector2.zero, 1) } });
		}
		// A UI event (an NGUI click) delivered inside the next frame, as NGUI's camera does in its Update.
		public static void UiEvent(Action a) => Input.queue.Enqueue(new Input.Frame { ui = a });
		public static void PressKey(KeyCode k)
		{
			Input.queue.Enqueue(new Input.Frame { keyDown = k });
			Input.queue.Enqueue(new Input.Frame { keyUp = k });
		}
		public static int InputPending => Input.queue.Count;
		public static IEnumerable<(string kind, string text, Rect at)> GuiShown => GUI.shown;
	}
}
