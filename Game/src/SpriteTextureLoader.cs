/// <summary>
/// Swaps tk2d sprites onto higher-resolution textures when the LOD is not low. FindSprites walks
/// every sprite in the scene, takes a base texture name from each renderer's first material and
/// requests a bundle named HiResMenu/name-lod, either through DATA.m or straight from Resources. A
/// TextureBundleReceiver is added to the sprite to apply the result. ready is cleared on every
/// level load and set once the requests are sent. The skipped and loaded strings collect names for
/// logging.
/// </summary>
public class SpriteTextureLoader : UnityEngine.MonoBehaviour {
    public static SpriteTextureLoader m;

    public System.Boolean ready;

    public System.Collections.Generic.List<System.String> textureBundles = new System.Collections.Generic.List<System.String>();

    private System.String skipped;

    private System.String loaded;

    private void Awake()
    {
        m = this;
    }

    private void OnLevelWasLoaded(System.Int32 level)
    {
        ready = false;
    }

    public void FindSprites()
    {
        // Low LOD keeps the current textures but still sets ready and calls LoadDummyBundle, the
        // same ending as the full path.
        if (DATA.m.lodEnum == LOD.low)
        {
            ready = true;
            DATA.m.LoadDummyBundle();
            return;
        }
        textureBundles.Clear();
        // FindObjectsOfType returns only active sprites present now; sprites created later need
        // LoadHiResTexture called on them directly.
        tk2dSprite[] sprites = UnityEngine.Object.FindObjectsOfType(typeof(tk2dSprite)) as tk2dSprite[];
        skipped = "Sprites skipped:\n";
        loaded = "Sprites loaded:\n";
        UnityEngine.Debug.Log("Loading high res sprites now\nfound this many = " + sprites.Length);
        foreach (tk2dSprite sprite in sprites)
        {
            LoadHiResTexture(sprite);
        }
        UnityEngine.Debug.Log("High res sprite bundles were requested OK");
        ready = true;
        DATA.m.LoadDummyBundle();
    }

    public void LoadHiResTexture(tk2dBaseSprite s)
    {
        LoadHiResTexture(s, false);
    }

    public void LoadHiResTexture(tk2dBaseSprite s, System.Boolean instantLoad)
    {
        if (DATA.m.lodEnum == LOD.low)
        {
            return;
        }
        TextureBundleReceiver receiver = s.GetComponent<TextureBundleReceiver>();
        string textureName = string.Empty;
        // Every link from the sprite definition to the renderer's materials must exist; any gap
        // skips the sprite silently.
        if (s != null
            && s.Collection != null
            && s.Collection.spriteDefinitions != null
            && s.spriteId < s.Collection.spriteDefinitions.Length
            && s.Collection.spriteDefinitions[s.spriteId].material != null
            && s.Collection.spriteDefinitions[s.spriteId].material.mainTexture != null
            && s.renderer != null
            && s.renderer.materials != null
            && s.renderer.materials.Length > 0
            && s.renderer.sharedMaterials != null
            && s.renderer.sharedMaterials.Length > 0)
        {
            // materials gives this renderer its own material instances, while sharedMaterials
            // reads the assets themselves.
            if (UnityEngine.Application.isEditor)
            {
                textureName = s.renderer.materials[0].mainTexture.name;
            }
            else
            {
                textureName = s.renderer.sharedMaterials[0].mainTexture.name;
            }
            // Names that already contain the current LOD name, or "atlas", are not requested and
            // are only recorded as skipped. The check uses DATA.Contains with OrdinalIgnoreCase.
            if (!string.IsNullOrEmpty(textureName)
                && !DATA.Contains(textureName, DATA.m.lodEnum.ToString(), System.StringComparison.OrdinalIgnoreCase)
                && !DATA.Contains(textureName, "atlas", System.StringComparison.OrdinalIgnoreCase))
            {
                // Example at LOD med: "hero-low" becomes "hero", and the request goes to
                // HiResMenu/hero-med.
                if (textureName.EndsWith("-low"))
                {
                    textureName = textureName.Substring(0, textureName.Length - "-low".Length);
                }
                textureBundles.Add(textureName);
                loaded = loaded + textureName + "\n";
                if (receiver == null)
                {
                    receiver = s.gameObject.AddComponent<TextureBundleReceiver>();
                }
                string bundlePath = "HiResMenu/" + textureName + "-" + DATA.m.lodEnum;
                // The deferred path passes SetTexture as the callback name to
                // DATA.m.GetBundleObject. The instant path loads the prefab from Resources,
                // instantiates it and passes the copy to the receiver, which destroys it
                // afterwards.
                if (!instantLoad)
                {
                    DATA.m.GetBundleObject(bundlePath, s.gameObject, "SetTexture", 2);
                }
                else
                {
                    UnityEngine.Object bundle = UnityEngine.Resources.Load(bundlePath);
                    if (bundle != null)
                    {
                        receiver.SetTexture(UnityEngine.Object.Instantiate(bundle) as UnityEngine.GameObject);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Could not load " + bundlePath);
                    }
                }
            }
            else if (!string.IsNullOrEmpty(textureName))
            {
                skipped = skipped + textureName + "\n";
            }
        }
    }
}
