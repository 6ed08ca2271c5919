// Stand-in for the studio's ad mediation, AppsFlyer and social-share SDK parts (not the real SDK):
// ads never fill; every request answers at once with an unsuccessful result from the NONE network.
using System;
using RGAdWaterfall;
using RGPlugins.Utilities;

namespace RGAdWaterfall
{
	public class RGAdMediationResult
	{
		public bool IsSuccess;
		public string Placement;
		public RGAdSDKEnum SDKEnum = RGAdSDKEnum.NONE;
		public RGExternalSDKAdType SDKAdType;
		public string CurrencyName = string.Empty;
		public int RewardAmount;
	}

	public static class RGAdMediationManager
	{
		static void NoFill(string placement, RGExternalSDKAdType type, Action<RGAdMediationResult> callback)
		{
			RGPluginsLogs.Log("Ad request '" + placement + "' (" + type + "): no fill");
			if (callback != null) callback(new RGAdMediationResult { IsSuccess = false, Placement = placement ?? string.Empty, SDKAdType = type });
		}

		public static void ShowVideoRewardAd(string placement, Action<RGAdMediationResult> callback) { NoFill(placement, RGExternalSDKAdType.AD_VIDEO_REWARDS, callback); }
		public static void ShowInterstitialAd(string placement, Action<RGAdMediationResult> callback) { NoFill(placement, RGExternalSDKAdType.AD_INTERSTITIALS, callback); }
	}
}

public static class RGAdMediationPluginManager
{
	public static void Initialize(Action onInitialized, Action<string> onFailed)
	{
		RGPluginsLogs.Log("Ad mediation started (ads never fill)");
		if (onInitialized != null) onInitialized();
	}
}

public static class RGMainMenuAdSDK
{
	public static bool isVideoAdAvail { get { return false; } }
	public static void PreloadVideoAd() { RGPluginsLogs.Log("Video ad preload: no fill"); }
	public static void onExtAdSuccessEvent(RGAdMediationResult result)
	{
		RGPluginsLogs.Log("Main menu video ad '" + result.Placement + "': " + (result.IsSuccess ? "rewarded" : "not shown") + " (" + result.SDKEnum + ")");
	}
}

public static class RGAppsFlyerManager
{
	public static void Initialize() { RGPluginsLogs.Log("AppsFlyer tracking started (log only)"); }
}

public static class RGSocialShare
{
	public static void Initialize() { RGPluginsLogs.Log("Social share started (log only)"); }
}
