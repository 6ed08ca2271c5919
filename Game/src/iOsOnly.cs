/// <summary>
/// On any platform other than the iPhone player, removes its GameObject: it is destroyed if
/// destroyIfNotIOS is set, and otherwise only deactivated.
/// </summary>
public class iOsOnly : UnityEngine.MonoBehaviour {
    public System.Boolean destroyIfNotIOS;

    private void Awake()
    {
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            return;
        }
        if (destroyIfNotIOS)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
