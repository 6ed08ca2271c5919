/*
 * Reloads the game and marks the level as the player's own scene.
 */
using UnityEngine;

public class VisitMenu : MonoBehaviour
{
	private void VisitOwnScene()
	{
		RG_AsyncMenu.Instance.ReloadGame();
		RG_AsyncMenu.Instance.LevelType = RG_AsyncMenu.eLevelType.OwnLevel;
		RG_AsyncMenu.Instance.IsOwnScene = true;
	}
}
