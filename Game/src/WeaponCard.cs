/*
 * Shows a weapon card: its optional info box starts hidden, and SetSelection tints the frame white
 * or grey while keeping the selected flag in step.
 */
using UnityEngine;

public class WeaponCard : MonoBehaviour {
	
	public int weaponId;
	public tk2dSprite weaponSprite;
	public tk2dSprite frame;
	public tk2dTextMesh weaponName;
	public tk2dTextMesh weaponStats;
	public GameObject infoBox;
	public bool selected = false;

	// Use this for initialization
	void Start () {
		// The info box may be left unassigned, so it is only hidden when set.
		if(infoBox != null)
			infoBox.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetSelection(bool sel)
	{
		if(sel)
		{
			frame.color = Color.white;
			selected = true;
		}
		else
		{
			frame.color = Color.grey;
			selected = false;
		}
	}
}
