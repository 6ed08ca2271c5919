// Stand-in for the async-multiplayer SDK's popup screens that the game's RG_PopUp drives (not the real SDK).
// Texts go to the UILabel on (or under) a child of the screen's object: "Header", "Center", "Button1", "Button2",
// "FbButton", "UserName"; "FbImage"/"LoadImage"/"UserName" are switched on and off. A click on a child named
// "Button1", "Button2" or "Back" calls ButtonFirst(FirstReturnObject), ButtonSecond(null) or BackAction(null);
// the single popup's "Button1" calls PopUpAction(tag).
using System;
using UnityEngine;

public class RGPopupScreen : MonoBehaviour
{
	// Forwards the click that NGUI sends to a button object.
	public class Button : MonoBehaviour
	{
		internal Action click;
		public void OnClick() { if (click != null) click(); }
	}

	public Action<object> ButtonFirst, ButtonSecond, BackAction;
	public object FirstReturnObject;

	protected virtual void Awake()
	{
		Hook("Button1", () => OnButtonFirst());
		Hook("Button2", () => { if (ButtonSecond != null) ButtonSecond(null); });
		Hook("Back", () => { if (BackAction != null) BackAction(null); });
	}

	protected virtual void OnButtonFirst() { if (ButtonFirst != null) ButtonFirst(FirstReturnObject); }

	void Hook(string child, Action click)
	{
		Transform t = Child(transform, child);
		if (t != null) (t.GetComponent<Button>() ?? t.gameObject.AddComponent<Button>()).click = click;
	}

	static Transform Child(Transform parent, string name)
	{
		foreach (Transform c in parent)
		{
			if (c.name == name) return c;
			Transform found = Child(c, name);
			if (found != null) return found;
		}
		return null;
	}

	protected void SetLabel(string child, string text)
	{
		Transform t = Child(transform, child);
		UILabel label = t == null ? null : t.GetComponentInChildren<UILabel>(true);
		if (label != null) label.text = text ?? string.Empty;
	}

	void Show(string child, bool on) { Transform t = Child(transform, child); if (t != null) t.gameObject.SetActive(on); }

	public void SetHeaderText(string text) { SetLabel("Header", text); }
	public string SetCenterText { set { SetLabel("Center", value); } }
	public string SetButtonText { set { SetLabel("FbButton", value); } }
	public string SetButtonText1 { set { SetLabel("Button1", value); } }
	public string SetButtonText2 { set { SetLabel("Button2", value); } }
	public string SetUserName { set { SetLabel("UserName", value); } }
	public bool EnableUserName { set { Show("UserName", value); } }
	public bool FbImageEnabled { set { Show("FbImage", value); } }
	public bool LoadImageEnabled { set { Show("LoadImage", value); } }

	public virtual void Reset()
	{
		ButtonFirst = ButtonSecond = BackAction = null;
		FirstReturnObject = null;
		foreach (string child in new[] { "Header", "Center", "UserName" }) SetLabel(child, string.Empty);
	}

	public void Close() { gameObject.SetActive(false); }
}

public class SinglePopup : RGPopupScreen
{
	public Action<object> PopUpAction;
	string popupTag;

	public void ShowPopup(string header, string message, string button, string tag)
	{
		popupTag = tag;
		SetHeaderText(header);
		SetCenterText = message;
		SetButtonText1 = button;
	}

	protected override void OnButtonFirst() { if (PopUpAction != null) PopUpAction(popupTag); }

	public override void Reset() { base.Reset(); PopUpAction = null; popupTag = null; }
}

public class CreateAccount : RGPopupScreen { }
public class Welcome : RGPopupScreen { }
public class AccountInfo : RGPopupScreen { }
public class EnterName : RGPopupScreen { }
public class SelectMap : RGPopupScreen { }
