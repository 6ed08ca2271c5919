/*
 * Chooses one of its configured clips, either by clip name or at random, and plays it at this
 * object's position through Sound.Play3D, using that entry's volume, loop flag and a fixed or
 * random pitch. Awake can trigger this automatically using the playOnAwake name, either at once or
 * after playOnAwakeDelay through InvokeGPC.
 */
using UnityEngine;
using System.Linq;
#pragma warning disable 0618
public class PlaySound : MonoBehaviour
{

    [System.Serializable]
    public class ClipData
    {
        public AudioClip clip;
        public bool loop;
        public float[] pitch;
        public float volume = 1f;
    }

    public float playOnAwakeDelay = 0f;
    public ClipData[] clips;

    /// <summary>
    /// "Random" picks any entry; a null or empty string turns off playing on Awake.
    /// </summary>
    public string playOnAwake = "Random";


    void Awake()
    {

        if (!string.IsNullOrEmpty(playOnAwake))
        {
            if (playOnAwakeDelay <= 0) //do right away
            {
                Play(playOnAwake);
            }
            else //delay
            {
                this.InvokeGPC(playOnAwakeDelay, () =>
                    {
                        Play(playOnAwake);
                    });
            }
        }
    }

    public void PlayRandom()
    {
        Play("Random");
    }

    public void Play(string clipName)
    {
        ClipData clipData = null;

        if (clipName == "Random")
        {
            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // Length - 1 can be picked.
            clipData = clips[UnityEngine.Random.Range(0, clips.Length)];
        }
        else
        {
            // Yields null when no clip has this name, and Play(ClipData) then does nothing.
            clipData = clips.FirstOrDefault(c => c.clip != null && c.clip.name == clipName);
        }

        Play(clipData);
    }

    public void Play(ClipData clipData)
    {
        if (clipData != null)
        {
            float pitch = 1; //default normal pitch
            // No pitch values keeps a pitch of 1, one value sets a fixed pitch, and two or more
            // values pick randomly between the first two, ignoring any further values.
            if (clipData.pitch.Length > 0)
            {




                if (clipData.pitch.Length == 1)  //just 1 pitch it'll be a set pitch
                {
                    pitch = clipData.pitch[0];

                }
                else //2 pitch values, it is a range to play at
                {
                    pitch = UnityEngine.Random.Range(clipData.pitch[0], clipData.pitch[1]);
                }
            }

            // A volume of zero is treated as unset and replaced with 1, and the change is stored
            // on the entry itself.
            if (clipData.volume == 0)
                clipData.volume = 1;


            if (gameObject != null)
            {
                Sound.Play3D(clipData.clip, transform.position, clipData.volume, pitch, gameObject, clipData.loop);
            }
        }
    }

}
