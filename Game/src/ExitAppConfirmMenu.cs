/*
 * Opens an exit confirmation on an escape key press when the park is in its normal state and no
 * popup or menu is open. Quits the application if the player answers "Yes". The question is shown
 * through MessagePopupMenu.
 */
using RGPlugins;
using System.Linq;
using UnityEngine;


public class ExitAppConfirmMenu : MenuScript {

	// Use this for initialization
	protected override void Start() {
		base.Start();
  }
  
  public override void CloseButton() {
    base.CloseButton();
  }


  public override void OpenMenu() {
    base.OpenMenu();

    // The popup's escape closing is off for 0.1 s and then set back to true.
    MessagePopupMenu.Ref.closeOnGetEscapeKeyUpDefault = false;
    MessagePopupMenu.Ref.closeOnGetEscapeKeyUp = false;
    this.InvokeGPC(0.1f, () => {
      MessagePopupMenu.Ref.closeOnGetEscapeKeyUpDefault = true;
      MessagePopupMenu.Ref.closeOnGetEscapeKeyUp = MessagePopupMenu.Ref.closeOnGetEscapeKeyUpDefault;
    });
    MessagePopupMenu.Ref.OpenMenu("Confirmation", "Do you wish to exit the game?", false,
      (option) => { 
        if (option == "Yes" ) {
          ConfirmExitAppButton();
        }
        // This menu closes whatever option is chosen.
        CloseButton();
      }, "Yes", "No");
  }

  protected override void OnGetEscapeKeyUp() {
    if (isOpen) {
      if (closeOnGetEscapeKeyUp) {
        CloseButton();
      }
    }
    else if (ParkSceneScript.m.parkState == ParkSceneScript.ParkSceneStates.Normal
      && !Popup.IsOpen
      && !ParkSceneScript.m.MenuRootsToCheck.Any(menu => menu && menu.activeInHierarchy)
      && MenuScript.allMenus.TrueForAll(menu => menu != null && (Time.realtimeSinceStartup - menu.lastCloseTime > 0.1f))) 
    {
        OpenMenu();
    }
      
  }
  
  void ConfirmExitAppButton() {
    Application.Quit();
  }
}
