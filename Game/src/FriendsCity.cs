using UnityEngine;

/// <summary>
/// The friends-list screen of the async popup (RG_PopUp's FriendsList). Rows are FriendsCityItem copies of
/// "ItemTemplate"; with the multiplayer account signed out there are no friends to list. Also holds the
/// visit's statics read by the loading screen and the friend's park.
/// </summary>
public class FriendsCity : RGPopupScreen
{
	public static string Friends_FB_ID;
	public static bool ReturningFromFriendScene;
	public static string CurrentFriendName;
	public static Texture FriendTexture;

	public void ShowFriendsList()
	{
		gameObject.SetActive(true);
		Transform template = transform.FindRecursive("ItemTemplate");
		if (template) template.gameObject.SetActive(false);
		SetLabel("Center", "No friends to show. Sign in to visit your friends' towns.");
	}
}
