// Stand-in for the NGUI plug-in (not the real NGUI): widgets, atlas, panel, root and anchor keep state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public Transform cachedTransform => transform;
}

public class UILabel : UIWidget
{
	public string text = "";
	public int lineWidth;

	// Lines the text takes: its own line breaks, plus wrapping at lineWidth with a glyph about half the font size
	// (NGUI 2.x labels carry the font size in their scale).
	public int lineCount
	{
		get
		{
			if (string.IsNullOrEmpty(text)) return 0;
			float glyph = Mathf.Max(1f, transform.localScale.x) * 0.5f;
			int n = 0;
			foreach (string line in text.Split('\n'))
				n += lineWidth > 0 ? Math.Max(1, Mathf.CeilToInt(line.Length * glyph / lineWidth)) : 1;
			return n;
		}
	}
	public void ProcessText() { }
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";
	public float fillAmount = 1f;
	public void MakePixelPerfect() { }
}

public class UIFilledSprite : UISprite { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}

public class UIAtlas : MonoBehaviour
{
	[Serializable] public class Sprite { public string name = ""; }
	public List<Sprite> spriteList = new List<Sprite>();
	public Sprite GetSprite(string name) => spriteList.Find(s => s.name == name);
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	public float alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int activeHeight => manualHeight;
}

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite, hoverSprite, pressedSprite;
	void Awake() { if (target == null) target = GetComponentInChildren<UISprite>(); }
}
