/*
 * Fakes a blob shadow for a foot on a flat floor. Each frame it places its quad at floorY under
 * the tracked bone, slides it along the flat light direction by the bone's height times gradient,
 * and fades its material alpha as the bone rises. Start gives this shadow its own copy of the
 * renderer's material, so the per-frame color changes land on that copy. setupFakeShadow can
 * rebind the bone, floor and light at any time.
 */
using UnityEngine;

public class footShadow : MonoBehaviour {
	public Transform parentBone;
	[HideInInspector]
	public float floorY;
	
	private Vector3 lightDir;
	private Vector3 lightDirFlat;
	private float gradient = 2;
	private Color shadCol;
	public float boneHeight = 0.03f;
	public float shadowMeshLen = 1;
	public float footWidScale = 1.75f;
	public float footLenScale = 1.5f;
	
	private Material myFootMat;
	
	// Use this for initialization
	void Start () {
		
		Vector3 lightDir = (Vector3.right + Vector3.forward + (Vector3.down*0.5f)).normalized;
		
		if(parentBone != null)
			setupFakeShadow(parentBone, transform.position.y,lightDir);

		
		
		MeshRenderer r = this.gameObject.GetComponent<MeshRenderer>();
		myFootMat = new Material( r.material);
		myFootMat.CopyPropertiesFromMaterial(r.material);
		r.material = myFootMat;
		
		
		shadCol = myFootMat.color;
			
		transform.localScale = new Vector3(footWidScale,1,footLenScale);
	}
	
	
	public void setupFakeShadow(Transform bone, float fy, Vector3 liteDir){
		parentBone = bone;
		floorY = fy;
		lightDir = liteDir;
		
		lightDirFlat = -lightDir;
		
		lightDirFlat.y = 0;
		// gradient is the horizontal run per unit of drop along the light; for the direction built
		// in Start, (1, -0.5, 1) normalized, it is about 1.414/0.5 = 2.83.
		gradient = Mathf.Abs(lightDirFlat.magnitude/ lightDir.y);
		
		lightDirFlat.Normalize();
		transform.forward = lightDirFlat;
	}
	
	
	// Update is called once per frame
	void Update () {
		// Removes only this component once the bone is gone, so the shadow stops following.
		if(parentBone == null){
			Destroy(this);
			return;
		}
		Vector3 pos = parentBone.position;
		float yDif = (pos.y - boneHeight) -floorY;
		
		Vector3 loc = pos;
		loc += transform.right*-0.15f;
		loc -= transform.forward*0.07f;
		loc.y =floorY+0.025f;
		
		float alpha = 1;
		
		if(yDif > 0){
			loc += lightDirFlat* gradient * yDif;
			// Alpha falls by 2 per unit of height and is halved when applied, so a bone 0.25 above
			// its rest height gives 0.25 opacity, and the shadow vanishes at 0.5.
			alpha -= yDif*2;
			alpha = Mathf.Clamp01(alpha);
		}
		
		
		Color tmpCol = shadCol;
		tmpCol.a = alpha*0.5f;
		myFootMat.color = tmpCol;
		transform.position = loc;
	}
}
