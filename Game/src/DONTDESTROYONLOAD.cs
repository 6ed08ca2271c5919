/*
 * Keeps this GameObject alive across scene loads from Awake onward.
 */
using UnityEngine;

public class DONTDESTROYONLOAD : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
