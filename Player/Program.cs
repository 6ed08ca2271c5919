// The start: plays the engine's host. Loads the first scene view, runs the player loop and reads
// commands on standard input, one a line (see README "Start the game").
using System;
using System.Globalization;
using System.Linq;
using LocalServices;
using UnityEngine;

public static class Program
{
	public const string FirstScene = "0LoadFirst";

	// The world clock that the local time server answers moves on with the game's time: a `wait` is
	// that much time passing, and it stays passed across restarts (kept in the data folder).
	static readonly System.Diagnostics.Stopwatch wallClock = System.Diagnostics.Stopwatch.StartNew();
	static double clockAhead;
	static string ClockFile => System.IO.Path.Combine(Application.persistentDataPath, "clock.txt");
	static double ClockAheadNow => clockAhead + Time.realtimeSinceStartup - wallClock.Elapsed.TotalSeconds;

	public static void Main(string[] args)
	{
		if (System.IO.File.Exists(ClockFile)) clockAhead = double.Parse(System.IO.File.ReadAllText(ClockFile), CultureInfo.InvariantCulture);
		LocalServer.Clock = () => DateTime.Now.AddSeconds(ClockAheadNow);
		if (!args.Contains("--offline")) LocalServer.Start();
		// The asset-bundle server address: the local server unless RESOURCES_URL names another (never the code's own).
		RESOURCES.URL = Environment.GetEnvironmentVariable("RESOURCES_URL") ?? "http://127.0.0.1:" + LocalServer.DefaultPort + "/";
		EngineHost.Boot(FirstScene);
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try { if (!Command(line.Trim())) break; }
			catch (Exception e) { Console.WriteLine("! " + e.Message); }
		}
		EngineHost.Quit();
		LocalServer.Stop();
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		System.IO.File.WriteAllText(ClockFile, ClockAheadNow.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>Runs one command; false ends the run.</summary>
	public static bool Command(string line)
	{
		string[] word = line.Split(' ', 2);
		string rest = word.Length > 1 ? word[1].Trim() : "";
		float[] n = word[0] is "click" or "tapon" or "dragon" or "slide" or "key" or "server" ? new float[0] : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
			.Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		switch (word[0])
		{
			case "": break;
			case "wait": EngineHost.Run(n.Length > 0 ? n[0] : 1f); break;
			case "click":
				GameObject target = EngineHost.Find(rest);
				if (target == null) Console.WriteLine("! nothing at " + rest);
				else { UICamera.Click(target); EngineHost.Run(0.5f); }
				break;
			case "slide": // slide PATH VALUE
				int cut = rest.LastIndexOf(' ');
				GameObject slider = cut > 0 ? EngineHost.Find(rest.Substring(0, cut)) : null;
				if (slider == null) Console.WriteLine("! nothing at " + rest);
				else { UICamera.Slide(slider, float.Parse(rest.Substring(cut + 1), CultureInfo.InvariantCulture)); EngineHost.Run(0.5f); }
				break;
			case "tap": EngineHost.Touch(n[0], n[1]); EngineHost.Run(0.5f); break;
			case "tapon":
				GameObject seen = EngineHost.Find(rest);
				if (seen == null) { Console.WriteLine("! nothing at " + rest); break; }
				Vector3 point = ShowsAt(seen);
				EngineHost.Touch(point.x, point.y); EngineHost.Run(0.5f);
				break;
			case "drag": EngineHost.Drag(n[0], n[1], n[2], n[3]); EngineHost.Run(0.5f); break;
			case "twofinger": EngineHost.TwoFinger(n[0], n[1], n[2], n[3], n[4], n[5], n[6], n[7]); EngineHost.Run(0.5f); break; // A1 B1 -> A2 B2
			case "dragon": // dragon PATH -> PATH2, or dragon PATH by DX DY (pixels)
				string[] ends = rest.Split(new[] { " -> ", " by " }, StringSplitOptions.None);
				GameObject from = EngineHost.Find(ends[0].Trim()), to = ends.Length > 1 && rest.Contains(" -> ") ? EngineHost.Find(ends[1].Trim()) : null;
				if (from == null || ends.Length < 2 || to == null && rest.Contains(" -> ")) { Console.WriteLine("! nothing at " + rest); break; }
				Vector3 a = ShowsAt(from), grip = Vector3.zero;
				// The finger holds the object where the touch meets it, so it ends where that grip puts the object on the other one.
				if (to != null && from.GetComponent<Collider>() is Collider body && body.Raycast(Camera.main.ScreenPointToRay(a), out RaycastHit hit, float.MaxValue)) { grip = from.transform.position - hit.point; }
				// Toward another, the finger looks each frame where that shows (it may move, or the drag turn the view); the drag's ten
				// frames end the command's half second, so the next command finds it standing there.
				if (to != null)
				{
					EngineHost.Run(0.5f - 10 * EngineHost.FrameTime);
					EngineHost.DragUntil(a.x, a.y, () => (Vector2)(Camera.main.WorldToScreenPoint(to.transform.position - grip) - Seen(from, from.transform.position - grip)));
					break;
				}
				Vector3 b = a + new Vector3(float.Parse(ends[1].Split(' ')[0], CultureInfo.InvariantCulture), float.Parse(ends[1].Split(' ')[1], CultureInfo.InvariantCulture), 0f);
				EngineHost.Drag(a.x, a.y, b.x, b.y); EngineHost.Run(0.5f);
				break;
			case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); EngineHost.Run(0.5f); break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); EngineHost.Run(0.5f); break;
			case "server": if (rest == "stop") LocalServer.Stop(); else LocalServer.Start(); break;
			case "screen": Console.Write(Screen()); break;
			case "quit": EngineHost.Pause(true); EngineHost.Step(); return false;	// a phone sends an app to the background (the game saves in its next frame) before closing it
			default: Console.WriteLine("! unknown command " + word[0]); break;
		}
		return true;
	}

	// Where a scene object shows on the screen: a point of it that nothing (a passer-by) stands in front of.
	static Vector3 ShowsAt(GameObject seen)
	{
		if (seen.GetComponent<Collider>() is Collider shape)
		{
			Bounds box = shape.bounds; Vector3 e = box.extents * 0.5f;
			foreach (Vector3 p in new[] { seen.transform.position, box.center, box.center + new Vector3(0, e.y, 0), box.center - new Vector3(e.x, 0, 0),
				box.center + new Vector3(e.x, 0, 0), box.center - new Vector3(0, 0, e.z), box.center + new Vector3(0, 0, e.z) })
			{
				Vector3 at = Camera.main.WorldToScreenPoint(p);
				GameObject first = UICamera.TouchedObject(Camera.main, at);
				if (first != null && Within(first.transform, seen.transform)) return at;
			}
		}
		return Seen(seen, seen.transform.position);
	}

	// Where a point of a scene object shows: through the camera holding it (a HUD piece), else the main camera.
	static Vector3 Seen(GameObject go, Vector3 point)
	{
		return (NGUITools.FindInParents<Camera>(go) ?? Camera.main).WorldToScreenPoint(point);
	}

	static bool Within(Transform part, Transform whole)
	{
		for (; part != null; part = part.parent) if (part == whole) return true;
		return false;
	}

	/// <summary>What the screen would show: the open menus, the texts of the active labels and the IMGUI buttons and labels.</summary>
	public static string Screen()
	{
		var text = new System.Text.StringBuilder();
		text.AppendLine("== scene " + Application.loadedLevelName);
		foreach (GameObject go in EngineHost.AllObjects().Where(g => g.activeInHierarchy))
		{
			foreach (MonoBehaviour menu in go.GetComponents<MonoBehaviour>())
				if (menu.GetType().GetProperty("isOpen")?.GetValue(menu) is true)
					text.AppendLine("[menu] " + menu.GetType().Name + " open");
			foreach (UILabel label in go.GetComponents<UILabel>())
				if (label.enabled && !string.IsNullOrEmpty(label.text))
					text.AppendLine(Path(go) + ": " + label.text.Replace("\n", " / "));
			foreach (tk2dTextMesh mesh in go.GetComponents<tk2dTextMesh>())
				if (mesh.enabled && !string.IsNullOrEmpty(mesh.text))
					text.AppendLine(Path(go) + ": " + mesh.text.Replace("\n", " / "));
		}
		// The IMGUI panel's buttons and labels, each with the point of the screen (from the bottom left, as `tap` takes it) at its middle.
		foreach (var (kind, label, at) in EngineHost.GuiShown)
			text.AppendLine($"[{kind}] {label.Replace("\n", " / ")} at {at.center.x:0} {UnityEngine.Screen.height - at.center.y:0}");
		return text.ToString();
	}

	static string Path(GameObject go)
	{
		return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
	}
}
