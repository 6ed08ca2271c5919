public class LodObject : UnityEngine.MonoBehaviour {
    public _LOD lod;

    public static System.Int32 LodToInt(_LOD lod)
    {
        int level = 0;
        switch (lod)
        {
            case _LOD.high:
                level = 0;
                break;
            case _LOD.med:
                level = 1;
                break;
            case _LOD.low:
                level = 2;
                break;
        }
        return level;
    }
}
