/*
 * Swaps the geometry on named children of a model using serialized name-to-mesh pairs. It prefers
 * a SkinnedMeshRenderer and falls back to a MeshFilter on the same child.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshSwapper : MonoBehaviour
{
    [System.Serializable]
    public class MeshSwapData
    {
        public string skinnedMeshName;
        public Mesh mesh;

        public MeshSwapData(string SkinnedMeshName, Mesh Mesh)
        {
            skinnedMeshName = SkinnedMeshName;
            mesh = Mesh;
        }
    }

    public List<MeshSwapData> meshSwaps = new List<MeshSwapData>();

    /// <summary>
    /// parent must be non-null whenever meshSwaps has entries, since parent.transform is read for
    /// each one. Unlike MaterialSwapper, misses are logged as errors and cannot be silenced.
    /// </summary>
    public void SetMesh(GameObject parent)
    {

        foreach (MeshSwapData swap in meshSwaps)
        {
            Transform t = GameUtil.FindChild(parent.transform, swap.skinnedMeshName);

            if (t != null)
            {
                SkinnedMeshRenderer r = t.GetComponent<SkinnedMeshRenderer>();
                if (r != null)
                {
                    // sharedMesh points the renderer at the mesh asset itself. A child with both
                    // components only has its skinned renderer changed.
                    r.sharedMesh = swap.mesh;
                }
                else
                {
                    MeshFilter m = t.GetComponent<MeshFilter>();
                    if (m != null)
                    {
                        m.mesh = swap.mesh;
                    }
                    else
                    {
                        Debug.LogError(name + ": SkinnedMeshRenderer and filter not found on '" + t.name + "', parent = " + parent.name);
                    }
                }
            }
            else
            {
                Debug.LogError(name + ": child '" + swap.skinnedMeshName + "' not found on " + parent.name);
            }
        }
    }
}
