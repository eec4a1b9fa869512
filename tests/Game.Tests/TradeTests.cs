/*
 * Drives the Trade scene through a GameRun's phone commands and checks both the on-screen
 * hierarchy dump and the requests recorded by the run's server. The helpers at the top reach the
 * scene, read the listed user names, switch sub-tabs, open a trade, answer a bid and compose a
 * trade, and the facts chain them in order. Each fact starts from AtTrade or the social scene.
 * Dumps are text lines of the form path "value", so assertions test substrings of those lines.
 * Every fact ends by requiring that the phone recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Trade scene's jobs (the trade lists, a trade's details and bids, creating and featuring a
    /// trade, the wishlist, the tutorial), run from the start against the server stand-in.</summary>
    public class TradeTests
    {
        /// <summary>
        /// Root of the trade view in the hierarchy; every path below is built by appending child
        /// names to it, so a renamed prefab breaks every lookup.
        /// </summary>
        const string Panel = "Canvas/mainCanvas/TradeViewPanel(Clone)/";
        /// <summary>
        /// The details panel is a child of the trade view and is opened by OpenTrade.
        /// </summary>
        const string Details = Panel + "TradeDetailsPanel(Clone)/";

        /// <summary>A signed-in player who has opened the Trade scene from the side menu, its All list loaded.</summary>
        static GameRun AtTrade(string data = null)
        {
            // The side menu is hidden first, then its slot 5 opens TradeScene.
            var run = GameRun.AtHome(data).HideSideMenu().OpenFromSideMenu(5, "TradeScene");
            // A "/userName" line in the All tab's dump means at least one trade cell has loaded;
            // the message names the failure if none appears before WaitUntil gives up.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Panel + "tabViews0").Contains("/userName")), "no trades listed");
            return run;
        }

        /// <summary>The trade cells' user names of a tab's list, in order.</summary>
        static string[] Traders(GameRun run, int tab) =>
            run.Phone.Dump(Panel + "tabViews" + tab + "/tableView/Content").Split('\n')
                .Where(l => l.Contains("cellPrefab(Clone)/userName")).Select(l => l.Split('"')[1]).ToArray();

        /// <summary>
        /// The bracketed index picks the nth clone among same-named siblings, so Cell(3, 1) is the
        /// second cell of tab 3.
        /// </summary>
        static string Cell(int tab, int index) => Panel + "tabViews" + tab + "/tableView/Content/cellPrefab(Clone)[" + index + "]/";

        /// <summary>A sub-tab's tap (Got 1, Need 2) on a tab's list, then its slide (0.4 s).</summary>
        static void SubTab(GameRun run, int tab, int subTab)
        {
            string toggle = Panel + "tabViews" + tab + "/subTabs" + subTab;
            // The click switches the toggle, and the handler is then called directly with the same
            // toggle path as its argument so the list reloads for it.
            run.Phone.Execute("click " + toggle);
            run.Phone.Execute("call " + Panel + "tabViews" + tab + "/TradesList.SubTabSelectionAction " + toggle);
            // Half a second outlasts the 0.4 s slide, so later dumps see the new list in place.
            run.Phone.Wait(0.5f);
        }

        /// <summary>Opens a trade of a tab's list: its cell's tap.</summary>
        static void OpenTrade(GameRun run, int tab, int index)
        {
            // Tab 0 is the view shown on arrival, so only the other tabs need their tab tapped.
            if (tab != 0) run.Phone.Execute("click " + Panel + "tabs" + tab);
            // The index is zero-based, so the list must hold more than index cells before the cell
            // at index exists.
            Assert.True(run.Phone.WaitUntil(() => Traders(run, tab).Length > index));
            run.Phone.Execute("call " + Cell(tab, index) + "TradeCell.OnSelectCell");
            // The badge line gains a quoted value only once the details are filled, which is what
            // the check for a quote tests.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Details + "offeredCardsBadge").Contains("\"")), "no details");
            run.Phone.Wait(0.5f);
        }

        /// <summary>
        /// A first page holds 10 trades and load more adds 2; sub-tabs 1 and 2 each show 2 trades;
        /// sub-tab 0 brings back 10; a typed search word is sent as keyword.
        /// </summary>
        [Fact]
        public void TheTradeListShowsAllGotNeedAndAllAgainAsksForTheNextPageAndSearches()
        {
            using var run = AtTrade();
            Assert.Equal(10, Traders(run, 0).Length);
            Assert.Equal(new[] { "COURTVISION", "SIXTHMAN", "PAINTPATROL" }, Traders(run, 0).Take(3));
            // A loadMore child is present while the list can ask for another page.
            Assert.Contains("tableView/Content/loadMore", run.Phone.Dump(Panel + "tabViews0"));

            // The list then holds 12: 10 from the first page and 2 from the second.
            run.Phone.Execute("call " + Panel + "tabViews0/tableView/LoadMoreTableView.LoadMoreAction");
            Assert.True(run.Phone.WaitUntil(() => Traders(run, 0).Length == 12));
            // The recorded query must match this text exactly, including the page size l=10 and
            // type=all.
            Assert.True(run.Requested("PUT", "/trade/v1/trade") && run.Server.Requests.Any(r => r.Query == "t=1717054000&l=10&type=all"));

            // Each tuple is sub-tab index, expected filter_card_type and the first trader's name;
            // Got sends 1 and Need sends 2.
            foreach (var (tab, kind, first) in new[] { (1, 1, "COURTVISION"), (2, 2, "SIXTHMAN") })
            {
                SubTab(run, 0, tab);
                Assert.True(run.Phone.WaitUntil(() => Traders(run, 0).Length == 2 && Traders(run, 0)[0] == first), "sub-tab " + tab);
                // Only the last request to the trade list path is checked, so it has to be the one
                // this sub-tab caused.
                Assert.Contains("\"filter_card_type\":" + kind, run.Server.Requests.Last(r => r.Path == "/trade/v1/trade").Body);
                // A Got cell shows gotObject and a Need cell needObject.
                Assert.Contains(kind == 1 ? "gotObject" : "needObject", run.Phone.Dump(Cell(0, 0)));
            }
            SubTab(run, 0, 0);
            Assert.True(run.Phone.WaitUntil(() => Traders(run, 0).Length == 10), "All again");

            run.Phone.Execute("type Canvas/topPanel/searchInputField sixthman");
            // Typing alone does not search here; the text-change handler is called directly to
            // send the keyword.
            run.Phone.Execute("call TopPanel.OnTextValueChange");
            // SequenceEqual checks count and order: exactly two cells, both the searched user.
            Assert.True(run.Phone.WaitUntil(() => Traders(run, 0).SequenceEqual(new[] { "SIXTHMAN", "SIXTHMAN" })));
            Assert.Contains("\"keyword\":\"sixthman\"", run.Server.Requests.Last(r => r.Path == "/trade/v1/trade").Body);
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// Reads the first All cell's timer twice, 2 s apart, to show it counts down; then My
        /// Trades (tab 3) lists its trades with their states, and its sub-tab 2 asks for the
        /// rejected ones.
        /// </summary>
        [Fact]
        public void MyTradesShowEachTradesStateAndATradeCountsDown()
        {
            using var run = AtTrade();
            string timer = run.Phone.Dump(Cell(0, 0) + "timerLeft");
            // Only a prefix is compared, so the last seconds digit may vary between runs.
            Assert.Contains("\"45:59:5", timer);
            run.Phone.Wait(2f);
            Assert.NotEqual(timer, run.Phone.Dump(Cell(0, 0) + "timerLeft"));

            // Tab 3 is fetched with PUT on the v2 myTrades path.
            run.Phone.Execute("click " + Panel + "tabs3");
            Assert.True(run.Phone.WaitUntil(() => Traders(run, 3).Length == 2));
            Assert.True(run.Requested("PUT", "/trade/v2/myTrades"));
            Assert.Equal(new[] { "ROOKIERUNNER", "COURTVISION" }, Traders(run, 3));
            Assert.Contains("bigState \"AWAITING YOUR RESPONSE\"", run.Phone.Dump(Cell(3, 0)));
            Assert.Contains("tradeTypeText \"DIRECT\"", run.Phone.Dump(Cell(3, 1)));

            // Sub-tab 2 requests the rejected list with GET, and the first cell then shows
            // EXPIRED.
            SubTab(run, 3, 2);
            Assert.True(run.Phone.WaitUntil(() => run.Requested("GET", "/trade/v2/myTrades/rejected")));
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Cell(3, 0) + "bigState").Contains("\"EXPIRED\"")));
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// Offer cells share one name, so Offers + "[n]" selects the nth offer while Offers alone
        /// matches every offer line of a dump.
        /// </summary>
        const string Offers = Details + "offersScrollContent/offerCellCache(Clone)";

        /// <summary>On an open trade's details: picks an offer, takes the action on it, confirms, and waits for its request.</summary>
        static void AnswerBid(GameRun run, int offer, string action, string method, string path)
        {
            // The toggle tap selects the offer, and the action called next works on the selected
            // offer.
            run.Phone.Execute("click " + Offers + "[" + offer + "]/toggle");
            run.Phone.Execute("call TradeDetailsViewController." + action);
            // The alert's right button is the confirm choice; the request is sent only after it.
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Requested(method, path)));
        }

        /// <summary>
        /// Opens the first My Trades trade, which has two offers; rejects the second offer's bid,
        /// accepts the first and shares the finished trade.
        /// </summary>
        [Fact]
        public void TheOwnerSeesTheCardsAndBidsRejectsOneBidAndAcceptsAnother()
        {
            using var run = AtTrade();
            OpenTrade(run, 3, 0);
            Assert.True(run.Requested("GET", "/trade/v1/trade/trd_3001"));
            string details = run.Phone.Dump(Details);
            Assert.Contains("offeredCardsBadge \"1\"", details);
            Assert.Contains(Offers + "/userName \"PaintPatrol\"", details);
            Assert.Contains(Offers + "/userName \"FastBreak22\"", details);
            Assert.Contains("tradeCellCache(Clone)/bigState \"AWAITING YOUR RESPONSE\"", details);

            // Offer 1 carries bid_5003, so rejecting it puts that bid id in the reject path.
            AnswerBid(run, 1, "OnRejectAction", "PUT", "/trade/v2/new_trade/trd_3001/bid/bid_5003/reject");
            // Two frames let the offers list rebuild before the next tap.
            run.Phone.Frames(2);

            run.Phone.Execute("click " + Offers + "[0]/toggle");
            run.Phone.Execute("call TradeDetailsViewController.OnAcceptAction");
            // Accepting asks for confirmation first, with the localized text under
            // WantToacceptoffer.
            Assert.Equal(LocalizationManager.Instance.GetText("WantToacceptoffer"), UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            // On success the trade cell's state turns to TRADE SUCCESSFUL and the received cards
            // fill newCardContent.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Details + "tradeCellCache(Clone)/bigState").Contains("TRADE SUCCESSFUL")));
            Assert.True(run.Requested("PUT", "/trade/v2/new_trade/trd_3001/bid/bid_5002/accept"));
            Assert.Contains("newCardContent/cardCellCache(Clone)", run.Phone.Dump(Details + "newCardContent"));

            // The finished trade's cell shares a screenshot of it.
            run.Phone.Execute("call " + Details + "tradeCellCache(Clone)/TradeCell.OnSelectCell");
            // The share is found among calls recorded on the Android plugin: one must start with
            // the share-image call and carry the localized completed-trade text.
            Assert.True(run.Phone.WaitUntil(() => Prime31.EtceteraAndroid.Calls.Any(c => c.StartsWith("shareImageWithNativeShareIntent(")
                && c.Contains(LocalizationManager.Instance.GetText("CompletedTradeSuccesfulPopup")))), "no share");
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// Withdrawing the second offer's bid with DELETE drops that offer and lowers the bid count
        /// from two to one.
        /// </summary>
        [Fact]
        public void AWithdrawnBidLeavesTheOffersAndTheBidCount()
        {
            using var run = AtTrade();
            OpenTrade(run, 3, 0);
            // OnRejectTradeAction, unlike OnRejectAction, sends DELETE to the bid's delete path.
            AnswerBid(run, 1, "OnRejectTradeAction", "DELETE", "/trade/v1/trade/trd_3001/bid/bid_5003/delete");
            run.Phone.Frames(2);
            string details = run.Phone.Dump(Details);
            Assert.Contains(Offers + "/userName \"PaintPatrol\"", details);
            // The withdrawn bidder's name must be gone from the whole details dump, not only from
            // the offers.
            Assert.DoesNotContain("FastBreak22", details);
            Assert.Contains("tradeCellCache(Clone)/noOfBids \"1\"", details);
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// The accept response is replaced by a 400 body; its message must show in an alert while
        /// the trade stays awaiting and no received cards appear.
        /// </summary>
        [Fact]
        public void AnAcceptThatTheServerRefusesLeavesTheTradeAwaitingAndGivesNoCards()
        {
            // SampleDataWith overrides the response file of one request, named by method and path
            // with .json appended.
            using var run = AtTrade(GameRun.SampleDataWith(("PUT/trade/v2/new_trade/trd_3001/bid/bid_5002/accept.json",
                "{\"status\":400,\"message\":\"The trade has already closed\",\"timestamp\":\"1717000000\"}")));
            OpenTrade(run, 3, 0);
            AnswerBid(run, 0, "OnAcceptAction", "PUT", "/trade/v2/new_trade/trd_3001/bid/bid_5002/accept");
            // There is no success state to poll for, so a fixed second lets the error reach the
            // alert.
            run.Phone.Wait(1f);
            Assert.Equal("The trade has already closed", UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            Assert.Contains("tradeCellCache(Clone)/bigState \"AWAITING YOUR RESPONSE\"", run.Phone.Dump(Details));
            Assert.DoesNotContain("cardCellCache(Clone)", run.Phone.Dump(Details + "newCardContent"));
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// Both cancels go through the details' trade cell: a bid on another player's trade (All,
        /// row 2) and the player's own trade (My Trades, row 0).
        /// </summary>
        [Fact]
        public void ABidderWithdrawsTheirBidAndTheOwnerDeletesTheirTrade()
        {
            using var run = AtTrade();
            // Each tuple is tab, row, the localization key of the confirm question and the
            // expected DELETE path.
            foreach (var (tab, row, question, path) in new[] {
                (0, 2, "AreYouSuretoDeleteBid", "/trade/v1/trade/trd_2003/bid/bid_5006/delete"),
                (3, 0, "WantToDeleteTrade", "/trade/v1/trade/trd_3001/delete") })
            {
                OpenTrade(run, tab, row);
                // The same cancel action asks a different question for a trade carrying the
                // player's bid and for the player's own trade.
                run.Phone.Execute("call " + Details + "tradeCellCache(Clone)/TradeCell.OnCancelAction");
                Assert.Equal(LocalizationManager.Instance.GetText(question), UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
                run.Phone.Execute("call AlertView.RightButtonAction");
                Assert.True(run.Phone.WaitUntil(() => run.Requested("DELETE", path)));
                // No sub-views left means the details panel closed after the delete.
                Assert.True(run.Phone.WaitUntil(() => UIManager.Instance.GetSubViewCount() == 0), "the details stay open");
            }
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// Tab 2's view is the trade creation screen.
        /// </summary>
        const string Create = Panel + "tabViews2/";
        const string Duration = Panel + "TradeDurationPanel(Clone)/";

        /// <summary>On a trade creation screen at the path: picks the left card, moves to the right side, picks
        /// the right card, confirms and sends; then the duration of the given cell, with a message.</summary>
        static void ComposeTrade(GameRun run, string screen, int left, int right, string duration, int hours, bool send = true)
        {
            // Cells of the left and right tables share this path stem, followed by the index.
            const string Cells = "/tableView/Content/cellPrefab(Clone)[";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(screen + "bottomCardsTableViewLeft").Contains("playerNameText")), "no cards");
            run.Phone.Execute("call " + screen + "bottomCardsTableViewLeft" + Cells + left + "]/SmallCardCell.OnTradeButtonAction");
            // The central button takes four presses in order: confirm the left pick (right arrow
            // shows), move to the right side, confirm the right pick (check mark shows), and go on
            // to the duration step.
            run.Phone.Execute("call TradeCreateViewController.OnCentralButtonAction");
            Assert.Contains("centralAnimationHandler/rightArrowIcon", run.Phone.Dump(screen + "centralAnimationHandler"));
            run.Phone.Execute("call TradeCreateViewController.OnCentralButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(screen + "bottomCardsTableViewRight").Contains("playerNameText")), "no wanted cards");
            run.Phone.Execute("call " + screen + "bottomCardsTableViewRight" + Cells + right + "]/SmallCardCell.OnTradeButtonAction");
            run.Phone.Execute("call TradeCreateViewController.OnCentralButtonAction");
            // One offered card gives a left badge of 1.
            Assert.Contains("leftCardsBadge \"1\"", run.Phone.Dump(screen));
            Assert.Contains("centralAnimationHandler/checkMarkIcon", run.Phone.Dump(screen + "centralAnimationHandler"));
            run.Phone.Execute("call TradeCreateViewController.OnCentralButtonAction");
            // Two frames let the duration panel open before its cells are tapped.
            run.Phone.Frames(2);
            // With send false the composer stops before any duration is picked.
            if (!send)
                return;
            // The facts show duration cell 0 sending expiry_time 4, cell 1 sending 8 and cell 3
            // sending 24.
            run.Phone.Execute("click " + duration + "cellsCentent/durationCellCache(Clone)[" + hours + "]/toggle");
            run.Phone.Execute("type " + duration + "tradeMessage Reggie Moss wanted");
            // OnSend takes the panel path without its trailing slash.
            run.Phone.Execute("call TradeDurationTableView.OnSend " + duration.TrimEnd('/'));
            run.Phone.Frames(2);
        }

        /// <summary>
        /// Tests compare this body as exact JSON text, so field order matters.
        /// </summary>
        static string Created(GameRun run) => run.Server.Requests.Last(r => r.Method == "POST" && r.Path == "/trade/v1/trade").Body;

        /// <summary>
        /// Sending first shows the feature popup without posting; featuring then posts with
        /// is_featured true and takes 50 coins.
        /// </summary>
        [Fact]
        public void AnOpenTradeOfThePickedCardsGoesOnForItsDurationAndMessageToBeFeaturedForCoins()
        {
            using var run = AtTrade();
            run.Phone.Execute("click " + Panel + "tabs2");
            // Left card 1 and right card 1 become uc_9002 and cm_1113 in the posted body; duration
            // cell 3 gives 24.
            ComposeTrade(run, Create, 1, 1, Duration, 3);
            Assert.False(run.Requested("POST", "/trade/v1/trade"));
            string popup = run.Phone.Dump(Panel + "TradeFeaturePopup(Clone)");
            Assert.Contains("featureTradeCost \"50 COINS\"", popup);

            run.Phone.Execute("click " + Panel + "TradeFeaturePopup(Clone)/featureButton");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/trade/v1/trade")));
            Assert.Equal("{\"attributes\":{\"user_level\":1,\"offered_cards\":[\"uc_9002\"],\"preferred_cards\":[\"cm_1113\"],\"expiry_time\":24,\"is_featured\":true,\"trade_message\":\"Reggie Moss wanted\"}}", Created(run));
            // The sample user starts with 1550 coins; minus the 50 on the popup gives 1500.
            Assert.Equal(1500, GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins);
            // A selected tab toggle's dump line carries " on", so this waits for the All tab with
            // no sub-view left.
            Assert.True(run.Phone.WaitUntil(() => UIManager.Instance.GetSubViewCount() == 0 && run.Phone.Dump(Panel + "tabs0").Contains(" on")), "not back on the trades");
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// Pressing the top panel's right button while composing raises a quit question and keeps
        /// the composer open.
        /// </summary>
        [Fact]
        public void TheStoreButtonAsksBeforeLeavingATradeBeingMade()
        {
            using var run = AtTrade();
            run.Phone.Execute("click " + Panel + "tabs2");
            ComposeTrade(run, Create, 1, 1, Duration, 3, send: false);
            Assert.True(UIManager.Instance.GetSubViewCount() > 0);
            run.Phone.Execute("call TopPanel.RightButtonAction");
            Assert.Contains("Do you want to quit this trade?", run.Phone.Dump("Canvas/topCanvas"));
            // Nothing closes until the question is answered.
            Assert.True(UIManager.Instance.GetSubViewCount() > 0);
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// With 20 coins the 50-coin cost shows in red and the button is disabled; its tap posts
        /// nothing, and creating unfeatured posts is_featured false without touching the coins.
        /// </summary>
        [Fact]
        public void FeaturingIsRefusedWithTooFewCoinsAndTheTradeGoesOnUnfeatured()
        {
            string user = System.IO.File.ReadAllText(System.IO.Path.Combine(GameRun.SampleData, "GET/users/v2/user.json"));
            // The Replace depends on the coins entry being written exactly as in the replaced
            // text; otherwise the user keeps 1550.
            using var run = AtTrade(GameRun.SampleDataWith(("GET/users/v2/user.json", user.Replace("\"coins\": 1550", "\"coins\": 20"))));
            run.Phone.Execute("click " + Panel + "tabs2");
            ComposeTrade(run, Create, 1, 0, Duration, 0);
            string popup = run.Phone.Dump(Panel + "TradeFeaturePopup(Clone)");
            Assert.Contains("featureTradeCost \"<color=red>50 COINS</color>\"", popup);
            Assert.Contains("featureButton disabled", popup);

            run.Phone.Execute("click " + Panel + "TradeFeaturePopup(Clone)/featureButton");
            // A disabled button gives nothing to poll, so a fixed second checks that nothing was
            // sent.
            run.Phone.Wait(1f);
            Assert.False(run.Requested("POST", "/trade/v1/trade"));
            Assert.Equal(20, GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins);

            // Calling the create action with False takes the unfeatured path from the popup.
            run.Phone.Execute("call TradeFeatureView.TradeCreateAction False");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/trade/v1/trade")));
            Assert.Contains("\"expiry_time\":4,\"is_featured\":false", Created(run));
            Assert.Equal(20, GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins);
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// A direct trade from another player's profile posts that player's id as friend_id with no
        /// feature step before the POST.
        /// </summary>
        [Fact]
        public void ADirectTradeFromAnotherPlayersProfileAsksForTheirCards()
        {
            // Slot 3 of the side menu opens SocialScene.
            using var run = GameRun.AtHome().HideSideMenu().OpenFromSideMenu(3, "SocialScene");
            const string Social = "Canvas/mainCanvas/SocialPanel(Clone)/";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Social).Contains("/u_2/")), "no players listed");
            run.Phone.Execute("click " + Social + "tabViews0/SocialUserTableView/newTableView/Content/u_2");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<OtherUserProfileView>() != null));
            // The second lets the profile view finish opening before its trade button is called.
            run.Phone.Wait(1f);
            run.Phone.Execute("call OtherUserProfileView.OnTradeButtonAction");

            // The composer lives under the social panel with its own duration panel; duration cell
            // 1 sends expiry_time 8.
            ComposeTrade(run, Social + "OpenTradePanel(Clone)/", 1, 0, Social + "TradeDurationPanel(Clone)/", 1);
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/trade/v1/trade")));
            Assert.Equal("{\"attributes\":{\"friend_id\":\"u_2\",\"user_level\":1,\"offered_cards\":[\"uc_9002\"],\"preferred_cards\":[\"cm_1102\"],\"expiry_time\":8,\"is_featured\":false,\"trade_message\":\"Reggie Moss wanted\"}}", Created(run));
            Assert.True(run.Phone.WaitUntil(() => UIManager.Instance.GetSubViewCount() == 0));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheWishlistTabShowsTheWishedCards()
        {
            using var run = AtTrade();
            run.Phone.Execute("click " + Panel + "tabs4");
            // Tab 4 fetches the wishlist with GET and lists its cards.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Panel + "tabViews4").Contains("playerText \"DANTE REYES\"")));
            Assert.True(run.Requested("GET", "/inventory/user/wishList"));
            // While the wishlist shows, the All list's view is absent from the panel dump.
            Assert.DoesNotContain("tabViews0/", run.Phone.Dump(Panel));
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// The overlay is hidden at first, shows a card-select step on the create tab and a confirm
        /// step after a card pick, and hides after the central button; the stored keys keep it
        /// hidden when the tab is opened again.
        /// </summary>
        [Fact]
        public void TheTradeTutorialShowsItsStepsOnceAndRemembersThemInPlayerPrefs()
        {
            const string Overlay = Panel + "tradeTutorial/tutorial/tutorialPrefab";
            using var run = AtTrade();
            // A dump of an inactive object carries this marker, so its presence means the overlay
            // is hidden.
            Assert.Contains("(no active object", run.Phone.Dump(Overlay));
            run.Phone.Execute("click " + Panel + "tabs2");
            Assert.True(run.Phone.WaitUntil(() => !run.Phone.Dump(Overlay).Contains("(no active object")), "no card select step");

            run.Phone.Execute("call " + Create + "bottomCardsTableViewLeft/tableView/Content/cellPrefab(Clone)[1]/SmallCardCell.OnTradeButtonAction");
            Assert.True(PlayerPrefs.HasKey("CardSelect"));
            Assert.False(run.Phone.Dump(Overlay).Contains("(no active object"), "no card confirm step");
            run.Phone.Execute("call TradeCreateViewController.OnCentralButtonAction");
            Assert.True(PlayerPrefs.HasKey("CardConfirm"));
            Assert.Contains("(no active object", run.Phone.Dump(Overlay));

            // Shown once: the create tab, opened again, starts with no step.
            run.Phone.Execute("click " + Panel + "tabs0");
            run.Phone.Execute("click " + Panel + "tabs2");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Create + "bottomCardsTableViewLeft").Contains("playerNameText")));
            // The second gives a step time to appear; the marker must still be there after it.
            run.Phone.Wait(1f);
            Assert.Contains("(no active object", run.Phone.Dump(Overlay));
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// Filtering by team cell 3 posts team "4" and reorders the All list.
        /// </summary>
        [Fact]
        public void TheAlbumsFilterAsksForTheTradesOfTheTeamPicked()
        {
            using var run = AtTrade();
            // MoveFilter opens the filter panel; the second lets it appear before a filter is
            // picked.
            run.Phone.Execute("call CommonFilterAndSort.MoveFilter");
            run.Phone.Wait(1f);
            run.Phone.Execute("call CommonFilterAndSort.SelectFilter 0");
            run.Phone.Execute("call " + Panel + "CommonFiltersPanel(Clone)/teamSelectionPanel/Content/teamCellItem(Clone)[3]/CommonFilterItem.TapAction");
            run.Phone.Execute("call CommonFilterAndSort.ApplyFilter");
            Assert.True(run.Phone.WaitUntil(() => Traders(run, 0).SequenceEqual(new[] { "SIXTHMAN", "COURTVISION", "PAINTPATROL" })));
            Assert.Contains("\"teams\":[\"4\"]", run.Server.Requests.Last(r => r.Path == "/trade/v1/trade").Body);
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
