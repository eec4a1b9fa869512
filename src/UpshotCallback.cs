/*
 * Receives JSON string callbacks on an object kept across scene loads. performedAction forwards a
 * payload's deepLink entry to the deep link manager, and the other callbacks only log what they
 * receive.
 */
using System;
using UnityEngine;

public class UpshotCallback : MonoBehaviour
{
    [Serializable]
    public class UpshotPopUpPayload
    {
        public string actitityType;
        public Others deepLink;
    }
    public DeepLinkManager deepLinkManager;
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
    public void performedAction(string payload)
    {
        // Falls back to GameManager's manager when none is assigned. If it is still null, or the
        // payload is empty, nothing happens.
        if (deepLinkManager == null)
        {
            deepLinkManager = GameManager.getInstance().deepLinkManager;
        }
        if (deepLinkManager != null && !String.IsNullOrEmpty(payload))
        {
            JsonObject jsonOb = new JsonObject(payload);
            // The whole payload is replaced by the text of its deepLink value before it is passed
            // on.
            payload = jsonOb["deepLink"].ToString();
            deepLinkManager.LoadPayLoadData(payload);
        }
    }
    public void activityDidDismiss(string json)
    {
        Debug.Log("[UpshotCallback]: activityDidDismiss = " + json);
    }
    public void activityDidAppear(string json)
    {
        Debug.Log("[UpshotCallback]: activityDidAppear = " + json);
    }
    public void UserInfoUpdated(string json)
    {
        Debug.Log("[UpshotCallback]: UserInfoUpdated = " + json);
    }
    public void onUserInfoUploaded(string json)
    {
        Debug.Log("[UpshotCallback]: onUserInfoUploaded = " + json);
    }
}
