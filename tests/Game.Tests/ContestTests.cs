using System.IO;
using System.Linq;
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
            var run = GameRun.AtHome(serverData);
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

        /// <summary>The week 2 board's pages asked for after the first: each one's range.</summary>
        static string[] Pages(GameRun run) => run.Server.Requests.Where(r => r.Path == "/contests/leaderboard/contest/c_2024_w2" && !r.Query.Contains("range_from=0&"))
            .Select(r => r.Query.Substring(r.Query.IndexOf("range_from"))).ToArray();

        [Fact]
        public void ABoardPageThatFailsIsAskedForAgainOnTheNextScroll()
        {
            const string board = "GET/contests/leaderboard/contest/c_2024_w2";
            using var run = AtContests(GameRun.SampleDataWith(
                (board + ".json", File.ReadAllText(Path.Combine(GameRun.SampleData, board + ".json")).Replace("\"maxRank\": 5", "\"maxRank\": 120")),
                (board + "@range_from=51.json", "{\"status\":500,\"message\":\"Server error\"}")));
            run.Phone.Execute("click " + Contest + "tabs2");
            run.Phone.Execute("call " + Contest + "TabBarAnimationHandler.SelectTab 2");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Contest + "LeaderBoard_GameObject").Contains("/u_2/LeaderRank"), 5f), "no board");
            // The short board sits at its end, so the next page is asked for at once; it fails, and a scroll asks again.
            Assert.True(run.Phone.WaitUntil(() => Pages(run).Length == 1, 5f), "no next page");
            run.Phone.Wait(1f);
            run.Phone.Execute("call LeaderBoardControll.getLeaderBoard");
            run.Phone.Wait(1f);
            Assert.Equal(new[] { "range_from=51&range_to=100", "range_from=51&range_to=100" }, Pages(run).Take(2));
        }

        [Fact]
        public void LeadersShowTheRunningWeeksBoardAnotherWeeksTabAndAPlayersWeeklyAndSeasonPointsPerCard()
        {
            using var run = AtContests();
            run.Phone.Execute("click " + Contest + "tabs2");
            run.Phone.Execute("call " + Contest + "TabBarAnimationHandler.SelectTab 2");
            const string leaders = Contest + "LeaderBoard_GameObject/";
            const string board = leaders + "board/view/_leaderBoardControl/tableView/Content/";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(leaders.TrimEnd('/')).Contains(board + "u_2/"), 5f), "no board");
            Assert.True(run.Requested("GET", "/contests/leaderboard/contest/c_2024_w2"));
            string dump = run.Phone.Dump(leaders.TrimEnd('/'));
            Assert.Contains(leaders + "LeaderBoardHeader/Content/3/weekText \"Week 3\"", dump);
            Assert.Contains(board + "u_2/LeaderRank \"1\"", dump);
            Assert.Contains(board + "u_2/LeaderName \"CourtVision\"", dump);
            // The no-data mark shows only over an empty board (week 3's, not yet begun).
            Assert.DoesNotContain(leaders + "noLeaderBoard", dump);
            string week3 = leaders + "LeaderBoardHeader/Content/3";
            run.Phone.Execute("call " + week3 + "/LeaderBoardWeekSelection.OnTriggerEnter2D " + week3);
            run.Phone.Execute("call WeekWiseLeaderBoard.moveWeekToCenter " + week3);
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(leaders.TrimEnd('/')).Contains(leaders + "noLeaderBoard"), 5f), "no mark");

            // Week 1's tab, once centred, shows its board.
            string week1 = leaders + "LeaderBoardHeader/Content/1";
            run.Phone.Execute("call " + week1 + "/LeaderBoardWeekSelection.OnTriggerEnter2D " + week1);
            run.Phone.Execute("call WeekWiseLeaderBoard.moveWeekToCenter " + week1);
            Assert.True(run.Phone.WaitUntil(() => run.Requested("GET", "/contests/leaderboard/contest/c_2024_w1"), 5f));
            run.Phone.Wait(1f);
            dump = run.Phone.Dump(leaders.TrimEnd('/'));
            Assert.Contains(board + "u_2/LeaderPoints \"142.5\"", dump);
            Assert.Contains(week1 + "/UnderLine", dump);

            // A player's row opens their points per card, for the week and then for the season.
            run.Phone.Execute("call " + leaders + "weeklyData/GameObject.SetActive True");
            run.Phone.Execute("call userWeeklyData.getUserDataWithUserID " + board + "u_2");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(leaders + "weeklyData").Contains("PlayerName \"Marcus Hale\""), 5f), "no weekly points");
            dump = run.Phone.Dump(leaders + "weeklyData");
            Assert.Contains("cellPrefab(Clone)/PlayerRank \"", dump);
            Assert.Contains(leaders + "weeklyData/u_2/LeaderRank", dump);
            Assert.Contains(run.Server.Requests, r => r.Path == "/contests/leaderboard/contest/c_2024_w1/cards" && r.Query.Contains("user_id=u_2"));
            run.Phone.Execute("call " + leaders + "weeklyData/GameObject.SetActive False");
            run.Phone.Execute("call " + leaders + "seasonalData/GameObject.SetActive True");
            run.Phone.Execute("call userSeasonalData.getUserDataWithUserID " + board + "u_2");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(leaders + "seasonalData").Contains("PlayerName \""), 5f), "no season points");
            Assert.True(run.Requested("GET", "/contests/leaderboard/season/season_2024/cards"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheWeekPickersCentreTheRunningWeekWhenItIsTheSeasonsLast()
        {
            string list = File.ReadAllText(Path.Combine(GameRun.SampleData, "GET/contests/contests/list.json")).Replace("RUNNING", "COMPLETED").Replace("SCHEDULED", "RUNNING");
            using var run = AtContests(GameRun.SampleDataWith(("GET/contests/contests/list.json", list)));
            run.Phone.Execute("click " + Contest + "tabs2");
            run.Phone.Execute("call " + Contest + "TabBarAnimationHandler.SelectTab 2");
            run.Phone.Wait(2f);
            Assert.DoesNotContain("/Content/Child", run.Phone.Dump(Contest.TrimEnd('/')));
        }

        const string Team = Contest + "MyTeam_GameObject/";

        /// <summary>My Team, opened by the running week's add-team button, once the saved team has loaded.</summary>
        static void OpenMyTeam(GameRun run)
        {
            run.Phone.Execute("call ContestManager.goToTeamCreationView");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Team + "quarter_back").Contains("cardName \"Marcus Hale\""), 5f), "no saved team");
        }

        /// <summary>Taps the second running back's position, which lists its eligible cards.</summary>
        static void ListSecondRunningBacksCards(GameRun run)
        {
            run.Phone.Execute("click " + Team + "running_back2");
            run.Phone.Execute("call MyTeamController.setTagName " + Team + "running_back2");
            Assert.True(run.Phone.WaitUntil(() => run.Server.Requests.Any(r => r.Query.StartsWith("team_position=running_back2&contest_id=c_2024_w2")), 5f));
            run.Phone.Wait(1f);
            Assert.Contains("postionDrag \"Drag and drop player card for RB position\"", run.Phone.Dump(Team + "postionDrag"));
            Assert.Contains("CellPrefab(Clone)/icon/cardName \"Cole Whitaker\"", run.Phone.Dump(Team + "contesCardsObject"));
        }

        /// <summary>Drags the first eligible card onto the field (the field's positions lie at the canvas's centre).</summary>
        static void DropFirstCard(GameRun run) => run.Phone.Execute("drag " + Team + "contesCardsObject/Content/CellPrefab(Clone)[0] -530 -950");

        [Fact]
        public void MyTeamLoadsTheSavedTeamFiltersAndSearchesTheEligibleCardsPlacesThemAndSavesTheTeam()
        {
            using var run = AtContests();
            OpenMyTeam(run);
            Assert.True(run.Requested("GET", "/contests/team"));
            // The quarter back's team (Harbor City Gulls) is playing: the card is locked.
            Assert.Contains(Team + "quarter_back/lockObject", run.Phone.Dump(Team + "quarter_back"));
            Assert.DoesNotContain("lockObject", run.Phone.Dump(Team + "running_back1"));
            // A position saved empty ({}) keeps its empty slot.
            Assert.Contains(Team + "running_back2/dataObject", run.Phone.Dump(Team + "running_back2"));

            // The filter's apply loads the eligible cards; a search asks again with the keyword.
            run.Phone.Execute("call CommonFilterAndSort.ApplyFilter");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/contests/eligible-cards"), 5f));
            run.Phone.Execute("type Canvas/topPanel/searchInputField Cole");
            run.Phone.Execute("call TopPanel.OnTextValueChange");
            run.Phone.Wait(2f);
            Assert.Contains(run.Server.Requests, r => r.Path == "/contests/eligible-cards" && r.Body.Contains("\"keyword\":\"Cole\""));

            // The second running back's position lists its cards; one is dropped on it.
            ListSecondRunningBacksCards(run);
            DropFirstCard(run);
            Assert.Contains(Team + "running_back2/cardName \"Cole Whitaker\"", run.Phone.Dump(Team + "running_back2"));
            Assert.DoesNotContain("Cole Whitaker", run.Phone.Dump(Team + "contesCardsObject"));

            // FLEX chooses its position (a running back) before its cards are listed.
            run.Phone.Execute("click " + Team + "flex");
            run.Phone.Execute("call MyTeamController.showFlexOptionsAlert " + Team + "flex");
            run.Phone.Execute("click " + Team + "flexObject/cellsCentent/RB12");
            run.Phone.Execute("call " + Team + "flexObject/cellsCentent/RB12/FlexSelectionCell.OnToggleAction");
            run.Phone.Execute("call FlexPosSelectionTable.setTagName");
            run.Phone.Wait(3f);
            Assert.Contains("postionDrag \"Drag and drop player card for FLEX position\"", run.Phone.Dump(Team + "postionDrag"));

            // The update saves the team (createTeam) and loads it back (getcreatedTeam).
            int loads = run.Server.Requests.Count(r => r.Method == "GET" && r.Path == "/contests/team");
            run.Phone.Execute("call MyTeamController.createandUpdateTeam");
            Assert.True(run.Phone.WaitUntil(() => run.Server.Requests.Count(r => r.Method == "GET" && r.Path == "/contests/team") > loads, 5f));
            var saved = run.Server.Requests.Last(r => r.Method == "POST" && r.Path == "/contests/team");
            Assert.Contains("\"contest_id\":\"c_2024_w2\"", saved.Body);
            Assert.Contains("\"running_back2\":{", saved.Body);
            Assert.Contains("Cole", saved.Body);
            Assert.DoesNotContain("wide_receiver2", saved.Body);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void APositionTappedBeforeAnyCardsAreListedListsItsCards()
        {
            using var run = AtContests();
            OpenMyTeam(run);
            ListSecondRunningBacksCards(run);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ATeamSaveThatTheServerRefusesCanBeSentAgain()
        {
            using var run = AtContests(GameRun.SampleDataWith(("POST/contests/team.json", "{\"status\":400,\"message\":\"The team could not be saved.\"}")));
            OpenMyTeam(run);
            GameManager.getInstance().isTeamUpdated = true;
            run.Phone.Execute("call MyTeamController.createandUpdateTeam");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump("Canvas/topCanvas").Contains("The team could not be saved."), 5f), "no alert");
            run.Phone.Frames(2);
            Assert.True(Object.FindObjectOfType<MyTeamController>().udpateButton.GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.True(GameManager.getInstance().isTeamUpdated);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AKickoffWithinFifteenMinutesLocksItsTeamsCardsAndADropOnALockedPositionIsRefused()
        {
            // The week's next match (Harbor City Gulls at Lakeside Herons) kicks off 15 minutes and 3 seconds after the server's time.
            string list = File.ReadAllText(Path.Combine(GameRun.SampleData, "GET/contests/contests/list.json")).Replace("1717129600000", "1717000903000");
            using var run = AtContests(GameRun.SampleDataWith(("GET/contests/contests/list.json", list)));
            OpenMyTeam(run);
            Assert.DoesNotContain("lockObject", run.Phone.Dump(Team + "running_back1"));
            run.Phone.Wait(5f);
            // Tyrell Owens plays for the Herons: his position is locked now.
            Assert.Contains(Team + "running_back1/lockObject", run.Phone.Dump(Team + "running_back1"));

            run.Phone.Execute("call CommonFilterAndSort.ApplyFilter");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/contests/eligible-cards"), 5f));
            run.Phone.Wait(1f);
            // A tap on the locked position shows its card instead of listing cards for it.
            run.Phone.Execute("click " + Team + "running_back1");
            run.Phone.Execute("call MyTeamController.setTagName " + Team + "running_back1");
            Assert.Contains("AlbumCardPanel(Clone)", run.Phone.Dump("Canvas/topCanvas"));
            Assert.DoesNotContain(run.Server.Requests, r => r.Query.StartsWith("team_position=running_back1"));
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
