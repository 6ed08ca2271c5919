/*
 * Models a water surface analytically. Update advances wobTime, and getWaveHeight sums numWaves
 * sine products at that time to give the height at any point. The plop and ripple methods place
 * their prefabs just above that height and parent them under a shared "FX" object. Plops also call
 * playSplashSound, which rate-limits sounds and plays them through PlaySound on temporary
 * AudioSource objects grouped under "sounds". Awake finds or creates both containers, which the
 * spawn methods rely on.
 */
using UnityEngine;

//==============================
//==============================
public class MeshWave : MonoBehaviour
{
    public bool forceLowDetailWater = false;

    public GameObject hiDetailWater;
    public GameObject loDetailWater;

    public GameObject aiHelper;

    //~~~~~
    public int numWaves;
    /// <summary>
    /// Per-wave parameters read by index 0..numWaves-1. Each array needs at least numWaves entries,
    /// and wave_len entries must be non-zero because they are divisors.
    /// </summary>
    public float[] wave_amp, wave_freq, wave_len;
    public Vector2[] wave_speedDir;
    public float loScrollRate = 0.025f;
    public float warpSiz = 0.002f;
    public float warpSpd = 1.5f;

    public GameObject fxPlop_small;
    public GameObject fxPlop_large;
    public GameObject fxRipl_small;
    public GameObject fxRipl_large;
    public AudioClip[] sound_splashes;


    //~~~~~
    private Vector3[] baseVertices;//not set
    [HideInInspector]
    public float baseY;

    private MeshFilter meshf;
    private Mesh mesh;

    private bool useHighDetail = true;//ignored for now.

    public GameObject fxContainer;
    private float wobTime;

    float splashDelay;

    //~~~~~
    GameObject soundContainer;
    /// <summary>
    /// Multiplies every volume PlaySound sets; Start resets it to 1.
    /// </summary>
    float gameVol = 1;


    void Awake()
    {
        Destroy(aiHelper);
        aiHelper = null;

        //fx container is where FX and all splash ripples are stored
        fxContainer = GameObject.Find("FX");

        // An existing object named FX is reused when found, so several water objects can share one
        // container.
        if (fxContainer == null)
            fxContainer = new GameObject("FX");

        soundContainer = GameObject.Find("sounds");

        if (soundContainer == null)
            soundContainer = new GameObject("sounds");

        //store the base Y for wave addition
        baseY = this.gameObject.transform.position.y;

        // A child named aiHelper is destroyed as well as the object held in the aiHelper field.
        Transform delMe = GameUtil.FindChild(this.transform, "aiHelper");
        if (delMe != null)
            Destroy(delMe.gameObject);



   }//fn Awake

   void Start()
   {
       gameVol =  1;
   }//start

    void Update()
    {
        //the value of time updated once per frame.
        wobTime += Time.deltaTime;

        if (splashDelay > 0)
            splashDelay -= Time.deltaTime;
    }//fn Update    

    //================================
    //FN:getWaveHeight
    //PURPOSE: based on position, sum up the waves and return the height
    //================================
    public float getWaveHeight(Vector3 pos, bool realWorld)
    {
        float height = 0;
        float temp = 0;

        // Each wave divides x and z by its length, scrolls them by speedDir times wobTime*freq,
        // then multiplies sin(6x) by sin(6z); pos.y is ignored. With one wave of amp 0.1, len 2,
        // speedDir (0,0) at pos (0.5, y, 0.5), both coordinates become 0.25, sin(1.5) ≈ 0.997, and
        // the height is about 0.0995.
        for (int i = 0; i < numWaves; i++)
        {
            Vector3 tempPos = pos;
            float pi = wobTime * wave_freq[i];

            tempPos.x = tempPos.x / wave_len[i] + wave_speedDir[i].x * pi;
            tempPos.z = tempPos.z / wave_len[i] + wave_speedDir[i].y * pi;
            temp += Mathf.Sin(tempPos.x * 6) * Mathf.Sin(tempPos.z * 6) * wave_amp[i];
        }
        height += temp;

        if (realWorld)
        {
            // realWorld adds the water object's current Y, not the stored baseY.
            return (height) + this.gameObject.transform.position.y;
        }
        else
            return height;

    }


