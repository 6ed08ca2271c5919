using UnityEngine;

/// <summary>
/// Keeps this object on another one (tutorial arrows and dimmers). With cam3D and cam2D set, a 3D target is
/// carried over to the 2D (UI) camera's space. The offset is in this object's local space (Self) or world.
/// </summary>
public class FollowTransform : MonoBehaviour
{
	public Transform toFollow;
	public Camera cam2D;
	public Camera cam3D;
	public Space offsetSpace = Space.Self;
	public Vector3 offset = Vector3.zero;

	void LateUpdate()
	{
		if (!toFollow) return;
		Vector3 pos = toFollow.position;
		if (cam2D && cam3D)
		{
			Vector3 screen = cam3D.WorldToScreenPoint(pos);
			pos = cam2D.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
		}
		if (offsetSpace == Space.World)
			transform.position = pos + offset;
		else
		{
			transform.position = pos;
			transform.localPosition += offset;
		}
	}
}
