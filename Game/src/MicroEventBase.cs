/*
 * Base component for a spawned micro event. Setup stores the event data and the small and ultimate
 * reward callbacks for subclasses to use, and TimesUp destroys the game object after half a
 * second.
 */
using System;
using System.Xml.Serialization;
using WyrmTale;
using UnityEngine;
using JalleLix.SMQTypes;

public class MicroEventBase : MonoBehaviour {
    protected MicroEventData eventData;
    protected Action<GameObject, string> GiveSmallRewardCallback;
    protected Action GiveUltimateRewardCallback;

    public virtual void Setup ( MicroEventData data, Action<GameObject, string> GiveSmallRewardCallback, Action GiveUltimateRewardCallback) {
        this.eventData = data;
        this.GiveSmallRewardCallback = GiveSmallRewardCallback;
        this.GiveUltimateRewardCallback = GiveUltimateRewardCallback;
    }

    public virtual void TimesUp(){
        Destroy (gameObject, .5f);
    }

}
