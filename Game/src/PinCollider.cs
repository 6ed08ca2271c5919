/*
 * Keeps a Box, Sphere or Capsule collider's centre pinned to the point recorded in Start,
 * rewriting it every LateUpdate while the transform moves. In World space the stored point is
 * converted back into local coordinates each frame. In Self space it is offset against the current
 * localPosition. Setting applyX, applyY or applyZ to false keeps the existing centre value on that
 * axis. Collider types other than these three are left untouched.
 */
using UnityEngine;

public class PinCollider : MonoBehaviour
{
    public Collider col;
    public Space space = Space.World;
    private Vector3 startPos;
    public bool applyX = true;
    public bool applyY = true;
    public bool applyZ = true;

    void Start()
    {

        if (col == null)
            col = GetComponent<Collider>();

        if (space == Space.World)
        {
            Vector3 objPos = col.transform.position;
            Vector3 worldCenter = objPos + col.bounds.center;
            // Adding objPos and then subtracting it reduces this to col.bounds.center, the
            // collider's world-space centre at start.
            startPos = worldCenter - objPos;
        }
        else
        {
            Vector3 objPos = col.transform.localPosition;
            Vector3 worldCenter = objPos + col.transform.InverseTransformPoint(col.bounds.center);
            startPos = worldCenter - objPos;
        }
    }

    void LateUpdate()
    {
        if (col is BoxCollider)
        {
            (col as BoxCollider).center = GetCenter((col as BoxCollider).center);

        }
        else if (col is SphereCollider)
        {
            (col as SphereCollider).center = GetCenter((col as SphereCollider).center);

        }
        else if (col is CapsuleCollider)
        {
            (col as CapsuleCollider).center = GetCenter((col as CapsuleCollider).center);
        }
    }
    private Vector3 GetCenter(Vector3 current)
    {
        Vector3 newCenter = new Vector3();
        if (space == Space.World)
        {
            newCenter = col.transform.InverseTransformPoint(startPos);
        }
        else
        {
            // In Self space the stored point is relative to the parent, so subtracting the current
            // localPosition yields the centre offset.
            newCenter = startPos - col.transform.localPosition;
        }
        if(!applyX)
        {
            newCenter.x = current.x;
        }
        if (!applyY)
        {
            newCenter.y = current.y;
        }
        if (!applyZ)
        {
            newCenter.z = current.z;
        }
        return newCenter;
    }
}
