/*
 * Reskins a model by giving named child renderers new material arrays built from serialized swap
 * entries. Each MatSwapData pairs a child object name with the materials its renderer should get,
 * in slot order. SetSkin walks the whole list on every call, so calling it again builds fresh
 * copies for every entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialSwapper : MonoBehaviour
{
    [System.Serializable]
    public class MatSwapData
    {
        public string rendererObjectName;
        public Material[] materials;

        public MatSwapData(string objName, Material[] Mats)
        {
            rendererObjectName = objName;
            materials = Mats;
        }
    }

    public List<MatSwapData> matSwaps = new List<MatSwapData>();

    
    /// <summary>
    /// Shorthand that reports every missing child, renderer or material.
    /// </summary>
    public void SetSkin(GameObject parent)
    {
        SetSkin(parent, true);
    }
    /// <summary>
    /// Each entry is looked up as a direct child first, then by recursive search. Fresh
    /// per-renderer instances are created, so the shared materials are not changed;
    /// their name, shader and properties are copied from the swap set.
    /// </summary>
    public void SetSkin(GameObject parent, bool printIfNotFound)
    {
        // This error is logged even when printIfNotFound is false. That flag silences only the
        // per-entry warnings below.
        if (parent == null)
        {
            Debug.LogError(string.Format("Material Swapper '{0}' cannot apply materials to a null object", name));
            return;
        }

        foreach (MatSwapData swap in matSwaps)
        {
            Transform t = parent.transform.FindChild(swap.rendererObjectName);

            // try the recursive one
            if (t == null)
                t = parent.FindRecursive(swap.rendererObjectName);

            if (t != null)
            {
                Renderer r = t.GetComponent<Renderer>();
                if (r != null)
                {
                    // The array matches the entry's length, so the renderer ends up with exactly
                    // that many slots, and a null entry leaves its slot null.
                    Material[] mats = new Material[swap.materials.Length];

                    for (int i = 0; i < swap.materials.Length; ++i)
                    {
                        if (swap.materials[i] != null)
                        {
                            mats[i] = new Material(swap.materials[i]);
                            mats[i].name = swap.materials[i].name;
                            mats[i].shader = swap.materials[i].shader;
                            mats[i].CopyPropertiesFromMaterial(swap.materials[i]);
                        }
                        else if (printIfNotFound)
                        {
                            Debug.LogWarning(name + " is missing a material for " + swap.rendererObjectName);
                        }
                    }
                    // Assigning the whole array replaces all of the renderer's slots at once, and
                    // any slots it had beyond the entry's length are dropped.
                    r.materials = mats;
                }
                else if (printIfNotFound)
                {
                    Debug.LogWarning(name + ": Renderer not found on '" + t.name + "', parent = " + parent.name);
                }
            }
            else if (printIfNotFound)
            {
                Debug.LogWarning(name + ": child '" + swap.rendererObjectName + "' not found on " + parent.name);
            }
        }
    }
}
