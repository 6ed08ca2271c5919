// Stand-in for the Unity engine (not the real engine): Application, PlayerPrefs (a JSON file in the data folder), Debug, Screen, SystemInfo, Input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, MetroPlayerX86 = 18, WSAPlayerX64 = 19, MetroPlayerX64 = 19, WSAPlayerARM = 20, MetroPlayerARM = 20, WP8Player = 21, BB10Player = 22, BlackBerryPlayer = 22, TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSM = 26, XboxOne = 27, SamsungTVPlayer = 28 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum SystemLanguage { English = 10, Unknown = 42 }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class Application
	{
		internal static int levelIndex = -1; internal static string levelName = ""; internal static bool loading, quitRequested;
		internal static List<string> scenes;
		internal static void ResetState() { levelIndex = -1; levelName = ""; loading = false; quitRequested = false; scenes = null; }
		// Build order of scenes: Resources/Scenes/scenes.txt, one scene name a line.
		internal static List<string> Scenes
		{
			get
			{
				if (scenes != null) return scenes;
				string f = Path.Combine(EngineHost.ResourcesPath, "Scenes", "scenes.txt");
				return scenes = File.Exists(f) ? File.ReadAllLines(f).Select(s => s.Trim()).Where(s => s != "" && !s.StartsWith("#")).ToList() : new List<string>();
			}
		}
		internal static int SceneIndex(string name) => Scenes.IndexOf(name);
		static string SceneName(int i) => i >= 0 && i < Scenes.Count ? Scenes[i] : null;

		public static bool isPlaying => true;
		public static bool isEditor => false;
		/// <summary>
		/// Always Android in this stub, whatever the machine, while Unity reports the platform the
		/// player really runs on; any code that branches on the platform takes its Android path
		/// here.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static int loadedLevel => levelIndex;
		public static string loadedLevelName => levelName;
		public static NetworkReachability internetReachability => EngineHost.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		/// <summary>
		/// Comes from the PLAYER_DATA_DIR environment variable, or else a PlayerData folder under
		/// the working directory, and the folder is created on every read; Unity gives a fixed
		/// folder for each platform that does not depend on the working directory.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string d = Environment.GetEnvironmentVariable("PLAYER_DATA_DIR");
				if (string.IsNullOrEmpty(d)) d = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
				Directory.CreateDirectory(d); return d;
			}
		}
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string bundleIdentifier => "com.game.park";

		public static void LoadLevel(string name) => Engine.RequestLoad(name, false, null);
		public static void LoadLevel(int index) => LoadLevel(SceneName(index));
		public static void LoadLevelAdditive(string name) => Engine.RequestLoad(name, true, null);
		public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Engine.RequestLoad(name, false, op); return op; }
		public static AsyncOperation LoadLevelAsync(int index) => LoadLevelAsync(SceneName(index));
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { var op = new AsyncOperation(); Engine.RequestLoad(name, true, op); return op; }
		public static bool CanStreamedLevelBeLoaded(string name) => Views.SceneExists(name);
		/// <summary>
		/// Only sets a flag and writes a log line in this stub; Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
		/// <summary>
		/// Only logs the address, unlike Unity, which hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string m, string st, LogType t) => logMessageReceived?.Invoke(m, st, t);
	}

	/// <summary>
	/// Kept as one JSON file under persistentDataPath with int, float and string sections, where
	/// Unity uses the platform's own store (the registry, a plist or shared preferences).
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, object> D { get { if (data == null) Reload(); return data; } }
		internal static void Reload()
		{
			data = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			try
			{
				var j = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(FilePath));
				if (j.TryGetValue("int", out var i)) foreach (var kv in i) data[kv.Key] = kv.Value.GetInt32();
				if (j.TryGetValue("float", out var f)) foreach (var kv in f) data[kv.Key] = kv.Value.GetSingle();
				if (j.TryGetValue("string", out var s)) foreach (var kv in s) data[kv.Key] = kv.Value.GetString();
			}
			catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
		}
		public static void Save()
		{
			var j = new Dictionary<string, Dictionary<string, object>> { ["int"] = new(), ["float"] = new(), ["string"] = new() };
			foreach (var kv in D) j[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(j, new JsonSerializerOptions { WriteIndented = true }));
		}
		public static void SetInt(string key, int v) => D[key] = v;
		public static void SetString(string key, string v) => D[key] = v ?? "";
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int def) => D.TryGetValue(key, out var v) && v is int i ? i : def;
		public static float GetFloat(string key, float def) => D.TryGetValue(key, out var v) && v is float f ? f : def;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string def) => D.TryGetValue(key, out var v) && v is string s ? s : def;
		public static bool HasKey(string key) => D.ContainsKey(key);
		public static void DeleteKey(string key) => D.Remove(key);
		public static void DeleteAll() => D.Clear();
	}

	public static class Debug
	{
		static void Write(LogType t, object m)
		{
			string s = m?.ToString() ?? "Null";
			if (t == LogType.Error || t == LogType.Exception) EngineHost.Errors.Add(s);
			EngineHost.LogWriter?.WriteLine(t == LogType.Log ? s : t + ": " + s);
			// The stack trace passed to logMessageReceived is always empty in this stub, where
			// Unity normally passes the trace of the logging call.
			Application.RaiseLog(s, "", t);
		}
		public static void Log(object m) => Write(LogType.Log, m);
		/// <summary>
		/// The context object is ignored here; Unity uses it to point at that object from the
		/// editor console.
		/// </summary>
		public static void Log(object m, Object context) => Write(LogType.Log, m);
		public static void LogWarning(object m) => Write(LogType.Warning, m);
		public static void LogWarning(object m, Object context) => Write(LogType.Warning, m);
		public static void LogError(object m) => Write(LogType.Error, m);
		public static void LogError(object m, Object context) => Write(LogType.Error, m);
		public static void LogException(Exception e) => Write(LogType.Exception, e);
	}

	public struct Resolution { public int width, height, refreshRate; }
	public static class Screen
	{
		/// <summary>
		/// A fixed 1280×720 unless the host sets it, where Unity reports the real window or display
		/// size.
		/// </summary>
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Derived here from a SHA-1 of the machine and user names, so it stays the same for one
		/// account on one machine; Unity takes its identifier from the device or the operating
		/// system.
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				using var sha = System.Security.Cryptography.SHA1.Create();
				var h = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
			}
		}
		/// <summary>
		/// Fixed values, not read from the hardware as Unity does.
		/// </summary>
		public static string deviceModel => "Desktop stand-in";
		public static int systemMemorySize => 4096;
		public static int graphicsMemorySize => 1024;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// One queued frame of input: the touches of that frame plus mouse and key changes.
		internal class Frame { public Touch[] touches = new Touch[0]; public Vector3? mouse; public int? mouseDown, mouseUp; public KeyCode? keyDown, keyUp; public System.Action ui; }
		internal static readonly Queue<Frame> queue = new Queue<Frame>();
		static Touch[] cur = new Touch[0];
		static readonly HashSet<int> mHeld = new HashSet<int>(), mDown = new HashSet<int>(), mUp = new HashSet<int>();
		static readonly HashSet<KeyCode> kHeld = new HashSet<KeyCode>(), kDown = new HashSet<KeyCode>(), kUp = new HashSet<KeyCode>();
		static Vector3 mouse, lastMouse;
		internal static void Reset() { queue.Clear(); cur = new Touch[0]; mHeld.Clear(); mDown.Clear(); mUp.Clear(); kHeld.Clear(); kDown.Clear(); kUp.Clear(); }
		internal static void NextFrame()
		{
			mDown.Clear(); mUp.Clear(); kDown.Clear(); kUp.Clear(); lastMouse = mouse; cur = new Touch[0];
			if (queue.Count == 0) return;
			var f = queue.Dequeue();
			cur = f.touches;
			if (f.mouse.HasValue) mouse = f.mouse.Value;
			if (f.mouseDown.HasValue) { mDown.Add(f.mouseDown.Value); mHeld.Add(f.mouseDown.Value); }
			if (f.mouseUp.HasValue) { mUp.Add(f.mouseUp.Value); mHeld.Remove(f.mouseUp.Value); }
			if (f.keyDown.HasValue) { kDown.Add(f.keyDown.Value); kHeld.Add(f.keyDown.Value); }
			if (f.keyUp.HasValue) { kUp.Add(f.keyUp.Value); kHeld.Remove(f.keyUp.Value); }
			f.ui?.Invoke();
		}
		public static bool touchSupported => true;
		public static int touchCount => cur.Length;
		public static Touch[] touches => (Touch[])cur.Clone();
		public static Touch GetTouch(int i) => cur[i];
		public static Vector3 mousePosition => mouse;
		/// <summary>
		/// Never changes in this stub, unlike Unity, which reads the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration => new Vector3(0, 0, -1);
		public static bool GetMouseButton(int b) => mHeld.Contains(b);
		public static bool GetMouseButtonDown(int b) => mDown.Contains(b);
		public static bool GetMouseButtonUp(int b) => mUp.Contains(b);
		public static bool GetKey(KeyCode k) => kHeld.Contains(k);
		public static bool GetKeyDown(KeyCode k) => kDown.Contains(k);
		public static bool GetKeyUp(KeyCode k) => kUp.Contains(k);
		static KeyCode Key(string n) => Enum.TryParse<KeyCode>(n.Replace(" ", ""), true, out var k) ? k : n == "escape" ? KeyCode.Escape : KeyCode.None;
		/// <summary>
		/// Only Fire1 answers here, as the left mouse button held down, and any other name gives
		/// false; Unity throws an ArgumentException for a button that is not set up in its input
		/// manager.
		/// </summary>
		public static bool GetButton(string n) => n == "Fire1" ? GetMouseButton(0) : false;
		/// <summary>
		/// Only the mouse axes move: 0.1 times the mouse change since the previous frame, so 30
		/// pixels to the right reads 3. Every other name, Horizontal included, reads 0 here, while
		/// Unity takes those axes from keys or sticks.
		/// </summary>
		public static float GetAxis(string n) => n == "Mouse X" ? (mouse.x - lastMouse.x) * 0.1f : n == "Mouse Y" ? (mouse.y - lastMouse.y) * 0.1f : 0f;
		public static string[] GetJoystickNames() => new string[0];
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, Quote = 39, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}
