/*
 * Draws a short-lived bolt between two transforms. initLightning stores the endpoints and
 * lifetime, and each Update re-centres, re-aims and re-scales the object to span them with random
 * jitter. The bolt destroys itself when the timer runs out or when either endpoint is destroyed.
 * If initLightning is never called, the null endpoints make the first Update destroy the bolt.
 */
using UnityEngine;

//LightningFX

//==========================
//==========================
public class LightningBolt : MonoBehaviour
{
    //--~~~--~~~
    public GameObject impactSparkPrefab;

    //--~~~--~~~
    Transform t1;//top
    Transform t2;//bottom

    Material mat;

    float timer=0.7f;

    float thick = 0.7f;

    //==========================
    //==========================
    void Start()
    {
        //get a unique material
        mat = new Material(renderer.material);
        renderer.material = mat;
    }

    //-----------------------
    //initialiye
    //-----------------------
    public void initLightning(Transform tran1, Transform tran2, float lifeTime, float thickness)
    {
        if ((tran1 == null) || (tran2 == null))
        {
            Debug.LogError("initLightning() null transform error! ");
            Destroy(this.gameObject);
            return;
        }

        AUDIO.m.PlaySound(AUDIO.m.sfx_zap, tran1.position, 1.0f, 1.0f, false, null,100);

        // A smaller value, e.g. 0.01, becomes 0.05 seconds.
        if (lifeTime < 0.05f)
            lifeTime = 0.05f;//at least a few frames

        t1 = tran1;
        t2 = tran2;
        timer = lifeTime;

        stretchMe();
    }

    //-----------------------
    // called every frame
    //-----------------------
    void stretchMe()
    {
        Vector3 center = (t1.position+ t2.position)*0.5f;
        Vector3 diff = t2.position - t1.position;
        float distance = diff.magnitude;
        diff = diff.normalized;
        transform.position = center;
        //rotation
        transform.right = diff;
        //set the size based on the distance
        float sizeMod = Random.Range(0.95f, 1.05f);
        // This factor can be negative or near zero, so the bolt's width flips and flickers from
        // frame to frame.
        float widthMod = Random.Range(-1.3f, +1.3f)*1.0f;

        // Negating the X scale at random mirrors the bolt along its length on about half the
        // frames.
        if (Random.value < 0.5f)
            distance = -distance;

        // Width decays continuously. At 60 fps each frame multiplies it by about 0.992, which
        // leaves roughly 0.6 of the width after one second.
        thick *= 1 - 0.5f * Time.deltaTime;

        transform.localScale = new Vector3(distance * sizeMod, thick * widthMod, thick * widthMod);
    }

    //-----------------------
    void sizzleMe()
    {
 
    }

    //==========================
    //main loop
    //==========================
    void Update()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            Debug.Log("lightning time<0");
            Destroy(this.gameObject);
            return;
        }

        //check for deletion
        if ((t1 == null) || (t2 == null) )
        {
            Debug.Log(" lightning transform = null");
            Destroy(this.gameObject);
            return;
        }

        stretchMe();

        sizzleMe();

        
    }//update
}
