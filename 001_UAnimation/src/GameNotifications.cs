/*
 * Schedules an Android wheel reminder twelve hours after AppData's next-day zero time, with
 * localized title and text. It uses explicit ID 1 on the "default" channel, so each new schedule
 * replaces the previous reminder instead of adding another. hasPermission always returns true.
 */
using XLocalize;
using System;
using Unity.Notifications.Android;

public class GameNotifications
{
    static DateTime GetNextFireTime()
    {
        return AppData.GetNextDayZeroTime() + new TimeSpan(12, 0, 0);
    }

    public static void AddWheelNotification()
    {
        var notification = new AndroidNotification();
        notification.Title = Localize.GetValue("spin_push_title");
        notification.Text = Localize.GetValue("spin_push_content");
        notification.FireTime = GetNextFireTime();

        AndroidNotificationCenter.SendNotificationWithExplicitID(notification, "default", 1);
    }

    public static bool hasPermission
    {
        get
        {
            return true;
        }
    }
}
