using System;
using System.Collections.Generic;
using UnityEngine; //Unity引擎名称空间
using XAds.Mediation;

namespace XAds.GDT
{
    public class GDTSetting : BaseAdModuleSetting<GDTSetting>
    {
        public enum Platform
        {
            Android = 1,
            iOS = 2
        }

        [System.Serializable]
        public class PlatformSetting
        {
            public Platform platform;
            public string appId;
            public List<BannerSetting> banners;
            public List<RewardVideoSetting> rewardVideos;

            public BannerSetting FindBanner(string placementID)
            {
                foreach(var banner in banners)
                {
                    if(banner.placementID == placementID)
                    {
                        return banner;
                    }
                }

                return null;
            }

            public RewardVideoSetting FindRewardVideo(string placementID)
            {
                foreach(var video in rewardVideos)
                {
                    if(video.placementID == placementID)
                    {
                        return video;
                    }
                }

                return null;
            }
        }

        [Serializable]
        public class BannerSetting
        {
            public string placementID;
            public string posID;
        }

        [Serializable]
        public class RewardVideoSetting
        {
            public string placementID;
            public string posID;
        }

        [SerializeField] private List<PlatformSetting> _platforms;
        [SerializeField] private bool _testMode = true;

        internal const string TEST_APP_ID = "1101152570";
        internal const string TEST_UNIFIED_BANNER_ID = "4080052898050840";
        internal const string TEST_REWARD_VIDEO_ID = "6040295592058680";

        private PlatformSetting currentPlatformSetting
        {
            get
            {
                foreach(var setting in _platforms)
                {
                    if(setting.platform == platform)
                    {
                        return setting;
                    }
                }

                return null;
            }
        }

        public const Platform platform =
#if UNITY_ANDROID
        Platform.Android;
#elif UNITY_IOS
        Platform.iOS;
#else
        Platform.Android;
#endif



        public const bool isPluginEnable =
#if XADS_MEDIATION && (UNITY_ANDROID || UNITY_IOS)
        true;
#else
        false;
#endif

        public static string appId
        {
            get
            {
                if(Instance._testMode)
                {
                    return TEST_APP_ID;
                }
                else
                {
                    var setting = Instance.currentPlatformSetting;
                    if(setting != null)
                    {
                        return setting.appId;
                    }
                }


                return null;
            }
        }

        public static string GetBannerPosId(string placementID)
        {
            if(Instance._testMode)
            {
                return TEST_UNIFIED_BANNER_ID;
            }
            else
            {
                var setting = Instance.currentPlatformSetting;
                if(setting != null)
                {
                    var banner = setting.FindBanner(placementID);
                    if(banner != null)
                    {
                        return banner.posID;
                    }
                }
            }


            return null;
        }

        public static string GetRewardVideoPosId(string placementID)
        {
            if(Instance._testMode)
            {
                return TEST_REWARD_VIDEO_ID;
            }
            else
            {
                var setting = Instance.currentPlatformSetting;
                if(setting != null)
                {
                    var video = setting.FindRewardVideo(placementID);
                    if(video != null)
                    {
                        return video.posID;
                    }
                }
            }


            return null;
        }
    }
}
