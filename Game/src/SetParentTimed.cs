/*
 * On Start, hands InvokeOBMELIA the timer value and a callback that reparents this object.
 */
using UnityEngine;

public class SetParentTimed : MonoBehaviour {

    public float timer = 0f;

    public Transform parent;

    void Start() {
        this.InvokeOBMELIA(timer, () => {
            this.transform.parent = parent;
        });
    }

}
