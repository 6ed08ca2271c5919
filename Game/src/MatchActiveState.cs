/*
 * Each LateUpdate, activates or deactivates this object's children based on whether the objects
 * listed in two arrays are active in the hierarchy. The children are only written on the first
 * frame or when the computed state changes. Null entries are skipped.
 */
using UnityEngine;
using System.Linq;

public class MatchActiveState : MonoBehaviour {
    public GameObject[] andState;
    public GameObject[] orState;
    private bool myActive = true;
    private bool inited;

    void LateUpdate()
    {
        bool active = true;

        if (andState.Length > 0)
        {
            if (andState.Where(go => go != null).Select(go => go.activeInHierarchy).All(Bool => Bool == true))
            {
                active = true;
            }
            else
            {
                active = false;
            }
        }

        // When both arrays are non-empty, the orState result overrides andState, and when both are
        // empty the children stay active. An andState holding only nulls counts as true, and an
        // orState holding only nulls counts as false.
        if (orState.Length > 0)
        {
            if (orState.Where(go => go != null).Select(go => go.activeInHierarchy).Any(Bool => Bool == true))
            {
                active = true;
            }
            else
            {
                active = false;
            }
        }

        if (active != myActive || !inited)
        {
            inited = true;
            myActive = active;
            GameUtil.SetChildrenActive(transform, myActive);
        }
    }
}
