/*
 * Counts down a VIP period fetched from the server and shows VIP as on or off in the current
 * view's top panel and EldalixBase view. CheckUserVIP or StartVIP set hours, minutes and seconds.
 * A repeating countDown then ticks them once a second, reports each tick through OnVIPUpdate, and
 * stops the VIP when the time runs out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VIPManager : MonoBehaviour {

    public bool isUserVIPEnabled = false;

    public int seconds = 0;
    public int minutes = 0;
    public int hours = 0;

    public bool testVIPEnabled = false;

    public Action<int, int,int> OnVIPUpdate;

    public Action buttonVIPUpdate;

    public void CheckUserVIP()
    {
        GameManager.getInstance().apiHandler.GetUserVIPStatus(true, (bool Status, UserVIPResponseData responseData) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (Status)
                {
                    // Skips the update if this component was destroyed before the response
                    // arrived.
                    if (this != null)
                    {
                        RemainingHours remainingHours = responseData.RemainingTime(GameManager.getInstance().apiHandler.currentTimestamp);
                        StartVIP(remainingHours,false);
                    }
                }

            });
        });
    }

    public void StartVIP(RemainingHours model, bool isPlayAniamtion = true)
    {
        if (model != null)
        {
            StartVIPTime(model.h, model.m, model.s, isPlayAniamtion);
        }
    }

    public void StartVIPTime(int h, int m, int s, bool isPlayAniamtion = true)
    {
        hours = h;
        minutes = m;
        seconds = s;
        if (hours <= 0 && minutes <= 0 && seconds <= 0)
        {
            isUserVIPEnabled = false;
        }
        else
        {
            isUserVIPEnabled = true;
        }

        // Any running countdown is cancelled first, so repeated calls never stack timers; a
        // positive time restarts it with no initial delay.
        if (IsInvoking("countDown"))
        {
            CancelInvoke("countDown");
        }

        if (isUserVIPEnabled)
        {
            InvokeRepeating("countDown", 0f, 1f); 
        }

        UpdateVIPUI(isPlayAniamtion);
    }

    private void StopVIP()
    {
        CancelInvoke("countDown");
        isUserVIPEnabled = false;
        UpdateVIPUI(true);
        if (buttonVIPUpdate != null)
            buttonVIPUpdate();
    }

    private void UpdateVIPUI(bool isPlayAniamtion)
    {
        BaseView currentView = UIManager.Instance.CurrentView;
        if (currentView != null)
            currentView.UINavigationController.topPanel.ConvertToVIP(isUserVIPEnabled, isPlayAniamtion);
        if (currentView != null && currentView is EldalixBase)
        {
            (currentView as EldalixBase).ConvertToVIP(isUserVIPEnabled, isPlayAniamtion);
        }
        
    }

    private void countDown()
    {
        // Borrows from minutes, then hours, so 1:00:00 ticks to 0:59:59. Below 0:00:00 nothing is
        // left to borrow, seconds stays -1 and the VIP stops, after which listeners still receive
        // (0, 0, -1).
        seconds -= 1;
        if (seconds < 0)
        {
            if (minutes > 0)
            {
                minutes--;
                seconds = 59;
            }
            else
            {
                if (hours > 0)
                {
                    hours--;
                    minutes = 59;
                    seconds = 59;
                }
            }

            if (hours <= 0 && minutes <= 0 && seconds < 0)
            {
                CancelInvoke("countDown");
                StopVIP();
            }
        }

        if (OnVIPUpdate != null)
            OnVIPUpdate(hours,minutes,seconds);
    }

    /// <summary>
    /// Drops listeners so none are called after this object is gone.
    /// </summary>
    private void OnDestroy()
    {
        OnVIPUpdate = null;
    }
}
