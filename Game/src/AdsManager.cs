/*
 * Holds the ad placement names and screens interstitial requests by device before they reach
 * RGAdMediationManager. Refused requests are answered here with an unsuccessful result that
 * carries the placement.
 */
using System;
using RGAdWaterfall;
using UnityEngine;

/// <summary>
/// The game's ad placements and its calls into the ad mediation stand-in (ads never fill there, so every
/// callback gets an unsuccessful result).
/// </summary>
public static class AdsManager
{
	public const string GAME_LAUNCH_PLACEMENT = "game_launch";
	public const string GAME_EXIT_PLACEMENT = "game_exit";
	public const string NOT_ENOUGH_SOFT_CURRENCY = "not_enough_soft_currency";
	public const string QUEST_BUTTON_PLACEMENT = "quest_button";
	public const string KEY_STORE_PLACEMENT = "key_store";
	public const string COIN_STORE_PLACEMENT = "coin_store";
	public const string GENERAL_STORE_PLACEMENT = "general_store";
	public const string SPEED_UP_TASK = "speed_up_task";
	public const string MAIN_MENU_VIDEO_REWARD = "main_menu_video_reward";

	public static bool cinemaAdsEnabled = true;
	static bool fyberToast;

	/// <summary>
	/// A device counts as capable unless a lowEndDevice flag can be read and is set, so ads are
	/// allowed when there is nothing to read.
	/// </summary>
	public static bool IsDeviceCapableToShowAds()
	{
		return Plugins.m == null || !Plugins.m.lowEndDevice;
	}

	public static void Initialize()
	{
		Debug.Log("[AdsManager] ads initialized");
	}

	public static void ShowInterstitialsAd(string placement, Action<RGAdMediationResult> callback)
	{
		if (!IsDeviceCapableToShowAds())
		{
			// Callers get exactly one answer either way: a refused request calls back at once
			// without reaching mediation, and a null callback is skipped.
			if (callback != null) callback(new RGAdMediationResult { IsSuccess = false, Placement = placement });
			return;
		}
		RGAdMediationManager.ShowInterstitialAd(placement, callback);
	}

	public static void SetFyberToastNotification(bool show)
	{
		fyberToast = show;
	}
}
