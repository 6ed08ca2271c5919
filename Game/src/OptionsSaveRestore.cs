/// <summary>
/// Holds inspector references for a popup, text meshes and buttons; TimeToLoad only destroys the
/// whole GameObject.
/// </summary>
public class OptionsSaveRestore : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject Popup;

    public tk2dTextMesh Popup_Text;

    public tk2dTextMesh Cloud_Text;

    public tk2dTextMesh Login_Text;

    public bool CLOUD;

    public ReportButton Cloud_Button;

    public ReportButton Local_Button;

    public ReportButton Login_Button;

    public void TimeToLoad()
    {
        UnityEngine.Object.Destroy(gameObject);
    }
}
