/*
 * Sets the label to a two-line caption, then hides its own GameObject as soon as it starts.
 */
using UnityEngine;

public class GamecenterMenuScript : MonoBehaviour {

	public UILabel ButtonText;

	public void Start() {
		ButtonText.text = "View" + System.Environment.NewLine + "Achievements";
		
		gameObject.SetActive(false);
	}
}
