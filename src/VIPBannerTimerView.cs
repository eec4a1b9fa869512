/*
 * Shows the VIP time left from VIPManager in a Text: OnEnable draws the current hours, minutes and
 * seconds and subscribes to OnVIPUpdate, which redraws through UpdateTimerText, and OnDisable
 * unsubscribes. Both methods format alike, and from 24 hours on minutes and seconds are dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class VIPBannerTimerView : MonoBehaviour
{
    public Text timerText;

    VIPManager vipManager;

    private void Awake()
    {
        // Cached in Awake, which Unity runs before OnEnable, so the subscription below has a
        // manager.
        vipManager = GameManager.getInstance().vipManager;
    }

    void OnEnable()
    {
        vipManager.OnVIPUpdate += UpdateTimerText;

        int h = vipManager.hours;
        int m = vipManager.minutes;
        int s = vipManager.seconds;

        // Under a day it shows hh:mm:ss, e.g. 5, 3, 9 gives 05:03:09. From 24 hours on, 49 hours
        // gives " 2 D 1H", and 48 hours the localized Days text.
        if (h < 24)
        {
            timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
        }
        else
        {
            // With h of 24 or more, day is at least 1; e.g. 30 hours gives day 1, hour 6 and " 1 D
            // 6H", while exactly 24 gives " 1 DAY".
            int day = h / 24;
            int hour = h % 24;
            
            if (day > 1)
            {
                if (hour > 0)
                    timerText.text = " "+day+" D "+hour+"H";
                else
                    timerText.text = " " + day + " "+LocalizationManager.Instance.GetText("Days");                
            }
            else if (day == 1)
            {
                if (hour > 0)
                    timerText.text = " " + day + " D " + hour + "H";
                else
                    timerText.text = " " + day + " DAY";
            }
        }
    }

    /// <summary>
    /// Unsubscribing stops the manager from rewriting this view's Text while it is disabled.
    /// </summary>
    private void OnDisable()
    {
        if (vipManager != null)
        {
            vipManager.OnVIPUpdate -= UpdateTimerText;
        }
    }

    /// <summary>
    /// Receives hours, minutes and seconds from OnVIPUpdate; h may exceed 23 and is split into days
    /// exactly as in OnEnable.
    /// </summary>
    public void UpdateTimerText(int h, int m, int s)
    {
        if (h < 24)
        {
            timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
        }
        else
        {
            int day = h / 24;
            int hour = h % 24;
            if (day > 1)
            {
                if (hour > 0)
                    timerText.text = " " + day + " D " + hour + "H";
                else
                    timerText.text = " " + day + " "+ LocalizationManager.Instance.GetText("Days");
            }
            else if (day == 1)
            {
                if (hour > 0)
                    timerText.text = " " + day + " D " + hour + "H";
                else
                    timerText.text = " " + day + " DAY";
            }
        }
    }
}
