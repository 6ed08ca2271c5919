using UnityEngine;

/// <summary>
///  Shadow Controller controls a camera that is fixed looking down at the floor, facing down the vector of the light
///  The camera projects a shadow shape onto the floor.
///  as we dont have pixel shaders (blobby shadow), we need to use actual geomety camera projection matx here.  We need ~3 draws per shadow
///  1) first draw the character only on a layer "shadowCaster"
///  2) blur the result using blur effect 
///  3) Draw all this onto a simple shadow blob shape using a script that has a cameras rendered texture in
/// </summary>
public class ShadowController : MonoBehaviour {
	public GameObject shadowPlane; //flat plane we will use as shadow material
	public string tweakShadowCasterLayerName; // Name of layer of objects to be blitted with projection matx
	public Transform tweakTargetRootBone; //character
	public Transform tweakBone2;public float tweakBone2weight; // a second bone will be interpolated in with wieight of tweakBone 2
	public float tweakFloorYheight=0.005f; //update each scene load, but allow to be tweakable
	public float tweakFloorYbias=0.005f; //will reduce the shadow offset from floor a little, stops visible shadow when very near ground
	public float tweakProjectionRadius=1.0f; //will affect area covered by orth projection
	public Vector3 tweakLightVector = new Vector3(0.0f,-1.0f,0.0f); // default level directional lite vector, normally straight down only
	private Vector3 lightDirFlat; //calced from lightVector xz flattened vector, used for focus position offset
	private float gradient;
	public Vector3 tweakShadowScale = new Vector3(2,2,2); // scale of shadow blob
	public Vector2 tweakShadowOffset = new Vector3(0,0,0);private Vector3 tweakPosition;
	public bool tweakLiveScalePos; //debug switch to live update the blob scale of sliders changed.

	public int tweakShadowResolution=256; // size of the render texture the shadow is drawn into
	public bool tweakSoftShadow=true; // enables the blur effect for soft shadow edges
	public Color tweakShadowColor = new Color(0.05f,0.05f,0.1f,0.55f);
	
	public Material casterMaterial;//Temp material for cloned caster obj (from game) with 'shadowcaster' layer
	public Material shadowMaterial; //Source material for part of the shadow with rendered texture
	public Camera cam;  //used for projecting shadow caster onto the blob shadow shape
	private GameObject shadow; // shadow blob shape that gets the projected image applied
	private RenderTexture rTex; // target for the camera to draw into - this texture gets applied to the shad blob
	private GameObject casterClone;
	
	void Awake () {
	
	}
	
	/// <summary>
	/// Order matters here: updateLightVector runs last because it orients both the shadow shape and
	/// the camera, which must exist by then.
	/// </summary>
	void Start () {
		// Normalized because gradient and the 5 unit camera offset in Update assume a unit vector.
		tweakLightVector = tweakLightVector.normalized;
		
		if(tweakTargetRootBone==null) {
			Debug.LogError("shadow Camera needs target transform to focus on. Destroying self");
			Destroy(this);
			return;
		}
		Debug.Log("ShadowController Start() , target = "+tweakTargetRootBone.parent.name);
		
		cam = GetComponent<Camera>();
		if(cam==null) { //get attached camera ShadowController is scriptified on
			Debug.LogError("ShadowController script needs to be on a camera. Destroying self");
			Destroy(this);
			return;
		}
		
		//SETUP CAMERA FIRST
		if(tweakShadowResolution<64) tweakShadowResolution=64; // 64 is a good minimum
		int casterLayer = LayerMask.NameToLayer(tweakShadowCasterLayerName);
		Debug.Log("shadow setup, Layer:"+tweakShadowCasterLayerName+" = "+casterLayer);
		// The camera sees only the caster layer, so just the character shape is drawn into the
		// texture.
		cam.cullingMask = 1 << casterLayer;
		cam.orthographicSize  = tweakProjectionRadius;
		BlurEffect required = GetComponent<BlurEffect>();
		// Blur is optional; when present its enabled state follows tweakSoftShadow.
		if(required!=null) required.enabled=tweakSoftShadow;
		
		
		

		//SETUP SHADOW OBJECT NEXT
		//shadow creation  
		Vector3 shadPos = tweakTargetRootBone.position;
		shadPos.y = tweakFloorYheight; //just above floor
		shadow = (GameObject)Instantiate(shadowPlane,shadPos, Quaternion.identity); //shadow plane bend onto the floor
		if(shadow==null) Debug.LogError("ERROR ShadowController Start() , shadow error");
		shadow.transform.localScale = tweakShadowScale; //world space override of scale
		shadow.name += "_"+tweakTargetRootBone.parent.name;
		
		//setup material for the shadow shape
		Material shadMat = new Material(shadowMaterial); //need to instantiate new so makes copies for multiple chars
		if(shadMat==null) Debug.LogError("ERROR ShadowController Start() , material error");
		shadMat.name += "_"+tweakTargetRootBone.parent.name;
		shadMat.color = tweakShadowColor;
		
		//setup rendertexture behaviours and 
		rTex = new RenderTexture(tweakShadowResolution,tweakShadowResolution,0,RenderTextureFormat.ARGB32);
		if(rTex==null) Debug.LogError("ERROR ShadowController Start() , render texture error");
		// Clamp keeps edge pixels from wrapping across to the opposite side of the blob.
		rTex.wrapMode = TextureWrapMode.Clamp;
		rTex.filterMode = FilterMode.Bilinear;
		rTex.isCubemap=false;
		rTex.useMipMap=false;
		rTex.anisoLevel=0;
		rTex.format=RenderTextureFormat.ARGB32;
		
		//apply the texture from the camera as the thing the shadow will use to render the output into
		shadMat.SetTexture("_MainTex",rTex);
		shadMat.mainTexture = rTex;
		shadow.renderer.material = shadMat;
		rTex.name += "_"+tweakTargetRootBone.parent.name;
	
		//apply the render target texture to the camera. Camera will now render into that texture
		cam.targetTexture = rTex;
	
		//rotate the caster camera into the light direction vector, we sit above the shadow shape, looking straight down
		updateLightVector(tweakLightVector); //transforms the camera/shadow shape rotation etc
		Debug.Log("ShadowController Start() , finished OK");
	}
	
