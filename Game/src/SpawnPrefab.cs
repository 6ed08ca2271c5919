/*
 * Instantiates a prefab after a delay and fixes it under this object at a configured local
 * position, rotation and scale, optionally detaching it afterwards. Spawning is scheduled in Awake
 * through InvokeOBMELIA, so spawned stays null until the delay passes; the static OnSpawned event
 * then reports the instance and prefab name. Static helpers walk a hierarchy's SpawnPrefab
 * components and recurse into their spawned instances to reset positions, toggle renderers or
 * destroy everything. rendererEnabled remembers a hide request so a prefab spawned later still
 * starts hidden.
 */
using UnityEngine;
using System.Linq;

public class SpawnPrefab : MonoBehaviour
{
    public static System.Action<GameObject, string> OnSpawned;


    public GameObject prefab;
    public float delay;
    public bool detachFromParent;

    public bool destroyAlongWithParent = true;

    public bool applyPrefabScale = true;
    public Vector3 localScale = Vector3.one;

    public Vector3 localPosition;
    public Vector3 localEuler;

    internal GameObject spawned = null;
    internal bool rendererEnabled = true;

    public static void ResetPositions(GameObject go)
    {
        if (go == null) return;
        SpawnPrefab[] sps = go.GetComponentsInChildren<SpawnPrefab>(true);
        foreach (SpawnPrefab sp in sps)
        {
            sp.ResetPosition();
            // Recurses because a spawned instance may hold SpawnPrefab components of its own.
            ResetPositions(sp.spawned);
        }
    }

    public static void SetChildrenRenderersEnabled(GameObject go, bool enabled)
    {
        if (go == null) return;
        SpawnPrefab[] sps = go.GetComponentsInChildren<SpawnPrefab>(true);
        foreach (SpawnPrefab sp in sps)
        {
            sp.rendererEnabled = enabled;
            if (sp.spawned)
            {
                Renderer[] rs = sp.spawned.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer r in rs)
                {
                    r.enabled = enabled;
                }
                SetChildrenRenderersEnabled(sp.spawned, enabled);
            }
        }

        // Also toggles renderers under go itself, not just spawned instances.
        Renderer[] rs2 = go.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer r in rs2)
        {
            r.enabled = enabled;
        }
    }


    public static void Destroy(GameObject go)
    {
        if (go == null) return;
        SpawnPrefab[] sps = go.GetComponentsInChildren<SpawnPrefab>(true);
        foreach (SpawnPrefab sp in sps)
        {
            if (sp.destroyAlongWithParent)
            {
                Destroy(sp.gameObject, 0.05f);
                // The one-argument call resolves to this static Destroy, recursing into the
                // spawned hierarchy; the two-argument call above is Unity's delayed destroy.
                Destroy(sp.spawned);
            }
        }

        SpawnPrefab[] parentSPs = go.GetComponents<SpawnPrefab>();
        // go itself is destroyed only when it has no SpawnPrefab of its own or all of them allow
        // it.
        if (parentSPs == null || parentSPs.Length == 0 || parentSPs.All((entry) => entry.destroyAlongWithParent))
            Destroy(go, 0.05f);
    }

    public GameObject SpawnedPrefab
    {
        get
        {
            return spawned;
        }
    }

    void Awake()
    {
        this.InvokeOBMELIA(delay, () =>
        {
            // Spawns at this object's world pose; ResetPosition then re-parents it and applies the
            // local offsets.
            spawned = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
            if (!rendererEnabled)
            {
                SetChildrenRenderersEnabled(spawned, false);
            }
            ResetPosition();

            if (this.gameObject != null && this.gameObject.GetComponent<DecorationScript>() != null)
                this.gameObject.GetComponent<DecorationScript>().AnimReady();

            if (OnSpawned != null)
                OnSpawned(spawned, prefab.name);
        }
        );
    }

    public void ResetPosition()
    {
        if (spawned == null)
            return;

        Transform trans = spawned.transform;
        trans.parent = transform;
        trans.localPosition = localPosition;
        trans.localEulerAngles = localEuler;

        if (applyPrefabScale)
            trans.localScale = localScale;

        // The detach is scheduled with zero delay rather than done immediately, after the local
        // pose has been applied.
        if (detachFromParent)
            this.InvokeOBMELIA(0f, () => trans.parent = null);
    }
}
