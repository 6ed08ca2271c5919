// Stand-in for the Unity engine (not the real engine): immediate-mode GUI, GUI elements, Gizmos and Handheld — they keep state and draw nothing;
// IMGUI buttons answer the mouse (and the touches mirrored on it) as Unity's do, and its buttons and labels are listed for the start's `screen`.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
	public enum TextClipping { Overflow, Clip }
	public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, DragUpdated, DragPerform, DragExited, Ignore, Used, ValidateCommand, ExecuteCommand, ContextClick = 16 }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Font : Object { public Material material; public Font() { } }
	public class RectOffset { public int left, right, top, bottom; public RectOffset() { } }
	public class GUIStyleState { public Texture2D background; }
	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset();
		public Font font; public int fontSize; public FontStyle fontStyle; public TextAnchor alignment; public bool wordWrap, richText = true;
		public GUIStyle() { }
		public static GUIStyle none => new GUIStyle();
		public float lineHeight => fontSize > 0 ? fontSize : 13;
	}
	public class GUISkin : ScriptableObject, IEnumerable
	{
		public GUIStyle box = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(), button = new GUIStyle(), toggle = new GUIStyle(), window = new GUIStyle(), horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle(), verticalSlider = new GUIStyle(), verticalSliderThumb = new GUIStyle(), horizontalScrollbar = new GUIStyle(), verticalScrollbar = new GUIStyle(), scrollView = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
		IEnumerable<GUIStyle> All() { yield return box; yield return label; yield return textField; yield return textArea; yield return button; yield return toggle; yield return window; yield return horizontalSlider; yield return horizontalSliderThumb; yield return verticalSlider; yield return verticalSliderThumb; yield return horizontalScrollbar; yield return verticalScrollbar; yield return scrollView; foreach (var s in customStyles) yield return s; }
		public IEnumerator GetEnumerator() => All().GetEnumerator();
	}
	public class GUIContent
	{
		public string text = "", tooltip = ""; public Texture image;
		public GUIContent() { }
		public static GUIContent none => new GUIContent();
	}
	public class Event
	{
		/// <summary>
		/// One shared Event that always exists; in Unity Event.current is null outside OnGUI, so
		/// reading it elsewhere works here where it would fail there.
		/// </summary>
		public static Event current { get; } = new Event();
		public EventType type = EventType.Repaint; public int button; public char character;
		public bool control, command; public Vector2 mousePosition;
		public void Use() { type = EventType.Used; }
	}
	public delegate void WindowFunction(int id);
	// IMGUI draws nothing: one OnGUI pass a frame gets that frame's mouse press or release (GUI's origin is the top left); the button
	// the press lands in takes it (the first drawn, as hotControl), and answers true on the release inside it; fields hand their value back unchanged.
	public static class GUI
	{
		internal static readonly List<(string kind, string text, Rect at)> shown = new List<(string, string, Rect)>();
		static Rect? hot; static Vector2 offset; static Rect clip;
		internal static void BeginPass()
		{
			shown.Clear(); offset = Vector2.zero; clip = new Rect(0, 0, Screen.width, Screen.height);
			// A pass carries only MouseDown, MouseUp or Repaint; there is no Layout event before
			// it, as Unity sends each frame, and there are no drag, key or scroll events.
			Event.current.type = Input.GetMouseButtonDown(0) ? EventType.MouseDown : Input.GetMouseButtonUp(0) ? EventType.MouseUp : EventType.Repaint;
			Event.current.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}
		// Where a control shows (inside a scroll view: moved by it); listed when its top left is in sight.
		static Rect Place(Rect r, string kind, string t) { r.position += offset; if (clip.Contains(r.position)) shown.Add((kind, t, r)); return r; }
		public static GUISkin skin { get; set; } = ScriptableObject.CreateInstance<GUISkin>();
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static void Label(Rect r, string t) { } public static void Label(Rect r, string t, GUIStyle s) => Place(r, "label", t); public static void Label(Rect r, Texture t) { } public static void Label(Rect r, GUIContent c) { } public static void Label(Rect r, GUIContent c, GUIStyle s) { } public static void Label(Rect r, Texture t, GUIStyle s) { }
		public static void Box(Rect r, string t) { } public static void Box(Rect r, string t, GUIStyle s) { } public static void Box(Rect r, Texture t) { } public static void Box(Rect r, GUIContent c) { } public static void Box(Rect r, GUIContent c, GUIStyle s) { } public static void Box(Rect r, Texture t, GUIStyle s) { }
		/// <summary>
		/// Without a style a button never reports a click here, unlike Unity; only the overload
		/// that takes a GUIStyle answers input.
		/// </summary>
		public static bool Button(Rect r, string t) => false;
		/// <summary>
		/// GUI.enabled is not checked, so this button still takes clicks where Unity would leave a
		/// disabled one inert.
		/// </summary>
		public static bool Button(Rect r, string t, GUIStyle s)
		{
			r = Place(r, "button", t); var e = Event.current;
			if (e.type == EventType.MouseDown && r.Contains(e.mousePosition) && clip.Contains(e.mousePosition)) { hot = r; e.Use(); }
			else if (e.type == EventType.MouseUp && hot == r) { hot = null; e.Use(); return r.Contains(e.mousePosition); }
			return false;
		}
		public static bool Button(Rect r, Texture t) => false; public static bool Button(Rect r, Texture t, GUIStyle s) => false; public static bool Button(Rect r, GUIContent c) => false; public static bool Button(Rect r, GUIContent c, GUIStyle s) => false;
		/// <summary>
		/// Hands the text back unchanged, so typing never reaches the field as it would in Unity.
		/// </summary>
		public static string TextField(Rect r, string t, GUIStyle s) => t;
		public static void DrawTexture(Rect r, Texture t, ScaleMode m) { }
		/// <summary>
		/// Returns the scroll position it was given, because no wheel or drag moves it in this
		/// stub.
		/// </summary>
		public static Vector2 BeginScrollView(Rect r, Vector2 p, Rect v, GUIStyle hs, GUIStyle vs) { offset = r.position - p; clip = r; return p; }
		public static void EndScrollView() { offset = Vector2.zero; clip = new Rect(0, 0, Screen.width, Screen.height); }
		/// <summary>
		/// The window function is never called, so nothing inside the window runs or answers input;
		/// Unity calls it to draw the window's contents.
		/// </summary>
		public static Rect Window(int id, Rect r, WindowFunction f, string t) => r; public static Rect Window(int id, Rect r, WindowFunction f, string t, GUIStyle s) => r;
	}
	public class GUILayoutOption { }

	public class GUIElement : Behaviour { public bool HitTest(Vector3 p) => GetScreenRect().Contains(p); public virtual Rect GetScreenRect() => new Rect(); }
	public class GUIText : GUIElement
	{
		public string text = ""; public Material material;
	}
	public class GUITexture : GUIElement
	{
		public Texture texture; public Rect pixelInset;
		public override Rect GetScreenRect() { var p = transform.position; return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawSphere(Vector3 c, float r) { } public static void DrawWireSphere(Vector3 c, float r) { }
		public static void DrawCube(Vector3 c, Vector3 s) { } public static void DrawWireCube(Vector3 c, Vector3 s) { }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large, InversedLarge, Small, InversedSmall }
	public static class Handheld
	{
		public static void Vibrate() => Debug.Log("Handheld.Vibrate");
		public static bool PlayFullScreenMovie(string path) { Debug.Log("Handheld.PlayFullScreenMovie: " + path); return true; }
		public static bool PlayFullScreenMovie(string path, Color c) => PlayFullScreenMovie(path);
		public static bool PlayFullScreenMovie(string path, Color c, FullScreenMovieControlMode m) => PlayFullScreenMovie(path);
		public static bool PlayFullScreenMovie(string path, Color c, FullScreenMovieControlMode m, FullScreenMovieScalingMode s) => PlayFullScreenMovie(path);
	}
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
}
