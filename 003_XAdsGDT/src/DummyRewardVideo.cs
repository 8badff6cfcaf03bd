/*
 * Reward video with no native ad: Load marks it ready and succeeds at once, and Show closes right
 * away with a reward.
 */
using UnityEngine.Events;

namespace XAds.GDT
{
    internal class DummyRewardVideo : GDTRewardVideo
    {
        private bool _loaded;
        public bool isReady => _loaded;

        public void Load(UnityAction<string> completeAction)
        {
            _loaded = true;
            completeAction(null);
        }

        public void Show(RewardVideoShowOptions options)
        {
            if(options.onClose != null)
            {
                options.onClose(true);
            }
        }
    }
}
