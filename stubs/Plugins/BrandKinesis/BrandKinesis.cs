// Stand-in for the BrandKinesis engagement SDK: records the events, pages, activities and user info it is sent.
using System.Collections.Generic;

namespace BrandKinesis
{
    public static class BrandKinesis
    {
        /// <summary>Shown activity types; the game only passes -1 (any).</summary>
        public enum ActivityType { }

        /// <summary>What the game sent, one entry a call, e.g. "CreateEvent(TapOnFreeCoins, {})"; each is also logged.</summary>
        public static readonly List<string> Calls = new List<string>();

        static void Record(string call)
        {
            Calls.Add(call);
            UnityEngine.Debug.Log("BrandKinesis." + call);
        }

        public static void StartBrandKinesisEngine() => Record("StartBrandKinesisEngine()");

        public static void CreateEvent(string json, string eventName) => Record("CreateEvent(" + eventName + ", " + json + ")");

        public static void createPageViewEvent(string pageName, string json) => Record("createPageViewEvent(" + pageName + ", " + json + ")");

        public static void ShowActivity(ActivityType activityType, string tag) => Record("ShowActivity(" + (int)activityType + ", " + tag + ")");

        public static void SetUserInfo(string json) => Record("SetUserInfo(" + json + ")");

        public static void Terminate() => Record("Terminate()");

        public static void SendPushPayload(string json) => Record("SendPushPayload(" + json + ")");
    }
}

namespace BrandKinesis.Json
{
    // Imported by AnalyticsManager, which takes nothing from it (its Json is MiniJSON's): a marker declares it.
    internal static class BrandKinesisJsonNamespaceMarker { }
}
