// Stand-in for the Unity engine (not the real engine): immediate-mode GUI, GUI elements, Gizmos and Handheld — they keep state and draw nothing.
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

	public class Font : Object { public Material material; public int fontSize; public bool dynamic; public string[] fontNames = new string[0]; public Font() { } public Font(string name) { this.name = name; } }
	public class RectOffset { public int left, right, top, bottom; public RectOffset() { } public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; } public int horizontal => left + right; public int vertical => top + bottom; }
	public class GUIStyleState { public Texture2D background; public Color textColor = Color.black; }
	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(), onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), margin = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
		public Font font; public int fontSize; public FontStyle fontStyle; public TextAnchor alignment; public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
		public ImagePosition imagePosition; public TextClipping clipping; public Vector2 contentOffset; public float fixedWidth, fixedHeight;
		public GUIStyle() { }
		public GUIStyle(GUIStyle o) { name = o.name; normal = o.normal; hover = o.hover; active = o.active; font = o.font; fontSize = o.fontSize; fontStyle = o.fontStyle; alignment = o.alignment; wordWrap = o.wordWrap; richText = o.richText; margin = o.margin; padding = o.padding; border = o.border; }
		public static GUIStyle none => new GUIStyle();
		public float lineHeight => fontSize > 0 ? fontSize : 13;
		public Vector2 CalcSize(GUIContent c) => new Vector2((c?.text?.Length ?? 0) * lineHeight * .6f, lineHeight);
		public float CalcHeight(GUIContent c, float w) => lineHeight;
		public static implicit operator GUIStyle(string s) => new GUIStyle { name = s };
	}
	public class GUISkin : ScriptableObject, IEnumerable
	{
		public Font font;
		public GUIStyle box = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(), button = new GUIStyle(), toggle = new GUIStyle(), window = new GUIStyle(), horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle(), verticalSlider = new GUIStyle(), verticalSliderThumb = new GUIStyle(), horizontalScrollbar = new GUIStyle(), verticalScrollbar = new GUIStyle(), scrollView = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
		IEnumerable<GUIStyle> All() { yield return box; yield return label; yield return textField; yield return textArea; yield return button; yield return toggle; yield return window; yield return horizontalSlider; yield return horizontalSliderThumb; yield return verticalSlider; yield return verticalSliderThumb; yield return horizontalScrollbar; yield return verticalScrollbar; yield return scrollView; foreach (var s in customStyles) yield return s; }
		public IEnumerator GetEnumerator() => All().GetEnumerator();
		public GUIStyle GetStyle(string n) { foreach (var s in All()) if (s != null && s.name == n) return s; return new GUIStyle { name = n }; }
		public GUIStyle FindStyle(string n) { foreach (var s in All()) if (s != null && s.name == n) return s; return null; }
	}
	public class GUIContent
	{
		public string text = "", tooltip = ""; public Texture image;
		public GUIContent() { } public GUIContent(string t) { text = t; } public GUIContent(Texture i) { image = i; } public GUIContent(string t, Texture i) { text = t; image = i; } public GUIContent(string t, string tip) { text = t; tooltip = tip; } public GUIContent(string t, Texture i, string tip) { text = t; image = i; tooltip = tip; }
		public static GUIContent none => new GUIContent();
	}
	public class Event
	{
		public static Event current { get; } = new Event();
		public EventType type = EventType.Repaint; public Vector2 mousePosition; public Vector2 delta; public int button, clickCount; public KeyCode keyCode; public char character;
		public bool shift, control, alt, command;
		public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag;
		public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
		public void Use() { type = EventType.Used; }
	}
	public delegate void WindowFunction(int id);
	// IMGUI draws nothing: buttons are never pressed; fields hand their value back unchanged.
	public static class GUI
	{
		public static GUISkin skin { get; set; } = ScriptableObject.CreateInstance<GUISkin>();
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static string tooltip { get; set; } = "";
		public static void Label(Rect r, string t) { } public static void Label(Rect r, string t, GUIStyle s) { } public static void Label(Rect r, Texture t) { } public static void Label(Rect r, GUIContent c) { } public static void Label(Rect r, GUIContent c, GUIStyle s) { } public static void Label(Rect r, Texture t, GUIStyle s) { }
		public static void Box(Rect r, string t) { } public static void Box(Rect r, string t, GUIStyle s) { } public static void Box(Rect r, Texture t) { } public static void Box(Rect r, GUIContent c) { } public static void Box(Rect r, GUIContent c, GUIStyle s) { } public static void Box(Rect r, Texture t, GUIStyle s) { }
		public static bool Button(Rect r, string t) => false; public static bool Button(Rect r, string t, GUIStyle s) => false; public static bool Button(Rect r, Texture t) => false; public static bool Button(Rect r, Texture t, GUIStyle s) => false; public static bool Button(Rect r, GUIContent c) => false; public static bool Button(Rect r, GUIContent c, GUIStyle s) => false;
		public static bool RepeatButton(Rect r, string t) => false; public static bool RepeatButton(Rect r, string t, GUIStyle s) => false;
		public static bool Toggle(Rect r, bool v, string t) => v; public static bool Toggle(Rect r, bool v, string t, GUIStyle s) => v; public static bool Toggle(Rect r, bool v, GUIContent c) => v;
		public static string TextField(Rect r, string t) => t; public static string TextField(Rect r, string t, int max) => t; public static string TextField(Rect r, string t, GUIStyle s) => t; public static string TextField(Rect r, string t, int max, GUIStyle s) => t;
		public static string TextArea(Rect r, string t) => t; public static string TextArea(Rect r, string t, GUIStyle s) => t; public static string PasswordField(Rect r, string t, char c) => t;
		public static float HorizontalSlider(Rect r, float v, float a, float b) => v; public static float VerticalSlider(Rect r, float v, float a, float b) => v;
		public static float HorizontalScrollbar(Rect r, float v, float size, float a, float b) => v; public static float VerticalScrollbar(Rect r, float v, float size, float a, float b) => v;
		public static int Toolbar(Rect r, int sel, string[] t) => sel; public static int Toolbar(Rect r, int sel, string[] t, GUIStyle s) => sel;
		public static int SelectionGrid(Rect r, int sel, string[] t, int x) => sel; public static int SelectionGrid(Rect r, int sel, string[] t, int x, GUIStyle s) => sel;
		public static void DrawTexture(Rect r, Texture t) { } public static void DrawTexture(Rect r, Texture t, ScaleMode m) { } public static void DrawTexture(Rect r, Texture t, ScaleMode m, bool a) { } public static void DrawTexture(Rect r, Texture t, ScaleMode m, bool a, float asp) { }
		public static void DrawTextureWithTexCoords(Rect r, Texture t, Rect tc) { }
		public static Vector2 BeginScrollView(Rect r, Vector2 p, Rect v) => p; public static Vector2 BeginScrollView(Rect r, Vector2 p, Rect v, bool h, bool vv) => p; public static Vector2 BeginScrollView(Rect r, Vector2 p, Rect v, GUIStyle hs, GUIStyle vs) => p;
		public static void EndScrollView() { } public static void EndScrollView(bool h) { }
		public static void BeginGroup(Rect r) { } public static void BeginGroup(Rect r, string t) { } public static void BeginGroup(Rect r, GUIStyle s) { } public static void EndGroup() { }
		public static Rect Window(int id, Rect r, WindowFunction f, string t) => r; public static Rect Window(int id, Rect r, WindowFunction f, string t, GUIStyle s) => r;
		public static void DragWindow() { } public static void DragWindow(Rect r) { }
		public static void FocusControl(string n) { } public static void SetNextControlName(string n) { } public static string GetNameOfFocusedControl() => "";
	}
	public class GUILayoutOption { }
	public static class GUILayout
	{
		public static void Label(string t, params GUILayoutOption[] o) { } public static void Label(string t, GUIStyle s, params GUILayoutOption[] o) { } public static void Label(Texture t, params GUILayoutOption[] o) { } public static void Label(GUIContent c, params GUILayoutOption[] o) { }
		public static void Box(string t, params GUILayoutOption[] o) { } public static void Box(string t, GUIStyle s, params GUILayoutOption[] o) { }
		public static bool Button(string t, params GUILayoutOption[] o) => false; public static bool Button(string t, GUIStyle s, params GUILayoutOption[] o) => false; public static bool Button(Texture t, params GUILayoutOption[] o) => false; public static bool Button(GUIContent c, params GUILayoutOption[] o) => false;
		public static bool RepeatButton(string t, params GUILayoutOption[] o) => false;
		public static bool Toggle(bool v, string t, params GUILayoutOption[] o) => v; public static bool Toggle(bool v, string t, GUIStyle s, params GUILayoutOption[] o) => v;
		public static string TextField(string t, params GUILayoutOption[] o) => t; public static string TextField(string t, GUIStyle s, params GUILayoutOption[] o) => t; public static string TextField(string t, int max, params GUILayoutOption[] o) => t;
		public static string TextArea(string t, params GUILayoutOption[] o) => t; public static string PasswordField(string t, char c, params GUILayoutOption[] o) => t;
		public static float HorizontalSlider(float v, float a, float b, params GUILayoutOption[] o) => v; public static float VerticalSlider(float v, float a, float b, params GUILayoutOption[] o) => v;
		public static int Toolbar(int sel, string[] t, params GUILayoutOption[] o) => sel; public static int SelectionGrid(int sel, string[] t, int x, params GUILayoutOption[] o) => sel;
		public static void Space(float p) { } public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] o) { } public static void BeginHorizontal(GUIStyle s, params GUILayoutOption[] o) { } public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] o) { } public static void BeginVertical(GUIStyle s, params GUILayoutOption[] o) { } public static void EndVertical() { }
		public static void BeginArea(Rect r) { } public static void BeginArea(Rect r, string t) { } public static void BeginArea(Rect r, GUIStyle s) { } public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 p, params GUILayoutOption[] o) => p; public static Vector2 BeginScrollView(Vector2 p, GUIStyle s, params GUILayoutOption[] o) => p; public static Vector2 BeginScrollView(Vector2 p, bool h, bool v, params GUILayoutOption[] o) => p; public static void EndScrollView() { }
		public static GUILayoutOption Width(float w) => new GUILayoutOption(); public static GUILayoutOption Height(float h) => new GUILayoutOption();
		public static GUILayoutOption MinWidth(float w) => new GUILayoutOption(); public static GUILayoutOption MaxWidth(float w) => new GUILayoutOption();
		public static GUILayoutOption MinHeight(float h) => new GUILayoutOption(); public static GUILayoutOption MaxHeight(float h) => new GUILayoutOption();
		public static GUILayoutOption ExpandWidth(bool e) => new GUILayoutOption(); public static GUILayoutOption ExpandHeight(bool e) => new GUILayoutOption();
	}
	public static class GUIUtility { public static int hotControl { get; set; } public static int keyboardControl { get; set; } public static Vector2 ScreenToGUIPoint(Vector2 p) => p; public static Vector2 GUIToScreenPoint(Vector2 p) => p; public static void RotateAroundPivot(float a, Vector2 p) { } public static void ScaleAroundPivot(Vector2 s, Vector2 p) { } }

	public class GUIElement : Behaviour { public bool HitTest(Vector3 p) => GetScreenRect().Contains(p); public bool HitTest(Vector3 p, Camera c) => HitTest(p); public virtual Rect GetScreenRect() => new Rect(); public Rect GetScreenRect(Camera c) => GetScreenRect(); }
	public class GUIText : GUIElement
	{
		public string text = ""; public Color color = Color.white; public Material material; public Font font; public int fontSize; public FontStyle fontStyle;
		public TextAnchor anchor; public TextAlignment alignment; public Vector2 pixelOffset; public float lineSpacing = 1, tabSize = 4; public bool richText = true;
	}
	public class GUITexture : GUIElement
	{
		public Texture texture; public Color color = new Color(.5f, .5f, .5f, .5f); public Rect pixelInset; public RectOffset border = new RectOffset();
		public override Rect GetScreenRect() { var p = transform.position; return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height); }
	}
	public class GUILayer : Behaviour { public GUIElement HitTest(Vector3 p) => null; }

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 a, Vector3 b) { } public static void DrawRay(Vector3 a, Vector3 d) { } public static void DrawRay(Ray r) { }
		public static void DrawSphere(Vector3 c, float r) { } public static void DrawWireSphere(Vector3 c, float r) { }
		public static void DrawCube(Vector3 c, Vector3 s) { } public static void DrawWireCube(Vector3 c, Vector3 s) { }
		public static void DrawIcon(Vector3 c, string n) { } public static void DrawIcon(Vector3 c, string n, bool s) { }
		public static void DrawGUITexture(Rect r, Texture t) { } public static void DrawFrustum(Vector3 c, float f, float max, float min, float a) { }
		public static void DrawMesh(Mesh m) { } public static void DrawMesh(Mesh m, Vector3 p) { } public static void DrawMesh(Mesh m, Vector3 p, Quaternion q) { } public static void DrawMesh(Mesh m, Vector3 p, Quaternion q, Vector3 s) { }
		public static void DrawWireMesh(Mesh m) { } public static void DrawWireMesh(Mesh m, Vector3 p) { }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }
	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large, InversedLarge, Small, InversedSmall }
	public static class Handheld
	{
		public static bool use32BitDisplayBuffer { get; set; } = true;
		public static void Vibrate() => Debug.Log("Handheld.Vibrate");
		public static bool PlayFullScreenMovie(string path) { Debug.Log("Handheld.PlayFullScreenMovie: " + path); return true; }
		public static bool PlayFullScreenMovie(string path, Color c) => PlayFullScreenMovie(path);
		public static bool PlayFullScreenMovie(string path, Color c, FullScreenMovieControlMode m) => PlayFullScreenMovie(path);
		public static bool PlayFullScreenMovie(string path, Color c, FullScreenMovieControlMode m, FullScreenMovieScalingMode s) => PlayFullScreenMovie(path);
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) { }
		public static void StartActivityIndicator() { } public static void StopActivityIndicator() { }
		public static int GetActivityIndicatorStyle() => 0;
	}
	public static class QualitySettings { public static int pixelLightCount { get; set; } = 2; public static int vSyncCount { get; set; } public static int antiAliasing { get; set; } public static int masterTextureLimit { get; set; } public static float shadowDistance { get; set; } = 50; public static int GetQualityLevel() => 0; public static void SetQualityLevel(int l) { } public static void SetQualityLevel(int l, bool a) { } public static string[] names => new[] { "Default" }; }
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
	public static class RenderSettings { public static bool fog { get; set; } public static Color fogColor { get; set; } public static float fogDensity { get; set; } public static float fogStartDistance { get; set; } public static float fogEndDistance { get; set; } = 300; public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared; public static Color ambientLight { get; set; } public static Material skybox { get; set; } }
}
