/*
 * Gives a spot in the world an ambient soundscape: an optional looping clip on ambientAudioSource
 * plus random one-shot clips played at jittered positions nearby. Start sets up the loop and the
 * first one-shot timer. Update keeps the loop volume tied to Sound.fxVolume, and when the timer
 * runs out it calls OnStartRandomSound. That method picks a clip, varies its volume and pitch and
 * passes it to the local PlaySound. One-shot volume is gated by the main camera's distance through
 * getVolumeRangeMult.
 */
using UnityEngine;



public class AmbientSoundController2 : MonoBehaviour
{
    public bool drawGizmoPosition = false;

    /// <summary>
    /// Max distance for the looping source; maxHearRange plays the same role for one-shots and also
    /// sets the distance cutoff.
    /// </summary>
    public float constantHearRange = 40;

    public AudioSource ambientAudioSource;

    public bool scareDiminish = false;  // airports scare people

    public AudioClip constantLoop;
    public float constantVolume;

    public float oneShotDelay = 5;
    public float pitchVariation = 0.15f;
    public float volVariation = 0.15f;
    public float maxHearRange = 35;
    public float flatVolumeRange = 0;

    /// <summary>
    /// oneShotVolumes holds a base volume for the clip at the same index; Start stops early if the
    /// two lengths differ.
    /// </summary>
    public AudioClip[] oneShots;
    public float[] oneShotVolumes;

    /// <summary>
    /// Name of a shared GameObject looked up in Start; one-shot objects are parented under it, so
    /// controllers using the same name share one container.
    /// </summary>
    public string parentName = "Temp FX Sounds";


    private float tweakVolumeMultiply = 0.7f; // volume comes into play late, so let's turn it down
    private float tweakDelayMultiply = 1.7f; // sounds come into play more frequently and play too often, so let's increase the delay




    /// <summary>
    /// Seconds left until the next one-shot; it is 0 until Start sets it.
    /// </summary>
    private float nextOneShotTimer;
    private float adjustVolumeTimer;

    private bool playingLoop = false;

    private GameObject parentObj;
    

    void Start()
    {
        // Each controller's Start moves the shared container to its own position.
        parentObj = GameObject.Find(parentName);
        if (parentObj == null)
        {
            parentObj = new GameObject(parentName);
        }
        parentObj.transform.position = transform.position;


        // Returning early also skips the loop setup and leaves nextOneShotTimer at 0, so Update
        // still fires one-shots from the first frame.
        if (oneShots.Length != oneShotVolumes.Length)
        {
            Debug.Log("Error, oneShots.Length  does not match oneShotVolumes.Length  XXXXXXXXXXXXXXXXXX");
            return; // won't be able to reference array without fail
        }
        
        
        if (constantLoop != null)
        {
            // The loop volume is the global effects volume times constantVolume; Update reapplies
            // the same product every frame so later volume changes take effect.
            float vol = Sound.fxVolume * constantVolume;

            ambientAudioSource.clip = constantLoop;
            ambientAudioSource.pitch = 1;
            ambientAudioSource.volume = vol;
            ambientAudioSource.loop = true;


            ambientAudioSource.Play();

            ambientAudioSource.maxDistance = constantHearRange;
            ambientAudioSource.rolloffMode = AudioRolloffMode.Linear;

            


            playingLoop = true;


            adjustVolumeTimer = Random.value;
        }


        // The first one-shot comes after exactly oneShotDelay; later gaps are randomized and
        // stretched in Update.
        nextOneShotTimer = oneShotDelay;

    }


    /// <summary>
    /// Arrays and the AudioSource are shared by reference rather than duplicated;
    /// drawGizmoPosition, constantHearRange and scareDiminish keep this instance's values.
    /// </summary>
    public void Copy(AmbientSoundController2 asc)
    {
        this.ambientAudioSource = asc.ambientAudioSource;
        this.constantLoop = asc.constantLoop;

        this.oneShotDelay = asc.oneShotDelay;
        this.pitchVariation = asc.pitchVariation;
        this.volVariation = asc.volVariation;
        this.constantVolume = asc.constantVolume;
        this.maxHearRange = asc.maxHearRange;
        this.flatVolumeRange = asc.flatVolumeRange;


        this.oneShots = asc.oneShots;
        this.oneShotVolumes = asc.oneShotVolumes;


        this.parentName = asc.parentName;


        this.tweakDelayMultiply = asc.tweakDelayMultiply;
        this.tweakVolumeMultiply = asc.tweakVolumeMultiply;
    }




