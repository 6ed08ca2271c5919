using System.Collections;
using UnityEngine;

/// <summary>
/// The game's NGUI extension methods: labels, icons, copies of templates, tints and panel fades.
/// </summary>
public static class OBMELIA_NGUI_Extender
{
	public static UILabel label(this Component c)
	{
		return c == null ? null : c.GetComponent<UILabel>();
	}

	public static UISprite sprite(this Component c)
	{
		return c == null ? null : c.GetComponent<UISprite>();
	}

	// Sets the text of the label (NGUI) or text mesh (tk2d) on c.
	public static void SetText(this Component c, string text)
	{
		if (c == null) return;
		UILabel l = c.GetComponent<UILabel>();
		if (l != null) { l.text = text; return; }
		tk2dTextMesh tm = c.GetComponent<tk2dTextMesh>();
		if (tm != null) { tm.text = text; tm.Commit(); }
	}

	public static void SetText(this Component c, int value) { SetText(c, value.ToString()); }
	public static void SetText(this Component c, float value) { SetText(c, value.ToString()); }

	// A copy of a UI template under the same parent, with the template's local placement and name.
	public static Transform CopyNGUI(this Component c)
	{
		Transform t = c.transform;
		GameObject copy = (GameObject)Object.Instantiate(t.gameObject);
		copy.name = t.name;
		copy.layer = t.gameObject.layer;
		copy.transform.parent = t.parent;
		copy.transform.localPosition = t.localPosition;
		copy.transform.localRotation = t.localRotation;
		copy.transform.localScale = t.localScale;
		return copy.transform;
	}

	// Shows the texture at path (Resources) on the UITexture of c, or names the UISprite's sprite;
	// false when there is no such texture or widget.
	public static bool SetIcon(this Component c, string path, bool logMissing = false)
	{
		if (c == null || string.IsNullOrEmpty(path)) return false;
		UITexture tex = c.GetComponent<UITexture>();
		if (tex != null)
		{
			Texture t = Resources.Load(path, typeof(Texture)) as Texture;
			if (t == null)
			{
				if (logMissing) Debug.LogWarning("Icon not found: " + path);
				return false;
			}
			tex.mainTexture = t;
			return true;
		}
		UISprite sprite = c.GetComponent<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = path.Substring(path.LastIndexOf('/') + 1);
			return true;
		}
		return false;
	}

	// As SetIcon, then scales the widget so the picture fits its current size with its own aspect ratio.
	public static bool SetIconKeepSizePreserveRatio(this Component c, string path, bool logMissing = false)
	{
		if (!SetIcon(c, path, logMissing)) return false;
		UITexture tex = c.GetComponent<UITexture>();
		if (tex != null && tex.mainTexture != null && tex.mainTexture.width > 0 && tex.mainTexture.height > 0)
		{
			Vector3 s = c.transform.localScale;
			float size = Mathf.Max(s.x, s.y);
			float ratio = (float)tex.mainTexture.width / tex.mainTexture.height;
			c.transform.localScale = ratio >= 1f ? new Vector3(size, size / ratio, s.z) : new Vector3(size * ratio, size, s.z);
		}
		return true;
	}

	public static void SetColorUI(this Component c, Color color)
	{
		if (c == null) return;
		UIWidget w = c.GetComponent<UIWidget>();
		if (w != null) w.color = color;
	}

	// Fades every UIPanel at and below c in (alpha 1) or out (alpha 0) over seconds.
	public static void FadePanelsRecursive(this Component c, bool fadeIn, float seconds)
	{
		if (c == null) return;
		UIPanel[] panels = c.GetComponentsInChildren<UIPanel>(true);
		float target = fadeIn ? 1f : 0f;
		if (seconds <= 0f)
		{
			foreach (UIPanel p in panels) p.alpha = target;
			return;
		}
		GameUtil.surrogateMono.StartCoroutine(Fade(panels, target, seconds));
	}

	public static void FadePanelsRecursive(this GameObject go, bool fadeIn, float seconds)
	{
		if (go != null) FadePanelsRecursive(go.transform, fadeIn, seconds);
	}

	static IEnumerator Fade(UIPanel[] panels, float target, float seconds)
	{
		float[] start = new float[panels.Length];
		for (int i = 0; i < panels.Length; i++) start[i] = panels[i].alpha;
		for (float t = 0f; t < seconds; t += Time.deltaTime)
		{
			for (int i = 0; i < panels.Length; i++)
				if (panels[i] != null) panels[i].alpha = Mathf.Lerp(start[i], target, t / seconds);
			yield return null;
		}
		foreach (UIPanel p in panels)
			if (p != null) p.alpha = target;
	}
}
