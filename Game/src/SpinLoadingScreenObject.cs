/*
 * Rotates this object 3 degrees about its local Y axis every physics step.
 */
using UnityEngine;

public class SpinLoadingScreenObject : MonoBehaviour
{
    void FixedUpdate()
    {
        transform.Rotate(0, 3, 0, Space.Self);
    }
}
