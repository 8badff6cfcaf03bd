// Stand-in for Android behind Unity's Java bridge: UnityPlayer.currentActivity, the activity, its content view,
// SystemClock and the alert dialog (headless; Android is not rebuilt; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.AndroidStandIns
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    internal static class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();
    }

    /// <summary>
    /// The game's activity: runs UI work at once; its content view (android.R.id.content) is a FrameLayout.
    /// </summary>
    internal sealed class Activity
    {
        readonly FrameLayout _content = new FrameLayout();

        public void runOnUiThread(AndroidJavaRunnable runnable)
        {
            runnable();
        }

        /// <summary>
        /// The content view (the callers ask for android.R.id.content, 16908290).
        /// </summary>
        public object findViewById(int id)
        {
            return _content;
        }
    }

    /// <summary>
    /// A view group that takes views; prints what is added and removed.
    /// </summary>
    internal sealed class FrameLayout
    {
        readonly List<object> _children = new List<object>();

        public void addView(object view)
        {
            _children.Add(view);
            Console.WriteLine("[Android] content view: addView " + view);
        }

        public void removeView(object view)
        {
            if (_children.Remove(view))
            {
                Console.WriteLine("[Android] content view: removeView " + view);
            }
        }
    }

    [JavaClass("android.os.SystemClock")]
    internal static class SystemClock
    {
        /// <summary>
        /// Milliseconds since boot: the engine's time.
        /// </summary>
        public static long elapsedRealtime()
        {
            return (long)(Time._time * 1000);
        }
    }

    /// <summary>
    /// Builds an AlertDialog; each setter returns the builder.
    /// </summary>
    [JavaClass("android.app.AlertDialog$Builder")]
    internal sealed class AlertDialogBuilder
    {
        readonly AlertDialog _dialog = new AlertDialog();

        public AlertDialogBuilder(Activity context)
        {
        }

        public AlertDialogBuilder setTitle(string title)
        {
            _dialog.title = title;
            return this;
        }

        public AlertDialogBuilder setMessage(string message)
        {
            _dialog.message = message;
            return this;
        }

        public AlertDialogBuilder setPositiveButton(string text, AndroidJavaProxy listener)
        {
            _dialog.positive = text;
            _dialog.positiveListener = listener;
            return this;
        }

        public AlertDialogBuilder setNegativeButton(string text, AndroidJavaProxy listener)
        {
            _dialog.negative = text;
            _dialog.negativeListener = listener;
            return this;
        }

        public AlertDialogBuilder setCancelable(bool cancelable)
        {
            return this;
        }

        public AlertDialog create()
        {
            return _dialog;
        }
    }

    /// <summary>
    /// A dialog with two buttons: printed when shown, answered by Engine.AnswerDialog.
    /// </summary>
    internal sealed class AlertDialog
    {
        internal static AlertDialog open;
        internal string title, message, positive, negative;
        internal AndroidJavaProxy positiveListener, negativeListener;

        public void show()
        {
            open = this;
            Console.WriteLine("[Android] dialog shown: \"" + title + "\" - \"" + message + "\" buttons: positive \"" + positive + "\", negative \"" + negative + "\"");
        }

        /// <summary>
        /// Closes the dialog and calls the button's listener: onClick(dialog, -1 positive / -2 negative).
        /// </summary>
        internal void Click(bool isPositive)
        {
            open = null;
            Console.WriteLine("[Android] dialog answered: " + (isPositive ? positive : negative));
            var listener = isPositive ? positiveListener : negativeListener;
            listener.Invoke("onClick", new object[] { new AndroidJavaObject(GetType(), this), isPositive ? -1 : -2 });
        }
    }
}
