/*
 * Runs a two-step level load behind a loading screen that outlives the scene change. LoadLevel
 * records the target and callbacks in static fields and loads the scene named Load1; this
 * component's Awake and Start then read those fields, choose the player or friend screen, free
 * unused assets and load the target level. When that load ends, the loaded callback runs and,
 * unless delayHide is set, HideLoadingScreen starts a one-second fade in Update. After the fade,
 * the hide callback runs and the object destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using RGPlugins.NativeProgressBar;


public class LoadingScreenScript : MonoBehaviour
{
    public GameObject PlayerLoadScreen;
    public GameObject FriendLoadScreen;
    public UILabel PlayerName;
    public List<string> trivia = new List<string>();

    static float startLoadTime = 0.0f;

    /// <summary>
    /// When true, the caller must call HideLoadingScreen itself after the level loads.
    /// </summary>
    public static bool delayHide = false;
    public static string levelToLoad = null;
    /// <summary>
    /// True from LoadLevel until the target level finishes loading; it blocks new requests and
    /// pauses the fade.
    /// </summary>
    public static bool loadingLevel = false;
    private static Action onLoadedLevelCallback = null;
    private static Action onHideLoadingScreenCallback = null;

    public static float timeAtLoadingScreenHidden = 0.0f;

    public Action<bool> OnGameFirstLoad;
    

    /// <summary>
    /// Current screen instance, set in Awake; HideLoadingScreen only starts a fade when it is set.
    /// </summary>
    public static LoadingScreenScript m = null;
    public static void HideLoadingScreen()
    {
        Debug.Log ("HideLoadingScreen ( )");
        // Starts a one-second fade; the progress bar is destroyed even when no screen instance
        // exists.
        if (m)
        {
            timeAtLoadingScreenHidden = Time.realtimeSinceStartup;
            m.doFadeOut = true;
            m.fadeOut = 1.0f;
        }

        RGProgressBar.DestroyInfiniteProgressBar();
    }

    public static void LoadLevel(string levelName, bool delayHiding = false, Action OnLoadedLevelCallback = null, Action OnHideLoadingScreenCallback = null)
    {
        // A second request while one is pending is logged and dropped, and its callbacks never
        // run.
        if (loadingLevel)
        {
            Debug.LogError(string.Format("{0}\t[LoadingScreenScript.LoadLevel] Already loading level '{1}' not going to load new level '{2}'",
              Time.realtimeSinceStartup,
              levelToLoad,
              levelName));
            return;
        }

        loadingLevel = true;
        levelToLoad = levelName;
        delayHide = delayHiding;
        onLoadedLevelCallback = OnLoadedLevelCallback;
        onHideLoadingScreenCallback = OnHideLoadingScreenCallback;
        startLoadTime = Time.realtimeSinceStartup;
        // Loads the intermediate Load1 scene, not the target; Start loads levelToLoad later.
        Application.LoadLevelAsync("Load1");

      Debug.Log(string.Format("{0}\t[LoadingScreenScript.LoadLevel] Load level '{1}' delayHide = '{2}', has onLoadedLevelCallback = {3}, has onHideLoadingScreenCallback = {4}",
        Time.realtimeSinceStartup,
        levelToLoad,
        delayHide,
        onLoadedLevelCallback != null,
        onHideLoadingScreenCallback != null));
    }

    void Awake()
    {
        m = this;
        // Kept across the target level's load so the fade and the hide callback can finish
        // afterwards.
        DontDestroyOnLoad(this.gameObject);

        Debug.Log(string.Format("{0}\t[LoadingScreenScript.Awake] Going to load '{1}' delayHide = '{2}', has onLoadedLevelCallback = {3}, has onHideLoadingScreenCallback = {4}",
          Time.realtimeSinceStartup,
          levelToLoad,
          delayHide,
          onLoadedLevelCallback != null,
          onHideLoadingScreenCallback != null));

        // The player screen is used for the player's own scene; the friend screen with the
        // friend's name is used otherwise, including when there is no RG_AsyncMenu instance.
        if (RG_AsyncMenu.Instance != null && RG_AsyncMenu.Instance.IsOwnScene)
        {
            this.PlayerLoadScreen.SetActive(true);
            this.FriendLoadScreen.SetActive(false);

            this.PlayerName.text = string.Empty;
            this.transform.FindRecursive("LoaingText").GetComponent<UILabel>().text = "Loading...";
            this.transform.FindRecursive("Anchor BottomRight").FindRecursive("Spinner").SetActive(false);
        }
        else
        {
            this.PlayerLoadScreen.SetActive(false);
            this.FriendLoadScreen.SetActive(true);

            this.PlayerName.text = "Loading " + FriendsCity.CurrentFriendName + "'s City...";
            this.transform.FindRecursive("LoaingText").SetActive(false);
        }
    }

    UITexture[] texs;
    UILabel[] labels;
    IEnumerator Start()
    {
        // Collected once here; Update fades exactly these widgets.
        texs = GetComponentsInChildren<UITexture>();
        labels = GetComponentsInChildren<UILabel>();

        yield return Resources.UnloadUnusedAssets();    // try to garbage collect out any cruft

        Debug.Log(string.Format("{0}\t[LoadingScreenScript.Start] Begin LoadLevelAsync '{1}' delayHide = '{2}', has onLoadedLevelCallback = {3}, has onHideLoadingScreenCallback = {4}",
          Time.realtimeSinceStartup,
          levelToLoad,
          delayHide,
          onLoadedLevelCallback != null,
          onHideLoadingScreenCallback != null));
        yield return Application.LoadLevelAsync(levelToLoad);
        // Cleared before the callbacks run, so a callback can start another LoadLevel and Update
        // may begin fading.
        loadingLevel = false;
        Debug.Log(string.Format("{0}\t[LoadingScreenScript.Start] LoadLevelAsync complete {1}, took {2} sec, has onLoadedLevelCallback = {3}, has onHideLoadingScreenCallback = {4}",
          Time.realtimeSinceStartup,
          levelToLoad,
          Time.realtimeSinceStartup - startLoadTime,
          onLoadedLevelCallback != null,
          onHideLoadingScreenCallback != null));
        if (onLoadedLevelCallback != null)
            onLoadedLevelCallback();

        // after loading level, hide the loading screen if necessary
        if (!delayHide)
        {
            HideLoadingScreen();
        }
    }

    float fadeOut;
    bool doFadeOut;
    void Update()
    {
        if (!doFadeOut || loadingLevel)
            return;

        if (fadeOut > 0.0f)
        {
            fadeOut -= Time.deltaTime;
            // On reaching zero the hide callback runs and the object is destroyed; the alpha loop
            // below still runs this frame with alpha 0.
            if (fadeOut <= 0) 
            {
                fadeOut = 0.0f;
                doFadeOut = false;
                Debug.Log(string.Format("{0}\t[LoadingScreenScript.Update] Destroying LoadingScreen, was visible for {1} sec, has onHideLoadingScreenCallback = {2}",
                  Time.realtimeSinceStartup,
                  Time.realtimeSinceStartup - startLoadTime,
                  onHideLoadingScreenCallback != null));
                if (onHideLoadingScreenCallback != null)
                    onHideLoadingScreenCallback();
                Destroy(this.gameObject);
            }

            // Alpha equals the remaining seconds, so 0.25 s left gives alpha 0.25; fadeOut never
            // exceeds 1 here because it starts at 1.
            if (fadeOut <= 1.0f)
            {
                foreach (UITexture tex in texs)
                {
                    tex.color = new Color(tex.color.r, tex.color.g, tex.color.b, fadeOut);
                }

                foreach (UILabel lbl in labels)
                {
                    lbl.color = new Color(lbl.color.r, lbl.color.g, lbl.color.b, fadeOut);
                }
            }
        }
    }
}
