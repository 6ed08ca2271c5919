/*
 * Once at Awake, scales this object's AudioSource volume by the value Client holds under
 * Options_FxVol.
 */
using UnityEngine;

public class ApplySfxVolume : MonoBehaviour
{
    void Awake()
    {
        AudioSource aSource = GetComponent<AudioSource>();

        if (aSource)
        {
            aSource.volume *= Client.GetFloat("Options_FxVol");
        }

    }

}
