/*
 * At start, limits the first Light on this object or its children to the chosen layers.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class DirectionalLightMask : MonoBehaviour
{
    public LayerMask lightLayers;

    void Start()
    {

        Light lig = GetComponentInChildren<Light>();
        if (lig != null)
        {
            lig.cullingMask = lightLayers;
        }
    }
}
