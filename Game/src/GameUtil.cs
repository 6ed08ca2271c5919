/*
 * Stateless helpers used across the game: hierarchy search and activation forwarded to
 * OBMELIA_Class_Extenders, NGUI text and fading through OBMELIA_NGUI_Extender, word wrapping,
 * short time-span and plural formatting, rounding and easing. The only shared state is a lazily
 * created persistent host for coroutines. The coroutine helpers only return enumerators, so
 * nothing happens until a caller starts them; MoveCoroutine eases its motion with easeInOut.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// General helpers: hierarchy search, text formatting, time spans and small coroutines.
/// </summary>
public static class GameUtil
{
	public static readonly Color ColorDisabled = new Color(0.5f, 0.5f, 0.5f, 1f);

	static MonoBehaviour _surrogateMono;
	// A persistent component for running coroutines that must outlive the object that starts them.
	public static MonoBehaviour surrogateMono
	{
		get {
			// The Unity null check also catches a destroyed host, so a new one is built instead of
			// handing out a dead component.
			if (_surrogateMono == null)
			{
				GameObject go = new GameObject("_GameUtil Surrogate");
				// DontDestroyOnLoad keeps the host across scene loads; the added component is what
				// coroutines are started on.
				UnityEngine.Object.DontDestroyOnLoad(go);
				_surrogateMono = go.AddComponent<MultipleDelays>();
			}
			return _surrogateMono;
		}
	}

	// ---- hierarchy ----

	public static Transform FindChild(Transform t, string name)
	{
		// Searches all descendants depth-first, not only direct children.
		return OBMELIA_Class_Extenders.FindRecursive(t, name);
	}

	public static GameObject FindChild(GameObject go, string name)
	{
		Transform t = OBMELIA_Class_Extenders.FindRecursive(go, name);
		// A missing child gives null instead of throwing on .gameObject.
		return t == null ? null : t.gameObject;
	}

	public static Transform FindChildContaining(Transform t, string part)
	{
		if (t == null) return null;
		// Depth-first: a child's whole subtree is searched before its next sibling, and the match
		// is a case-sensitive substring of the name.
		foreach (Transform child in t)
		{
			if (child.name.Contains(part)) return child;
			Transform found = FindChildContaining(child, part);
			if (found != null) return found;
		}
		return null;
	}

	public static void SetChildrenActive(Transform t, bool state)
	{
		// Only direct children change; grandchildren keep their own activeSelf.
		foreach (Transform child in t)
			child.gameObject.SetActive(state);
	}

	public static void SetChildrenActive(GameObject go, bool state)
	{
		SetChildrenActive(go.transform, state);
	}

	public static void FadePanelsRecursive(Component c, bool fadeIn, float seconds)
	{
		OBMELIA_NGUI_Extender.FadePanelsRecursive(c, fadeIn, seconds);
	}

	public static void FadePanelsRecursive(GameObject go, bool fadeIn, float seconds)
	{
		OBMELIA_NGUI_Extender.FadePanelsRecursive(go, fadeIn, seconds);
	}

	public static void SetColorUIRecursive(Component c, Color color, bool includeInactive)
	{
		OBMELIA_Class_Extenders.SetColorUIRecursive(c, color, includeInactive);
	}

	// Sets a text mesh's or label's text; wrap > 0 breaks lines at word boundaries after that many characters.
	public static void SetText(GameObject go, string text, int wrap = 0)
	{
		if (go == null) return;
		// With wrap 0 or less, or null or empty text, the text goes to the label unchanged.
		if (wrap > 0 && !string.IsNullOrEmpty(text))
		{
			StringBuilder sb = new StringBuilder();
			int lineLen = 0;
			foreach (string word in text.Split(' '))
			{
				// A word starts a new line when a space plus the word would pass wrap. The first
				// word of a line is always placed, so a word longer than wrap stands alone
				// unbroken. Example, wrap 10, "the quick brown fox": "the quick" is 9, adding
				// "brown" would make 15, so the result is "the quick\nbrown fox".
				if (lineLen > 0 && lineLen + 1 + word.Length > wrap) { sb.Append('\n'); lineLen = 0; }
				else if (lineLen > 0) { sb.Append(' '); lineLen++; }
				sb.Append(word);
				lineLen += word.Length;
			}
			text = sb.ToString();
		}
		OBMELIA_NGUI_Extender.SetText(go.transform, text);
	}

	// The renderer (mesh or skinned mesh) whose mesh has the largest bounds.
	public static Renderer FindRendererWithLargestMesh(GameObject go, bool includeInactive)
	{
		Renderer best = null;
		float bestSize = -1f;
		foreach (MeshFilter mf in go.GetComponentsInChildren<MeshFilter>(includeInactive))
		{
			if (mf.sharedMesh == null || mf.renderer == null) continue;
			// Compares the squared diagonal of the mesh's own bounds, so object scale plays no
			// part. Squaring keeps the order and avoids a square root.
			float size = mf.sharedMesh.bounds.size.sqrMagnitude;
			// Strict greater-than keeps the first one found on a tie, and mesh filters are checked
			// before skinned meshes.
			if (size > bestSize) { bestSize = size; best = mf.renderer; }
		}
		foreach (SkinnedMeshRenderer smr in go.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive))
		{
			if (smr.sharedMesh == null) continue;
			float size = smr.sharedMesh.bounds.size.sqrMagnitude;
			if (size > bestSize) { bestSize = size; best = smr; }
		}
		return best;
	}

	// Shows the named sprite from whichever of the atlases holds it.
	public static void ChangeSprite(UISprite sprite, string spriteName, List<UIAtlas> atlases)
	{
		if (sprite == null) return;
		if (atlases != null)
			foreach (UIAtlas atlas in atlases)
				if (atlas != null && atlas.GetSprite(spriteName) != null) { sprite.atlas = atlas; break; }
		sprite.spriteName = spriteName;
	}

	// ---- text ----

	// "1d 4h", "2h 5m", "3m 20s", "45s".
	public static string FormatTimeSpan(TimeSpan span)
	{
		// Negative spans show as "0s".
		if (span < TimeSpan.Zero) span = TimeSpan.Zero;
		// Only the two largest units are shown and the rest is dropped: 1 day 4 hours 59 minutes
		// gives "1d 4h".
		if (span.Days > 0) return string.Format("{0}d {1}h", span.Days, span.Hours);
		if (span.Hours > 0) return string.Format("{0}h {1}m", span.Hours, span.Minutes);
		if (span.Minutes > 0) return string.Format("{0}m {1}s", span.Minutes, span.Seconds);
		return string.Format("{0}s", span.Seconds);
	}

	public static string FormatTimeSpan(float minutes)
	{
		return FormatTimeSpan(TimeSpanFromMinutes(minutes));
	}

	public static TimeSpan TimeSpanFromMinutes(float minutes)
	{
		// Rounds to whole seconds: 90.5 minutes is 5430 seconds, which FormatTimeSpan shows as "1h
		// 30m".
		return TimeSpan.FromSeconds(Math.Round(minutes * 60.0));
	}

	public static string CombineStrings(string separator, string[] parts)
	{
		return string.Join(separator, parts);
	}

	// "a", "a and b", "a, b and c".
	public static string CreateSentence(List<string> parts)
	{
		if (parts == null || parts.Count == 0) return string.Empty;
		if (parts.Count == 1) return parts[0];
		// For ["a", "b", "c"], all but the last are joined with ", " and " and c" is added, giving
		// "a, b and c".
		return string.Join(", ", parts.GetRange(0, parts.Count - 1).ToArray()) + " and " + parts[parts.Count - 1];
	}

	public static string Pluralize(string word)
	{
		if (string.IsNullOrEmpty(word)) return word;
		string lower = word.ToLowerInvariant();
		// The test ignores case, but the original letters are kept. A consonant before y gives
		// "ies" ("city" to "cities"), while a vowel before it just adds s ("day" to "days"). The
		// length check keeps a lone "y" from indexing before the start.
		if (lower.EndsWith("y") && word.Length > 1 && "aeiou".IndexOf(lower[lower.Length - 2]) < 0)
			return word.Substring(0, word.Length - 1) + "ies";
		// "box" becomes "boxes" and "church" becomes "churches".
		if (lower.EndsWith("s") || lower.EndsWith("x") || lower.EndsWith("ch") || lower.EndsWith("sh"))
			return word + "es";
		return word + "s";
	}

	// ---- numbers and dates ----

	public static bool IsDateWithinRange(DateTime date, DateTime start, DateTime end)
	{
		// Both ends are inclusive.
		return date >= start && date <= end;
	}

	public static float RoundToNearestInterval(float value, int interval)
	{
		// Snaps to the nearest multiple: 7 with interval 3 is 2.33 intervals, rounded to 2, giving
		// 6. interval must not be 0.
		return Mathf.Round(value / interval) * interval;
	}

	// Smooth start and end for t in 0..1.
	public static float easeInOut(float t)
	{
		t = Mathf.Clamp01(t);
		// Smoothstep 3t² − 2t³: 0 and 1 stay put with zero slope, 0.5 maps to 0.5 and 0.25 to
		// about 0.156.
		return t * t * (3f - 2f * t);
	}

	// ---- coroutines ----

	public static IEnumerator OnWaitForRoutine(Coroutine routine, Action then)
	{
		// Yielding a Coroutine suspends until that coroutine ends, so then runs after it.
		yield return routine;
		if (then != null) then();
	}

	// Waits until go.activeSelf equals state, then delay seconds more.
	public static IEnumerator WaitForGameObjectActiveSelf(GameObject go, bool state, float delay = 0f)
	{
		// A null or destroyed object ends the wait at once rather than waiting forever.
		while (go != null && go.activeSelf != state)
			yield return null;
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
	}

	public static IEnumerator MoveCoroutine(Transform t, Vector3 target, float seconds)
	{
		Vector3 start = t.position;
		// With seconds at 0 or below the loop is skipped and the object jumps straight to target.
		// Time advances by frame time, so the last eased step inside the loop usually stops short
		// of 1.
		for (float time = 0f; time < seconds; time += Time.deltaTime)
		{
			t.position = Vector3.Lerp(start, target, easeInOut(time / seconds));
			yield return null;
		}
		// Setting target exactly covers the frame that overshoots seconds.
		t.position = target;
	}
}
