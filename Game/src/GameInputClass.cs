using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The park's touch input for MainControlScript: two finger slots read from the screen's touches (or the
/// left mouse button as finger 0). A slot with no finger reports TouchPhase.Canceled. Clearing Touches
/// makes fingers that are still down count only after they lift. A finger that begins over NGUI's UI (a touch
/// blocker took it) is the UI's, not the park's: its slot stays Canceled until it lifts. Also raises the back button (Escape).
/// </summary>
public class GameInputClass
{
	public class InputTouch
	{
		public TouchPhase phase = TouchPhase.Canceled;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static Action OnGetEscapeKeyUp;

	public bool enabled = true;
	public bool backButtonEnabled = true;
	public InputTouch[] Touches;

	bool waitForRelease;
	HashSet<int> overUI = new HashSet<int>();
	Vector2 lastMouse;
	bool mouseDown;

	public void Update()
	{
		if (backButtonEnabled && Input.GetKeyUp(KeyCode.Escape) && OnGetEscapeKeyUp != null)
			OnGetEscapeKeyUp();

		if (Touches == null)
		{
			Touches = new InputTouch[] { new InputTouch(), new InputTouch() };
			waitForRelease = Input.touchCount > 0 || Input.GetMouseButton(0);
		}
		foreach (InputTouch t in Touches) { t.phase = TouchPhase.Canceled; t.deltaPosition = Vector2.zero; }
		if (!enabled) return;

		if (waitForRelease)
		{
			waitForRelease = Input.touchCount > 0 || Input.GetMouseButton(0);
			return;
		}

		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Touches.Length && i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began && UICamera.isOverUI) overUI.Add(touch.fingerId);
				else if (touch.phase == TouchPhase.Began) overUI.Remove(touch.fingerId);
				if (overUI.Contains(touch.fingerId)) continue;
				Touches[i].phase = touch.phase;
				Touches[i].position = touch.position;
				Touches[i].deltaPosition = touch.deltaPosition;
			}
			return;
		}

		Vector2 mouse = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) { Touches[0].phase = TouchPhase.Began; mouseDown = true; }
		else if (Input.GetMouseButtonUp(0) && mouseDown) { Touches[0].phase = TouchPhase.Ended; mouseDown = false; }
		else if (Input.GetMouseButton(0) && mouseDown)
		{
			Touches[0].deltaPosition = mouse - lastMouse;
			Touches[0].phase = Touches[0].deltaPosition.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
		}
		Touches[0].position = mouse;
		lastMouse = mouse;
	}

	public InputTouch GetTouch(int index)
	{
		if (Touches == null || index < 0 || index >= Touches.Length) return new InputTouch();
		return Touches[index];
	}
}
