/*
 * Spawns and removes prop objects on a character bone as its animator changes state, driven by the
 * model's transition events. Setup subscribes to OnTransitionStarted and OnTransitionEnded and
 * finds the owning ddCharacter. Each handler then walks animationProps and, depending on an
 * entry's checkWhen, calls CreateProp or DestroyProp on it. Every entry keeps its own spawned
 * object and version counter, so work on one entry leaves the others alone.
 */
using UnityEngine;

public class CharacterPropCreatorBasedOnAnimState : MonoBehaviour {
	
	public enum CreateAndDestroyTime {
		transitionStarted,
		transitionEnded
	}
	
	[System.Serializable]
	public class PropCreationData {
		public ddCharAnims anim;
		public CreateAndDestroyTime checkWhen;
		public string boneName = "PROP_NODE";
		public float createDelay;
		public GameObject prefab;
		public Vector3 localPosition = Vector3.zero;
		public Vector3 localEuler = Vector3.zero;
		public Vector3 localScale = Vector3.one;
		
		internal PropCreationData parentCreationData;
		internal GameObject spawnedPrefab;
		internal int createVersion;
		
		public void CreateProp(ddCharacterModel Char, ddCharacter ddChar) {
			if(prefab) {
				// Creation is deferred by createDelay; a later CreateProp or DestroyProp call for
				// the same entry cancels a pending creation.
				int version = ++createVersion;
				Char.InvokeOBMELIA(createDelay, ()=>{
					if(version != createVersion) {
						return;
					}
					Transform propNode = Char.FindRecursive(boneName);
					if(propNode) {
						// A prop already spawned by this entry is replaced rather than stacked.
						if(spawnedPrefab) {
							SpawnPrefab.Destroy(spawnedPrefab);
						}
						spawnedPrefab = Instantiate(prefab) as GameObject;
						spawnedPrefab.transform.ParentTo(propNode);
						spawnedPrefab.transform.localScale = localScale;
						spawnedPrefab.transform.localPosition = localPosition;
						spawnedPrefab.transform.localEulerAngles = localEuler;
						spawnedPrefab.SendMessage("Setup", Char, SendMessageOptions.DontRequireReceiver);
						
						// Keeps the new prop hidden while the character's renderers are switched
						// off.
						if(ddChar && !ddChar.renderersEnabled) {
							SpawnPrefab.SetChildrenRenderersEnabled(spawnedPrefab, false);
						}
					} else {
						Debug.LogError(string.Format("Missing {0} on {1}", boneName, Char.name));
					}
				});
			} 
		}
		public void DestroyProp() {
			createVersion++;
			if(spawnedPrefab) {
				SpawnPrefab.Destroy(spawnedPrefab);
			}
		}
	}
	
	
	public PropCreationData[] animationProps;
	
	internal ddCharacterModel model;
	internal ddCharacter ddChar;
	
	
	public void Setup(ddCharacterModel Model) {
		model = Model;
		model.OnTransitionStarted += OnTransitionStarted;
		model.OnTransitionEnded += OnTransitionEnded;
		
		// The search runs from this object upward, so ddChar is null when no ddCharacter is found,
		// and CreateProp then skips the renderer check.
		ddChar = NGUITools.FindInParents<ddCharacter>(gameObject);
	}
	
	private void OnTransitionStarted(AnimatorStateInfo currentStateInfo, AnimatorStateInfo nextStateInfo) {
		// Resolves the next state by matching its name against each ddCharAnims name; if none
		// matches, state stays unset, so every transitionStarted entry whose anim is not unset
		// gets destroyed.
		ddCharAnims state = ddCharAnims.unset;
		foreach(ddCharAnims animState in System.Enum.GetValues(typeof(ddCharAnims))) {
			if( nextStateInfo.IsName(animState.ToString()) ) {
				state = animState;
				break;
			}
		}
		
		foreach(PropCreationData data in animationProps) {
			if(data.checkWhen == CreateAndDestroyTime.transitionStarted) {
				if( state == data.anim) {
					data.CreateProp(model, ddChar);
				} else {
					data.DestroyProp();
				}
			}
		}
	}
	private void OnTransitionEnded(ddCharAnims oldState, ddCharAnims newState) {
		foreach(PropCreationData data in animationProps) {
			if(data.checkWhen == CreateAndDestroyTime.transitionEnded) {
				// The old-state check comes first, so an entry whose anim equals both oldState and
				// newState is destroyed, not created; entries matching neither state are left as
				// they are.
				if(data.anim == oldState) {
					data.DestroyProp();
				} else if( data.anim == newState) {
					data.CreateProp(model, ddChar);
				}
			}
		}
	}
}
