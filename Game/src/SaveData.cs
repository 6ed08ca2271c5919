/// <summary>
/// Exposes its last-awoken instance statically and a DebugMode flag.
/// </summary>
public class SaveData : UnityEngine.MonoBehaviour {
    public System.Boolean DebugMode;

    public static SaveData m;

    private void Awake()
    {
        m = this;
    }

    private void Start()
    {
    }
}