	//destroys the orth proj shadow, the caster clone, the camera and this script
	public void destroyShadow ()
	{
		Destroy(shadow); //destroy the fake shadow shape we projected caster onto
		if(casterClone!=null) Destroy(casterClone); //destroy the cloned caster object
		shadow=null;
		if(cam!=null) Destroy(cam);//camera only used for projection caster, no other use so remove it too.
		Destroy(this); //destroy the script too, will be on the camera gameobject
	}
	
	// called when the level changes floor height mostly
	public void reInitShadow (float y)
	{ tweakFloorYheight = y; }
	
	//sets the target bones, floor height, caster layer and light vector
	public void initRenderShadow (Transform target, Transform target2, float target2Weight, float y, 
	                              string lay, Vector3 lightVectr, GameObject cloneObj)
	{
		tweakTargetRootBone=target;
		tweakBone2=target2;tweakBone2weight=target2Weight;
		tweakFloorYheight = y;
		tweakShadowCasterLayerName=lay;
		casterClone = cloneObj;
		tweakLightVector=lightVectr;
		updateLightVector(tweakLightVector); //reorients the camera and shadow shape to the light vector
		
		if(lay==null || lay==string.Empty) {
			Debug.LogWarning("WARNING!!!! setupRenderShadow() invalid layer name");
			tweakShadowCasterLayerName="shadowCaster";
		}
	}
	
	//updates the light vector and reorients the shadow shape and the caster camera
	public void updateLightVector (Vector3 shadowCasterVector)
	{
		tweakLightVector = shadowCasterVector;
		lightDirFlat = tweakLightVector;
		lightDirFlat.y = 0;
		// For the default straight-down light gradient is 0, so the shadow stays directly below
		// the focus point.
		gradient = Mathf.Abs(lightDirFlat.magnitude/tweakLightVector.y);
		lightDirFlat.Normalize();
		
		if(shadow!=null) {
			// The shape faces along the flat light direction, so tweakShadowOffset.y shifts along
			// the light and x shifts sideways.
			shadow.transform.forward = lightDirFlat;
			tweakPosition = shadow.transform.forward * tweakShadowOffset.y;
			tweakPosition += shadow.transform.right * tweakShadowOffset.x;
		}
		
		if(cam!=null) cam.transform.forward = tweakLightVector; //do this AFTER flat vector is calced
	}
	
	//update the light shadow caster position.
	void Update () {
		if(shadow==null) return;
		
		//calc center of shadow caster offest
		Vector3 focusPosition;
		
		//IF we have a second bone to work out, we can merge the middle point of 2 bones e.g. player CollisionSphere01 and CollisionSphere02
		if(tweakBone2!=null && tweakBone2weight>0.0f) {
			// Only the horizontal position of bone 2 is blended in; height stays that of the root
			// bone. With weight 0.25 the focus is three quarters root, one quarter bone 2.
			tweakBone2weight = Mathf.Clamp01(tweakBone2weight); //0 to 1 only
			float weight1 = 1.0f-tweakBone2weight;
			 
			Vector3 bone2projected = tweakBone2.position;
			bone2projected.y = tweakTargetRootBone.position.y; //we need bone 2nd bone just yPos
			
			focusPosition = tweakTargetRootBone.position * weight1 + bone2projected*tweakBone2weight;
		}
		else { //single bone, shadow centered on the root bone
			focusPosition = tweakTargetRootBone.position;
		}
		
		//now move the caster projection camera to be just abover this point.
		Vector3 camPos = focusPosition - tweakLightVector*5.0f;
		transform.position = camPos; //ups the camera src of the projection matrix
		
		//calc feet y pos to floor, and adjuts shadow on floor
		float yDist = tweakTargetRootBone.position.y - tweakFloorYheight; //delta between caster and shadow floor on height
		Vector3 shadPos = focusPosition;
		shadPos.y = tweakFloorYheight+tweakFloorYbias; //just above floor
		
		//angle to world up , adds a shadow offset to the slammed down 'shadow shape' to fake it being under feet when jumping etc
		if(yDist>0.0f) {		
			// Example: root 2 units above the floor with gradient 0.5 moves the shape 1 unit along
			// the flat light direction.
			shadPos += lightDirFlat * gradient * yDist; //add bias down vector to get correct flat shadPos;
		}
		
		shadow.transform.position = shadPos + tweakPosition;
		
		// With this on, inspector changes to offset and scale apply every frame; otherwise the
		// offset is only recomputed in updateLightVector.
		if(tweakLiveScalePos) {
			tweakPosition = shadow.transform.forward * tweakShadowOffset.y;
			tweakPosition += shadow.transform.right * tweakShadowOffset.x;
			shadow.transform.localScale = tweakShadowScale;
		}
	}
}