    //================================
    //FN:PlaySplashSound
    //================================
    public void playSplashSound(Vector3 pos, float vol)
    {
        // Allows at most one splash sound per 0.5 seconds. The delay is set after each attempt and
        // counted down in Update.
        if (splashDelay > 0)
            return;

        if (sound_splashes.Length < 1)
            return;

        // Integer Random.Range excludes the upper bound, so every index can be picked. A null
        // entry plays nothing but still starts the delay.
        int r = UnityEngine.Random.Range(0, sound_splashes.Length);
        float pit = UnityEngine.Random.Range(0.9f, 1.1f);

        if (sound_splashes[r] != null)
            PlaySound(sound_splashes[r], pos, pit, vol, false, null, 300);

        splashDelay = 0.5f;
    }


    //================================
    //FN:fxPlopSmall ("fxPlop_small")
    //================================
    public void fxPlopSmall(Vector3 pos)
    {
        // The 0.05 lift keeps the effect just above the wave surface at that point.
        pos.y = getWaveHeight(pos, true) + 0.05f;

        if (fxPlop_small != null)
        {
            GameObject o = (GameObject)Instantiate(fxPlop_small, pos, Quaternion.identity);
            o.transform.parent = fxContainer.transform;
        }

        playSplashSound(pos, 0.75f);
    }

    //================================
    //FN:fxPlopLarge ("fxPlop_large")
    //================================
    public void fxPlopLarge(Vector3 pos)
    {
        pos.y = getWaveHeight(pos, true) + 0.05f;

        if (fxPlop_large != null)
        {
            GameObject o = (GameObject)Instantiate(fxPlop_large, pos, Quaternion.identity);
            o.transform.parent = fxContainer.transform;
        }

        playSplashSound(pos, 1.0f);
    }

    //================================
    //FN:fxRippleSmall ("fxRipl_small")
    //================================
    public void fxRippleSmall(Vector3 pos)
    {
        // Ripples spawn silently; only the plop methods call playSplashSound.
        pos.y = getWaveHeight(pos, true) + 0.05f;

        if (fxRipl_small != null)
        {
            GameObject o = (GameObject)Instantiate(fxRipl_small, pos, Quaternion.identity);
            o.transform.parent = fxContainer.transform;
        }
    }

    //================================
    //FN:fxRippleLarge ("fxRipl_large")
    //================================
    public void fxRippleLarge(Vector3 pos)
    {
        pos.y = getWaveHeight(pos, true) + 0.05f;

        if (fxRipl_large != null)
        {
            GameObject o = (GameObject)Instantiate(fxRipl_large, pos, Quaternion.identity);
            o.transform.parent = fxContainer.transform;
        }
    }

    //================================
    //FN:playsound
    //================================
    public GameObject PlaySound(AudioClip sound, Vector3 pos, float pit, float vol, bool loop, GameObject parentObj, int pri)
    {
        if (sound == null)
        {
            Debug.Log("warning NULL sound ");
            return null;
        }

        GameObject tempMaster = new GameObject("Temp (Sound)");

        AudioSource t = tempMaster.AddComponent<AudioSource>();

        if (parentObj)
        {
        }
        else
        {
            if (soundContainer != null)
                parentObj = soundContainer;
        }
        //if falloff is smaller, less loud.BUt it more spherical.

        float falloff = 20;

        tempMaster.name = "Temp (Sound) " + sound.name;


        // With linear rolloff and maxDistance 20, the sound fades to silence 20 units from pos.
        t.maxDistance = falloff;
        t.rolloffMode = AudioRolloffMode.Linear;	// distance roll-off method

        t.clip = sound;
        t.volume = vol*gameVol;
        t.pitch = pit;
        tempMaster.transform.position = pos;
        t.priority = pri;
        t.loop = loop;
        t.Play();


        // One-shot sounds are destroyed 0.15 s after the clip ends, and the method returns null.
        // Looping sounds are returned so the caller can stop and destroy them.
        if (loop == false)
        {
            //tempMaster loads "Temp (Sound)" for effect
            if (pri == 69)
            {
                Destroy(tempMaster, sound.length + 0.15f);
            }
            else
            {
                Destroy(tempMaster, sound.length + 0.15f);
            }
            return null;
        }
        else
        {
            return tempMaster;
        }

    }//fn PlaySound

   
}//class
