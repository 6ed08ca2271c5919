using UnityEngine;

///shadowBlobs is script placed on a player prefab to create a fake blob shadow on the floor
/// This blob shadow can be drawn under some bones only and have specific scale or depth/rotation offsets
public class shadowBlobs : MonoBehaviour {
	public float floorHeight=0.01f;
	public GameObject shadowBlob;
	public float scaleMultiplier=1.0f;
	public string[] boneNames;
	private Transform[] bones;

	public bool use_scales=false;
	public float[] scales; //for each bone the scale as well sep Scale and alpha, as they both may vary for a bneshadow
	public bool use_alphas=false;
	public float[] alphas;
 
	private Material[] boneMats;
	private Material shadMat;
	private float gradient=0.5f;
 
	public GameObject[] shadows;
	private Vector3 lightDir;
	private Vector3 lightDirFlat;
	private GameObject shadowContainer;
	
	void Start () {
		if(shadowContainer==null) { //to keep hierachy clean of shadow blobed
			shadowContainer = GameObject.Find("shadowContainer");
			if(shadowContainer==null) {
				shadowContainer = new GameObject("shadowContainer");
				shadowContainer.transform.position = Vector3.zero;
			}
		}
		
		Vector3 liteDirection = -Vector3.up; //default value
		GameObject mainLight = GameObject.Find("Light Main Directional");
		// The light's forward is weighted twice against straight down, so blobs lean toward the
		// light; with no main light, shadows sit directly under the bones.
		if(mainLight!=null) liteDirection = (liteDirection + mainLight.transform.forward*2.0f).normalized;
		
		if(shadowBlob==null) {
			Debug.Log("cant add blobby shadows without a shadowBlob obj to obj:"+name);
			return;
		}
		// Checked before the arrays are sized; returning here leaves bones null, so Update then
		// removes this script.
		if(boneNames.Length<1) {
			Debug.Log("cant add blobby shadows without any bones!");
			return; //if no bones, then shadowblob is just a decal?!
		}
		 
		//will populate shadow reference array
		bones = new Transform[boneNames.Length];
		shadows = new GameObject[boneNames.Length];
		boneMats = new Material[boneNames.Length];
		
		//will store constants to speed up per-frame cals
		setupConstants(liteDirection);
		
		//setup bone references and material references
		if(boneNames.Length>0) {
			for(int i=0;i<boneNames.Length;i++) {
				// The name root maps to this object's own transform; any other name is searched
				// under the parent.
				if(boneNames[i]=="root") bones[i] = transform;
				else bones[i] = GameUtil.FindChildContaining(transform.parent, boneNames[i]);
			
				if(bones[i]==null) {
					Debug.LogError("ERROR!, cant find shadow bone named :- "+boneNames[i]);
					// An empty array makes Update log a warning and destroy this script on the
					// next frame.
					bones = new Transform[0]; //cause error later
					return;
				}
			}
		}
		
		//create shadows and their material instances
		for(int i=0;i<bones.Length;i++) {
			shadows[i] = (GameObject)Instantiate(shadowBlob,bones[i].position,Quaternion.identity);
			Vector3 shadPos = transform.position;
			shadPos.y = floorHeight;
			shadows[i].transform.position = shadPos;
			shadows[i].transform.parent = shadowContainer.transform;
			if(use_scales) { 
				// When use_scales or use_alphas is on, that array must hold at least as many
				// entries as boneNames.
				float scale = scales[i];
				shadows[i].transform.localScale = new Vector3(scale,scale,scale);
			}
			if(use_alphas) {
				MeshRenderer shadMR = shadows[i].GetComponent<MeshRenderer>();
				
				// Each blob gets its own material copy so changing alpha on one does not change
				// the others.
				boneMats[i] = new Material(shadMR.material); //copy the shader from original
				boneMats[i].CopyPropertiesFromMaterial(shadMR.material); //copys properties like textures
				
				Color col = boneMats[i].color;
				col.a = alphas[i];
				boneMats[i].color = col; //change alpha of this bne's blob shadow
				shadMR.material = boneMats[i];
			}
		}
	}
	
	public void setShadowFloorHeight (float floorY)
	{ floorHeight = floorY; }
	
	public void destroyShadowBlobs ()
	{
		Debug.LogWarning ("destroyShadowBlobs() removing "+shadows.Length+" shadowBlobs from character "+gameObject.name);
		for (int i = 0; i < shadows.Length; i++)
		{
			Destroy(shadows[i]);
			shadows[i]=null;
		}
		// Destroying this component also stops Update, so no later frame reads the nulled shadow
		// entries.
		Destroy(this);// destroy the script itsself

	}
	
	public void setupConstants (Vector3 liteDir)
	{
		lightDir = liteDir;
		lightDirFlat = lightDir;
		lightDirFlat.y = 0;
		// gradient is horizontal light travel per unit of drop; for a direction of (0.6,-0.8,0) it
		// is 0.75, so a bone 1 unit up shifts its shadow 0.75 units.
		gradient = Mathf.Abs(lightDirFlat.magnitude/lightDir.y);
		lightDirFlat.Normalize();
		// The zero check skips rotation when the light points straight down, where the flat vector
		// has no direction.
		if(lightDirFlat!=Vector3.zero) transform.forward = lightDirFlat;
	}
	
	void Update () {
		if(bones==null || bones.Length<1) {
			Debug.LogWarning("ERROR cant add blobby shadows without any bones!");
			Destroy(this);
			return; //if no bones, then shadowblob is just a decal?!
		}
		
		for(int i=0;i<bones.Length;i++) {
			//calc feet y pos to floor, and adjuts shadow on floor
			Vector3 bonePos = bones[i].position;
			float yDist = bonePos.y - floorHeight;		
			Vector3 shadPos = bonePos;
			shadPos.y = floorHeight + 0.01f; //just above floor
			//angle to world up
			float alpha = 1.0f;
			if(yDist>0.0f) {
				//add bias down vector to get correct flat shadPos;
				shadPos+=lightDirFlat*gradient * yDist;
				alpha-=yDist*2.0f;
				alpha = Mathf.Clamp01(alpha);
			}
			//use x and z of bone, and floor height for y value
			shadows[i].transform.position = shadPos;
		}//end of bone for loop
	}
	
	/// <summary>
	/// Depth-first search for an exact name match, starting with current itself; returns null when
	/// nothing matches.
	/// </summary>
	public static Transform FindChild(Transform current,string name) {
		if(current.name==name) return current;
		
		for(int i=0;i<current.GetChildCount();i++) {
			Transform found = FindChild(current.GetChild(i),name);
			if(found!=null) { //we have found the one we are after!
				return found;
			}
		}
		return null;
	}
}
