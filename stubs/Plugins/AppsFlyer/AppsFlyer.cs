// Stand-in for the AppsFlyer attribution SDK: records the events it is asked to track.
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>The callers outside AnalyticsManager name it with no using, so it is in the global namespace.</summary>
public static class AppsFlyer
{
    /// <summary>One entry a tracked event: "name {json of the values}"; each is also logged.</summary>
    public static readonly List<string> Calls = new List<string>();

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Calls.Add(eventName + " " + JsonConvert.SerializeObject(eventValues));
        UnityEngine.Debug.Log("AppsFlyer.trackRichEvent " + Calls[Calls.Count - 1]);
    }
}

namespace AppsFlyerSDK
{
    /// <summary>The standard event names and parameter keys.</summary>
    public static class AFInAppEvents
    {
        public const string PURCHASE = "af_purchase";
        public const string CURRENCY = "af_currency";
        public const string REVENUE = "af_revenue";
        public const string QUANTITY = "af_quantity";
    }
}
