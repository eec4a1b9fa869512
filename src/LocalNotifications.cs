/*
 * A component on Prime31's MonoBehaviourGUI base that exposes a notification-scheduling method
 * with default delay, title and message.
 */
using UnityEngine;
using Prime31;

public class LocalNotifications : MonoBehaviourGUI
{
    void Start()
    {

    }

    void TTT(string s)
    {
    }

    public void SechduleNotification(long timeInSec = 10, string title = "FIFA TRADER BY CARDMAKER", string message = "HURRAY! You Got New Coins")
    {
    }
}
