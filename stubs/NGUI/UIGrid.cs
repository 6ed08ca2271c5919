// Stand-in for the NGUI plug-in (not the real NGUI): UIGrid lays its children out in cells, with this project's pre/post reposition hooks.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;
	public Action<UIGrid, List<Transform>> OnPreReposition;
	public Action<UIGrid, List<Transform>> OnPostReposition;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Places the (active) children row by row (or column by column), maxPerLine to a line, keeping each child's z.
	public void Reposition()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform)
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		OnPreReposition?.Invoke(this, list);
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		OnPostReposition?.Invoke(this, list);
	}
}
