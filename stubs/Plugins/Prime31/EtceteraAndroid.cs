// Stand-in for Prime31's Etcetera plugin for Android: a device whose permissions are DevicePermissions'
// (all granted by default) and that records what it is asked to share and notify.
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
        /// <summary>What the game asked of the device, one entry a call, e.g. "cancelNotification(1)"; each is also logged.</summary>
        public static readonly List<string> Calls = new List<string>();

        static void Record(string call)
        {
            Calls.Add(call);
            Debug.Log("EtceteraAndroid." + call);
        }

        static int lastNotificationId;

        public static bool checkSelfPermission(string permission)
        {
            Record("checkSelfPermission(" + permission + ")");
            return DevicePermissions.IsGranted(permission);
        }

        public static void shareImageWithNativeShareIntent(string pathToImage, string text) =>
            Record("shareImageWithNativeShareIntent(" + pathToImage + ", " + text + ")");

        /// <summary>Returns the new notification's id, for cancelNotification.</summary>
        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = ++lastNotificationId;
            Record("scheduleNotification(" + config.secondsFromNow + ", " + config.title + ", " + config.subtitle + ", " + config.tickerText + ") -> " + id);
            return id;
        }

        public static void cancelNotification(int notificationId) => Record("cancelNotification(" + notificationId + ")");

        public static void cancelAllNotifications() => Record("cancelAllNotifications()");
    }

    /// <summary>The base of Prime31's demo scripts.</summary>
    public class MonoBehaviourGUI : MonoBehaviour { }
}
