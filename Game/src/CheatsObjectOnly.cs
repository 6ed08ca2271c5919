/*
 * Turns off its GameObject at start when no cheats UI exists (CheatsUI.m is null), and destroys it
 * as well unless destroyIfNoCheats is cleared.
 */
using UnityEngine;

// ============================================================================================================== //
// Destroys/deactivates cheats objects if UI object isn't present
// ============================================================================================================== //

public class CheatsObjectOnly
    : MonoBehaviour
{
    /// <summary>
    /// When false, the object is only deactivated, not destroyed.
    /// </summary>
    public bool destroyIfNoCheats = true;

    private void Start()
    {
        if (CheatsUI.m == null)
        {
            gameObject.SetActive(false);

            if (destroyIfNoCheats)
                Destroy(gameObject);
        }
    }
}
