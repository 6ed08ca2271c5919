/*
 * Shows a short text banner near the top of the screen through Unity's immediate-mode GUI. A
 * lazily created singleton holds the message and a countdown. Update lowers the countdown each
 * frame, and OnGUI draws the box while it is positive, fading it out over the last half second.
 */
using UnityEngine;
using com.rg.iap;

public class PopupToast : MonoBehaviour
{
	private static PopupToast RefPtr;
	public static PopupToast Ref {
		get {
			if (RefPtr == null) {
				// The first access creates a new GameObject carrying this component and loads its
				// skin from Resources.
				RefPtr = new GameObject ("PopupToast").AddComponent<PopupToast> ();
				RefPtr.guiSkin = Resources.Load<GUISkin> ("PopupToastGuiSkin");
			}
			return RefPtr;
		}
	}

	private GUISkin guiSkin;
	private string guiMessage;
	private float guiMessageTimer;
	private float guiMessageAlpha;
	private float guiMessageWidth;
	
	private int guiMessageFontSize { get { return (int)(Screen.height * 0.04f); } }

	void Update ()
	{
		if (guiMessageTimer > 0) {
			guiMessageTimer -= Time.deltaTime;
		}
	}

	void OnGUI ()
	{
		if (guiMessageTimer > 0) {
			GUI.depth = 1;
			// Alpha stays at 1 until under 0.5 s remain; with 0.25 s left it is 0.5.
			guiMessageAlpha = Mathf.Clamp01 (guiMessageTimer / 0.5f);
			Color c = Color.white;
			c.a = guiMessageAlpha;
			GUI.color = c;
			Rect r = new Rect (Screen.width / 2f - guiMessageWidth / 2, Screen.height * 0.07f, guiMessageWidth, guiMessageFontSize * 2);
			GUI.Box (r, guiMessage, guiSkin.box);
		}
	}

	public void ShowGuiMessageBackBtnDisabled ()
	{
		string msg = "Back button is disabled right now.";
		ShowGuiMessage (msg, 3.0f);
	}

	public void ShowGuiMessage (string message, float duration)
	{
		guiMessage = message;
		guiMessageTimer = duration;
		guiMessageWidth = 0f;
		// Every style in the skin gets the current font size, so the text scales with screen
		// height.
		foreach (GUIStyle style in guiSkin) {
			style.fontSize = guiMessageFontSize;
		}
		// Width is estimated at half the font size per character: 20 characters at 1080 px height
		// (font 43) gives 430 px.
		guiMessageWidth = guiMessage.Length * guiMessageFontSize * 0.5f;
	}
}
