using System;
using System.Collections.Generic;

/// <summary>
/// Placement info for one placeable tool item: its kind, its footprint on the grid and whether it
/// blocks other objects.
/// </summary>
[Serializable]
public class DecorationInfo
{
	public enum DecorationType { Decoration, Concession, Expansion, Path }

	public string id;
	public DecorationType type;
	public int width = 1;
	public int height = 1;
	public bool obstruction = true;

	public static DecorationInfo Get(IEnumerable<DecorationInfo> toolData, string id)
	{
		if (toolData != null)
			foreach (DecorationInfo info in toolData)
				if (info != null && info.id == id)
					return info;
		return null;
	}
}
