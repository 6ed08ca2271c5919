using UnityEngine;
using RGPlugins;

public class StartrerPackController : MonoBehaviour {
    
    /// <summary>
    /// Use this for initialization.
    /// </summary>
	void Start () {}
	
    /// <summary>
    /// On enable.
    /// </summary>
    void OnEnable()
    {
        // get the unlock level
        int unlockLevel = PluginsManager.GetVariableValue<int>("starter_pack_anim_unlock_level");
        // check and deactivate
        if(MainControlScript.Instance.PlayerLevel < unlockLevel)
        {
            // Hides the hint each time it is enabled while the player level is below the
            // downloaded unlock level.
            gameObject.SetActive(false);
        }
    }
}
