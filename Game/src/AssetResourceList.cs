/*
 * A ScriptableObject asset that only holds a serialized list of Unity objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetResourceList : ScriptableObject
{
	public List<Object> Assets;
}
