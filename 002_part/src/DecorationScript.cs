using UnityEngine;

/// <summary>
/// A placed decoration. Its spawned model reports through AnimReady; the object then plays its "Idle" clip.
/// </summary>
public class DecorationScript : MonoBehaviour
{
	internal Decoration decoration;

	public void LayoutSetup(Decoration decor)
	{
		decoration = decor;
	}

	public void AnimReady()
	{
		Animation anim = GetComponentInChildren<Animation>();
		if (anim) anim.Play();
	}
}
