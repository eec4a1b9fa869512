/*
 * Keeps the daily reward's next-claim time in the session data, set two minutes after a claim, and
 * reports how much of that wait remains; GetDailyStatus returns false.
 */
using UnityEngine;

public class DailyStatusCalculation
{
    public bool GetDailyStatus()
    {
        return false;
    }

    public int GetRemainingTime()
    {
        return GameManager.getInstance().dataHandler.SessionData.dailyRewardNextClaimTime - TimeCalculation.LocalTimeStamp;
    }

    public void SetNewRewardClaimTime()
    {
        GameManager.getInstance().dataHandler.SessionData.dailyRewardNextClaimTime = TimeCalculation.LocalTimeStamp + 2*60;
    }

    public int GetDailyRewardsDuration()
    {
        //Value is in seconds
        return 2 * 60;
    }
}
