/*
 * Schedules and cancels Android local notifications through EtceteraAndroid, keeps the push token,
 * and routes push payloads to analytics and deep linking. A single instance, found by GameObject
 * name and kept across scene loads, clears all pending notifications when it wakes. The token
 * comes from onTokenRefresh or from PaniniBlitzPushPlugin in UploadDeviceTokenToServer, which
 * registers it with SendBird and the user-details API. Payloads arrive through the launch intent,
 * which is read again on every resume, or through onRemoteNotificationReceived.
 */
using Prime31;
using SendBird;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NotificationManager : MonoBehaviour
{
	[NonSerialized]
	public byte[] deviceTokenBytes;

	public string deviceToken = string.Empty;

	private bool isInitialized;

	private static NotificationManager instance;

	/// <summary>
	/// Id of the last scheduled coins notification; -1 means none, and CancelNotification ignores
	/// it.
	/// </summary>
	private int androidCoinsLocalnotificationID = -1;

	private bool isGameForground = true;

	private bool tokenSent;

	public static NotificationManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GameObject.Find("NotificationManager").GetComponent<NotificationManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Persisted counter that starts at 1 on its first read and goes up by one each time
	/// notifications are turned off.
	/// </summary>
	private int Barrier
	{
		get
		{
			if (!PlayerPrefs.HasKey("Barrier"))
			{
				PlayerPrefs.SetInt("Barrier", 1);
			}
			return PlayerPrefs.GetInt("Barrier");
		}
		set
		{
			PlayerPrefs.SetInt("Barrier", value);
		}
	}

	/// <summary>
	/// Defaults to off: a missing key is stored as 0 on the first read. Turning it on calls
	/// RegisterDeviceForPushNotifications; turning it off cancels the pending notifications.
	/// </summary>
	public bool IsNotificationEnabled
	{
		get
		{
			if (!PlayerPrefs.HasKey("IsNotificationEnabled"))
			{
				PlayerPrefs.SetInt("IsNotificationEnabled", 0);
			}
			return PlayerPrefs.GetInt("IsNotificationEnabled") == 1;
		}
		set
		{
			PlayerPrefs.SetInt("IsNotificationEnabled", (!value) ? 0 : 1);
			if (value)
			{
				RegisterDeviceForPushNotifications();
			}
			else
			{
				Barrier += Convert.ToInt32(1);
				CancelAllNotifications();
			}
		}
	}

	public int Level
	{
		get;
		set;
	}

	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		CancelAllNotifications();
	}

	public void Reset()
	{
	}

	public void RegisterDeviceForPushNotifications()
	{
		if (!isInitialized)
		{
            isInitialized = true;
		}
	}

	/// <summary>
	/// Replaces every pending notification with a single new one. The delay is made positive and
	/// then raised to at least 10 seconds, so -5 becomes 5 and then 10, while 30 stays 30.
	/// </summary>
	public void SechduleLocalNotification(double timeInSec = 10.0, string title = "ELDALIX Blitz", string message = "HURRAY! You Got New Coins")
	{
		CancelAllNotifications();

		timeInSec = Math.Abs(timeInSec);
		DateTime value = DateTime.Now;

		timeInSec = Mathf.Max(10, (float)timeInSec);

		value = value.AddSeconds(timeInSec);

		CancelNotification(androidCoinsLocalnotificationID);

		
        AndroidNotificationConfiguration config = new AndroidNotificationConfiguration((long)timeInSec, title, message, "test");

        // The returned id is kept so the next call can cancel this notification.
        androidCoinsLocalnotificationID = EtceteraAndroid.scheduleNotification(config);

    }

	public void CancelAllNotifications()
	{
		
        EtceteraAndroid.cancelAllNotifications();
    }

	public void CancelNotification(int id)
	{
		if (id >= 0)
		{
			
            EtceteraAndroid.cancelNotification(id);
        }
	}

    /// <summary>
    /// Empty or null tokens are ignored, so the previous token is kept.
    /// </summary>
    public void onTokenRefresh(string token)
    {
        if (!string.IsNullOrEmpty(token))
        {
            deviceToken = token;
        }
        
    }

    public void UploadDeviceTokenToServer()
    {
        // Overwrites deviceToken with the plugin's token even when that token is empty; in that
        // case nothing is sent.
        deviceToken = PaniniBlitzPushPlugin.GetPushToken();

        if (string.IsNullOrEmpty(deviceToken))
        {
            return;
        }
        else
        {
            GameManager gameManager = GameManager.getInstance();

            UserDetailsResponseModel latestUserDetails = gameManager.dataHandler.GetLatestUserDetails();

            // Guests are skipped, and so are sessions whose SendBird connection is already open.
            if (latestUserDetails != null && latestUserDetails.source != "Guest")
            {
                if (SendBirdClient.GetConnectionState() != SendBirdClient.ConnectionState.OPEN)
                {
                    // The SendBird user id is the game user id with _fifa appended. The FCM token
                    // is registered only after Connect calls back, and the registration result is
                    // not acted on.
                    SendBirdClient.Connect((latestUserDetails.user_id + "_fifa"), (User user, SendBirdException e) =>
                    {
                        SendBirdClient.RegisterFCMPushTokenForCurrentUser(deviceToken, (SendBirdClient.PushTokenRegistrationStatus status, SendBirdException e1) =>
                        {
                            if (e1 != null)
                            {
                                return;
                            }
                            return;
                        });

                    });

                    JSONObject _attributes = new JSONObject();
                    _attributes.AddField(UserDetailsRequestKeys.source, latestUserDetails.source);
                    _attributes.AddField(UserDetailsRequestKeys.device_token, deviceToken);

                    Dictionary<string, string> _userDetailsParams = new Dictionary<string, string>();
                    _userDetailsParams.Add(UserRequestKeys.attributes, _attributes.ToString());

                    string _token = string.Empty; string _type = string.Empty;
                    // The same token is also saved in the user's attributes alongside their
                    // source; the success flag is not acted on.
                    gameManager.apiHandler.UpdateUserDetails(_userDetailsParams, null, _token, _type, true, (bool isSuccess) =>
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            return;
                        });
                    });
                }
            }

        }


    }

    /// <summary>
    /// Reads the BK_DATA extra of the current activity's intent; a non-empty payload is sent to
    /// analytics and stored on GameManager as payLoadData.
    /// </summary>
    public void DidLaunchedFromRemoteNotification()
    {

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject intent = jo.Call<AndroidJavaObject>("getIntent");
        string _action = intent.Call<string>("getStringExtra", "BK_ACTION");
        string _data = intent.Call<string>("getStringExtra", "BK_DATA");

        if (!string.IsNullOrEmpty(_data))
        {
            AnalyticsManager.SendPushPayload(_data);
            GameManager.getInstance().payLoadData = _data;
        }
       
    }

    public void onRemoteNotificationReceived(string notificationData)
    {
        if (!string.IsNullOrEmpty(notificationData))
        {
            // If the JSON has a BK_DATA key, its value becomes the payload; otherwise the whole
            // raw string is used.
            JsonObject obj = new JsonObject(notificationData);
            if (obj.keyExist("BK_DATA"))
            {
                notificationData = obj["BK_DATA"].ToString();
            }
            

            if (!string.IsNullOrEmpty(notificationData))
            {
                AnalyticsManager.SendPushPayload(notificationData);
            }

            
            DeepLinkManager deepLinkManager = GameManager.getInstance().deepLinkManager;
            if (deepLinkManager != null)
            {
                // A payload that arrives before the deep link manager is initialized is not passed
                // to it.
                if (deepLinkManager.IsInitialized)
                {
                    if (!string.IsNullOrEmpty(notificationData))
                        deepLinkManager.LoadPayLoadData(notificationData);
                }
            }
        }
    }

    /// <summary>
    /// Each resume reads the launch intent again, so a notification that reopened the app is picked
    /// up.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        isGameForground = !isPaused;
        if (isGameForground)
        {
            DidLaunchedFromRemoteNotification();
        }
    }
}
