/*
 * Copies one skeleton's pose onto another every frame. setupCopy must run first: it rejects null
 * or empty arguments, finds the named root bone under each object and collects every transform
 * below each root. On any failure it logs, destroys this component and returns false. LateUpdate
 * then, while both objects are active, copies the objects' world pose, the root bone's world pose
 * and each bone's local pose. Bones are paired by array index, so both hierarchies need the same
 * layout.
 */
using UnityEngine;

public class AnimCopy : MonoBehaviour {
	private Transform tranSource,tranTarg; //c# transform references are faster than worrying bout through Gameobject
	private GameObject sourceObj, targetObj;
	/// <summary>
	/// Paired by index; GetComponentsInChildren includes the root bone itself at index 0.
	/// </summary>
	private Transform[] bonesSource, bonesTarg;
	private bool printed;
	private int cnt;
	
	// Use this for initialization
	public bool setupCopy(GameObject source, GameObject target, string rootName) {
		if(source==null)
		{ Debug.LogError("setupCopy NULL 'source' paramater !!! ");
		  Destroy(this);
		  return false; }
		
		
		if(target==null)
		{ Debug.LogError("setupCopy NULL 'target' paramater !!! ");
		  Destroy(this);
		  return false; }
		
		
		if(rootName==null || rootName==string.Empty)
		{ Debug.LogError("setupCopy rootName null or empty string ");
		  Destroy(this);
		  return false; }
		
		sourceObj = source;
		targetObj = target;
		
		// The same bone name is searched in both objects, so both rigs must use it.
		tranSource = GameUtil.FindChild(source.transform,rootName);
		tranTarg = GameUtil.FindChild(target.transform,rootName);
		
		if(tranSource==null || tranTarg==null)
		{ Debug.LogError("AnimCopy() setupCopy() failed finding root bone :"+rootName);
		  Destroy(this);
		  return false; }
		
		// Array order follows the hierarchy walk, so index i matches the same bone on both sides
		// only if the two rigs are built alike.
		bonesSource = tranSource.GetComponentsInChildren<Transform>();
		bonesTarg = tranTarg.GetComponentsInChildren<Transform>();
		
		Debug.Log("AAAAAAAAAAA  AnimCopy() setupCopy() found numBones="+bonesSource.Length);
		return true;
	}
	
	/// <summary>
	/// LateUpdate runs after Unity applies animation, so this reads the source pose animated this
	/// frame.
	/// </summary>
	void LateUpdate () {
		if(targetObj!=null && sourceObj!=null && targetObj.activeInHierarchy && sourceObj.activeInHierarchy
			&& bonesSource!=null && bonesSource.Length>0
			&& bonesTarg!=null && bonesTarg.Length>0) 
		{
			if(tranTarg==null || tranSource==null) return;
			//transform copy root transfrom fro source obj to target obj
			targetObj.transform.rotation = sourceObj.transform.rotation;
			targetObj.transform.position = sourceObj.transform.position;
			
			//transform copy the root bone position
			tranTarg.rotation = tranSource.rotation;
			tranTarg.position = tranSource.position;
			
			//now do all the top level bones but will get all child bones too with GetComponentsIsChildren();
			bool debug = false;
			// At most 75 bones, and never past the shorter array: with 80 source and 70 target
			// bones, 70 are copied.
			for(int i=0;i<bonesSource.Length && i<bonesTarg.Length && i<75;i++) {
				if(bonesTarg[i]!=null && bonesSource[i]!=null ) {
					// Local values keep each bone relative to its own parent.
					bonesTarg[i].localRotation = bonesSource[i].localRotation;
					bonesTarg[i].localPosition = bonesSource[i].localPosition;
				}
				else {
					Debug.LogWarning("Null bone in target or source: "+i+" source bones:"+bonesSource.Length+" targ bones:"+bonesTarg.Length);
				}
			}
			
			if(debug) {
				printed=true;
			}
		}
	}

}
