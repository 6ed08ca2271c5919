/// <summary>
/// Destroys its GameObject at start when DATA.m.lodInt is at least destroyLODlevel.
/// </summary>
public class lodMe : UnityEngine.MonoBehaviour {
    public System.Int32 destroyLODlevel = 2;

    private void Start()
    {
        if (DATA.m.lodInt >= destroyLODlevel)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
