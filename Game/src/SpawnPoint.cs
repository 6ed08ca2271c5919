/// <summary>
/// Marks a spawn location with a battleID and a used flag that other code reads; on its own it only
/// draws editor gizmos.
/// </summary>
public class SpawnPoint : UnityEngine.MonoBehaviour {
    public System.Int32 battleID = 0;

    public System.Boolean used = false;

    public System.Single separation = 2.0f;

    private void Start()
    {
    }

    private void OnDrawGizmos()
    {
        // The magenta marker sits separation units along local forward, showing which way a spawn
        // faces.
        UnityEngine.Vector3 target = transform.position + transform.forward * separation;
        UnityEngine.Gizmos.color = new UnityEngine.Color(0f, 1f, 0f, 0.3f);
        UnityEngine.Gizmos.DrawSphere(transform.position, 0.2f);
        UnityEngine.Gizmos.color = UnityEngine.Color.magenta;
        UnityEngine.Gizmos.DrawLine(transform.position, target);
        UnityEngine.Gizmos.color = new UnityEngine.Color(1f, 0f, 1f, 0.3f);
        UnityEngine.Gizmos.DrawSphere(target, 0.2f);
    }
}
