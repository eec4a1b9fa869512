/*
 * Fills up to two match slots on the home screen with matches from running contests, fetched from
 * the server. OnEnable hides both slots and requests the schedule. The response is handled on the
 * main thread. There, each match whose game status is inprogress or scheduled, inside a contest
 * whose status is RUNNING, goes into the first empty slot. Filling a slot also hides the
 * placeholder texts and the third slot's image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeScreenSchedules : MonoBehaviour
{
    public GameObject firstSchedule;
    public GameObject SecondSchedule;
    public GameObject thirdSchedule;
    public GameObject text1Object;
    public GameObject text2Object;

    MatchDetail runningMatch;

    private void OnEnable()
    {
        // Each showing fills the slots anew from the server's schedule.
        firstSchedule.SetActive(false);
        SecondSchedule.SetActive(false);
        getAllSchedules();
    }

    void getAllSchedules()
    {
        GameManager.getInstance().apiHandler.getScheduledMatches(true, (isSuccess, data, timeStamp) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // this != null uses Unity's destroyed-object check, so a response that arrives
                // after this object is destroyed is dropped.
                if (isSuccess && this != null)
                {

                    List<ContestSchedule> scheduledata = data.mobileContests;
                    for (int index = 0; index < scheduledata.Count; index++)
                    {
                        ContestSchedule cs = scheduledata[index];
                        if (cs.status == "RUNNING")
                        {
                            List<MatchDetail> t = data.mobileContests[index].matches;
                            for (int indx = 0; indx < t.Count; indx++)
                            {
                                runningMatch = t[indx];
                                if (runningMatch != null)
                                {
                                    // A slot counts as empty while it is inactive, and once both
                                    // are active no further match is shown. For example, matches
                                    // A, B and C in order fill the first slot with A and the
                                    // second with B, and the break then leaves the rest of that
                                    // contest unread.
                                    if (runningMatch.game_status == "inprogress" || runningMatch.game_status == "scheduled")
                                    {
                                        if (!firstSchedule.activeInHierarchy)
                                        {
                                            firstSchedule.SetActive(true);
                                            hideTextObjects();
                                            MatchDetailCell firstScheduleCell = firstSchedule.GetComponent<MatchDetailCell>();
                                            firstScheduleCell.SetMatcheData(runningMatch, cs.status);
                                        }
                                        else if (!SecondSchedule.activeInHierarchy)
                                        {
                                            SecondSchedule.SetActive(true);
                                            MatchDetailCell firstScheduleCell = SecondSchedule.GetComponent<MatchDetailCell>();
                                            firstScheduleCell.SetMatcheData(runningMatch, cs.status);
                                            hideTextObjects();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
        });
    }

    void hideTextObjects()
    {
        text1Object.SetActive(false);
        // text2Object is optional, while text1Object and thirdSchedule are used without a check.
        if (text2Object != null)
        {
            text2Object.SetActive(false);
        }
        thirdSchedule.gameObject.GetComponent<Image>().enabled = false;
    }
}
