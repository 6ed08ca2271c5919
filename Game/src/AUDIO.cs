/*
 * Central audio singleton: it owns the music AudioSource on its own object, plays short-lived
 * effects on temporary GameObjects, and persists the music and effects volumes through Client.
 * Awake publishes the instance in m and caches the listener. Start loads the saved volumes and
 * creates the Sound Container that temporary effect objects are parented to, so the effect methods
 * expect Start to have run. Every effect path ends in PlaySound or playMenuSound, which scale the
 * requested volume by option_fxVol and schedule the object's destruction. Update eases musicVol
 * toward targetVol, which produces the fade-in after the app resumes.
 */
using UnityEngine;
using System.Collections;

public class AUDIO : MonoBehaviour
{

    public static AUDIO m;

    public bool logAllSounds = false;

    public AudioClip musicMenu;
    public AudioClip musicGameplay;


    public AudioClip[] Audio_Clips;
    public AudioClip[] duckCalls;
    public AudioClip SFX_ItemHightlight;

    public AudioClip sfx_ok;
    public AudioClip sfx_fail;
    public AudioClip sfx_back;
    public AudioClip sfx_cancel;
    public AudioClip sfx_wonCash;
    public AudioClip sfx_cashPayout;
    public AudioClip sfx_cashPayoutBig;
    public AudioClip sfx_shatter;
    public AudioClip sfx_zap;
    public AudioClip sfx_splash;
    public AudioClip sfx_coinSplash;
    public AudioClip sfx_explode;
    public AudioClip sfx_diveFlames;    
    
    
    
    /// <summary>
    /// Max distance for the linear rolloff of sounds made by the positional PlaySound.
    /// </summary>
    public float hearDist = 40;


    private AudioListener listener;
    private AudioSource musicSource;

    private GameObject soundContainer;


    /// <summary>
    /// The volume Update eases toward targetVol; it may go below zero (see OnApplicationPause) and
    /// is clamped only when written to the source.
    /// </summary>
    private float musicVol = 0;
    
    private bool option_fxON = true;
    private float _option_fxVol = 1.0f;
    /// <summary>
    /// A new value is written to Client under option_fxVol and turns effects off when it is zero or
    /// less; assigning the current value does nothing, so nothing is saved.
    /// </summary>
    public float option_fxVol
    {
        get { return _option_fxVol; }
        set
        {
            if (_option_fxVol != value)
            {
                _option_fxVol = value;

                Client.SetFloat("option_fxVol", _option_fxVol);

                if (option_fxVol <= 0) option_fxON = false;
                else option_fxON = true;
            }
        }
    }
	
	
    private bool option_musicON = true;
    private float _option_musicVol = 1.0f;
    /// <summary>
    /// Works like option_fxVol but also applies the value straight to musicSource when it exists;
    /// during Start the source is not yet cached, so only the saved value and the flag change.
    /// </summary>
    public float option_musicVol
    {
        get { return _option_musicVol; }
        set
        {
            if (_option_musicVol != value)
            {
                _option_musicVol = value;

                Client.SetFloat("option_musicVol", _option_musicVol);

                if (_option_musicVol <= 0) option_musicON = false;
                else option_musicON = true;


                if (musicSource != null)
                {
                    musicSource.volume = option_musicVol;

                    if (!option_musicON)
                    {
                        if (!musicSource.isPlaying)
                            musicSource.Pause();
                    }
                }

            }
        }
    }
    
    private float targetVol = 1;

    private AudioClip lastClip;
    /// <summary>
    /// Together with lastClip, lets PlaySound drop a second request for the same clip within one
    /// frame.
    /// </summary>
    private int lastSoundFrameCount;

    public Vector3 audioListenerPos
    {
        get
        {
            if (listener != null)
                return listener.transform.position;
            else
                return Vector3.zero;
        }
    }
	
	
    void Awake()
    {
        // Singleton!
        m = this;

        listener = gameObject.GetComponent<AudioListener>();

    }

    void Start()
    {

        option_musicVol = Client.GetFloat("option_musicVol", 0.5f);

        if (option_musicVol <= 0) option_musicON = false;
        

        option_fxVol = Client.GetFloat("option_fxVol", 1.0f);

        if (option_fxVol <= 0) option_fxON = false;
        

        // Temporary effect objects default to this child as their parent, which keeps them grouped
        // under the audio object.
        soundContainer = new GameObject();
        soundContainer.name = "Sound Container";
        soundContainer.transform.parent = transform;

        musicSource = GetComponent<AudioSource>();


        // Starting musicVol equal to targetVol keeps Update from fading until something moves them
        // apart.
        targetVol = musicVol = option_musicVol;


    }



