/*
 * Extension methods shared across the game. Hierarchy helpers search and change Transforms
 * depth-first. Delayed calls wrap an action in a small coroutine started through
 * MultipleDelays.For. Text parsers turn data strings into numbers, flags, ranges and vectors,
 * returning zeros instead of throwing on empty or unreadable input. toFileSafe writes through a
 * temporary file, and the last lines give ViewableItem and related types instance forms of
 * ToolHelper statics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The game's general extension methods: hierarchy search and activation, delayed calls, and
/// parsing of the data's text values.
/// </summary>
public static class OBMELIA_Class_Extenders
{
	// ---- hierarchy ----

	// Depth-first search of the descendants (inactive ones included) for the first with this name.
	public static Transform FindRecursive(this Transform t, string name)
	{
		if (t == null) return null;
		// Enumerating a Transform includes inactive children. Each child is checked and then its
		// whole subtree before the next sibling, so a deep match under an early child beats a
		// later direct child. Names must match exactly.
		foreach (Transform child in t)
		{
			if (child.name == name) return child;
			Transform found = FindRecursive(child, name);
			if (found != null) return found;
		}
		return null;
	}

	public static Transform FindRecursive(this Component c, string name)
	{
		return c == null ? null : FindRecursive(c.transform, name);
	}

	public static Transform FindRecursive(this GameObject go, string name)
	{
		return go == null ? null : FindRecursive(go.transform, name);
	}

	public static Transform FindChild(this GameObject go, string name)
	{
		// Despite its name, it searches all descendants, just like FindRecursive.
		return go == null ? null : FindRecursive(go.transform, name);
	}

	public static void SetActive(this Component c, bool state)
	{
		// A null component is ignored.
		if (c != null) c.gameObject.SetActive(state);
	}

	public static void SetActive(this GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void ParentTo(this Transform t, Component parent, bool resetLocal = true)
	{
		// A null parent moves t to the scene root; scale is never reset.
		t.parent = parent == null ? null : parent.transform;
		if (resetLocal)
		{
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
		}
	}

	public static void DestroyChildren(this Transform t)
	{
		// Destroy takes effect at the end of the frame, so the children are still there this frame
		// and enumeration does not skip any.
		foreach (Transform child in t)
			UnityEngine.Object.Destroy(child.gameObject);
	}

	public static void SetLayerRecursive(this GameObject go, int layer)
	{
		// Inactive descendants are covered too.
		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayerRecursive(child.gameObject, layer);
	}

	public static float Distance(this Transform t, Vector3 point)
	{
		return Vector3.Distance(t.position, point);
	}

	// Tints every NGUI widget and tk2d sprite/text at and below c.
	public static void SetColorUIRecursive(this Component c, Color color, bool includeInactive = true)
	{
		if (c == null) return;
		// Widgets, tk2d sprites and tk2d text meshes are tinted in separate passes, and a tk2d
		// text mesh needs Commit to rebuild with the new colour.
		foreach (UIWidget w in c.GetComponentsInChildren<UIWidget>(includeInactive)) w.color = color;
		foreach (tk2dBaseSprite s in c.GetComponentsInChildren<tk2dBaseSprite>(includeInactive)) s.color = color;
		foreach (tk2dTextMesh tm in c.GetComponentsInChildren<tk2dTextMesh>(includeInactive)) { tm.color = color; tm.Commit(); }
	}

	public static void SetColorUIRecursive(this GameObject go, Color color, bool includeInactive = true)
	{
		if (go != null) SetColorUIRecursive(go.transform, color, includeInactive);
	}

	// ---- delayed calls ----

	// Runs action once after delay seconds (next frame for 0), hosted by the object's MultipleDelays.
	public static Coroutine InvokeOBMELIA(this Component c, float delay, Action action)
	{
		// The returned Coroutine can be used to stop the call before it runs.
		return MultipleDelays.For(c).Add(Delay(delay, action));
	}

	public static Coroutine InvokeGPC(this Component c, float delay, Action action)
	{
		return InvokeOBMELIA(c, delay, action);
	}

	// Runs action every frame for duration seconds, starting after delay.
	public static Coroutine InvokeRepeatingOBMELIA(this Component c, float delay, float duration, Action action)
	{
		return MultipleDelays.For(c).Add(Repeat(delay, duration, action));
	}

	public static Coroutine InvokeRepeatingGPC(this Component c, float delay, float duration, Action action)
	{
		return InvokeRepeatingOBMELIA(c, delay, duration, action);
	}

	static IEnumerator Delay(float delay, Action action)
	{
		// A zero or negative delay still waits one frame, so action never runs inside the caller.
		if (delay > 0f) yield return new WaitForSeconds(delay);
		else yield return null;
		action();
	}

	static IEnumerator Repeat(float delay, float duration, Action action)
	{
		// With no delay the first call runs while the coroutine is being started, with no frame
		// wait.
		if (delay > 0f) yield return new WaitForSeconds(delay);
		// The duration counts from the end of the delay.
		float end = Time.time + duration;
		// The do/while runs action at least once, even for duration 0. With delay 1 and duration 2
		// it runs every frame from one second after the start until three seconds after.
		do {
			action();
			yield return null;
		} while (Time.time < end);
	}

	// ---- text values ----

	public static int Int(this string s)
	{
		if (string.IsNullOrEmpty(s)) return 0;
		int i;
		// Whole numbers parse directly. Anything else goes through Float and is truncated toward
		// zero, so "3.7" gives 3 and "-2.9" gives -2; unreadable text gives 0.
		if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
		return (int)Float(s);
	}

	public static float Float(this string s)
	{
		if (string.IsNullOrEmpty(s)) return 0f;
		float f;
		// Invariant culture is tried first, so "1.5" always reads as 1.5. The current culture is
		// the fallback, so "1,5" reads as 1.5 where comma is the decimal mark, since
		// NumberStyles.Float allows no thousands separator.
		if (float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
		if (float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out f)) return f;
		return 0f;
	}

	public static bool Bool(this string s)
	{
		if (string.IsNullOrEmpty(s)) return false;
		s = s.Trim().ToLowerInvariant();
		// Case and surrounding spaces are ignored, so " YES " is true. Anything else, "no" and "2"
		// included, is false.
		return s == "true" || s == "1" || s == "yes";
	}

	// "min-max", "min:max" or a single value (giving [v, v]).
	public static float[] FloatRange(this string s)
	{
		// Reads the first two unsigned numbers and ignores the rest: "5-10" gives [5, 10], "2.5:4"
		// gives [2.5, 4], "7" gives [7, 7], and text with no digits gives [0, 0].
		MatchCollection m = Regex.Matches(s ?? string.Empty, @"\d+(\.\d+)?");
		if (m.Count == 0) return new float[] { 0f, 0f };
		float a = Float(m[0].Value);
		return new float[] { a, m.Count > 1 ? Float(m[1].Value) : a };
	}

	public static int[] IntRange(this string s)
	{
		float[] f = FloatRange(s);
		// The casts truncate, so "1.9-3.5" gives [1, 3].
		return new int[] { (int)f[0], (int)f[1] };
	}

	// Appends token to a separated list unless it is already there.
	public static string AddToken(this string s, string token, string separator = ",")
	{
		if (string.IsNullOrEmpty(s)) return token;
		// Matches whole items only. For "a,b", adding "b" leaves it unchanged and "c" gives
		// "a,b,c"; "ab" would not count as present. A null or empty list gives just the token.
		if (Array.IndexOf(s.Split(new string[] { separator }, StringSplitOptions.None), token) >= 0) return s;
		return s + separator + token;
	}

	public static string FormatOBMELIA(this string format, params object[] args)
	{
		// Formats with the current culture.
		return string.Format(format, args);
	}

	public static string Fmt(this string format, params object[] args)
	{
		return string.Format(format, args);
	}

	// Vector3 <-> "x,y,z" (invariant culture).
	public static string Serialize(this Vector3 v)
	{
		// "R" keeps enough digits for Vector to read back the same floats, and invariant culture
		// keeps the dot as the decimal mark.
		return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", v.x, v.y, v.z);
	}

	public static Vector3 Vector(this string s)
	{
		// Trimming brackets and spaces means "(1.0, 2.0, 3.0)" also reads. Missing parts become 0,
		// and each part goes through Float.
		string[] p = (s ?? string.Empty).Trim('(', ')', ' ').Split(',');
		return new Vector3(p.Length > 0 ? Float(p[0]) : 0f, p.Length > 1 ? Float(p[1]) : 0f, p.Length > 2 ? Float(p[2]) : 0f);
	}

	// Writes text to path (through a temporary file); compressed files hold base64 of gzip.
	public static bool toFileSafe(this string text, string path, bool compressEncrypt)
	{
		try {
			string dir = Path.GetDirectoryName(path);
			// Missing folders are created first.
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, compressEncrypt ? SAVE.Pack(text) : text);
			// The target is replaced only after the whole text is in the temp file, and the true
			// flag overwrites an existing file.
			File.Move(tmp, path, true);
			return true;
		}
		catch (Exception e) {
			// Errors are logged and reported as false rather than thrown.
			Debug.LogError("toFileSafe " + path + ": " + e.Message);
			return false;
		}
	}

	public static bool IsNullOrEmpty(this UniqueToolItem item)
	{
		// As an extension method it can be called on a null item.
		return UniqueToolItem.IsNullOrEmpty(item);
	}

	// ---- instance forms of ToolHelper's statics ----

	public static string GetIconPathWithName(this ViewableItem item) { return ToolHelper.GetIconPathWithName(item); }
	/// <summary>
	/// Each forwards to the ToolHelper static of the same name, so item.GetItemCost(2) is
	/// ToolHelper.GetItemCost(item, 2).
	/// </summary>
	public static string GetIconPathWithName(this SerializableSortedStrings data) { return ToolHelper.GetIconPathWithName(data); }
	public static MainControlScript.CurrencyTypes GetCurrencyType(this ViewableItem item) { return ToolHelper.GetCurrencyType(item); }
	public static int GetItemCost(this ViewableItem item, int amount = 1) { return ToolHelper.GetItemCost(item, amount); }
	public static bool SetRarityIcon(this Transform ui, ViewableItem item) { return ToolHelper.SetRarityIcon(ui, item); }
	public static bool SetRarityIcon(this Transform ui, SerializableSortedStrings item) { return ToolHelper.SetRarityIcon(ui, item); }
}
