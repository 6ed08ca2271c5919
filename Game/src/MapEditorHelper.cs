/*
 * Exposes the latest instance as static m, set both when gizmos draw in the editor and on Awake.
 */
using UnityEngine;

public class MapEditorHelper : MonoBehaviour
{
    public static MapEditorHelper m;

    public Material trailMat;
    public MapNode selectedNode;
    public float trailWidth = 0.2f;
    public MapNode parentNode;

    void OnDrawGizmos()
    {
        m = this;
    }

    void Awake()
    {
        m = this;
    }

	void Update ()
    {
	
	}
}
