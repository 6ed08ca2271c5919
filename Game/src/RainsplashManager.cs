using UnityEngine;

/// <summary>
/// Parent of the rain splash boxes (RainsplashBox): the splash area's size and the shared splash mesh.
/// </summary>
public class RainsplashManager : MonoBehaviour
{
	public float areaHeight = 2f;
	public float areaSize = 30f;
	Mesh preGennedMesh;

	public Mesh GetPreGennedMesh()
	{
		if (preGennedMesh == null) preGennedMesh = new Mesh();
		return preGennedMesh;
	}
}
