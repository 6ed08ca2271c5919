/*
 * Declares two enums: one listing external SDKs, each tagged with a lowercase Description key, and
 * one listing ad formats.
 */
using System.ComponentModel;

namespace RGAdWaterfall
{ 
    /// <summary>
    /// ToString returns the member name, so reading the Description key needs reflection: UNITY_ADS
    /// prints "UNITY_ADS", while its key is "unity_ads".
    /// </summary>
    public enum RGAdSDKEnum
    {
        [Description("applovin")]
        APPLOVIN,
        [Description("supersonic")]
        SUPERSONIC,
        [Description("adcolony")]
        ADCOLONY,
        [Description("fuseboxx")]
        FUSEBOXX,
        [Description("upsight")]
        UPSIGHT,
        [Description("nativex")]
        NATIVEX,
        [Description("appsflyer")]
        APPSFLYER,
        [Description("tapjoy")]
        TAPJOY,
        [Description("chartboost")]
        CHARTBOOST,
        [Description("flurry")]
        FLURRY,
        [Description("heyzap")]
        HEYZAP,
        [Description("fyber")]
        FYBER,
        [Description("vungle")]
        VUNGLE,
        [Description("unity_ads")]
        UNITY_ADS,
        [Description("mobilecore")]
        MOBILECORE,
        [Description("helpshift")]
        HELPSHIFT,
        [Description("kamcord")]
        KAMCORD,
        /// <summary>
        /// Implicit numbering gives NONE the value 17.
        /// </summary>
        [Description("none")]
        NONE
    }




    /// <summary>
    /// Members are numbered 0 to 3 in declaration order, so reordering them changes any cast value.
    /// </summary>
    public enum RGExternalSDKAdType
    {

        AD_INTERSTITIALS,

        AD_VIDEO_REWARDS,

        AD_OFFERWALL,

        AD_BANNER,

    }

}
