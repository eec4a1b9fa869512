/*
 * Tests the inbox and the device hooks around it: push, local notifications, deep links, the
 * storage permission, analytics and server loss. Runs boot through GameRun. The Phone's call
 * command drives handlers directly, such as push receipt, token refresh and alert buttons. The
 * static Calls lists on EtceteraAndroid, BrandKinesis and PermissionGranter, and
 * Application.OpenedUrls, show what the game asked of them. Shared static settings, such as
 * DevicePermissions.Setting and the GAME_LAUNCH_PUSH environment variable, are set back in finally
 * blocks, since tests run one after another and later boots read them.
 */
using System.Linq;
using Prime31;
using SendBird;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>The inbox (alerts, news feed) and the phone's parts around it: push, local notifications, deep
    /// links, the storage permission, analytics and the connectivity check.</summary>
    public class InboxTests
    {
        /// <summary>
        /// Hierarchy path of the inbox panel; its alerts and newsFeed children show which tab is
        /// built.
        /// </summary>
        const string Inbox = "Canvas/mainCanvas/InboxPanel(Clone)/";

        /// <summary>A signed-in player who opened the inbox from the side menu.</summary>
        static GameRun AtInbox()
        {
            var run = GameRun.AtHome();
            OpenInbox(run);
            return run;
        }

        static void OpenInbox(GameRun run)
        {
            // Side-menu row 11 opens the inbox through a transition.
            run.OpenFromSideMenu(11, "InboxScene");
        }

        /// <summary>
        /// Single throws unless exactly one cell carries the text, so a missing or duplicated alert
        /// fails the test here.
        /// </summary>
        static NotificationCellView Alert(string text) =>
            Object.FindObjectsOfType<NotificationCellView>().Single(c => c.descriptionText.text == text);

        [Fact]
        public void AlertsShowTheUnreadNotificationsAndATapFollowsItsLink()
        {
            using var run = AtInbox();
            // Waiting for five cells covers both the notifications request and the layout of the
            // list.
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<NotificationCellView>().Length == 5, 5f));
            string alerts = run.Phone.Dump(Inbox + "alerts");
            Assert.Contains("/friendNameText \"CourtVision\"", alerts);
            Assert.Contains("/descriptionText \"CourtVision sent you a trade request\"", alerts);
            // The date of an older alert, the time of one sent on the same day of the month.
            string sent = System.DateTimeOffset.FromUnixTimeSeconds(1716993400).LocalDateTime.ToString();
            // The local date-time string is split at its first space into a date part and a time
            // part. The cell must show one of the two, depending on when the alert was sent.
            int space = sent.IndexOf(' ') + 1;
            Assert.Contains(Alert("CourtVision sent you a trade request").sentTimeText.text, new[] { sent.Substring(0, space), sent.Substring(space) });
            Assert.Contains("/rightIcon image contestSprite", alerts);
            // Only the alerts tab is built when the inbox opens, so the news feed is absent from
            // the dump.
            Assert.DoesNotContain(Inbox + "newsFeed", run.Phone.Dump());
            // Alerts are asked for as page 0 with a limit of 49 for user u_1.
            Assert.True(run.Requested("GET", "/notifications/u_1/page/0/limit/49"));

            // The news alert links to the inbox's second tab: the inbox opens again, on the news feed.
            Alert("New in the news feed: Pack Wars season opens Friday").OnButtonAction();
            // The news alert's link loads InboxScene again through a transition, this time on the
            // news tab.
            run.FinishTransition("InboxScene");
            Assert.Contains(Inbox + "newsFeed", run.Phone.Dump());
            Assert.DoesNotContain(Inbox + "alerts", run.Phone.Dump());

            // Tab 0 brings the alerts back, and they are fetched and laid out again before the
            // next tap.
            run.Phone.Execute("call InboxView.TapAction 0");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<NotificationCellView>().Length == 5, 5f));
            Alert("CourtVision sent you a trade request").OnButtonAction();
            // The trade request opens TradeScene on tab 3 and fetches that one trade by its id.
            run.FinishTransition("TradeScene");
            Assert.Contains("TradeViewPanel(Clone)/tabs3 on", run.Phone.Dump());
            Assert.True(run.Requested("GET", "/trade/v1/trade/trd_2001"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void NewsFeedLoadsItsPagesFromTheFeedUrlAndATapOpensTheArticle()
        {
            using var run = AtInbox();
            // Tab 1 is the news feed, whose first load gives ten articles.
            run.Phone.Execute("call InboxView.TapAction 1");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<NewsFeedCell>().Length == 10, 5f));
            Assert.Contains("/headLine \"Week 1 packs land in the store\"", run.Phone.Dump(Inbox + "newsFeed"));
            Assert.Contains("/date \"Wed, 29 May 2024 10:00:00 +0000\"", run.Phone.Dump(Inbox + "newsFeed"));

            // After five load-more calls there are 50 cells, and the feed requests are exactly
            // paged=1 to paged=5, in that order, since Assert.Equal compares sequences element by
            // element.
            for (int i = 0; i < 5; i++) run.Phone.Execute("call NewsFeedViewController.LoadMoreAction");
            Assert.Equal(50, Object.FindObjectsOfType<NewsFeedCell>().Length);
            var pages = run.Server.Requests.Where(r => r.Path == "/news/feed").Select(r => r.Query);
            Assert.Equal(new[] { "paged=1", "paged=2", "paged=3", "paged=4", "paged=5" }, pages);

            run.Phone.Execute("call NewsFeedCell.OnTapNewsFeed");
            // The opened URL lies under the server's base URL, and Single fails if anything else
            // was opened in this run.
            Assert.Equal(run.Server.BaseUrl + "news/articles/1", Assert.Single(Application.OpenedUrls));
            // The same tap also records a ViewArticle analytics event that names the first
            // article.
            Assert.Contains("CreateEvent(ViewArticle, {\"ArticleName\":\"Week 1 packs land in the store\"})", BrandKinesis.BrandKinesis.Calls);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PushTokenIsUploadedAndRegisteredWithTheChatAndAPushFollowsItsLink()
        {
            using var run = new GameRun(GameRun.SampleData, () =>
            {
                // ChatService is reset before boot, so its token-to-user mapping holds only this
                // run's registration.
                ChatService.Reset();
                GameRun.SaveToken();
            });
            run.FinishTransition("HomeScene");
            // The launch sends the device token in a PUT of the user, and the body is URL-decoded
            // before matching its JSON text.
            Assert.True(run.Phone.WaitUntil(() => run.Requested("PUT", "/users/v2/user"), 5f));
            var update = run.Server.Requests.Single(r => r.Method == "PUT" && r.Path == "/users/v2/user");
            Assert.Contains("\"device_token\":\"" + Firebase.Token + "\"", System.Net.WebUtility.UrlDecode(update.Body));
            // The chat service maps that token to a user whose id starts with u_1.
            Assert.StartsWith("u_1", ChatService.UserOfPushToken(Firebase.Token));

            // A refreshed token replaces deviceToken on the notification manager.
            run.Phone.Execute("call NotificationManager.onTokenRefresh fresh-token-2");
            Assert.Equal("fresh-token-2", NotificationManager.Instance.deviceToken);

            // A push holding a BK_DATA object is passed on to BrandKinesis as its inner payload,
            // and that payload's store_coins link opens the store on tab 2.
            run.Phone.Execute("call NotificationManager.onRemoteNotificationReceived {\"BK_DATA\":{\"t\":\"store_coins\"}}");
            Assert.Contains("SendPushPayload({\"t\":\"store_coins\"})", BrandKinesis.BrandKinesis.Calls);
            run.FinishTransition("StoreScene");
            Assert.Contains("StorePanel(Clone)/allTabs2 on", run.Phone.Dump());

            // The engagement service's in-app message, tapped: its deep link.
            run.Phone.Execute("call UpshotCallback.performedAction {\"actitityType\":\"survey\",\"deepLink\":{\"t\":\"follow\",\"friend_id\":\"u_3\"}}");
            // The in-app message's follow link, with a friend id, lands on tab 2 of SocialScene.
            run.FinishTransition("SocialScene");
            Assert.Contains("SocialPanel(Clone)/tabs2 on", run.Phone.Dump());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void APushThatStartsTheGameOpensItsLinkOnceTheLaunchEndsOrElseHome()
        {
            // Sets the push the game is launched with, read when a run boots; the finally block
            // clears it so later boots start without one.
            System.Environment.SetEnvironmentVariable("GAME_LAUNCH_PUSH", "{\"t\":\"store_coins\"}");
            try
            {
                using (var run = GameRun.SignedIn())
                {
                    // The launch ends in the store on tab 2 instead of on Home.
                    run.FinishTransition("StoreScene");
                    Assert.Contains("StorePanel(Clone)/allTabs2 on", run.Phone.Dump());
                    // The launch payload is empty once its link has been followed.
                    Assert.Empty(GameManager.getInstance().payLoadData);
                    Assert.Empty(run.Phone.Exceptions);
                }
                // A trade link opens nothing for a guest: the launch goes on to Home.
                System.Environment.SetEnvironmentVariable("GAME_LAUNCH_PUSH", "{\"t\":\"trade_All\"}");
                // A new run boots with the changed variable, this time as a guest.
                using var guest = GameRun.SignedIn(signedUp: false);
                guest.FinishTransition("HomeScene");
                Assert.Empty(guest.Phone.Exceptions);
            }
            finally { System.Environment.SetEnvironmentVariable("GAME_LAUNCH_PUSH", null); }
        }

        [Fact]
        public void EachLinkTypeOfAPushPayloadOpensItsSceneOnItsTab()
        {
            using var run = GameRun.AtHome();
            // Each push link type, with the scene and tab it must open. The scene controller's
            // Data carries the tab under loadTab.
            var links = new (string t, string scene, int tab)[]
            {
                ("trade_Request", "TradeScene", 3), ("follow", "SocialScene", 2), ("trade_Bid", "TradeScene", 3), ("friend", "SocialScene", 1),
                ("trade_Success", "TradeScene", 3), ("store_packs", "StoreScene", 0), ("trade_Reject", "TradeScene", 3), ("store_boxes", "StoreScene", 1),
                ("trade_Create", "TradeScene", 2), ("store_coins", "StoreScene", 2), ("trade_All", "TradeScene", 0), ("store_powerups", "StoreScene", 4),
                ("trade_Mine", "TradeScene", 3), ("store_vip", "StoreScene", 3), ("trade_Feature", "TradeScene", 1), ("contest_Start", "ContestScene", 0),
                ("case_breaker_live", "CaseBreakerScene", 1), ("contest_Winner", "ContestScene", 2), ("case_breaker_completed", "CaseBreakerScene", 2),
                ("season_Winner", "ContestScene", 2), ("case_breaker_active", "CaseBreakerScene", 0), ("game_Completed", "ContestScene", 2),
                ("case_breaker_help", "CaseBreakerScene", 3), ("season_Rewards", "ProfileScene", 0), ("packBattle", "PackwarScene", 3),
                ("contest_Rewards", "ProfileScene", 0), ("stadium", "ArenaScene", 3), ("settings", "SettingsScene", 0), ("cardHunter", "CardHunterUnity", 3),
                ("newsFeed", "InboxScene", 1),
            };
            var scenes = GameManager.getInstance().sceneController;
            foreach (var (t, scene, tab) in links)
            {
                // Every payload carries both a trade id and a contest id, so each link type
                // receives the same payload shape.
                run.Phone.Execute("call NotificationManager.onRemoteNotificationReceived {\"t\":\"" + t + "\",\"tradeId\":\"trd_2001\",\"contestId\":\"c_2024_w1\"}");
                // Data?.data stays null when a link type opens nothing, and the failure message
                // names that type.
                Assert.True(scenes.Data?.data != null, t + " opened nothing");
                // CurrentScene and loadTab are read right after the push is handled, before its
                // transition finishes.
                Assert.Equal((scene, tab), (scenes.CurrentScene.ToString(), (int)scenes.Data.data["loadTab"]));
                // Each transition is finished before the next push, so every push starts from a
                // settled scene.
                run.FinishTransition(scene);
            }

            run.Phone.Execute("call NotificationManager.onRemoteNotificationReceived {\"t\":\"url\",\"url\":\"http://127.0.0.1:5080/news/articles/3\"}");
            // A url link opens its address through Application, and Single checks it is the only
            // URL opened.
            Assert.Equal("http://127.0.0.1:5080/news/articles/3", Assert.Single(Application.OpenedUrls));
            run.Phone.Execute("call NotificationManager.onRemoteNotificationReceived {\"t\":\"logout\"}");
            // A logout link leads to LoginScene and deletes the saved token file.
            run.FinishTransition("LoginScene");
            Assert.False(System.IO.File.Exists(AppConfig.Instance.TokenPath));
        }

        [Fact]
        public void DailyRewardReminderIsScheduledAtItsDelayAndSwitchingNotificationsOffCancelsIt()
        {
            using var run = GameRun.AtHome();
            // Cleared so the last recorded call can only come from the claim below.
            EtceteraAndroid.Calls.Clear();
            run.Phone.Execute("call RewardData.RewardsTapAction");
            Assert.True(run.Phone.WaitUntil(() => run.Requested("POST", "/inventory/user/rewards"), 5f));
            run.Phone.Frames(2);
            var wait = GameManager.getInstance().dailyRewardStatus.remainingTime;
            // The delay is the remaining time in seconds, but at least 10. A wait of 5 h 2 min 3 s
            // gives 5·3600 + 2·60 + 3 = 18123, and a zero wait still schedules 10 s ahead.
            long delay = System.Math.Max(10, wait.h * 3600 + wait.m * 60 + wait.s);
            // The scheduled call begins with that delay and the localized DailyBonus title.
            Assert.StartsWith("scheduleNotification(" + delay + ", " + LocalizationManager.Instance.GetText("DailyBonus") + ", ", EtceteraAndroid.Calls.Last());

            // Side-menu row 13 opens Settings.
            run.OpenFromSideMenu(13, "SettingsScene");
            const string toggles = "Canvas/mainCanvas/SettingsPanel(Clone)/notification_toggles";
            run.Phone.Execute("click " + toggles + "1");
            // The click sets toggle 1, and the handler, called with the toggle's path, leaves
            // notifications enabled.
            run.Phone.Execute("call SettingsTableView.OnNotificationToggleAction " + toggles + "1");
            Assert.True(NotificationManager.Instance.IsNotificationEnabled);
            EtceteraAndroid.Calls.Clear();
            run.Phone.Execute("click " + toggles + "1");
            run.Phone.Execute("click " + toggles + "0");
            // Toggle 1 is clicked off and toggle 0 on before the handler runs, which turns
            // notifications off.
            run.Phone.Execute("call SettingsTableView.OnNotificationToggleAction " + toggles + "0");
            Assert.False(NotificationManager.Instance.IsNotificationEnabled);
            // The only plugin call after switching off is cancelAllNotifications, so the daily
            // reminder is cancelled with the rest.
            Assert.Equal(new[] { "cancelAllNotifications()" }, EtceteraAndroid.Calls);
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>A new player's first start on a phone that holds no permission yet and answers its prompt as set.</summary>
        static GameRun StartHoldingNoPermission(DevicePermissions.Answer prompt)
        {
            // DevicePermissions.Setting decides how the device answers the prompt, and each test
            // sets it back to Granted in finally.
            DevicePermissions.Setting = prompt;
            // No beforeBoot saves a token, so this boot is a new player's first start.
            var run = new GameRun(GameRun.SampleData);
            run.Phone.Frames(2);
            var launch = Object.FindObjectOfType<Videolaunch>();
            // The launch shows its permission helper with a dismiss callback set before asking
            // anything of the device.
            Assert.True(launch.permissionHelper.gameObject.activeSelf && launch.permissionHelper.onPermissionDismiss != null, "no permission popup");
            // PermissionGranter.Calls stays empty until the player accepts the popup.
            Assert.Empty(PermissionGranter.Calls);
            return run;
        }

        [Fact]
        public void StoragePermissionPopUpAsksTheDeviceAndItsGrantStartsTheGame()
        {
            PermissionGranter.Calls.Clear();
            try
            {
                using var run = StartHoldingNoPermission(DevicePermissions.Answer.Ask);
                // No team data is fetched while the popup waits for an answer.
                Assert.False(run.Requested("GET", "/teams/mobile/teams"));
                run.Phone.Execute("call PermissionHelper.OnClickAccept");
                // Accepting asks the device for WRITE_EXTERNAL_STORAGE, and only that permission.
                Assert.Equal(new[] { "WRITE_EXTERNAL_STORAGE" }, PermissionGranter.Calls);
                run.FinishTransition("LoginScene");
                // Once the permission is granted, the launch goes on to LoginScene and fetches the
                // teams.
                Assert.True(run.Requested("GET", "/teams/mobile/teams"));
                Assert.Empty(run.Phone.Exceptions);
            }
            finally { DevicePermissions.Setting = DevicePermissions.Answer.Granted; }
        }

        [Fact]
        public void RefusedStoragePermissionShowsTheDeniedAlertAndTheGameDoesNotStart()
        {
            PermissionGranter.Calls.Clear();
            try
            {
                using var run = StartHoldingNoPermission(DevicePermissions.Answer.Refuse);
                var launch = Object.FindObjectOfType<Videolaunch>();
                Assert.False(launch.permissionDeniedAlertView.activeSelf);
                run.Phone.Execute("call PermissionHelper.OnClickAccept");
                Assert.Equal(new[] { "WRITE_EXTERNAL_STORAGE" }, PermissionGranter.Calls);
                // The refused request hides the helper and shows the denied alert in its place.
                Assert.False(launch.permissionHelper.gameObject.activeSelf);
                Assert.True(launch.permissionDeniedAlertView.activeSelf);
                run.Phone.Wait(3f);
                // Three seconds later the game is still on the Video scene, and the server has had
                // no request at all.
                Assert.Equal("Video", run.ActiveScene);
                Assert.Empty(run.Server.Requests);
            }
            finally { DevicePermissions.Setting = DevicePermissions.Answer.Granted; }
        }

        [Fact]
        public void AnalyticsStartAtLaunchAndRecordTheScreensAndThePlayer()
        {
            // BrandKinesis.Calls is static and would still hold earlier runs' calls, so it is
            // cleared before boot and the engine start must be its first entry.
            BrandKinesis.BrandKinesis.Calls.Clear();
            using var run = GameRun.AtHome();
            Assert.Equal("StartBrandKinesisEngine()", BrandKinesis.BrandKinesis.Calls.First());
            Assert.Contains("createPageViewEvent(HOME, {})", BrandKinesis.BrandKinesis.Calls);
            // SetUserInfo comes once the user is loaded, with appuID u_1 leading its JSON.
            Assert.True(run.Phone.WaitUntil(() => BrandKinesis.BrandKinesis.Calls.Any(c => c.StartsWith("SetUserInfo({\"appuID\":\"u_1\"")), 5f));

            OpenInbox(run);
            Assert.Contains("createPageViewEvent(INBOX, {})", BrandKinesis.BrandKinesis.Calls);
            // Opening the inbox also records a ShowActivity call for the news feed.
            Assert.Contains("ShowActivity(-1, NewsFeed)", BrandKinesis.BrandKinesis.Calls);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ServersGoneShowTheNoInternetAlertAndTheirReturnReloadsTheScreen()
        {
            using var run = AtInbox();
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<NotificationCellView>().Length == 5, 5f));
            // The port is kept so the server can come back on the same address the game already
            // uses.
            int port = new System.Uri(run.Server.BaseUrl).Port;
            // With the server stopped, the game's requests fail, and within 12 s it shows the
            // localized LostInternet alert.
            run.Server.Stop();
            var alerts = UIManager.Instance.alertViewController;
            Assert.True(run.Phone.WaitUntil(() => alerts.CurrentAlertView != null, 12f), "no alert");
            Assert.Equal(LocalizationManager.Instance.GetText("LostInternet"), alerts.CurrentAlertView.descriptionText.text);
            // The alert's right button is pressed while the server is still down; once it runs
            // again, a transition into InboxScene follows.
            run.Phone.Execute("call AlertView.RightButtonAction");

            run.Server.Start(port);
            run.FinishTransition("InboxScene");
            // There are two alert requests in all: the first load and the reload after the server
            // came back.
            Assert.True(run.Phone.WaitUntil(() => run.Server.Requests.Count(r => r.Path == "/notifications/u_1/page/0/limit/49") == 2, 5f));
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<NotificationCellView>().Length == 5, 5f));
            // No alert is left showing once the inbox has reloaded.
            Assert.Null(alerts.CurrentAlertView);
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
