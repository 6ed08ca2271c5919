using UnityEngine;

/// <summary>
/// Adds, configures and stops TrailArc trails. defaultMat must be set in the editor, because a null
/// material passed to trailOn falls back to it.
/// </summary>
public class TrailManager : MonoBehaviour
{

	/// <summary>
	/// To dynamically add and remove trails, you must have a default "material/texture" to use for the 
	/// trail.  this is always required at DEV-TIME e.g. you need to set this prior to testing in the editor.
	/// </summary>
	public Material defaultMat;
	public bool faceCam = true;
	public bool autoTrail;
	private GameObject myTrail;
	public float lifeTime = 2;
	public float trailWidth = 0.5f;

	// Use this for initialization
	void Start ()
	{
		if (autoTrail) {
			trailOn (transform, defaultMat, lifeTime, trailWidth);
			if (myTrail != null) {
				Invoke ("autoTrailOff", lifeTime);
				// The trail object is destroyed four seconds after lifeTime, so it outlasts the
				// trail's own lifetime.
				Destroy (myTrail, lifeTime + 4);
			}
		}
	}

	private void autoTrailOff ()
	{
		trailOff (null);
	}

	/// <summary>
	/// Turns a trail on, attached to a new child of the given parent.
	/// </summary>
	/// <returns>the ACTUAL transform object used for the trail.  needed for garbage cleanup.</returns>
	/// <param name="parentObj">Parent object.</param>
	public Transform trailOn (Transform parentObj, Material mat, float lifeTime, float trailWidth)
	{
		if (mat == null)
			mat = defaultMat;
		
		GameObject newChild = new GameObject ();
		newChild.transform.parent = parentObj;
		// The zero local pose makes the trail start at the parent's origin and move with it.
		newChild.transform.localPosition = Vector3.zero;
		newChild.transform.localRotation = Quaternion.identity;
		TrailArc mySwipe = newChild.AddComponent<TrailArc> ();
		if (mySwipe != null) {
			// Set the trail's properties
			mySwipe.lifetime = lifeTime;
			mySwipe.fadeOutRatio = 300;
			mySwipe.timeRate = 1.0f;
			mySwipe.pointDistance = 0;
			mySwipe.material = mat;
			// Width tapers from start to end, e.g. 0.5 down to 0.1 with the default trailWidth.
			mySwipe.widths = new[]{ trailWidth, trailWidth * 0.2f };
			mySwipe.colors = new[]{
				Color.white,
				new Color (0.7f, 0.7f, 0.7f, 0.9f),
				new Color (0.2f, 0.2f, 0.2f, 0.5f)
			};
			mySwipe.faceCamera = faceCam;
			mySwipe.minVel = 10;

			// Set it dynamically so we can auto-cleanup.
			myTrail = newChild;
			return newChild.transform;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Stops the trail found under the given object.
	/// </summary>
	/// <param name="parentObj">Parent object.</param>
	public void trailOff (Transform parentObj)
	{
		//needed for autotrail
		if (parentObj == null) {
			// A null argument stops the last trail this component created.
			parentObj = myTrail.transform;
		}
		if (parentObj != null) {
			// This searches the object and its children and returns the first TrailArc found, so
			// only one trail is stopped per call.
			TrailArc mySwipe = parentObj.gameObject.GetComponentInChildren<TrailArc> ();
			if (mySwipe != null) {
				Debug.Log ("     TRAIL OFF");
				mySwipe.stopTrailEarly ();
			} else {
				Debug.Log ("      couldn't find component TrailArc");
			}
		}
	}
}
