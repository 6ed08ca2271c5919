/*
 * Places one chunk of rain splash mesh under a RainsplashManager, borrowing the manager's shared
 * pre-generated mesh. The script stays disabled except while its renderer is visible.
 */
using UnityEngine;

public class RainsplashBox : MonoBehaviour
{
	MeshFilter mf;
	Bounds bounds;
	RainsplashManager manager;

	public void Start ()
	{
		transform.localRotation = Quaternion.identity;
		manager = transform.parent.GetComponent<RainsplashManager> ();
		// The bounds sit at height zero below the box and are at least as tall as they are wide.
		bounds = new Bounds (
				new Vector3 (transform.position.x, 0, transform.position.z), 
				new Vector3 (manager.areaSize, Mathf.Max (manager.areaSize, manager.areaHeight), manager.areaSize));

		mf = GetComponent<MeshFilter> ();

		mf.sharedMesh = manager.GetPreGennedMesh ();
		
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

	void OnDrawGizmos ()
	{
		if (transform.parent) {
			manager = transform.parent.GetComponent<RainsplashManager> ();
			Gizmos.color = new Color (0.5f, 0.5f, 0.65f, 0.5f);
			if (manager) {
				Gizmos.DrawWireCube (
					transform.position + transform.up * manager.areaHeight * 0.5f,
					new Vector3 (manager.areaSize, manager.areaHeight, manager.areaSize));
			}
		}
	}
}
