/*
 * Runs one popup layer that holds the account, profile, map and friends screens. Start registers
 * the instance in Ref, hides it, and takes each screen's script from m_screens by fixed index.
 * Each button-callback method resets its screen's script and calls ShowScreen, which records the
 * previous and current menu state, fills the texts and picks an OBJSTATE; the method then sets the
 * button actions. SetCurrntObj shows m_screens[(int)state] and hides the screen shown before it. A
 * please-wait overlay is requested through bIsPleaseWait and applied after a delay by Update.
 * Close resets everything and returns input to MainControlScript.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RG_PopUp : MonoBehaviour
{
    /// <summary>
    /// Set in Start; other code reaches the popup through it.
    /// </summary>
    public static RG_PopUp Ref;
    // --------------- Public Variables --------------- //
    #region Public Variables


    // --------------- Object Variables --------------- //
    #region Object Variables
    [SerializeField]
    private GameObject m_colliderObj;
    [SerializeField]
    private GameObject m_commanBg;
    [SerializeField]
    public GameObject m_pleaseWait;
    [SerializeField]
    private List<StateClass> m_screens;

    private GameObject m_currentObj;
    /// <summary>
    /// NGUI colour prefix; the texts that use it close the coloured span with "[-]".
    /// </summary>
    public static string TextColour = "[fbbc49]";
    #endregion Object Variables


    // --------------- Script Variables --------------- //
    #region Script Variables
    public SinglePopup m_fbSinglePopup;
    public CreateAccount m_fbCreateAccount;
    public Welcome m_fbWelCome;
    public AccountInfo m_accountInfo;
    public EnterName m_EnterName;
    public SelectMap m_SelectMap;
    public FriendsCity m_FriendsList;
    #endregion Script Variables

    #endregion Public Variables



    // --------------- Private Variables --------------- //
    #region Private Variables

    [HideInInspector]
    public bool bIsActivated;
    [HideInInspector]
    public bool bIsSaveDataCall;
    [HideInInspector]
    public bool bIsPleaseWait;
    [HideInInspector]
    public bool bIsAutoSaveDataCall = false;

    /// <summary>
    /// Menu state chosen by the last ShowScreen. OnClose checks it, and AddCallBacks reopens its
    /// screen.
    /// </summary>
    private RG_AsyncMenu.eMenuScreens m_fbState;
    private RG_AsyncMenu.eMenuScreens m_preState;
    private string m_buttonFirstText;
    private string m_buttonSecondText;
    private string m_header;
    private string m_message;
    /// <summary>
    /// m_timer counts the time a please-wait change has been pending; m_pWait holds the state last
    /// applied.
    /// </summary>
    private float m_timer = 0;
    private bool m_pWait = false;

    /// <summary>
    /// SetCurrntObj returns before assigning when given NONE, so once a screen has been shown this
    /// keeps its last value, even after Close.
    /// </summary>
    internal OBJSTATE m_objState = OBJSTATE.NONE;
    #endregion Private Variables

    public RG_AsyncMenu.eMenuScreens CurrentState
    {
        get { return m_fbState; }
    }
    public RG_AsyncMenu.eMenuScreens PrevState
    {
        get { return m_preState; }
    }
    public OBJSTATE ObjState
    {
        get { return m_objState; }
    }
    /// <summary>
    /// While activated, the setter shows or hides the overlay and always shows the collider. The
    /// background is hidden when the overlay is shown or no screen is set, and input is returned
    /// only when hiding with no screen set. While not activated, the overlay is left alone, the
    /// collider and background are hidden, and input is returned.
    /// </summary>
    public bool PleaseWait
    {
        set
        {
            bIsPleaseWait = value;
            if (bIsActivated)
            {
                m_pleaseWait.SetActive(value);
                m_colliderObj.SetActive(true);
                if (m_objState == OBJSTATE.NONE || value)
                {
                    m_commanBg.SetActive(false);
                }
                if (!value && m_objState == OBJSTATE.NONE)
                {
                    m_colliderObj.SetActive(true);
                    if (MainControlScript.Instance != null)
                    {
                        MainControlScript.Instance.setInput(true);
                    }
                }
            }
            else
            {
                m_colliderObj.SetActive(false);
                m_commanBg.SetActive(false);

                if (MainControlScript.Instance != null)
                {
                    MainControlScript.Instance.setInput(true);
                }
            }
        }
    }


    /// <summary>
    /// Launch the start.
    /// </summary>
    void Start()
    {
        Ref = this;
        gameObject.SetActive(false);
        Reset();
        m_fbSinglePopup = m_screens[3].m_obj.GetComponent<SinglePopup>();
        m_fbCreateAccount = m_screens[0].m_obj.GetComponent<CreateAccount>();
        m_fbWelCome = m_screens[2].m_obj.GetComponent<Welcome>();
        m_accountInfo = m_screens[1].m_obj.GetComponent<AccountInfo>();
        m_EnterName = m_screens[4].m_obj.GetComponent<EnterName>();
        m_SelectMap = m_screens[5].m_obj.GetComponent<SelectMap>();
        m_FriendsList = m_screens[6].m_obj.GetComponent<FriendsCity>();
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    void Update()
    {
        // PleaseWait
        if (m_pWait != bIsPleaseWait)
        {
            m_timer += Time.deltaTime;
            if (m_timer > 0.5f)
            {
                PleaseWait = bIsPleaseWait;
                m_pWait = bIsPleaseWait;
                m_timer = 0;
            }
        }
        else
        {
            m_timer = 0;
        }
        // A visible overlay forces m_pWait true, so a false request starts the countdown to hide
        // it.
        if (m_pleaseWait.activeSelf)
        {
            m_pWait = true;
        }
    }

    #region API

    /// <summary>
    /// Resets and shows the popup, then opens the requested screen. With the default None,
    /// ShowScreen only records the state.
    /// </summary>
    public void Activate(RG_AsyncMenu.eMenuScreens menuState = RG_AsyncMenu.eMenuScreens.None)
    {
        bIsActivated = true;
        Reset();
        gameObject.SetActive(true);
        ShowScreen(menuState);
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    void Reset()
    {
        m_commanBg.SetActive(false);
        m_currentObj = null;
        for (int index = 0; index < m_screens.Count; index++)
        {
            m_screens[index].m_obj.SetActive(false);
        }
    }

    #endregion API

    #region Button Callbacks

    void OnCross()
    {
        OnClose();
    }

    /// <summary>
    /// From a single popup, MultipleProfilesScreen closes everything, while any other state reopens
    /// the m_fbState screen through RePaint, so dismissing a message returns to the screen beneath
    /// it. From any other screen the popup just closes.
    /// </summary>
    public void OnClose(object obj = null)
    {
        if (m_objState == OBJSTATE.SinglePopup)
        {
            switch (m_fbState)
            {
                case RG_AsyncMenu.eMenuScreens.MultipleProfilesScreen:
                    Close();
                    break;
                default:
                    RePaint();
                    break;
            }
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// Input is returned before the destroyed-object check, so it is restored even when this
    /// component is gone. Unity's overloaded == makes this == null true for a destroyed object.
    /// </summary>
    public void Close(System.Object obj = null)
    {
        if (MainControlScript.Instance != null)
        {
            MainControlScript.Instance.setInput(true);
        }

        if (this == null || gameObject == null)
            return;

        Reset();
        m_colliderObj.SetActive(false);
        gameObject.SetActive(false);
        // Also tells RG_AsyncMenu that no menu screen is showing.
        RG_AsyncMenu.Instance.ShowScreen(RG_AsyncMenu.eMenuScreens.None);
        bIsActivated = false;
    }

    /// <summary>
    /// Turning the background on shows both it and the collider when either is hidden; turning it
    /// off hides only the background.
    /// </summary>
    public void BgEnable(bool _flag)
    {
        if (!_flag)
        {
            m_commanBg.SetActive(false);
        }
        else if (!m_colliderObj.activeSelf || !m_commanBg.activeSelf)
        {
            m_commanBg.SetActive(true);
            m_colliderObj.SetActive(true);
        }
    }

    /// <summary>
    /// Shows a message over the current screen without changing m_fbState. A null callback makes
    /// the button call OnClose, which uses m_fbState to choose between closing and reopening.
    /// </summary>
    public void ShowPopUp(string header, string message, string button, Action<System.Object> callBack, string tag = null)
    {
        if (!bIsActivated)
        {
            Activate();
        }
        m_fbSinglePopup.Reset();
        gameObject.SetActive(true);
        m_fbSinglePopup.PopUpAction = callBack == null ? OnClose : callBack;
        m_fbSinglePopup.ShowPopup(header, message, button, tag);
        SetCurrntObj(OBJSTATE.SinglePopup);
    }

    /// <summary>
    /// NONE hides the background and, unless the overlay is up, the collider. Any other state
    /// clears please-wait, blocks game input, and swaps the shown screen for m_screens[(int)state].
    /// </summary>
    void SetCurrntObj(OBJSTATE _state)
    {
        if (_state == OBJSTATE.NONE)
        {
            m_commanBg.SetActive(false);
            if (!m_pleaseWait.activeSelf)
            {
                m_colliderObj.SetActive(false);
            }
            return;
        }
        // Applies at once, without Update's half-second delay.
        PleaseWait = false;
        if (MainControlScript.Instance != null)
        {
            MainControlScript.Instance.setInput(false);
        }
        m_colliderObj.SetActive(true);
        m_objState = _state;
        GameObject _currentOBJ = m_screens[(int)m_objState].m_obj;
        if (m_currentObj != null)
        {
            m_currentObj.SetActive(false);
        }
        _currentOBJ.SetActive(true);
        m_currentObj = _currentOBJ;
    }

    /// <summary>
    /// Records the previous state before overwriting it, then fills the texts for the chosen
    /// screen. None and any state without a case only record the state.
    /// </summary>
    void ShowScreen(RG_AsyncMenu.eMenuScreens newState)
    {
        if (!bIsActivated)
        {
            Activate();
        }
        if (MainControlScript.Instance != null)
        {
            MainControlScript.Instance.setInput(false);
        }
        m_preState = m_fbState;
        m_fbState = newState;

        Debug.LogError("ShowScreen : PrevState := " + PrevState.ToString() + " CurrentState := " + CurrentState.ToString());

        switch (newState)
        {
            case RG_AsyncMenu.eMenuScreens.LoginScreen:
                
                OnCreateAccount();
                m_commanBg.SetActive(true);
                SetCurrntObj(OBJSTATE.CreateAcc);
                break;
            case RG_AsyncMenu.eMenuScreens.AccountInfoScreen:
                onAccountScreen();
                m_commanBg.SetActive(true);
                SetCurrntObj(OBJSTATE.AccountInfo);
                break;
            case RG_AsyncMenu.eMenuScreens.CreateUserNameScreen:
                m_EnterName.SetHeaderText(string.Empty);
                m_commanBg.SetActive(true);
                SetCurrntObj(OBJSTATE.EnterName);
                break;
            case RG_AsyncMenu.eMenuScreens.MultipleProfilesScreen:

                m_fbWelCome.SetHeaderText("WELCOME BACK");
                m_fbWelCome.SetButtonText1 = "LOAD";
                m_fbWelCome.SetButtonText2 = "NEW PROFILE";
                m_fbWelCome.FbImageEnabled = false;
                m_fbWelCome.LoadImageEnabled = true;
                // Uses the first valid login's name; without one, the centre text keeps whatever
                // it held before.
                if (RG_AsyncMenu.Instance.ValidLoginDetails != null && RG_AsyncMenu.Instance.ValidLoginDetails.Count > 0)
                {
                    RG_Login _login = RG_AsyncMenu.Instance.ValidLoginDetails[0];
                    m_fbWelCome.SetCenterText = string.Format("Welcome back " + 
                        "\"" + TextColour + "{0}" + "[-]" + "\" \n" +
                        "\nWe have your progression saved on our servers." +
                        "\nWhat would you like to do?", _login.name);
                }
                m_commanBg.SetActive(true);
                SetCurrntObj(OBJSTATE.WelCome);
                break;

            case RG_AsyncMenu.eMenuScreens.LinkAccountsScreen:
                m_fbWelCome.SetButtonText1 = "NOT NOW";
                m_fbWelCome.SetButtonText2 = "LOGIN";
                m_fbWelCome.SetCenterText = "We recommend you to login with " + TextColour + "Facebook" + "[-]" +" to Sync your progress across multiple devices.";
                m_fbWelCome.FbImageEnabled = true;
                m_fbWelCome.LoadImageEnabled = false;
                m_fbWelCome.SetHeaderText("GOOD WORK!");
                m_commanBg.SetActive(true);
                SetCurrntObj(OBJSTATE.WelCome);
                break;

            case RG_AsyncMenu.eMenuScreens.SelectMapScreen:
                m_commanBg.SetActive(true);
                SetCurrntObj(OBJSTATE.SelectMap);
                break;
            case RG_AsyncMenu.eMenuScreens.FriendListScreen:
                // Closes the map screen and leaves the shared background hidden.
                m_SelectMap.Close();
                // The popup is reset and shown directly rather than through Activate, so m_preState
                // and m_fbState keep the values set above.
                Reset();
                gameObject.SetActive(true);
                SetCurrntObj(OBJSTATE.FriendsList);
                m_FriendsList.ShowFriendsList();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reopens the screen for m_fbState through its button-callback method, which assigns the
    /// button actions again. None and any state without a case close the popup.
    /// </summary>
    void AddCallBacks()
    {
        switch (m_fbState)
        {
            case RG_AsyncMenu.eMenuScreens.LoginScreen:
                NewProfile();
                break;
            case RG_AsyncMenu.eMenuScreens.AccountInfoScreen:
                AccountInfo();
                break;
            case RG_AsyncMenu.eMenuScreens.LinkAccountsScreen:
                LinkAccount();
                break;
            case RG_AsyncMenu.eMenuScreens.CreateUserNameScreen:
                CreateUserName();
                break;
            case RG_AsyncMenu.eMenuScreens.MultipleProfilesScreen:
                MultipleProfiles();
                break;
            case RG_AsyncMenu.eMenuScreens.SelectMapScreen:
                SelectMap();
                break;
            case RG_AsyncMenu.eMenuScreens.FriendListScreen:
                FriendsList();
                break;
            default:
                Close();
                break;
        }
    }

    public void RePaint()
    {
        AddCallBacks();
    }

    #region button Callbacks

    /// <summary>
    /// Resets the screen script, shows the screen, then assigns its actions; the other screen
    /// methods below follow the same order.
    /// </summary>
    public void NewProfile(object obj = null)
    {
        m_fbCreateAccount.Reset();
        ShowScreen(RG_AsyncMenu.eMenuScreens.LoginScreen);
        m_fbCreateAccount.ButtonFirst = RG_AsyncMenu.Instance.CreateLogin;
        m_fbCreateAccount.ButtonSecond = RG_AsyncMenu.Instance.ToggleFBLogin;
        m_fbCreateAccount.BackAction = Close;
    }

    public void AccountInfo(object obj = null)
    {
        m_accountInfo.Reset();
        ShowScreen(RG_AsyncMenu.eMenuScreens.AccountInfoScreen);
        // Provide the name
        m_accountInfo.SetUserName = RG_AsyncMultiplayer.DisplayName;
        m_accountInfo.ButtonFirst = RG_AsyncMenu.Instance.ToggleFBLogin;
        m_accountInfo.ButtonSecond = RG_AsyncMenu.Instance.TrySaveAndUpdate;
        m_accountInfo.BackAction = Close;
    }

    public void LinkAccount(object obj = null)
    {
        m_fbWelCome.Reset();
        ShowScreen(RG_AsyncMenu.eMenuScreens.LinkAccountsScreen);
        m_fbWelCome.ButtonFirst = Close;
        m_fbWelCome.ButtonSecond = RG_AsyncMenu.Instance.TryLinkFBAccount;
        m_fbWelCome.BackAction = Close;
    }

    public void CreateUserName(object obj = null)
    {
        m_EnterName.Reset();
        ShowScreen(RG_AsyncMenu.eMenuScreens.CreateUserNameScreen);
        m_EnterName.ButtonFirst = RG_AsyncMenu.Instance.CreateLogin;
        m_fbWelCome.BackAction = Close;
    }

    public void MultipleProfiles(object obj = null)
    {
        m_fbWelCome.Reset();
        ShowScreen(RG_AsyncMenu.eMenuScreens.MultipleProfilesScreen);
        m_fbWelCome.ButtonFirst = RG_AsyncMenu.Instance.LoginWith;
        // Keeps the caller's argument beside the LoginWith action.
        m_fbWelCome.FirstReturnObject = obj;
        m_fbWelCome.ButtonSecond = NewProfile;
        m_fbWelCome.BackAction = Close;
    }

    public void SelectMap(object obj = null)
    {
        m_SelectMap.Reset();
        ShowScreen(RG_AsyncMenu.eMenuScreens.SelectMapScreen);
        m_SelectMap.BackAction = Close;
    }

    /// <summary>
    /// Handles one missing prerequisite per call. Without a created login or a logged-in user it
    /// initializes multiplayer. Without a Facebook login linked to the current player it starts
    /// Facebook login. Only when both are met does it request the list of friends with status
    /// Playing, passing 0 and 20.
    /// </summary>
    public void VisitFriendCity()
    {
        if (RG_AsyncMultiplayer.IsLoginCreated)
        {
            if (RG_AsyncMultiplayer.Instance != null && RG_AsyncMultiplayer.Instance.IsUserLoggedIn)
            {
                if (RG_AsyncMenu.Instance.IsFBLoggedIn && RG_AsyncMultiplayer.Instance.CurrentPlayer.IsFBLinkedWith(RG_AsyncMenu.Instance.FB_ID))
                {
                    RG_AsyncMultiplayer.Instance.GetFriendList(RG_AsyncMultiplayer.RG_Friend_Status.Playing, 0, 20, null);
                }
                else
                {
                    RG_AsyncMenu.Instance.TryFBLogin();
                }
            }
            else
            {
                RG_AsyncMultiplayer.Init();
            }
        }
        else
        {
            RG_AsyncMultiplayer.Init();
        }
		
	}

    public void FriendsList(object obj = null)
    {
        ShowScreen(RG_AsyncMenu.eMenuScreens.FriendListScreen);
        m_FriendsList.BackAction = Close;
    }

    /// <summary>
    /// Closes if the current player is already linked to Facebook; otherwise offers the link
    /// screen.
    /// </summary>
    public void OnProfileCreated(object obj = null)
    {
        if (RG_AsyncMultiplayer.Instance.CurrentPlayer.IsFBLinked)
        {
            Close();
        }
        else
        {
            LinkAccount();
        }
    }
    #endregion button Callbacks



    #endregion callBacks
    #region Properties

    /// <summary>
    /// Needs both Unity's reachability and InternetChecker's flag; either one reporting no
    /// connection makes this false.
    /// </summary>
    public static bool IsNetworkAvailable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable && InternetChecker.m.hasInternet; }
    }
    #endregion Properties

    #region Screen Contents

    /// <summary>
    /// Shows LOGOUT with no centre text when Facebook is logged in, and LOGIN with the "OR" prompt
    /// otherwise.
    /// </summary>
    void OnCreateAccount()
    {
        m_fbCreateAccount.SetButtonText = RG_AsyncMenu.Instance.IsFBLoggedIn ? "LOGOUT" : "LOGIN";
        m_fbCreateAccount.SetCenterText = RG_AsyncMenu.Instance.IsFBLoggedIn ? string.Empty : TextColour + "OR" + "[-]" + "\nLogin and Play across multiple devices.";
        m_fbCreateAccount.FbImageEnabled = true;
        m_fbCreateAccount.SetHeaderText("CREATE ACCOUNT TO SAVE GAME");
    }

	/// <summary>
	/// Both branches set the same image and header and differ only in the button text and the
	/// centre text.
	/// </summary>
	void onAccountScreen()
	{
		m_accountInfo.EnableUserName = false;
		if (RG_AsyncMenu.Instance.IsFBLoggedIn)
		{
			m_accountInfo.SetButtonText = "LOGOUT";
            m_accountInfo.SetCenterText = string.Empty;
            m_accountInfo.FbImageEnabled = true;
            m_accountInfo.SetHeaderText("ACCOUNT INFO");
		}
		else
		{
			m_accountInfo.SetButtonText = "LOGIN";
            m_accountInfo.SetCenterText = TextColour + "OR" + "[-]" + "\nLogin and Play across multiple devices.";
            m_accountInfo.FbImageEnabled = true;
            m_accountInfo.SetHeaderText("ACCOUNT INFO");
		}
	}
    #endregion Screen Contents
    #region DataStructures

    /// <summary>
    /// Serializable so m_screens entries can be edited in the inspector. m_state is stored, but
    /// SetCurrntObj finds screens by list position, not by this field.
    /// </summary>
    [System.Serializable]
    public class StateClass
    {
        public GameObject m_obj;
        public OBJSTATE m_state;
        public StateClass(GameObject _obj, OBJSTATE _state)
        {
            m_obj = _obj;
            m_state = _state;
        }
    }
    #endregion DataStructures
}
