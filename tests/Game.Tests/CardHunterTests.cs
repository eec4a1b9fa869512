/*
 * Drives the Card Hunter feature end to end: each test starts a GameRun on a phone driver backed
 * by a server of sample data, acts through taps, drags and direct handler calls addressed by scene
 * path, then checks text dumps of the scene hierarchy, controller fields and the server's recorded
 * requests. Most tests start from AtTheMap, which must set GAME_LOCATION before the run starts so
 * the map's points request uses those coordinates. State shared across steps includes
 * CardHunterController.Instance's cover counts, PlayerPrefs and the Prime31 call logs. Each test
 * ends by asserting that the phone logged no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Card Hunter: the map of venues, the covers, the capture in AR and the hunter's album, driven
    /// from the start as a phone would, at a position set for the run.</summary>
    public class CardHunterTests
    {
        /// <summary>
        /// Scene-path prefixes for the Card Hunter view and the covers store pop-up; they end in a
        /// slash so a child's name can be appended, and are trimmed of it when passed to Dump as a
        /// subtree root.
        /// </summary>
        const string View = "Canvas/mainCanvas/cardHunterView(Clone)/";
        const string Popup = "Canvas/topCanvas/StorePopUPPanel(Clone)/";

        /// <summary>A signed-in player on the Card Hunter map (the side menu's row 12), at the sample data's
        /// position, once the venues around it are in.</summary>
        static GameRun AtTheMap(string data = null)
        {
            // Must be set before GameRun.AtHome, because the map's points request is built from
            // this latitude and longitude (see the "/cardhunter/points/39.2847/-76.6205" checks).
            Environment.SetEnvironmentVariable("GAME_LOCATION", "39.2847,-76.6205");
            var run = GameRun.AtHome(data).OpenFromSideMenu(12, "CardHunterUnity");
            // Both the instance's map and its maploaded flag must be set; the wait gives up after
            // 5 seconds and fails with "no map".
            Assert.True(run.Phone.WaitUntil(() => CardHunterController.Instance.map != null && CardHunterController.Instance.map.maploaded, 5f), "no map");
            // Runs two more frames before returning, so callers read the scene only after the
            // frames that follow the load.
            run.Phone.Frames(2);
            return run;
        }

        /// <summary>
        /// The alert currently on screen, or null when there is none; the no-sleeves test polls it
        /// until it becomes non-null.
        /// </summary>
        static AlertView Alert => UIManager.Instance.alertViewController.CurrentAlertView;

        /// <summary>Taps a venue within range and waits for the AR view.</summary>
        static void ToTheVenue(GameRun run)
        {
            // vn_101 is the venue within range of the set position, so this tap leads to the AR
            // view rather than the venue panel.
            run.Phone.Execute("click MapCanvas(Clone)/venueParent/vn_101");
            Assert.True(run.Phone.WaitUntil(() => ARViewController.Instance != null, 5f), "no AR view");
            run.Phone.Frames(2);
        }

        [Fact]
        public void MapShowsTheVenuesAroundThePlayersPosition()
        {
            using var run = AtTheMap();
            Assert.Equal("stand-in-map-key", PlayerPrefs.GetString(GameManager.getInstance().cardHunterSettingsKey));
            // The points path carries the latitude, then the longitude, taken from GAME_LOCATION.
            Assert.True(run.Requested("GET", "/cardhunter/points/39.2847/-76.6205"));
            string map = run.Phone.Dump("MapCanvas(Clone)");
            Assert.Contains("MapCanvas(Clone)/venueParent/vn_101", map);
            Assert.Contains("MapCanvas(Clone)/venueParent/vn_102", map);
            Assert.Contains("/titleText \"MAP\"", run.Phone.Dump("Canvas/topPanel"));

            // The venue within range (about 50 m) goes straight to its card.
            ToTheVenue(run);
            // Reaching the AR view is preceded by a request for the venue's card.
            Assert.True(run.Requested("GET", "/cardhunter/venue/vn_101/card"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AVenueOutOfRangeShowsItsPanelAndRefusesTheCapture()
        {
            using var run = AtTheMap();
            // vn_102 lies out of range, so this tap fills the view's venue panel (title, details,
            // icon named after the venue id) instead of opening AR.
            run.Phone.Execute("click MapCanvas(Clone)/venueParent/vn_102");
            run.Phone.Wait(1f);
            string view = run.Phone.Dump(View.TrimEnd('/'));
            Assert.Contains(View + "venueTitleText \"GULLS FAN STORE\"", view);
            Assert.Contains(View + "venueDetailsText \"Store\"", view);
            Assert.Contains(View + "landMarkIcon image vn_102.png", view);

            // Calls the AR move directly; for an out-of-range venue it must neither request the
            // card nor create the AR view.
            run.Phone.Execute("call CardHunterUiManager.MoveTOAr");
            run.Phone.Wait(1f);
            Assert.False(run.Requested("GET", "/cardhunter/venue/vn_102/card"));
            Assert.Null(ARViewController.Instance);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void CoversShowTheirCountsAndAreClaimedFreeWhenTheTimerEnds()
        {
            using var run = AtTheMap();
            string view = run.Phone.Dump(View.TrimEnd('/'));
            Assert.Contains(View + "baseCoversText \"3\"", view);
            Assert.Contains(View + "insertCoversText \"1\"", view);
            // With the sample data the claim countdown starts between 01:00 and 01:29.
            Assert.Matches("CountDownTimerText \"01:[0-2][0-9]\"", view);
            Assert.DoesNotContain(View + "claimObject", view);

            // After 90 seconds the countdown has run out, so the claim button appears.
            run.Phone.Wait(90f);
            Assert.Contains(View + "claimObject", run.Phone.Dump(View.TrimEnd('/')));
            run.Phone.Execute("call CardHunterUiManager.OnCollectReward");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump("Canvas/topCanvas").Contains("ClaimCoversPopUp(Clone)"), 5f), "no claim pop-up");
            Assert.Contains("/DescriptionText \"YOU GOT <color=#FFFFFFFF>2</color> SLEEVE & <color=#FFFFFFFF>1</color> HARD COVERS\"",
                run.Phone.Dump("Canvas/topCanvas"));
            // The claim adds 2 sleeves and 1 hard cover: 3 + 2 = 5 base covers and 1 + 1 = 2
            // insert covers.
            Assert.Equal((5, 2), (CardHunterController.Instance.baseCovers, CardHunterController.Instance.insertCovers));
            Assert.Contains(View + "insertCoversText \"2\"", run.Phone.Dump(View + "insertCoversText"));
            // The timer starts again for the next claim.
            Assert.True(run.Phone.WaitUntil(() => run.Server.Requests.Count(r => r.Path == "/packwars/store") == 2, 5f));
            run.Phone.Frames(2);
            Assert.Matches("CountDownTimerText \"01:[2-3][0-9]\"", run.Phone.Dump(View + "CountDownTimerText"));

            // The pop-up's button dismisses the claim pop-up.
            run.Phone.Execute("call DailyBonusData.PopUpButtonAction");
            Assert.DoesNotContain("ClaimCoversPopUp", run.Phone.Dump("Canvas/topCanvas"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void InventoryCountsTheCoversAndUsingThemOpensTheMap()
        {
            Environment.SetEnvironmentVariable("GAME_LOCATION", "39.2847,-76.6205");
            // Side menu row 9 opens the inventory; GAME_LOCATION is set first because the use
            // button later opens the map.
            using var run = GameRun.AtHome().OpenFromSideMenu(9, "InventoryScene");
            const string covers = "Canvas/mainCanvas/InventoryPanel(Clone)/inventoryCoverPanel";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(covers).Contains("/baseCoverCount \"3\""), 5f), "no covers");
            Assert.Contains("/insertCoverCount \"1\"", run.Phone.Dump(covers));
            Assert.True(run.Requested("GET", "/cardhunter/covers"));

            // Using a cover transitions to the Card Hunter scene, which then requests the points
            // at the set position.
            run.Phone.Execute("call InventoryCoverItem.UseButtonAction");
            run.FinishTransition("CardHunterUnity");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("GET", "/cardhunter/points/39.2847/-76.6205"), 5f), "no map");
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void CoversStoreSellsCoversForCoinsAndHandsMoneyPurchasesToBilling()
        {
            using var run = AtTheMap();
            // Opened from the hard-cover button, the store lists the hard covers ahead of the
            // sleeves.
            run.Phone.Execute("call CardHunterUiManager.HardCoverButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump("Canvas/topCanvas").Contains("StorePopUPPanel(Clone)"), 5f), "no covers store");
            run.Phone.Frames(2);
            string store = run.Phone.Dump(Popup.TrimEnd('/'));
            // The hard covers asked for come first.
            Assert.True(store.IndexOf("packName \"Hard covers x2\"") < store.IndexOf("packName \"Sleeves x5\""));
            Assert.Contains("/coinPurchaseValueText \"200\"", store);

            // Item 1 is the coin pack of 5 sleeves; the alert's right button confirms it, and the
            // purchase posts item cv_1 with quantity 1.
            run.Phone.Execute("call " + Popup + "StorePackItem[1].BuyButtonAction");
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/cardhunter/covers/purchase"), 5f), "no purchase");
            var purchase = run.Server.Requests.First(r => r.Path == "/cardhunter/covers/purchase");
            Assert.Equal("{\"attributes\":{\"item_id\":\"cv_1\",\"quantity\":1}}", purchase.Body);
            // Base covers go from 3 to 8 once the 5 purchased sleeves are counted.
            Assert.True(run.Phone.WaitUntil(() => CardHunterController.Instance.baseCovers == 8, 5f), "sleeves not counted");

            // Item 0 is priced in money, so its confirmation hands it to Google billing as
            // purchaseProduct with the store product id.
            run.Phone.Execute("call " + Popup + "StorePackItem[0].BuyButtonAction");
            Assert.Equal("You are about to buy \"Hard covers x2\" for\n$0.99.", Alert.descriptionText.text);
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Frames(3);
            Assert.Contains("purchaseProduct(com.example.cards.covers.hard2)", Prime31.GoogleIAB.Calls);
            // Here the billing call ends in the cancelled message, and the insert covers stay at
            // 1.
            Assert.Equal(LocalizationManager.Instance.GetText("PurchaseCancelled"), Alert.descriptionText.text);
            Assert.Equal(1, CardHunterController.Instance.insertCovers);

            // Closing the store reads the player's Card Hunter data exactly once more, counted
            // against the reads made before closing.
            int reads = run.Server.Requests.Count(r => r.Path == "/cardhunter/user");
            run.Phone.Execute("call StorePackScrollView.OnCloseButtonAction");
            run.Phone.Wait(1f);
            Assert.DoesNotContain("StorePopUPPanel", run.Phone.Dump("Canvas/topCanvas"));
            Assert.Equal(reads + 1, run.Server.Requests.Count(r => r.Path == "/cardhunter/user"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void CapturingAVenuesCardSpendsACoverThenShowsItsDetailsTheMapWithoutTheVenueAndTheCardInTheAlbum()
        {
            // The server's list of the player's hunted cards, once the card is captured.
            using var run = AtTheMap(GameRun.SampleDataWith(("POST/inventory/v5/user/cards@card_hunter.json",
                "{\"status\":200,\"message\":\"Success\",\"data\":[{\"_id\":\"uc_9702\",\"cmId\":\"cm_1201\",\"nm\":\"Dante Reyes\",\"player_first_name\":\"Dante\"," +
                "\"player_last_name\":\"Reyes\",\"plyrPos\":\"WR\",\"tmId\":1,\"grpNm\":\"Base\",\"sNo\":1,\"lmt\":\"500\",\"mulplr\":1,\"powRank\":20,\"typ\":0}]}")));
            // The sample data also supplies the hunted-cards list containing the captured card,
            // for the album check at the end.
            ToTheVenue(run);
            string ar = run.Phone.Dump("ARView(Clone)");
            // The AR view shows the player name in upper case, while the album shows it as sent.
            Assert.Contains("ARView(Clone)/PlayerNameText \"DANTE REYES\"", ar);
            Assert.Contains("ARView(Clone)/CardImage image cm_1201.png", ar);
            Assert.Contains("ARView(Clone)/baseCoversCount \"3\"", ar);
            // During the AR hunt the top bar's title shows a countdown starting at 01:50 to 01:59.
            Assert.Matches("titleText \"01:5[0-9]\"", run.Phone.Dump("Canvas/topPanel/titleText"));

            run.Phone.Execute("call CaptureController.OnCaptureAction");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/cardhunter/venue/vn_101/card/ch_7001/capture"), 5f), "no capture");
            // The capture spends one base cover and no insert cover, taking the base count from 3
            // to 2 both in the controller and in the map view.
            Assert.Equal("{\"attributes\":{\"b_cvrs\":1,\"i_cvrs\":0}}", run.Server.Requests.Single(r => r.Path == "/cardhunter/covers/reduce").Body);
            Assert.Equal(2, CardHunterController.Instance.baseCovers);
            Assert.Contains(View + "baseCoversText \"2\"", run.Phone.Dump(View + "baseCoversText"));

            // The share log is cleared so the assertion sees only the share made by this
            // screenshot.
            Prime31.EtceteraAndroid.Calls.Clear();
            run.Phone.Execute("call ARViewController.CaptureScreen");
            run.Phone.Wait(0.5f);
            Assert.Contains(Prime31.EtceteraAndroid.Calls, c => c.StartsWith("shareImageWithNativeShareIntent(") && c.EndsWith("screenshot.png, Look what I found on the TORMETRO Card Hunter)"));

            // The card's details, then the map, where the venue's card is taken.
            run.Phone.Wait(7f);
            // By then the details screen has passed and AR is closed; the map no longer lists the
            // captured vn_101 but still lists vn_102.
            Assert.Null(ARViewController.Instance);
            string map = run.Phone.Dump("MapCanvas(Clone)");
            Assert.DoesNotContain("vn_101", map);
            Assert.Contains("vn_102", map);

            run.Phone.Execute("call CardHunterUiManager.CardCollection");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump("Canvas/topCanvas").Contains("/playerNameText \"Dante Reyes\""), 5f), "not in the album");
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void HuntersAlbumShowsTheHuntedCardsInTheirCoversAndBackReturnsToTheMap()
        {
            using var run = AtTheMap();
            run.Phone.Execute("call CardHunterUiManager.CardCollection");
            const string cell = "Canvas/topCanvas/CardsViewPanel(Clone)/bookmarkPanel/AllCardTableView/Panel/tableView/Content/CellPrefab(Clone)[0]/Views";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(cell).Contains("/playerNameText \"Owen Hart\""), 5f), "no hunted card");
            // The album's card request filters by source type card_hunter.
            Assert.Contains("\"src_typ\":\"card_hunter\"", run.Server.Requests.Last(r => r.Path == "/inventory/v5/user/cards").Body);
            // A hunted card held in a hard cover shows the insert cover sprite over it.
            Assert.Contains("/coverImage image insertCoverSprite", run.Phone.Dump(cell));
            // The map canvas is gone while the album is open; the top panel's left button brings
            // the map and its "MAP" title back.
            Assert.DoesNotContain("MapCanvas(Clone)", run.Phone.Dump());

            run.Phone.Execute("click " + cell);
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump("Canvas/topCanvas").Contains("BigCardCell(Clone)/playerIcon image cm_1202.png"), 5f), "no big card");

            run.Phone.Execute("call TopPanel.LeftButtonAction");
            Assert.DoesNotContain("CardsViewPanel", run.Phone.Dump("Canvas/topCanvas"));
            Assert.Contains("MapCanvas(Clone)/venueParent/vn_101", run.Phone.Dump());
            Assert.Contains("/titleText \"MAP\"", run.Phone.Dump("Canvas/topPanel"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void WithNoSleevesLeftTheCaptureIsRefusedAndTheCoversStoreOffered()
        {
            // Overrides the player's data with zero base covers and one insert cover.
            using var run = AtTheMap(GameRun.SampleDataWith(("GET/cardhunter/user.json",
                "{\"status\":200,\"message\":\"Success\",\"timestamp\":\"1717000000\",\"data\":{\"combo\":{\"b_cvrs\":0,\"i_cvrs\":1}}}")));
            run.Phone.Execute("click MapCanvas(Clone)/venueParent/vn_101");
            Assert.True(run.Phone.WaitUntil(() => Alert != null, 5f), "no alert");
            // With no sleeves, tapping the in-range venue shows the no-sleeves alert instead of
            // the AR view, and its right button opens the covers store; no capture request is
            // made.
            Assert.Equal(LocalizationManager.Instance.GetText("NoSleevesAvailable"), Alert.descriptionText.text);
            Assert.Null(ARViewController.Instance);

            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump("Canvas/topCanvas").Contains("StorePopUPPanel(Clone)"), 5f), "no covers store");
            Assert.False(run.Requested("POST", "/cardhunter/venue/vn_101/card/ch_7001/capture"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void SwipeTipsShowOnTheFirstVisitAndTheirToastAtMostOnceInThreeDays()
        {
            using var run = AtTheMap();
            // On the first visit the tutorial pages cover the map and the controller blocks
            // touches.
            Assert.Contains("Canvas/topCanvas/CardHunterTutorial(Clone)/Pages", run.Phone.Dump("Canvas/topCanvas"));
            Assert.True(CardHunterController.Instance.canBlockTouches);

            run.Phone.Execute("call TutorialScreenScroll.OnTutorialDestroy");
            run.Phone.Wait(0.5f);
            Assert.DoesNotContain("CardHunterTutorial", run.Phone.Dump("Canvas/topCanvas"));
            var ui = UnityEngine.Object.FindObjectOfType<CardHunterUiManager>();
            // Closing the tutorial shows the toast with the localized message at y 450.
            Assert.Contains("/toastMessageTrans/Text \"" + LocalizationManager.Instance.GetText("ToastMessage") + "\"", run.Phone.Dump(View + "toastMessageTrans"));
            Assert.Equal(450f, ui.toastMessageTrans.localPosition.y);

            // Closing the toast with true and then moving it puts it at y 1550 and records "true"
            // under the CardHunterTutorial key in PlayerPrefs.
            run.Phone.Execute("call CardHunterUiManager.CloseToastMessage true");
            run.Phone.Wait(0.5f);
            run.Phone.Execute("call CardHunterUiManager.MoveToastMessage");
            run.Phone.Wait(0.5f);
            Assert.Equal(1550f, ui.toastMessageTrans.localPosition.y);
            Assert.Equal("true", PlayerPrefs.GetString("CardHunterTutorial"));
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
