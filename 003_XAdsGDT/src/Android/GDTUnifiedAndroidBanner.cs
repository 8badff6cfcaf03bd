/*
 * Wraps one native unified banner view, which the first Load or SetRefreshInternal call builds
 * lazily on the Android UI thread. A Java listener proxy forwards receive and no-ad events to
 * OnADReceive and OnNoAD, which fire the pending load callback once with null or the error text.
 * Show adds the view to the root view and then runs the position request so the owner can place
 * it. Hide removes the view, and Destroy removes it and destroys the native view. Most view work
 * is posted through runOnUiThread. After Destroy has run, Load, Show, SetRefreshInternal and
 * Destroy log an error and return, while Hide just returns.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using XAds.Utils;


namespace XAds.GDT.Android
{
    public class GDTUnifiedAndroidBanner : IGDTBanner
    {
        private const string BANNER_CLASS_NAME = "com.qq.e.ads.banner2.UnifiedBannerView";
        private AndroidJavaObject _banner;
        private string _appID;
        private string _posID;
        private UnityAction<string> _loadCallback;
        private bool _isAdLoaded;
        private bool _isDestroyed;
        /// <summary>
        /// Tracks whether the view is attached to the root view, so Show never adds it twice.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// Invoked after each Show attaches the view, so positioning happens once the view is in
        /// the layout.
        /// </summary>
        private UnityAction _onCalculatePosition;

        /// <summary>
        /// Method names must match the Java listener interface, because the proxy dispatches by
        /// name; most events only log.
        /// </summary>
        public class BannerADListener : AndroidJavaProxy
        {
            private Action<int, string> _onNOAD;
            private Action _onADReceiv;

            public BannerADListener(Action<int, string> onNOAD, Action onADReceiv) : base("com.qq.e.ads.banner2.UnifiedBannerADListener")
            {
                _onNOAD = onNOAD;
                _onADReceiv = onADReceiv;
            }

            private void onNoAD(AndroidJavaObject error)
            {
                var errorCode = error.Call<int>("getErrorCode");
                var errorMsg = error.Call<string>("getErrorMsg");
                Debug.LogWarningFormat("[GDT] OnNOAD,errorCode = {0},errorMsg = {1}", errorCode, errorMsg);
                _onNOAD?.Invoke(errorCode, errorMsg);
            }

            /// <summary>
            /// Invoked from onADExposure; the banner sets it to an empty action.
            /// </summary>
            public UnityAction eventAdExposure { get; set; }

            public void onADReceive()
            {
                Debug.Log("[GDT] Receive AD");
                _onADReceiv?.Invoke();
            }

            public void onADOpenOverlay()
            {
                Debug.Log("[GDT] onADOpenOverlay");
            }

            public void onADLeftApplication()
            {
                Debug.Log("[GDT] onADLeftApplication");
            }

            public void onADExposure()
            {
                Debug.Log("[GDT] onADExposure");
                if(eventAdExposure != null)
                {
                    eventAdExposure();
                }
            }

            public void onADClosed()
            {
                Debug.Log("[GDT] onADClosed");
            }

            public void onADCloseOverlay()
            {
                Debug.Log("[GDT] onADCloseOverlay");
            }

            public void onADClicked()
            {
                Debug.Log("[GDT] onADClicked");
            }
        }

        public GDTUnifiedAndroidBanner(string appID, string posID)
        {
            _appID = appID;
            _posID = posID;
            Debug.LogFormat("new GDTUnifiedBanner appId = {0},posId = {1}", appID, posID);
        }

        /// <summary>
        /// Called only inside runnables posted to the UI thread, so the view is created there, as
        /// Android views require; later calls reuse the same view.
        /// </summary>
        private AndroidJavaObject CreateBannerIfNeed()
        {
            if(_banner == null)
            {
                _banner = new AndroidJavaObject(BANNER_CLASS_NAME, AndroidNativeUtil.activity, _appID, _posID, new BannerADListener(
                    onNOAD: (code, err) => OnNoAD(code, err),
                    onADReceiv: () => OnADReceive())
                {
                    eventAdExposure = () => {
                    }
                });
            }
            return _banner;
        }

        private void OnADReceive()
        {
            _isAdLoaded = true;
            // Copying and clearing the callback makes each one fire once, even if more receive
            // events keep arriving.
            var loadCallback = _loadCallback;
            _loadCallback = null;
            if(loadCallback != null)
                loadCallback(null);
        }

        private void OnNoAD(int errCode, string err)
        {
            // Marks the banner as not loaded. The callback gets only the message; the listener
            // logs the code.
            _isAdLoaded = false;
            var loadCallback = _loadCallback;
            _loadCallback = null;

            if(loadCallback != null)
                loadCallback(err);
        }

        public void SetRefreshInternal(int intervalSeconds)
        {
            if(_isDestroyed)
            {
                Debug.LogError("[GDT] Banner already destroyed");
                return;
            }

            RunUiThread(() =>
            {
                var adView = CreateBannerIfNeed();
                // The interval is passed through in seconds, and the view is created here if no
                // Load has run yet.
                adView.Call("setRefresh", intervalSeconds);
            });
        }

        private static void RunUiThread(UnityAction action)
        {
            // Posts the action to the Android UI thread, where it runs later rather than before
            // this call returns.
            AndroidNativeUtil.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                action();
            }));
        }

        public void Load(UnityAction<string> callback)
        {
            if(_isDestroyed)
            {
                Debug.LogError("[GDT] Banner already destroyed");
                return;
            }
            // Stored before the post so the receive event can find it. A second Load before the
            // first completes replaces the earlier callback, which then never fires.
            _loadCallback = callback;
            AndroidNativeUtil.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                var adView = CreateBannerIfNeed();
                adView.Call("loadAD");
            }));
        }

        public bool isVisible => _isVisible;

        public int width => Screen.width;

        /// <summary>
        /// Derived from the screen width: a 1080 pixel wide screen gives 1080 / 6.4 = 168.75, which
        /// is truncated to 168.
        /// </summary>
        public int height => (int)(width / 6.4f);

        /// <summary>
        /// Moves the view by translation and does nothing before the view is created.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            if(_banner == null)
            {
                return;
            }
            _banner.Call("setTranslationX", (float)x);
            _banner.Call("setTranslationY", (float)y);
        }

        public void SetPositionCalculateRequest(UnityAction onRequestCalculatePosition)
        {
            _onCalculatePosition = onRequestCalculatePosition;
        }

        public void Show()
        {
            if(_isDestroyed)
            {
                Debug.LogError("[GDT] Banner already destroyed");
                return;
            }

            AndroidNativeUtil.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                if(_banner == null)
                {
                    Debug.LogError("[GDT] call load first");
                    return;
                }
                // The visibility flag stops a repeated Show from adding the same view to the root
                // view a second time.
                if(!_isVisible)
                {
                    AndroidNativeUtil.rootView.Call("addView", _banner);
                }
                _isVisible = true;
                if(_onCalculatePosition != null)
                {
                    _onCalculatePosition();
                }
            }));
        }

        /// <summary>
        /// Must run on the UI thread; Hide and Destroy post it there. It clears the flag so a later
        /// Show attaches the view again.
        /// </summary>
        private void HideRaw()
        {
            if(_isDestroyed)
            {
                Debug.LogError("[GDT] Banner already destroyed");
                return;
            }

            if(_banner == null)
            {
                return;
            }

            _isVisible = false;
            AndroidNativeUtil.rootView.Call("removeView", _banner);
        }

        public void Hide()
        {
            if(_isDestroyed) { return; }
            AndroidNativeUtil.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                HideRaw();
            }));
        }

        public void Destroy()
        {
            if(_isDestroyed)
            {
                Debug.LogError("[GDT] Banner already destroyed");
                return;
            }

            AndroidNativeUtil.activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                HideRaw();
                if(_banner != null)
                {
                    _banner.Call("destroy");
                    _banner = null;
                    // The destroyed flag is set here, inside the posted runnable, so calls made
                    // before the runnable runs still see the banner as live.
                    _isDestroyed = true;
                }
            }));
        }
    }
}
