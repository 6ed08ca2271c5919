/*
 * Shows or hides a target GameObject, or its own when none is assigned. Start applies startActive,
 * and ToggleActive flips the current state.
 */
using UnityEngine;

public class ToggleGameObjectActive : MonoBehaviour
{
	//If not set, will toggle gameObject 
    public GameObject go;

    public bool startActive = true;
    
    void Start()
    {
        if(go == null)
            go = gameObject;
        go.SetActive(startActive);
    }
    
    public void ToggleActive()
    {
        if(go == null)
            go = gameObject;
        go.SetActive(!go.activeSelf);
    }
}
