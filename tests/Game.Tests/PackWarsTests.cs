/*
 * Drives Pack Wars end to end through the phone: the record screen, the leaderboard, the
 * battle-pack store, battles against the bot, and a battle against a second game process. The
 * helpers build on one another. AtPackWars opens the screen on a fresh match address, and AtStore
 * or InBotBattle continue from there. Tests assert on dumps under View, on requests the server
 * logged, and on singletons such as CardsBattle.instance. PlayCard plays one turn, and Exchanges
 * counts exchange requests to track rounds. The two-player test alternates frames between this
 * game and a SecondGame. SecondGame keeps commands in step by reading each reply up to a sync
 * marker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GameServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Pack Wars: the battle screen, the battle-pack store, battles against the bot and another game, the leaderboard.</summary>
    public class PackWarsTests
    {
        /// <summary>
        /// Root path of the Pack Wars panel; scoping dumps to it keeps the asserts' paths short and
        /// limits the output to this screen.
        /// </summary>
        const string View = "Canvas/mainCanvas/PackWarViewPanel(Clone)";

        /// <summary>A signed-in player on the Pack Wars screen (the side menu's row 7), its record loaded. Matches are
        /// opened at a free port of this machine (the run's GAME_MATCH_ADDRESS setting).</summary>
        static GameRun AtPackWars(string data = null, string matchAddress = null)
        {
            // The match address is set before the scene opens. Without an explicit address each
            // run gets its own port, so separate tests never meet in one match.
            Environment.SetEnvironmentVariable("GAME_MATCH_ADDRESS", matchAddress ?? FreeAddress());
            var run = GameRun.AtHome(data).OpenFromSideMenu(7, "PackwarScene");
            // "START PACK BATTLE" on the status label is the sign that the screen and its record
            // have loaded.
            Assert.True(run.Phone.WaitUntil(() => Battle != null && Battle.BattleStatus.text == "START PACK BATTLE", 10f));
            return run;
        }

        static string FreeAddress()
        {
            // Port 0 makes the system pick an unused loopback port. Stopping the listener right
            // away leaves that port for the game to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The address is returned as host:port, the form the tests pass through
            // GAME_MATCH_ADDRESS.
            return "127.0.0.1:" + port;
        }

        static PackwarUserbattleView Battle => Object.FindObjectOfType<PackwarUserbattleView>();

        /// <summary>
        /// First throws when nothing matches, so a missing tile or row fails the test at that
        /// point.
        /// </summary>
        static T Cell<T>(Func<T, bool> which) where T : Object => Object.FindObjectsOfType<T>().First(which);

        static AlertView Alert => UIManager.Instance.alertViewController.CurrentAlertView;

        /// <summary>Start, then the store's free pack claimed (Proceed): the battle looks for an opponent.</summary>
        static void ClaimFreePack(GameRun run)
        {
            run.Phone.Execute("call PackwarUserbattleView.OnStartTapAction");
            // The store tiles fill in after Start; the free tile must exist before its button is
            // pressed.
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<StorePackItemPW>().Any(c => c.packName.text == "Free Battle Pack"), 5f));
            Cell<StorePackItemPW>(c => c.packName.text == "Free Battle Pack").BuyButtonAction();
            // One frame lets the confirmation alert appear before its right (Proceed) button is
            // called.
            run.Phone.Frames(1);
            run.Phone.Execute("call AlertView.RightButtonAction");
        }

        static CardsBattle Cards => CardsBattle.instance;

        static string RunningPanel => View + "/tabs1";

        /// <summary>Waits for the player's turn, then places the card (and picks the two attributes when the card leads the round).</summary>
        static void PlayCard(GameRun run, string cardId, string attribute1 = null, string attribute2 = null, Action<float> wait = null)
        {
            // Waits for the player's turn and for the turn timer's current time to pass 2, up to
            // 30 s; the message names the failure.
            Assert.True(run.Phone.WaitUntil(() => Cards.myTurn && Cards.battleTime != null && Cards.battleTime.currenttime > 2f, 30f), "never the player's turn");
            run.Phone.Frames(1);
            run.Phone.Execute("click " + View + "/PlayersConent/" + cardId);
            (wait ?? run.Phone.Wait)(1.5f);
            // Attributes are picked only when the player leads the round; on an answering turn the
            // leader's pair is used.
            if (attribute1 != null)
            {
                run.Phone.Execute("call CardsBattle.ParameterSelected " + View + "/Card/" + attribute1);
                run.Phone.Execute("call CardsBattle.ParameterSelected " + View + "/Card/" + attribute2);
            }
            // The OK button becomes interactable only once the card and any required attributes
            // are chosen, so a bad pick fails here.
            Assert.True(Cards.CardConfimed.transform.Find("OkButton").GetComponent<UnityEngine.UI.Button>().interactable);
            run.Phone.Execute("call CardsBattle.CardConfirmed");
        }

        /// <summary>
        /// Counts the exchange calls for battle bt_5001, the battle id in the sample replies; each
        /// round adds one.
        /// </summary>
        static int Exchanges(GameRun run) => run.Server.Requests.Count(r => r.Path == "/packwars/battle/exchange/bt_5001");

        [Fact]
        public void LoneGameMeetsTheBotAfterItsWaitAndPlaysTheRoundsToTheSummary()
        {
            using var run = AtPackWars();
            ClaimFreePack(run);
            Assert.True(run.Phone.WaitUntil(() => Cards.matchMakingInfo.text == "SEARCHING FOR AN OPPONENT", 5f));
            // The time is captured once the search label shows, so the bot's delay is measured
            // from the start of the search.
            float searching = Time.time;
            Assert.True(run.Requested("POST", "/packwars/free-pack"));

            // Nobody joins: after 6 to 15 s the bot is the opponent, and the battle is created and its cards fetched.
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/packwars/battle/create"), 16f));
            // The bot must arrive between 6 and 15 s; the extra 0.1 s allows for the last frame's
            // step.
            Assert.InRange(Time.time - searching, 6f, 15.1f);
            // The create request marks the opponent as the bot.
            Assert.Contains("\"bot\":1", run.Server.Requests.First(r => r.Path == "/packwars/battle/create").Body);
            Assert.True(run.Phone.WaitUntil(() => Cards.infotex.text == "PLACE A CARD", 5f));
            string dump = run.Phone.Dump(View);
            Assert.Contains(RunningPanel + "/userName \"ROOKIERUNNER\"", dump);
            Assert.Contains(RunningPanel + "/playerTotalCards \"5\"", dump);
            Assert.Contains(View + "/PlayersConent/bc_1104", dump);

            // Round 1: the player leads with a card and two attributes; the bot answers with its best sum of them.
            PlayCard(run, "bc_1104", "pow", "strn");
            Assert.Contains(RunningPanel + "/userCard/SelectedSkill_1/PowerValue \"86\"", run.Phone.Dump(View));
            Assert.True(run.Phone.WaitUntil(() => Exchanges(run) == 1, 15f));
            // The first exchange records the cards, the players u_1 and u_2, the chosen pow and
            // strn, and u_2 (the bot) in wid as the winner.
            Assert.Contains("\"uocid\":\"bc_1104\",\"utcid\":\"bc_1107\",\"uoid\":\"u_1\",\"utid\":\"u_2\",\"aone\":\"pow\",\"atwo\":\"strn\",\"wid\":\"u_2\"",
                run.Server.Requests.Last(r => r.Path == "/packwars/battle/exchange/bt_5001").Body);
            // Three seconds give the round's result panel time to show its totals and message.
            run.Phone.Wait(3f);
            dump = run.Phone.Dump(View);
            Assert.Contains(View + "/rightCard_TotalText \"TOTAL 180\"", dump);
            Assert.Contains(View + "/wonMessage/Text \"" + Cards.opponentNickName + " won this round\"", dump);

            // Round 2: the bot leads; the player answers with a card, on the bot's attributes.
            PlayCard(run, "bc_1101");
            Assert.True(run.Phone.WaitUntil(() => Exchanges(run) == 2, 5f));
            Assert.Contains("\"uocid\":\"bc_1101\",\"utcid\":\"bc_1109\",\"uoid\":\"u_1\",\"utid\":\"u_2\",\"aone\":\"speed\",\"atwo\":\"hnds\",\"wid\":\"u_2\"",
                run.Server.Requests.Last(r => r.Path == "/packwars/battle/exchange/bt_5001").Body);

            // Rounds 3 to 5: the turn timer runs out and the game places the player's best card.
            Assert.True(run.Phone.WaitUntil(() => !Cards.isBattleStarted, 300f));
            // One exchange per round: five rounds end the battle.
            Assert.Equal(5, Exchanges(run));
            Assert.Contains("\"status\":\"ended\"", run.Server.Requests.Single(r => r.Path == "/packwars/battle/update").Body);
            const string Summary = "TopCanvas/battleLostPrefab(Clone)/BackGround/";
            dump = run.Phone.Dump("TopCanvas");
            Assert.Contains(Summary + "TitleText \"YOU LOST\"", dump);
            // Two rounds to three is the loss; each summary column lists its side's card totals.
            Assert.Contains(Summary + "userscards/PackwarsItem/Text \"2 ROUNDS\"", dump);
            Assert.Contains(Summary + "opponentcards/PackwarsItem/Text \"3 ROUNDS\"", dump);
            Assert.Contains(Summary + "opponentcards/Viewport/Content/summaryPrefab(Clone)/bg1/cardback1/totalText/totalvalue \"171\"", dump);
            Assert.Contains(Summary + "opponentcards/Viewport/Content/summaryPrefab(Clone)/bg2/cardback2/totalText/totalvalue \"180\"", dump);
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>The leaderboard tab picked on the tab bar (its toggle on, then the tab bar told).</summary>
        static void OpenLeaderboardTab(GameRun run)
        {
            // The click turns the tab's toggle on; the call then tells the controller, and the tab
            // is shown only after both.
            run.Phone.Execute("click " + View + "/tabs2");
            run.Phone.Execute("call PackwarsViewController.OnTabAction " + View + "/tabs2");
        }

        /// <summary>
        /// Rows are read in the order of the content's children, so order asserts check the display
        /// order.
        /// </summary>
        static List<LeaderBoardCell> LeaderRows =>
            Object.FindObjectOfType<PackWarLeaderBoard>().content.Cast<Transform>().Select(r => r.GetComponent<LeaderBoardCell>()).ToList();

        [Fact]
        public void BattleScreenShowsTheRecordAndItsTabsUserRowsOpenOneAtATime()
        {
            using var run = AtPackWars();
            string dump = run.Phone.Dump(View);
            Assert.Contains(View + "/tabs0/rank \"12\"", dump);
            Assert.Contains(View + "/tabs0/battleWon \"6\"", dump);
            // 10 battles, 6 won and 1 drawn: 3 lost.
            Assert.Contains(View + "/tabs0/battleLost \"3\"", dump);
            // The sample data gives two battle packs; the store badge shows the same count.
            Assert.Equal(2, GameManager.getInstance().battlePackCount);
            // The leaderboard tab stays inactive until the tab bar picks it.
            Assert.False(Cards.tabs[2].activeSelf);

            OpenLeaderboardTab(run);
            Assert.True(Cards.tabs[2].activeSelf);
            // Only clones of the user cell are counted, which leaves out any template object of
            // the same type.
            var userRows = Object.FindObjectsOfType<PackWarUserItem>().Where(r => r.name == "PackWar_UserCell(Clone)").ToList();
            Assert.Equal(10, userRows.Count);
            // A user row opens on a tap; a tap while one is open closes that one, its arrow turned back.
            run.Phone.Execute("call " + View + "/_parent/PackWarUserDetailsView.UserItemTapAction " + View + "/_parent/PackWar_UserCell(Clone)[0]");
            Assert.True(userRows[0].UserInfo.activeSelf);
            // An open row turns its arrow to 270°, and closing it turns the arrow back to 0. The
            // precision of 1 compares to one decimal place.
            Assert.Equal(270f, userRows[0].arrow.GetComponent<RectTransform>().eulerAngles.z, 1);
            run.Phone.Execute("call " + View + "/_parent/PackWarUserDetailsView.UserItemTapAction " + View + "/_parent/PackWar_UserCell(Clone)[1]");
            Assert.False(userRows[0].UserInfo.activeSelf);
            Assert.Equal(0f, userRows[0].arrow.GetComponent<RectTransform>().eulerAngles.z, 1);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void LeaderboardListsThePlayersByRankAndByWinPercentageThePlayersOwnRowFirst()
        {
            using var run = AtPackWars();
            OpenLeaderboardTab(run);
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(View).Contains("/content/u_3/LeaderName"), 5f));
            var rows = LeaderRows;
            // u_1 appears twice: once as the pinned own row and once at its place in the ranking.
            Assert.Equal(new[] { "u_1", "u_2", "u_4", "u_5", "u_1", "u_3" }, rows.Select(r => r.name));
            Assert.Equal(new[] { "12", "1", "2", "3", "12", "13" }, rows.Select(r => r.LeaderPoints.text));
            Assert.Equal("COURTVISION", rows[1].LeaderName.text);
            // The own row inside the ranking is tinted; the other rows keep white text.
            Assert.NotEqual(Color.white, rows[4].LeaderName.color);
            Assert.Equal(Color.white, rows[1].LeaderName.color);
            // Exactly one leaderboard request is sent on opening, with this page and size query.
            Assert.Equal("p=0&l=50", run.Server.Requests.Single(r => r.Path == "/packwars/leaderboard").Query);

            run.Phone.Execute("call PackWarLeaderBoard.ShowWinPercentages");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("GET", "/packwars/leaderboard/winper"), 5f));
            // Two frames let the rows redraw with the percentages after the reply arrives.
            run.Phone.Frames(2);
            // The player's own row counts the battles without the draw: 6 of 9.
            Assert.Equal(new[] { "66%", "78%", "70%", "64%", "60%", "41%" }, LeaderRows.Select(r => r.LeaderPoints.text));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PendingBattleCountsDownToItsEndAndBlocksStartThenShowsTheServersRoundSummary()
        {
            // The pending reply now holds an unfinished battle whose ended_at is 90 s after the
            // reply's timestamp (1717000090 − 1717000000), hence "01:29".
            string data = GameRun.SampleDataWith(("GET/packwars/battle/pending.json",
                "{\"status\":200,\"message\":\"Success\",\"count\":1,\"timestamp\":1717000000,\"data\":{\"_id\":\"bt_5001\",\"status\":\"cards_distributed\",\"ended_at\":1717000090,\"cards_distributed\":[]}}"));
            var run = GameRun.SignedIn(data);
            using (run)
            {
                // This test goes straight to the scene instead of through AtPackWars, so it sets
                // the match address itself.
                Environment.SetEnvironmentVariable("GAME_MATCH_ADDRESS", FreeAddress());
                run.FinishTransition("HomeScene");
                run.OpenFromSideMenu(7, "PackwarScene");
                Assert.True(run.Phone.WaitUntil(() => Battle != null && Battle.BattleStatus.text == "01:29", 10f));
                run.Phone.Execute("call PackwarUserbattleView.OnStartTapAction");
                // While a battle is pending, Start must not open the store.
                Assert.DoesNotContain("PackWarStoreViewPanel", run.Phone.Dump(View));

                // The battle has ended when the countdown does: the server's rounds are shown.
                File.Copy(Path.Combine(data, "GET/packwars/battle/summary/bt_5001.json"), Path.Combine(data, "GET/packwars/battle/pending.json"), true);
                // 95 s covers the 90 s countdown plus the polls that follow it.
                Assert.True(run.Phone.WaitUntil(() => Battle.BattleStatus.text == "START PACK BATTLE", 95f));
                const string Summary = "TopCanvas/battleLostPrefab(Clone)/BackGround/";
                string dump = run.Phone.Dump("TopCanvas");
                Assert.Contains(Summary + "TitleText \"YOU WON\"", dump);
                Assert.Contains(Summary + "userscards/PackwarsItem/Text \"2 ROUNDS\"", dump);
                Assert.Contains(Summary + "opponentcards/PackwarsItem/Text \"1 Round\"", dump);
                // The summary from the server offers no Battle Again button.
                Assert.DoesNotContain("BattleAgain_Button", dump);
                Assert.Empty(run.Phone.Exceptions);
            }
        }

        /// <summary>The battle-pack store, opened with Start on the battle screen.</summary>
        static GameRun AtStore(string data = null)
        {
            var run = AtPackWars(data);
            run.Phone.Execute("call PackwarUserbattleView.OnStartTapAction");
            // The store is ready when all four tiles exist; one more frame lets their texts
            // settle.
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<StorePackItemPW>().Length == 4, 5f));
            run.Phone.Frames(1);
            return run;
        }

        static StorePackItemPW Tile(string name) => Cell<StorePackItemPW>(c => c.packName.text == name);

        [Fact]
        public void BattlePackBoughtWithCoinsOffersBattleWhichLooksForAnOpponent()
        {
            using var run = AtStore();
            Assert.Equal("300", Tile("Battle Pack").coinPurchaseValueText.text);
            Assert.False(Tile("Battle Pack").soldOutPanel.activeSelf);
            Assert.Equal("FREE", Tile("Free Battle Pack").timeDisplayText.text);
            Assert.Equal("$1.99", Tile("Legends Battle Pack").pricePurchaseValueText.text);
            // The badge repeats the battle-pack count, 2, from the sample data.
            Assert.Contains("/PackWarStoreViewPanel(Clone)/badgeText \"2\"", run.Phone.Dump(View));

            Tile("Battle Pack").BuyButtonAction();
            run.Phone.Frames(1);
            // The confirmation text is built with no spaces around the quotes and a line break
            // before the price.
            Assert.Equal("You are about to buy\"Battle Pack\"for\n300Coins.", Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<PurchaseSuccessPopUp>() != null, 5f));
            // A coin purchase sends exactly one buy request, carrying this item id.
            Assert.Contains("\"item_id\":\"pw_1\"", run.Server.Requests.Single(r => r.Path == "/inventory/v3/buy/with/coin").Body);
            var popUp = Object.FindObjectOfType<PurchaseSuccessPopUp>();
            Assert.Equal("AWESOME, ALL SET!", popUp.titleText.text);
            Assert.Equal("BATTLE", popUp.openText.text);
            // The user's coins are read back after the purchase reply has updated them.
            Assert.Equal(1250, GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins);

            run.Phone.Execute("call PurchaseSuccessPopUp.OpenNowButtonAction");
            // Open Now puts the bought pack first in packWarPacks and starts the opponent search.
            Assert.Equal("up_7102", GameManager.getInstance().packWarPacks[0].pId);
            Assert.Equal("SEARCHING FOR AN OPPONENT", Cards.matchMakingInfo.text);
            run.Phone.Frames(1);
            Assert.DoesNotContain("PackWarStoreViewPanel", run.Phone.Dump(View));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void FreePackWaitsForItsTimerAndAPricedPackGoesToBillingWhichAnswersUnpaid()
        {
            // The next free pack comes an hour after the store's time.
            string user = File.ReadAllText(Path.Combine(GameRun.SampleData, "GET/users/v2/user.json")).Replace("\"pft\": 1716996400", "\"pft\": 1717003600");
            using var run = AtStore(GameRun.SampleDataWith(("GET/users/v2/user.json", user)));
            // Either form passes, depending on whether a second has ticked before the tile is
            // read.
            Assert.Matches(@"^(01:00:00|59:59)$", Tile("Free Battle Pack").timeDisplayText.text);
            Tile("Free Battle Pack").BuyButtonAction();
            run.Phone.Frames(1);
            // While the timer runs, the free tile opens no alert and sends no request.
            Assert.Null(Alert);
            Assert.False(run.Requested("POST", "/packwars/free-pack"));

            Tile("Legends Battle Pack").BuyButtonAction();
            run.Phone.Frames(1);
            Assert.Equal("You are about to buy\"Legends Battle Pack\"for\n$1.99.", Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Wait(1f);
            // The billing plugin's call log must show a purchase of the legends product.
            Assert.Contains("purchaseProduct(com.example.cards.battlepack.legends)", Prime31.GoogleIAB.Calls);
            // The billing reply counts as unpaid: the cancelled text shows, and there is no server
            // purchase, success popup or new pack.
            Assert.Equal(LocalizationManager.Instance.GetText("PurchaseCancelled"), Alert.descriptionText.text);
            Assert.False(run.Requested("POST", "/iap/purchase"));
            Assert.Null(Object.FindObjectOfType<PurchaseSuccessPopUp>());
            Assert.Empty(GameManager.getInstance().packWarPacks);
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>The battle against the bot, up to the player's first turn.</summary>
        static GameRun InBotBattle(string data = null)
        {
            var run = AtPackWars(data);
            ClaimFreePack(run);
            // 25 s covers the bot's wait of up to 15 s plus creating the battle and fetching its
            // cards.
            Assert.True(run.Phone.WaitUntil(() => Cards.infotex.text == "PLACE A CARD", 25f));
            return run;
        }

        [Fact]
        public void RoundWithEqualSumsIsADrawAndIsSentAsOne()
        {
            // The bot's best card on defense and strength sums to 171, as the player's bc_1104 does; its weakest (bc_1108)
            // is the player's weakest (bc_1103) again, so the exchange's last pairing of the cards left is drawn too.
            string cards = File.ReadAllText(Path.Combine(GameRun.SampleData, "GET/packwars/battle/cards/bt_5001.json"))
                .Replace("\"pow\": 89,\n          \"hnds\": 68,\n          \"strn\": 91", "\"pow\": 85,\n          \"hnds\": 68,\n          \"strn\": 86")
                .Replace("\"speed\": 85,\n          \"skl\": 80,\n          \"pow\": 76,\n          \"hnds\": 73,\n          \"strn\": 79",
                    "\"speed\": 79,\n          \"skl\": 81,\n          \"pow\": 82,\n          \"hnds\": 77,\n          \"strn\": 80");
            // Worked: the bot card's pow and strn now sum to 85 + 86 = 171, the total the player's
            // bc_1104 reaches.
            using var run = InBotBattle(GameRun.SampleDataWith(("GET/packwars/battle/cards/bt_5001.json", cards)));
            PlayCard(run, "bc_1104", "pow", "strn");
            Assert.True(run.Phone.WaitUntil(() => Exchanges(run) == 1, 15f));
            string body = run.Server.Requests.Single(r => r.Path == "/packwars/battle/exchange/bt_5001").Body;
            Assert.Contains("\"utcid\":\"bc_1107\",\"uoid\":\"u_1\",\"utid\":\"u_2\",\"aone\":\"pow\",\"atwo\":\"strn\",\"wid\":\"DRAW\"", body);
            // Both drawn pairings go in the same exchange body, each with DRAW as its winner.
            Assert.Contains("\"uocid\":\"bc_1103\",\"utcid\":\"bc_1108\",\"uoid\":\"u_1\",\"utid\":\"u_2\",\"aone\":\"pow\",\"atwo\":\"skl\",\"wid\":\"DRAW\"", body);
            run.Phone.Wait(2.5f);
            string dump = run.Phone.Dump(View);
            Assert.Contains(View + "/wonMessage/Text \"It's a draw!\"", dump);
            Assert.Contains(View + "/leftCard_TotalText \"TOTAL 171\"", dump);
            Assert.Contains(View + "/rightCard_TotalText \"TOTAL 171\"", dump);
            // A single round is recorded, and its status is Draw.
            Assert.Equal(BattleStatus.Draw, Cards.warDetails.rounds.Single().gameStatus);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void QuittingABattleAsksFirstAndYesGoesBackToTheBattleScreen()
        {
            using var run = InBotBattle();
            // The left button on the top panel asks before quitting; the alert's left button
            // stays, its right button leaves.
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            Assert.Equal("The game will continue on your behalf.", Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.LeftButtonAction");
            Assert.True(Cards.isBattleStarted);
            Assert.Contains(View + "/PlayersConent/bc_1101", run.Phone.Dump(View));

            // History requests are counted first, so the refresh after leaving shows up as a rise.
            int histories = run.Server.Requests.Count(r => r.Path == "/packwars/battle/history");
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.False(Cards.isBattleStarted);
            Assert.True(run.Phone.WaitUntil(() => Battle != null && Battle.BattleStatus.text == "START PACK BATTLE", 10f));
            string dump = run.Phone.Dump(View);
            Assert.Contains(View + "/TabBar_Buttons_Panel", dump);
            Assert.Contains(View + "/tabs0/battleWon \"6\"", dump);
            Assert.DoesNotContain(RunningPanel + "/userName", dump);
            // Leaving reloads the battle history, and it sends no exchange for the abandoned
            // battle.
            Assert.True(run.Server.Requests.Count(r => r.Path == "/packwars/battle/history") > histories);
            Assert.False(run.Requested("PUT", "/packwars/battle/exchange/bt_5001"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void SecondGameOnThisMachineJoinsTheMatchAndTheTwoPlayTheBattleThroughTheirMessages()
        {
            // Both games get the same address; the first one to search becomes the host.
            string address = FreeAddress();
            using var run = AtPackWars(matchAddress: address);
            ClaimFreePack(run);
            Assert.True(run.Phone.WaitUntil(() => Cards.matchMakingInfo.text == "SEARCHING FOR AN OPPONENT", 5f));
            // This game searched first, so it runs the match as the server.
            Assert.True(ConnectionSetup.Getinstance().isServer);

            // The opponent starts the game, opens Pack Wars and claims its free pack: it joins the open match.
            using var second = new SecondGame(address);
            second.Execute("call PackwarUserbattleView.OnStartTapAction");
            second.Execute("wait 3");
            second.Execute("call StorePackItemPW.BuyButtonAction");
            second.Execute("call AlertView.RightButtonAction");
            // The two games run in turn, five frames each.
            void Both(Func<bool> until, float seconds)
            {
                // The loop runs up to six passes per second of budget, each pass five frames per
                // game. Worked: 30 s gives 180 passes, or 900 frames each. The until check ends it
                // early.
                for (int i = 0; i < seconds * 6 && !until(); i++)
                {
                    run.Phone.Frames(5);
                    second.Execute("frames 5");
                }
                // If the budget runs out first, the check is made once more and the assert fails.
                Assert.True(until());
            }
            void Together(float seconds)
            {
                // The end time is measured on this game's clock; an extra second of budget covers
                // the last pass's overshoot.
                float end = Time.time + seconds;
                Both(() => Time.time >= end, seconds + 1f);
            }

            // The host creates the battle for both players' packs and tells the opponent its id.
            Both(() => Cards.myTurn && Cards.battleTime != null && Cards.battleTime.currenttime > 2f, 30f);
            string created = run.Server.Requests.Single(r => r.Path == "/packwars/battle/create").Body;
            // The create request pairs this game with the second game's pack up_7101 and user u_2,
            // with no bot flag.
            Assert.Contains("\"utpid\":\"up_7101\",\"utid\":\"u_2\"", created);
            Assert.DoesNotContain("bot", created);
            Assert.Contains(RunningPanel + "/opponentName \"COURTVISION\"", run.Phone.Dump(View));
            // Each game shows the other player's name, so the player details went across the
            // match.
            Assert.Contains(RunningPanel + "/opponentName \"ROOKIERUNNER\"", second.Execute("dump " + View));

            // Round 1 is the host's; the opponent's turn timer places its answer. The other rounds are played the same way.
            PlayCard(run, "bc_1104", "pow", "strn", Together);
            Both(() => !Cards.isBattleStarted, 400f);
            // Both games leave the match at the end: neither hears of the other's leaving as a lost connection.
            Together(ConnectionSetup.DisconnectTimeout + 5f);
            const string Summary = "TopCanvas/battleLostPrefab(Clone)/BackGround/";
            string mine = run.Phone.Dump("TopCanvas"), theirs = second.Execute("dump TopCanvas");
            Assert.Contains(Summary + "TitleText \"YOU LOST\"", mine);
            Assert.Contains(Summary + "userscards/PackwarsItem/Text \"2 ROUNDS\"", mine);
            Assert.Contains(Summary + "TitleText \"YOU WON\"", theirs);
            Assert.Contains(Summary + "userscards/PackwarsItem/Text \"3 ROUNDS\"", theirs);
            Assert.DoesNotContain("AlertView", mine + theirs);
            Assert.Equal(5, Exchanges(run));
            Assert.Contains("\"uocid\":\"bc_1104\",\"utcid\":\"bc_1107\"", run.Server.Requests.First(r => r.Path == "/packwars/battle/exchange/bt_5001").Body);
            // Only the host settles the rounds with the server.
            Assert.DoesNotContain(second.Server.Requests, r => r.Path == "/packwars/battle/create" || r.Path.StartsWith("/packwars/battle/exchange") || r.Path == "/packwars/battle/update");
            Assert.True(second.Server.Requests.Any(r => r.Path == "/packwars/battle/cards/bt_5001"));
            // The second game's error output must contain no exception text.
            Assert.DoesNotContain("Exception", second.Errors);
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// A second game on this machine: the start run as its own process, signed in as the opponent (the sample
        /// data with the opponent's user, on its own server stand-in), driven by its commands. Each command's
        /// output is read up to a marker dump, so the two games take turns.
        /// </summary>
        sealed class SecondGame : IDisposable
        {
            /// <summary>
            /// The opponent's user reply sits next to the sample data folder and replaces the user
            /// file in the second game's data.
            /// </summary>
            static readonly string OpponentUser = Path.Combine(GameRun.SampleData, "../opponent/GET/users/v2/user.json");

            public StandInServer Server { get; }
            readonly Process process;
            /// <summary>
            /// Each instance gets a unique temp folder, so the second game's saved files never mix
            /// with another run's.
            /// </summary>
            readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            readonly StringBuilder errors = new StringBuilder();
            int marker;

            public SecondGame(string matchAddress)
            {
                Server = new StandInServer(GameRun.SampleDataWith(("GET/users/v2/user.json", File.ReadAllText(OpponentUser))));
                Server.Start();
                // Starts the Start executable from the test output folder, pointing it at its own
                // data folder and its own server.
                var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Start"), new[] { "--data", dataFolder, "--server", Server.BaseUrl, "--quiet" })
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                };
                // Both games receive the same match address through the environment.
                start.Environment["GAME_MATCH_ADDRESS"] = matchAddress;
                process = Process.Start(start);
                // Error output arrives on another thread, so appends and reads of errors take the
                // same lock.
                process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
                process.BeginErrorReadLine();
                // Startup script: the splash transition, a login as the opponent, the home
                // transition, side-menu row 7, and the Pack Wars transition with time to load.
                foreach (var command in new[]
                {
                    "wait 5", "call TransitionAnimation.OnStartLoopAnimation", "wait 2", "call TransitionAnimation.OnAnimationCompletion",
                    "call LaunchScreen.ExistingUserButtonAction",
                    "type LaunchScreen/LoginScreen(Clone)/emailInputField court.vision@example.com",
                    "type LaunchScreen/LoginScreen(Clone)/passwordInputField secret123",
                    "call LoginScreen.LoginButtonAction", "wait 3",
                    "call TransitionAnimation.OnStartLoopAnimation", "wait 2", "call TransitionAnimation.OnAnimationCompletion", "wait 2",
                    "call TopPanel.LeftButtonAction", "call SideMenuPanel.TapAction 7", "wait 1",
                    "call TransitionAnimation.OnStartLoopAnimation", "wait 2", "call TransitionAnimation.OnAnimationCompletion", "wait 6",
                })
                    Execute(command);
            }

            public string Errors { get { lock (errors) return errors.ToString(); } }

            /// <summary>Runs one command in the second game and returns what it printed.</summary>
            public string Execute(string command)
            {
                // Each command is followed by a dump of a missing object whose name is unique to
                // this call. Output up to its "no active object" line belongs to this command
                // alone.
                string end = "(no active object at sync-" + (++marker) + ")";
                process.StandardInput.WriteLine(command);
                process.StandardInput.WriteLine("dump sync-" + marker);
                var output = new StringBuilder();
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null && line != end)
                    output.AppendLine(line);
                // A null line means the output closed, that is, the process ended; its error
                // output is added to the message.
                Assert.True(line != null, "the second game ended: " + Errors);
                return output.ToString();
            }

            public void Dispose()
            {
                try
                {
                    // The game is asked to quit and given 10 s before it is killed; an
                    // InvalidOperationException from these calls is ignored.
                    process.StandardInput.WriteLine("quit");
                    if (!process.WaitForExit(10000)) process.Kill();
                }
                catch (InvalidOperationException) { }
                process.Dispose();
                Server.Dispose();
                // Folder deletions ignore IOException so that disposing the server still
                // completes.
                try { Directory.Delete(dataFolder, true); } catch (IOException) { }
                try { Directory.Delete(Server.DataFolder, true); } catch (IOException) { }
            }
        }
    }
}
