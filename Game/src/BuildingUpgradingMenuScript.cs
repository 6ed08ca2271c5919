/*
 * Shows a countdown menu for a building under construction, with speed-up and complete-now
 * buttons. OpenMenu does nothing and deactivates its own root if another menu root is visible;
 * otherwise it stores the building data, starts the timer bar and sets up the complete-now price.
 * Update closes the menu when the timer reaches zero. Button clicks open TimerSpeedUpMenu, whose
 * success callbacks send semicolon-separated metric strings.
 */
using UnityEngine;

public class BuildingUpgradingMenuScript : MenuScript
{
    TimerBarScript TimerBar;

    internal ConcessionData selectedBuildingData;

    Transform completeNowBtn;

    // Use this for initialization

    void Awake()
    {
        // Both children are looked up by name, so they must exist under this object for the menu
        // to work.
        completeNowBtn = transform.FindRecursive("ButtonCompleteNow");
        TimerBar = transform.FindRecursive("Timerbar").GetComponent<TimerBarScript>();
    }

    protected override void Start()
    {
        base.Start();
    }

    void Update()
    {
        // Closes automatically once the countdown ends while the menu is visible.
        if (menuRoot.activeInHierarchy && TimerBar.secondsLeft <= 0f)
        {
            CloseButton();
        }
    }

    public void OnClickedButton(ObmeliaBtn btn)
    {
        // Clicks are ignored while closed or before OpenMenu has supplied data.
        if (!isOpen || selectedBuildingData == null)
        {
            return;
        }
        if (btn.name == "ButtonSpeedUp")
        {
            // The callback receives minutes and whether the speed-up was free; a free one reports
            // Free_SpeedUp in place of the item's display name.
            TimerSpeedUpMenu.Ref.OpenMenu(selectedBuildingData.constructionFinishTime, (minutes, isFree) => {

                var RGAConcessionName = selectedBuildingData.data["Display Name"];
                var RGASource = "Building Placement";
                Plugins.m.sendRGA("Use_Speed_Up", RGAConcessionName + ";" +
                              RGASource + ";" +
                              (isFree ? "Free_SpeedUp" : TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"]) +
                              ";;;;;;;" + MainControlScript.Instance.PlayerLevel +
                              ";");

            }, null);
        }
        if (btn.name == "ButtonCompleteNow")
        {
            // The cost is in hard currency, and the last complete-now metric data supplies the
            // three extra values sent with the string.
            TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(selectedBuildingData.constructionFinishTime, minutes => {
               
                var lastCompleteNowMetricData = TimerSpeedUpMenu.Ref.GetLastCompleteNow_MetricData();
                Plugins.m.sendStoreRGA("Complete_Now",
                                 selectedBuildingData.data["Display Name"] +
                                 ";Building Placement;" +
                                 ";;;;;0;" +
                                 MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) +
                                 ";" + MainControlScript.Instance.PlayerLevel +
                                 ";Sink", lastCompleteNowMetricData[0], lastCompleteNowMetricData[1], lastCompleteNowMetricData[2]);
            }, null, MainControlScript.CurrencyTypes.HardCurrency); // hard currency specified.
        }
    }

    public override void CloseButton()
    {
        base.CloseButton();
    }

    public void OpenMenu(ConcessionData cd)
    {
        foreach (var menuRootToCheck in MainControlScript.parkSceneController.MenuRootsToCheck)
        {
            // If another menu root is showing, this menu stays closed and its own root is
            // deactivated.
            if (menuRootToCheck != menuRoot && menuRootToCheck.activeInHierarchy)
            {
                menuRoot.SetActive(false);
                return;
            }
        }

        selectedBuildingData = cd;
        // The invariant culture makes "1.5" parse the same in every locale; multiplying by 60
        // turns 1.5 minutes into 90 seconds of total duration.
        TimerBar.SetupTimer(cd.constructionFinishTime, float.Parse(cd.data["Minutes to Complete"], System.Globalization.CultureInfo.InvariantCulture) * 60);
        transform.FindRecursive("FinishText").SetText(string.Format("{0} building construction will finish in", cd.data["Display Name"]));
        TimerSpeedUpMenu.Ref.SetupCompleteNowButton(completeNowBtn, cd.constructionFinishTime, MainControlScript.CurrencyTypes.HardCurrency);
        base.OpenMenu();
    }
}
