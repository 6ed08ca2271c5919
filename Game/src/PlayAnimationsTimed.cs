/*
 * Plays a list of named clips one after another on the Animation component, cross-fading into each
 * entry and holding it for that entry's duration. Update advances the current entry's timer and
 * moves on once the duration has passed. After the last entry it loops back to the first, destroys
 * the object, or stops by clearing currentData.
 */
using System;
using UnityEngine;

public class PlayAnimationsTimed : MonoBehaviour
{

    public bool looping;
    public bool autoDestroy;


    [Serializable]
    public class Data
    {
        public string animName;
        public float duration;
        public float crossFadeTime;

        /// <summary>
        /// Reset to zero when Update switches to this entry; Start does not reset it for the first
        /// entry.
        /// </summary>
        internal float timer;
    }

    public Data[] animsToPlay;
    internal Data currentData;
    internal Animation anim;

    int idx;

    // Use this for initialization
    void Start()
    {
        idx = 0;
        // Requires at least one entry in animsToPlay.
        currentData = animsToPlay[idx];
        anim = GetComponent<Animation>();

        PlayAnim(currentData);
    }

    // Update is called once per frame
    void Update()
    {
        if (currentData == null)
            return;
        currentData.timer += Time.deltaTime;
        // Any overshoot past the duration is dropped, because the next entry's timer starts again
        // at zero.
        if (currentData.timer > currentData.duration)
        {
            idx++;
            if (idx >= animsToPlay.Length)
            {
                if (looping)
                    idx = 0;
                else if (autoDestroy)
                    Destroy(gameObject);
            }

            // With autoDestroy set, idx stays past the end here, so currentData becomes null and
            // nothing more plays before the object is destroyed.
            if (idx < animsToPlay.Length)
            {
                currentData = animsToPlay[idx];
                currentData.timer = 0;
                PlayAnim(currentData);
            }
            else
                currentData = null;

        }

    }
    void PlayAnim(Data data)
    {
        anim.CrossFade(data.animName, data.crossFadeTime);
    }

}
