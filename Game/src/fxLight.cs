using UnityEngine;

public class fxLight : MonoBehaviour {
	private Light lite;
	private float initialIntensity;
	private float finalIntensity;
	private float currentIntensity;
	private float timer = 0;
	private float timerTotal = 0;
	// Use this for initialization
	void Start () {
		Debug.Log("FX LIGHT START()");
		lite = this.gameObject.GetComponent<Light>();
		// The light stays off until a flash call enables it.
		lite.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(timer > 0){
			timer -= Time.deltaTime;
			// When the countdown reaches zero the light turns off. A timer of zero or less is
			// never counted down.
			if(timer <= 0 ){
				lite.enabled = false;
			}else{
				float ratio = timer/timerTotal;
				float thisIntensity = Mathf.Lerp(finalIntensity,initialIntensity,ratio);
				lite.intensity = thisIntensity;
			}
		}
	}
	
	public void setLightColor(Color col){
		light.color = col;
	}
	
	public void setLightRadius(float rad){
		light.range = rad;
	}
	
	/// <summary>
	/// Flashes the light with the given color.  Use setLightRadius() to change the radius
	/// </summary>
	/// <param name="tim">
	/// seconds that it will last. <see cref="System.Single"/>
	/// </param>
	/// <param name="intensity">
	/// starting Intensity. <see cref="System.Single"/>
	/// </param>
	/// <param name="col">
	/// color of light. <see cref="Color"/>
	/// </param>
	public void flashFadeLite(float tim, float intensity, Color col){
		flashLit(tim,intensity);
		// The colour is set even when flashLit skips the flash.
		lite.color = col;
	}
	
	public void flashFadeLite(Vector3 pos, float tim, float intensity, Color col){
		
		this.transform.position = pos;
		lite.color = col;
		flashLit(tim,intensity);
		lite.color = col;
	}
	
	public void flashFadeLite(float tim, float intensity){
		lite.color = Color.white;
		flashLit(tim,intensity);
	}
	public void flashFadeLite(Vector3 pos, float tim, float intensity){
		this.transform.position = pos;
		lite.color = Color.white;
		flashLit(tim,intensity);
	}
	
	public void setLitePos(Vector3 pos){
		this.transform.position = pos;
	}
	
	private void flashLit(float tim, float intensity){
		// Flashes only run when DATA.m.lodInt is below 2. Otherwise the timer is cleared and the
		// light is not enabled.
		if(DATA.m.lodInt < 2){
			finalIntensity = 0;
			currentIntensity = initialIntensity = intensity;
			// timerTotal keeps the full duration so the ratio runs from 1 down to 0.
			timer = timerTotal = tim;
			lite.intensity = intensity;
			lite.enabled = true;
		}else{
			timer = 0;
		}
	}
	/// <summary>
	/// Flashs the lite.  sets the intensity
	/// </summary>
	/// <param name='tim'>
	/// Tim.
	/// </param>
	/// <param name='intensity'>
	/// Intensity.
	/// </param>
	public void flashLite(float tim, float intensity){
		if(DATA.m.lodInt < 2){
			// Unlike flashLit, this writes the intensity to the light and keeps it constant for
			// the whole flash.
			currentIntensity = initialIntensity = finalIntensity = intensity;
			timer = timerTotal = tim;
			lite.intensity = intensity;
			lite.enabled = true;
		}else{
			timer = 0;
		}
	}
}
