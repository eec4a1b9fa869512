/*
 * Handles three push events (token refresh, notification text and data JSON), each only by writing
 * its string payload to the Unity log.
 */
using UnityEngine;

public class AndroidPushReference : MonoBehaviour
{

    public void onPushTokenRefresh(string deviceToken)
    {
        Debug.Log("device token = " + deviceToken);
    }

    public void onPushNotificationReceived(string message)
    {
        Debug.Log("messgae = " + message);
    }

    public void onPushDataReceived(string json)
    {
        Debug.Log("Push json = " + json);
    }

}
