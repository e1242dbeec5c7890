// Stand-in for the device's local notification service: keeps the schedule and prints one line
// for each call.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    private static Dictionary<int, string> scheduled = new Dictionary<int, string>();

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        scheduled[id] = message;
        Debug.Log("Notification " + id + " in " + delay.TotalHours + " h: " + message);
    }

    public static void CancelNotification(int id)
    {
        scheduled.Remove(id);
        Debug.Log("Notification " + id + " cancelled");
    }

    public static void ClearNotifications()
    {
        Debug.Log("Notifications: shown ones cleared, " + scheduled.Count + " scheduled");
    }
}
