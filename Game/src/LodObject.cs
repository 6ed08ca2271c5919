/// <summary>
/// Maps a LOD value to a level index: high 0, med 1, low 2; any other value falls through to 0.
/// </summary>
public class LodObject : UnityEngine.MonoBehaviour {
    public LOD lod;

    public static System.Int32 LodToInt(LOD lod)
    {
        int level = 0;
        switch (lod)
        {
            case LOD.high:
                level = 0;
                break;
            case LOD.med:
                level = 1;
                break;
            case LOD.low:
                level = 2;
                break;
        }
        return level;
    }
}
