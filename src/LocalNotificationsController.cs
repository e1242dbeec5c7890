/*
 * Schedules daily-gift reminders while the app is in the background and cancels them when it
 * returns. IDs of scheduled notifications are collected in androidNotificationsId and saved to
 * PlayerPrefs on pause, so Awake can reload them and Start can cancel them on a later launch. Only
 * the first instance survives scene loads, and any later one destroys its own component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalNotificationsController : MonoBehaviour
{
	public static LocalNotificationsController instance { get; set; }

    private const int AMOUNT_OF_NOTIFICATIONS = 6;

    //Android
    private List<int> androidNotificationsId;

    void Awake(){
        if (instance == null) {
            instance = this;

            androidNotificationsId = GetScheduledNotificaions();

            DontDestroyOnLoad(this);
        } else {
            Destroy(this);
        }
    }

    void Start ()
    {
        CancelNotifications();
    }

    private void SendDailyGiftNotification(System.TimeSpan timeBeforePush){
        string tempDescription = "Enjoy your daily bonus! Get " + GiftMenuBehaviour.GIFT_LIFES_AMOUNT + " extra lives for free!";

        LocalNotification.SendNotification(GetAndroidNotificationId(), timeBeforePush, Application.productName, tempDescription, new Color32(0xff, 0x44, 0x44, 255), true, true, true, "app_icon");
    }

    private void GenerateGiftNotifications(){
        if (System.DateTime.Now.Hour < GiftMenuBehaviour.HOUR_FOR_GIFT){
            // Only whole hours count and minutes are ignored. If HOUR_FOR_GIFT were 10, at 8:45
            // this fires in 2 hours, at 10:45.
            System.TimeSpan tempNotificationTime = System.TimeSpan.FromHours(GiftMenuBehaviour.HOUR_FOR_GIFT - System.DateTime.Now.Hour);
            SendDailyGiftNotification(tempNotificationTime);
        }

        for (int i = 0; i < AMOUNT_OF_NOTIFICATIONS; i++){
            // One notice follows per day for six days, starting tomorrow. At 8:45 with hour 10,
            // the delays are 26, 50, 74, 98, 122 and 146 hours.
            System.TimeSpan tempNotificationTime = System.TimeSpan.FromHours(24 - System.DateTime.Now.Hour + GiftMenuBehaviour.HOUR_FOR_GIFT + 24 * i);
            SendDailyGiftNotification(tempNotificationTime);
        }
    }

    private void CancelNotifications(){
        LocalNotification.ClearNotifications();

        foreach (int androidId in androidNotificationsId)
        {
            LocalNotification.CancelNotification(androidId);
        }

        androidNotificationsId.Clear();
    }

    void OnApplicationPause(bool pause){
        if (pause)
        {
            // Reminders are on unless notificSave was stored as 0, and a missing key counts as on.
            if (PlayerPrefs.GetInt("notificSave", 1) != 0)
            {
                GenerateGiftNotifications();
                // Saved after scheduling so Awake on a later launch can reload the IDs and Start
                // can cancel them.
                SetScheduledNotificaions(androidNotificationsId);
            }
        }
        else
        {
            CancelNotifications();
        }
    }

    #region android / ios utility functions
    private int GetAndroidNotificationId(){
        // Unity's integer Random.Range excludes int.MaxValue. Each ID is recorded so it can be
        // cancelled later.
        var id = UnityEngine.Random.Range(0, int.MaxValue);
        androidNotificationsId.Add(id);
        return id;
    }

    private List<int> GetScheduledNotificaions()
    {
        // Parses pipe-separated ints and drops empty pieces, so an empty string yields an empty
        // list.
        return PlayerPrefs.HasKey("AndroidNotificationIdList") ? PlayerPrefs.GetString("AndroidNotificationIdList").Split('|').Where(i => i != string.Empty).Select(int.Parse).ToList() : new List<int>();
    }

    private void SetScheduledNotificaions(List<int> scheduledNotificaions)
    {
        PlayerPrefs.SetString("AndroidNotificationIdList", string.Join("|", scheduledNotificaions.Select(i => i.ToString()).ToArray()));
    }
    #endregion
}
