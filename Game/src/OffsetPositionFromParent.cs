/*
 * Each late update, moves this object to its parent's world position plus offset; an unparented
 * object stays put.
 */
using UnityEngine;

public class OffsetPositionFromParent : MonoBehaviour
{
    public Vector3 offset;
    Transform transform;

    void Awake()
    {
        transform = GetComponent<Transform>();
    }

    void LateUpdate()
    {
        if (transform.parent)
            transform.position = transform.parent.position + offset;
    }
}
