/*
 * Loads saved volume and option preferences into the options screen's sliders and radio buttons on
 * Awake, then writes each change back through Client as the slider and button handlers fire.
 * Volume changes are applied at once to music, sound effects or character voice. Most handlers set
 * optionChanged so other code can tell the settings were edited. Ref points to this instance only
 * once a main control instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OptionsMenu : MonoBehaviour
{
    public static OptionsMenu Ref;
    public AudioClip testSfxVolume;

    public UISlider sliderMusicVol;
    public UISlider sliderFxVol;
    public UISlider sliderVOVol; //( Voice Over Character Volume)
    internal bool optionChanged=false;
    internal RadioButtons PushNotifications;
    internal RadioButtons HardCurrencySpendConfirm;

	private bool running_WaitForNoMouseClick = false;

    void Awake()
    {
        // Without a main control instance, Ref stays unset and none of the controls are
        // initialised.
        if(!MainControlScript.Instance)
            return;
        Ref = this; // Set the instance.

        sliderFxVol.sliderValue = Client.GetFloat("Options_FxVol");
        sliderMusicVol.sliderValue = Client.GetFloat("Options_MusicVol");
        // The voice slider is optional; its saved volume defaults to full (1) when nothing is
        // stored.
        if (sliderVOVol)
            sliderVOVol.sliderValue = Client.GetFloat(Plugins.m.VOVolumePref, 1f); 

        PushNotifications = transform.parent.FindRecursive("PushNotifications").GetComponent<RadioButtons>();
        // Push notifications default to on, so with no saved value the On button starts selected.
        PushNotifications.selected = Client.GetBool("Options_PushNotifications", true) ? PushNotifications.FindRecursive("On").GetComponent<ObmeliaBtn>() : PushNotifications.FindRecursive("Off").GetComponent<ObmeliaBtn>();

        HardCurrencySpendConfirm = transform.parent.FindRecursive("HardCurrencySpendConfirm").GetComponent<RadioButtons>();
        // Spend confirmation defaults to off when no value has been saved.
        HardCurrencySpendConfirm.selected = Client.GetBool("Options_HardCurrencySpendConfirm", false) ? HardCurrencySpendConfirm.FindRecursive("On").GetComponent<ObmeliaBtn>() : HardCurrencySpendConfirm.FindRecursive("Off").GetComponent<ObmeliaBtn>();

		HardCurrencySpendConfirm.FindRecursive("RadioLabel").SetText( ToolHelper.GetCurrencyName(1,MainControlScript.CurrencyTypes.HardCurrency) + " Spend Confirm" );

        UILabel credits = transform.parent.FindRecursive("CreditsLabel").label();
        // The build number goes under a fixed heading, and the label's existing text is kept below
        // it.
        credits.text = string.Format("Hotel Transylvania 2\nversion: {0}\n\n{1}", Plugins.m.buildNumber, credits.text);
    }

    void OnMusicSliderChange(float stepValue)
    {
        // Comparing with the stored value skips saving and reapplying when the slider reports the
        // same step again.
        if (stepValue != Client.GetFloat("Options_MusicVol"))
        {
            Client.SetFloat("Options_MusicVol", stepValue);
            if (MainControlScript.parkSceneController)
                MainControlScript.parkSceneController.SetMusicVol(stepValue);
			optionChanged = true;
        }
    }

    void OnFxSliderChange(float stepValue)
    {
        if (stepValue != Client.GetFloat("Options_FxVol"))
        {
            Client.SetFloat("Options_FxVol", stepValue);
            Sound.Ref.ApplyVolume();
			optionChanged = true;

			// Play a sound after the mouse button has been released.
			if (!running_WaitForNoMouseClick)
			{
				running_WaitForNoMouseClick = true;
				StartCoroutine( GameUtil.OnWaitForRoutine(StartCoroutine(WaitForNoMouseClick()),
					delegate()
					{
						Sound.Play(testSfxVolume);
					}));
			}
        }
    }

    void OnVOSliderChange(float stepValue)
    {
        if (stepValue != Client.GetFloat(Plugins.m.VOVolumePref))
        {
            Client.SetFloat(Plugins.m.VOVolumePref, stepValue);
            ddCharacter.SetVOVol(stepValue);
        }
    }

	IEnumerator WaitForNoMouseClick()
	{
		// Checks once per frame while any touch or the left mouse button is held; clearing the
		// flag afterwards lets the next change schedule a new test sound.
		while (Input.touchCount > 0 || Input.GetMouseButton(0))
			yield return 0;
		running_WaitForNoMouseClick = false;
	}

    /// <summary>
    /// Each of these four handlers stores one boolean preference and marks the options as changed.
    /// </summary>
    void PushNotificationsOff()
    {
        Client.SetBool("Options_PushNotifications", false);
        optionChanged = true;
    }

    void PushNotificationsOn()
    {
        Client.SetBool("Options_PushNotifications", true);
        optionChanged = true;
    }

    void HardCurrencySpendConfirmOff()
    {
        Client.SetBool("Options_HardCurrencySpendConfirm", false);
        optionChanged = true;
    }

    void HardCurrencySpendConfirmOn()
    {
        Client.SetBool("Options_HardCurrencySpendConfirm", true);
        optionChanged = true;
    }
}
