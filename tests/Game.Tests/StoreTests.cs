/*
 * Drives the store and inventory scenes from Home and checks the UI, the server requests and the
 * coin totals. AtStore and AtInventory reach the scenes, OpenTab and OpenBrand navigate by
 * hierarchy path, and BuyRookiePacks runs a whole coin purchase up to the success pop-up. Some
 * tests replace one server reply through SampleDataWith to reach an edge case. Money purchases go
 * through GoogleIAB, which records each call and completes one only after PayNextPurchase;
 * otherwise the game reports it cancelled. Coin checks start from the player's 1550 coins.
 */
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store and the inventory, driven from the start as a phone would.</summary>
    public class StoreTests
    {
        /// <summary>
        /// Ends in a slash, so child names are appended directly.
        /// </summary>
        const string Store = "Canvas/mainCanvas/StorePanel(Clone)/";

        /// <summary>A signed-in player in the store (the top bar's right button on Home), on the given data.</summary>
        static GameRun AtStore(string data = null)
        {
            var run = GameRun.AtHome(data);
            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.FinishTransition("StoreScene");
            // One second lets the brand and coin bundle requests return before the store is read.
            run.Phone.Wait(1f);
            return run;
        }

        /// <summary>Taps a store tab: its toggle goes on (the one on goes off, as the tab group would) and the
        /// tab bar tells the store.</summary>
        static void OpenTab(GameRun run, int tab)
        {
            // The tab that is on is clicked off first, as the toggle group would, then the new one
            // is clicked on; SelectTab is called by hand in place of the tab bar.
            int on = System.Array.FindIndex(Object.FindObjectOfType<StoreView>().allTabs, t => t.isOn);
            run.Phone.Execute("click " + Store + "allTabs" + on);
            run.Phone.Execute("click " + Store + "allTabs" + tab);
            run.Phone.Execute("call StoreView.SelectTab " + tab);
            // Two frames let the tab's list build.
            run.Phone.Frames(2);
        }

        /// <summary>
        /// First throws when nothing matches, so a missing cell fails the test at once.
        /// </summary>
        static T Cell<T>(System.Func<T, bool> which) where T : Object => Object.FindObjectsOfType<T>().First(which);

        /// <summary>
        /// Null while no alert is showing.
        /// </summary>
        static AlertView Alert => UIManager.Instance.alertViewController.CurrentAlertView;

        /// <summary>Taps a brand of a tab's list (the first by default), and waits for its panel.</summary>
        static string OpenBrand(GameRun run, string table, string panel, int brand = 0)
        {
            // BrandItem[n] addresses the n-th BrandItem under the table.
            run.Phone.Execute("call " + Store + table + "/BrandItem[" + brand + "].TapAction");
            // The panel's own line, ending in a newline, shows it opened; the wait gives up after
            // five seconds with the given message.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains(Store + panel + "\n"), 5f), panel + " never opened");
            run.Phone.Frames(2);
            return Store + panel + "/";
        }

        /// <summary>Buys the Rookie Pack (the brand's second) with coins, quantity times, and waits for the success pop-up.</summary>
        static void BuyRookiePacks(GameRun run, int quantity)
        {
            string packs = OpenBrand(run, "packsTableView", "PacksScrollPanel(Clone)");
            // Quantity starts at one, so quantity - 1 plus taps are made; index 1 is the Rookie
            // Pack.
            for (int i = 1; i < quantity; i++) run.Phone.Execute("call " + packs + "StorePackItem[1].OnPlusAction");
            run.Phone.Execute("call " + packs + "StorePackItem[1].BuyButtonAction");
            // The right button confirms the purchase alert.
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<PurchaseSuccessPopUp>() != null, 5f), "no success pop-up");
        }

        [Fact]
        public void StoreListsBrandsWhoseTapOpensTheirPacksBoxesAndVipItems()
        {
            using var run = AtStore();
            // Entering the store asks for the brands and the coin bundles.
            Assert.True(run.Requested("GET", "/brands/brands") && run.Requested("GET", "/catalog/v2/coinBundle"));
            Assert.Contains(Store + "packsTableView/Content/CellPrefab(Clone)/BrandItem(Clone)/brandName \"Court Kings\"", run.Phone.Dump());

            string packs = OpenBrand(run, "packsTableView", "PacksScrollPanel(Clone)");
            string dump = run.Phone.Dump(packs);
            Assert.Contains("/packName \"Rookie Pack\"", dump);
            Assert.Contains("/coinPurchaseValueText \"250\"", dump);
            // The All-Star Pack is not in the first brand's list.
            Assert.DoesNotContain("/packName \"All-Star Pack\"", dump);
            // The left button closes the brand's panel and returns to the tab.
            run.Phone.Execute("call TopPanel.LeftButtonAction");

            // Tab 1 lists boxes and tab 3 VIP items.
            OpenTab(run, 1);
            Assert.Contains("/boxName \"Season Box\"", run.Phone.Dump(OpenBrand(run, "boxesTableView", "BoxesScrollPanel(Clone)")));
            run.Phone.Execute("call TopPanel.LeftButtonAction");

            OpenTab(run, 3);
            dump = run.Phone.Dump(OpenBrand(run, "vipTableView", "VIPScrollPanel(Clone)"));
            Assert.Contains("/itemName \"Hall of Fame Pack\"", dump);
            // With the unchanged replies, the Collector Box is not among this brand's VIP items.
            Assert.DoesNotContain("/itemName \"Collector Box\"", dump);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void VipBoxWithNoPackCountStillOpensTheVipList()
        {
            // Read from the sample data, so only one field differs from the usual reply.
            string boxes = System.IO.File.ReadAllText(System.IO.Path.Combine(GameRun.SampleData, "GET/catalog/v2/box.json"));
            // Only br_2's box reply loses its tot_packs field; the VIP list must still open, list
            // both items and stop the spinner.
            using var run = AtStore(GameRun.SampleDataWith(("GET/catalog/v2/box@brandId=br_2.json", boxes.Replace("\"tot_packs\": \"12\",", ""))));
            OpenTab(run, 3);
            string dump = run.Phone.Dump(OpenBrand(run, "vipTableView", "VIPScrollPanel(Clone)"));
            Assert.Contains("/itemName \"Collector Box\"", dump);
            Assert.Contains("/itemName \"Hall of Fame Pack\"", dump);
            Assert.False(GameManager.getInstance().IsLoaderIsRunning());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void BrandWhosePacksReplyIsEmptyStopsTheSpinner()
        {
            // An empty reply for br_1's packs must end with the spinner stopped and no packs panel
            // opened.
            using var run = AtStore(GameRun.SampleDataWith(("GET/brands/packMeta@brandId=br_1.json", "")));
            run.Phone.Execute("call " + Store + "packsTableView/BrandItem[0].TapAction");
            run.Phone.Wait(1f);
            Assert.False(GameManager.getInstance().IsLoaderIsRunning());
            Assert.DoesNotContain(Store + "PacksScrollPanel(Clone)\n", run.Phone.Dump());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void DeepLinkToABoxOpensTheBoxesTabWithTheBrandOpenAndTheBoxFirst()
        {
            using var run = GameRun.AtHome();
            // The notification's JSON names the store's boxes, the brand and the box; receiving it
            // takes the game to the store.
            run.Phone.Execute("call NotificationManager.onRemoteNotificationReceived {\"t\":\"store_boxes\",\"bId\":\"br_1\",\"pId\":\"bx_2\"}");
            run.FinishTransition("StoreScene");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains(Store + "BoxesScrollPanel(Clone)\n"), 5f));
            run.Phone.Frames(2);

            // The boxes tab is on, the title reads BOXES and the named box is first in the list.
            Assert.True(Object.FindObjectOfType<StoreView>().allTabs[1].isOn);
            Assert.Equal("BOXES", UIManager.Instance.UINatigationController.topPanel.titleText.text);
            Assert.Equal("Collector Box", Object.FindObjectsOfType<StoreBoxItem>()[0].boxName.text);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PackBoughtWithCoinsOpensWithItsCardsAndTheirBacks()
        {
            using var run = AtStore();
            BuyRookiePacks(run, 1);
            // Single also fails if the purchase were posted twice.
            var bought = run.Server.Requests.Single(r => r.Method == "POST" && r.Path == "/inventory/v3/buy/with/coin");
            Assert.Contains("\"item_id\":\"pm_2\"", bought.Body);
            // 1550 less the pack's 250 coins leaves 1300.
            Assert.Contains(Store + "totalCoinsText \"1300\"", run.Phone.Dump());

            run.Phone.Execute("call PurchaseSuccessPopUp.OpenNowButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains("/cardBack/playerName \"Cole Whitaker\""), 5f), "no card back");
            // Opening sends the user pack up_4 in a PUT, then the card backs show.
            Assert.Contains("up_4", run.Server.Requests.Single(r => r.Method == "PUT" && r.Path == "/inventory/v3/user/packs").Body);
            Assert.Contains("/cardBack/gameInfo0 \"PASS ATT 34\"", run.Phone.Dump());

            // The clip's end: the pack's cards are listed.
            run.Phone.Execute("call StorePackAnimationHandler.OnPackUnlockAnimationFinished");
            string list = run.Phone.Dump("Canvas/topCanvas/ConsolidatedView(Clone)");
            foreach (var player in new[] { "Cole Whitaker", "Dante Brooks", "Garrett Lind", "Jalen Price", "Andre Castillo" })
                Assert.Contains("/playerNameText \"" + player + "\"", list);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PacksSentToTheInventoryCountOnTheTopBarsBadge()
        {
            using var run = AtStore();
            string badge = UIManager.Instance.UINatigationController.topPanel.inventoryBadgeCount.text;
            BuyRookiePacks(run, 2);
            // Two packs at 250 each: 1550 - 500 = 1050.
            Assert.Contains(Store + "totalCoinsText \"1050\"", run.Phone.Dump());
            // A two-pack buy's pop-up shows no OpenObject node.
            Assert.DoesNotContain("/OpenObject\n", run.Phone.Dump("Canvas/topCanvas/StorePurchasePopUp(Clone)"));

            run.Phone.Execute("call PurchaseSuccessPopUp.SendToInventoryButtonAction");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<StorePackAnimationHandler>() != null, 5f));
            // The animation's end is called directly; the badge then counts both packs, its
            // earlier value plus 2.
            run.Phone.Execute("call StorePackAnimationHandler.OnMoveToInventoryAnimationFinished");
            Assert.Equal((int.Parse(badge) + 2).ToString(), UIManager.Instance.UINatigationController.topPanel.inventoryBadgeCount.text);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void LastTwoBoxesBoughtWithCoinsOpenIntoPacksAndSellTheBoxOut()
        {
            string boxes = System.IO.File.ReadAllText(System.IO.Path.Combine(GameRun.SampleData, "GET/catalog/v2/box.json"));
            // The box count drops from 300 to 48 in the reply, which caps the buy at two boxes.
            using var run = AtStore(GameRun.SampleDataWith(("GET/catalog/v2/box.json", boxes.Replace("\"cnt\": 300", "\"cnt\": 48"))));
            string badge = UIManager.Instance.UINatigationController.topPanel.inventoryBadgeCount.text;
            OpenTab(run, 1);
            string panel = OpenBrand(run, "boxesTableView", "BoxesScrollPanel(Clone)");
            // Two plus taps reach 2, and the limit pop-up names the cap.
            run.Phone.Execute("call " + panel + "StoreBoxItem[0].OnPlusAction");
            run.Phone.Execute("call " + panel + "StoreBoxItem[0].OnPlusAction");
            Assert.Contains("/quatityText \"2\"", run.Phone.Dump(panel));
            Assert.Contains("/popupText \"The maximum you can buy is 2 BOXES.\"", run.Phone.Dump(panel));

            run.Phone.Execute("call " + panel + "StoreBoxItem[0].BuyButtonAction");
            run.Phone.Execute("call AlertView.RightButtonAction");
            // A Box object appears while the bought boxes open.
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<Box>() != null, 5f), "no box opening");
            var bought = run.Server.Requests.Single(r => r.Method == "POST" && r.Path == "/inventory/v3/buy/with/coin").Body;
            Assert.Contains("\"type\":\"box\"", bought);
            Assert.Contains("\"quantity\":2", bought);
            // Coins fall from 1550 to 150.
            Assert.Contains(Store + "totalCoinsText \"150\"", run.Phone.Dump());
            // The two boxes hold 10 packs, shown on the box and added to the badge: its earlier
            // value plus 10.
            Assert.Contains("Box(Clone)/packCountText \"10\"", run.Phone.Dump("Canvas/topCanvas"));
            // The Box object goes once opening ends, within ten seconds.
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<Box>() == null, 10f), "the box never opened");
            Assert.Equal((int.Parse(badge) + 10).ToString(), UIManager.Instance.UINatigationController.topPanel.inventoryBadgeCount.text);

            // Sold out: the tile refuses another purchase.
            Assert.Contains("/Views/soldOutPanel\n", run.Phone.Dump(panel));
            // With the tile sold out, buying raises no confirm alert.
            run.Phone.Execute("call " + panel + "StoreBoxItem[0].BuyButtonAction");
            Assert.Null(Alert);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PricedBoxIsUnpaidAndAPricedPackPaidByTheTestsOwnCallBringsItsCardsAndVip()
        {
            using var run = AtStore();
            OpenTab(run, 1);
            string boxes = OpenBrand(run, "boxesTableView", "BoxesScrollPanel(Clone)");
            // Index 1 is the priced Collector Box; its alert quotes the money price instead of
            // coins.
            run.Phone.Execute("call " + boxes + "StoreBoxItem[1].BuyButtonAction");
            Assert.Equal("You are about to buy \"Collector Box\" for\n$9.99.", Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Wait(1f);
            // The purchase reaches GoogleIAB with the box's product id; no payment was queued, so
            // the game shows PurchaseCancelled and opens no box.
            Assert.Contains("purchaseProduct(com.example.cards.box.collector)", GoogleIAB.Calls);
            Assert.Equal(LocalizationManager.Instance.GetText("PurchaseCancelled"), Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.Null(Object.FindObjectOfType<Box>());
            run.Phone.Execute("call TopPanel.LeftButtonAction");

            OpenTab(run, 0);
            // The second brand's second pack is priced; PayNextPurchase makes this one purchase
            // succeed.
            string packs = OpenBrand(run, "packsTableView", "PacksScrollPanel(Clone)", 1);
            GoogleIAB.PayNextPurchase();
            run.Phone.Execute("call " + packs + "StorePackItem[1].BuyButtonAction");
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<PurchaseSuccessPopUp>() != null, 5f), "no success pop-up");
            Assert.Contains("\"purchased\":\"pack\"", run.Server.Requests.Single(r => r.Path == "/iap/purchase").Body);
            // The server gets exactly one receipt, for the pack.
            Assert.Single(run.Server.Requests, r => r.Path == "/iap/purchase");

            // Sending to collections opens the pack with a PUT of user pack up_30 and lists its
            // cards.
            run.Phone.Execute("call PurchaseSuccessPopUp.SendToCollectionsButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("PUT", "/inventory/v3/user/packs"), 5f));
            run.Phone.Frames(2);
            Assert.Contains("/playerNameText \"Cole Whitaker\"", run.Phone.Dump("Canvas/topCanvas/ConsolidatedView(Clone)"));
            Assert.Contains("up_30", run.Server.Requests.Single(r => r.Method == "PUT" && r.Path == "/inventory/v3/user/packs").Body);
            // The paid pack turns VIP on, and coins stay at 1550 because money paid for it.
            Assert.True(GameManager.getInstance().vipManager.isUserVIPEnabled);
            Assert.Contains(Store + "totalCoinsText \"1550\"", run.Phone.Dump());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void FreeCoinsOpenTheOfferwallStandInWhichGivesNothing()
        {
            using var run = AtStore();
            OpenTab(run, 2);
            // Earlier offerwall calls are skipped, so only this button's call is checked.
            int opened = TapjoyUnity.TapjoyOfferwall.Calls.Count;
            run.Phone.Execute("call StoreView.FreeCoinButtonAction");
            Assert.Equal("offerwall()", TapjoyUnity.TapjoyOfferwall.Calls.Skip(opened).Single());
            // The offerwall panel opens as one sub-view; closing it returns to the coins tab.
            Assert.Equal(1, UIManager.Instance.GetSubViewCount());
            Assert.Contains(Store + "TapJoyPanel(Clone)\n", run.Phone.Dump());

            run.Phone.Execute("call TopPanel.LeftButtonAction");
            Assert.Equal(0, UIManager.Instance.GetSubViewCount());
            Assert.Contains(Store + "coinsPanel/coinsTableView\n", run.Phone.Dump());
            Assert.Contains(Store + "totalCoinsText \"1550\"", run.Phone.Dump());
            // No coin claim is requested and coins stay at 1550.
            Assert.False(run.Requested("GET", "/tapjoy/claim"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PowerUpComboBoughtFromACardsComboStoreOpensItsBox()
        {
            using var run = AtStore();
            BuyRookiePacks(run, 1);
            // The bought pack is sent to collections, its card cell opens the big card, and the
            // big card opens the combo store.
            run.Phone.Execute("call PurchaseSuccessPopUp.SendToCollectionsButtonAction");
            run.Phone.Execute("call ConsolidatedCardCell.TapAction");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<BigCardView>() != null, 5f), "no big card");
            run.Phone.Execute("call BigCardView.MovetoStore");
            const string combos = "Canvas/topCanvas/ComboPopUPPanel(Clone)/Panel/Combos/";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains(combos + "Content/CellPrefab(Clone)/packName \"Starter Combo\""), 5f), "no combos");
            Assert.True(run.Requested("GET", "/arena/combos"));

            // Power-up requests are counted before buying, so their refetch afterwards can be
            // seen.
            int powerUps = run.Server.Requests.Count(r => r.Path == "/arena/powerups");
            run.Phone.Execute("call " + combos + "StorePackItem[0].BuyAreanaButtonAction");
            // The combo costs 200 coins: the 1300 left after the Rookie Pack becomes 1100.
            Assert.Equal("You are about to buy 1 \"Energy Bar\" for \n200 Coins.", Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<Box>() != null, 5f), "no power-up box");
            Assert.Contains("\"type\":\"combo\"", run.Server.Requests.Last(r => r.Path == "/inventory/v3/buy/with/coin").Body);
            Assert.Contains(Store + "totalCoinsText \"1100\"", run.Phone.Dump());
            // The bar and the pack in the combo fill the box's two slots; the card's power-ups are fetched again.
            Assert.Contains("Box_PowerUp_Anim(Clone)/PowerUp_2", run.Phone.Dump("Canvas/topCanvas"));
            Assert.True(run.Phone.WaitUntil(() => run.Server.Requests.Count(r => r.Path == "/arena/powerups") > powerUps, 5f));
            // Once the box has opened, the popup's close takes it away and leaves the store as it was.
            Assert.True(run.Phone.WaitUntil(() => !Object.FindObjectOfType<StorePowerScrollView>()._isBoxLoading, 10f), "the box never finished");
            run.Phone.Execute("call StorePowerScrollView.OnClosedButtonAction");
            Assert.DoesNotContain("ComboPopUPPanel", run.Phone.Dump());
            Assert.Contains(Store + "totalCoinsText \"1100\"", run.Phone.Dump());
            Assert.Empty(run.Phone.Exceptions);
        }

        const string Inventory = "Canvas/mainCanvas/InventoryPanel(Clone)/";

        /// <summary>A signed-in player in the inventory (the side menu's row 9 on Home).</summary>
        static GameRun AtInventory()
        {
            var run = GameRun.AtHome().OpenFromSideMenu(9, "InventoryScene");
            // The first page of packs counts as loaded once a cell's indexCountText reads 3.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains("/indexCountText \"3\""), 5f), "no packs");
            return run;
        }

        [Fact]
        public void InventoryListsPacksCoversAndPowerUpsAndPagesOnAtTheListsEnd()
        {
            using var run = AtInventory();
            // TrimEnd makes the panel itself the dump's root.
            string dump = run.Phone.Dump(Inventory.TrimEnd('/'));
            Assert.Contains("/packName \"All-Star Pack\"", dump);
            Assert.Contains(Inventory + "powerUpText \"3\"", dump);
            Assert.Contains(Inventory + "inCount \"2\"", dump);
            Assert.Contains(Inventory + "coversText \"4\"", dump);
            Assert.Contains("inventoryCoverPanel/baseCoverCount \"3\"", dump);

            // Dragging the list by 400 at its end asks for the next page, whose request query is
            // checked; the count then reaches 5.
            run.Phone.Execute("drag " + Inventory + "inventoryPackPanel/tableView 0 400");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains("/indexCountText \"5\""), 5f), "no second page");
            Assert.Contains(run.Server.Requests, r => r.Path == "/inventory/v2/user/packs" && r.Query.StartsWith("t=1716999400"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PackOpenedFromTheInventoryShowsItsCardsAndLeavesTheList()
        {
            using var run = AtInventory();
            // Tapping the first pack opens it at once: a PUT with its id, up_1, then the success
            // pop-up.
            run.Phone.Execute("call " + Inventory + "inventoryPackPanel/InventoryPackItem[0].TapAction");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<PurchaseSuccessPopUp>() != null, 5f), "no pop-up");
            Assert.Contains("\"up_1\"", run.Server.Requests.Single(r => r.Method == "PUT" && r.Path == "/inventory/v3/user/packs").Body);

            run.Phone.Execute("call PurchaseSuccessPopUp.OpenNowButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains("/cardBack/playerName \"Cole Whitaker\""), 5f), "no cards");
            string list = run.Phone.Dump(Inventory + "inventoryPackPanel/tableView/Content");
            Assert.DoesNotContain("/indexCountText \"3\"", list);
            // The opened pack leaves the list, so the count drops from 3 to 2.
            Assert.Contains("/indexCountText \"2\"", list);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void InventorysBuyButtonsOpenTheStoreOnItsPacksAndPowerUpsTabs()
        {
            using var run = AtInventory();
            // Buy now opens the store on the packs tab; the store's right button goes back to the
            // inventory, whose buy covers action opens the power-ups tab (index 4).
            run.Phone.Execute("call InventoryView.OnBuyNowAction");
            run.FinishTransition("StoreScene");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains(Store + "packsTableView/Content/CellPrefab(Clone)\n"), 5f));
            Assert.Equal("PACKS", UIManager.Instance.UINatigationController.topPanel.titleText.text);

            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.FinishTransition("InventoryScene");
            run.Phone.Execute("call InventoryView.OnBuyCoversAction");
            run.FinishTransition("StoreScene");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectOfType<StoreView>().allTabs[4].isOn, 5f));
            Assert.Equal("POWER UPS", UIManager.Instance.UINatigationController.topPanel.titleText.text);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PackTooDearForTheCoinsIsRefusedWithoutAPurchase()
        {
            // Only the coins in the user reply change, from 1550 to 200, below the Rookie Pack's
            // 250.
            using var run = AtStore(GameRun.SampleDataWith(("GET/users/v2/user.json",
                System.IO.File.ReadAllText(System.IO.Path.Combine(GameRun.SampleData, "GET/users/v2/user.json")).Replace("\"coins\": 1550", "\"coins\": 200"))));
            string packs = OpenBrand(run, "packsTableView", "PacksScrollPanel(Clone)");
            // The packs panel already warns that the coins are short.
            Assert.Contains("/popupText \"YOU DON'T HAVE ENOUGH COINS\"", run.Phone.Dump(packs));

            // Confirming still sends no purchase; the alert instead is titled with the
            // insufficient coins text.
            run.Phone.Execute("call " + packs + "StorePackItem[1].BuyButtonAction");
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.Equal(LocalizationManager.Instance.GetText("insufficientcoins"), Alert.titleText.text);
            Assert.False(run.Requested("POST", "/inventory/v3/buy/with/coin"));
            Assert.Contains(Store + "totalCoinsText \"200\"", run.Phone.Dump());
        }

        [Fact]
        public void CoinBundleBoughtWithMoneyIsUnpaidOnTheBillingStandInAndNothingIsCredited()
        {
            using var run = AtStore();
            OpenTab(run, 2);
            Assert.Contains(Store + "coinsPanel/coinsTableView/Content/CellPrefab(Clone)/Views/packName \"BAG OF COINS\"", run.Phone.Dump());
            Assert.Contains(Store + "coinsPanel/coinsTableView/Content/CellPrefab(Clone)/Views/priceText \"$4.99\"", run.Phone.Dump());
            // The chest on offer shows its discount.
            Assert.Contains(Store + "coinsPanel/coinsTableView/Content/CellPrefab(Clone)/Views/offerTag \"20% OFF\"", run.Phone.Dump());

            // cb_2 is the bundle of 6000 coins at $4.99, as its alert states; the tile's buy
            // action is called directly.
            Cell<StoreCoinsItem>(c => c._coinData._id == "cb_2").BuyButtonAction();
            run.Phone.Frames(1);
            Assert.Equal("You are about to buy 6000 Coins for\n$4.99.", Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Wait(1f);

            // No payment was queued, so the purchase is cancelled and no receipt reaches the
            // server.
            Assert.Contains("purchaseProduct(com.example.cards.coins.medium)", GoogleIAB.Calls);
            Assert.Equal(LocalizationManager.Instance.GetText("PurchaseCancelled"), Alert.descriptionText.text);
            Assert.False(run.Requested("POST", "/iap/purchase"));
            Assert.Contains(Store + "totalCoinsText \"1550\"", run.Phone.Dump());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void CoinBundlePaidByTheTestsOwnCallIsCheckedByTheServerAndCreditedWithItsVip()
        {
            using var run = AtStore();
            OpenTab(run, 2);
            Cell<StoreCoinsItem>(c => c._coinData._id == "cb_2").BuyButtonAction();
            run.Phone.Frames(1);
            // PayNextPurchase comes before confirming, as the purchase starts when the alert is
            // confirmed.
            GoogleIAB.PayNextPurchase();
            run.Phone.Execute("call AlertView.RightButtonAction");

            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/iap/purchase"), 5f));
            run.Phone.Wait(1f);

            // The receipt names the store product and the bundle's id.
            var receipt = run.Server.Requests.First(r => r.Path == "/iap/purchase").Body;
            Assert.Contains("\"productId\":\"com.example.cards.coins.medium\"", receipt);
            Assert.Contains("\"item_id\":\"cb_2\"", receipt);
            // 6000 coins and their 10% bonus, with a day of VIP from the server's reply.
            Assert.Contains(Store + "totalCoinsText \"8150\"", run.Phone.Dump());
            Assert.True(GameManager.getInstance().vipManager.isUserVIPEnabled);
            // The VIP hours come from the server's reply to the receipt.
            Assert.Equal(23, GameManager.getInstance().vipManager.hours);
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
