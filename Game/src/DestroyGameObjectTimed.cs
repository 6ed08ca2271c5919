using UnityEngine;

public class DestroyGameObjectTimed : MonoBehaviour
{
    public float delay;

    // Use this for initialization
    void Start()
    {
        // The delay is in seconds; 0 destroys at the end of this frame.
        Destroy(gameObject, delay);
    }

}
