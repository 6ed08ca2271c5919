/*
 * Scrolls one chunk of rain mesh downward and wraps it back up, running only while it is visible.
 * Start borrows the parent RainManager's shared pre-generated mesh and then disables the script
 * until its renderer is seen.
 */
using UnityEngine;

public class RainBox : MonoBehaviour
{
	MeshFilter mf;
	RainManager manager;
	Transform cachedTransform;

	void Start ()
	{
		manager = transform.parent.GetComponent<RainManager> ();
		mf = GetComponent<MeshFilter> ();
		mf.sharedMesh = manager.GetPreGennedMesh();
		
		cachedTransform = transform;		
		
		// change bounds manually otherwise all children get culled with the default bounds
		Bounds bounds = mf.sharedMesh.bounds;
		// The mesh is shared, so doubling its bounds here changes them for every box that uses it.
		bounds.max *= 2;
		bounds.min *= 2;
		bounds.size *= 2;
		bounds.extents *= 2;
		mf.sharedMesh.bounds = bounds;

		enabled = false;
	}

	void OnBecameVisible ()
	{
		enabled = true;
	}

	void OnBecameInvisible ()
	{
		enabled = false;
	}

	void Update ()
	{
		cachedTransform.position -= Vector3.up * Time.deltaTime * manager.fallingSpeed;
		
		// Once the box's top drops below minYPosition it jumps up two area heights; with a height
		// of 10, it moves up 20.
		if (cachedTransform.position.y + manager.areaHeight < manager.minYPosition) {
			cachedTransform.position += Vector3.up * manager.areaHeight *2;
		}
	}
	
	void OnDrawGizmos ()
	{
		if (transform.parent) {
			Gizmos.color = new Color (0.2f, 0.3f, 3.0f, 0.35f);
			RainManager manager = transform.parent.GetComponent<RainManager> ();
			if (manager) {
				Gizmos.DrawWireCube (
					transform.position + transform.up * manager.areaHeight * 0.5f,
					new Vector3 (manager.areaSize, manager.areaHeight, manager.areaSize));
			}
		}
	}
}
