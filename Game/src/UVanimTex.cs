using UnityEngine;

/*Setting frames will define how many frames to animate in the Y axis. X axis will be all frames along the top in a single row.
 * 
 * */
public class UVanimTex : MonoBehaviour {
    public float uv_v;

    public Material scrollMaterial;
    public bool forceV = false;
    public bool animateOn = true;
    public float timeStep = .25f;
    public int frames = 4;
  
    private float timer = 1f;


    private float uvStep = .25f;
    private float uv = 0;
    // Use this for initialization
    void Start () {
        if (scrollMaterial == null)
        {
            Debug.LogError("UVanimTex has NULL scroll material. trying default material on object :" + name);
            scrollMaterial = renderer.material;
        }
        // frames of 0 gives an infinite step.
        uvStep = 1f / frames;
        timer = timeStep;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (animateOn && scrollMaterial != null)
        {
            timer -= Time.deltaTime;
            if (timer <= 0) 
            {
                timer += timeStep;
                uv += uvStep;
                // Wraps near 1 rather than at 1 to absorb float drift; with 4 frames offsets go
                // 0.25, 0.5, 0.75, then 0.
                if (uv >= 0.99f) 
                    uv--;

                float v=0;
                if (forceV)
                    v = uv_v;

                scrollMaterial.SetTextureOffset("_MainTex", new Vector2(uv, v));
            }
        }
    }
}
