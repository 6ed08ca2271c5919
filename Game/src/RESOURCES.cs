/// <summary>
/// Keeps a static, reference-counted cache of loaded Unity objects and a holding area for
/// downloaded asset bundles. LOAD fills the cache from Resources or from image data saved in
/// PlayerPrefs, and on repeat calls raises a per-name link count. UNLOAD lowers that count, and
/// GarbageCollect drops entries named in UnloadUnusedAssets whose count is zero or below.
/// DOWNLOAD_ASSETBUNDLE is a coroutine that must finish before RETRIEVE_ASSETBUNDLE can take its
/// bundle out of ASSETBUNDLE_TEMP.
/// </summary>
public class RESOURCES : UnityEngine.MonoBehaviour {
    public static System.String URL = "http://203.0.113.10/";

    public static System.Collections.Generic.Dictionary<System.String,UnityEngine.AssetBundle> ASSETBUNDLE_TEMP = new System.Collections.Generic.Dictionary<System.String,UnityEngine.AssetBundle>();

    public static System.Collections.Generic.Dictionary<System.String,ResourceData> DICT = new System.Collections.Generic.Dictionary<System.String,ResourceData>();

    public static System.Collections.Generic.List<System.String> UnloadUnusedAssets = new System.Collections.Generic.List<System.String>();

    private static System.Int32 removed_assets = 0;

    private void Awake()
    {
        // Replacing all three static collections drops every cached entry and waiting bundle
        // whenever a component instance wakes.
        DICT = new System.Collections.Generic.Dictionary<System.String, ResourceData>();
        ASSETBUNDLE_TEMP = new System.Collections.Generic.Dictionary<System.String, UnityEngine.AssetBundle>();
        UnloadUnusedAssets = new System.Collections.Generic.List<System.String>();
    }

    public static void GarbageCollect()
    {
        if (UnloadUnusedAssets.Count <= 0)
        {
            return;
        }
        foreach (string asset_name in UnloadUnusedAssets)
        {
            // A listed name is removed only if it is still cached and has no remaining links;
            // other names stay cached, and the list itself is left as it is.
            if (DICT.ContainsKey(asset_name) && DICT[asset_name].linkers <= 0)
            {
                DICT.Remove(asset_name);
                removed_assets++;
            }
        }
        removed_assets = 0;
    }

    private System.Collections.IEnumerator GC()
    {
        yield return UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public static UnityEngine.AssetBundle RETRIEVE_ASSETBUNDLE(System.String assetbundle_name)
    {
        // Indexing throws KeyNotFoundException if the download has not finished or the bundle was
        // already taken, and the removal means each bundle can be taken once.
        UnityEngine.AssetBundle bundle = ASSETBUNDLE_TEMP[assetbundle_name];
        ASSETBUNDLE_TEMP.Remove(assetbundle_name);
        return bundle;
    }

    public static System.Collections.IEnumerator DOWNLOAD_ASSETBUNDLE(System.String assetbundle_name)
    {
        // With caching disabled the coroutine ends without adding a bundle, so a later retrieve
        // for this name throws.
        if (!UnityEngine.Caching.enabled)
        {
            yield break;
        }
        int version_number = 0;
        string version_url = URL + assetbundle_name + ".assetbundle";
        UnityEngine.WWW versionWWW = new UnityEngine.WWW(URL + "BundleVersions.php?assetbundle=" + assetbundle_name);
        yield return versionWWW;
        if (string.IsNullOrEmpty(versionWWW.error))
        {
            version_number = UTILITY.STRING_TO_INT(versionWWW.text);
        }
        else
        {
            // If the version query fails, the lowest cached version from 0 to 99 is reused; for
            // example, if only version 7 is cached, 7 is chosen, and if none is cached the version
            // stays 0.
            for (int i = 0; i < 100; i++)
            {
                if (UnityEngine.Caching.IsVersionCached(version_url, i))
                {
                    version_number = i;
                    break;
                }
            }
        }
        UnityEngine.WWW bundleWWW = UnityEngine.WWW.LoadFromCacheOrDownload(version_url, version_number);
        yield return bundleWWW;
        if (!string.IsNullOrEmpty(bundleWWW.error))
        {
            yield break;
        }
        // Add throws if a bundle with the same name is already waiting.
        ASSETBUNDLE_TEMP.Add(assetbundle_name, bundleWWW.assetBundle);
    }

    public static UnityEngine.Object LOAD(System.String resource_name)
    {
        if (string.IsNullOrEmpty(resource_name))
        {
            UnityEngine.Debug.LogError("resource_name is null or empty");
            return null;
        }
        if (DICT.ContainsKey(resource_name))
        {
            ResourceData data = DICT[resource_name];
            // A cache hit counts one more link, and the changed data is stored back under the same
            // key.
            data.linkers++;
            DICT[resource_name] = data;
            return data.m_Object;
        }
        UnityEngine.Object resource = UnityEngine.Resources.Load(resource_name);
        if (resource == null)
        {
            string stored = UnityEngine.PlayerPrefs.GetString("L" + resource_name, string.Empty);
            if (stored != string.Empty)
            {
                // The saved value holds a type tag before the first '|' and a payload after it;
                // for "T" the payload is Base64 image bytes, and LoadImage replaces the 512×512
                // starting size with the image's own size. Any other tag returns null without
                // caching or logging.
                string[] parts = stored.Split('|');
                switch (parts[0])
                {
                    case "T":
                        UnityEngine.Texture2D texture = new UnityEngine.Texture2D(512, 512);
                        texture.LoadImage(System.Convert.FromBase64String(parts[1]));
                        resource = texture;
                        break;
                    default:
                        return null;
                }
            }
        }
        if (resource != null)
        {
            DICT.Add(resource_name, new ResourceData(resource));
        }
        else
        {
            UnityEngine.Debug.LogError("could not load resource " + resource_name);
        }
        return resource;
    }

    public static void UNLOAD(System.String resource_name)
    {
        if (!DICT.ContainsKey(resource_name))
        {
            return;
        }
        ResourceData data = DICT[resource_name];
        // The entry stays in DICT after its count drops; only GarbageCollect removes it, and only
        // if its name is in UnloadUnusedAssets.
        data.linkers--;
        DICT[resource_name] = data;
    }
}
