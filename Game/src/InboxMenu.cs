/*
 * Shows the player's inbox rewards from HTInboxSystem as a scrollable list, with an info panel for
 * the selected row and a popup that announces rewards. Update runs every frame: it refreshes the
 * badge and button, hides parts of the popup while a level-up, tutorial or dialog is showing, and
 * builds the rows once the inbox has been fetched. CloseButton sets ShouldClear, so the next
 * OpenMenu destroys the rows and lets Update build them again. A collect goes through
 * CollectPressed, then StatusCheck, then CloseButton. WWWLoadData replaces the local save with
 * downloaded data and reloads the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InboxMenu : MenuScript
{

    public GameObject ItemTemplate;
    public GameObject ItemInfo;

    public GameObject ButtonIndicator;
    public GameObject Button;

    public GameObject Popup;

    public GameObject LevelUpMenu;
    public AudioClip RewardSound;

    public UILabel StatusText;

    /// <summary>
    /// ShowPopup replaces both placeholders; for example, amount "5" and type "Gold" give "You have
    /// won 5 Gold as a reward".
    /// </summary>
    private string PopUpMessage = "You have won %value% %type% as a reward";

    public UILabel PopupText;
    public UILabel NumRewards;

    /// <summary>
    /// WWWLoadData uses this as the download URL; CloseRewardWindow clears it together with
    /// SaveReward.
    /// </summary>
    public string SaveData;
    /// <summary>
    /// Marked collected after a successful download; while it is non-null, CloseRewardWindow closes
    /// the inbox instead of saving and reopening.
    /// </summary>
    public HTReward SaveReward;
    public UITexture PopupIcon;

    public UIDraggablePanel ScrollParent;
    public UIScrollBar ScrollBar;
    /// <summary>
    /// Set once the rows are built, so SetupItems runs only once per opening; OpenMenu clears it
    /// when ShouldClear is set.
    /// </summary>
    private bool Init = false;
    /// <summary>
    /// Set by CloseButton so the next OpenMenu tears down the old rows.
    /// </summary>
    private bool ShouldClear = false;

    private UIGrid ItemGrid;
    private List<GameObject> uiObjects;

    /// <summary>
    /// The row whose info panel is open; while it is set, Update keeps ItemInfo placed on that
    /// row's InfoButton.
    /// </summary>
    private InboxItem InboxItemWithInfo = null;

    /// <summary>
    /// Measured in Time.time seconds and starting at 0, so the first new-reward check runs once the
    /// game has been running for more than 300 seconds.
    /// </summary>
    private float m_lastCheckTime = 0;

    /// <summary>
    /// Counts down from 40 after SetupItems, re-applying the scrollbar size once per frame.
    /// </summary>
    private int ScrollUpdateFrames = 0;

    /// <summary>
    /// Recreated empty on every Start.
    /// </summary>
    public static List<int> CollectedRewardsInSession;

    protected override void Start()
    {
        base.Start();
        Init = false;
        ItemTemplate.SetActive(false);
        StatusText.text = string.Empty;
        if (!InternetChecker.m.hasInternet)
        {
            StatusText.text = "Check your Network connection and try again.";
        }

        // The template's parent holds the UIGrid, and its Reposition call lays out the rows.
        ItemGrid = ItemTemplate.transform.parent.GetComponent<UIGrid>();

        // Destroys any rows left from an earlier run before a fresh list is made.
        if (uiObjects != null && uiObjects.Count > 0)
        {
            for (int i = 0; i < uiObjects.Count; i++)
            {
                Destroy(uiObjects[i]);
            }
            uiObjects.Clear();
            uiObjects = null;
        }
        uiObjects = new List<GameObject>();
        InboxItemWithInfo = null;
        ItemInfo.SetActive(false);

        if (ButtonIndicator != null)
        {
            ButtonIndicator.SetActive(false);
        }
        Popup.SetActive(false);

        CollectedRewardsInSession = new List<int>();
    }

    void Update()
    {
        int totalReardsShown = HTInboxSystem.Instance.NumberOfrewards;

        // At most once every 300 seconds the server's new-reward count is added; on every other
        // frame the badge uses NumberOfrewards alone.
        if (Time.time - m_lastCheckTime > 300)
        {
            totalReardsShown += HTInboxSystem.Instance.GetNewRewardCount();
            m_lastCheckTime = Time.time;
        }

        if (ButtonIndicator != null)
        {
            ButtonIndicator.SetActive(totalReardsShown > 0);

            if (Button != null)
            {
                bool prevActiveState = Button.activeSelf;

                Button.SetActive(totalReardsShown > 0);

                // Broadcasts only when the button's visibility really changes, so HUD layout is
                // rechecked once rather than every frame.
                if (prevActiveState != Button.activeSelf)
                {
                    transform.root.gameObject.BroadcastMessage("CheckHUDPositions", SendMessageOptions.DontRequireReceiver);
                }
            }
            NumRewards.text = totalReardsShown + string.Empty;
        }

        // The popup stays active, but its panels, window and continue button are hidden while a
        // level-up, tutorial or dialog is showing, and come back once none of them is.
        if (Popup.activeSelf)
        {
            Popup.GetComponent<UIPanel>().enabled = !(LevelUpMenu.activeSelf || Tutorial.activeTutorial != null || IsDialogOngoing());
            Popup.transform.FindChild("Window Rectangle Wide").GetComponent<UIPanel>().enabled = !(LevelUpMenu.activeSelf || IsDialogOngoing() || Tutorial.activeTutorial != null);
            Popup.transform.FindChild("Window Rectangle Wide").gameObject.SetActive(!(LevelUpMenu.activeSelf || IsDialogOngoing() || Tutorial.activeTutorial != null));
            Popup.FindRecursive("ContrinueButton").gameObject.SetActive(!(LevelUpMenu.activeSelf || IsDialogOngoing() || Tutorial.activeTutorial != null));
        }
        // Everything below runs only while the inbox itself is visible.
        if (!menuRoot.activeSelf) { return; }

        // A level-up, tutorial or dialog forces the inbox closed, which also marks it for
        // clearing.
        if (LevelUpMenu.activeSelf || Tutorial.activeTutorial != null || IsDialogOngoing())
        {
            CloseButton();
        }

        // Rows are built only when the inbox is initialized and fetched, the list is non-empty and
        // there is internet; otherwise the status label explains why, with the network message
        // taking priority.
        if (!Init)
        {
            if (HTInboxSystem.Instance.InboxInitialized && HTInboxSystem.Instance.RewardsFetched)
            {
                StatusText.gameObject.SetActive(true);
                if (HTInboxSystem.Instance.Rewards != null && HTInboxSystem.Instance.Rewards.Count > 0 && InternetChecker.m.hasInternet)
                {
                    StatusText.gameObject.SetActive(false);
                    SetupItems();
                    Init = true;
                }
                else
                {
                    if (!InternetChecker.m.hasInternet)
                    {
                        StatusText.text = "Check your Network connection and try again.";
                    }
                    else
                    {
                        StatusText.text = "No Rewards to Display";
                    }
                }
            }
            else
            {
                StatusText.text = "Please Wait";
                if(!InternetChecker.m.hasInternet)
                {
                    StatusText.text = "Check your Network connection and try again.";
                }
            }
        }
        else
        {
            if (InboxItemWithInfo != null)
            {
                ItemInfo.transform.position = InboxItemWithInfo.InfoButton.transform.position;
            }

            // Forces the bar size to 0.37 and refreshes the scrollbars on each of the 40 frames
            // after SetupItems.
            if (ScrollUpdateFrames > 0)
            {
                --ScrollUpdateFrames;
                ScrollBar.barSize = 0.37f;
                ScrollParent.UpdateScrollbars(true);
            }
        }
    }

    public override void OpenMenu()
    {
        base.OpenMenu();

        // Rebuilds only after a close, so reopening without closing keeps the existing rows.
        if (ShouldClear)
        {
            ShouldClear = false;
            Init = false;
            ItemTemplate.SetActive(false);
            StatusText.text = string.Empty;
            if (!InternetChecker.m.hasInternet)
            {
                StatusText.text = "No Internet Connection. Check your connection and try again.";
            }

            ItemGrid = ItemTemplate.transform.parent.GetComponent<UIGrid>();

            if (uiObjects != null && uiObjects.Count > 0)
            {
                for (int i = 0; i < uiObjects.Count; i++)
                {
                    Destroy(uiObjects[i]);
                }
                uiObjects.Clear();
                uiObjects = null;
            }
            uiObjects = new List<GameObject>();
            InboxItemWithInfo = null;
            ItemInfo.SetActive(false);

            if (ButtonIndicator != null)
            {
                ButtonIndicator.SetActive(false);
            }
            Popup.SetActive(false);
        }

        // Reports the tap through Plugins.m.sendRGA as a semicolon-separated string that ends with
        // the player's XP and level.
        Plugins.m.sendRGA("Inbox", "Tapped;;;;;;;0;" +
                        MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" +
                        MainControlScript.Instance.PlayerLevel + ";");
    }

    public override void CloseButton()
    {
        base.CloseButton();

        // Forces a rebuild on the next open.
        ShouldClear = true;

        // Refetches the list only when the server reports new rewards, so the next opening can
        // show them.
        if (HTInboxSystem.Instance.GetNewRewardCount() > 0)
        {
            HTInboxSystem.Instance.FetchRewardList();
        }
    }

    /// <summary>
    /// True while either side of the character dialog has an active character.
    /// </summary>
    public bool IsDialogOngoing()
    {
        if (CharacterDialogMenu.Ref.leftChar.activeChild != null || CharacterDialogMenu.Ref.rightChar.activeChild != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Rebuilds all rows: one clone of the template for each reward that is non-null and has a
    /// RewardName, with nulls and unnamed rewards skipped.
    /// </summary>
    void SetupItems()
    {
        for (int i = 0; i < uiObjects.Count; i++)
        {
            Destroy(uiObjects[i]);
        }
        uiObjects.Clear();
        ItemGrid.Reposition();
        // The template is active only while rows are cloned from it, and is hidden again
        // afterwards.
        ItemTemplate.SetActive(true);
        for (int i = 0; i < HTInboxSystem.Instance.Rewards.Count; i++)
        {
            if(HTInboxSystem.Instance.Rewards[i] != null && !string.IsNullOrEmpty(HTInboxSystem.Instance.Rewards[i].m_Reward.RewardName))
            {
                GameObject Obj = ItemTemplate.transform.CopyNGUI().gameObject;
                uiObjects.Add(Obj);
                InboxItem item = Obj.GetComponent<InboxItem>();
                item.SetupItem(
                    HTInboxSystem.Instance.Rewards[i].m_Reward.NpcName,
                    HTInboxSystem.Instance.Rewards[i].m_Reward.RewardName,
                    HTInboxSystem.Instance.Rewards[i].m_Reward.NpcImgUrl,
                    HTInboxSystem.Instance.Rewards[i].m_ImgURL,
                    HTInboxSystem.Instance.Rewards[i].m_Quantity.ToString(),
                    HTInboxSystem.Instance.Rewards[i].m_Reward.Description,
                    HTInboxSystem.Instance.Rewards[i].m_Reward.expiredTimeStamp,
                    this,
                    HTInboxSystem.Instance.Rewards[i]
                );
                // Each row that is shown marks its reward as visited.
                HTInboxSystem.Instance.Rewards[i].m_Reward.SetIsRewardVisited(true);
            }
        }

        ItemTemplate.SetActive(false);
        ScrollParent.UpdateScrollbars(true);
        ScrollParent.ResetPosition();
        ItemGrid.Reposition();

        // Starts the per-frame scrollbar refresh in Update.
        ScrollUpdateFrames = 40;
    }

    /// <summary>
    /// Toggles the selection. With no row selected, inItem becomes selected; tapping the same row
    /// again clears it; tapping row B while A is open closes A's info and selects B. ItemInfo
    /// visibility follows inShow, whatever the selection ends up as.
    /// </summary>
    public void ShowItemInfo(bool inShow, InboxItem inItem)
    {
        if (InboxItemWithInfo != null)
        {
            if (InboxItemWithInfo != inItem)
            {
                InboxItemWithInfo.InfoClosed();
                InboxItemWithInfo = inItem;
            }
            else
            {
                InboxItemWithInfo = null;
            }
        }
        else
        {
            InboxItemWithInfo = inItem;
        }

        if (InboxItemWithInfo != null)
        {
            if (InboxItemWithInfo.m_HTReward != null)
            {
                // Progression rewards relabel the collect button "LOAD".
                if (InboxItemWithInfo.m_HTReward.m_RewardType == HTReward.HTRewardType.eHTR_Progression)
                {
                    ItemInfo.transform.FindRecursive("CollectText").gameObject.GetComponent<UILabel>().text = "LOAD";
                }
            }
        }

        ItemInfo.SetActive(inShow);
    }

    /// <summary>
    /// Closes the row's info, collects it, then calls ShowItemInfo with the same row, which clears
    /// the selection and hides ItemInfo before StatusCheck closes the menu.
    /// </summary>
    void CollectPressed()
    {
        if (InboxItemWithInfo != null)
        {
            InboxItemWithInfo.InfoClosed();
            InboxItemWithInfo.CollectItem();
            ShowItemInfo(false, InboxItemWithInfo);
        }
        InboxItemWithInfo = null;
        StatusCheck();
    }

    /// <summary>
    /// Shows the empty message when no rewards remain, lowers the badge count by one, re-lays out
    /// the grid and closes the inbox.
    /// </summary>
    public void StatusCheck()
    {
        if(HTInboxSystem.Instance.Rewards.Count <= 0)
        {
            StatusText.gameObject.SetActive(true);
            StatusText.text = "No Rewards to Display";
        }

        HTInboxSystem.Instance.NumberOfrewards--;
        ItemGrid.Reposition();
        CloseButton();
    }

    /// <summary>
    /// With wait set, inType is shown as the message, with no icon, sound or continue button. With
    /// error set, the text becomes inType and the icon is hidden.
    /// </summary>
    public void ShowPopup(Texture inIcon, string inType, string inAmount, bool wait = false, bool error = false)
    {
        string message = string.Empty;
        if (!wait)
        {
            message = PopUpMessage;
            message = message.Replace("%value%", inAmount);
            message = message.Replace("%type%", inType);

            AudioSource sound = Popup.GetComponent<AudioSource>();
            if (sound == null)
            {
                // Adds an AudioSource the first time one is needed.
                sound = Popup.AddComponent<AudioSource>();
            }

            sound.PlayOneShot(RewardSound);
        }

        else
        {
            message = inType;
        }

        PopupText.text = message;
        PopupIcon.mainTexture = inIcon;
        PopupIcon.enabled = !wait;

        if (error)
        {
            PopupText.text = inType;
            PopupIcon.enabled = false;
        }

        Popup.SetActive(true);
        Transform contButton = Popup.transform.FindRecursive("ContrinueButton");
        contButton.gameObject.SetActive(!wait);
 
    }

    /// <summary>
    /// Coroutine that downloads the save from SaveData; on a non-empty reply with no error, it
    /// replaces local data and reloads the game, otherwise it shows an error popup.
    /// </summary>
    IEnumerator WWWLoadData()
    {
        WWW www = new WWW(this.SaveData);
        yield return www;
        if(!string.IsNullOrEmpty(www.text) && string.IsNullOrEmpty(www.error))
        {
            string save = www.text;
            if (!string.IsNullOrEmpty(save))
            {
                // Storage is cleared before the downloaded save is loaded; the device identifiers
                // and user name are written afterwards so they survive the clear.
                Client.DeleteAll();
                Client.Ref.LoadAndSave("Save", save);
                Client.SetString("deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
                Client.SetString("RGUniqueIdentifier",  RGPlugins.Utilities.DeviceInfoManager.GetDeviceUniqueIdentifier());
			    Client.SetString("RGUniqueVersion", RGPlugins.Utilities.DeviceInfoManager.GetBuildVersion());

                if(!string.IsNullOrEmpty(RG_AsyncMultiplayer.UserName))
                {
                    Client.SetString("RG_UserName", RG_AsyncMultiplayer.UserName);
                }
                // Marked collected before Client.Ref.Save so the stored data records the
                // collection.
                SaveReward.m_Reward.SetIsRewardCollected(true);
                Client.Ref.Save();
                PlayerPrefs.Save();
                // These flags tell the async menu that this reload comes from a progression reward
                // on the player's own level.
                RG_AsyncMenu.Instance.LevelType = RG_AsyncMenu.eLevelType.OwnLevel;
                RG_AsyncMenu.IsGameReloaded = true;
                RG_AsyncMenu.IsReloadFromProgressionReward = true;
                RG_AsyncMenu.Instance.ReloadGame(null);
            }
            else
            {
                ShowPopup(null, "There was an error downloading the data. Please try again!", string.Empty, false, true);
            }
        }
        else
        {
            ShowPopup(null, "There was an error downloading the data. Please try again!", string.Empty, false, true);
        }
    }

    /// <summary>
    /// With a pending save reward, this hides the popup, closes the inbox and drops the pending
    /// data. Otherwise it saves through TrySaveAndUpdate and reopens the inbox.
    /// </summary>
    void CloseRewardWindow()
    {
        if(SaveReward != null)
        {
            Popup.SetActive(false);
            CloseButton();
            SaveReward = null;
            SaveData = string.Empty;
        }
        else
        {
            RG_AsyncMenu.Instance.TrySaveAndUpdate(true);
            OpenMenu();
        }
    }

    /// <summary>
    /// Forwards to the selected row, if any.
    /// </summary>
    void ItemInfoButtonPressed()
    {
        if (InboxItemWithInfo != null)
        {
            InboxItemWithInfo.ShowItemInfo();
        }
    }
}
