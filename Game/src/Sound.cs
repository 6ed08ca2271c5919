/*
 * Plays sound effects through static helpers that spawn a temporary GameObject with its own
 * AudioSource per sound. Each object is destroyed about 0.1 seconds after its given length. Effect
 * volume comes from the AudioSource on Ref, set from the saved "Options_FxVol" option. The
 * enum-based Play uses a static copy of StandardSounds made in Start, so before Start it does
 * nothing. Spawned sources sit under a persistent container, or under the scene's AudioListener
 * when one is found.
 */
using UnityEngine;
public class Sound : MonoBehaviour {
    private const float fxMult = 1f;


    public static Sound Ref;


    public AudioClip[] StandardSounds;
    private static AudioClip[] StandardSoundsStatic;

    AudioListener _listener;
    /// <summary>
    /// Lazily finds and caches the scene's first AudioListener, searching again whenever the cached
    /// one is gone.
    /// </summary>
    public AudioListener listener
    {
        get
        {
            if (_listener == null)
                _listener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
            return _listener;
        }
    }


	// Use this for initialization
	void Start () {
        StandardSoundsStatic = StandardSounds;

        // The first instance to start stays Ref; later ones only refresh the static clip array.
        if (Ref == null)
            Ref = this;

        ApplyVolume();
    }

    public void ApplyVolume()
    {
        // Defaults to full volume when the option was never saved.
        float fx = Client.GetFloat("Options_FxVol", 1);

        audio.volume = fx;
    }

    public static float fxVolume
    {
        get
        {
            // Without Ref every effect volume is 0, so sounds play silently.
            if (!Ref)
                return 0f;

            return Ref.audio.volume * fxMult;
        }
    }

    public static void Play(Sounds sound)
    {
        // The enum value indexes StandardSounds; NoSound and out-of-range values are ignored.
        if (sound != Sounds.NoSound)
            if (StandardSoundsStatic != null && (int)sound < StandardSoundsStatic.Length)
		        PlayAsObject(StandardSoundsStatic[(int)sound], StandardSoundsStatic[(int)sound].length);
    }



    public static void Play(AudioClip sound, float[] randomPitch = null)
    {
        if (sound == null)
            return;

        PlayAsObject(sound, sound.length, randomPitch);
    }

    public static void Play(AudioClip[] randomSoundList, float[] randomPitch = null)
    {
        if (randomSoundList == null || randomSoundList.Length <= 0)
            return;

        // The integer Random.Range excludes its upper bound, so every clip index is valid.
        AudioClip sound = randomSoundList[Random.Range(0, randomSoundList.Length)];
        PlayAsObject(sound, sound.length, randomPitch);
    }

    public static void Play(AudioClip sound, float length, float[] randomPitch = null)
    {
        if (sound == null)
            return;

        PlayAsObject(sound, length, randomPitch);
    }



    public static Transform soundContainer;
    public static void Play3D(AudioClip sound, Vector3 pos, float fxVolume, float pitch, GameObject parent,bool looping)
    {
        if (sound == null || !Ref)
            return;

        InitContainer();

        string name = "Sound" + sound.name;

        GameObject g = new GameObject(name);
        if (parent == null)
        {
            g.transform.position = pos;
            g.transform.parent = soundContainer.transform;

        }
        else
        {
            g.transform.position = parent.transform.position;
            g.transform.parent = parent.transform;
        }

        AudioSource aSource = g.AddComponent<AudioSource>();
        if (aSource != null)
        {
            aSource.clip = sound;
            // The caller's volume is scaled by the global effect volume, for example 0.5 * 0.8 =
            // 0.4.
            aSource.volume = fxVolume * Sound.fxVolume;
            aSource.minDistance = Ref.audio.minDistance;
            aSource.maxDistance = Ref.audio.maxDistance;
            aSource.rolloffMode = AudioRolloffMode.Linear;
            aSource.pitch = pitch;
            aSource.priority = 255;
            aSource.loop = looping;
            aSource.Play();
        }
        else
            Destroy(g);

        // Looping sources are not timed out; they persist until destroyed elsewhere.
        if (!looping)
            Destroy(g, sound.length + 0.1f);
    }


	static public void PlayAsObject(AudioClip clip, float length, float[] randomPitch = null)
    {
        if (clip == null)
            return;
        InitContainer();

		GameObject obj = new GameObject("Sound", typeof(AudioSource));
		AudioSource tmpAudio = obj.audio;

        tmpAudio.transform.parent = soundContainer;
        // Parenting to the listener at zero offset plays the sound where it is heard.
        if(Ref && Ref.listener != null)
        {
            tmpAudio.transform.parent = Ref.listener.transform;
            tmpAudio.transform.localPosition = Vector3.zero;
        }
		tmpAudio.clip = clip;
		tmpAudio.volume = fxVolume;
        tmpAudio.loop = false;

        float pitch = 1;
        // One value sets a fixed pitch; two give a random range between them; extra values are
        // ignored.
        if( randomPitch != null )
        {
            if (randomPitch.Length == 1)
                pitch = randomPitch[0];
            else
                pitch = Random.Range(randomPitch[0], randomPitch[1]);
        }
        tmpAudio.pitch = pitch;

		tmpAudio.Play();

        tmpAudio.name = "Temp Sound: " + clip.name;

        // Lifetime follows the given length, so a length shorter than the clip cuts it off.
        Object.Destroy(tmpAudio.gameObject, length + 0.1f);
    }

    static void InitContainer()
    {
        if (soundContainer == null)
            soundContainer = new GameObject("soundContainer").transform;

        // Re-parents under Ref on every call, so the container follows the current Ref.
        if (Ref)
            soundContainer.parent = Ref.transform;

        DontDestroyOnLoad(soundContainer.gameObject);
    }
}
