/*
 * Reads the Firebase Instance ID token through Android JNI: it fetches the FirebaseInstanceId
 * singleton and calls getToken synchronously, returning the string.
 */
using UnityEngine;

public class PaniniBlitzPushPlugin
{
    public static string GetPushToken()
    {
        AndroidJavaClass firebaseMessagingClass = new AndroidJavaClass("com.google.firebase.iid.FirebaseInstanceId");
        AndroidJavaObject firebaseMessagingInstance = firebaseMessagingClass.CallStatic<AndroidJavaObject>("getInstance");
        return firebaseMessagingInstance.Call<string>("getToken");
    }
}
