/*
 * Drives Case Breaker end to end through a GameRun: each test starts a signed-in player on sample
 * server data, sometimes with one response file swapped for edited JSON, issues "call" commands on
 * scene objects by path, advances game time with Wait, and then checks text dumps of the scene
 * tree and the log of server requests. Responses are keyed by method and path, and a "@page=1"
 * file name answers that page's query. Every test disposes its run with using, and most finish by
 * asserting that the phone logged no exceptions.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Case Breaker's jobs, from the start: the brands and their breaks, buying a spot, watching a
    /// break and a break's summary.</summary>
    public class CaseBreakerTests
    {
        /// <summary>
        /// Scene paths used as prefixes for dumps and calls; a trailing "[n]" added in the tests
        /// picks the n-th of several same-named cells.
        /// </summary>
        const string Panel = "Canvas/mainCanvas/CaseBreakerPanel(Clone)";
        /// <summary>
        /// The first break cell in the active list that opens once a brand is tapped.
        /// </summary>
        const string Events = Panel + "/ActiveSubPanel(Clone)/Content/cellPrefab(Clone)";
        /// <summary>
        /// Rows of the team spot chooser, which a break's "buy" opens.
        /// </summary>
        const string Slots = Panel + "/CaseBreakerSlot(Clone)/TeamSlot/SlotView/tableView/Content/cellPrefab(Clone)";

        /// <summary>A signed-in player on the given server data, taken from Home to Case Breaker by the side menu.</summary>
        static GameRun AtCaseBreaker(string serverData = null)
        {
            // The run moves from Home through the side menu and waits for the scene, so every test
            // below begins with the brand lists already filled.
            var run = GameRun.AtHome(serverData).OpenFromSideMenu(6, "CaseBreakerScene");
            run.Phone.Wait(1.5f);
            return run;
        }

        /// <summary>Opens the first brand's active breaks, then the first break's spot chooser.</summary>
        static void OpenSpotChooser(GameRun run)
        {
            // The first brand item found is tapped, which in the sample data is "Gridiron Prime",
            // as the first test checks.
            run.Phone.Execute("call CaseBreakerBrandItem.TapAction");
            // The wait lets the break list answer fill its cells before the cell under Events is
            // called; without it that path would not exist yet.
            run.Phone.Wait(1.5f);
            run.Phone.Execute("call " + Events + "/CaseBreakerCell.BookSlotButtonAction");
        }

        /// <summary>
        /// Swaps the coin count in the sample user file by plain text replacement, so it only takes
        /// effect while that file holds exactly "coins": 1550; otherwise the player keeps 1550.
        /// </summary>
        static string SampleDataWithCoins(int coins) => GameRun.SampleDataWith(("GET/users/v2/user.json",
            File.ReadAllText(Path.Combine(GameRun.SampleData, "GET/users/v2/user.json")).Replace("\"coins\": 1550", "\"coins\": " + coins)));

        [Fact]
        public void BrandsLiveAndCompletedBreaksListAndABrandOpensItsBreaksWithTheirCountdown()
        {
            using var run = AtCaseBreaker();
            string dump = run.Phone.Dump(Panel);
            // Brands and breaks are read from the dump as path plus quoted text, so a change to a
            // prefab's object names breaks these checks as surely as a change of text.
            Assert.Contains("/ActiveBrands/tableView/Content/cellPrefab(Clone)/brandName \"Gridiron Prime\"", dump);
            Assert.Contains("/ActiveBrands/tableView/Content/cellPrefab(Clone)/brandName \"Sideline Select\"", dump);
            Assert.Contains("/LiveEvents/Content/cellPrefab(Clone)/TimerAndBookSlotText \"WATCH THE BREAK\"", dump);
            Assert.Contains("/CompletedEvents/Content/cellPrefab(Clone)/caseNameText \"Sideline Select Team Break #1\"", dump);
            Assert.Contains("/CompletedEvents/Content/cellPrefab(Clone)/TimerAndBookSlotText \"VIEW RESULTS\"", dump);
            // The live tab's first page is asked for as soon as the scene opens.
            Assert.Contains(run.Server.Requests, r => r.Path == "/casebreaker/list" && r.Query.StartsWith("status=LIVE&page=0"));

            run.Phone.Execute("call CaseBreakerBrandItem.TapAction");
            run.Phone.Wait(1.5f);
            // Single also checks that tapping the brand sent exactly one POST list, so the refresh
            // below must raise the count to two.
            var list = run.Server.Requests.Single(r => r.Method == "POST" && r.Path == "/casebreaker/list");
            Assert.Contains("\"brand_name\":\"Gridiron Prime\"", list.Body);
            dump = run.Phone.Dump(Events);
            Assert.Contains("/caseNameText \"Gridiron Prime Team Break #3\"", dump);
            Assert.Contains("/TimerAndBookSlotText \"BUY A SPOT\"", dump);
            Assert.Contains("/SlotAvailable \"2 SPOTS AVAILABLE\"", dump);
            Assert.Contains("/UserPurchasedSlot \"1\"", dump);
            // Opening a brand's breaks replaces the tab views in the panel.
            Assert.DoesNotContain("/TabViews", run.Phone.Dump(Panel));
            // Two hours to the break, counted down in the game's seconds.
            string Countdown() => run.Phone.Dump(Events + "/TimerForActive").Split('"')[1];
            // "01:59:5" allows up to ten game seconds to have passed since the two hours began;
            // after Wait(3f) the shown time must be exactly three seconds less, e.g. 01:59:57
            // becomes 01:59:54.
            string before = Countdown();
            Assert.StartsWith("01:59:5", before);
            run.Phone.Wait(3f);
            Assert.Equal(System.TimeSpan.Parse(before) - System.TimeSpan.FromSeconds(3), System.TimeSpan.Parse(Countdown()));

            run.Phone.Execute("call CaseBreakerView.RefreshAction");
            run.Phone.Wait(0.5f);
            Assert.Equal(2, run.Server.Requests.Count(r => r.Method == "POST" && r.Path == "/casebreaker/list"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ADeepLinkedBrandComesFirstAndLoadMoreFetchesTheNextPage()
        {
            // Ten brands fill the first page exactly, which is what leaves load-more shown; the
            // page=1 file then answers with one more.
            string brands = string.Join(",", Enumerable.Range(1, 10).Select(i => "{\"name\":\"Brand " + i + "\",\"image\":\"\"}"));
            using var run = GameRun.AtHome(GameRun.SampleDataWith(
                ("GET/casebreaker/brands/list.json", "{\"status\":200,\"message\":\"Success\",\"timestamp\":1717000000000,\"data\":[" + brands + "]}"),
                ("GET/casebreaker/brands/list@page=1.json", "{\"status\":200,\"message\":\"Success\",\"timestamp\":1717000000000,\"data\":[{\"name\":\"Brand 11\",\"image\":\"\"}]}")));
            // A push notification's link to a brand's active breaks.
            run.Phone.Execute("call NotificationManager.onRemoteNotificationReceived {\"BK_DATA\":{\"t\":\"case_breaker_active\",\"bId\":\"Brand\\u00207\"}}");
            // The notification's link is "Brand 7" once the JSON escape is read as a space, and
            // the test completes the scene change itself before checking the list.
            run.FinishTransition("CaseBreakerScene");
            run.Phone.Wait(1.5f);
            string[] Brands() => run.Phone.Dump(Panel + "/TabViews/tabViews0/ActiveBrands/tableView/Content")
                .Split('\n').Where(l => l.Contains("/brandName ")).Select(l => l.Split('"')[1]).ToArray();
            // The linked brand is moved to the top rather than added, so the first page still
            // counts ten: "Brand 7", then "Brand 1" and "Brand 2".
            Assert.Equal(new[] { "Brand 7", "Brand 1", "Brand 2" }, Brands().Take(3));
            Assert.Equal(10, Brands().Length);

            var table = Object.FindObjectOfType<CaseBreakerBrandScrollView>().tableView;
            Assert.True(table.loadMore.gameObject.activeSelf);
            // Load more is called directly on the table; the next page must come from a query of
            // page=1 and size=10.
            table.LoadMoreAction();
            run.Phone.Wait(0.5f);
            Assert.Contains(run.Server.Requests, r => r.Path == "/casebreaker/brands/list" && r.Query == "status=ACTIVE&page=1&size=10");
            Assert.Equal(11, Brands().Length);
            Assert.Equal("Brand 11", Brands().Last());
            // After the one-brand page the table holds 11 brands and the test expects load-more
            // hidden.
            Assert.False(table.loadMore.gameObject.activeSelf);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ABreakWithinItsBookingFreezeShowsBreakingSoonInItsColourAndTakesNoBooking()
        {
            // Both replacements bring the sample break's times closer, so that the break, per this
            // test's name, falls within its booking freeze.
            using var run = AtCaseBreaker(GameRun.SampleDataWith(("POST/casebreaker/list.json",
                File.ReadAllText(Path.Combine(GameRun.SampleData, "POST/casebreaker/list.json")).Replace("1717007200000", "1717000600000").Replace("1717006300000", "1716999700000"))));
            run.Phone.Execute("call CaseBreakerBrandItem.TapAction");
            run.Phone.Wait(1.5f);

            string dump = run.Phone.Dump(Events);
            Assert.Contains("/soldOutText \"BREAKING SOON\"", dump);
            Assert.Contains("/BookASlotButton disabled", dump);
            var soldOut = Object.FindObjectOfType<CaseBreakerCell>().soldOutImage.GetComponent<Image>().color;
            // The soldOut colour is compared as exact 0..1 channels built from 126, 122 and 6 over
            // 255, so a rounding difference in the game's colour fails this check.
            Assert.Equal(new Color(126f / 255f, 122f / 255f, 6f / 255f), soldOut);
        }

        [Fact]
        public void AChosenSpotIsReservedAndPaidWithCoinsAndThePlayersSpotsShow()
        {
            using var run = AtCaseBreaker();
            OpenSpotChooser(run);
            // The fixed price shown here, 500 coins, is what the coin purchase below charges.
            Assert.Contains("/FlatPriceText \"(Fixed spot price: $4.99 / 500 Coins)\"", run.Phone.Dump("Canvas/topCanvas"));
            run.Phone.Execute("call CaseBreakerAlertView.TapOnPurchaseSlot");
            run.Phone.Wait(1f);

            // The spot chooser fetches the break's slots only after TapOnPurchaseSlot.
            Assert.True(run.Requested("GET", "/casebreaker/cb_3/slots"));
            Assert.Contains("/teamName \"Lakeside Herons\"", run.Phone.Dump(Slots + "[2]"));
            Assert.Contains("/buyButton disabled", run.Phone.Dump(Slots + "[3]"));
            // Cell 0 is the player's own spot: it has no buy button, cell 3 has one but disabled,
            // and cell 2 is free to buy.
            Assert.DoesNotContain("/buyButton", run.Phone.Dump(Slots + "[0]"));
            // Only the player's own spot is marked as theirs.
            Assert.Contains("/yourSlot", run.Phone.Dump(Slots + "[0]"));
            Assert.DoesNotContain("/yourSlot", run.Phone.Dump(Slots + "[2]"));
            run.Phone.Execute("call " + Slots + "[2]/TeamSlotCell.BuyTapAction");
            run.Phone.Execute("call BuyAlertView.OnTapBuyCoins");
            // A confirmation alert stands between choosing coins and the reservation;
            // RightButtonAction accepts it.
            Assert.Contains("You are about to buy a spot for 500Coins", run.Phone.Dump("Canvas/topCanvas"));
            run.Phone.Execute("call AlertView.RightButtonAction");
            // Six game seconds cover reserve, payment and user update before any of them is
            // checked.
            run.Phone.Wait(6f);

            var reserve = run.Server.Requests.Single(r => r.Method == "PUT" && r.Path == "/casebreaker/reserve-slots");
            Assert.Contains("\"event_id\":\"cb_3\"", reserve.Body);
            // A chosen spot is reserved by its slot id with random assignment off; payment then
            // names only the event.
            Assert.Contains("\"assign_random_slot\":false,\"slots\":[\"cb_3_s3\"]", reserve.Body);
            Assert.Equal("{\"event_id\":\"cb_3\"}", run.Server.Requests.Single(r => r.Path == "/casebreaker/payment").Body);
            // Coins drop by the spot's price: 1550 in the sample data minus 500 leaves 1050, and
            // the same figure is sent back in the user update.
            Assert.Equal(1050, GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins);
            Assert.Contains("1050", run.Server.Requests.Single(r => r.Method == "PUT" && r.Path == "/users/v2/user").Body);
            Assert.Contains("/teamName \"UPCOMING CASE BREAK FOR LAKESIDE HERONS\"", run.Phone.Dump("Canvas/topCanvas"));
            run.Phone.Execute("call SuccessFullAlert.OnTapClose");
            run.Phone.Wait(0.5f);
            // Closing the success alert fetches the slots again, making two requests in all.
            Assert.Equal(2, run.Server.Requests.Count(r => r.Path == "/casebreaker/cb_3/slots"));

            run.Phone.Execute("call TopPanel.LeftButtonAction");
            run.Phone.Wait(1f);
            // Back on the break list, the purchased-spots button lists the spot bought before this
            // test, taken from the sample list data.
            run.Phone.Execute("call " + Events + "/CaseBreakerCell.ShowPurchasedSlotsButtonAction");
            Assert.Contains("/PurchasedSlot(Clone)/teamName \"HARBOR CITY GULLS\"", run.Phone.Dump("Canvas/topCanvas"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ATierSpotIsReservedAsATierAndTheWonTeamIsNamedFromTheTeamsList()
        {
            // Two tiers of two teams each: Tier 1 is already purchased and Tier 2 costs 500 coins.
            const string tiers = "{\"status\":200,\"message\":\"Success\",\"timestamp\":1717000000000,\"data\":{\"user_id\":1,\"exp_time\":300,\"slots\":["
                + "{\"id\":\"cb_3_t1\",\"name\":\"Tier 1\",\"team_ids\":[1,2],\"coin_price\":800,\"currency_price\":7.99,\"purchased\":true,\"reserved_by\":[]},"
                + "{\"id\":\"cb_3_t2\",\"name\":\"Tier 2\",\"team_ids\":[3,4],\"coin_price\":500,\"currency_price\":4.99,\"purchased\":false,\"reserved_by\":[]}]}}";
            // The list's break type is switched from "TEAM" to "TIER" so the chooser opens its
            // tier view instead of the team one.
            using var run = AtCaseBreaker(GameRun.SampleDataWith(("GET/casebreaker/cb_3/slots.json", tiers), ("POST/casebreaker/list.json",
                File.ReadAllText(Path.Combine(GameRun.SampleData, "POST/casebreaker/list.json")).Replace("\"TEAM\"", "\"TIER\""))));
            OpenSpotChooser(run);
            run.Phone.Execute("call CaseBreakerAlertView.TapOnPurchaseSlot");
            run.Phone.Wait(1f);
            string row = Panel + "/CaseBreakerSlot(Clone)/TierSlot/SlotView/tableView/Content/cellPrefab(Clone)";
            Assert.Contains("/soldImage", run.Phone.Dump(row + "[0]"));
            Assert.Contains("/tierName \"Tier 2\"", run.Phone.Dump(row + "[1]"));
            // Split gives one more piece than there are matches, so minus one counts Tier 2's team
            // logos: two, for team_ids 3 and 4.
            Assert.Equal(2, run.Phone.Dump(row + "[1]").Split("/teamLogo(Clone)").Length - 1);

            run.Phone.Execute("call " + row + "[1]/TierCell.BuyTapAction");
            run.Phone.Execute("call BuyAlertView.OnTapBuyCoins");
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Wait(6f);
            // A tier is reserved as a count of spots in that tier, not as a slot id.
            Assert.Contains("\"tier_slots\":[{\"tier_id\":\"cb_3_t2\",\"slot_count\":1}]", run.Server.Requests.Single(r => r.Path == "/casebreaker/reserve-slots").Body);
            // The success alert names the won team from the teams list, the same Lakeside Herons
            // as the team-spot test.
            Assert.Contains("/teamName \"UPCOMING CASE BREAK FOR LAKESIDE HERONS\"", run.Phone.Dump("Canvas/topCanvas"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TooFewCoinsAreRefusedBeforeAnySpotIsReserved()
        {
            // Three hundred coins are fewer than the 500-coin spot price, so the purchase must
            // stop at the alert.
            using var run = AtCaseBreaker(SampleDataWithCoins(300));
            OpenSpotChooser(run);
            run.Phone.Execute("call CaseBreakerAlertView.TapOnRandomSlot");
            run.Phone.Execute("call BuyAlertView.OnTapBuyCoins");

            var alert = UIManager.Instance.alertViewController.CurrentAlertView;
            // The refusal text is the localized string with "!" added, read from the current
            // alert.
            Assert.Equal(LocalizationManager.Instance.GetText("YoudonthaveEnoughCoinsToBuySpot") + "!", alert.descriptionText.text);
            run.Phone.Wait(1f);
            Assert.False(run.Requested("PUT", "/casebreaker/reserve-slots"));
            // No reservation is made and the coin count is left unchanged.
            Assert.Equal(300, GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins);
        }

        [Fact]
        public void AnUnpaidMoneyPurchaseReleasesTheReservedSpot()
        {
            using var run = AtCaseBreaker();
            OpenSpotChooser(run);
            // The random spot path reserves with assign_random_slot true and shows the money price
            // beside the coin price.
            run.Phone.Execute("call CaseBreakerAlertView.TapOnRandomSlot");
            Assert.Contains("/currancypriceText \"$4.99\"", run.Phone.Dump("Canvas/topCanvas"));
            run.Phone.Execute("call BuyAlertView.OnTapBuyMoney");
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Wait(2f);

            Assert.Contains("\"assign_random_slot\":true", run.Server.Requests.Single(r => r.Path == "/casebreaker/reserve-slots").Body);
            // The store purchase is recorded by the Prime31 test double; the run never reports it
            // paid.
            Assert.Contains("purchaseProduct(com.example.cards.casebreak_spot)", Prime31.GoogleIAB.Calls);
            // An unpaid purchase releases the reservation with a DELETE on the break's id, sends
            // no IAP payment, closes both alerts and leaves coins at 1550.
            Assert.True(run.Requested("DELETE", "/casebreaker/unreserve-slots/cb_3"));
            Assert.False(run.Requested("PUT", "/casebreaker/payment/iap"));
            Assert.Null(Object.FindObjectOfType<BuyAlertView>());
            Assert.Null(Object.FindObjectOfType<SuccessFullAlert>());
            Assert.Equal(1550, GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins);
        }

        [Fact]
        public void ALiveBreakOpensItsBoxDealsTheCardsToItsParticipantsAndReplays()
        {
            using var run = AtCaseBreaker();
            const string live = Panel + "/CaseBreakerLiveEvent(Clone)";
            const string users = live + "/usersContent/UserCell(Clone)";
            // A live cell's button opens the live break view rather than a spot chooser.
            run.Phone.Execute("call " + Panel + "/TabViews/tabViews1/LiveEvents/Content/cellPrefab(Clone)/CaseBreakerCell.BookSlotButtonAction");
            run.Phone.Wait(1f);
            Assert.True(run.Requested("GET", "/casebreaker/cb_2/live"));
            Assert.Contains(live + "/Box_CaseBreaker(Clone)", run.Phone.Dump(live));
            // The three participants are listed in this order before any card is dealt.
            Assert.Equal("FASTBREAK22 ROOKIERUNNER COURTVISION", string.Join(" ", Enumerable.Range(0, 3).Select(i => run.Phone.Dump(users + "[" + i + "]/userNameText").Split('"')[1])));

            // Ten game seconds are enough for the box to open and leave, and for the first base
            // card to go to the third participant.
            run.Phone.Wait(10f);
            Assert.DoesNotContain("/Box_CaseBreaker(Clone)", run.Phone.Dump(live));
            Assert.Contains("/baseCardsText \"1\"", run.Phone.Dump(users + "[2]"));
            // WaitUntil polls the dump for up to the given game seconds and returns false if it
            // never matches, so a slow replay fails here rather than hanging.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(live + "/feedText").Contains("MARCO VANCE"), 20f));
            Assert.Contains("/insertCardsText \"1\"", run.Phone.Dump(users + "[1]"));
            Assert.Contains("goes to FASTBREAK22", run.Phone.Dump(live + "/feedText"));
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(live).Contains("/completedText \"THE CASE BREAK IS COMPLETED\""), 20f));
            // Final tallies once completed: the first participant has two base and one insert
            // cards, the third has no insert.
            Assert.Contains("/baseCardsText \"2\"", run.Phone.Dump(users + "[0]"));
            Assert.Contains("/insertCardsText \"1\"", run.Phone.Dump(users + "[0]"));
            Assert.Contains("/insertCardsText \"0\"", run.Phone.Dump(users + "[2]"));

            // Replay clears the completed text and zeroes the tallies, then plays the whole break
            // again within forty game seconds.
            run.Phone.Execute("call LiveEventController.Replay");
            run.Phone.Wait(1f);
            Assert.DoesNotContain("/completedText", run.Phone.Dump(live));
            Assert.Contains("/baseCardsText \"0\"", run.Phone.Dump(users + "[0]"));
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(live).Contains("/completedText \"THE CASE BREAK IS COMPLETED\""), 40f));
            Assert.Contains("/insertCardsText \"1\"", run.Phone.Dump(users + "[1]"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AFailedLiveBreakRequestStopsTheSpinner()
        {
            // The live request answers with status 500, so the view has to stop its loader on
            // failure.
            using var run = AtCaseBreaker(GameRun.SampleDataWith(("GET/casebreaker/cb_2/live.json", "{\"status\":500,\"message\":\"Server error\"}")));
            run.Phone.Execute("call " + Panel + "/TabViews/tabViews1/LiveEvents/Content/cellPrefab(Clone)/CaseBreakerCell.BookSlotButtonAction");
            run.Phone.Wait(1f);
            Assert.True(run.Requested("GET", "/casebreaker/cb_2/live"));
            Assert.False(GameManager.getInstance().IsLoaderIsRunning());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ACompletedBreaksSummaryShowsEachParticipantsCards()
        {
            using var run = AtCaseBreaker();
            const string rows = Panel + "/SummaryPanel(Clone)/tableView/Content/cellPrefab(Clone)";
            // A completed cell's button opens the break's summary, fetched from its summary
            // endpoint.
            run.Phone.Execute("call " + Panel + "/TabViews/tabViews2/CompletedEvents/Content/cellPrefab(Clone)/CaseBreakerCell.BookSlotButtonAction");
            run.Phone.Wait(1f);

            Assert.True(run.Requested("GET", "/casebreaker/cb_1/summary"));
            // Row 0 is the player's own row and row 1 another participant's; only the player's row
            // shows the guaranteed coin reward.
            string mine = run.Phone.Dump(rows + "[0]"), theirs = run.Phone.Dump(rows + "[1]");
            Assert.Contains("/UserName \"ROOKIERUNNER\"", mine);
            Assert.Contains("/compensationText \"You have got 100 coins as guaranteed rewards.\"", mine);
            Assert.Contains("/noInsertData", mine);
            Assert.Contains("/UserName \"FASTBREAK22\"", theirs);
            Assert.Contains("/compensationText \"\"", theirs);
            Assert.Contains("/SpecialCards/tableView/Content/cellPrefab(Clone)/image", theirs);
            Assert.DoesNotContain("/SpecialCards/tableView/Content/cellPrefab(Clone)", mine);

            var owned = Object.FindObjectsOfType<OwnedCard>().Single(o => o.isUser);
            // The player's owned-card view keeps card ids with counts, 2 of one card and 1 of
            // another, and no insert cards.
            Assert.Equal(new[] { ("cm_1106", 2), ("cm_1108", 1) }, owned.baseCardView.items.Select(c => (c.cmId, c.card_count)));
            Assert.Empty(owned.insertCardView.items);
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
