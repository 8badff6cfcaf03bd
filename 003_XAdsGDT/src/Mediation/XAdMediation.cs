using UnityEngine.Events;

namespace XAds.Mediation
{
    /// <summary>
    /// The active banner and reward video adapters, reached by placement.
    /// </summary>
    public static class XAdMediation
    {
        private static BannerAdapter _bannerAdapter;
        private static RewardVideoAdapter _rewardVideoAdapter;
        private static UnityAction<string> _ignoreLoadResult = err => { };

        /// <summary>
        /// Creates, initializes and activates T in place of the previous banner adapter.
        /// </summary>
        public static void ActiveBannerAdapter<T>() where T : BannerAdapter, new()
        {
            _bannerAdapter?.Deactive();
            _bannerAdapter = Activate(new T());
        }

        /// <summary>
        /// Creates, initializes and activates T in place of the previous reward video adapter.
        /// </summary>
        public static void ActiveRewardVideoAdapter<T>() where T : RewardVideoAdapter, new()
        {
            _rewardVideoAdapter?.Deactive();
            _rewardVideoAdapter = Activate(new T());
        }

        private static T Activate<T>(T adapter) where T : AdAdapter
        {
            adapter.Initialize();
            adapter.Active();
            return adapter;
        }

        public static void LoadBanner(string placementId, UnityAction<string> onComplete)
        {
            _bannerAdapter.Load(placementId, onComplete);
        }

        public static void ShowBanner(string placementId)
        {
            _bannerAdapter.Show(placementId);
        }

        public static void HideBanner(string placementId)
        {
            _bannerAdapter.Hide(placementId);
        }

        /// <summary>
        /// Whether the placement's video can be shown now; when not, a load is asked for.
        /// </summary>
        public static bool IsRewardVideoReady(string placementId)
        {
            var ready = _rewardVideoAdapter.IsReady(placementId);
            if (!ready)
            {
                _rewardVideoAdapter.Load(placementId, _ignoreLoadResult);
            }
            return ready;
        }

        /// <summary>
        /// Shows the placement's video, reports the result to option.onComplete, then loads the next.
        /// </summary>
        public static void ShowRewardVideo(string placementId, RewardVideoAdapter.RewardVideoShowOption option)
        {
            _rewardVideoAdapter.Show(placementId, new RewardVideoAdapter.RewardVideoShowOption
            {
                onShowBegin = option.onShowBegin,
                onComplete = result =>
                {
                    option.onComplete?.Invoke(result);
                    _rewardVideoAdapter.Load(placementId, _ignoreLoadResult);
                }
            });
        }
    }
}
