using UnityEngine;
using System.Collections.Generic;

// Base of the hunt module's tk2d menus (HuntController, ChestMiniGameScript, popups). One menu at a
// time is current: it owns the touch camera and the back key; SetMenu opens one over another and
// GoBackOneMenu returns to the one before.
public class MenuController : MonoBehaviour
{
	class Entry { public MenuController menu; public bool cameraWasOn, scriptWasOn; }

	public static MenuController _currentMenu;
	static readonly List<Entry> history = new List<Entry>();
	static GameObject _animalIcons;

	// The menu's own camera (on this object or below), found before AWAKE runs.
	[HideInInspector]
	public Camera _camera;

	// The tk2d sprite collection holding the animal icons, spawned on first use.
	public static GameObject animalIcons
	{
		get
		{
			if (_animalIcons == null)
				_animalIcons = SpawnSpriteCollectionPrefab("AnimalIcons");
			return _animalIcons;
		}
	}

	void Awake()
	{
		_camera = GetComponent<Camera>();
		if (_camera == null)
			_camera = GetComponentInChildren<Camera>(true);
		AWAKE();
	}

	protected virtual void AWAKE()
	{
	}

	void LateUpdate()
	{
		if (this != _currentMenu || !INPUT.acceptBackButton || !Input.GetKeyUp(KeyCode.Escape))
			return;
		if (LEVEL.m != null && LEVEL.m.LoadingScreen_Camera != null && LEVEL.m.LoadingScreen_Camera.enabled)
			return;
		BackButtonPressed();
	}

	// Makes menu the first one (earlier history is dropped), optionally turning its camera on.
	public static void SetStartingMenu(MenuController menu, bool enableCamera)
	{
		history.Clear();
		_currentMenu = null;
		SetMenu(menu, false, false);
		if (enableCamera && menu._camera != null)
			menu._camera.enabled = true;
	}

	// Opens menu over the current one, which can be hidden (camera off) and/or paused (script off)
	// until GoBackOneMenu returns to it. The new menu gets the touches.
	public static void SetMenu(MenuController menu, bool hidePrevious, bool pausePrevious)
	{
		if (menu == null || menu == _currentMenu)
			return;
		MenuController prev = _currentMenu;
		if (prev != null)
		{
			history.Add(new Entry { menu = prev, cameraWasOn = prev._camera != null && prev._camera.enabled, scriptWasOn = prev.enabled });
			if (hidePrevious && prev._camera != null) prev._camera.enabled = false;
			if (pausePrevious) prev.enabled = false;
		}
		_currentMenu = menu;
		if (menu._camera != null)
			INPUT.touchCamera = menu._camera;
	}

	// Closes the current menu and gives the touches back to the one it was opened over.
	public static void GoBackOneMenu()
	{
		while (history.Count > 0)
		{
			Entry e = history[history.Count - 1];
			history.RemoveAt(history.Count - 1);
			if (e.menu == null)
				continue;
			if (e.menu._camera != null)
			{
				e.menu._camera.enabled = e.cameraWasOn;
				INPUT.touchCamera = e.menu._camera;
			}
			e.menu.enabled = e.scriptWasOn;
			_currentMenu = e.menu;
			return;
		}
		Debug.LogWarning("MenuController.GoBackOneMenu: no menu to go back to");
	}

	// LEVEL calls this before a level change: every menu hears of it, then the history is dropped.
	public static void Static_OnLevelExit(Level nextLevel)
	{
		foreach (MenuController mc in FindObjectsOfType<MenuController>())
			mc.OnLevelExit(nextLevel);
		history.Clear();
		_currentMenu = null;
	}

	// The loading screen is gone and the player takes over: this menu gets fresh touches and the
	// back key.
	protected void OnGotControl()
	{
		if (_camera != null)
			INPUT.touchCamera = _camera;
		INPUT.acceptBackButton = true;
		if (INPUT.m != null)
			INPUT.m.ClearInput();
	}

	// Finds the first ReportButton below this menu whose Button_Name or object name matches.
	public ReportButton GetButton(string buttonName)
	{
		foreach (ReportButton b in GetComponentsInChildren<ReportButton>(true))
			if (b.Button_Name == buttonName || b.name == buttonName)
				return b;
		Debug.LogWarning(name + ": no button " + buttonName);
		return null;
	}

	public tk2dSprite GetSprite(string spriteObjectName)
	{
		foreach (tk2dSprite s in GetComponentsInChildren<tk2dSprite>(true))
			if (s.name == spriteObjectName)
				return s;
		Debug.LogWarning(name + ": no sprite " + spriteObjectName);
		return null;
	}

	// Instantiates the sprite collection prefab of that name (Resources); without one, an empty
	// collection with one template sprite stands in so icons can still be made.
	public static GameObject SpawnSpriteCollectionPrefab(string collectionName)
	{
		GameObject prefab = Resources.Load(collectionName) as GameObject;
		if (prefab != null)
			return (GameObject)Instantiate(prefab);
		Debug.LogWarning("sprite collection prefab not found: " + collectionName);
		GameObject go = new GameObject(collectionName);
		tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
		GameObject template = new GameObject("Template");
		template.transform.parent = go.transform;
		template.AddComponent<tk2dSprite>().Collection = data;
		return go;
	}

	// The collection below spriteCollection that holds iconName (the first one if none does).
	public static tk2dSpriteCollectionData GetIcon(string iconName, GameObject spriteCollection)
	{
		tk2dSpriteCollectionData[] all = spriteCollection.GetComponentsInChildren<tk2dSpriteCollectionData>(true);
		foreach (tk2dSpriteCollectionData c in all)
			if (c.GetSpriteIdByName(iconName) >= 0)
				return c;
		return all.Length > 0 ? all[0] : null;
	}

	public static tk2dSprite CreateIcon(tk2dSpriteCollectionData collection, string spriteName, Vector3 pos, Quaternion rot, Transform parent)
	{
		GameObject go = new GameObject(spriteName);
		go.transform.parent = parent;
		go.transform.position = pos;
		go.transform.rotation = rot;
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.Collection = collection;
		sprite.SetSprite(spriteName);
		return sprite;
	}

	public virtual void AllBundlesLoaded()
	{
	}

	// Handles the buttons every menu shares; returns false when the name is not one of them.
	public virtual bool Button_Pressed(string button_name)
	{
		switch (button_name)
		{
			case "Back":
			case "Button_Back":
				BackButtonPressed();
				return true;
		}
		return false;
	}

	// Derived menus close themselves (GoBackOneMenu); the base only gives the feedback sound.
	public virtual void BackButtonPressed()
	{
		if (AUDIO.m != null && AUDIO.m.sfx_back != null)
			AUDIO.m.playMenuSound(AUDIO.m.sfx_back, 1f);
	}

	public virtual void OnItemPurchased(StoreItem item)
	{
	}

	public virtual void OnPopupClosed(PopupDuckShoot pop)
	{
	}

	public virtual void OnLevelExit(Level nextLevel)
	{
	}

	public virtual void OnHardCurrencyRefilled()
	{
	}

	public virtual void OnSoftCurrencyRefilled()
	{
	}
}
