// Stand-in for the NGUI plug-in (not the real NGUI): the UI camera's event delivery (driven by the host), event listener,
// slider, scroll bar, draggable panel, centring and spring, and the NGUITools helpers the game calls.
using System;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public bool useMouse = true, useTouch = true, useKeyboard = true;
	public LayerMask eventReceiverMask = -1;
	public float touchDragThreshold = 40f;
	public static Vector2 lastTouchPosition;
	static readonly System.Collections.Generic.Dictionary<int, (GameObject go, Vector2 start, bool dragged)> touches = new();

	// Screen touches, as NGUI's cameras turn them into events: OnPress(true) to the nearest collider hit, OnDrag(delta) once the
	// finger moved past the threshold, OnPress(false) on release and OnClick when released on it without dragging.
	// A touch meets the UI first. Widgets are not laid out in screen pixels here (they are reached with Click), so of the UI
	// only a touch blocker counts, a collider covering the whole screen (see TouchBlocker): it takes the touch and nothing in
	// the world gets it. Otherwise the main camera's UICamera sends it along its ray, which skips colliders held under another
	// camera (NGUI keeps those on the UI layer it doesn't render).
	void Update()
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null || cam != Camera.main || !useTouch) return;
		foreach (Touch t in Input.touches)
		{
			lastTouchPosition = t.position;
			if (t.phase == TouchPhase.Began)
			{
				GameObject hit = TouchBlocker() ?? TouchedObject(cam, t.position, eventReceiverMask);
				touches[t.fingerId] = (hit, t.position, false);
				Notify(hit, "OnPress", true);
			}
			else if (touches.TryGetValue(t.fingerId, out var p))
			{
				if (t.phase == TouchPhase.Moved && (p.dragged || (t.position - p.start).magnitude > touchDragThreshold))
				{ touches[t.fingerId] = (p.go, p.start, true); Notify(p.go, "OnDrag", t.deltaPosition); }
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) continue;
				touches.Remove(t.fingerId);
				Notify(p.go, "OnPress", false);
				if (t.phase == TouchPhase.Ended && !p.dragged) Notify(p.go, "OnClick", null);
			}
		}
	}

	// What a touch at this screen point meets through cam: the nearest collider, skipping those held under another camera.
	public static GameObject TouchedObject(Camera cam, Vector2 position, int mask = -1) =>
		Physics.RaycastAll(cam.ScreenPointToRay(position), cam.farClipPlane, cam.cullingMask & mask)
			.Select(h => h.collider.gameObject).FirstOrDefault(g => { var c = NGUITools.FindInParents<Camera>(g); return c == null || c == cam; });

	// NGUI's isOverUI: whether a touch on the screen meets the UI. Here only a touch blocker counts, so it is the same anywhere
	// on the screen (worked out when asked, as input read before this camera's Update asks it for the same frame).
	public static bool isOverUI => TouchBlocker() != null;

	// An active collider under a UI camera (a UICamera's camera other than the main one) whose box covers the screen. This
	// camera's projection doesn't turn UI units into pixels, so the box is taken as NGUI's UIRoot and camera show it: in
	// UI units around the camera's centre, the screen being the root's activeHeight units high.
	static GameObject TouchBlocker()
	{
		foreach (UICamera ui in FindObjectsOfType<UICamera>())
		{
			Camera cam = ui.GetComponent<Camera>();
			UIRoot root = NGUITools.FindInParents<UIRoot>(ui.gameObject);
			if (cam == null || cam == Camera.main || !cam.enabled || !ui.enabled || !ui.useTouch || root == null) continue;
			float h = root.activeHeight / 2f, w = h * Screen.width / Screen.height;
			foreach (Collider c in ui.GetComponentsInChildren<Collider>())
			{
				Vector3 min = cam.transform.InverseTransformPoint(c.bounds.min), max = cam.transform.InverseTransformPoint(c.bounds.max);
				if (c.enabled && NGUITools.FindInParents<Camera>(c.gameObject) == cam && min.x <= -w && max.x >= w && min.y <= -h && max.y >= h)
					return c.gameObject;
			}
		}
		return null;
	}

	// Input is off when the scene has UI cameras and none of them takes mouse or touch; a touch blocker showing takes the
	// touches meant for what it covers (anything outside its own menu).
	static bool Ready(GameObject go)
	{
		GameObject blocker = TouchBlocker();
		if (go == null || !go.activeInHierarchy || (blocker != null && !go.transform.IsChildOf(blocker.transform.parent))) return false;
		var cams = FindObjectsOfType<UICamera>();
		return cams.Length == 0 || cams.Any(c => c.enabled && (c.useMouse || c.useTouch));
	}

	static void Notify(GameObject go, string msg, object arg)
	{
		if (go == null) return;
		if (arg == null) go.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
	}

	static void Press(GameObject go)
	{
		Camera cam = Camera.main;
		if (cam != null) lastTouchPosition = cam.WorldToScreenPoint(go.transform.position);
		Notify(go, "OnPress", true);
	}

	// Host entry: a tap on go, delivered as NGUI's camera does: the press in one frame, the release and click in the next.
	public static void Click(GameObject go) => PressAndRelease(go, () => Press(go), true);

	// press in one frame (if go takes input), then the release in the next, with the click when asked for.
	static void PressAndRelease(GameObject go, Action press, bool click)
	{
		bool ready = false;
		EngineHost.UiEvent(() => { if (ready = Ready(go)) press(); });
		EngineHost.UiEvent(() => { if (ready) { Notify(go, "OnPress", false); if (click) Notify(go, "OnClick", null); } });
	}

	// Host entry: press on go, drag by delta screen pixels (moving a draggable panel it sits in), release; no click.
	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!Ready(go)) return false;
		Press(go);
		lastTouchPosition += delta;
		Notify(go, "OnDrag", delta);
		UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(go);
		if (panel != null) panel.MoveRelative(Vector3.Scale(delta, panel.scale));
		Notify(go, "OnPress", false);
		if (panel != null && panel.onDragFinished != null) panel.onDragFinished();
		return true;
	}

	// Host entry: a finger put down on go at `along` of its collider's width (0 its left end, 1 its right end) and lifted,
	// as NGUI's camera delivers it: the press in one frame, the release in the next (a slider takes the press, not a click).
	public static void Slide(GameObject go, float along) => PressAndRelease(go, () =>
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		lastTouchPosition = NGUITools.FindInParents<Camera>(go).WorldToScreenPoint(go.transform.TransformPoint(box.center + new Vector3((along - 0.5f) * box.size.x, 0f, 0f)));
		Notify(go, "OnPress", true);
	}, false);
}

