using UnityEngine;

// used for decals to assigned the bundle's name to assets loaded with this decal
public class BundleNameString : MonoBehaviour 
{
	/// <summary>
	/// Holder only; other code sets and reads the name.
	/// </summary>
	public string bundleName;
}