    void Update()
    {
        float dif = targetVol - musicVol;

        if (Mathf.Abs(dif) > 0.02f)
        {                        
            // Each frame closes a third of the gap per second; with targetVol 0.5 and musicVol
            // -0.5 at 60 fps the first step is 1.0 × 0.0167 × 0.333 ≈ 0.0056, and easing stops
            // once within 0.02 of the target.
            musicVol += dif*Time.deltaTime*0.333f;
            // Clamping keeps a negative musicVol silent, so the audible fade starts only once
            // musicVol climbs past zero.
            musicSource.volume = Mathf.Clamp01(musicVol);
        }

    }

    /// <summary>
    /// On resume only, music is muted and musicVol dropped to -0.5, so Update gives a short silent
    /// stretch and then fades back up to option_musicVol.
    /// </summary>
    public void OnApplicationPause(bool didPause)
    {
        if (!didPause)
        {
            if (musicSource != null)
            {
                musicSource.volume = 0;
            }

            musicVol = -0.5f;
            targetVol = option_musicVol;
        }
    }

    /// <summary>
    /// Runs after each scene load; the listener is repaired first, then gameplay music starts,
    /// which keeps playing without a restart if that clip is already loaded.
    /// </summary>
    void OnLevelWasLoaded(int i)
    {
        AudioListenerCheck();
        StartLevelMusic();
    }
    
    public void StartAttackMusic()
    {
      
        
    }

    public void StopAttackMusic()
    {
       
    }


    public void StartLevelMusic()
    {
        AudioClip musicToPlay = musicGameplay;

        playMusic(musicToPlay, 1f);
    }
    




    /// <summary>
    /// With no listener found it reuses the cached one or fetches or adds one on Camera.main, which
    /// must then exist; with several found it disables every one after the first returned by
    /// FindObjectsOfType.
    /// </summary>
    public void AudioListenerCheck()
    {
      

        AudioListener[] aListeners = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];

        if (aListeners.Length == 0)
        {
            if (listener == null)
            {
                listener = Camera.main.gameObject.GetComponent<AudioListener>();
            }

            if (listener == null)
            {
                listener = Camera.main.gameObject.AddComponent<AudioListener>();
            }
            return;
        }


