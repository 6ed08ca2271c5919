using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stack of named popups. Open(name) shows the view of that name: a child of the Popup object,
/// else a scene object of that name, else the view "Popups/name" from Resources, placed under the
/// Popup object. The view is activated and onOpen gets its transform; Close hides the top popup,
/// calls its onClose (which reads Answer, the choice made) and shows the one below again.
/// While any CanOpenPopupCallback handler says no, an Open waits.
/// </summary>
public class Popup : MonoBehaviour
{
	static Popup _ref;
	public static Popup Ref
	{
		get {
			if (_ref == null) _ref = new GameObject("Popup").AddComponent<Popup>();
			return _ref;
		}
	}

	public static string Answer = string.Empty;
	public static Func<string, bool> CanOpenPopupCallback;

	class Entry
	{
		public string name;
		public Transform view;
		public Action<Transform> onOpen, onClose;
	}

	readonly List<Entry> stack = new List<Entry>();
	readonly List<Entry> waiting = new List<Entry>();

	public Transform ActivePopup
	{
		get { return stack.Count > 0 ? stack[stack.Count - 1].view : null; }
	}

	public static bool IsOpen
	{
		get { return _ref != null && _ref.stack.Count > 0; }
	}

	void Awake()
	{
		// A Popup kept over a scene load (MiniGameManager.StartMiniGame) hands its views to the scene's new one, as the menus
		// keep their first copy (later copies destroy themselves).
		if (_ref != null && _ref != this)
		{
			while (_ref.transform.childCount > 0) _ref.transform.GetChild(0).parent = transform;
			Destroy(_ref.gameObject);
		}
		_ref = this;
	}

	void Update()
	{
		while (waiting.Count > 0 && CanOpen(waiting[0].name))
		{
			Entry e = waiting[0];
			waiting.RemoveAt(0);
			Show(e);
		}
	}

	static bool CanOpen(string name)
	{
		if (CanOpenPopupCallback == null) return true;
		foreach (Func<string, bool> f in CanOpenPopupCallback.GetInvocationList())
			if (!f(name)) return false;
		return true;
	}

	public static void Open(string name, Action<Transform> onOpen, Action<Transform> onClose)
	{
		Entry e = new Entry() { name = name, onOpen = onOpen, onClose = onClose };
		if (CanOpen(name)) Ref.Show(e);
		else Ref.waiting.Add(e);
	}

	void Show(Entry e)
	{
		e.view = FindView(e.name);
		if (e.view == null)
		{
			Debug.LogError("[Popup.Open] no view named " + e.name);
			return;
		}
		Answer = string.Empty;
		stack.Add(e);
		e.view.gameObject.SetActive(true);
		if (e.onOpen != null) e.onOpen(e.view);
	}

	Transform FindView(string name)
	{
		Transform view = transform.FindRecursive(name);
		if (view != null) return view;
		GameObject go = GameObject.Find(name);
		if (go != null) return go.transform;
		GameObject prefab = Resources.Load("Popups/" + name) as GameObject;
		if (prefab == null) return null;
		go = (GameObject)Instantiate(prefab);
		go.name = name;
		go.transform.parent = transform;
		return go.transform;
	}

	// Closes the top popup.
	public static void Close()
	{
		if (!IsOpen) return;
		Popup p = _ref;
		Entry e = p.stack[p.stack.Count - 1];
		p.stack.RemoveAt(p.stack.Count - 1);
		if (e.view != null && e.view.gameObject != p.gameObject) e.view.gameObject.SetActive(false);
		if (e.onClose != null) e.onClose(e.view);
		if (p.stack.Count > 0 && p.ActivePopup != null) p.ActivePopup.gameObject.SetActive(true);
	}

	// Closes every open popup as if its button buttonName had been pressed.
	public static void CloseAll(string buttonName)
	{
		if (_ref != null) _ref.waiting.Clear();
		while (IsOpen)
		{
			Answer = buttonName;
			Close();
		}
	}
}
