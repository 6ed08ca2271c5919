/// <summary>
/// Applies a texture delivered inside a GameObject that carries a TextureBundle. The texture goes
/// onto every textured material of this renderer. Any material in the sprite's tk2d collection
/// whose texture has the same LOD-free name is also rewritten to use it. On success, loaded is set
/// and the delivered object is destroyed; if the bundle or texture is missing, it only logs and
/// leaves obj alive.
/// </summary>
public class TextureBundleReceiver : UnityEngine.MonoBehaviour {
    public System.Boolean loaded;

    public void SetTexture(UnityEngine.GameObject obj)
    {
        TextureBundle bundle = obj.GetComponent<TextureBundle>();
        if (bundle == null)
        {
            UnityEngine.Debug.LogError("No texture bundle found on " + obj.name);
            return;
        }
        if (bundle.texture == null)
        {
            UnityEngine.Debug.LogError("!!!!!!  Missing texture on texture bundle " + bundle.name);
            return;
        }
        string bundleTextureName = bundle.texture.name;
        // Removes every "-lod" marker so names compare without LOD; for example, "hero-high"
        // becomes "hero".
        foreach (LOD lod in System.Enum.GetValues(typeof(LOD)))
        {
            if (bundleTextureName.Contains("-" + lod.ToString()))
            {
                bundleTextureName = bundleTextureName.Replace("-" + lod.ToString(), string.Empty);
            }
        }
        // renderer.materials returns this renderer's own instances, so these changes do not reach
        // other renderers.
        UnityEngine.Material[] materials = renderer.materials;
        foreach (UnityEngine.Material material in materials)
        {
            // Slots with no material or no texture are left alone.
            if (!material || !material.mainTexture)
            {
                continue;
            }
            material.SetTexture("_MainTex", bundle.texture);
            // The collection scan runs once for each textured slot, so a renderer with several
            // materials repeats it.
            tk2dSprite sprite = GetComponent<tk2dSprite>();
            if (sprite != null && sprite.Collection != null)
            {
                foreach (UnityEngine.Material collectionMaterial in sprite.Collection.materials)
                {
                    if (collectionMaterial == null || collectionMaterial.mainTexture == null)
                    {
                        continue;
                    }
                    string collectionTextureName = collectionMaterial.mainTexture.name;
                    foreach (LOD lod in System.Enum.GetValues(typeof(LOD)))
                    {
                        if (collectionTextureName.Contains("-" + lod.ToString()))
                        {
                            collectionTextureName = collectionTextureName.Replace("-" + lod.ToString(), string.Empty);
                        }
                    }
                    if (bundleTextureName == collectionTextureName)
                    {
                        // Copying from a new material with the same shader brings in the texture,
                        // but every other property takes that new material's values rather than
                        // the old ones.
                        UnityEngine.Material replacement = new UnityEngine.Material(collectionMaterial.shader);
                        replacement.mainTexture = bundle.texture;
                        collectionMaterial.CopyPropertiesFromMaterial(replacement);
                    }
                }
            }
        }
        loaded = true;
        UnityEngine.Object.Destroy(obj);
    }
}
