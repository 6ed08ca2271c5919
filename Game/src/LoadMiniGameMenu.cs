/*
 * Confirmation dialog for starting a mini game that has a replay cooldown. OpenMenu reads the next
 * allowed play time, stored as ticks under MiniGame_NextPlayTime_<ID>, shows the unlocked or
 * locked panel to match, and rebinds the Confirm, speed-up and complete-now buttons for the given
 * item. The speed-up and complete-now callbacks write the wrapper's ticks back under that key and
 * refresh every concession's indicators. Update swaps to the unlocked panel once the cooldown
 * passes while the dialog is open.
 */
using UnityEngine;
using System;


public class LoadMiniGameMenu : MenuScript
{
    /// <summary>
    /// Set in Awake; the last instance to wake is the one other code reaches.
    /// </summary>
    public static LoadMiniGameMenu Ref;

    ViewableItem data;
    /// <summary>
    /// Null when no cooldown key exists for the opened item; uiShown is the locked panel only when
    /// this is set.
    /// </summary>
    private DateTimeWrapper nextPlayTime = null;
    private Transform uiLocked;
    private Transform uiUnlocked;
    private Transform uiShown;

    private TimerBarScript timerBar;

    bool unlocked;

    void Awake()
    {
        Ref = this;

        this.uiLocked = this.transform.FindRecursive("uiLocked");
        this.uiUnlocked = this.transform.FindRecursive("uiUnlocked");

        this.timerBar = this.uiLocked.FindRecursive("Timerbar").GetComponent<TimerBarScript>();
    }

    protected override void Start()
    {
        base.Start();
    }

