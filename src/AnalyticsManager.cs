/*
 * A static wrapper that sends events and user attributes to the BrandKinesis SDK, and forwards
 * selected events to AppsFlyer. StartAnalyticsManager asks for the advertising ID asynchronously
 * and starts the engine; the ID lands in advertisingId whenever the callback runs. All
 * FireAnalyticsEvent overloads funnel into the five-argument one, which sends the trimmed name
 * with the parameters serialized by MiniJSON. The user-info methods build small objects or
 * dictionaries, turn them into JSON and pass the result to SetUserInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using BrandKinesis.Json;
using AppsFlyerSDK;

public class AnalyticsManager : MonoBehaviour {
    #region BrandKinesis
    private static bool isIntialized;
    public static string advertisingId;
    private static string flurryApiKeyIOS_Sandbox = "FLURRY_API_KEY_IOS_SANDBOX";
    private static string flurryApiKeyAndroid_Sandbox = "FLURRY_API_KEY_ANDROID_SANDBOX";
    private static string flurryApiKeyIOS = "FLURRY_API_KEY_IOS";
    private static string flurryApiKeyAndroid = "FLURRY_API_KEY_ANDROID";
    static Application.AdvertisingIdentifierCallback advertisingIdCallback;
    public static void StartAnalyticsManager() {
        // Created once and cached in the static field, so repeated starts reuse the same delegate.
        if (advertisingIdCallback == null) {
            advertisingIdCallback = (string advertisingId, bool trackingEnabled, string errorMsg) =>
             {
                 // The lambda parameter shadows the static field, so the class-qualified name is
                 // needed to store the value.
                 AnalyticsManager.advertisingId = advertisingId;
             };
        }

        Application.RequestAdvertisingIdentifierAsync(advertisingIdCallback);
        BrandKinesis.BrandKinesis.StartBrandKinesisEngine();
        
    }
    public static void Init() {
        isIntialized = true;
    }

    public static void FireAnalyticsEvent(string EventName, Dictionary<string,object> param) {
        FireAnalyticsEvent(EventName, null, null, null, param);
    }
    public static void FireAnalyticsEvent(string EventName, string Category, Dictionary<string, object> param) {
        FireAnalyticsEvent(EventName, Category, null,null, param);
    }
    public static void FireAnalyticsEvent(string EventName, string Category, string SubCategory, Dictionary<string, object> param) {
        FireAnalyticsEvent(EventName, Category, SubCategory,null, param);
    }

    public static void FireAnalyticsEvent(string EventName, string Category, string SubCategory, string SubSubCategory, Dictionary<string, object> param) {
        // Trimming means " Login " and "Login" create the same event.
        EventName = EventName.Trim();
        string json = Json.Serialize(param);
        BrandKinesis.BrandKinesis.CreateEvent(json,EventName);
    }

    /// <summary>
    /// Only "Purchase" reaches AppsFlyer. Every other name, ShareTrade included, leaves result
    /// false and sends nothing.
    /// </summary>
    public static void FireAppsflyerEvent(string EventName, Dictionary<string, object> param) {

        bool result = true;

        string name = EventName;
        Dictionary<string, string> extraParams = new Dictionary<string, string>();
        switch (EventName) {
            case "ShareTrade":
                result = false;
                break;
           
            case "Purchase":
                // Currency is fixed to USD. Price becomes revenue and CoinBalance becomes
                // quantity, each only when present, as strings. For example, Price 4.99 with
                // CoinBalance 500 gives revenue "4.99" and quantity "500".
                extraParams.Add(AFInAppEvents.CURRENCY, "USD");
                if (param.ContainsKey("Price")) {
                    extraParams.Add(AFInAppEvents.REVENUE, param["Price"].ToString());
                }
                if (param.ContainsKey("CoinBalance")) {
                    extraParams.Add(AFInAppEvents.QUANTITY, param["CoinBalance"].ToString());
                }
                name = AFInAppEvents.PURCHASE;
                break;
           
            default:
                result = false;
                break;

        }

        if (result) {
            AppsFlyer.trackRichEvent(name, extraParams);
        }

    }

    public static void FirePage(string pageName) {
        BrandKinesis.BrandKinesis.createPageViewEvent(pageName, "{}");
    }

    public static void FireActivity(string tagName) {

        BrandKinesis.BrandKinesis.ShowActivity((BrandKinesis.BrandKinesis.ActivityType)(-1), tagName);
    }

    public static void FireUserInfo(UserDetailsResponseModel userDetails, string token, bool isVip, bool isRegisteredUser, bool isLogout, string languageCode) {
        BrandKinesisUserInfo brandKinesisInfo = new BrandKinesisUserInfo(userDetails, token, isVip, isRegisteredUser, isLogout, languageCode);
        
        // JsonUtility writes public fields by name, so the info classes' field names become the
        // attribute keys.
        string json = JsonUtility.ToJson(brandKinesisInfo);
        BrandKinesis.BrandKinesis.SetUserInfo(json);
    }

    public static void FireUserBattlePackInfo(int rank, int won, int lost)
    {

        BrandKinesisBattleInfo brandKinesisInfo = new BrandKinesisBattleInfo(rank, won, lost);

        string json = JsonUtility.ToJson(brandKinesisInfo);
        BrandKinesis.BrandKinesis.SetUserInfo(json);


    }
    public static void FireUserSettingsInfo(bool notificationStatus, bool soundStatus)
    {
        // The constructor takes sound first, so the arguments are swapped here. For example,
        // (true, false) gives notificationStatus true and soundStatus false.
        BrandKinesisSettingsInfo brandKinesisInfo = new BrandKinesisSettingsInfo(soundStatus,notificationStatus);
        string json = JsonUtility.ToJson(brandKinesisInfo);
        BrandKinesis.BrandKinesis.SetUserInfo(json);
    }

    public static void BrandKinesisTerminate() {
        BrandKinesis.BrandKinesis.Terminate();
    }

    public static void SendPushPayload(string json) {
        BrandKinesis.BrandKinesis.SendPushPayload(json);
    }

    #endregion

    public static void FireUserChatInfo(string participationInForumchat, string participationInPrivatechat) {
        Dictionary<string, string> extraParams = new Dictionary<string, string>();
        extraParams.Add("participationInForumchat", participationInForumchat);
        extraParams.Add("participationInPrivatechat", participationInPrivatechat);

        // MiniJSON is used because JsonUtility does not serialize Dictionary types.
        string json = Json.Serialize(extraParams);
        BrandKinesis.BrandKinesis.SetUserInfo(json);
    }
    public static void FireUserSeasonalPosition(int seasonalPosition)
    {
        Dictionary<string, int> extraParams = new Dictionary<string, int>();
        extraParams.Add("seasonalPosition", seasonalPosition);

        string json = Json.Serialize(extraParams);
        BrandKinesis.BrandKinesis.SetUserInfo(json);
    }
}

/// <summary>
/// Serialized with JsonUtility, so each field name is sent as an attribute key, for example
/// {"PackWar_Rank":3,"PackWar_BattlesWon":10,"PackWar_BattlesLost":4}; renaming a field changes the
/// key.
/// </summary>
class BrandKinesisBattleInfo
{
    public int PackWar_Rank;

	public int PackWar_BattlesWon;

	public int PackWar_BattlesLost;

	public BrandKinesisBattleInfo(int rank, int won, int lost)
	{
		this.PackWar_Rank = rank;
		this.PackWar_BattlesWon = won;
		this.PackWar_BattlesLost = lost;
	}
}
class BrandKinesisSettingsInfo
{
    public bool notificationStatus;

    public bool soundStatus;
    
    /// <summary>
    /// Sound comes before notification in this parameter list, the reverse of the field order.
    /// </summary>
    public BrandKinesisSettingsInfo(bool _soundStatus, bool _notificationstatus)
    {
        this.notificationStatus = _notificationstatus;
        this.soundStatus = _soundStatus;
    }
}
