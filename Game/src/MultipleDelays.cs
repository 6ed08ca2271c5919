using System.Collections;
using UnityEngine;

/// <summary>
/// Hosts the delayed and repeating calls (InvokeOBMELIA / InvokeGPC) started on an object, so
/// several can run at once and they stop with the object. StopCurrentDelay cancels the most
/// recently started one if it has not run yet.
/// </summary>
public class MultipleDelays : MonoBehaviour
{
	static MultipleDelays currentHost;
	static Coroutine currentDelay;

	// The host for calls on c: its object's MultipleDelays (added when needed), or the persistent
	// surrogate when the object is inactive.
	public static MultipleDelays For(Component c)
	{
		if (c == null || !c.gameObject.activeInHierarchy)
			return (MultipleDelays)GameUtil.surrogateMono;
		MultipleDelays host = c.GetComponent<MultipleDelays>();
		return host != null ? host : c.gameObject.AddComponent<MultipleDelays>();
	}

	public Coroutine Add(IEnumerator routine)
	{
		currentHost = this;
		currentDelay = StartCoroutine(routine);
		return currentDelay;
	}

	public static void StopCurrentDelay()
	{
		if (currentHost != null && currentDelay != null)
			currentHost.StopCoroutine(currentDelay);
		currentHost = null;
		currentDelay = null;
	}
}
