/// <summary>
/// Holds loading-screen state behind a static instance set in Awake. StartProgress resets the flags
/// and makes the screen visible, and SetProgress records progress. Reaching exactly 1 starts a
/// coroutine that sets the four PRIORITIES flags in turn and then fades the alpha to zero.
/// </summary>
public class LOADING : UnityEngine.MonoBehaviour {
    private float Progress;

    public UnityEngine.Texture2D Progress_Texture2D;

    private UnityEngine.GUIStyle Centered_Style;

    private string Text = string.Empty;

    private UnityEngine.Color m_Color = UnityEngine.Color.white;

    public bool IN_PROGRESS;

    public bool[] PRIORITIES = new bool[4];

    public static LOADING m;

    public void StartProgress(System.String text)
    {
        Text = text;
        if (IN_PROGRESS)
        {
            // Stops a fade left over from an earlier load, so it cannot set flags or clear
            // IN_PROGRESS in the middle of this one.
            StopCoroutine("FadeOutProgressTexture");
        }
        PRIORITIES[0] = false;
        PRIORITIES[1] = false;
        PRIORITIES[2] = false;
        PRIORITIES[3] = false;
        IN_PROGRESS = true;
        m_Color = UnityEngine.Color.white;
    }

    public void SetProgress(System.Single progress)
    {
        Progress = progress;
        // Only an exact 1f starts the fade; a progress that never lands on 1 leaves IN_PROGRESS
        // true.
        if (Progress == 1f)
        {
            StartCoroutine("FadeOutProgressTexture");
        }
    }

    private void Awake()
    {
        m = this;
        PRIORITIES = new bool[4];
        PRIORITIES[0] = false;
        PRIORITIES[1] = false;
        PRIORITIES[2] = false;
        PRIORITIES[3] = false;
    }

    private System.Collections.IEnumerator FadeOutProgressTexture()
    {
        PRIORITIES[0] = true;
        yield return new UnityEngine.WaitForSeconds(0.1f);
        PRIORITIES[1] = true;
        yield return new UnityEngine.WaitForSeconds(0.1f);
        PRIORITIES[2] = true;
        yield return new UnityEngine.WaitForSeconds(0.1f);
        PRIORITIES[3] = true;
        yield return new UnityEngine.WaitForSeconds(0.1f);
        // Alpha drops by the frame time, so a fade from full takes about one second after the 0.4
        // s of flag steps.
        while (m_Color.a > 0f)
        {
            m_Color.a -= UnityEngine.Time.deltaTime;
            yield return null;
        }
        IN_PROGRESS = false;
    }
}
