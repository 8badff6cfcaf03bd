/*
 * Registers ad mediation when the app loads: it logs whether Unity Ads supports this platform,
 * then activates the GDT banner and reward-video adapters with XAdMediation.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using XAds.GDT;
using XAds.Mediation;

public class ADController
{
    public const string Placement_Watch_Answer = "WatchAnswer";
    public static string gameID = "YOUR_UNITY_ADS_GAME_ID";

    [RuntimeInitializeOnLoadMethod]
    public static void Initialize()
    {
        Debug.LogFormat("ADController.Initialize,isSupport = {0}", Advertisement.isSupported);
        XAdMediation.ActiveBannerAdapter<GDTBannerAdapter>();
        XAdMediation.ActiveRewardVideoAdapter<GDTRewardVideoAdapter>();
    }
}
