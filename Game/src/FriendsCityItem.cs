/*
 * Drives one friend entry in a friends list. SetupItem stores the friend, and Init then finds the
 * child labels and textures by name and reads the saved collect time and amount from Client keys
 * built from the friend id. SetupItem also starts a picture request whose callbacks hide the
 * loading label and supply the texture. Each frame, Update shows one of two looks: a countdown
 * with a VISIT button while the collect time is still ahead, or a COLLECT button with an
 * "amount/quota" label once that time has passed. Visiting fetches the friend's save by user name,
 * hands its JSON to Client and reloads the game as the friend's level.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class FriendsCityItem : MonoBehaviour {

	/// <summary>
	/// Shown on the player icon until a picture arrives, and again if the picture request fails.
	/// </summary>
	public Texture	DefaultImage;
	public FriendsCity 		ParentUI;

    /// <summary>
    /// Update rewrites this sprite and the UIImageButton on the same object to switch between the
    /// default look and the green collect look.
    /// </summary>
    public UISprite m_ButtonSprite;

	private UILabel 		m_NameLabel;
	private UILabel 		m_LevelLabel;
	private UILabel			m_LoadingLabel;
	private UILabel			m_CollectTimeLabel;
	private UILabel			m_CollectionTextLabel;
	private UILabel			m_ButtonLabel;

	private UITexture		m_PlayerIcon;
	private UITexture		m_ClockIcon;
	/// <summary>
	/// Set by OnPicLoadSuccess; Update copies it onto m_PlayerIcon whenever the icon shows anything
	/// else, so any other texture put on the icon is replaced on the next frame.
	/// </summary>
	private Texture2D		m_Texture;

	/// <summary>
	/// Update compares the clock icon against this texture to tell whether it currently shows the
	/// clock or the reward image.
	/// </summary>
	private Texture			m_ClockTexture;

	private RG_Friend		m_Friend;

	/// <summary>
	/// When the next collection becomes available. With no stored key it is default DateTime (year
	/// 1), which is always in the past, so the item starts in the COLLECT look.
	/// </summary>
	private DateTime		m_CollectTime;
	private int				m_CollectAmount;

	/// <summary>
	/// While true, the next frame with a past collect time applies the COLLECT look once and clears
	/// it; restoring the countdown look sets it again.
	/// </summary>
	private bool stateChaged = false;

	private String userName = string.Empty;
	private String CoinImagePath = "Icons/Items/icon-coins";
	private String GemImagePath = "Icons/Items/icon-keys";

	/// <summary>
	/// Must run after m_Friend is set, because the stored keys are built from m_Friend.id;
	/// SetupItem keeps that order. A missing named child makes the lookup return null and the next
	/// line throw.
	/// </summary>
	private void Init()
	{
        // Get required UI Objects
        Transform tr = transform.FindChild("Name");
        m_NameLabel = tr.gameObject.GetComponent<UILabel>();
        m_NameLabel.text = string.Empty;

        Transform levell = transform.FindChild("LevelText");
        m_LevelLabel = levell.gameObject.GetComponent<UILabel>();
        m_LevelLabel.text = string.Empty;

        Transform _loading = transform.FindChild("Loading");
        m_LoadingLabel = _loading.gameObject.GetComponent<UILabel>();
        m_LoadingLabel.text = "LOADING";

        Transform _cTime = transform.FindChild("CollectTime");
        m_CollectTimeLabel = _cTime.gameObject.GetComponent<UILabel>();
        m_CollectTimeLabel.text = "READY";

        Transform _CharacterIcon = transform.FindRecursive("CharacterIcon");
        m_PlayerIcon = _CharacterIcon.gameObject.GetComponent<UITexture>();
        m_PlayerIcon.mainTexture = DefaultImage;
		
        Transform _CollectImg = transform.FindChild("CollectImage");
        m_ClockIcon = _CollectImg.gameObject.GetComponent<UITexture>();

        m_ClockIcon.gameObject.SetActive(true);

        Transform _bText = transform.FindRecursive("FreeText");
        m_ButtonLabel = _bText.gameObject.GetComponent<UILabel>();

        Transform _cText = transform.FindChild("CollectTimeText");
        m_CollectionTextLabel = _cText.gameObject.GetComponent<UILabel>();

        m_CollectionTextLabel.gameObject.SetActive(true);
        m_ClockIcon.gameObject.SetActive(true);

        m_CollectTimeLabel.gameObject.SetActive(true);

        m_ButtonLabel.text = "VISIT";

        // Read before any reward image is swapped in, so it holds the texture that CollectImage
        // starts with.
        m_ClockTexture = m_ClockIcon.mainTexture;
        // Keys are "FriendManager_" + id + suffix; for id 42 this reads
        // FriendManager_42_CollectTime. The time is stored as a string, and DateTime.Parse throws
        // on text it cannot parse.
        if (Client.HasKey("FriendManager_" + m_Friend.id + "_CollectTime"))
        {
            m_CollectTime = DateTime.Parse(Client.GetString("FriendManager_" + m_Friend.id + "_CollectTime"));
        }
        else
        {
            m_CollectTime = new DateTime();

        }
        if (Client.HasKey("FriendManager_" + m_Friend.id + "_CollectAmount"))
        {
            m_CollectAmount = Client.GetInt("FriendManager_" + m_Friend.id + "_CollectAmount");
        }
        else
        {
            m_CollectAmount = 0;

        }

		// Clearing the texture stops Update from putting back a picture from an earlier call.
		// Raising stateChaged makes the COLLECT look rebuild on the next frame whose collect time
		// has passed.
		m_Texture = null;
        stateChaged = true;
	}

    /// <summary>
    /// The picture arrives later, through OnPicLoadSuccess or OnPicLoadFailed.
    /// </summary>
    public void SetupItem(RG_Friend inInfo)
    {
        m_Friend = inInfo;
        Init();
		
		// Only the first letter of the last name is shown, if there is one; for "Ann" and "Lee" this shows
		// "Ann L".
		m_NameLabel.text = inInfo.firstName + " " + (string.IsNullOrEmpty(inInfo.lastName) ? string.Empty : inInfo.lastName.Substring(0, 1));
		m_LevelLabel.text = string.Empty;
		m_PlayerIcon.mainTexture = DefaultImage;

		m_LoadingLabel.gameObject.SetActive(true);

        userName = inInfo.userName;

		// Name passed with the picture request: the user name, or first and last name joined by an
		// underscore when the user name is empty, e.g. "Ann_Lee".
		string URLname = string.IsNullOrEmpty(inInfo.userName) 
						? string.Concat(inInfo.firstName, "_", inInfo.lastName) 
						: inInfo.userName;

		RG_WWWRequest request = new RG_WWWRequest(inInfo.picUrl, URLname, new RG_WWWRequest.OnSuccess (OnPicLoadSuccess), new RG_WWWRequest.OnFailure (OnPicLoadFailed));
		request.Start ();
    }

	//! Update our Item.
	void Update()
	{
		if (null != m_Texture)
		{
			if ((null == m_PlayerIcon.mainTexture) || (m_PlayerIcon.mainTexture != m_Texture))
			{
				m_PlayerIcon.mainTexture = m_Texture;				
			}
		}

		// Countdown look: while the collect time is in the future, the label is rewritten every
		// frame with the remaining time as formatted by FriendCollectionManager.GetFormattedTime.
		if (m_CollectTime > InternetChecker.dateTimeNow)
		{
            TimeSpan _diffTime = m_CollectTime - InternetChecker.dateTimeNow;
            m_CollectTimeLabel.text = string.Empty + FriendCollectionManager.GetFormattedTime(_diffTime);
            m_CollectTimeLabel.transform.localPosition = new Vector3(187.8f, 92.4f, m_CollectTimeLabel.transform.localPosition.z);

			// The icon differs from the clock only after the COLLECT branch has swapped in the
			// reward image, so this block restores the VISIT look once per return to countdown. It
			// also raises stateChaged so that the next expiry rebuilds the COLLECT look.
			if (m_ClockIcon.mainTexture != m_ClockTexture)
			{
                m_CollectionTextLabel.gameObject.SetActive(true);
                stateChaged = true;
				m_ClockIcon.mainTexture = m_ClockTexture;
				m_ClockIcon.transform.localScale = new Vector3(35, 35, 1);
				m_ClockIcon.gameObject.SetActive(true);
				m_ButtonLabel.text = "VISIT";

                // Button back to Default state
                m_ButtonSprite.spriteName = "button-off-stretchy-32x32-tiles";
                UIImageButton buttonImage = m_ButtonSprite.gameObject.GetComponent<UIImageButton>();
                buttonImage.normalSprite = "button-off-stretchy-32x32-tiles";
                buttonImage.hoverSprite = "button-off-stretchy-32x32-tiles";
                buttonImage.pressedSprite = "button-on-stretchy-32x32-tiles";

                m_CollectTimeLabel.transform.localPosition = new Vector3(187.8f, 92.4f, m_CollectTimeLabel.transform.localPosition.z);
			}
			
		}
		else
		{
			if (m_ClockIcon.gameObject.activeSelf)
			{
				m_ClockIcon.gameObject.SetActive(false);
			}

            if (stateChaged)
            {
                m_CollectionTextLabel.gameObject.SetActive(false);
                stateChaged = false;
                // A reward type of zero or below uses the coin path, and anything above uses the
                // gem path. The icon stays hidden. Because its texture now differs from
                // m_ClockTexture, the countdown branch will later restore the clock.
                m_ClockIcon.SetIcon(Plugins.m.friends_city_reward_type <= 0 ? CoinImagePath : GemImagePath, true);
				m_ClockIcon.gameObject.SetActive(false);
                m_ClockIcon.transform.localScale = new Vector3(35, 35, 1);
                m_ButtonLabel.text = "COLLECT";

                // Button to New State
                m_ButtonSprite.spriteName = "button-off-stretchy-green-32x32-tiles";
                UIImageButton buttonImage = m_ButtonSprite.gameObject.GetComponent<UIImageButton>();
                buttonImage.normalSprite = "button-off-stretchy-green-32x32-tiles";
                buttonImage.hoverSprite = "button-off-stretchy-green-32x32-tiles";
                buttonImage.pressedSprite = "button-off-stretchy-grey-32x32-tiles";

                // The countdown branch moves the label back to (187.8, 92.4).
                m_CollectTimeLabel.transform.localPosition = new Vector3(260.0f, 103f, m_CollectTimeLabel.transform.localPosition.z);
            }
			// Rewritten every frame; an amount of 2 and a quantity of 5 show "2/5".
			m_CollectTimeLabel.text = m_CollectAmount + "/" + Plugins.m.friends_city_reward_quantity;
		}
	}

	//! Visit Pressed.
	private void VisitPressed()
	{
		// Stored statically so that the success handler can still read the id when the
		// asynchronous reply arrives.
		FriendsCity.Friends_FB_ID = m_Friend.id;

		// Each handler removes both subscriptions when it runs, so one reply ends them. Pressing
		// again before a reply arrives adds a second pair.
		RG_AsyncMultiplayer.OnGetUserSavedDataSuccessEvent += OnGetUserSavedDataSuccessEvent;
		RG_AsyncMultiplayer.OnGetUserSavedDataFailureEvent += OnGetUserSavedDataFailureEvent;

		// The user name is passed both as the user to fetch and as the tag that the success and
		// failure handlers compare.
		RG_AsyncMultiplayer.Instance.GetUserSavedData (userName, userName);
	}

	void OnGetUserSavedDataSuccessEvent (RG_User user, Dictionary<string, object> data, string tag)
	{
		// A reply for a different user shows nothing, but the handlers are still removed below.
		if (m_Friend != null && user.userName == m_Friend.userName)
		{
			// The tag must equal the user name, and data must hold a "save" entry. Anything else
			// is reported as a network failure.
			if (user != null && !String.IsNullOrEmpty(tag) && tag == user.userName
					&& data != null && data.Count > 0 && data.ContainsKey("save"))
			{
				string json = (string) data["save"];
				if (!string.IsNullOrEmpty(json))
				{
				
					// Sends a semicolon-separated event with the friend id, the player's XP and
					// the player's level before the reload.
					Plugins.m.sendRGA("Maps", "Friends;" + FriendsCity.Friends_FB_ID + ";;;;;;0;"+ MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel +";");
					
					// The shared friend state and the menu flags below are set before ReloadGame
					// is called. The friend's name and picture are stored just after it.
					Plugins.currentFriendManager = FriendCollectionManager.GetFriendManager(FriendsCity.Friends_FB_ID);

					Client.friendLevelData = json;
					
					FriendsCity.ReturningFromFriendScene = true;
					
					RG_AsyncMenu.Instance.LevelType = RG_AsyncMenu.eLevelType.FriendLevel;
					RG_AsyncMenu.Instance.IsOwnScene = false;
				
					RG_AsyncMenu.Instance.ReloadGame();
					
					FriendsCity.CurrentFriendName = m_Friend.firstName;
					FriendsCity.FriendTexture = m_PlayerIcon.mainTexture;
				}
				else
				{
					RG_AsyncMenu.Instance.ConfigurePopup("No Saved Data Found.","ATTENTION!");
				}
			}
			else
			{
				RG_AsyncMenu.Instance.ConfigurePopup("The network could not be reached. Check your internet connection and try again later.","ATTENTION!");
			}
		}

		RG_AsyncMultiplayer.OnGetUserSavedDataSuccessEvent -= OnGetUserSavedDataSuccessEvent;
		RG_AsyncMultiplayer.OnGetUserSavedDataFailureEvent -= OnGetUserSavedDataFailureEvent;
	}

	/// <summary>
	/// Unsubscribes first, then shows the network popup only when the tag names this item's friend.
	/// </summary>
	void OnGetUserSavedDataFailureEvent (int errorCode, string errorMsg, string tag)
	{
		RG_AsyncMultiplayer.OnGetUserSavedDataSuccessEvent -= OnGetUserSavedDataSuccessEvent;
		RG_AsyncMultiplayer.OnGetUserSavedDataFailureEvent -= OnGetUserSavedDataFailureEvent;

		if (m_Friend != null && !String.IsNullOrEmpty(tag) && tag == m_Friend.userName)
		{
			RG_AsyncMenu.Instance.ConfigurePopup("The network could not be reached. Check your internet connection and try again later.","ATTENTION!");
		}
	}

	/// <summary>
	/// Only a Texture2D result is used; any other result just hides the loading label and leaves
	/// the default image. The texture is set on the icon's material and kept in m_Texture for
	/// Update to assign.
	/// </summary>
	void OnPicLoadSuccess(object obj)
	{
		m_LoadingLabel.gameObject.SetActive(false);
		if (null != obj && obj.GetType() == typeof(Texture2D))
		{
			Texture2D texture = (Texture2D) obj;
			m_PlayerIcon.material.mainTexture = texture;
			m_Texture = texture;
		}
	}

	void OnPicLoadFailed(string error)
	{
		m_LoadingLabel.gameObject.SetActive(false);
		m_PlayerIcon.mainTexture = DefaultImage;
	}

	/// <summary>
	/// Removes both profile handlers and shows the network popup.
	/// </summary>
	void OnGetProfileFailure(int errorCode, string errorMsg, string tag)
	{
		RG_AsyncMultiplayer.OnGetProfileSuccessEvent -= OnGetProfileSuccess;
		RG_AsyncMultiplayer.OnGetProfileFailureEvent -= OnGetProfileFailure;
		RG_AsyncMenu.Instance.ConfigurePopup("The network could not be reached. Check your internet connection and try again later.","ATTENTION!");
	}

	/// <summary>
	/// Reads the "save" attribute and, if it is present, sets the same shared state as the
	/// saved-data path and reloads. An empty save does nothing, and a missing user or missing game
	/// data shows the network popup. The handlers are removed in every case.
	/// </summary>
	void OnGetProfileSuccess(RG_User user, string tag)
	{
		if (null != user && null != user.gameData)
		{
            string json = user.gameData.GetAttribute("save");
			if (!String.IsNullOrEmpty(json))
			{
				Client.friendLevelData = json;
				FriendsCity.ReturningFromFriendScene = true;
				FriendsCity.FriendTexture = m_PlayerIcon.mainTexture;
				RG_AsyncMenu.Instance.LevelType = RG_AsyncMenu.eLevelType.FriendLevel;
	     		FriendsCity.CurrentFriendName = user.firstName;
				RG_AsyncMenu.Instance.IsOwnScene = false;
				RG_AsyncMenu.Instance.ReloadGame();
			}
		}
		else
		{
			RG_AsyncMenu.Instance.ConfigurePopup("The network could not be reached. Check your internet connection and try again later.","ATTENTION!");
		}
		
		RG_AsyncMultiplayer.OnGetProfileSuccessEvent -= OnGetProfileSuccess;
		RG_AsyncMultiplayer.OnGetProfileFailureEvent -= OnGetProfileFailure;
	}

}
