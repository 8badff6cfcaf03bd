/*
 * Shows a modal two-button Android alert dialog and routes the tapped button back to C# callbacks.
 * Display builds the dialog on the activity's UI thread, and one ClickListener proxy, holding the
 * options, serves both buttons.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MS.NativeDialog
{
    public class DialogDisplayOptions
    {
        public string title;
        public string message;
        public string positiveLabel;
        public string negativeLabel;
        public UnityAction onPositive;
        public UnityAction onNegative;
    }

    /// <summary>
    /// The platform's dialog: an Android alert dialog with two buttons, reached through the Java bridge.
    /// </summary>
    public static class NativeDialogManager
    {
        /// <summary>
        /// Implements the Java OnClickListener interface; Android calls onClick by name, so the
        /// method's name and parameters must match that interface.
        /// </summary>
        private class ClickListener : AndroidJavaProxy
        {
            private DialogDisplayOptions _options;

            public ClickListener(DialogDisplayOptions options) : base("android.content.DialogInterface$OnClickListener")
            {
                _options = options;
            }

            /// <summary>
            /// which tells the buttons apart, and any value other than -1 runs onNegative.
            /// </summary>
            public void onClick(AndroidJavaObject dialog, int which)
            {
                // -1 is DialogInterface.BUTTON_POSITIVE
                (which == -1 ? _options.onPositive : _options.onNegative)();
            }
        }

        public static void Display(DialogDisplayOptions options)
        {
            var activity = XAds.Utils.AndroidNativeUtil.activity;
            // Android views must be created on the UI thread, so everything is built inside the
            // runnable rather than on Unity's thread.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                var listener = new ClickListener(options);
                var builder = new AndroidJavaObject("android.app.AlertDialog$Builder", activity);
                builder.Call<AndroidJavaObject>("setTitle", options.title);
                builder.Call<AndroidJavaObject>("setMessage", options.message);
                builder.Call<AndroidJavaObject>("setPositiveButton", options.positiveLabel, listener);
                builder.Call<AndroidJavaObject>("setNegativeButton", options.negativeLabel, listener);
                // With cancelling turned off, the back key and outside taps don't dismiss the
                // dialog, so one of the two callbacks is the only way out.
                builder.Call<AndroidJavaObject>("setCancelable", false);
                builder.Call<AndroidJavaObject>("create").Call("show");
            }));
        }
    }
}
