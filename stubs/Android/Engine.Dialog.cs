// Stand-in host API (not Unity's): answers the native dialog that the Android stand-in shows (see README).
using UnityEngine.AndroidStandIns;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>
        /// Answers the open native dialog with its positive or negative button; false if none is open.
        /// </summary>
        public static bool AnswerDialog(bool positive)
        {
            var dialog = AlertDialog.open;
            dialog?.Click(positive);
            return dialog != null;
        }
    }
}
