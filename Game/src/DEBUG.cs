/*
 * Persists the showDebugPrints switch through Client under one key. Awake reads the stored value,
 * defaulting to the current flag, and writes it back; m finds the instance lazily.
 */
using UnityEngine;

public class DEBUG : MonoBehaviour
{
	static DEBUG _m;
	public static DEBUG m
	{
		get
		{
			if (_m == null)
				_m = FindObjectOfType(typeof(DEBUG)) as DEBUG;

			return _m;
		}
	}

	[System.NonSerialized]
	public static bool showDebugPrints = true;

	void Awake()
	{
		SetShowDebugPrints(Client.GetBool("Debug_showDebugPrints", showDebugPrints));
	}

	public static void SetShowDebugPrints(bool value)
	{
		showDebugPrints = value;
		Client.SetBool("Debug_showDebugPrints", showDebugPrints);
	}
}
