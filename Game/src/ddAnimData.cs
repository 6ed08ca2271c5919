/*
 * Serializable settings for one character animation: its name, walker state, animation and
 * variations, a duration or duration range, and up to three props plus one effect to spawn.
 * GetDuration turns the duration array into a single length. CreateProp and CreateEffect hand a
 * delay and a callback to InvokeGPC on a transform; the callback instantiates the prefab, parents
 * it, applies the stored local transform and sends it a Setup message. The spawned instances are
 * kept in internal fields, which DestroyProp and DestroyEffect read to remove them.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ddAnimData {
	public bool enableTimeOutFromDuration = true;
	public string name;
	public ParkWalkerScript.WalkerState walkerState;
	public ddCharAnimVariationData[] animationVariation;
	public ddCharAnims anim;
	public float[] duration;
	
	// CREATABLE PROP
	public float propCreateDelay;
	public GameObject propPrefab = null;
	public Vector3 propLocalPosition = Vector3.zero;
	public Vector3 propLocalEuler = Vector3.zero;
	public Vector3 propLocalScale = Vector3.one;

	internal SerializableSortedStrings generatedData;
	/// <summary>
	/// Last instance created from propPrefab; this data object holds one reference, so a second
	/// CreateProp overwrites it.
	/// </summary>
	internal GameObject prop = null;

	// CREATABLE PROP
	public float prop2CreateDelay;
	public GameObject prop2Prefab = null;
	public Vector3 prop2LocalPosition = Vector3.zero;
	public Vector3 prop2LocalEuler = Vector3.zero;
	public Vector3 prop2LocalScale = Vector3.one;
	internal GameObject prop2 = null;
	
	// CREATABLE PROP
	public float prop3CreateDelay;
	public GameObject prop3Prefab = null;
	public Vector3 prop3LocalPosition = Vector3.zero;
	public Vector3 prop3LocalEuler = Vector3.zero;
	public Vector3 prop3LocalScale = Vector3.one;
	internal GameObject prop3 = null;
	
	// CREATABLE PROP
	public float effectCreateDelay;
	public GameObject effectPrefab = null;
	public Vector3 effectLocalPosition = Vector3.zero;
	public Vector3 effectLocalEuler = Vector3.zero;
	public Vector3 effectLocalScale = Vector3.one;
	internal GameObject effect = null;
	
	/// <summary>
	/// Example: duration {2, 5} returns a float between 2 and 5 from UnityEngine.Random.Range, {4}
	/// returns 4, and an empty array returns 0; entries past the second are ignored.
	/// </summary>
	public float GetDuration() {
		if (duration.Length > 0) {
			var toReturn = duration[0];
			if (duration.Length > 1) {
				toReturn = UnityEngine.Random.Range(duration[0], duration[1]);
			}
			
			return toReturn;
		}
		
		return 0;
	}

	/// <summary>
	/// The three props are handled the same way, each with its own delay and its own attach node
	/// under Char: PROP_NODE, PROP_NODE 1 and PROP_NODE 2. A prop whose prefab is unset is skipped;
	/// a missing node logs an error and creates nothing.
	/// </summary>
	public void CreateProp(Transform Char, ddCharacter ddChar) {
		// CREATABLE PROP
		if (propPrefab) {
			Char.InvokeGPC(propCreateDelay, ()=>{
				var hand = Char.FindRecursive("PROP_NODE");
				
				if (hand) {
					prop = GameObject.Instantiate(propPrefab) as GameObject;
					// Parenting comes first so the local scale, position and rotation below are
					// relative to the attach node.
					prop.transform.ParentTo(hand);
					
					// A zero scale is replaced by one on this data object itself, so the error is
					// logged once and later spawns use scale one.
					if (propLocalScale == Vector3.zero) {
						propLocalScale = Vector3.one;
						UnityEngine.Debug.LogError("propLocalScale cannot be set to Vector3.zero on animation data: " + name);
					}
					
					prop.transform.localScale = propLocalScale;
					prop.transform.localPosition = propLocalPosition;
					prop.transform.localEulerAngles = propLocalEuler;
					
					// DontRequireReceiver lets props without a Setup method spawn without an
					// error.
					prop.SendMessage("Setup", Char, SendMessageOptions.DontRequireReceiver);
					
					// Keeps a prop spawned while the character's renderers are off from being
					// visible on its own.
					if (ddChar && !ddChar.renderersEnabled) {
						SpawnPrefab.SetChildrenRenderersEnabled(prop, false);
					}
				} else {
					UnityEngine.Debug.LogError(string.Format("Missing PROP_NODE on {0}", Char.name));
				}
			});
		}

		// CREATABLE PROP
		if (prop2Prefab) {
			Char.InvokeGPC(prop2CreateDelay, ()=> {
				var hand = Char.FindRecursive("PROP_NODE 1");
				
				if (hand) {
					prop2 = GameObject.Instantiate(prop2Prefab) as GameObject;
					prop2.transform.ParentTo(hand);
					
					if (prop2LocalScale == Vector3.zero) {
						prop2LocalScale = Vector3.one;
						UnityEngine.Debug.LogError("prop2LocalScale cannot be set to Vector3.zero on animation data: " + name);
					}
					
					prop2.transform.localScale = prop2LocalScale;
					prop2.transform.localPosition = prop2LocalPosition;
					prop2.transform.localEulerAngles = prop2LocalEuler;
					
					prop2.SendMessage("Setup", Char, SendMessageOptions.DontRequireReceiver);
					
					if (ddChar && !ddChar.renderersEnabled) {
						SpawnPrefab.SetChildrenRenderersEnabled(prop2, false);
					}
				} else {
					UnityEngine.Debug.LogError(string.Format("Missing PROP_NODE 1 on {0}", Char.name));
				}
			});
		}
		
		// CREATABLE PROP
		if (prop3Prefab) {
			Char.InvokeGPC(prop3CreateDelay, ()=>{
				var hand = Char.FindRecursive("PROP_NODE 2");
				if (hand) {
					prop3 = GameObject.Instantiate(prop3Prefab) as GameObject;
					prop3.transform.ParentTo(hand);
					
					if (prop3LocalScale == Vector3.zero) {
						prop3LocalScale = Vector3.one;
						UnityEngine.Debug.LogError("prop3LocalScale cannot be set to Vector3.zero on animation data: " + name);
					}
					
					prop3.transform.localScale = prop3LocalScale;
					prop3.transform.localPosition = prop3LocalPosition;
					prop3.transform.localEulerAngles = prop3LocalEuler;
					
					prop3.SendMessage("Setup", Char, SendMessageOptions.DontRequireReceiver);
					
					if (ddChar && !ddChar.renderersEnabled) {
						SpawnPrefab.SetChildrenRenderersEnabled(prop3, false);
					}
				} else {
					UnityEngine.Debug.LogError(string.Format("Missing PROP_NODE 2 on {0}", Char.name));
				}
			});
		}
	}
	
	// CREATABLE PROP
	public void DestroyProp() {
		// Each reference goes through Unity's object test, so props never created or already
		// destroyed are skipped; the fields themselves are not cleared here.
		if (prop) {
			SpawnPrefab.Destroy(prop);
		}
		
		// CREATABLE PROP
		if (prop2) {
			SpawnPrefab.Destroy(prop2);
		}
		
		// CREATABLE PROP
		if (prop3) {
			SpawnPrefab.Destroy(prop3);
		}
	}
	
	// CREATABLE PROP
	public void CreateEffect(Transform parent, ddCharacter ddChar) {
		// Unlike the props, the callback is always handed to InvokeGPC and the prefab is checked
		// only when it runs; the effect attaches directly to parent rather than to a named node.
		parent.InvokeGPC(effectCreateDelay, () => {
			if (effectPrefab) {
				effect = GameObject.Instantiate(effectPrefab) as GameObject;
				effect.transform.ParentTo(parent);
				
				if (effectLocalScale == Vector3.zero) {
					effectLocalScale = Vector3.one;
					UnityEngine.Debug.LogError("effectLocalScale cannot be set to Vector3.zero on animation data: " + name);
				}
				
				effect.transform.localScale = effectLocalScale;
				effect.transform.localPosition = effectLocalPosition;
				effect.transform.localEulerAngles = effectLocalEuler;
				
				effect.SendMessage("Setup", parent, SendMessageOptions.DontRequireReceiver);
				
				// Same hiding rule as the props, with a warning that names the effect.
				if (ddChar && !ddChar.renderersEnabled) {
					SpawnPrefab.SetChildrenRenderersEnabled(effect, false);
					UnityEngine.Debug.LogWarning("Disabling effect rendering for Task:" + effect.name);
				}
			}
		});
	}
	
	// CREATABLE PROP
	public bool DestroyEffect() {
		// Returns whether an effect instance existed to destroy.
		if (effect) {
			SpawnPrefab.Destroy(effect);
			return true;
		}
		
		return false;
	}
	
	public override string ToString() {
		// Format is name | anim | walkerState.
		return string.Format("{0} | {1} | {2}", name, anim, walkerState);
	}
}
