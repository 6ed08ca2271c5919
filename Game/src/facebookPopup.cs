using UnityEngine;
using System;

/// <summary>
/// The "post to Facebook" popup: message ("Message" label) and a Post / Close choice. Posting goes through
/// Plugins (Facebook stays logged out here, so the post reports failure). OnClosedCallback fires on close.
/// </summary>
public class facebookPopup : MonoBehaviour
{
	public static facebookPopup Ref;
	public static Action OnClosedCallback;

	string message, icon, imageURL;

	void Awake() { Ref = this; }

	void OnDestroy() { if (Ref == this) Ref = null; }

	public void setupFacebookPopup(string msg, string iconName, string url)
	{
		message = msg;
		icon = iconName;
		imageURL = url;
		Transform label = transform.FindRecursive("Message");
		if (label) label.SetText(msg);
	}

	public void PostButton()
	{
		Plugins.m.facebookPostMessage(message);
		CloseButton();
	}

	public void CloseButton()
	{
		if (OnClosedCallback != null) OnClosedCallback();
		Destroy(transform.root.gameObject);
	}
}
