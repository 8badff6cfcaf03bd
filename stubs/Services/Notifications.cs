// Stand-in for Unity's Mobile Notifications package, Unity.Notifications.Android (headless; not rebuilt:
// a scheduled notification is printed; see README).
using System;
using System.Globalization;

namespace Unity.Notifications.Android
{
    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
    }

    public class AndroidNotificationCenter
    {
        /// <summary>
        /// Prints the notification scheduled on the channel with that id.
        /// </summary>
        public static void SendNotificationWithExplicitID(AndroidNotification notification, string channelId, int id)
        {
            Console.WriteLine("[Notifications] scheduled on channel " + channelId + ", id " + id + ": \"" + notification.Title + "\" - \""
                + notification.Text + "\" at " + notification.FireTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
