/*
 * Shows a modal message with a title, a description and one button per option, through Popup.Open
 * with an open callback and a close callback. Clicking a button records its text and closes the
 * popup. The close callback destroys the buttons and passes the chosen text, or "ClosePopup" when
 * no button was clicked, to the caller. QueueMenu waits in a coroutine until a park is loaded, no
 * other tracked menu root is active and this popup has stayed closed for 0.2 seconds, and only
 * then opens it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MessagePopupMenu : MenuScript {

    public static MessagePopupMenu Ref;

    internal string selectedOption;
    internal UILabel title, desc;
    Transform optionTemplate;
    List<Transform> uiItems = new List<Transform>();

    protected override void Start(){
        base.Start();
        Ref = this;
        // Start depends on child objects named "TitleText", "Desc" and "Option Template"; the
        // template is hidden and cloned for each option.
        title = transform.FindRecursive("TitleText").label();
        desc = transform.FindRecursive("Desc").label();
        optionTemplate = transform.FindRecursive("Option Template");
        optionTemplate.SetActive( false);
    }

    public void QueueMenu (string Title, string Desc, bool hideButtons = false, Action<string> OnClosedCallback = null, params string[] options) {
        // The coroutine runs on GameUtil.surrogateMono rather than on this component.
        GameUtil.surrogateMono.StartCoroutine(QueueMenuCR(Title, Desc, hideButtons, OnClosedCallback, options));
    }

    public IEnumerator QueueMenuCR (string Title, string Desc, bool hideButtons = false, Action<string> OnClosedCallback = null, params string[] options) {
        float readyToOpenTimer = 0.2f;

        while(true){
            // Unity's destroyed-object check ends the wait if the popup is destroyed while queued.
            if (this == null){
                yield break;
            }
            if ( ParkSceneScript.m && ParkSceneScript.m.loadedPark && !MainControlScript.parkSceneController.MenuRootsToCheck.Any(GO => GO && GO != menuRoot && GO.activeInHierarchy)) {
                // Park menu's aren't open or in process
                if (isOpen) {
                    // The timer resets whenever the popup is open or blocked, so opening needs 0.2
                    // s of uninterrupted readiness, which is about 12 frames at 60 fps.
                    readyToOpenTimer = 0.2f;
                    yield return 0;
                } else {
                    if ( (readyToOpenTimer-=Time.deltaTime) < 0){
                        break;
                    } else {
                        yield return 0;
                    }
                }
            } else {
                readyToOpenTimer = 0.2f;
                yield return 0;
            }
        }
        OpenMenu(Title, Desc, hideButtons, OnClosedCallback, options);
    }

    public void OpenMenu (string Title, string Desc, bool hideButtons = false, Action<string> OnClosedCallback = null, params string[] options) {
        // With no options given, a single "OK" button is shown.
        if (options == null || options.Length == 0) {
            options = new string[]{"OK"};
        }
        Popup.Open("MessagePopupMenu",
            (Transform obj) => {
                // This calls MenuScript.OpenMenu, which activates menuRoot and fires
                // OnMenuOpenedCallback.
                base.OpenMenu();
                title.text = Title;
                desc.text = Desc;

				// Cleared on each open, so a close without a click is reported as "ClosePopup".
				selectedOption = string.Empty;

                //Create Option Buttons
                foreach (var opt in options) {
                    Transform newButton = optionTemplate.CopyNGUI();
                    newButton.SetActive(true);
                    uiItems.Add(newButton);
                    newButton.FindChild("Label").SetText(opt);
                    GpcBtn btn = newButton.GetComponent<GpcBtn>();
                    // The option text travels on btn.data back to OnClickedOptionButton.
                    btn.data = opt;
                    btn.OnClickCallback += OnClickedOptionButton;
                    if (hideButtons) {
                        // hideButtons shrinks the label and button to 1% scale instead of
                        // deactivating them.
                        newButton.FindChild("Label").transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                        btn.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                    }
                }
                //sort the buttons (do it manually in case the grid hasn't updated yet)
                optionTemplate.parent.GetComponent<UIGrid>().repositionNow = true;
            }, (Transform obj) => {
                // on close
                base.CloseButton();
                title.text = "Undefined";
                desc.text = "Undefined";
				// Buttons created by this open are destroyed and the list is cleared, so the next
				// open starts empty.
				foreach (var item in uiItems) {
					Destroy(item.gameObject);
				}
				uiItems.Clear();

				if(string.IsNullOrEmpty(selectedOption)){
					selectedOption = "ClosePopup";
				}

				if (OnClosedCallback != null) OnClosedCallback(selectedOption);
            }
        );
	}

    void OnClickedOptionButton(GpcBtn btn){
        selectedOption = btn.data as string;
        Popup.Close();
    }

    public override void CloseButton(){
        if(isOpen){
            // Closing goes through Popup.Close so that the close callback above runs the cleanup
            // and MenuScript.CloseButton.
            Popup.Close();
        }
    }

    protected override void OnGetEscapeKeyUp () {
        if (isOpen && closeOnGetEscapeKeyUp) {
            CloseButton();
        }
    }
}
