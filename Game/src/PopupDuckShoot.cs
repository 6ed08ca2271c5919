using UnityEngine;

// A popup of the duck-shoot HUD; menus hear of its closing through MenuController.OnPopupClosed.
public class PopupDuckShoot : MonoBehaviour
{
}
