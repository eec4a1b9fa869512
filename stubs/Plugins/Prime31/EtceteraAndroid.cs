// Stand-in for Prime31's Etcetera plugin for Android: a device with every permission granted that records
// what it is asked to share and notify.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        /// <summary>What the game asked of the device, one entry a call, e.g. "cancelNotification(1)".</summary>
        public static readonly List<string> Calls = new List<string>();

        static int lastNotificationId;

        public static bool checkSelfPermission(string permission)
        {
            Calls.Add("checkSelfPermission(" + permission + ")");
            return true;
        }

        public static void shareImageWithNativeShareIntent(string pathToImage, string text) =>
            Calls.Add("shareImageWithNativeShareIntent(" + pathToImage + ", " + text + ")");

        /// <summary>Returns the new notification's id, for cancelNotification.</summary>
        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = ++lastNotificationId;
            Calls.Add("scheduleNotification(" + config.secondsFromNow + ", " + config.title + ", " + config.subtitle + ", " + config.tickerText + ") -> " + id);
            return id;
        }

        public static void cancelNotification(int notificationId) => Calls.Add("cancelNotification(" + notificationId + ")");

        public static void cancelAllNotifications() => Calls.Add("cancelAllNotifications()");
    }

    /// <summary>The base of Prime31's demo scripts.</summary>
    public class MonoBehaviourGUI : MonoBehaviour { }
}
