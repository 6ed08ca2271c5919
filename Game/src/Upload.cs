/// <summary>
/// Each instance reads the file at File_Path from local disk when it starts. It then posts the
/// bytes as form data to an upload script under RESOURCES.URL, tagged with a live_version made of
/// the build target and BundleVersion. The static COUNT tracks uploads in flight across all
/// instances and logs DONE when the last one finishes.
/// </summary>
public class Upload : UnityEngine.MonoBehaviour {
    public static System.String BundleVersion = "DEV";

    public static System.Int32 COUNT;

    public System.String File_Path = string.Empty;

    private System.Collections.IEnumerator Start()
    {
        // Raised before the first yield and lowered on every path below, so a success, a server
        // error and a missing file all count down.
        COUNT++;
        UnityEngine.WWW local_file = new UnityEngine.WWW("file:///" + File_Path);
        yield return local_file;
        if (string.IsNullOrEmpty(local_file.error))
        {
            UnityEngine.WWWForm postForm = new UnityEngine.WWWForm();
            // Example: with the default BundleVersion, this field reads Android_DEV.
            postForm.AddField("live_version", UTILITY.BUILD_TARGET() + "_" + BundleVersion);
            postForm.AddBinaryData("theFile", local_file.bytes, File_Path, "application/vnd.unity");
            UnityEngine.WWW upload = new UnityEngine.WWW(RESOURCES.URL + "UPDATE_BUILD_POWERRANGERS.php", postForm);
            yield return upload;
            if (string.IsNullOrEmpty(upload.error))
            {
                UnityEngine.Debug.Log("Upload Complete (" + upload.text + ")");
            }
            else
            {
                UnityEngine.Debug.Log("Error Returned (" + upload.error + ")");
            }
        }
        else
        {
            UnityEngine.Debug.Log("Did not find file");
        }
        UnityEngine.Debug.Log(File_Path);
        COUNT--;
        if (COUNT == 0)
        {
            UnityEngine.Debug.Log("DONE");
        }
    }
}
