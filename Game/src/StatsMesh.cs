using System;
using System.Collections.Generic;
using UnityEngine;

/*
*   Used to create meshes that can be altered (for stats bars)
*   STATS BARS CAN ONLY BE ADJUSTED ON ONE AXIS !!! (horizontally)
*/
public class StatsMesh
{
	public tk2dSprite _Sprite;	
	public MeshFilter		_MeshFilter;
	public Vector3[]		OriginalVerts;
	public Vector2[]		OriginalUVs;

	public float			_ratio { get; private set; }
	private bool			IsHorizontal;
	
	//the mesh filter that you find will go on your apply mesh 
	//the sprite is needed only if you want to adjust the color as well (which is pretty much always)
	public StatsMesh( tk2dSprite sprite )
	{
		MeshFilter filter = sprite.GetComponent<MeshFilter>();
		
		// A sprite without a usable mesh leaves the instance unset, and later SetRatio or SetColor
		// calls will hit null fields.
		if( filter == null || filter.mesh == null || filter.mesh.vertexCount <= 0  )
		{
			Debug.LogError("StatsMesh() sprite parameter is missing mesh, spriteName=" + sprite.name );
			return;
		}
		
		CreateStatMesh( filter, sprite );
	}
	
	//use this one if you are creating a stat mesh from a child game object
	public StatsMesh( MeshFilter filter, tk2dSprite sprite )
	{		
		CreateStatMesh( filter, sprite );
	}
	
	private void CreateStatMesh( MeshFilter filter, tk2dSprite sprite )
	{
		if( filter == null || filter.mesh == null || filter.mesh.vertexCount <= 0 )
		{
			Debug.LogWarning(" CreateStatMesh() mesh problem" );
			if( filter != null ){Debug.LogWarning( " filter name=" + filter.name );}
			if( sprite != null ){Debug.LogWarning( " sprite name=" + sprite.name );}
			return;
		}
		
		if( sprite == null )
		{
			Debug.LogWarning(" CreateStatMesh() sprite null!!" );
			if( filter != null ){Debug.LogWarning( " filter name=" + filter.name );}
			if( sprite != null ){Debug.LogWarning( " sprite name=" + sprite.name );}
			return;
		}
		
		if( filter != null ){Debug.LogWarning( " CreateStatMesh() filter name=" + filter.name );}
		if( sprite != null ){Debug.LogWarning( " CreateStatMesh()  sprite name=" + sprite.name );}
		
		_MeshFilter = filter;
		_Sprite = sprite;
		
		OriginalVerts = new Vector3[ filter.mesh.vertices.Length ];
		filter.mesh.vertices.CopyTo( OriginalVerts, 0 );
		
		OriginalUVs = new Vector2[ filter.mesh.uv.Length ];
		filter.mesh.uv.CopyTo( OriginalUVs, 0 );

		//determine if horiztonal or vertical
		//assuming that it is a minimal bar, with just 2 verts on the top, and two verts on the bottom
		Vector2[] uvs = filter.mesh.uv;
		// Equal v on the first two UVs means the texture runs along u, so SetRatio scales u;
		// otherwise it scales v.
		IsHorizontal = uvs[0].y == uvs[1].y;
	}
	
	/*
	*  Sets the ratio of the bar from 0.0f to 1.0f
	*/
	public void SetRatio( float ratio )
	{
		// Out-of-range input is clamped, so 1.5 fills the bar fully and a negative value empties
		// it.
		ratio = Mathf.Clamp01( ratio );
		_ratio = ratio;
		
		Vector3[] verts = _MeshFilter.mesh.vertices;
		Vector2[] uvs = _MeshFilter.mesh.uv;
		
		//make the ratio work in any direction, since uv mapping determines that
		verts[1] = new Vector3( OriginalVerts[0].x + ((OriginalVerts[1].x - OriginalVerts[0].x) * ratio), verts[1].y, verts[1].z);
		
		if( IsHorizontal ){
			uvs[1].x = OriginalUVs[0].x + ((OriginalUVs[1].x - OriginalUVs[0].x) * ratio);
		}
		else{
			uvs[1].y = OriginalUVs[0].y + ((OriginalUVs[1].y - OriginalUVs[0].y) * ratio);
		}

		// Vertex 3 takes the same x as vertex 1 so the far edge stays straight.
		verts[3] = new Vector3( verts[1].x, verts[3].y, verts[3].z);//this way it works if the mesh is vertical
		
		if( IsHorizontal ){
			uvs[3].x = uvs[1].x;
		}
		else{
			uvs[3].y = uvs[1].y;
		}
		
		// Mesh arrays are read as copies, so the edited arrays must be assigned back or nothing
		// changes on screen.
		_MeshFilter.mesh.uv = uvs;
		_MeshFilter.mesh.vertices = verts;
	}

	/*
	*   Sets the color of the bar
	*/
	public void SetColor( Color color)
	{
		if( color != _Sprite.color ){
			_Sprite.color = color;
		}
	}

	public void SetColor(Color[] colorGradient, float amt, float maxAmt )
	{
		// Splits maxAmt into equal spans between gradient stops; with 3 colours and maxAmt 100,
		// amt 75 lands 50% between colour 1 and colour 2.
		float section = maxAmt / (colorGradient.Length - 1);

		float result = amt / section;
		int first = (int)result;
		float percentInto = (amt - (section * first)) / section;
		
		// Clamping keeps amt at or past maxAmt on the last colour instead of indexing past the
		// array.
		first = Mathf.Clamp( first, 0, (colorGradient.Length - 1) );
		int second = Mathf.Clamp( first + 1, 0, (colorGradient.Length - 1) );
		
		Color finalColor = Color.Lerp( colorGradient[first], colorGradient[second], percentInto );
		
		SetColor ( finalColor );
	}
}