    // if we're outside max hear range, mute, and if we're in flatvolumerange, then there will be no abtement
    private float getVolumeRangeMult()
    {
        // Both closer cases return 1, so a one-shot is either skipped beyond maxHearRange or
        // played at its full computed volume.
        Vector3 p1 = Vector3.zero;
        if (Camera.main != null)
            p1 = Camera.main.transform.position;        // for debug, camera main will sometimes be NULL, set to 0,0,0
        
        Vector3 dv = p1 - gameObject.transform.position;

        if (dv.magnitude > maxHearRange)
        {
            return 0;
        }
        else if (dv.magnitude < flatVolumeRange)
        {
            return 1;
        }
        else  // (dv.magnitude < maxHearRange)
        {            
            return 1;
        }
    }
   

    void OnDrawGizmos()
    {
        if (drawGizmoPosition)
        {
            if (constantLoop != null)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(transform.position, constantHearRange);
            }

            if (oneShots != null && oneShots.Length > 0)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawWireSphere(transform.position, maxHearRange);
            }

            Gizmos.DrawCube(transform.position, Vector3.one);
        }
    }


    void OnStartRandomSound()
    {
        if (oneShots.Length > 0)
        {
            // With the default tweak of 0.7 the multiplier is either 0 or 0.7, so the 0.05 check
            // below only rejects the out-of-range case.
            float volMult = getVolumeRangeMult();
            
            volMult *= tweakVolumeMultiply;

            if (volMult > 0.05f)
            {
                // fxVol is a quarter of option_fxVol and must reach 0.5, so option_fxVol must be
                // at least 2 for anything to play; at option_fxVol 3 the multiplier becomes (0.75
                // − 0.5) × 2 = 0.5.
                if (scareDiminish)
                {
                    float fxVol = AUDIO.m.option_fxVol*0.25f;    // reducing airport objects volume here
                    if (fxVol < 0.5f)
                    {
                        return;
                    }
                    else
                    {
                        volMult *= (fxVol-0.5f)*2;
                    }
                }

                int randomIndex = Random.Range(0, oneShots.Length);

                float volume = 1;
                if (randomIndex < oneShotVolumes.Length)
                {
                    volume = oneShotVolumes[randomIndex];
                }

                


                // Example: a base volume of 0.8 with volVariation 0.15 lands between about 0.65
                // and 0.95, is clamped to 0.1–2, then multiplied by 0.7 when in range.
                float ranVol = (Random.value - 0.5f) * volVariation * 2;
                volume += ranVol;
                volume = Mathf.Clamp(volume, 0.1f, 2);

                volume *= volMult;

                // The sound is placed up to 10 units either side on x and z and up to 10 units
                // above the controller.
                Vector3 pos = transform.position;
                pos.x += (Random.value - 0.5f) * 20;
                pos.y += Random.value * 10;
                pos.z += (Random.value - 0.5f) * 20;


                // With pitchVariation 0.15 the offset lies between -0.15 and 0.15, giving a pitch
                // of roughly 0.85 to 1.15.
                float ranPit = (Random.value - 0.5f) * pitchVariation * 2;
                // The final pitch varies around 1 and is clamped to between 0.2 and 2.5.
                ranPit = Mathf.Clamp(1 + ranPit, 0.2f, 2.5f);


                PlaySound(oneShots[randomIndex], pos, ranPit, volume, false);
            }

           
        }
        else
        {
            Debug.Log("Error, no ambient one-shot sounds assigned    XXXXXXXXXXXXXXXXXXX");
        }

    }

    void Update()
    {
        if (playingLoop)
        {
            ambientAudioSource.volume = Sound.fxVolume * constantVolume;
        }

        nextOneShotTimer -= Time.deltaTime;

        if (nextOneShotTimer < 0)
        {
            OnStartRandomSound();
            // With oneShotDelay 5 and the default tweak 1.7 the next gap falls between 8.5 and 17
            // seconds.
            nextOneShotTimer = oneShotDelay * (1 + Random.value);

            nextOneShotTimer *= tweakDelayMultiply;
        }


    }


    /// <summary>
    /// Applies Sound.fxVolume and priority 20, and destroys one-shots three seconds after the
    /// clip's length; nothing is returned to the caller.
    /// </summary>
    void PlaySound(AudioClip sound, Vector3 pos, float pit, float vol, bool loop)
    {
        if (sound == null)
        {
            return;
        }




        GameObject go = new GameObject("Temp Sound : ");
        AudioSource s = go.AddComponent<AudioSource>();

        if (s == null)
        {
            Debug.LogError("ERROR, couldn't add a soundSource component");
            return;
        }

        s.clip = sound;
        go.name = "Temp Sound : " + sound.name;
        s.volume = vol * Sound.fxVolume;
        s.pitch = pit;

        s.loop = loop;
        s.maxDistance = maxHearRange;
        s.rolloffMode = AudioRolloffMode.Linear;
        go.transform.position = pos;
        s.priority = 20;
        s.Play();

        if (parentObj != null)
        {
            go.transform.parent = parentObj.transform;
        }

        if (!loop)
        {
            Destroy(go, sound.length + 3f);
            
        }
    }
}
