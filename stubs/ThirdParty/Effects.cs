// Stand-ins for the BlurEffect image effect (Standard Assets) and the TrailArc swipe-trail component (not the real
// ones): they keep the settings the game gives them and draw nothing.
using UnityEngine;

public class BlurEffect : MonoBehaviour { }

public class TrailArc : MonoBehaviour
{
	public float lifetime = 1f, fadeOutRatio, timeRate = 1f, pointDistance, minVel;
	public Material material;
	public float[] widths;
	public Color[] colors;
	public bool faceCamera;
	public bool emitting = true;

	// Stops adding trail points; what was drawn would fade over `lifetime`.
	public void stopTrailEarly() { emitting = false; }
}
