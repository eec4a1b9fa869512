/*
 * Checks Home for a signed-in player on the server's sample data. Each test reaches Home through
 * GameRun and waits for the five banners. It then reads the Phone's dump of the Home panel, or the
 * live components, and asserts texts, fills, colours, server requests and scene changes. Some
 * tests swap replies with SampleDataWith to reach the top level or a refused claim. Navigation
 * goes through FinishTransition, and BackHome returns through side-menu row 0, so each step starts
 * from a Home that is laid out again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Home: the player's stats, the banners, the feature carousel, the daily bonus, VIP and the score display.</summary>
    public class HomeTests
    {
        /// <summary>
        /// The hierarchy path of Home's panel: each dump line the asserts match is this prefix, a
        /// child's name, then its quoted text or image.
        /// </summary>
        const string Home = "Canvas/mainCanvas/HomePanel(Clone)/";

        /// <summary>A player with a saved token (a guest when not registered) on Home, once the banners are laid out.</summary>
        static GameRun AtHome(string serverData = null, bool registered = true)
        {
            // registered is passed on as GameRun's signedUp flag, so false saves a guest's token
            // instead.
            var run = GameRun.AtHome(serverData, registered);
            // The banners come after Home's launch animations (0.4 s, then 4 s and 2 s).
            Assert.True(run.Phone.WaitUntil(() => Banners().Length == 5, 15f), "no banners");
            return run;
        }

        /// <summary>
        /// Returns an empty array rather than null while the banner view is not in the scene yet,
        /// so WaitUntil can poll Length before Home has built it.
        /// </summary>
        static BannerItem[] Banners()
        {
            var view = Object.FindObjectOfType<ADSBannersView>();
            return view == null ? new BannerItem[0] : view.content.GetComponentsInChildren<BannerItem>();
        }

        static void BackHome(GameRun run)
        {
            // Side-menu row 0 leads back to HomeScene, which builds its banners again after the
            // transition. Waiting for all five keeps later banner taps off an empty or half-built
            // view.
            run.OpenFromSideMenu(0, "HomeScene");
            Assert.True(run.Phone.WaitUntil(() => Banners().Length == 5, 15f), "no banners");
        }

        [Fact]
        public void HomeShowsThePlayersStatsLevelBarLogoAlertsAndRunningMatches()
        {
            using var run = AtHome();
            // Dumping only Home's subtree, without the trailing slash, keeps these asserts from
            // matching other panels' lines.
            string dump = run.Phone.Dump(Home.TrimEnd('/'));
            Assert.Contains(Home + "playerNameText \"ROOKIERUNNER\"", dump);
            Assert.Contains(Home + "coinsText \"1550\"", dump);
            Assert.Contains(Home + "levelNumber \"7\"", dump);
            Assert.Contains(Home + "tradesCountText \"9\"", dump);
            Assert.Contains(Home + "teamLogo image 1.png", dump);
            // Level 7 ends at 2800 XP: 2150 XP fill the bar to 0.77, in the level's colour.
            var levelImage = Object.FindObjectOfType<HomeView>().levelImage;
            // The third argument is the precision: 2150 / 2800 ≈ 0.768 must match to three decimal
            // places.
            Assert.Equal(2150f / 2800f, levelImage.fillAmount, 3);
            // TryParseHtmlString turns the hex string into the Color that the bar's tint is
            // compared with.
            ColorUtility.TryParseHtmlString("#673AB7", out Color levelColour);
            Assert.Equal(levelColour, levelImage.color);
            // The trade alerts and the latest inserts.
            Assert.Contains("homeTradeViewControllerObj/content/tradeCellPrefab(Clone)/userName \"COURTVISION\"", dump);
            Assert.Contains("homeInsertViewControllerObj/content/insertCell(Clone)/InsertText \"2 INSERT CARDS\"", dump);
            // The running contest's matches that are live or still to come, from the server's schedule.
            Assert.True(run.Requested("GET", "/contests/contests/list"));
            // Home has a first and a second schedule slot: the first is expected to show a live
            // match, and the second another match's away team.
            Assert.Contains(Home + "firstSchedule/homeTeamName \"Summit Rams\"", dump);
            Assert.Contains(Home + "firstSchedule/matchStatus \"LIVE\"", dump);
            Assert.Contains(Home + "SecondSchedule/awayTeamName \"Lakeside Herons\"", dump);
            // Phone.Exceptions gathers what the game threw during the run, so an empty list means
            // none of the steps above raised one.
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void BannersComeFromTheServerTurnByThemselvesAndFollowTheirLinks()
        {
            using var run = AtHome();
            Assert.True(run.Requested("GET", "/banners"));
            // The pager turns a page (its width) every 5 s.
            var pager = Object.FindObjectOfType<AdsInfinitePageScroll>();
            // The panel moves left as pages turn, so a smaller x after 5.5 s (half a second past
            // the interval) shows at least one turn.
            float before = pager.panel.anchoredPosition.x;
            run.Phone.Wait(5.5f);
            Assert.True(pager.panel.anchoredPosition.x < before, "the banners did not turn");

            // Each banner index, with the scene it opens and a dump fragment proving the right tab
            // or panel is shown. Banners 0 to 2 all open the store, on tabs 0, 2 and 1.
            var links = new (int banner, string scene, string shown)[]
            {
                (0, "StoreScene", "StorePanel(Clone)/allTabs0 on"), (1, "StoreScene", "StorePanel(Clone)/allTabs2 on"),
                (2, "StoreScene", "StorePanel(Clone)/allTabs1 on"), (3, "PackwarScene", "PackWarViewPanel(Clone)"),
                (4, "CaseBreakerScene", "CaseBreakerPanel(Clone)"),
            };
            foreach (var (banner, scene, shown) in links)
            {
                // Banners() is queried anew on each pass, because each return to Home loads the
                // scene and its banner items again.
                Banners()[banner].TapAction();
                run.FinishTransition(scene);
                Assert.Contains(shown, run.Phone.Dump("Canvas/mainCanvas"));
                // Banner 4 is last and leaves the player in CaseBreakerScene, so there is no way
                // back to Home after it.
                if (banner < 4) BackHome(run);
            }
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheTopLevelsXpBarShowsItsFillAndColour()
        {
            // Reads the sample user reply to edit only its level and XP. The Replace calls rely on
            // the exact text "level": 7 and 2150 in that file.
            string user = System.IO.File.ReadAllText(GameRun.SampleData + "/GET/users/v2/user.json");
            // The edited reply goes into a copied data folder. GameRun's Dispose deletes that
            // folder because its name contains game-data-.
            using var run = AtHome(GameRun.SampleDataWith(("GET/users/v2/user.json", user.Replace("\"level\": 7", "\"level\": 20").Replace("2150", "14000"))));
            // Level 20, the last one, ends at 14500 XP, in gold.
            var levelImage = Object.FindObjectOfType<HomeView>().levelImage;
            // 14000 / 14500 ≈ 0.966 of the last level's bar.
            Assert.Equal(14000f / 14500f, levelImage.fillAmount, 3);
            // The gold compared here is RGB (1, 215/255, 0).
            Assert.Equal(new Color(1f, 215f / 255f, 0f), levelImage.color);
        }

        [Fact]
        public void AGuestGetsTheRegisteredOnlyAlertFromTheCaseBreakerBannerAndTheSocialItem()
        {
            using var run = AtHome(registered: false);
            // The alert text is the localized OnlyRegisteredUsers string with two exclamation
            // marks appended.
            string onlyRegistered = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";

            // Banner 4 leads to the case breaker, which a guest may not open; two frames later the
            // alert is up in place of a transition.
            Banners()[4].TapAction();
            run.Phone.Frames(2);
            Assert.Equal(onlyRegistered, UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            // The alert is closed through its left button before the next tap, so the next check
            // reads a fresh alert.
            run.Phone.Execute("call AlertView.LeftButtonAction");

            // Carousel item 3 is the social item, as the item-to-scene list in the carousel test
            // shows.
            run.Phone.Execute("call HomeMiddleInfiniteScroll.SelectItemAction 3");
            Assert.Equal(onlyRegistered, UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            run.Phone.Execute("call AlertView.LeftButtonAction");
            run.Phone.Wait(2f);
            // Two seconds on, the guest is still on Home: neither tap started a transition.
            Assert.Equal("HomeScene", run.ActiveScene);
        }

        [Fact]
        public void FeatureCarouselItemsOpenTradePackBattleAchievementsAndSocial()
        {
            using var run = AtHome();
            // The carousel turns by itself every 5 s: trade, Pack Wars, then the achievements.
            var title = Object.FindObjectOfType<HomeMiddleInfiniteScroll>().titleText;
            Assert.Equal("PACK BATTLE", title.text);
            // Exactly one 5 s interval moves the title one step on.
            run.Phone.Wait(5f);
            Assert.Equal("ACHIEVEMENTS", title.text);
            // The carousel counts the player's power-up packs (3 + 2 in the server's reply).
            Assert.Equal(5, GameManager.getInstance().inventoryPacksCount);
            // Item 2 goes last because it ends in ProfileScene with no return. Each other item
            // goes back to Home through BackHome before the next tap.
            var items = new[] { (0, "TradeScene"), (1, "PackwarScene"), (3, "SocialScene"), (2, "ProfileScene") };
            foreach (var (item, scene) in items)
            {
                // The Phone's call command invokes the carousel's SelectItemAction with the item
                // index.
                run.Phone.Execute("call HomeMiddleInfiniteScroll.SelectItemAction " + item);
                run.FinishTransition(scene);
                if (item != 2) BackHome(run);
            }
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void DailyBonusIsClaimedAddsItsCoinsAndCountsDownToTheNextWithANotification()
        {
            using var run = AtHome();
            // Path of the daily reward panel, used both to dump that panel alone and to match its
            // children.
            const string reward = Home + "dailyRewardPanel";
            Assert.Contains(reward + "/availableText \"Available now!\"", run.Phone.Dump(reward));
            Assert.Contains(reward + "/claimButton", run.Phone.Dump(reward));
            // Clears the recorded Android plugin calls, so the scheduleNotification found later
            // comes from this claim.
            Prime31.EtceteraAndroid.Calls.Clear();

            run.Phone.Execute("call RewardData.RewardsTapAction");
            // Waits for both the claim's POST and the bonus popup, since the coin totals are
            // checked only once the popup exists.
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/inventory/user/rewards") && Object.FindObjectOfType<DailyBonusData>() != null, 5f));
            string dump = run.Phone.Dump();
            // 1550 + 250 = 1800: the popup's coins are added to Home's total.
            Assert.Contains(Home + "coinsText \"1800\"", dump);
            Assert.Contains("DailyBonusPopUp(Clone)/CoinsText \"250\"", dump);
            // Once the bonus is claimed, its claim button is gone from the dump.
            Assert.DoesNotContain(reward + "/claimButton", dump);
            // The next bonus comes at the player's midnight: the panel counts down to it, and the
            // notification is set for then.
            var timer = Object.FindObjectOfType<RewardData>().timerText;
            // The panel's timer text parses as a TimeSpan, so it is expected in an hh:mm:ss form
            // that TimeSpan.Parse accepts.
            var left = System.TimeSpan.Parse(timer.text);
            Assert.True(left.TotalSeconds > 0);
            run.Phone.Wait(2f);
            // A smaller value two seconds later shows the countdown runs as frames pass.
            Assert.True(System.TimeSpan.Parse(timer.text) < left, "no countdown");
            // Plugin calls are recorded as text, such as scheduleNotification(delay, title, ...),
            // so the last such entry is the one from this claim.
            var notification = Prime31.EtceteraAndroid.Calls.Last(c => c.StartsWith("scheduleNotification("));
            Assert.Contains(LocalizationManager.Instance.GetText("DailyBonusAvailable"), notification);
            // The delay is the first comma-separated argument, in seconds. Since both aim at the
            // same moment, it must lie within 2 s of the panel's countdown: with 3600 s left, it
            // must be from 3598 to 3602.
            long delay = long.Parse(notification.Substring("scheduleNotification(".Length).Split(',')[0]);
            Assert.InRange(delay, left.TotalSeconds - 2, left.TotalSeconds + 2);
            // With two seconds left (as a reply may give), the popup's countdown ends on zero.
            var popup = Object.FindObjectOfType<DailyBonusData>();
            // A status with only s set and the hours and minutes left unset, so two seconds remain
            // in all.
            popup.SetData(new DailyRewardsStatus { remainingTime = new RemainingHours { s = 2 } });
            run.Phone.Wait(4f);
            // Four seconds later the popup reads 00:00:00 and not a negative time.
            Assert.Equal("00:00:00", popup.TimerText.text);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void DailyBonusClaimedBeforeItIsDueIsRefusedAndAddsNothing()
        {
            // The rewards POST reply is replaced by a body whose status field is 400, carrying a
            // message for the player.
            using var run = AtHome(GameRun.SampleDataWith(("POST/inventory/user/rewards.json",
                "{\"status\":400,\"message\":\"Your next daily bonus is not due yet\",\"timestamp\":\"1717000000\"}")));
            run.Phone.Execute("call RewardData.RewardsTapAction");
            Assert.True(run.Phone.WaitUntil(() => UIManager.Instance.alertViewController.CurrentAlertView != null, 5f));
            // The alert shows the server's message text exactly as sent.
            Assert.Equal("Your next daily bonus is not due yet", UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            run.Phone.Wait(1f);
            // A second later the coins still read the sample's 1550 and there is no bonus popup:
            // the refused claim changed nothing.
            Assert.Contains(Home + "coinsText \"1550\"", run.Phone.Dump());
            Assert.Null(Object.FindObjectOfType<DailyBonusData>());
        }

        [Fact]
        public void VipStatusShowsTheVipBannerAndArtAndItsTimeLeftCountsDown()
        {
            using var run = AtHome();
            // Home asks the server for the user's role, and VIP is then expected to be switched on
            // in the vipManager.
            Assert.True(run.Requested("GET", "/inventory/user_role"));
            Assert.True(GameManager.getInstance().vipManager.isUserVIPEnabled);
            string dump = run.Phone.Dump();
            // 25 h 30 min left at the server's time: a day and an hour on the banner, the hours on Home.
            Assert.Contains("BannerAdsPanel(Clone)/content/VipItem(Clone)/timerText \" 1 D 1H\"", dump);
            // The top bar shows its VIP menu image. The trailing space in the next string matches
            // only the plain leftButtonImage line, which must be absent.
            Assert.Contains("Canvas/topPanel/leftButtonImage_Vip", dump);
            Assert.DoesNotContain("Canvas/topPanel/leftButtonImage ", dump);
            var timer = Object.FindObjectOfType<RewardBottomVIPTimer>().timerText;
            // The hours run past 24 rather than rolling into days: 25 h 30 min, less the seconds
            // elapsed since the reply, starts with 25:29.
            Assert.StartsWith("25:29:", timer.text);
            string shown = timer.text;
            run.Phone.Wait(2f);
            // The text differs two seconds later, so the timer ticks.
            Assert.NotEqual(shown, timer.text);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ScoreChangesPlayTheHudFillTheXpBarAndPassingALevelShowsItsRewards()
        {
            using var run = AtHome();
            var dataHandler = GameManager.getInstance().dataHandler;
            // As the store and the achievements do on a reward: the HUD, then the score.
            ScoreUpdateHandler hud = dataHandler.StartHudAnimation();
            run.Phone.Frames(2);
            dataHandler.AddLocalUserScore(ScoreType.Coins, 100);
            dataHandler.AddLocalUserScore(ScoreType.Xp, 100);
            run.Phone.Frames(2);
            // 100 coins and 100 XP are added to 1550 and 2150, and the HUD's bar fills to 2250 /
            // 2800 ≈ 0.804.
            Assert.Equal("1650", hud.coinsText.text);
            Assert.Equal("2250", hud.xpValueText.text);
            Assert.Equal(2250f / 2800f, hud.xpFillAmount.fillAmount, 3);
            Assert.Contains(Home + "coinsText \"1650\"", run.Phone.Dump());

            // 2850 XP passes level 7's 2800.
            dataHandler.AddLocalUserScore(ScoreType.Xp, 600);
            // Three frames let the level-up view appear after the XP crosses the level's end.
            run.Phone.Frames(3);
            var levelUp = Object.FindObjectOfType<LevelUpView>();
            // The reward texts checked below drop any half: 350 × 3/4 = 262.5 shows as 262, and
            // 350 / 4 = 87.5 shows as 87.
            Assert.NotNull(levelUp);
            // Two spaces separate the level from the localized Completed word.
            Assert.Equal("LEVEL 7  " + LocalizationManager.Instance.GetText("Completed"), levelUp.levelNo.text);
            // Level 7's 700 points: half of them, then three quarters and a quarter of that half.
            Assert.Equal(new[] { "350", "262", "87" }, new[] { levelUp.XP3.text, levelUp.XP2.text, levelUp.XP1.text });
            // Home has moved on to level 8, where 2850 XP against that level's 3400 fills the bar
            // to about 0.838.
            Assert.Contains(Home + "levelNumber \"8\"", run.Phone.Dump());
            Assert.Equal(2850f / 3400f, Object.FindObjectOfType<HomeView>().levelImage.fillAmount, 3);
            // Dismisses the level-up view through its OK action before the final exception check.
            levelUp.OnOkayAction();
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
