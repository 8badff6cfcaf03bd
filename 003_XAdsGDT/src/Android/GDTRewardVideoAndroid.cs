/*
 * Drives one native reward video ad through a Java listener proxy. Load records a completion
 * callback and asks the native object to load, and the listener's load or error event fires that
 * callback once and then clears it. Show records the show options and asks for the ad. The show
 * event then fires onShowBegin and starts loading the next video, and the close event tells
 * onClose whether a reward event came between show and close. The _loading flag sends an error to
 * the pending load only, not to the video on screen.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using XAds.Utils;

namespace XAds.GDT.Android
{
    public class GDTRewardVideoAndroid : GDTRewardVideo
    {
        private AndroidJavaObject _rewardVideo;
        /// <summary>
        /// Set by the load event; isReady also checks expiry and whether the native ad has already
        /// been shown.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// True from a native load request until its load or error event arrives; the error handler
        /// reads it to decide where the error goes.
        /// </summary>
        private bool _loading;
        private UnityAction<string> _loadCompleteAction;
        private RewardVideoShowOptions _showOptions;

        public GDTRewardVideoAndroid(string appId, string posId)
        {
            var listener = new ADListener();
            listener.eventVideoLoaded += () =>
            {
                Debug.LogFormat("GDT reward video loaded");
                _loaded = true;
                _loading = false;
                if(_loadCompleteAction != null)
                {
                    // The callback is copied and cleared before it is called, so a callback that
                    // starts another Load can install its new callback without it being wiped
                    // afterwards.
                    var onComplete = _loadCompleteAction;
                    _loadCompleteAction = null;
                    onComplete(null);
                }
            };
            listener.eventError += (code, err) =>
            {
                Debug.LogFormat("GDT Reward video error, code = {0} ,reason = {1}", code, err);
                // An error while a load is pending is the load's, such as the reload started by
                // a show; the video being shown still closes with its reward.
                var loadError = _loading;
                _loading = false;
                if(_loadCompleteAction != null)
                {
                    var onComplete = _loadCompleteAction;
                    _loadCompleteAction = null;
                    onComplete(err);
                }

                if(_showOptions != null && !loadError)
                {
                    var options = _showOptions;
                    _showOptions = null;
                    if(options.onError != null)
                    {
                        options.onError(err);
                    }
                }
            };
            listener.eventVideoShow += () =>
             {
                 if(_showOptions != null)
                 {
                     if(_showOptions.onShowBegin != null)
                     {
                         _showOptions.onShowBegin();
                     }
                 }
                 // Preloads the next video as soon as this one is on screen, because a shown ad no
                 // longer counts as ready through hasShown.
                 Load(null);
             };

            listener.eventVideoClose += hasReward =>
            {
                // Options are cleared before onClose runs, so a Show made from inside onClose
                // keeps its own options.
                var options = _showOptions;
                _showOptions = null;
                if(options != null && options.onClose != null)
                {
                    options.onClose(hasReward);
                }
            };

            bool volumeOn = false;
            Debug.LogFormat("[GDT] CreateRewardVideo appId = {0},posId = {1}", appId, posId);
            // AndroidJavaProxy routes each Java interface call to the listener method with the
            // same name, so renaming those methods stops the events.
            _rewardVideo = new AndroidJavaObject("com.qq.e.ads.rewardvideo.RewardVideoAD",
               AndroidNativeUtil.activity,
               appId,
               posId,
               listener,
               volumeOn);
        }

        public void Load(UnityAction<string> completeAction)
        {
            // A video that is already ready completes at once, with no native call.
            if(isReady)
            {
                completeAction(null);
                return;
            }

            Debug.Log("[GDT] Load rewardVideo");
            _loadCompleteAction = completeAction;
            _loading = true;
            _rewardVideo.Call("loadAD");
        }

        public void Show(RewardVideoShowOptions options)
        {
            _showOptions = options;
            _rewardVideo.Call("showAD");
        }

        internal class ADListener : AndroidJavaProxy
        {
            private Action<int, string> _onNOAD;
            private Action _onADReceiv;
            private bool _getReward;

            public event Action eventVideoCached;
            public event Action eventVideoLoaded;
            public event UnityAction eventVideoShow;
            public event Action<bool> eventVideoClose;
            public event Action<int, string> eventError;

            public ADListener() : base("com.qq.e.ads.rewardvideo.RewardVideoADListener")
            {
            }

            public void onADLoad()
            {
                eventVideoLoaded?.Invoke();
            }

            public void onVideoCached()
            {
                eventVideoCached?.Invoke();
            }

            public void onADShow()
            {
                // Reset on each show, so a reward from an earlier video does not mark this one as
                // rewarded.
                _getReward = false;
                eventVideoShow?.Invoke();
            }

            public void onADExpose()
            {
            }

            public void onReward()
            {
                _getReward = true;
            }

            public void onADClick()
            {
            }

            public void onVideoComplete()
            {
            }

            public void onADClose()
            {
                // Reports true only if onReward ran after the latest onADShow.
                eventVideoClose?.Invoke(_getReward);
            }

            public void onError(AndroidJavaObject aderror)
            {
                // The error object is queried only when a handler is attached.
                if(eventError != null)
                {
                    //错误码
                    int code = aderror.Call<int>("getErrorCode");
                    //错误信息
                    string message = aderror.Call<string>("getErrorMsg");

                    eventError(code, message);
                }
            }
        }

        public bool isReady
        {
            // Each read calls into Java twice: once for hasShown and once through isExpired.
            get { return isLoaded && !isExpired && !hasShown; }
        }

        public bool isLoaded
        {
            get { return _loaded; }
        }

        public bool hasShown
        {
            get { return _rewardVideo.Call<bool>("hasShown"); }
        }

        public long expireTime
        {
            get { return _rewardVideo.Call<long>("getExpireTimestamp"); }
        }

        public bool isExpired
        {
            get
            {
                using(AndroidJavaClass systemClock = new AndroidJavaClass("android.os.SystemClock"))
                {
                    // The video counts as expired 1000 ms before the native timestamp. With a
                    // timestamp of 50000 and a clock of 49500, 49500 > 49000, so the video is
                    // expired and not ready.
                    return systemClock.CallStatic<long>("elapsedRealtime") > expireTime - 1000;
                }
            }
        }
    }
}
