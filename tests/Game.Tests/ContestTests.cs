using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The weekly contests: schedules, My Team and the leaderboards, reached from a contest's push link.</summary>
    public class ContestTests
    {
        const string Contest = "Canvas/mainCanvas/ContestPanel(Clone)/";

        /// <summary>A signed-in player who follows a contest push to the contest screen, once its schedule has loaded.</summary>
        static GameRun AtContests(string serverData = null, string link = "contest_Start")
        {
            var run = GameRun.SignedIn(serverData);
            run.FinishTransition("HomeScene");
            run.Phone.Execute("call NotificationManager.onRemoteNotificationReceived {\"t\":\"" + link + "\",\"contestId\":\"c_2024_w2\"}");
            run.FinishTransition("ContestScene");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Contest + "Schedule_GameObject").Contains("/matchStatus"), 5f), "no schedule");
            return run;
        }

        [Fact]
        public void SchedulesShowTheSeasonsWeeksAndYearsAndAChosenWeeksMatchesWithTheRunningWeeksAddTeamButton()
        {
            using var run = AtContests();
            Assert.True(run.Requested("GET", "/contests/contests/list"));
            Assert.True(File.Exists(AppConfig.Instance.SchedulesInfoPath));
            string dump = run.Phone.Dump(Contest.TrimEnd('/'));
            Assert.Contains(Contest + "ScheduleWeekManagerObject/Content/3/yearText \"Week 3\"", dump);
            Assert.Contains(Contest + "ScheduleYearManagerObject/Content/1/yearText \"2024\"", dump);
            // The running week 2 opens, with its live match and its add-team button.
            const string week2 = Contest + "Schedule_GameObject/1/Content/schedulesPanel(Clone)/";
            Assert.Contains(Contest + "Schedule_GameObject/status \"RUNNING\"", dump);
            Assert.Contains(Contest + "Schedule_GameObject/addButton\n", dump);
            Assert.Contains(week2 + "homeTeamName \"Summit Rams\"", dump);
            Assert.Contains(week2 + "matchStatus \"LIVE\"", dump);
            Assert.Equal("c_2024_w2", PlayerPrefs.GetString("contest_id"));

            // Week 3 comes to the picker's centre and is tapped: its matches slide in, with no add-team button.
            string week3 = Contest + "ScheduleWeekManagerObject/Content/3";
            run.Phone.Execute("call " + week3 + "/WeekSelectionCell.OnTriggerEnter2D " + week3);
            run.Phone.Execute("call ContestManager.moveToCenter " + week3);
            run.Phone.Wait(2f);
            dump = run.Phone.Dump(Contest + "Schedule_GameObject");
            Assert.Contains(Contest + "Schedule_GameObject/status \"SCHEDULED\"", dump);
            Assert.DoesNotContain("addButton", dump);
            Assert.DoesNotContain("Schedule_GameObject/1/", dump);
            Assert.Contains(Contest + "Schedule_GameObject/2/Content/schedulesPanel(Clone)/homeTeamName \"Harbor City Gulls\"", dump);

            // The top bar's left button goes back Home.
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            run.FinishTransition("HomeScene");
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
