using UnityEngine;

/// <summary>
/// Parent of the rain boxes (RainBox): the falling area's size and speed, and the shared drop mesh.
/// </summary>
public class RainManager : MonoBehaviour
{
	public float fallingSpeed = 10f;
	public float areaHeight = 15f;
	public float areaSize = 30f;
	public float minYPosition = -5f;
	Mesh preGennedMesh;

	public Mesh GetPreGennedMesh()
	{
		if (preGennedMesh == null) preGennedMesh = new Mesh();
		return preGennedMesh;
	}
}
