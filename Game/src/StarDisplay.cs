/*
 * Toggles a child named Description when the StarDisplay button is pressed, and hides it once DATA
 * reports all bundles loaded, both on Start and on each later enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarDisplay : MonoBehaviour
{
	private tk2dTextMesh starCount;
	private GameObject description;
	private static Dictionary<string, int> adb;
	
	void Awake() {
		starCount = GameUtil.FindChild(gameObject, "StarCount").GetComponent<tk2dTextMesh>();
		description = GameUtil.FindChild(gameObject, "Description");
	}
	
	IEnumerator Start() {
		// Polls once per frame, so Description keeps its authored state until loading finishes.
		while (!DATA.m.allBundlesLoaded) {
			yield return null;
		}
		
		description.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void Button_Pressed(string button_name) {
		switch(button_name) {
		case "StarDisplay":
			description.SetActive(!description.activeInHierarchy);
			break;
		default:
			break;
		}
	}
	
	void OnEnable() {
		if (DATA.m != null && DATA.m.allBundlesLoaded) {
			description.SetActive(false);
		}
	}
}
