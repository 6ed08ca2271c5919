using UnityEngine;

// Loads a view from Resources (folder + name) and returns a new instance of it, or null.
public static class Res
{
	public static GameObject Load(string name, string folder = "")
	{
		GameObject prefab = Resources.Load((folder ?? string.Empty) + name) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("[Res.Load] not found: " + folder + name);
			return null;
		}
		return (GameObject)Object.Instantiate(prefab);
	}
}
