// Stand-in for the Tencent GDT ads SDK behind Unity's Java bridge: RewardVideoAD and UnifiedBannerView
// (headless; no ads are served and the SDK is not rebuilt; see README). Both load at once and call their listeners.
using System;

namespace UnityEngine.AndroidStandIns
{
    /// <summary>
    /// A reward video: loadAD loads at once; showAD plays it through and rewards on close.
    /// </summary>
    [JavaClass("com.qq.e.ads.rewardvideo.RewardVideoAD")]
    internal sealed class RewardVideoAD
    {
        readonly string _posId;
        readonly AndroidJavaProxy _listener;
        bool _shown;
        long _expireTimestamp;

        public RewardVideoAD(Activity context, string appId, string posId, AndroidJavaProxy listener, bool volumeOn)
        {
            _posId = posId;
            _listener = listener;
        }

        public void loadAD()
        {
            Console.WriteLine("[GDT SDK] reward video " + _posId + ": loadAD -> onADLoad, onVideoCached");
            _shown = false;
            _expireTimestamp = SystemClock.elapsedRealtime() + 30 * 60 * 1000;
            _listener.Invoke("onADLoad", new object[0]);
            _listener.Invoke("onVideoCached", new object[0]);
        }

        public void showAD()
        {
            Console.WriteLine("[GDT SDK] reward video " + _posId + ": showAD -> onADShow, onADExpose, onReward, onVideoComplete, onADClose");
            _shown = true;
            foreach (var callback in new[] { "onADShow", "onADExpose", "onReward", "onVideoComplete", "onADClose" })
            {
                _listener.Invoke(callback, new object[0]);
            }
        }

        public bool hasShown()
        {
            return _shown;
        }

        public long getExpireTimestamp()
        {
            return _expireTimestamp;
        }
    }

    /// <summary>
    /// A banner view: loadAD receives an ad at once; placed by translation; added to the content view to show.
    /// </summary>
    [JavaClass("com.qq.e.ads.banner2.UnifiedBannerView")]
    internal sealed class UnifiedBannerView
    {
        readonly string _posId;
        readonly AndroidJavaProxy _listener;

        public UnifiedBannerView(Activity context, string appId, string posId, AndroidJavaProxy listener)
        {
            _posId = posId;
            _listener = listener;
        }

        public void loadAD()
        {
            Console.WriteLine("[GDT SDK] " + this + ": loadAD -> onADReceive");
            _listener.Invoke("onADReceive", new object[0]);
        }

        public void setRefresh(int seconds)
        {
            Console.WriteLine("[GDT SDK] " + this + ": setRefresh " + seconds);
        }

        public void setTranslationX(float x)
        {
            Console.WriteLine("[GDT SDK] " + this + ": setTranslationX " + x);
        }

        public void setTranslationY(float y)
        {
            Console.WriteLine("[GDT SDK] " + this + ": setTranslationY " + y);
        }

        public void destroy()
        {
            Console.WriteLine("[GDT SDK] " + this + ": destroy");
        }

        public override string ToString()
        {
            return "banner " + _posId;
        }
    }
}
