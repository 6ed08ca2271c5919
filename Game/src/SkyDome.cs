/// <summary>
/// Keeps the sky dome centred on a followed transform, raised by yOffset, every LateUpdate. The
/// static m lets other code set the target through AssignFollow.
/// </summary>
public class SkyDome : UnityEngine.MonoBehaviour {
    public static SkyDome m;

    public UnityEngine.Transform follow;

    public System.Single yOffset = 0;

    private void Awake()
    {
        m = this;
    }

    public void AssignFollow(UnityEngine.Transform Follow)
    {
        follow = Follow;
    }

    /// <summary>
    /// LateUpdate runs after all Update calls, so the dome uses the target's position for this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        updateSkydome();
    }

    public void updateSkydome()
    {
        // With no target, the dome stays where it last was.
        if (follow != null)
        {
            UnityEngine.Vector3 position = follow.position;
            position.y += yOffset;
            transform.position = position;
        }
    }

    /// <summary>
    /// Editor-only arrow, 5 units along world forward with 2-unit head strokes, drawn whatever the
    /// object's rotation.
    /// </summary>
    private void OnDrawGizmos()
    {
        UnityEngine.Gizmos.color = UnityEngine.Color.green;
        UnityEngine.Vector3 start = transform.position;
        UnityEngine.Vector3 tip = start + UnityEngine.Vector3.forward * 5f;
        UnityEngine.Gizmos.DrawLine(start, tip);
        UnityEngine.Gizmos.DrawLine(tip, tip + UnityEngine.Vector3.right * 2f - UnityEngine.Vector3.forward * 2f);
        UnityEngine.Gizmos.DrawLine(tip, tip - UnityEngine.Vector3.right * 2f - UnityEngine.Vector3.forward * 2f);
    }
}
