/*
 * Holds references for a cloud load and save popup; its only behaviour, TimeToLoad, hides the
 * Popup object.
 */
using UnityEngine;

public class ForcedCloudMenu : MonoBehaviour
{
	public GameObject Popup;
	public GameObject Popup_Error;
	public tk2dTextMesh Popup_Text;
	public tk2dTextMesh Cloud_Text;
	public tk2dTextMesh Login_Text;
	public bool LOAD=false;
	
	public ReportButton Load_Button;
	public ReportButton Save_Button;
	public ReportButton Login_Button;
	
	bool SHOW_ERROR = false;
	bool SHOW_ERROR_TEST = false;
	
	public void TimeToLoad()
	{
		Popup.SetActive(false);
	}
}
