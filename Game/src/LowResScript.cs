/*
 * Holds inspector references to four UI atlases and a private lowRes flag.
 */
using UnityEngine;

public class LowResScript : MonoBehaviour
{   
    public UIAtlas hudUI;

    public UIAtlas storeUI;

    public UIAtlas genericBackgroundUI;

    public UIAtlas genericUI;

    bool lowRes = false;
}
