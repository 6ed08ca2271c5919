using System;
using UnityEngine;

/// <summary>
/// A tk2d menu button of the hunt module. Pressed by an INPUT cursor (OnCursorDown/Up) or clicked
/// (OnClick): it calls OnClickCallback and reports Button_Name to Report_To's Button_Pressed
/// (or upwards when Report_To is unset), playing soundClip; going down it reports Button_Down the same way.
/// </summary>
public class ReportButton : MonoBehaviour
{
	public GameObject Report_To;
	public string Button_Name;
	public AudioClips soundClip = AudioClips.Select;
	public Action<ReportButton> OnClickCallback;

	bool buttonEnabled = true;
	int pressedBy = -1;

	void Awake()
	{
		if (string.IsNullOrEmpty(Button_Name)) Button_Name = name;
	}

	public void Enable(bool state)
	{
		buttonEnabled = state;
		if (!state) CancelButton();
		OBMELIA_Class_Extenders.SetColorUIRecursive(this, state ? Color.white : GameUtil.ColorDisabled, true);
	}

	public void SetText(string text)
	{
		tk2dTextMesh tm = GetComponentInChildren<tk2dTextMesh>();
		if (tm != null) { tm.text = text; tm.Commit(); }
	}

	void OnCursorDown(int id)
	{
		if (!buttonEnabled) return;
		pressedBy = id;
		Report("Button_Down");
		Cursor c;
		if (INPUT.Cursors != null && INPUT.Cursors.TryGetValue(id, out c)) c.buttonTouched = this;
	}

	void OnCursorUp(int id)
	{
		if (pressedBy != id) return;
		CancelButton();
		Press();
	}

	void OnCursorExit(int id)
	{
		if (pressedBy == id) CancelButton();
	}

	void OnPress(bool down)
	{
		if (down && buttonEnabled) Report("Button_Down");
	}

	void OnClick()
	{
		Press();
	}

	// Releases a held press without reporting it.
	public void CancelButton(bool fromCursor = false)
	{
		Cursor c;
		if (pressedBy >= 0 && INPUT.Cursors != null && INPUT.Cursors.TryGetValue(pressedBy, out c) && c.buttonTouched == this)
			c.buttonTouched = null;
		pressedBy = -1;
	}

	void Press()
	{
		if (!buttonEnabled) return;
		if (AUDIO.m != null && AUDIO.m.Audio_Clips != null && (int)soundClip < AUDIO.m.Audio_Clips.Length)
			AUDIO.m.PlaySound(soundClip);
		if (OnClickCallback != null) OnClickCallback(this);
		Report("Button_Pressed");
	}

	// Tells Report_To (or the parents, when unset) that this button went down or was pressed.
	void Report(string message)
	{
		if (Report_To != null) Report_To.SendMessage(message, Button_Name, SendMessageOptions.DontRequireReceiver);
		else SendMessageUpwards(message, Button_Name, SendMessageOptions.DontRequireReceiver);
	}
}
