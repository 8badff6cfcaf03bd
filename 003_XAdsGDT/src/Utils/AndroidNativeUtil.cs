/*
 * Reaches the Android activity and its content view through Unity's Java bridge.
 */
using UnityEngine;

namespace XAds.Utils
{
    public static class AndroidNativeUtil
    {
        /// <summary>
        /// UnityPlayer.currentActivity.
        /// </summary>
        public static AndroidJavaObject activity
        {
            get
            {
                // The UnityPlayer class handle is disposed when this block ends, but the returned
                // activity object is not, and each read of the property asks the bridge again.
                using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    return player.GetStatic<AndroidJavaObject>("currentActivity");
                }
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
