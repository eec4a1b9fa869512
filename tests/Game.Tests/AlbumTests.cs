/*
 * Exercises the album screens through a GameRun: the collection list with its shortcuts and
 * search, the groups and teams of a collection, the card lists, the enlarged card with its flip,
 * swipes, bookmark, share and trade actions, the filter panel, and the progress on the profile
 * screen. Texts turns the phone's hierarchy dump into the texts of every object of one name in
 * dump order, so most checks compare ordered lists. Search types into the top panel's field and
 * then calls OnTextValueChange itself. Tests also check the bodies and queries the server recorded
 * and that the loader stopped after a failed request.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The album, from the side menu down to the cards, on the server stand-in's sample album.</summary>
    public class AlbumTests
    {
        /// <summary>
        /// Hierarchy paths of the album panel, its card view, the card list, the filter panel and
        /// the enlarged card shown on the top canvas.
        /// </summary>
        const string Album = "Canvas/mainCanvas/AlbumPanel(Clone)/";
        const string Cards = Album + "CardsViewPanel(Clone)/";
        const string CardList = Cards + "bookmarkPanel/AllCardTableView/Panel/tableView/Content";
        const string Filter = Cards + "bookmarkPanel/CommonFiltersPanel(Clone)/";
        const string Pager = "Canvas/topCanvas/BigCardBG(Clone)";

        /// <summary>A signed-in player who opened the album from the side menu.</summary>
        static GameRun AtAlbum(string serverData = null)
        {
            // Item 2 of the side menu opens the album scene.
            var run = GameRun.AtHome(serverData).OpenFromSideMenu(2, "AlbumScene");
            // Six names, three shortcuts and three collections, mean the collection list has fully
            // loaded; another half second follows before the test acts.
            Assert.True(run.Phone.WaitUntil(() => Texts(run, Album + "collectionView", "collectionNameText").Length == 6));
            run.Phone.Wait(0.5f);
            return run;
        }

        /// <summary>The texts of the objects of that name, in the order the dump shows them.</summary>
        static string[] Texts(GameRun run, string path, string name) =>
            Regex.Matches(run.Phone.Dump(path), "/" + Regex.Escape(name) + " \"(.*)\"\n").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Typing alone is followed here by an explicit OnTextValueChange call, which is what
        /// applies the filter.
        /// </summary>
        static void Search(GameRun run, string text)
        {
            run.Phone.Execute("type Canvas/topPanel/searchInputField " + text);
            run.Phone.Execute("call TopPanel.OnTextValueChange");
        }

        /// <summary>Taps the collection shortcut at that place of the list (0 bookmarks, 1 wishlist, 2 all cards).</summary>
        static void OpenShortcut(GameRun run, int index)
        {
            // "[index]" picks one of several sibling cells of the same name, and the second "/"
            // path leads to that cell's CollectionCell.
            run.Phone.Execute("call " + Album + "collectionView/tableView/Content/CellPrefab(Clone)[" + index + "]/Views/CollectionCell.TapAction");
            run.Phone.Wait(1f);
        }

        /// <summary>Base Set, its Base group, then the Harbor City Gulls' cards.</summary>
        static void OpenTeamCards(GameRun run)
        {
            // Searching "base" leaves Base Set as the collection cell that the path-less call
            // taps; each tap is followed by a wait for the next table to fill.
            Search(run, "base");
            run.Phone.Execute("call CollectionCell.TapAction");
            run.Phone.Wait(0.5f);
            run.Phone.Execute("call CollectionGroupCell.TapAction");
            run.Phone.Wait(0.5f);
            run.Phone.Execute("call CollectionTeamCell.TapAction");
            run.Phone.Wait(1f);
        }

        /// <summary>
        /// Returns the raw body of the newest request to that path, without unescaping.
        /// </summary>
        static string LastBody(GameRun run, string path) => run.Server.Requests.Last(r => r.Path == path).Body;

        [Fact]
        public void CollectionsListTheShortcutsFirstThenTheCollectionsAndTheSearchFiltersThem()
        {
            using var run = AtAlbum();
            Assert.Equal(new[] { "BOOKMARK", "WISHLIST", "ALLCARDS", "BASE SET", "HALL OF FAME", "ROOKIE CLASS" },
                Texts(run, Album + "collectionView", "collectionNameText"));

            Search(run, "rookie");
            Assert.Equal(new[] { "ROOKIE CLASS" }, Texts(run, Album + "collectionView", "collectionNameText"));
            // The collection list comes from this request.
            Assert.True(run.Requested("GET", "/catalog/v2/albums/all/collections"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void SearchWithNoMatchEmptiesTheListAndSaysSo()
        {
            using var run = AtAlbum();
            Search(run, "zebra");
            Assert.Empty(Texts(run, Album + "collectionView", "collectionNameText"));
            // The noMatchFound object is active but carries no text, so its dump line ends right
            // after the path.
            Assert.Contains("Canvas/topPanel/noMatchFound\n", run.Phone.Dump("Canvas/topPanel"));
        }

        [Fact]
        public void GroupsToggleTheirProgressAndLeadToTheTeamsAndTheTeamsCards()
        {
            using var run = AtAlbum();
            Search(run, "base");
            run.Phone.Execute("call CollectionCell.TapAction");
            run.Phone.Wait(0.5f);
            string groups = Album + "CollectionGroupTableView(Clone)";
            // Group cells first show a percentage and after five seconds switch to owned/total
            // counts.
            Assert.Equal(new[] { "15%", "8%" }, Texts(run, groups, "totalPercentageText"));
            run.Phone.Wait(5f);
            Assert.Equal(new[] { "38/250", "4/50" }, Texts(run, groups, "totalPercentageText"));

            run.Phone.Execute("call CollectionGroupCell.TapAction");
            run.Phone.Wait(0.5f);
            Assert.Equal(new[] { "HARBOR CITY GULLS", "LAKESIDE HERONS", "MESA COYOTES", "SUMMIT RAMS" },
                Texts(run, Album + "CollectionTeamTableView(Clone)", "collectionNameText"));

            run.Phone.Execute("call CollectionTeamCell.TapAction");
            run.Phone.Wait(1f);
            // Empty name texts in the all-cards panel are dropped before comparing.
            Assert.Equal(new[] { "Marcus Hale", "Andre Castillo", "Marcus Doyle" }, Texts(run, Cards + "allCardsTableViewPanel", "playerNameText").Where(t => t != "").ToArray());
            // Cards still needed are listed under playerText in upper case.
            Assert.Equal(new[] { "DANTE REYES", "REGGIE MOSS" }, Texts(run, Cards + "needCardTableViewPanel", "playerText"));
            Assert.Equal(new[] { "Marcus Hale", "Andre Castillo", "Marcus Doyle" }, Texts(run, Cards + "haveCardsTableViewPanel", "playerNameText"));
            // The first owned card shows 2 as its count.
            Assert.Equal("2", Texts(run, Cards + "haveCardsTableViewPanel", "countText")[0]);
            // The team's cards are requested with a body that filters on the team id "1".
            Assert.Contains("\"teams\":[\"1\"]", LastBody(run, "/inventory/v5/user/cards"));

            run.Phone.Execute("call " + Cards + "haveCardsTableViewPanel/tableView/Content/cellPrefab(Clone)[0]/SmallCardCell.TapAction");
            // The test expects the consolidated view to list the tapped card's player twice.
            Assert.Equal(new[] { "Marcus Hale", "Marcus Hale" }, Texts(run, "Canvas/topCanvas/ConsolidatedView(Clone)", "playerNameText"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AFailedGroupsRequestStopsTheSpinner()
        {
            // The groups reply is replaced with a body holding a 500 status.
            using var run = AtAlbum(GameRun.SampleDataWith(("GET/catalog/v2/collections/co_1.json", "{\"status\":500,\"message\":\"Server error\"}")));
            Search(run, "base");
            run.Phone.Execute("call CollectionCell.TapAction");
            run.Phone.Wait(1f);
            // Even when the groups request fails, the loader must stop and nothing may throw.
            Assert.False(GameManager.getInstance().IsLoaderIsRunning());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheTeamsCardsShowWithoutTheWishlistWhenItFails()
        {
            // The wishlist reply fails, and both card lists must still fill.
            using var run = AtAlbum(GameRun.SampleDataWith(("GET/inventory/user/wishList.json", "{\"status\":500,\"message\":\"Server error\"}")));
            OpenTeamCards(run);
            Assert.Equal(new[] { "DANTE REYES", "REGGIE MOSS" }, Texts(run, Cards + "needCardTableViewPanel", "playerText"));
            Assert.Equal(new[] { "Marcus Hale", "Andre Castillo", "Marcus Doyle" }, Texts(run, Cards + "haveCardsTableViewPanel", "playerNameText"));
            Assert.False(GameManager.getInstance().IsLoaderIsRunning());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void BookmarksAndTheWishlistPageSearchAndLoseTheCardsTakenOutOnTheBigCard()
        {
            using var run = AtAlbum();
            OpenShortcut(run, 0);
            // The bookmark shortcut lists two sample cards.
            Assert.Equal(new[] { "Marcus Hale", "Nico Ferraro" }, Texts(run, CardList, "playerNameText"));
            Search(run, "hale");
            run.Phone.Wait(1f);
            // The bookmark search is sent to the server as a keyword in the body, not filtered on
            // the phone.
            Assert.Contains("\"keyword\":\"hale\"", LastBody(run, "/inventory/v5/user/cards/bookmark"));

            // Clicking a cell opens the enlarged card, and its bookmark button then removes the
            // bookmark.
            run.Phone.Execute("click " + CardList + "/CellPrefab(Clone)[0]/Views");
            run.Phone.Execute("call BigCardBG.BookMarkButtonAction");
            // The list shrinks to one entry once the DELETE for that card's id has been answered.
            Assert.True(run.Phone.WaitUntil(() => Texts(run, CardList, "playerNameText").Length == 1));
            Assert.Equal(new[] { "Nico Ferraro" }, Texts(run, CardList, "playerNameText"));
            Assert.True(run.Requested("DELETE", "/inventory/user/cards/bookmark/uc_9001"));
            // A downward drag closes the enlarged card; the upward drag on the list then asks for
            // the next page.
            run.Phone.Execute("drag " + Pager + "/ScrollView/panel/BigCardCell(Clone)[0] 0 -200");
            run.Phone.Execute("drag " + Cards + "bookmarkPanel/AllCardTableView/Panel/tableView 0 400");
            // The next page request goes out with "p=1&l=300" in its query.
            Assert.Contains(run.Server.Requests, r => r.Path == "/inventory/v5/user/cards/bookmark" && r.Query == "p=1&l=300");

            run.Phone.Execute("call TopPanel.LeftButtonAction");
            OpenShortcut(run, 1);
            // The wishlist shows one needed card under playerText, and removing it sends a DELETE
            // with the card's id.
            Assert.Equal(new[] { "DANTE REYES" }, Texts(run, CardList, "playerText"));
            run.Phone.Execute("click " + CardList + "/CellPrefab(Clone)[0]/Views");
            run.Phone.Execute("call BigCardBG.BookMarkButtonAction");
            Assert.True(run.Phone.WaitUntil(() => Texts(run, CardList, "playerText").Length == 0));
            Assert.True(run.Requested("DELETE", "/inventory/user/wishList/cm_1201"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void BigCardsFlipToTheirBackSwipeToTheNextCardAndASwipeDownClosesThem()
        {
            using var run = AtAlbum();
            OpenShortcut(run, 0);
            run.Phone.Execute("click " + CardList + "/CellPrefab(Clone)[0]/Views");
            // The enlarged card shows its own count text, here 12 out of 500.
            Assert.Equal("12/500", Texts(run, Pager, "centerCardCountText")[0]);

            run.Phone.Execute("call BigCardCell.FlipAction");
            // The flip takes some time, so this waits until the back of the card shows its first
            // statistic.
            Assert.True(run.Phone.WaitUntil(() => Texts(run, Pager, "gameInfo0").FirstOrDefault() == "PASS ATT 34"));
            Assert.Equal("QB", Texts(run, Pager, "playerPositionText")[0]);

            // A left drag moves to the next card, whose count is 3 out of 500; a downward drag on
            // that second cell then closes the view.
            run.Phone.Execute("drag " + Pager + "/ScrollView/panel/BigCardCell(Clone)[0] -300 0");
            Assert.Equal("3/500", Texts(run, Pager, "centerCardCountText")[0]);
            run.Phone.Execute("drag " + Pager + "/ScrollView/panel/BigCardCell(Clone)[1] 0 -200");
            // Once the view is closed, the dump reports that no active object is found at that
            // path.
            Assert.Equal("(no active object at " + Pager + ")\n", run.Phone.Dump(Pager));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void BigCardSharesItsScreenshotAndItsTradeButtonOpensTheTradeWithTheCard()
        {
            using var run = AtAlbum();
            OpenTeamCards(run);
            // Opens the second cell of the team's all-cards list as the enlarged card.
            run.Phone.Execute("call " + Cards + "allCardsTableViewPanel/tableView/Content/cellPrefab(Clone)[1]/SmallCardCell.TapAction");
            run.Phone.Wait(0.5f);
            const string card = "Canvas/topCanvas/AlbumCardPanel(Clone)";
            Assert.Equal("22/500", Texts(run, card, "centerCardCountText")[0]);
            run.Phone.Execute("call BigCardView.FlipAction");
            Assert.True(run.Phone.WaitUntil(() => Texts(run, card, "gameInfo4").FirstOrDefault() == "RUSH YDS 84"));

            // The native plugin's call log is cleared so the check sees only this share.
            Prime31.EtceteraAndroid.Calls.Clear();
            run.Phone.Execute("call BigCardView.ShareButtonAction");
            run.Phone.Wait(0.5f);
            // Sharing must pass a screenshot.png file to the native share intent.
            Assert.Contains(Prime31.EtceteraAndroid.Calls, c => c.StartsWith("shareImageWithNativeShareIntent(") && c.Contains("screenshot.png"));

            run.Phone.Execute("call BigCardView.TradeButtonAction");
            // The trade button switches to the trade scene with its second tab turned on.
            run.FinishTransition("TradeScene");
            Assert.Contains("TradeViewPanel(Clone)/tabs2 on", run.Phone.Dump("Canvas/mainCanvas"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void FilterBuildsTheBodyOfTheReloadAndResetClearsIt()
        {
            using var run = AtAlbum();
            OpenShortcut(run, 2);
            run.Phone.Execute("call CommonFilterAndSort.MoveFilter");
            // Switches to the filter tab, waits for its list, then taps item i; sort items use a
            // different class name.
            void Pick(int tab, string list, int i, string cls = "CommonFilterItem")
            {
                run.Phone.Execute("call CommonFilterAndSort.SelectFilter " + tab);
                run.Phone.Wait(0.2f);
                run.Phone.Execute("call " + Filter + list + "(Clone)[" + i + "]/" + cls + ".TapAction");
            }
            Pick(0, "teamSelectionPanel/Content/teamCellItem", 0);
            Pick(1, "collectionSelectionPanel/Collections/collectionCellItem", 0);
            Pick(2, "subCollectionSelectionPanel/Content/subCollectionCellItem", 0);
            Pick(3, "positionSelectionPanel/Content/positionCellItem", 1);
            // The lock tab (5) is set before the sort tab (4); SortOkButton confirms the sort
            // before ApplyFilter reloads the cards.
            Pick(5, "lockCardSelectionPanel/Content/lockCellItem", 3);
            Pick(4, "sortSelectionPanel/Content/sortCellItem", 2, "CommonFilterSortItem");
            run.Phone.Execute("call CommonFilterAndSort.SortOkButton");
            run.Phone.Execute("call CommonFilterAndSort.ApplyFilter");
            run.Phone.Wait(0.5f);
            string body = LastBody(run, "/inventory/v5/user/cards");
            // Each chosen item must show up as its own field of the reload body.
            foreach (var part in new[] { "\"collections\":\"co_1\"", "\"groups\":[\"gr_1\"]", "\"teams\":[\"1\"]", "\"positions\":[\"FW\"]",
                "\"lock_type\":[\"bid\",\"trade\"]", "\"level\":7", "\"sortBy\":3", "\"sortOrder\":1" })
                Assert.Contains(part, body);
            Assert.Equal(new[] { "Marcus Hale", "Andre Castillo", "Marcus Doyle" }, Texts(run, CardList, "playerNameText"));

            run.Phone.Execute("call CommonFilterAndSort.MoveFilter");
            // Reset reloads the cards at once with every filter field empty.
            run.Phone.Execute("call CommonFilterAndSort.ResetFilter");
            run.Phone.Wait(0.5f);
            body = LastBody(run, "/inventory/v5/user/cards");
            foreach (var part in new[] { "\"collections\":\"\"", "\"groups\":[]", "\"teams\":[]", "\"positions\":[]", "\"lock_type\":[]" })
                Assert.Contains(part, body);
            // The unfiltered list shows ten cards.
            Assert.Equal(10, Texts(run, CardList, "playerNameText").Length);
            // Three card requests in all: opening the all-cards shortcut, applying the filter and
            // resetting it.
            Assert.Equal(3, run.Server.Requests.Count(r => r.Path == "/inventory/v5/user/cards"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void MyStatusShowsTheCollectionsProgressAndThenTheirGroups()
        {
            // Item 1 of the side menu opens the profile scene, whose collections wait until three
            // cells show.
            using var run = GameRun.AtHome().OpenFromSideMenu(1, "ProfileScene");
            const string profile = "Canvas/mainCanvas/ProfilePanel(Clone)/";
            Assert.True(run.Phone.WaitUntil(() => Texts(run, profile + "achievementsScroll", "collectionCellName").Length == 3));
            Assert.Equal(new[] { "14%", "0%", "8%" }, Texts(run, profile + "achievementsScroll", "collectionPercentage"));

            // The path-less call taps the details button of a collection, which lists that
            // collection's groups with their percentages.
            run.Phone.Execute("call CollectionDetails.OnClickSeeDetailsButton");
            run.Phone.Wait(0.5f);
            Assert.Equal(new[] { "BASE", "PARALLELS" }, Texts(run, profile + "SubCollectionScreen_Mystatus(Clone)", "collectionCellName"));
            Assert.Equal(new[] { "15%", "8%" }, Texts(run, profile + "SubCollectionScreen_Mystatus(Clone)", "collectionPercentage"));
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
