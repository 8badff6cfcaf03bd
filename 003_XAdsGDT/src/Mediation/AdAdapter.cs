/*
 * Lets the mediation drive any ad network in the same way: each public method only forwards to a
 * protected hook that a subclass implements. XAdMediation calls Initialize and then Active on a
 * new adapter, and Deactive on the adapter it replaces. BannerAdapter adds Show and Hide per
 * placement, and RewardVideoAdapter adds a Show that reports a RewardVideoShowResult through its
 * option.
 */
using UnityEngine.Events;

namespace XAds.Mediation
{
    /// <summary>
    /// An ad network behind the mediation: initialized once, then active until another takes its place.
    /// </summary>
    public abstract class AdAdapter
    {
        /// <summary>
        /// XAdMediation.IsRewardVideoReady asks for a Load whenever this returns false for a
        /// placement.
        /// </summary>
        public abstract bool IsReady(string placementId);

        protected abstract void OnInitialize();

        /// <summary>
        /// Empty by default, so an adapter overrides the activation hooks only when it needs them.
        /// </summary>
        protected virtual void OnActive() { }

        protected virtual void OnDeactive() { }

        protected abstract void OnRequestLoad(string placementId, UnityAction<string> completeAction);

        public void Initialize()
        {
            OnInitialize();
        }

        public void Active()
        {
            OnActive();
        }

        public void Deactive()
        {
            OnDeactive();
        }

        /// <summary>
        /// Loads the placement; completeAction gets null or empty on success, else the error.
        /// </summary>
        public void Load(string placementId, UnityAction<string> completeAction)
        {
            OnRequestLoad(placementId, completeAction);
        }
    }

    public abstract class BannerAdapter : AdAdapter
    {
        protected abstract void OnRequestShow(string placementId);

        protected abstract void OnRequestHide(string placementId);

        public void Show(string placementId)
        {
            OnRequestShow(placementId);
        }

        public void Hide(string placementId)
        {
            OnRequestHide(placementId);
        }
    }

    public abstract class RewardVideoAdapter : AdAdapter
    {
        public enum RewardVideoShowResult
        {
            Completed,
            NotFinished,
            Error,
        }

        public class RewardVideoShowOption
        {
            /// <summary>
            /// Called with the result; XAdMediation wraps it so that the next video is loaded after
            /// it returns.
            /// </summary>
            public UnityAction<RewardVideoShowResult> onComplete;
            public UnityAction onShowBegin;
        }

        protected abstract void OnRequestShow(string placementId, RewardVideoShowOption option);

        public void Show(string placementId, RewardVideoShowOption option)
        {
            OnRequestShow(placementId, option);
        }
    }
}
