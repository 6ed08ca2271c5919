/*
 * Loads a scene packed as an asset bundle from the application archive, reporting progress text
 * through LOADING.m and the outcome by message. RetrieveBundle is a coroutine that callers start
 * with StartCoroutine. It downloads the bundle file and waits for its PRIORITIES slot. It then
 * unpacks the bytes into an AssetBundle, loads the scene with the same name and frees the bundle.
 * On a timeout, a download error or a null bundle it shows a message, sets progress to 1 and calls
 * Callback with false; success calls it with true.
 */
using UnityEngine;
using System.Collections;
using System;

public class ASSETS : MonoBehaviour
{
    public bool ONLINE = true;

    public static ASSETS m;
    /// <summary>
    /// A jar URL into the assets folder inside the packaged application; each bundle is read from
    /// here as its name plus ".unity".
    /// </summary>
    private string folder{get {return "jar:file://" + Application.dataPath + "!/assets/";} }
    /// <summary>
    /// LOADING.m must already be set when this Awake runs, since progress is reported through it
    /// straight away.
    /// </summary>
    private void Awake() { m = this; LOADING.m.SetProgress(1); }


    /// <summary>
    /// PRIORITY indexes LOADING.m.PRIORITIES; the coroutine parks until that slot is true, once
    /// before showing download progress and again before unpacking, so several requests can be
    /// ordered by whatever sets those flags.
    /// </summary>
    public IEnumerator RetrieveBundle(string Bundle_Name, bool ADDITIVE, GameObject Callback_Object, int PRIORITY)
    {
        AssetBundle asset_bundle = null;
       

        // The request begins as soon as it is created, so the download runs while the coroutine
        // waits for its priority below.
        WWW www_bundle = new WWW(folder + Bundle_Name + ".unity");

        // Wait for LOADING to have the right priorty.
        while (!LOADING.m.PRIORITIES[PRIORITY]) yield return null;



        LOADING.m.StartProgress("Loading " + Bundle_Name);

        // Wait for the Unity3d file to load first
        float loading_timeout = Time.time + 60f;    // 60 Seconds
        // Leaves the loop on completion, on any download error or when the limit passes; the
        // checks below tell these apart, testing the timeout first.
        while (!www_bundle.isDone && String.IsNullOrEmpty(www_bundle.error) && Time.time < loading_timeout)
        {
            LOADING.m.SetProgress(www_bundle.progress);
            yield return null;
        }

        // Check for Timeout
        if (Time.time >= loading_timeout)
        {
            Debug.LogError("Failed to Load " + Bundle_Name);
            
            LOADING.m.StartProgress("Failed to load " + Bundle_Name);
            LOADING.m.SetProgress(1);

            Callback(Callback_Object, false);
            yield break;
        }

        // Check for LOAD ERROR
        if (!String.IsNullOrEmpty(www_bundle.error))
        {
            Debug.LogError("=== Assets   ERROR (" + www_bundle.error + ")");
            LOADING.m.StartProgress("ERROR (" + www_bundle.error + ")");
            LOADING.m.SetProgress(1);

            Callback(Callback_Object, false);
            yield break;
        }

        LOADING.m.SetProgress(1); 



        byte[] bundle_data = www_bundle.bytes;

        // Wait for LOADING to have the right priorty.
        while (!LOADING.m.PRIORITIES[PRIORITY]) yield return null;


        
        LOADING.m.StartProgress("Unpacking " + Bundle_Name);

        

        // Second, Create the asset_bundle from the data
        AssetBundleCreateRequest asset_bundle_request = AssetBundle.CreateFromMemory(bundle_data);

        float unpacking_timeout = Time.time + 60f;    // 60 Seconds
        while (!asset_bundle_request.isDone && Time.time < unpacking_timeout)
        {
            LOADING.m.SetProgress(asset_bundle_request.progress);
            yield return null;
        }

        // Check for Timeout
        if (Time.time >= unpacking_timeout)
        {
            Debug.LogError("=== Assets   Failed to unpack " + Bundle_Name);

            LOADING.m.StartProgress("Failed to unpack " + Bundle_Name);
            LOADING.m.SetProgress(1);
                      
            Callback(Callback_Object, false);
            yield break;
        }

        LOADING.m.SetProgress(1);

        asset_bundle = null;
        // A request that finished without producing a bundle is reported like the other failures
        // and ends the coroutine.
        if (asset_bundle_request.assetBundle == null)
        {
            Debug.LogError("Bundle Requested Was Null");
            LOADING.m.StartProgress("Bundle Requested Was Null " + Bundle_Name);
            LOADING.m.SetProgress(1);
            
           Callback(Callback_Object, false);           
            yield break;
        }
        

        
        asset_bundle = asset_bundle_request.assetBundle;
        if (asset_bundle == null)
        {
            Debug.LogError("Bundle Requested Was Null");
            LOADING.m.StartProgress("Bundle Requested Was Null " + Bundle_Name);
            LOADING.m.SetProgress(1);

            Callback(Callback_Object, false);
            yield break;
        }

        // Last, Load in the Level (will cause a freeze)

        if (ADDITIVE)
        {
            // The scene is looked up by Bundle_Name, so the scene inside the bundle must carry the
            // same name; additive loading keeps the objects of the scenes already loaded.
            yield return Application.LoadLevelAdditiveAsync(Bundle_Name);
        }
        else
        {
            yield return Application.LoadLevelAsync(Bundle_Name);
        }



        // MEMORY CLEANUP - Safe to do, since all the scene is loaded.
        asset_bundle.Unload(false);
        // Unload(false) frees the bundle itself but keeps the scene objects already created from
        // it; the wider unused-asset sweep runs only when DATA.m.lodInt is above zero.
        if (DATA.m.lodInt > 0)
            Resources.UnloadUnusedAssets();


        // Callback and tell it you succeeded in retrieving the asset and loading in the scene!
        Callback(Callback_Object, true);
    }



    /// <summary>
    /// Sends RetrieveBundle(bool) to the scripts on callback_object; a null object is skipped, and
    /// DontRequireReceiver keeps Unity from logging an error when nothing handles the message.
    /// </summary>
    void Callback(GameObject callback_object, bool Success)
    {
        if (callback_object != null)
        {
            callback_object.SendMessage("RetrieveBundle", Success, SendMessageOptions.DontRequireReceiver);
        }
    }







    #region Currently Defunct Code
    public void StopDownload() { }


    public void StartDownload()
    {
    }
    #endregion


}