// Forwards the UI events its object receives to delegates.
public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnPress(bool isPressed) { onPress?.Invoke(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { onDrag?.Invoke(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}
}

// Setting the value tells eventReceiver.functionName (NGUI 2.x style) when it changes. A press or drag on its collider
// sets the value from where the finger is along the collider's width, left to right.
public class UISlider : MonoBehaviour
{
	void OnPress(bool pressed) { if (pressed) UpdateDrag(); }
	void OnDrag(Vector2 delta) { UpdateDrag(); }
	void UpdateDrag()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		Camera cam = NGUITools.FindInParents<Camera>(gameObject);
		if (box == null || cam == null) return;
		sliderValue = (transform.InverseTransformPoint(cam.ScreenToWorldPoint(UICamera.lastTouchPosition)).x - box.center.x) / box.size.x + 0.5f;
	}

	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	float current = 1f;
	public float sliderValue
	{
		get { return current; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == current) return;
			current = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	public float scrollValue, barSize = 1f;
}

// A clipped panel that scrolls by moving its transform while shifting the clip the other way.
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();
	public OnDragFinished onDragFinished;
	public Vector3 scale = Vector3.one;
	public UIScrollBar horizontalScrollBar, verticalScrollBar;
	public bool repositionClipping;
	Vector3 startPos;
	bool hasStart;

	// Where the content starts: taken once the view is set up (Start), or before the first move.
	void KeepStart() { if (!hasStart) { hasStart = true; startPos = transform.localPosition; } }
	void Start() { KeepStart(); }

	// The flag asks for the clipping to be worked out again after the content changed: scroll back to the start.
	void LateUpdate()
	{
		if (!repositionClipping) return;
		repositionClipping = false;
		ResetPosition();
	}

	public void MoveRelative(Vector3 relative)
	{
		KeepStart();
		transform.localPosition += relative;
		var p = GetComponent<UIPanel>();
		if (p != null) { Vector4 cr = p.clipRange; cr.x -= relative.x; cr.y -= relative.y; p.clipRange = cr; }
	}

	public void UpdateScrollbars(bool recalculateBounds) { }

	public void ResetPosition() => SetDragAmount(0f, 0f, true);

	// Only the start of the content (0, 0) is known without drawing: that goes back to where the panel began.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		KeepStart();
		if (x == 0f && y == 0f) MoveRelative(startPos - transform.localPosition);
		if (!updateScrollbars) return;
		if (horizontalScrollBar != null) horizontalScrollBar.scrollValue = x;
		if (verticalScrollBar != null) verticalScrollBar.scrollValue = y;
	}
}

// The centred child is the active child nearest the centre of the clipped panel above it.
public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject
	{
		get
		{
			UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
			Vector3 centre = panel != null ? panel.transform.TransformPoint(new Vector3(panel.clipRange.x, panel.clipRange.y, 0f)) : transform.position;
			GameObject best = null;
			float bestDist = float.MaxValue;
			foreach (Transform t in transform)
			{
				if (!t.gameObject.activeSelf) continue;
				float d = (t.position - centre).sqrMagnitude;
				if (d < bestDist) { bestDist = d; best = t.gameObject; }
			}
			return best;
		}
	}
}

// Springs a panel to a local position, shifting its clip so the clipped area stays put.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		float f = 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime);
		Vector3 now = transform.localPosition;
		Vector3 next = (target - now).sqrMagnitude < 0.0001f || float.IsNaN(f) ? target : Vector3.Lerp(now, target, f);
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null) drag.MoveRelative(next - now);
		else transform.localPosition = next;
		if (next == target) enabled = false;
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}

// A button wired in a view: on click it sends functionName (with the button's object) to target, or to itself.
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// A button wired in a view: on click it switches target on or off.
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick() { if (target != null) target.SetActive(state); }
}
