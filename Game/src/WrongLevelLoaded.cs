/*
 * Removes this component on wake, leaving its GameObject in place.
 */
using UnityEngine;

public class WrongLevelLoaded : MonoBehaviour
{
    public void Awake()
    {
        Destroy(this);
    }
}
