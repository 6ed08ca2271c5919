/*
 * Carries a death prefab reference set in the inspector and has no behaviour of its own.
 */
using UnityEngine;

public class DeathFX : MonoBehaviour
{
    public GameObject deathPrefab;
}
