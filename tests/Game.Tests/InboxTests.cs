using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The inbox (alerts, news feed) and the phone's parts around it: push, local notifications, deep
    /// links, the storage permission, analytics and the connectivity check.</summary>
    public class InboxTests
    {
        const string Inbox = "Canvas/mainCanvas/InboxPanel(Clone)/";

        /// <summary>A signed-in player who opened the inbox from the side menu.</summary>
        static GameRun AtInbox()
        {
            var run = GameRun.SignedIn();
            run.FinishTransition("HomeScene");
            OpenInbox(run);
            return run;
        }

        static void OpenInbox(GameRun run)
        {
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            run.Phone.Execute("call SideMenuPanel.TapAction 11");
            run.FinishTransition("InboxScene");
        }

        static NotificationCellView Alert(string text) =>
            Object.FindObjectsOfType<NotificationCellView>().Single(c => c.descriptionText.text == text);

        [Fact]
        public void AlertsShowTheUnreadNotificationsAndATapFollowsItsLink()
        {
            using var run = AtInbox();
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<NotificationCellView>().Length == 5, 5f));
            string alerts = run.Phone.Dump(Inbox + "alerts");
            Assert.Contains("/friendNameText \"CourtVision\"", alerts);
            Assert.Contains("/descriptionText \"CourtVision sent you a trade request\"", alerts);
            // The date of an older alert, the time of one sent on the same day of the month.
            string sent = System.DateTimeOffset.FromUnixTimeSeconds(1716993400).LocalDateTime.ToString();
            int space = sent.IndexOf(' ') + 1;
            Assert.Contains(Alert("CourtVision sent you a trade request").sentTimeText.text, new[] { sent.Substring(0, space), sent.Substring(space) });
            Assert.Contains("/rightIcon image contestSprite", alerts);
            Assert.DoesNotContain(Inbox + "newsFeed", run.Phone.Dump());
            Assert.True(run.Requested("GET", "/notifications/u_1/page/0/limit/49"));

            // The news alert links to the inbox's second tab: the inbox opens again, on the news feed.
            Alert("New in the news feed: Pack Wars season opens Friday").OnButtonAction();
            run.FinishTransition("InboxScene");
            Assert.Contains(Inbox + "newsFeed", run.Phone.Dump());
            Assert.DoesNotContain(Inbox + "alerts", run.Phone.Dump());

            run.Phone.Execute("call InboxView.TapAction 0");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<NotificationCellView>().Length == 5, 5f));
            Alert("CourtVision sent you a trade request").OnButtonAction();
            run.FinishTransition("TradeScene");
            Assert.Contains("TradeViewPanel(Clone)/tabs3 on", run.Phone.Dump());
            Assert.True(run.Requested("GET", "/trade/v1/trade/trd_2001"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void NewsFeedLoadsItsPagesFromTheFeedUrlAndATapOpensTheArticle()
        {
            using var run = AtInbox();
            run.Phone.Execute("call InboxView.TapAction 1");
            Assert.True(run.Phone.WaitUntil(() => Object.FindObjectsOfType<NewsFeedCell>().Length == 10, 5f));
            Assert.Contains("/headLine \"Week 1 packs land in the store\"", run.Phone.Dump(Inbox + "newsFeed"));
            Assert.Contains("/date \"Wed, 29 May 2024 10:00:00 +0000\"", run.Phone.Dump(Inbox + "newsFeed"));

            for (int i = 0; i < 5; i++) run.Phone.Execute("call NewsFeedViewController.LoadMoreAction");
            Assert.Equal(50, Object.FindObjectsOfType<NewsFeedCell>().Length);
            var pages = run.Server.Requests.Where(r => r.Path == "/news/feed").Select(r => r.Query);
            Assert.Equal(new[] { "paged=1", "paged=2", "paged=3", "paged=4", "paged=5" }, pages);

            run.Phone.Execute("call NewsFeedCell.OnTapNewsFeed");
            Assert.Equal(run.Server.BaseUrl + "news/articles/1", Assert.Single(Application.OpenedUrls));
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
