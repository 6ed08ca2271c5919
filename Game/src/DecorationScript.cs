using UnityEngine;

/// <summary>
/// A placed decoration. Its spawned model reports through AnimReady; the object then plays its "Idle" clip.
/// PlaceInStorage removes it from the park.
/// </summary>
public class DecorationScript : MonoBehaviour
{
	internal Decoration decoration;

	public void LayoutSetup(Decoration decor)
	{
		decoration = decor;
	}

	// Sent to storage (InventoryStorageMenu): the decoration leaves the park.
	public void PlaceInStorage()
	{
		LayoutScript.Ref.destroyObject(gameObject);
	}

	public void AnimReady()
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim) anim.Play();
	}
}
