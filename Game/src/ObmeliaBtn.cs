global using GpcBtn = ObmeliaBtn;
using System;
using UnityEngine;

/// <summary>
/// The game's UI button (also called GpcBtn: one type under both names). A click (NGUI's OnClick
/// message) calls OnClickCallback with this button while it is clickable and enabled; without a
/// callback it sends OnClickedButton(this) up to the menus above it.
/// </summary>
public class ObmeliaBtn : MonoBehaviour
{
	public object data;
	public object data2;
	public bool clickable = true;
	public Action<ObmeliaBtn> OnClickCallback;

	UIImageButton _imageBtn;
	public UIImageButton imageBtn
	{
		get {
			if (_imageBtn == null) _imageBtn = GetComponent<UIImageButton>();
			return _imageBtn;
		}
	}

	void OnClick()
	{
		if (!clickable || !enabled) return;
		if (OnClickCallback != null) OnClickCallback(this);
		else SendMessageUpwards("OnClickedButton", this, SendMessageOptions.DontRequireReceiver);
	}

	public static Coroutine InvokeOBMELIA(MonoBehaviour mono, float delay, Action action)
	{
		return OBMELIA_Class_Extenders.InvokeOBMELIA(mono, delay, action);
	}
}
