/*
 * Keeps the first instance alive across scene loads and destroys any later duplicate GameObject.
 */
using UnityEngine;

public class SingletonScript : MonoBehaviour {
	
	static private SingletonScript singleton = null;
	
	void Awake() {
		
		
		// do we already exist?
		if(singleton != null && singleton != this)
		{
			Destroy(gameObject);
			
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		singleton = this;
	}

}
