/*
 * These tests drive the arena scene through a scripted phone and a sample server. The phone runs
 * "call", "click" and "type" commands, dumps object subtrees as lines of path and quoted text, and
 * polls with WaitUntil. The server records every request so tests can check it afterwards with
 * run.Requested or run.Server.Requests. Each test starts from AtArena; OpenWest and LineUp build
 * on it in that order, because LineUp taps a stadium cell that exists only once OpenWest has
 * loaded a region. Expected texts are sample-data values, or localized strings upper-cased the way
 * the views show them. Per-test server replies are swapped in with GameRun.SampleDataWith.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The arena (side menu row 8): the landing, the map of regions, states and stadiums, a stadium
    /// taken in a battle, the player's stadiums, the leaderboard, power-ups and the tutorial, from the start.</summary>
    public class ArenaTests
    {
        /// <summary>
        /// M roots most object paths at the arena manager, and Cells is the stadium list under it;
        /// Selection is not under M, since the card picker's table lies elsewhere in the scene.
        /// </summary>
        const string M = "Arena_Manger/";
        const string Cells = M + "arenaLoadView/Content";
        const string Selection = "ArenaCardSelection/bottomCardsTableViewLeft/tableView/Content";

        /// <summary>A player (registered, or a guest) in the arena's landing, once its map has come. The tutorial
        /// is played unless asked for (its flag is static, as in the game, so each run sets it).</summary>
        static GameRun AtArena(string data = null, bool tutorial = false, bool signedUp = true)
        {
            // The flag is set before the scene opens, so a value left by an earlier test cannot
            // carry over.
            Arena_Tuorial.m_ShowTutorial = tutorial;
            var run = GameRun.AtHome(data, signedUp).HideSideMenu().OpenFromSideMenu(8, "ArenaScene");
            // Two children under mapParent is the sign the map has loaded. The region test later
            // checks that the count stays at two after a region is tapped.
            Assert.True(run.Phone.WaitUntil(() => Arena_Manger.instance.mapParent.childCount == 2, 10f), "no map");
            return run;
        }

        /// <summary>The map, then the region West: its states and the first state's stadiums.</summary>
        static void OpenWest(GameRun run)
        {
            // Opening the map puts the UI in the Map state, and tapping west's background loads
            // that region. The wait ends once at least one ArenaCellItem exists under
            // arenaLoadView.
            run.Phone.Execute("call Arena_Views.OnclickArenas");
            run.Phone.Execute("click " + M + "mapParent/west/BackGround");
            Assert.True(run.Phone.WaitUntil(() => Arena_Manger.instance.arenaLoadView.GetComponentsInChildren<ArenaCellItem>().Length > 0, 5f), "no stadiums");
        }

        /// <summary>Locks the first stadium and picks three cards of the player's (the first cell is a card with a copy).</summary>
        static void LineUp(GameRun run, int stadium = 0, params int[] picks)
        {
            // stadium is the child index of the ArenaCellItem to tap. The first wait is for the
            // card-select state, the second for more than three SmallCardCells in the whole scene.
            run.Phone.Execute("call " + Cells + "/ArenaCellItem[" + stadium + "].ButtonAction");
            Assert.True(run.Phone.WaitUntil(() => Arena_Manger.instance.Uimanger.currentState == ArenaUiState.CardSelect, 5f));
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<SmallCardCell>().Length > 3, 5f), "no cards to pick");
            // With no picks, indices 1, 2 and 3 are used, skipping cell 0. In the sample data,
            // index i maps to card uc_900(i+1): the default gives uc_9002..uc_9004, and picks 2,
            // 4, 5 give uc_9003, uc_9005, uc_9006.
            foreach (int i in picks.Length > 0 ? picks : new[] { 1, 2, 3 }) run.Phone.Execute("call " + Selection + "/SmallCardCell[" + i + "].OnTradeButtonAction");
            // The central button confirms the lineup, and the lock and battle requests follow from
            // it.
            run.Phone.Execute("call TradeCreateViewController.OnCentralButtonAction");
        }

        /// <summary>
        /// GameObject.Find sees only active objects, so this throws on a hidden or missing path. To
        /// check that an object is absent, use Find directly.
        /// </summary>
        static string Text(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        [Fact]
        public void TheLandingShowsTheDominantTeamAndTheTiredCardsBadgeAndItsButtonsOpenTheirViews()
        {
            using var run = AtArena();
            string landing = run.Phone.Dump("Canvas/mainCanvas/ArenaPanelView(Clone)");
            Assert.Contains("/dominateTeamText \"Mesa Coyotes\"", landing);
            Assert.Contains("/badgeCount \"1\"", landing);
            // The badge count is checked together with the energy request that the landing sends.
            Assert.True(run.Requested("GET", "/arena/cards/energy"));
            Assert.Contains(M + "mapParent/east/BackGround/Transparent_Image/Country_Text \"Harbor City Gulls\"", run.Phone.Dump(M + "mapParent"));

            run.Phone.Execute("call Arena_Views.OnclickArenas");
            Assert.Equal(ArenaUiState.Map, Arena_Manger.instance.Uimanger.currentState);
            // The country picker's search (the top bar's) filters the regions, with noData for no match.
            run.Phone.Execute("type Canvas/topPanel/searchInputField we");
            run.Phone.Execute("call TopPanel.OnTextValueChange");
            string regions = run.Phone.Dump(M + "mapParent");
            Assert.Contains(M + "mapParent/west", regions);
            Assert.DoesNotContain(M + "mapParent/east", regions);
            run.Phone.Execute("type Canvas/topPanel/searchInputField zz");
            run.Phone.Execute("call TopPanel.OnTextValueChange");
            Assert.DoesNotContain(M + "mapParent/west", run.Phone.Dump(M + "mapParent"));
            Assert.Contains(M + "mapScrollFitter/noData", run.Phone.Dump(M + "mapScrollFitter"));
            // The top bar's left button goes back from the map to the landing.
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            Assert.Equal(ArenaUiState.LandingPage, Arena_Manger.instance.Uimanger.currentState);
            run.Phone.Execute("call Arena_Views.OnClickCombos");
            Assert.Equal(ArenaUiState.PowerUpScreen, Arena_Manger.instance.Uimanger.currentState);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ADominantTeamNotInTheTeamListStillOpensTheLanding()
        {
            string landing = System.IO.File.ReadAllText(System.IO.Path.Combine(GameRun.SampleData, "GET/arena/landing.json"));
            // The sample landing's dominant team id 2 is replaced with 99, which no team in the
            // list has. The landing must still open, with an empty team name and no exception.
            using var run = AtArena(GameRun.SampleDataWith(("GET/arena/landing.json", landing.Replace("\"w_d_team_id\": 2", "\"w_d_team_id\": 99"))));
            Assert.Equal(ArenaUiState.LandingPage, Arena_Manger.instance.Uimanger.currentState);
            Assert.Contains("/dominateTeamText \"\"", run.Phone.Dump("Canvas/mainCanvas/ArenaPanelView(Clone)"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ARegionShowsItsStatesAndTheirStadiumsWithTheirHoldersAndAStateOfItsOwn()
        {
            using var run = AtArena();
            OpenWest(run);
            Assert.Equal(ArenaUiState.ZoneView, Arena_Manger.instance.Uimanger.currentState);
            // The dropdown label shows the region's first state, whose stadiums are the ones
            // listed.
            Assert.Contains("/Label \"California\"", run.Phone.Dump(M + "dropdown"));
            string stadiums = run.Phone.Dump(Cells);
            Assert.Contains("/arenaName \"BAYFRONT FIELD\"", stadiums);
            Assert.Contains("/nickName \"COURTVISION\"", stadiums);
            Assert.Contains("/arenaName \"HARBOR DOME\"", stadiums);
            // One stadium shows the localized "owned" tag and one shows the busy-in-battle panel,
            // both upper-cased.
            Assert.Contains("/owenText \"" + LocalizationManager.Instance.GetText("owned").ToUpper() + "\"", stadiums);
            Assert.Contains("/BusyPanel/BattleBusyText \"" + LocalizationManager.Instance.GetText("BusyinBattle").ToUpper() + "\"", stadiums);
            Assert.Contains("/TeamNameText \"MESA COYOTES\"", run.Phone.Dump(M + "stateLeaderBoardContent"));
            // The tapped region's map plays on the region itself: no other object comes under the map.
            Assert.Equal(2, Arena_Manger.instance.mapParent.childCount);

            // Setting the dropdown to 1 picks the second state. Its stadiums arrive from GET
            // /arena/states/12/arenas, and CANYON BOWL appearing marks the reload.
            run.Phone.Execute("call " + M + "dropdown/Dropdown.set_value 1");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Cells).Contains("\"CANYON BOWL\""), 5f));
            Assert.True(run.Requested("GET", "/arena/states/12/arenas"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AGuestGetsTheOnboardingAlertForAStadiumAndForMyArenas()
        {
            // signedUp false starts the run as a guest.
            using var run = AtArena(signedUp: false);
            string onlyRegistered = LocalizationManager.Instance.GetText("OnlyRegisteredUsers").ToUpper();
            run.Phone.Execute("call Arena_Views.OnClickMyArena");
            Assert.Contains(onlyRegistered, UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            run.Phone.Execute("call AlertView.LeftButtonAction");
            OpenWest(run);
            run.Phone.Execute("call " + Cells + "/ArenaCellItem[0].ButtonAction");
            Assert.Contains(onlyRegistered, UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            // The alert must stop the flow: the state stays ZoneView, no PUT under /arena/ is
            // sent, and My Arenas never fetches its list.
            Assert.Equal(ArenaUiState.ZoneView, Arena_Manger.instance.Uimanger.currentState);
            Assert.DoesNotContain(run.Server.Requests, r => r.Method == "PUT" && r.Path.StartsWith("/arena/"));
            Assert.False(run.Requested("GET", "/arena/my-arenas"));
        }

        [Fact]
        public void TakingAStadiumLocksItBattlesTheHolderAndShowsTheWonSummary()
        {
            using var run = AtArena();
            OpenWest(run);
            LineUp(run);
            // The lock on stadium 31 must go out before the battle view appears.
            Assert.True(run.Requested("PUT", "/arena/31/lock/1"));
            Assert.True(run.Phone.WaitUntil(() => Arena_Manger.instance.Uimanger.currentState == ArenaUiState.BattleView, 5f));
            var create = run.Server.Requests.First(r => r.Method == "POST" && r.Path == "/arena/31/battle");
            // The battle request carries the three picked ids in pick order, as traced in LineUp.
            Assert.Contains("\"card_ids\":[\"uc_9002\",\"uc_9003\",\"uc_9004\"]", create.Body);
            Assert.Contains("/opponentName \"COURTVISION\"", run.Phone.Dump(M + "packbattle"));

            // The rounds play out: the bot places its cards, the player's turn plays itself when its time runs out.
            Assert.True(run.Phone.WaitUntil(() => Text(M + "summaryTitleText").Length > 0, 300f), "no summary");
            var submit = run.Server.Requests.First(r => r.Method == "POST" && r.Path == "/arena/31/battle/submit");
            Assert.Contains("\"war_id\":7001", submit.Body);
            // Splitting on "c_card_id" and subtracting one counts its occurrences, so three of
            // them means three played cards were submitted.
            Assert.Equal(3, submit.Body.Split("c_card_id").Length - 1);
            Assert.Equal(LocalizationManager.Instance.GetText("BattleSummaryYouWon").ToUpper(), Text(M + "summaryTitleText"));
            Assert.Equal("YOU TOOK BAYFRONT FIELD!", Text(M + "summaryMessageText"));
            // After a win, the energy timer text reads 02:00:00.
            Assert.Equal("02:00:00", Text(M + "energyTimeText"));

            // A second war starts from no picks: it is fought with its own cards.
            run.Phone.Execute("click " + M + "summaryContinueButton");
            // After continuing, the region is tapped again, and a fixed two-second wait lets its
            // stadiums load. LineUp then takes stadium index 2, which is arena 33.
            run.Phone.Execute("click " + M + "mapParent/west/BackGround");
            run.Phone.Wait(2f);
            LineUp(run, 2, 2, 4, 5);
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/arena/33/battle"), 5f));
            // The second war's ids follow its own picks 2, 4 and 5, not the first war's.
            Assert.Contains("\"card_ids\":[\"uc_9003\",\"uc_9005\",\"uc_9006\"]", run.Server.Requests.Last(r => r.Path == "/arena/33/battle").Body);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AWarThatTheServerCountsLostShowsItsMessageAsLost()
        {
            // The submit reply is replaced with status 417, message "Lost", and energy_exp_at 0.
            using var run = AtArena(GameRun.SampleDataWith(("POST/arena/31/battle/submit.json",
                "{\"status\":417,\"message\":\"Lost\",\"data\":{\"msg\":\"CourtVision keeps Bayfront Field\",\"header\":\"Defeat\",\"energy_exp_at\":0},\"timestamp\":1717000000000}")));
            OpenWest(run);
            LineUp(run);
            Assert.True(run.Phone.WaitUntil(() => Text(M + "summaryTitleText").Length > 0, 300f), "no summary");
            // The title comes from the localized lost text, not the reply's "Defeat" header, while
            // the message is the reply's msg upper-cased.
            Assert.Equal(LocalizationManager.Instance.GetText("BattleSummaryYouLost").ToUpper(), Text(M + "summaryTitleText"));
            Assert.Equal("COURTVISION KEEPS BAYFRONT FIELD", Text(M + "summaryMessageText"));
            // No active energy timer must exist after this loss.
            Assert.False(GameObject.Find(M + "energyTimeText") != null);
        }

        [Fact]
        public void QuittingAWarOnTheHoldersTurnStopsItsBot()
        {
            using var run = AtArena();
            OpenWest(run);
            LineUp(run);
            Assert.True(run.Phone.WaitUntil(() => Arena_Manger.instance.Uimanger.currentState == ArenaUiState.BattleView, 5f));
            // The three-second pause lets the battle view settle before the first tap, the same as
            // in the tutorial test.
            run.Phone.Wait(3f);
            // The player leads the first round, and the turn goes to the holder (the bot).
            run.Phone.Execute("click " + M + "packbattle/playercardcontent/uc_9002");
            run.Phone.Wait(1f);
            run.Phone.Execute("call PackBattle.ParameterSelected " + M + "packbattle/Carddetailsmask/skl");
            run.Phone.Execute("call PackBattle.ParameterSelected " + M + "packbattle/Carddetailsmask/pow");
            run.Phone.Execute("call PackBattle.CardConfirmed");
            // The top bar's left button asks to leave, and the alert's right button confirms,
            // which sends PUT /arena/31/battle/quit.
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("PUT", "/arena/31/battle/quit"), 5f));
            // The six seconds give a still-running bot time to act. An empty exception log
            // afterwards shows it stopped without throwing.
            run.Phone.Wait(6f);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void MyArenasListsOwnedAndLostStadiumsAndPullingBackReturnsTheCards()
        {
            using var run = AtArena();
            run.Phone.Execute("call Arena_Views.OnClickMyArena");
            // One child in the lost list marks My Arenas as loaded.
            Assert.True(run.Phone.WaitUntil(() => Arena_Manger.instance.myareanaLostContent.childCount == 1, 5f));
            Assert.Equal(ArenaUiState.MyArenaList, Arena_Manger.instance.Uimanger.currentState);
            Assert.Contains("/ArenaName \"Harbor Dome\"", run.Phone.Dump(M + "myarenacontent"));
            string lost = run.Phone.Dump(M + "myareanaLostContent");
            Assert.Contains("/ArenaName \"Canyon Bowl\"", lost);
            // A lost stadium's tag reads the localized "Avenge" instead of an owned label.
            Assert.Contains("/OwnedImage/Text \"" + LocalizationManager.Instance.GetText("Avenge").ToUpper() + "\"", lost);

            // Tapping the owned cell opens its detail view, whose state name is filled in once its
            // data arrives.
            run.Phone.Execute("click " + M + "myarenacontent/myarenaCell(Clone)");
            Assert.True(run.Phone.WaitUntil(() => Text(M + "myarenaStateName") == "California", 5f));
            Assert.Equal(ArenaUiState.MyArenaView, Arena_Manger.instance.Uimanger.currentState);
            Assert.Equal("Harbor Dome", Text(M + "myarenaTeamName"));

            // Pulling back first asks for confirmation. The right button sends PUT
            // /arena/32/pull-back, after which a second alert shows the server's message.
            run.Phone.Execute("call Arena_Manger.PullbackMycards");
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("PUT", "/arena/32/pull-back") && UIManager.Instance.alertViewController.CurrentAlertView != null, 5f));
            Assert.Equal("Your cards are back in your album. Harbor Dome is open to all.", UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheWorldLeaderboardListsTheTeamsByTheStadiumsTheyHold()
        {
            using var run = AtArena();
            run.Phone.Execute("call Arena_Views.OnClickLeaderBoard");
            Assert.True(run.Phone.WaitUntil(() => Arena_Manger.instance.Uimanger.currentState == ArenaUiState.WordLeaderboard, 5f));
            // GetComponentsInChildren walks the hierarchy depth-first, so the names come out in
            // row order, and the comparison checks ranking, not just membership.
            var rows = Arena_Manger.instance.leaderBoardContent.GetComponentsInChildren<Transform>()
                .Where(t => t.name == "TeamNameText").Select(t => t.GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(new[] { "MESA COYOTES", "HARBOR CITY GULLS", "LAKESIDE HERONS", "SUMMIT RAMS" }, rows);
            // The fourth row's rank text is checked too, covering the last place.
            Assert.Contains("/RankText \"4\"", run.Phone.Dump(M + "leaderBoardContent"));
        }

        /// <summary>
        /// Powers roots the power-up view, and TiredCard is the first tired card's cell under it.
        /// </summary>
        const string Powers = M + "views8/";
        const string TiredCard = Powers + "Content/CellPrefab(Clone)/Views/";

        [Fact]
        public void ThePowerUpScreenShowsThePlayersCombosAndTheCardsWhoseEnergyWentDown()
        {
            using var run = AtArena();
            run.Phone.Execute("call Arena_Views.OnClickCombos");
            Assert.True(run.Phone.WaitUntil(() => GameObject.Find(TiredCard + "playerText") != null, 5f), "no tired cards");
            string screen = run.Phone.Dump(Powers);
            // A dump line ending in "\n" right after the path matches an object with no text. So
            // powers2 must be disabled and must show its buy button, while powers0 and powers1
            // carry counts 2 and 1.
            Assert.Contains(Powers + "powers0/PowerFrame/Tag/Child0 \"2\"", screen);
            Assert.Contains(Powers + "powers1/PowerFrame/Tag/Child0 \"1\"", screen);
            Assert.Contains(Powers + "powers2 disabled\n", screen);
            Assert.Contains(Powers + "powers2/BuyButton\n", screen);
            Assert.Equal("MARCUS DOYLE", Text(TiredCard + "playerText"));
            // Only the hours and minutes are fixed, because seconds pass between the reply and the
            // read.
            Assert.StartsWith("03:59:", Text(TiredCard + "timerText"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ABarAppliedFromTheBigCardTakesItsHoursOffTheCardsRest()
        {
            using var run = AtArena();
            run.Phone.Execute("call Arena_Views.OnClickCombos");
            Assert.True(run.Phone.WaitUntil(() => GameObject.Find(TiredCard + "timerText") != null, 5f), "no tired cards");
            // The first small card opens the big-card panel on TopCanvas, which lists the energy
            // bars that can be applied.
            run.Phone.Execute("call " + Powers + "SmallCardCell[0].ShowBigcard");
            const string Combos = "TopCanvas/AlbumCardPanel(Clone)/combosPanel/";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Combos).Contains("energyElements0/PowerFrame/Tag/Child0 \"2\""), 5f));
            // Choosing the first energy element raises a confirmation, and its right button sends
            // the apply request.
            run.Phone.Execute("call BigCardView.SelectedEnergyBarSelected " + Combos + "energyElements0");
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/arena/cards/energy"), 5f));
            // Two frames let the view take in the reply before it is read.
            run.Phone.Frames(2);

            var apply = run.Server.Requests.First(r => r.Method == "POST" && r.Path == "/arena/cards/energy");
            // The body names the tired card and one bar, with no other boosts. The timer then
            // drops from 03:59 to 01:59 and the energy reads 76%.
            Assert.Equal("{\"attributes\":[{\"c_id\":\"uc_9012\",\"bars\":1,\"jucs\":0,\"boost\":0}]}", apply.Body);
            Assert.StartsWith("01:59:", Text(TiredCard + "timerText"));
            Assert.Equal("76%", Text(TiredCard + "percentText"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheTutorialRunsOnFirstEntryThroughASampleBattleAndThenEnds()
        {
            using var run = AtArena(tutorial: true);
            var tutorial = Arena_Manger.instance.arenatutorial;
            // With the flag set, the tutorial starts at its landing step and its overlay is
            // active.
            Assert.Equal(Arena_Tuorial.AreanaTutorialState.LandingPage, tutorial.currentstate);
            Assert.True(tutorial.tutorialPrefab.activeInHierarchy);
            OpenWest(run);
            // The tutorial region lists its own sample stadium, NORTHFIELD, in place of the usual
            // ones.
            Assert.Contains("/arenaName \"NORTHFIELD\"", run.Phone.Dump(Cells));
            LineUp(run);
            Assert.Equal(Arena_Tuorial.AreanaTutorialState.CardSelect, tutorial.currentstate);
            // The tutorial battle is created through /arena/tutorial/battle, not the stadium's
            // battle endpoint.
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/arena/tutorial/battle"), 5f));

            // The tutorial battle waits for the player's cards: the first round's with two parameters, the
            // second's after the opponent's, the third's again with two.
            var battle = Arena_Manger.instance.packbattle;
            // leads is true for rounds the player opens; those need both parameters before
            // confirming.
            void Play(string card, bool leads)
            {
                run.Phone.Execute("click " + M + "packbattle/playercardcontent/" + card);
                run.Phone.Wait(1f);
                if (leads)
                {
                    run.Phone.Execute("call PackBattle.ParameterSelected " + M + "packbattle/Carddetailsmask/skl");
                    run.Phone.Execute("call PackBattle.ParameterSelected " + M + "packbattle/Carddetailsmask/pow");
                }
                run.Phone.Execute("call PackBattle.CardConfirmed");
            }
            run.Phone.Wait(3f);
            Play("uc_9002", true);
            // The second round starts only after the tutorial reaches its second-card step, which
            // follows the opponent's play.
            Assert.True(run.Phone.WaitUntil(() => battle.tutorial.currentstate == TutorialState.SecoundCardConfirm, 20f));
            Play("uc_9003", false);
            // The "place a card" prompt marks the third round, which the player leads again.
            Assert.True(run.Phone.WaitUntil(() => battle.infotex.text == LocalizationManager.Instance.GetText("PlaceACard").ToUpper(), 20f));
            Play("uc_9004", true);
            Assert.True(run.Phone.WaitUntil(() => Text(M + "summaryMessageText").Length > 0, 30f), "no summary");

            Assert.Equal(LocalizationManager.Instance.GetText("TutorialCompleted").ToUpper(), Text(M + "summaryMessageText"));
            // No lock or submit request may be sent, because the tutorial war never touches a real
            // stadium.
            Assert.DoesNotContain(run.Server.Requests, r => r.Path.Contains("/lock/") || r.Path.EndsWith("/submit"));
            Assert.False(tutorial.ShowTutorial());
            // Completion is stored under the tutorial's PlayerPrefs key, so ShowTutorial stays
            // false on later entries.
            Assert.True(PlayerPrefs.HasKey(tutorial.tutorialCompleteKey));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheLaunchPrefetchesTheArenaMapOfThePlayersCountry()
        {
            // The arena is never opened here, so these requests can only come from the home
            // screen's start-up.
            using var run = GameRun.AtHome();
            Assert.True(run.Phone.WaitUntil(() => run.Requested("GET", "/images/arena/map_east.png"), 5f));
            Assert.True(run.Requested("GET", "/arena/countries"));
            Assert.True(run.Requested("GET", "/arena/map/1"));
        }
    }
}
