using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base for menus: menuRoot's active state is the open state, and every menu registers for
/// escape-key handling.
/// </summary>
public class MenuScript : MonoBehaviour {
    public GameObject menuRoot;
    internal static List<MenuScript> allMenus = new List<MenuScript>();
    public bool closeOnGetEscapeKeyUpDefault = true;
    internal bool closeOnGetEscapeKeyUp = true;

    public bool hidden = false;

    internal bool doNotActivateMenuRootOnOpen = false;

    internal float lastCloseTime = 0f;

    internal float lastOpenTime = 0f;

    public static Action<MenuScript> OnMenuOpenedCallback;
    public static Action<MenuScript> OnMenuClosedCallback;

    /// <summary>
    /// Waits for the menu open callback. Menu can be null to 'wait for something to open' or it can be a specific menu, you can also specify a predicate.
    /// Example: new GPC_WaitForSeconds(1, () => StartCoroutine(MenuScript.WaitForMenuOpenCallback(CustomizeMenu.Ref, () => CustomizeMenu.Ref.PresetEditorCache)));
    /// </summary>
    /// <returns>The for menu open callback.</returns>
    /// <param name="menu">Menu to wait for, null if any menu will do.</param>
    /// <param name="predicate">Predicate that gets called when the menu that we are looking for opens, should return true if the menu meets additional criteria to wait for.</param>
    public static IEnumerator WaitForMenuOpenCallback(MenuScript menu = null, Func<MenuScript, bool> predicate = null){

        bool menuIsNull = menu == null;

        bool gotCallback = false;
        Action<MenuScript> OnCallback = delegate(MenuScript aMenu) {
            // With a null menu, any menu counts; otherwise only that instance does, then the
            // predicate filters it.
            if ( menu == null && menuIsNull || aMenu == menu){
                if ( predicate == null || predicate(aMenu)){
                    gotCallback = true;
                }
            }
        };
        MenuScript.OnMenuOpenedCallback += OnCallback;

        // If the awaited menu is destroyed, the wait ends without a callback instead of spinning
        // forever.
        if (!menuIsNull) {
            while (menu != null && !gotCallback) yield return 0;
        } else {
            while (!gotCallback) yield return 0;
        }

        MenuScript.OnMenuOpenedCallback -= OnCallback;
        yield break;
    }

    /// <summary>
    /// Waits for the menu close callback. Menu can be null to 'wait for something to close' or it can be a specific menu, you can also specify a predicate.
    /// </summary>
    /// <returns>The for menu close callback.</returns>
    /// <param name="menu">Menu to wait for, null if any menu will do.</param>
    /// <param name="predicate">Predicate that gets called when the menu that we are looking for closes, should return true if the menu meets additional criteria to wait for.</param>
    public static IEnumerator WaitForMenuCloseCallback(MenuScript menu = null, Func<MenuScript, bool> predicate = null){

        bool menuIsNull = menu == null;

        bool gotCallback = false;
        Action<MenuScript> OnCallback = delegate(MenuScript aMenu) {
            if ( menu == null && menuIsNull || aMenu == menu){
                if ( predicate == null || predicate(aMenu)){
                    gotCallback = true;
                }
            }
        };
        MenuScript.OnMenuClosedCallback += OnCallback;

        if (!menuIsNull) {
            while (menu != null && !gotCallback) yield return 0;
        } else {
            while (!gotCallback) yield return 0;
        }

        MenuScript.OnMenuClosedCallback -= OnCallback;
        yield break;
    }

    public bool isOpen {
        get
        {
            return menuRoot ? menuRoot.activeSelf : false;
        }
    }


    /// <summary>
    /// Falls back to a child named "MenuRoot", then to any child whose name contains it; if none
    /// exists, root is null and this throws.
    /// </summary>
    protected virtual void Start(){
        if (menuRoot == null) {
            var root = transform.FindChild("MenuRoot");
            if (!root) {
                foreach (Transform child in transform) {
                    if (child.name.Contains("MenuRoot")) {
                        root = child;
                        break;
                    }
                }
            }
            menuRoot = root.gameObject;
        }
        menuRoot.SetActive(false);
        // Destroyed menus are pruned here, so the list only shrinks when another menu starts.
        allMenus.RemoveAll(entry => entry == null);
        allMenus.Add(this);
        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
        GameInputClass.OnGetEscapeKeyUp += OnGetEscapeKeyUp;
    }

    /// <summary>
    /// Escape handling returns to the default on every open, undoing temporary overrides such as
    /// the no-internet popup's.
    /// </summary>
    public virtual void OpenMenu(){
        closeOnGetEscapeKeyUp = closeOnGetEscapeKeyUpDefault;
        lastOpenTime = Time.realtimeSinceStartup;
        if(!doNotActivateMenuRootOnOpen)
            menuRoot.SetActive(true);
        if (OnMenuOpenedCallback != null) OnMenuOpenedCallback(this);
    }

    void OnDestroy(){
        GameInputClass.OnGetEscapeKeyUp -= OnGetEscapeKeyUp;
    }

    public virtual void CloseButton(){
        lastCloseTime = Time.realtimeSinceStartup;
        menuRoot.SetActive(false);
        if (OnMenuClosedCallback != null) OnMenuClosedCallback(this);
    }

    protected virtual void OnGetEscapeKeyUp () {
        if((isOpen && closeOnGetEscapeKeyUp)) {
            CloseButton();
        }
    }

    /// <summary>
    /// hidden marks that only HideMenu closed it, so UnHideMenu never reopens a menu the user
    /// closed.
    /// </summary>
    public void HideMenu(){
        if( menuRoot.activeSelf){
            hidden = true;
            menuRoot.SetActive(false);
        }
    }
    public void UnHideMenu(){
        if( hidden){
            hidden = false;
            menuRoot.SetActive(true);
        }
    }

}
