// Stand-in for the Umeng analytics SDK, Umeng.Analytics (headless; not rebuilt: prints what it is asked; see README).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Umeng
{
    /// <summary>
    /// Each call only prints its arguments; nothing is recorded or sent to Umeng's analytics
    /// service.
    /// </summary>
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Console.WriteLine("[Umeng] start: appKey " + appKey + ", channel " + channelId);
        }

        public static void Event(string eventId, Dictionary<string, string> attributes)
        {
            Console.WriteLine("[Umeng] event " + eventId + " {" + string.Join(", ", attributes.Select(p => p.Key + ": " + p.Value)) + "}");
        }

        public static void onPause()
        {
            Console.WriteLine("[Umeng] onPause");
        }

        public static void onResume()
        {
            Console.WriteLine("[Umeng] onResume");
        }

        public static void onKillProcess()
        {
            Console.WriteLine("[Umeng] onKillProcess");
        }
    }
}
