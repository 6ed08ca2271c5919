/*
 * Fades the alpha of a child tk2dSprite from startAlpha to zero over a slightly randomized time,
 * then destroys the object; without a sprite it removes itself in Start.
 */
using UnityEngine;

public class tk2dFade : MonoBehaviour
{
    public float startAlpha = 1;
    public float fadeTime = 10;
    public float randomExtraTime = 1;
    
    private tk2dSprite spr;
    private Color startCol;
    private float time;
    private float totalTime;
    
    
    void Start ()
    {
        spr = GetComponentInChildren<tk2dSprite>();
        
        if ( spr == null )
        {
            Debug.LogWarning("tk2dFade script is on an object without a tk2d sprite !!!");
            Destroy (gameObject);
            return;
        }
        
        
        startCol = spr.color;
        
        // Example: fadeTime 10 with randomExtraTime 1 gives a fade lasting between 10 and 11
        // seconds.
        time = totalTime = fadeTime + Random.value*randomExtraTime;
        
    }
    
    void Update ()
    {   
        time -= Time.deltaTime;

        if ( time < 0 )
        {
            Destroy (gameObject);
            return;
        }
        
        // lerp falls from 1 to 0, so alpha drops linearly while the sprite keeps its starting RGB.
        float lerp = time/totalTime;
        
        Color t = startCol;
        t.a = startAlpha*lerp;
        spr.color = t;
    }
}
