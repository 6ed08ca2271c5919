using UnityEngine;
using System;

/// <summary>
/// A character's visual model: an object holding the character's prefab (Character Prefabs/&lt;Prefab&gt;,
/// child "&lt;Prefab&gt;(Clone)") and driving its Animator by ddCharAnims state names. One-shot states
/// (anything but Idle, Walk, Run) go back to Idle after their length, raising the transition events.
/// Walk and Run are locomotion: asked for, the animator stays in Idle until the walker's speed rises.
/// </summary>
public class ddCharacterModel : MonoBehaviour
{
	public const float oneShotLength = 2f;

	internal ViewableItem data;
	internal Animator anim;
	internal Transform hipBone;
	internal ddCharAnims currentAnim = ddCharAnims.unset;
	internal float SpeedNormalized;

	public event Action<AnimatorStateInfo, AnimatorStateInfo> OnTransitionStarted;
	public event Action<ddCharAnims, ddCharAnims> OnTransitionEnded;

	const float moveThreshold = 0.05f;
	float stateTime;
	ddCharAnims requested = ddCharAnims.unset;

	// matchParentLayer: the model takes its parent's layer (dialog and menu cameras).
	public static ddCharacterModel CreateModel(ViewableItem data, Transform parent, bool matchParentLayer = false)
	{
		if (data == null) return null;
		GameObject root = new GameObject("Model " + data["Display Name"]);
		root.transform.parent = parent;
		root.transform.localPosition = Vector3.zero;
		root.transform.localRotation = Quaternion.identity;
		root.transform.localScale = Vector3.one;
		ddCharacterModel model = root.AddComponent<ddCharacterModel>();
		model.data = data;

		GameObject prefab = Resources.Load(ToolHelper.dirCharacters + data["Prefab"]) as GameObject;
		GameObject body = prefab ? Instantiate(prefab) as GameObject : new GameObject();
		body.name = data["Prefab"] + "(Clone)";
		body.transform.parent = root.transform;
		body.transform.localPosition = Vector3.zero;
		body.transform.localRotation = Quaternion.identity;
		if (!body.GetComponent<AssetResources>()) body.AddComponent<AssetResources>();

		model.anim = root.GetComponentInChildren<Animator>() ?? body.AddComponent<Animator>();
		model.hipBone = body.transform.FindRecursive("Hips") ?? body.transform.FindRecursive("Bip01 Pelvis") ?? body.transform;
		if (matchParentLayer && parent) root.SetLayerRecursive(parent.gameObject.layer);
		model.SetAnim(ddCharAnims.Idle);
		root.BroadcastMessage("Setup", model, SendMessageOptions.DontRequireReceiver);
		return model;
	}

	public void SetAnim(ddCharAnims state, ddCharAnimVariationData[] variations = null)
	{
		if (state == ddCharAnims.unset || anim == null) return;
		if (variations != null)
			foreach (ddCharAnimVariationData v in variations)
				if (v != null && !string.IsNullOrEmpty(v.name)) anim.SetInteger(v.name, v.variation);
		requested = state;
		Enter(IsLocomotion(state) && SpeedNormalized < moveThreshold ? ddCharAnims.Idle : state);
	}

	static bool IsLocomotion(ddCharAnims state) { return state == ddCharAnims.Walk || state == ddCharAnims.Run; }

	void Enter(ddCharAnims state)
	{
		ddCharAnims old = currentAnim;
		AnimatorStateInfo from = anim.GetCurrentAnimatorStateInfo(0);
		anim.Play(state.ToString());
		currentAnim = state;
		stateTime = 0f;
		if (OnTransitionStarted != null) OnTransitionStarted(from, anim.GetCurrentAnimatorStateInfo(0));
		if (OnTransitionEnded != null) OnTransitionEnded(old, state);
	}

	public void SetSpeedNormalized(float speed)
	{
		SpeedNormalized = speed;
		if (!anim) return;
		anim.SetFloat("Speed", speed);
		ddCharAnims state = speed < moveThreshold ? ddCharAnims.Idle : requested;
		if (IsLocomotion(requested) && state != currentAnim) Enter(state);
	}

	void Update()
	{
		if (currentAnim == ddCharAnims.Idle || currentAnim == ddCharAnims.Walk || currentAnim == ddCharAnims.Run || currentAnim == ddCharAnims.unset) return;
		if ((stateTime += Time.deltaTime) >= oneShotLength) SetAnim(ddCharAnims.Idle);
	}
}
