// Stand-in for the tk2d (2D Toolkit) plug-in (not the real tk2d): sprites, clipped sprites, text meshes and sprite collections keep state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name = "";
	public Material material;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return -1;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	// Sprite names not in a collection get ids from one shared list, so name -> id -> name stays consistent.
	static readonly List<string> names = new List<string>();

	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public bool usesOverrideMaterial;

	public int GetSpriteIdByName(string name)
	{
		int id = Collection != null ? Collection.GetSpriteIdByName(name) : -1;
		if (id >= 0) return id;
		id = names.IndexOf(name);
		if (id < 0) { names.Add(name); id = names.Count - 1; }
		return id;
	}

	public void SetSprite(string name) { spriteId = GetSpriteIdByName(name); }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect = new Rect(0f, 0f, 1f, 1f);
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public void Commit() { }
}
