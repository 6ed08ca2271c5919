using UnityEngine;


using System;


// when this object is created
public class BundleObject : MonoBehaviour 
{
	public bool cacheThis = true;
	
	// when awakeing as a prefab
	void Awake ()
	{
		// this is here in case a bundled object ends up in the scene.
		if(!DATA.usingResourcesLoad && !this.name.EndsWith("(Clone)"))
		{
			// Unity adds "(Clone)" to instantiated copies, so only uncopied objects register here.
			Debug.Log("=== BundleObject      Awake " + this.name);
			
			// if this is the first entry into data, force it directly into cache - since ActivateBundleObject is called before instantiation
			if(DATA.m != null)
			{
				DATA.m.BundleObjectLoaded(this.gameObject);
			}
		}
	}
	
}
