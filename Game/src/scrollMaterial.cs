/*
 * Scrolls a texture on the first child renderer's material by xSpeed and ySpeed per second, after
 * setting its tiling to tileXY once in Start.
 */
using UnityEngine;

public class  scrollMaterial : MonoBehaviour {
	private Material mat;
	public float xSpeed = 0.25f;
	public float ySpeed;
	public string textureName = "_MainTex";
	public Vector2 tileXY;
	private Vector2 offset;
	
	// Use this for initialization
	void Start () {
		offset = Vector2.zero;

		mat = gameObject.GetComponentInChildren<Renderer>().material;
		
		mat.SetTextureScale(textureName, tileXY);
	}

	// Update is called once per frame
	void Update () {
		if(mat == null)return;
			
			
			
			mat.SetTextureOffset(textureName,offset);
			offset.x += xSpeed* Time.deltaTime;
			offset.y += ySpeed* Time.deltaTime;
			
			// Wraps each offset back into 0 to 1, so 1.1 becomes 0.1 and -0.2 becomes 0.8.
			if(offset.x < 0)
				offset.x ++;
			if(offset.y < 0)
				offset.y ++;
			if(offset.x > 1)
				offset.x --;
			if(offset.y > 1)
				offset.y --;
		
	}
}
