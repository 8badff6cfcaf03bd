/*
 * Contracts shared by the Android and dummy ads. Load callbacks get null on success or the error
 * text on failure, and a reward video's onClose receives whether a reward was earned.
 */
using UnityEngine.Events;

namespace XAds.GDT
{
    public enum BannerPosition
    {
        Top,
        Bottom
    }

    public interface IGDTBanner
    {
        void Load(UnityAction<string> callback);
        void Show();
        void Hide();
        void Destroy();
        void SetPosition(int x, int y);
    }

    public interface GDTRewardVideo
    {
        void Load(UnityAction<string> completeAction);
        void Show(RewardVideoShowOptions options);

        bool isReady { get; }
    }


    public class RewardVideoShowOptions
    {
        public UnityAction<string> onError;
        public UnityAction<bool> onClose;
        public UnityAction onShowBegin;
    }
}