    public void OpenMenu(ViewableItem Data)
    {
        // Returns before base.OpenMenu, so the dialog stays closed and data keeps the previous
        // item.
        if (Plugins.m.iapInProgress) // Make sure that user cannot load the game while they have a IAP pending
        {
            MainControlScript.parkSceneController.NoticeMenu.SetMessage("Transaction in progress, cannot load mini game", 4f);
            return;
        }

        base.OpenMenu();

        this.data = Data;

        this.unlocked = true;
        this.nextPlayTime = null;
        // Defaults to unlocked; the stored string is a DateTime tick count, and a stored time
        // later than now locks the game.
        if (Client.HasKey(string.Format("MiniGame_NextPlayTime_{0}", this.data.ID)))
        {
            this.nextPlayTime = new DateTimeWrapper(new System.DateTime(long.Parse(Client.GetString(string.Format("MiniGame_NextPlayTime_{0}", this.data.ID)))));

            if (InternetChecker.dateTimeNow < this.nextPlayTime)
            {
                this.unlocked = false;
            }
        }

        if (this.unlocked)
        {
            this.uiShown = this.uiUnlocked;
            this.uiUnlocked.SetActive(true);
            this.uiLocked.SetActive(false);
        }
        else
        {
            this.uiShown = this.uiLocked;
            this.uiUnlocked.SetActive(false);
            this.uiLocked.SetActive(true);

            // The timer bar gets the end time plus the item's Replay Cooldown Minutes.
            this.timerBar.SetupTimer(this.nextPlayTime, this.data["Replay Cooldown Minutes"].Float());
        }

        this.transform.FindRecursive("TitleText").SetText(this.data["Display Name"]);

        this.uiUnlocked.FindRecursive("Desc").SetText("Do you wish to load spin game?");
        this.uiLocked.FindRecursive("Desc").SetText("The spin game will be ready in...");

        GpcBtn confirm = this.transform.FindRecursive("Confirm").GetComponent<GpcBtn>();
        // Handlers are assigned with =, replacing those from the previous open; they read
        // this.data and nextPlayTime when clicked, not when bound.
        confirm.OnClickCallback = (bttn) =>
            {
                Plugins.m.sendRGA("Load_Mini_Game", "Terror_Wheel;Yes;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");

                MiniGameManager.m.StartMiniGame(this.data);
            };

        GpcBtn speedUp = this.transform.FindRecursive("ButtonSpeedUp").GetComponent<GpcBtn>();
        speedUp.OnClickCallback = (bttn) =>
            {
                TimerSpeedUpMenu.Ref.OpenMenu(this.nextPlayTime, (minutes, isFree) =>
                    {
                        Plugins.m.sendRGA("Use_Speed_Up", "Mini Game;" + this.data["Display Name"] + ";" + (isFree ? "Free_SpeedUp" : TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"]) + ";;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");

                        // Writes the wrapper's current ticks back to the key OpenMenu reads, so
                        // the next open uses whatever time the wrapper now holds.
                        Client.SetString(string.Format("MiniGame_NextPlayTime_{0}", this.data.ID), this.nextPlayTime.time.Ticks.ToString());

                        // Refresh all the concession indicators
                        foreach (ConcessionData concessionData in MainControlScript.Instance.concessionDatas)
                        {
                            concessionData.sceneObject.GetComponent<ConcessionScript>().RefreshIndicators(null);
                        }
                    },
                    null
                );
            };

        GpcBtn completeNow = this.transform.FindRecursive("ButtonCompleteNow").GetComponent<GpcBtn>();
        // Configures the button for hard currency against the same nextPlayTime before any click.
        TimerSpeedUpMenu.Ref.SetupCompleteNowButton(completeNow.transform, this.nextPlayTime, MainControlScript.CurrencyTypes.HardCurrency);
        completeNow.OnClickCallback = (bttn) =>
            {
                TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(this.nextPlayTime, (minutes) =>
                    {
                        // Elements 0 to 2 are forwarded, so the returned array needs at least
                        // three entries.
                        string[] carryOverData = TimerSpeedUpMenu.Ref.GetLastCompleteNow_MetricData();
                        Plugins.m.sendStoreRGA("Complete_Now", "Mini Game;" + this.data["Display Name"] + ";;;;;;0;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";" + "Sink", carryOverData[0], carryOverData[1], carryOverData[2]);

                        Client.SetString(string.Format("MiniGame_NextPlayTime_{0}", this.data.ID), this.nextPlayTime.time.Ticks.ToString());

                        // Refresh all the concession indicators
                        foreach (ConcessionData concessionData in MainControlScript.Instance.concessionDatas)
                        {
                            concessionData.sceneObject.GetComponent<ConcessionScript>().RefreshIndicators(null);
                        }
                    },
                    null,
                    MainControlScript.CurrencyTypes.HardCurrency);
            };
    }

    public override void CloseButton()
    {
        base.CloseButton();

        // Reports a No answer after every close, whatever triggered it.
        Plugins.m.sendRGA("Load_Mini_Game", "Terror_Wheel;No;;;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
    }

    public void ViewPrize1()
    {
        // Reward group names append the item ID; for example, ID 7 gives Group_Rewards_1_7.
        ViewPossibleRewardsMenu.Ref.OpenMenu("Easy Rewards", this.data, "Group_Rewards_1_" + this.data.ID, null);
    }

    public void ViewPrize2()
    {
        ViewPossibleRewardsMenu.Ref.OpenMenu("Medium Rewards", this.data, "Group_Rewards_2_" + this.data.ID, null);
    }

    public void ViewPrize3()
    {
        ViewPossibleRewardsMenu.Ref.OpenMenu("Hard Rewards", this.data, "Group_Rewards_3_" + this.data.ID, null);
    }

    void Update()
    {
        // nextPlayTime is non-null here because the locked panel is only shown when a stored time
        // exists; the timer bar is not touched.
        if (this.isOpen && this.uiShown == this.uiLocked && InternetChecker.dateTimeNow > this.nextPlayTime)
        {
            this.uiLocked.SetActive(false);
            this.uiUnlocked.SetActive(true);
            this.uiShown = this.uiUnlocked;
        }
    }
}
