/*
 * Pins the object to a stored position: in play mode, or in the editor when lockItInEditor is set,
 * each Update writes the saved local or world position back. Otherwise the editor copies the
 * current positions into those serialized fields so they persist.
 */
using UnityEngine;

/// <summary>
/// Keeps the object's position constant at all times. Useful for lining stuff up, or guis.
/// </summary>

[ExecuteInEditMode]
public class ClampPosition : MonoBehaviour {
	public bool lockItInEditor;
	[HideInInspector][SerializeField] private Vector3 localPosition;
	[HideInInspector][SerializeField] private Vector3 worldPosition;
	private Transform cachedTransform;

	public Space space = Space.Self;

	void Awake () { cachedTransform = transform; }

	void Update () {
		if (cachedTransform == null) cachedTransform = transform;

		if(Application.isPlaying || lockItInEditor){
			if (space == Space.Self) {
				cachedTransform.localPosition = localPosition;
			} else if(space == Space.World) {
				cachedTransform.position = worldPosition;
			}
		}else if(Application.isEditor){
			if(cachedTransform.localPosition != localPosition) localPosition = cachedTransform.localPosition;
			if(cachedTransform.position != worldPosition) worldPosition = cachedTransform.position;
		}
	}
}
