using UnityEngine;

/// <summary>
/// The help menu. showSettingText shows the extra "settings" hint (child "SettingText") while it is set.
/// </summary>
public class HelpMenu : MenuScript
{
	public static HelpMenu Ref;
	public static bool showSettingText;

	void Awake() { Ref = this; }

	public override void OpenMenu()
	{
		base.OpenMenu();
		Transform hint = transform.FindRecursive("SettingText");
		if (hint) hint.gameObject.SetActive(showSettingText);
	}
}
