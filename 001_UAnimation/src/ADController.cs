using UnityEngine;
using UnityEngine.Advertisements;
using XAds.Admob;
using XAds.Mediation;
using XAds.Unity;

public class ADController
{
    public const string Placement_Watch_Answer = "WatchAnswer";
    public static string gameID = "YOUR_UNITY_ADS_GAME_ID";

    [RuntimeInitializeOnLoadMethod]
    public static void Initialize()
    {
        Debug.LogFormat("ADController.Initialize,isSupport = {0}", Advertisement.isSupported);
        XAdMediation.ActiveBannerAdapter<AdmobBannerAdapter>();
        XAdMediation.ActiveRewardVideoAdapter<UnityRewardVideoAdapter>();
    }
}
