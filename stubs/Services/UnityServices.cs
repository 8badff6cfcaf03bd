// Stand-in for Unity Analytics (UnityEngine.Analytics) and Unity Ads (UnityEngine.Advertisements)
// (headless; the services are not rebuilt: events are printed, ads are not supported; see README).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Prints the event with its data.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("[Unity Analytics] event " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}");
        }
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        /// <summary>
        /// False: no Unity Ads here.
        /// </summary>
        public static bool isSupported
        {
            get { return false; }
        }
    }
}
