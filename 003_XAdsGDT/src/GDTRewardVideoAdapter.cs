/*
 * Keeps one Android reward video per placement id, created on first use by IsReady, load or show
 * with ids from GDTSetting. Show turns the video's callbacks into the mediation result. A close
 * with a reward gives Completed, a close without one gives NotFinished, and a show error gives
 * Error. The start of the show is passed through to option.onShowBegin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using XAds.GDT.Android;
using XAds.Mediation;
using static XAds.Mediation.RewardVideoAdapter;

namespace XAds.GDT
{
    public class GDTRewardVideoAdapter : RewardVideoAdapter
    {
        private Dictionary<string, GDTRewardVideo> _rewardVideos = new Dictionary<string, GDTRewardVideo>();

        private GDTRewardVideo EnsureRewardVideo(string placementId)
        {
            if(_rewardVideos.ContainsKey(placementId))
            {
                return _rewardVideos[placementId];
            }

            var appID = GDTSetting.appId;
            var posID = GDTSetting.GetRewardVideoPosId(placementId);
            var rv = new GDTRewardVideoAndroid(appID, posID);
            _rewardVideos.Add(placementId, rv);
            return rv;
        }

        protected override void OnInitialize()
        {
        }

        protected override void OnActive() { }
        protected override void OnDeactive() { }

        /// <summary>
        /// A readiness check builds the native video for a new placement, so asking IsReady
        /// constructs the Java object even before any load.
        /// </summary>
        public override bool IsReady(string placementId)
        {
            var rv = EnsureRewardVideo(placementId);
            return rv.isReady;
        }

        protected override void OnRequestLoad(string placementId, UnityAction<string> completeAction)
        {
            var rv = EnsureRewardVideo(placementId);
            rv.Load(completeAction);
        }

        protected override void OnRequestShow(string placementId, RewardVideoShowOption option)
        {
            var rv = EnsureRewardVideo(placementId);
            // Each show gets a new options object, which replaces whatever the video held from an
            // earlier show. At most one of onClose or onError reaches onComplete, because the
            // video clears its options before calling either.
            rv.Show(new RewardVideoShowOptions()
            {
                onClose = (hasReward) =>
                {
                    if(option.onComplete != null)
                    {
                        if(hasReward)
                        {
                            option.onComplete(RewardVideoShowResult.Completed);
                        }
                        else
                        {
                            option.onComplete(RewardVideoShowResult.NotFinished);
                        }
                    }
                },
                onError = (err) =>
                {
                    if(option.onComplete != null)
                    {
                        option.onComplete(RewardVideoShowResult.Error);
                    }
                },
                onShowBegin = () =>
                {
                    if(option.onShowBegin != null)
                    {
                        option.onShowBegin();
                    }
                }
            });
        }
    }
}
