using UnityEngine;

namespace XAds.Utils
{
    public static class AndroidNativeUtil
    {
        private static AndroidJavaObject _activity;

        /// <summary>
        /// UnityPlayer.currentActivity.
        /// </summary>
        public static AndroidJavaObject activity
        {
            get
            {
                if (_activity == null)
                {
                    using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        _activity = player.GetStatic<AndroidJavaObject>("currentActivity");
                    }
                }
                return _activity;
            }
        }

        /// <summary>
        /// The activity's content view (android.R.id.content).
        /// </summary>
        public static AndroidJavaObject rootView
        {
            get { return activity.Call<AndroidJavaObject>("findViewById", 16908290); }
        }
    }
}
