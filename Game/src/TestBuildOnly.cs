/// <summary>
/// Removes its GameObject in non-test builds. Awake checks only when DATA.m exists, and Start
/// repeats the check without that guard.
/// </summary>
public class TestBuildOnly : UnityEngine.MonoBehaviour {
    private void Awake()
    {
        if (DATA.m != null && !DATA.m.isTestBuild)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (!DATA.m.isTestBuild)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
