/*
 * When it starts, it registers its GameObject as the camera lock object with MainControlScript,
 * optionally fixes the camera's yaw, and deactivates itself.
 */
using UnityEngine;

public class CameraBoundsScript : MonoBehaviour {

	public bool lockCameraRot = false;
	public float lockCameraAngle = 0;
	// Use this for initialization
	void Start () {
        // Without a MainControlScript instance nothing is registered and the object stays active.
        if (!MainControlScript.Instance) { return; }
        MainControlScript.Instance.SetCamLockObject(this.gameObject);
		MainControlScript.Instance.CanRotateCam = !lockCameraRot;
		if(lockCameraRot){
			// Keeps the camera's pitch and roll and replaces only the yaw with lockCameraAngle.
			MainControlScript.Instance.CameraToDrag.transform.localRotation = Quaternion.Euler(MainControlScript.Instance.CameraToDrag.transform.localRotation.eulerAngles.x, lockCameraAngle, MainControlScript.Instance.CameraToDrag.transform.localRotation.eulerAngles.z);
		}
		this.gameObject.SetActive(false);
	}
}
