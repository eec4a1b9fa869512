using System.IO;
using System.Linq;
using SendBird;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Social scene's jobs (player lists, profiles, blocked players, the forum, one-to-one chat),
    /// run from the start against the server stand-in and the in-memory chat service.</summary>
    public class SocialTests
    {
        /// <summary>
        /// Hierarchy path prefixes matched against Phone.Dump output. AllUsers is the All users
        /// tab's table content and Forum sits under tab 5's view.
        /// </summary>
        const string Panel = "Canvas/mainCanvas/SocialPanel(Clone)/";
        const string AllUsers = Panel + "tabViews0/SocialUserTableView/newTableView/Content/";
        const string Forum = Panel + "tabViews5/CommunityChat/";

        /// <summary>A player at Home (registered, or a guest) with the chat service holding the data's chat records,
        /// who has tapped the side menu's row.</summary>
        static GameRun AtHome(int row, string data = null, bool signedUp = true)
        {
            var run = GameRun.SignedIn(data, signedUp);
            // Reset comes before Load so that records and listeners left over from an earlier test
            // do not mix with this data folder's chat records.
            ChatService.Reset();
            ChatService.Load(Path.Combine(run.Server.DataFolder, "chat.json"));
            run.FinishTransition("HomeScene");
            // The side menu starts out shown, and TapSideMenu's first step is the menu button.
            // Hiding the menu first means that tap opens it, so the row tap lands on a visible
            // menu.
            run.HideSideMenu().TapSideMenu(row);
            return run;
        }

        /// <summary>A registered player on the Social scene, its All users list loaded.</summary>
        static GameRun AtSocial(string data = null)
        {
            // Row 3 of the side menu leads to the Social scene; the guest test uses the same row
            // and expects it to be refused.
            var run = AtHome(3, data);
            run.FinishTransition("SocialScene");
            // Any NameText under the panel means at least one player row has been built from the
            // server's list.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Panel).Contains("/NameText")), "no players listed");
            return run;
        }

        static GameRun AtForum()
        {
            var run = AtSocial();
            // Tab 5 is the forum. The wait targets a past message from the sample chat records, so
            // the history has been loaded and drawn.
            run.Phone.Execute("click " + Panel + "tabs5");
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Forum + "content").Contains("\"Anyone opened the new Base packs yet?\"")), "no forum messages");
            return run;
        }

        /// <summary>
        /// Builds a user-list reply with one entry per name, so count equals names.Length. Each
        /// entry's created_date_time is "17170" followed by its index padded to five digits; index
        /// 299 gives "1717000299", which the paging test expects as the next page's t value.
        /// </summary>
        static string Users(params string[] names) =>
            "{\"status\":200,\"message\":\"Success\",\"timestamp\":\"1717000000\",\"data\":{\"count\":" + names.Length + ",\"list\":["
            + string.Join(",", names.Select((n, i) => "{\"user_id\":\"p_" + i + "\",\"nick_name\":\"" + n + "\",\"created_date_time\":\"17170" + i.ToString("D5") + "\",\"score\":{}}"))
            + "]}}";

        [Fact]
        public void PlayerListsShowEachTabsPlayersWithTheCountAndTheSearchAsksTheServerByName()
        {
            using var run = AtSocial();
            string all = run.Phone.Dump(Panel);
            Assert.Contains("u_4/Views/NameText \"SIXTHMAN\"", all);
            Assert.Contains("u_4/Views/ProfileImage image avatar_04.png", all);
            Assert.Contains("totalFriendsCount \"5\"", all);

            run.Phone.Execute("click " + Panel + "tabs1");
            // The Friends tab replaces the shown total, here 5 becoming 2, so the wait checks that
            // the count changed and not only that the rows changed.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(Panel).Contains("totalFriendsCount \"2\"")));
            string friends = run.Phone.Dump(Panel + "tabViews1");
            Assert.Contains("u_6/Views/NameText \"ZONEDEFENSE\"", friends);
            Assert.DoesNotContain("SIXTHMAN", friends);
            // The followers and followings tabs are only checked for their requests here, not for
            // their rows.
            run.Phone.Execute("click " + Panel + "tabs2");
            run.Phone.Execute("click " + Panel + "tabs3");
            run.Phone.Wait(1f);
            Assert.True(run.Requested("GET", "/users/v2/user/followers") && run.Requested("GET", "/users/v2/user/followings"));

            run.Phone.Execute("click " + Panel + "tabs0");
            run.Phone.Wait(1f);
            run.Phone.Execute("type Canvas/topPanel/searchInputField Six");
            run.Phone.Execute("call TopPanel.OnTextValueChange");
            run.Phone.Wait(1f);
            // The search keyword is sent as the last query parameter of the same users endpoint
            // that fills the All users list.
            Assert.Contains(run.Server.Requests, r => r.Path == "/users/v2/users" && r.Query.EndsWith("&keyword=Six"));
            string found = run.Phone.Dump(AllUsers);
            Assert.Contains("\"SIXTHMAN\"", found);
            Assert.DoesNotContain("COURTVISION", found);
            // After a search the total stays at the unfiltered 5, even though only SIXTHMAN is
            // listed.
            Assert.Contains("totalFriendsCount \"5\"", run.Phone.Dump(Panel));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AFailedSearchTakesTheSpinnerAwayAndKeepsTheList()
        {
            // The "@keyword=Six" reply name makes only the search request fail; the unfiltered
            // list still comes from the sample data, so the screen has rows to keep.
            using var run = AtSocial(GameRun.SampleDataWith(("GET/users/v2/users@keyword=Six.json",
                "{\"status\":500,\"message\":\"Try again later\",\"timestamp\":\"1717000000\"}")));
            run.Phone.Execute("type Canvas/topPanel/searchInputField Six");
            run.Phone.Execute("call TopPanel.OnTextValueChange");
            run.Phone.Wait(1f);
            Assert.Contains(run.Server.Requests, r => r.Path == "/users/v2/users" && r.Query.EndsWith("&keyword=Six"));
            Assert.Equal("Try again later", UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            // A loader left running after a failed request would block the screen, so the test
            // checks that it is gone along with the alert being shown.
            Assert.False(GameManager.getInstance().IsLoaderIsRunning());
            Assert.Contains("\"COURTVISION\"", run.Phone.Dump(AllUsers));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AFullPageOfPlayersAsksForTheNextPageFromItsLastPlayerWhenScrolledToTheBottom()
        {
            // Exactly 300 players make a full page, and a full page is what lets the list ask for
            // more.
            string page = Users(Enumerable.Range(0, 300).Select(i => "Player" + i).ToArray());
            using var run = AtSocial(GameRun.SampleDataWith(("GET/users/v2/users.json", page)));
            var list = Object.FindObjectOfType<SocialUserTableView>();
            Assert.Equal(300, list.items.Count);

            // A ScrollRect's normalized position (0, 0) is its bottom-left corner, so this stands
            // for a scroll to the bottom.
            list.newTableView.GetComponent<ScrollRect>().onValueChanged.Invoke(Vector2.zero);
            Assert.True(run.Phone.WaitUntil(() => list.items.Count == 600), "no second page");
            // The next page is keyed by the last player's created_date_time (index 299, so
            // 1717000299) with a page size of 300.
            Assert.Contains(run.Server.Requests, r => r.Path == "/users/v2/users" && r.Query == "t=1717000299&l=300");
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AnotherPlayersProfileShowsTheirDetailsAndCardsAndLeadsToFollowChatAndATrade()
        {
            using var run = AtSocial();
            run.Phone.Execute("click " + AllUsers + "u_2");
            const string profile = Panel + "FriendsProfileViewPanel(Clone)/";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(profile).Contains("\"Jalen Cross\"")), "no cards");
            string shown = run.Phone.Dump(profile);
            Assert.Contains("playerNameText \"CourtVision\"", shown);
            Assert.Contains("teamNameText \"Harbor City Gulls\"", shown);
            Assert.Contains("cardsCountText \"245\"", shown);
            Assert.Contains("profilePic image avatar_02.png", shown);
            // The other player's cards come from a POST whose query begins with their id.
            Assert.Contains(run.Server.Requests, r => r.Method == "POST" && r.Path == "/inventory/v5/user/cards" && r.Query.StartsWith("u_id=u_2&"));
            var view = Object.FindObjectOfType<OtherUserProfileView>();

            view.OnWishlistCardsAction();
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(profile).Contains("playerText \"OWEN PIKE\"")), "no wishlist");
            Assert.True(run.Requested("GET", "/inventory/wishList/u_2"));

            run.Phone.Execute("call OtherUserProfileView.FollowButtonAction");
            // The first tap is on a player already followed, so it asks to unfollow. The alert's
            // right button confirms, and the button text goes back to FOLLOW.
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.True(run.Phone.WaitUntil(() => view.followButtonText.text == "FOLLOW"));
            Assert.True(run.Requested("PUT", "/users/v2/user/u_2/unFollow"));
            run.Phone.Execute("call OtherUserProfileView.FollowButtonAction");
            // Following again shows the localized "Friends" text in upper case, not FOLLOW.
            Assert.True(run.Phone.WaitUntil(() => view.followButtonText.text == LocalizationManager.Instance.GetText("Friends").ToUpper()));
            Assert.True(run.Requested("POST", "/users/v3/user/u_2/follow"));
            run.Phone.Execute("call AlertView.RightButtonAction");

            // The chat opens while the chat service is down, so it has no channel when the service is back
            // and another chat's message arrives.
            ChatService.Reset();
            ChatService.Load(Path.Combine(run.Server.DataFolder, "chat.json"));
            view.chatButtonAction();
            run.Phone.Frames(2);
            Assert.NotNull(Object.FindObjectOfType<OneToOneChat>());
            // With the chat screen already open, the device token upload runs against the freshly
            // reset service, and then a message for another channel (1002) arrives.
            run.Phone.Execute("call NotificationManager.UploadDeviceTokenToServer");
            ChatService.Send("u_6_fifa", "sendbird_group_channel_1002", "Want to swap Rams?");
            // The chat's title still shows the profile's player, so the message from channel 1002
            // did not take over the open chat.
            Assert.Equal("CourtVision", UIManager.Instance.UINatigationController.topPanel.titleText.text);
            Assert.Empty(run.Phone.Exceptions);

            // The card requests for u_2 are counted first, so the wait below can only pass on a
            // new request made by the trade screen.
            int cardRequests = run.Server.Requests.Count(r => r.Query.StartsWith("u_id=u_2&"));
            view.OnTradeButtonAction();
            Assert.NotNull(Object.FindObjectOfType<TradeCreateViewController>());
            Assert.True(run.Phone.WaitUntil(() => run.Server.Requests.Count(r => r.Query.StartsWith("u_id=u_2&")) > cardRequests), "the trade has no other player");
        }

        [Fact]
        public void AGuestTappingSocialGetsTheOnboardingAlertAndStaysHome()
        {
            // signedUp false saves a guest token, so the Social row is refused before any scene
            // change.
            using var run = AtHome(3, signedUp: false);
            run.Phone.Frames(3);
            var alert = UIManager.Instance.alertViewController.CurrentAlertView;
            Assert.Equal(LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!", alert.descriptionText.text);
            Assert.Equal("HomeScene", run.ActiveScene);
            // The refusal happens before any user list is asked for.
            Assert.False(run.Requested("GET", "/users/v2/users"));
        }

        [Fact]
        public void BlockedPlayersListComesFromTheServerAndUnblockingTakesOneOut()
        {
            // Row 13 opens Settings, and Settings row 4 opens the blocked players list.
            using var run = AtHome(13);
            run.FinishTransition("SettingsScene");
            run.Phone.Execute("call SettingsTableView.OnTapAction 4");
            const string list = "Canvas/mainCanvas/SettingsPanel(Clone)/BlockedUserPanel(Clone)";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(list).Contains("\"AirBall\"")), "no blocked players");
            Assert.Contains("nickNameText \"TrashTalker\"", run.Phone.Dump(list));

            // The unblock removes TrashTalker (u_9) through a DELETE and leaves AirBall listed,
            // followed by an alert naming the player.
            run.Phone.Execute("call BlockedUserItem.OnUnBlockTapAction");
            Assert.True(run.Phone.WaitUntil(() => !run.Phone.Dump(list).Contains("TrashTalker")), "still listed");
            Assert.True(run.Requested("DELETE", "/users/v2/user/u_9/unblock"));
            Assert.Contains("nickNameText \"AirBall\"", run.Phone.Dump(list));
            Assert.Equal("TrashTalker is unblocked", UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ForumLoadsThePastMessagesSendsTheOwnAndOpensASendersProfile()
        {
            using var run = AtForum();
            string past = run.Phone.Dump(Forum + "content");
            Assert.Contains("content/CourtVision/descriptionText \"Anyone opened the new Base packs yet?\"", past);
            Assert.Contains("content/RookieRunner/descriptionText \"Still chasing Jalen Cross for my set\"", past);
            var translations = run.Server.Requests.Where(r => r.Path == "/language/translate/v2").ToList();
            // Three of the past messages are sent for translation. RookieRunner's own message is
            // not, since RookieRunner is the signed-in player, as the sent message's cell shows.
            Assert.Equal(3, translations.Count);
            Assert.DoesNotContain(translations, r => r.Query.Contains("Still%20chasing"));
            // Each translation request carries the URL-encoded text as q, followed by target=en.
            Assert.Contains(translations, r => r.Query.StartsWith("q=Two%20parallels%20in%20my%20first%20box%21&target=en"));

            run.Phone.Execute("type " + Forum + "msg Trading two Summit Rams parallels");
            run.Phone.Execute("call CommunityChat.SendMsgBtnAction");
            string sent = run.Phone.Dump(Forum + "content/PlayerPrefab(Clone)");
            Assert.Contains("Text1 \"RookieRunner\"", sent);
            Assert.Contains("Text2 \"Trading two Summit Rams parallels\"", sent);
            Assert.Contains("Image4 image avatar_07.png", sent);
            // The sent text is stored in the forum channel under the player's chat id u_1_fifa.
            Assert.Equal(KeyValuePair("u_1_fifa", "Trading two Summit Rams parallels"), ChatService.Messages("panini_fifa").Last());

            // Forum cells are named after the sender's nickname, which is how CourtVision's cell
            // is found. Tapping it loads that player's details by id and opens the profile.
            Object.FindObjectsOfType<ChatCellSizeController>().First(c => c.name == "CourtVision").TapAction();
            run.Phone.Wait(1f);
            Assert.True(run.Requested("GET", "/users/v2/user/details"));
            Assert.Contains(run.Server.Requests, r => r.Path == "/users/v2/user/details" && r.Query == "id=u_2");
            Assert.Contains("playerNameText \"CourtVision\"", run.Phone.Dump(Panel + "FriendsProfileViewPanel(Clone)"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AMessageFromAnotherPlayerArrivesInTheOpenForum()
        {
            using var run = AtForum();
            ChatService.Send("u_4_fifa", "panini_fifa", "Who has Owen Pike?");
            // The dump is read right after Send with no frames run, so the new cell is expected to
            // be built during the Send call itself.
            string arrived = run.Phone.Dump(Forum + "content");
            Assert.Contains("content/SixthMan/Text0 \"SixthMan\"", arrived);
            Assert.Contains("content/SixthMan/Text1 \"Who has Owen Pike?\"", arrived);
            Assert.Contains("content/SixthMan/Image2 image avatar_04.png", arrived);

            // Once the player has left for Home, a forum message finds no screen listening for it.
            run.OpenFromSideMenu(0, "HomeScene");
            ChatService.Send("u_4_fifa", "panini_fifa", "Anyone?");
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ChatListShowsTheGroupChannelsAndAChatLoadsItsOwnMessagesSendsAndStaysListedOnceRead()
        {
            using var run = AtForum();
            run.Phone.Execute("click " + Panel + "tabs4");
            const string rows = Panel + "tabViews4/ChatListViewController/tableView/Content";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump(rows).Contains("ZoneDefense")), "no chats");
            string list = run.Phone.Dump(rows);
            Assert.Contains("cellPrefab(Clone)/userName \"CourtVision\"\n", list);
            Assert.Contains("cellPrefab(Clone)/lastMsg \"Or the Jalen Cross you wanted\"", list);
            Assert.Contains("cellPrefab(Clone)/unreadBadge/unreadMsgCount \"2\"", list);
            // CourtVision's chat is listed above ZoneDefense's.
            Assert.True(list.IndexOf("CourtVision") < list.IndexOf("ZoneDefense"));

            run.Phone.Execute("call ChatListCell.OnTapAction");
            const string chat = Panel + "Chat(Clone)/";
            string history = run.Phone.Dump(chat + "content");
            Assert.Contains("content/CourtVision/descriptionText \"Got a spare Marcus Reed?\"", history);
            Assert.Contains("content/RookieRunner/descriptionText \"Maybe, what do you offer?\"", history);
            // The signed-in player's own past message is not sent for translation.
            Assert.DoesNotContain(run.Server.Requests, r => r.Query.StartsWith("q=Maybe"));
            ChatService.Send("u_6_fifa", "sendbird_group_channel_1002", "Want to swap Rams?");
            run.Phone.Frames(2);
            // A message to channel 1002 must not show up in the open chat, which belongs to
            // channel 1001.
            Assert.DoesNotContain("ZoneDefense", run.Phone.Dump(chat + "content"));

            run.Phone.Execute("type " + chat + "msg Deal, sending the trade now");
            run.Phone.Execute("call OneToOneChat.SendMsgBtnAction");
            Assert.Contains("content/RookieRunner/descriptionText \"Deal, sending the trade now\"", run.Phone.Dump(chat + "content"));
            Assert.Equal(KeyValuePair("u_1_fifa", "Deal, sending the trade now"), ChatService.Messages("sendbird_group_channel_1001").Last());
            // After the player sends, their unread count is 0, while CourtVision (u_2_fifa) counts
            // the new message as unread.
            Assert.Equal(0, Unread("u_1_fifa"));
            Assert.Equal(1, Unread("u_2_fifa"));
            run.Phone.Execute("call TopPanel.LeftButtonAction");
            // A message to the closed chat finds no screen listening for it.
            ChatService.Send("u_2_fifa", "sendbird_group_channel_1001", "Still there?");
            // Switching to another tab and back rebuilds the chat list after the closed chat got a
            // message.
            run.Phone.Execute("click " + Panel + "tabs0");
            run.Phone.Execute("click " + Panel + "tabs4");
            run.Phone.Wait(3f);
            Assert.Contains("userName \"CourtVision\"", run.Phone.Dump(rows));
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>The user's unread count in the chat with CourtVision, as the chat service keeps it.</summary>
        static int Unread(string userId)
        {
            // -1 marks that the query's callback never ran. ActAs runs the channel query as the
            // given user, and the value is read only after ActAs returns.
            int unread = -1;
            ChatService.ActAs(userId, () => GroupChannel.CreateMyGroupChannelListQuery().Next((channels, e) =>
                unread = channels.First(c => c.Url == "sendbird_group_channel_1001").UnreadMessageCount));
            return unread;
        }

        /// <summary>
        /// Builds the sender-id/text pair used to compare against entries from
        /// ChatService.Messages.
        /// </summary>
        static System.Collections.Generic.KeyValuePair<string, string> KeyValuePair(string key, string value) => new(key, value);
    }
}
