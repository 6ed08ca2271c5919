using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A rewards-box row of the depot: data is the box's icon path; StartAnimation shows the box opening
/// ("Icon" goes from "_Close" to "_Open" art) and then hands the argument back to the callback.
/// </summary>
public class DepotBuildingItem : MonoBehaviour
{
	public float animationTime = 1f;
	internal string data;

	public void StartAnimation(Action<object> onFinished, object arg)
	{
		StartCoroutine(AnimateCR(onFinished, arg));
	}

	IEnumerator AnimateCR(Action<object> onFinished, object arg)
	{
		Transform icon = transform.FindRecursive("Icon");
		yield return new WaitForSeconds(animationTime / 2f);
		if (icon && !string.IsNullOrEmpty(data)) icon.SetIconKeepSizePreserveRatio(data + "_Open");
		yield return new WaitForSeconds(animationTime / 2f);
		if (icon && !string.IsNullOrEmpty(data)) icon.SetIconKeepSizePreserveRatio(data + "_Close");
		if (onFinished != null) onFinished(arg);
	}
}