        if (aListeners.Length > 1)
        {
            for (int i = 0; i < aListeners.Length; i++)
            {
                if (i > 0)
                {
                    aListeners[i].enabled = false;
                }
            }
        }

    }
    
    
    
    
    
    
    
    /// <summary>
    /// The enum value is an index into Audio_Clips, so the enum order must match the array order;
    /// the clip plays as a menu sound at full volume.
    /// </summary>
    public void PlaySound(AudioClips index)
    {
        playMenuSound(Audio_Clips[(int)index], 1);
    }

    

    /// <summary>
    /// Returns null for every one-shot and every rejected request; only looping sounds return their
    /// object, and the caller then owns stopping and destroying it. Example: vol 0.8 with
    /// option_fxVol 0.5 gives a source volume of 0.4.
    /// </summary>
    public GameObject PlaySound(AudioClip sound, Vector3 pos, float pit, float vol, bool loop, GameObject parentObj, int pri)
    {

        if (!option_fxON)
        {
            return null;
        }

        if (!sound) { return null; }


        if (option_fxVol <= 0 || vol <= 0)
        {
            return null;
        }

        if (sound == null)
        {
            Debug.LogWarning("warning NULL sound ");
            return null;
        }


        // A repeat of the same clip in the same frame is dropped, so simultaneous triggers do not
        // stack.
        if (sound == lastClip && lastSoundFrameCount == Time.frameCount)
        {
            return null;
        }

        lastClip = sound;
        lastSoundFrameCount = Time.frameCount;


        GameObject go = new GameObject("Temp (Sound)");
        AudioSource s = go.AddComponent<AudioSource>();

        // A parent passed in by the caller is kept; otherwise the shared Sound Container is used
        // when it exists.
        if (parentObj)
        {

        }
        else if (soundContainer != null)
        {
            parentObj = soundContainer;
        }


        go.name = "Temp (Sound) " + sound.name;
        s.maxDistance = hearDist;
        s.rolloffMode = AudioRolloffMode.Linear;
        s.clip = sound;
        s.volume = vol * option_fxVol;
        s.pitch = pit;
        go.transform.position = pos;
        s.priority = pri;
        s.loop = loop;
        s.Play();
        if (logAllSounds) Debug.Log("PlaySound: " + sound.name + " volume: " + s.volume);

        if (parentObj != null)
        {
            go.transform.parent = parentObj.transform;
            go.transform.position = pos;
        }

        // One-shots are destroyed half a second after the clip's length.
        if (!loop)
        {
            if (pri == 69) Destroy(go, sound.length + 0.5f);
            else Destroy(go, (sound.length + 0.5f));

            return null;
        }
        else
        {
            return go;
        }
    }

    /// <summary>
    /// Plays a clip at the listener position with no same-frame check and no distance settings;
    /// soundContainer must exist, so this needs Start to have run.
    /// </summary>
    public void playMenuSound(AudioClip clip, float vol)
    {

        if (clip == null || !option_fxON)
        {
            return;
        }

        if (vol <= 0)
        {
            return;
        }


        if (option_fxVol <= 0)
        {
            return;
        }

        GameObject go = new GameObject("Temp (Sound) " + clip.name);
        AudioSource s = go.AddComponent<AudioSource>();

        s.transform.position = audioListenerPos;

        go.transform.parent = soundContainer.transform;
        s.clip = clip;
        s.volume = vol * option_fxVol;
        s.Play();

        Destroy(go, clip.length + 0.5f);
        if (logAllSounds) Debug.Log("PlaySound: " + clip.name + " volume: " + s.volume);
        
    }




    public void stopMusic()
    {
        if (musicSource != null)
        {
            musicSource.Stop();
        }
    }


    /// <summary>
    /// Switching clips restarts playback, while asking for the clip already loaded only updates
    /// volume and looping and resumes it if stopped; ignoreListenerVolume keeps
    /// AudioListener.volume from affecting music. Unlike playMusicNL this does not check
    /// option_musicON.
    /// </summary>
    public void playMusic(AudioClip clip, float vol)
    {
        if (clip == null)
        {
            return; // if we're trying to play a clip that is not there or is somehow null, it's not worth stopping the music and should be canceled entirely
        }

        if (musicSource == null)
        {
            return;
        }


        bool isSameClip = (clip == musicSource.clip);

        if (!isSameClip)
        {
            musicSource.Stop();
        }




        musicSource.clip = clip;
        musicSource.volume = vol * option_musicVol;
        musicSource.loop = true;
        musicSource.ignoreListenerVolume = true;

        
        if (!isSameClip || !musicSource.isPlaying) musicSource.Play();

        


        if (logAllSounds) Debug.Log("playMusic: " + clip.name);
    }




    /// <summary>
    /// Plays a clip once without looping, always from the start, and does nothing while music is
    /// switched off.
    /// </summary>
    public void playMusicNL(AudioClip clip, float vol)
    {

        if (clip == null || !option_musicON)
        {
            return;
        }

        if (musicSource == null)
        {
            return;
        }


        musicSource.Stop();

        musicSource.loop = false;
        musicSource.volume = vol * option_musicVol;
        musicSource.clip = clip;
        musicSource.ignoreListenerVolume = true;

        musicSource.Play();


        if (logAllSounds) Debug.Log("playMusic: " + clip.name);

    }








    /// <summary>
    /// Overloads without a position play at the listener position with pitch and volume 1; all of
    /// them ignore a null clip and hand off to _DelayPlay.
    /// </summary>
    public void DelayPlay ( AudioClip sound, float secDelay )
    {
        DelayPlay ( sound , secDelay , false );
    }
    
    public void DelayPlay ( AudioClip sound, float secDelay, bool independentTimeScale )
    {
        if ( sound == null )
        {
            return;
        }
        
       this.StartCoroutine ( _DelayPlay ( sound , audioListenerPos , 1 , 1 , secDelay , independentTimeScale )); 
    }
    
    public void DelayPlay ( AudioClip sound, Vector3 pos, float pit, float vol, float secDelay )
    {
        DelayPlay ( sound , pos, pit, vol, secDelay, false);
    }
    
    public void DelayPlay ( AudioClip sound, Vector3 pos, float pit, float vol, float secDelay, bool independentTimeScale )
    {
        if (sound == null)
        {
            return;
        }

        this.StartCoroutine(_DelayPlay(sound, pos, pit, vol, secDelay, independentTimeScale));
    }
    
    /// <summary>
    /// With independentTimeScale the delay is counted down by subtracting Time.deltaTime each
    /// frame, otherwise WaitForSeconds is used; afterwards the clip plays through PlaySound as an
    /// unparented one-shot at priority 128, so the fx-off and same-frame rules still apply.
    /// </summary>
    private IEnumerator _DelayPlay ( AudioClip sound, Vector3 pos, float pit, float vol, float secDelay, bool independentTimeScale )
    {
        if (sound != null)
        {
            if ( independentTimeScale )
            {
                float timer = secDelay;
                
                while ( (timer-=Time.deltaTime) > 0 )
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForSeconds(secDelay);
            }
            
            // Checked again because the clip asset may have been destroyed during the wait.
            if (sound != null)
                PlaySound(sound, pos, pit, vol, false, null, 128);
        }
    }
    
    /// <summary>
    /// Immediate one-shot at the listener position with pitch and volume 1.
    /// </summary>
    public void Play(AudioClip sound)
    {
        if (sound != null)
        {
            PlaySound(sound, audioListenerPos, 1, 1, false, null, 128);
        }
    }
    
}
