using UnityEngine;

public class pulseAlpha : MonoBehaviour {
	private Color col;
	public float frequency = 2;
	public float minAlpha = 0.3f;
	public float maxAlpha = 0.7f;
	private float addAlpha = 0.4f;

	// Use this for initialization
	void Start () {
		if(renderer == null){
			enabled = false;
		}
		// addAlpha is the pulse span, 0.4 with the defaults.
		addAlpha = maxAlpha - minAlpha;
	}
	
	public void SetPusleAlpha(pulseAlpha PulseAlpha){
		frequency = PulseAlpha.frequency;
		minAlpha = PulseAlpha.minAlpha;
		maxAlpha = PulseAlpha.maxAlpha;
		// addAlpha is copied too, so the source's computed span carries over.
		addAlpha = PulseAlpha.addAlpha;
		if(renderer == null){
			enabled = false;
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		
	 
	  // rMod runs 0 to 1, so alpha spans minAlpha to minAlpha + addAlpha. The defaults give 0.3
	  // to 0.7.
	  float rMod = (1 + Mathf.Sin(Time.time* frequency)) * 0.5f;
	  
	  if(renderer != null){
		  for(int i = 0; i < renderer.materials.Length; i ++) {
			
			
			if (renderer.materials[i].HasProperty("_Color")) {
			  col = renderer.materials[i].color;
				col.a = minAlpha + addAlpha*rMod;
			  renderer.materials[i].color = col;
			}
		  }
	  }
	}
}
