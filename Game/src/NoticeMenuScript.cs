/*
 * Shows a short message menu that closes itself after a set time, with a helper that words a "not
 * enough currency" notice.
 */
using UnityEngine;

public class NoticeMenuScript : MenuScript
{
    public UILabel messageText;
    private float fadeTime;

    public void SetMessage(MainControlScript.CurrencyTypes curType, float seconds = 3f, string eventCurrencyID = null)
    {
        // Event currency needs an ID to be named; without one, nothing is shown.
        if (curType != MainControlScript.CurrencyTypes.EventCurrency)
            SetMessage(string.Format("You don't have enough {0} to buy this", ToolHelper.GetCurrencyName(2, curType)), seconds);
        else if (!string.IsNullOrEmpty(eventCurrencyID))
            SetMessage(string.Format("You don't have enough {0} to buy this", ToolHelper.GetCurrencyName(2, eventCurrencyID)), seconds);
    }

    public void SetMessage(string text, float seconds)
    {
        // A negative seconds value keeps the notice up: Update never times it out, and
        // CloseButton, and so ManuallyCloseNoticeMenu, does nothing while fadeTime is negative.
        if (seconds >= 0f)
            fadeTime = Time.realtimeSinceStartup + seconds;
        else
            fadeTime = seconds;

        messageText.text = text;

        OpenMenu();
    }

    public void Update()
    {
        if(fadeTime >= 0f && Time.realtimeSinceStartup > fadeTime && menuRoot.activeSelf)
            CloseButton();
    }

    public void ManuallyCloseNoticeMenu()
    {
        CloseButton();
    }

    public override void CloseButton()
    {
        if(fadeTime >= 0f)
            base.CloseButton();
    }
}
