/*
 * Drives the My status (Profile) and Settings scenes end to end through GameRun, which starts the
 * game signed in and exposes a Phone and a Server. The Phone waits, clicks, types, calls methods
 * on live objects by type or path, and dumps the UI hierarchy as text. The Server records each
 * request the game sends. Each test opens its scene from Home's side menu through Open, acts by
 * calling view actions or tapping controls by hierarchy path, then checks the dumped texts, the
 * requests sent and that no exception was logged. The Settings tests share the Settings prefix and
 * the Switch and LocalizedLabel helpers.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player's own pages: My status (the Profile scene) and the Settings scene, driven from the start.</summary>
    public class ProfileTests
    {
        /// <summary>
        /// Root for Dump, which lists each node below it as a path, followed by its text in quotes
        /// where it has one.
        /// </summary>
        const string Profile = "Canvas/mainCanvas/ProfilePanel(Clone)";

        /// <summary>A signed-in player who opened a side menu row (1 My status, 13 Settings) from Home.</summary>
        static GameRun Open(int row, string scene, string data = null)
        {
            // Passes data on to AtHome unchanged; every caller in this class leaves it null, so
            // the default server replies are used.
            var run = GameRun.AtHome(data).OpenFromSideMenu(row, scene);
            // Two seconds let the scene's own requests return and fill its views before any test
            // reads them.
            run.Phone.Wait(2f);
            return run;
        }

        [Fact]
        public void MyStatusShowsTheStatsLevelBarTeamCollectionsAndTheClaimableAchievement()
        {
            using var run = Open(1, "ProfileScene");
            string dump = run.Phone.Dump(Profile);
            Assert.Contains("/playerNameText \"ROOKIERUNNER\"", dump);
            Assert.Contains("/coinsCountText \"1550\"", dump);
            Assert.Contains("/xpCountText \"2150\"", dump);
            Assert.Contains("/levelNumber \"7\"", dump);
            Assert.Contains("/teamNameText \"HARBOR CITY GULLS\"", dump);
            Assert.Contains("/collectionCellName \"BASE SET\"", dump);
            Assert.Contains("/collectionPercentage \"14%\"", dump);
            Assert.Contains("/achievementCellTrans/AchievementCell(Clone)/title \"TRADER\"", dump);
            // The fill amount is the share of XP reached: 2150 of 2800 gives about 0.768, compared
            // to three decimals.
            var bar = Object.FindObjectOfType<ProfileView>().levelProgressBar;
            Assert.Equal(2150f / 2800f, bar.fillAmount, 3);
            // The expected colour is parsed from the same hex string, so the comparison uses
            // Unity's Color values exactly rather than rounded bytes.
            Assert.True(ColorUtility.TryParseHtmlString("#673AB7", out Color level7));
            Assert.Equal(level7, bar.color);

            // Cells follow the list's order, so the claim tests below can pick Trader at index 0
            // and Pack Opener at index 1.
            var cells = SeeAllAchievements(run);
            Assert.Equal(new[] { "TRADER", "PACK OPENER", "DAILY VISITOR", "SOCIAL STAR" }, cells.Select(c => c.title.text));
            // Trader's tiers (active, ticked): finished, under way, not begun.
            Assert.Equal(new[] { "True True", "True False", "False False" },
                cells[0].content.GetComponentsInChildren<BadgeCellView>().Select(b => b.activeObject.activeSelf + " " + b.tickObject.activeSelf));
            // Searching the whole cell, not only its content, still finds just three badges, so no
            // tier is drawn outside the content.
            Assert.Equal(3, cells[0].GetComponentsInChildren<BadgeCellView>().Length);
            // Phone.Exceptions collects errors logged during the run; an empty list shows nothing
            // failed behind the visible checks.
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>The achievements list opened from My status, one cell an achievement.</summary>
        static AchievementCell[] SeeAllAchievements(GameRun run)
        {
            // A "call Type.Method" command invokes the method on the live object of that type, as
            // the see-all tap would.
            run.Phone.Execute("call ProfileView.OnSeeAllTapAction");
            // One second lets the achievements load before their cells are read.
            run.Phone.Wait(1f);
            // GetComponentsInChildren returns the cells in hierarchy order, so the indexes match
            // the list on screen.
            return Object.FindObjectOfType<AchievementsViewController>().content.GetComponentsInChildren<AchievementCell>();
        }

        [Fact]
        public void ClaimingFinishedTiersSendsEachClaimAndAddsItsCoinsAndXp()
        {
            using var run = Open(1, "ProfileScene");
            var cells = SeeAllAchievements(run);
            cells[0].OnClaimAction();   // Trader: 5 trades done, 150 coins
            run.Phone.Wait(1f);
            cells[1].OnClaimAction();   // Pack Opener: 25 packs done, 250 XP
            run.Phone.Wait(1f);

            // Claims are kept in the order sent, so the Trader claim must come before the Pack
            // Opener one; each body carries the tier's count and its activity key.
            var claims = run.Server.Requests.Where(r => r.Path == "/users/v2/user/achievements/claim").Select(r => r.Body).ToArray();
            Assert.Equal(new[] { "{\"attributes\":{\"count\":5,\"activity_key\":\"Trades\"}}", "{\"attributes\":{\"count\":25,\"activity_key\":\"open_packs\"}}" }, claims);
            string dump = run.Phone.Dump(Profile);
            // 1550 coins plus Trader's 150 gives 1700, and 2150 XP plus Pack Opener's 250 gives
            // 2400, shown without reopening My status.
            Assert.Contains("/coinsCountText \"1700\"", dump);
            Assert.Contains("/xpCountText \"2400\"", dump);
            // Once claimed, Trader's button is disabled, so the same tier can't be claimed twice.
            Assert.False(cells[0].claimButton.interactable);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AnUnfinishedTierCannotBeClaimed()
        {
            using var run = Open(1, "ProfileScene");
            // Index 2 is Daily Visitor, whose tier is not yet finished.
            var dailyVisitor = SeeAllAchievements(run)[2];
            Assert.False(dailyVisitor.claimButton.interactable);
            // The action is called directly, as a disabled button would not pass a tap; it must
            // still send no claim.
            dailyVisitor.OnClaimAction();
            run.Phone.Wait(1f);
            Assert.False(run.Requested("POST", "/users/v2/user/achievements/claim"));
            // Coins stay at the 1550 the player started with.
            Assert.Contains("/coinsCountText \"1550\"", run.Phone.Dump(Profile));
        }

        /// <summary>The user details the game sent (PUT /users/v2/user, a form), decoded.</summary>
        static string[] UserUpdates(GameRun run) =>
            run.Server.Requests.Where(r => r.Method == "PUT" && r.Path == "/users/v2/user").Select(r => System.Net.WebUtility.UrlDecode(r.Body)).ToArray();

        [Fact]
        public void TheTeamPickerListsTheTeamsFileAndSavesTheChosenTeam()
        {
            using var run = Open(1, "ProfileScene");
            // Opening the picker builds one cell per team from the teams file, in the file's
            // order.
            run.Phone.Execute("call ProfileView.OnTeamEditAction");
            var picker = Object.FindObjectOfType<TeamEditPanelView>();
            var cells = picker.content.GetComponentsInChildren<TeamCell>();
            Assert.Equal(new[] { "Harbor City Gulls", "Mesa Coyotes", "Lakeside Herons", "Summit Rams" }, cells.Select(c => c.teamNameText.text));
            // prevTeamCell starts as the cell of the player's current team, the first here, and
            // only that cell shows a selectedTeam marker.
            Assert.Same(cells[0], picker.prevTeamCell);
            Assert.Single(run.Phone.Dump(Profile).Split('\n'), l => l.EndsWith("/selectedTeam"));

            // Tapping the second cell only marks it; nothing is sent until save is clicked.
            cells[1].TapAction();
            run.Phone.Click(Profile + "/TeamEditPanel(Clone)/saveButton");
            run.Phone.Wait(1f);
            // UserUpdates URL-decodes each form body; exactly one PUT carries the chosen team's
            // name and id as a JSON value.
            Assert.Single(UserUpdates(run), body => body.Contains("{\"fav_team\":\"Mesa Coyotes\",\"team_id\":\"2\"}"));
            // The old cell's marker is cleared, the picker closes (no sub-view left) and My status
            // shows the new team in capitals.
            Assert.False(cells[0].selectedTeam.activeSelf);
            Assert.Equal(0, UIManager.Instance.GetSubViewCount());
            Assert.Contains("/teamNameText \"MESA COYOTES\"", run.Phone.Dump(Profile));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheAvatarPickerListsTheAvatarsZipAndSavesTheChosenPictureWhileCancelChangesNothing()
        {
            using var run = Open(1, "ProfileScene");
            // Path of the picker's first avatar cell, used to tick its toggle and call its tap
            // handler.
            const string firstCell = "Canvas/topCanvas/ProfilePicView(Clone)/tableView/Content/cellPrefab(Clone)";
            var profilePic = Object.FindObjectOfType<ProfileView>().profilePic;
            // The picker is opened twice, first closed with cancel and then with save, so the
            // checks inside hold on both passes and only the save may send an update.
            foreach (string button in new[] { "OnCancelButtonAction", "OnSaveButtonAction" })
            {
                run.Phone.Execute("call ProfileView.OnEditAction");
                run.Phone.Wait(1f);
                // Each picture's file name is the part of its URL after the last slash.
                var pictures = Object.FindObjectOfType<ProfilePicSelectionController>().profilePics.Select(p => p.imageUrl.Substring(p.imageUrl.LastIndexOf('/') + 1));
                // Sorted, so the check holds whatever order the zip's entries come in: eight
                // avatars, 01 to 08.
                Assert.Equal(Enumerable.Range(1, 8).Select(i => "avatar_0" + i + ".png"), pictures.OrderBy(p => p));
                // On the second pass this still holds, which shows that cancel left the current
                // picture unchanged.
                Assert.Equal("avatar_07.png", profilePic.sprite.name);
                // Both the toggle click and the cell's tap handler are driven, as a real tap would
                // do both.
                run.Phone.Click(firstCell + "/toggle");
                run.Phone.Execute("call " + firstCell + "/ProfilePicView.OnTapAction");
                run.Phone.Execute("call ProfilePicSelectionController." + button);
                // Either button destroys the picker.
                Assert.Null(Object.FindObjectOfType<ProfilePicSelectionController>());
            }
            string chosen = profilePic.sprite.name;
            // Exactly one PUT, the save's, holds the chosen picture's URL under the server's
            // images/avatars/ path.
            Assert.Single(UserUpdates(run), body => body.Contains("\"profile_picture\":\"" + run.Server.BaseUrl + "images/avatars/" + chosen));
            // The first cell is not the current avatar, so saving it really changes the picture.
            Assert.NotEqual("avatar_07.png", chosen);
            // The zip is fetched once although the picker opened twice.
            Assert.Single(run.Server.Requests, r => r.Path == "/images/avatars.zip");
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>
        /// Ends in a slash, so child names are appended directly.
        /// </summary>
        const string Settings = "Canvas/mainCanvas/SettingsPanel(Clone)/";

        /// <summary>Turns a two-button switch on (button 1) or off (button 0): the group turns the other button off, the
        /// tapped one goes on, and the scene's wiring tells the settings.</summary>
        static void Switch(GameRun run, string toggles, bool on, string action)
        {
            // A path ending in 1 turns the switch on and one ending in 0 turns it off; the other
            // is its partner button.
            string tapped = Settings + toggles + (on ? "1" : "0"), other = Settings + toggles + (on ? "0" : "1");
            // A toggle's dump starts with its path and "on" when it is on; it is clicked off
            // first, as the toggle group would do.
            if (run.Phone.Dump(other).StartsWith(other + " on")) run.Phone.Execute("click " + other);
            run.Phone.Execute("click " + tapped);
            // The handler is called by the test itself with the tapped toggle's path as its
            // argument, standing for the scene's wiring.
            run.Phone.Execute("call SettingsTableView." + action + " " + tapped);
        }

        [Fact]
        public void SoundAndNotificationsSwitchOnAndOffAreKeptAndTheSoundManagersHonourSound()
        {
            using var run = Open(13, "SettingsScene");
            var sounds = GameManager.getInstance().soundManager;
            Assert.Contains("/sound_toggles0 off image right_onSprite", run.Phone.Dump(Settings + "sound_toggles0"));
            Switch(run, "sound_toggles", true, "OnSoundToggleAction");
            Switch(run, "notification_toggles", true, "OnNotificationToggleAction");
            // Row 5's tap plays the button tap clip on the common audio source only while sound is
            // on.
            run.Phone.Execute("call SettingsTableView.OnTapAction 5");
            Assert.Same(sounds.button_tap, sounds.commonAudioSource.clip);

            // Going to Home and back rebuilds the Settings scene, so the checks after it show the
            // choices were kept, not merely left on the old objects.
            foreach (int row in new[] { 0, 13 })
            {
                run.OpenFromSideMenu(row, row == 0 ? "HomeScene" : "SettingsScene");
            }
            Assert.True(NotificationManager.Instance.IsNotificationEnabled);
            Assert.Contains("/notification_toggles1 off image left_onSprite", run.Phone.Dump(Settings + "notification_toggles1"));
            Assert.Contains("/sound_toggles1 off image left_onSprite", run.Phone.Dump(Settings + "sound_toggles1"));

            Switch(run, "sound_toggles", false, "OnSoundToggleAction");
            Switch(run, "notification_toggles", false, "OnNotificationToggleAction");
            // The clip is cleared, so the next check can tell whether a new tap sound was set.
            sounds.commonAudioSource.clip = null;
            run.Phone.Execute("call SettingsTableView.OnTapAction 5");
            // With sound off, the tap leaves the clip null.
            Assert.Null(sounds.commonAudioSource.clip);
            Assert.False(NotificationManager.Instance.IsNotificationEnabled);
            Assert.Contains("/sound_toggles0 on image right_onSprite", run.Phone.Dump(Settings + "sound_toggles0"));
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>A label of the settings panel with its localizers, as the panel's prefab holds them.</summary>
        static GameObject LocalizedLabel(string key)
        {
            // The label is built inactive and activated only after both localizers have their
            // keys, so they apply the key when the object is enabled.
            var label = new GameObject("label");
            label.SetActive(false);
            label.transform.SetParent(Object.FindObjectOfType<SettingsTableView>().transform);
            label.AddComponent<Text>();
            label.AddComponent<SpriteRenderer>();
            label.AddComponent<TextLocalizer>().TargetKeys = new[] { key };
            label.AddComponent<SpriteLocalizer>().TargetKeys = new[] { key };
            label.SetActive(true);
            return label;
        }

        [Fact]
        public void ChoosingALanguageReloadsTheLocalizedTextsAndImagesAndTheTermsAndBack()
        {
            using var run = Open(13, "SettingsScene");
            var label = LocalizedLabel("Settings");
            // In English the text localizer gives "Settings" for this key.
            Assert.Equal("Settings", label.GetComponent<Text>().text);
            // German first, then English, so the test ends on the language it started with; each
            // tuple holds the code, the label's text, the terms title and the index of the terms
            // text that should show.
            foreach (var (code, settings, terms, tosText) in new[] { ("de", "Einstellungen", "Nutzungsbedingungen", 1), ("en", "Settings", "Terms of service", 0) })
            {
                // Row 10 opens the language chooser; choosing a code and pressing OK applies it
                // and closes the chooser.
                run.Phone.Execute("call SettingsTableView.OnTapAction 10");
                run.Phone.Execute("call LanguageSelection.LanguageSelectionButtonAction " + code);
                run.Phone.Execute("call LanguageSelection.OkButtonAction");
                Assert.Null(Object.FindObjectOfType<LanguageSelection>());
                Assert.Equal(settings, label.GetComponent<Text>().text);
                // The sprite localizer picks the sprite named by the key and the language code.
                Assert.Equal("Settings_" + code, label.GetComponent<SpriteRenderer>().sprite.name);

                // Row 9 opens the terms, whose title and single visible text follow the language;
                // the left button closes them before the next pass.
                run.Phone.Execute("call SettingsTableView.OnTapAction 9");
                Assert.Contains("/titleText \"" + terms + "\"", run.Phone.Dump("Canvas/topPanel"));
                Assert.Equal(new[] { "tosText" + tosText }, Object.FindObjectOfType<TOSView>().tosText.Where(t => t.activeSelf).Select(t => t.name));
                run.Phone.Execute("call TopPanel.LeftButtonAction");
            }
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheTermsShowThePrivacyPolicyAndTheFaqShowsItsListAndTheWebFaqAtTheirSettings()
        {
            using var run = Open(13, "SettingsScene");
            // UniWebView records its calls; clearing them leaves only this step's calls to
            // compare.
            UniWebView.Calls.Clear();
            run.Phone.Execute("call SettingsTableView.OnTapAction 9");
            // The terms load the privacy policy URL and show the web view, with the first tab on.
            Assert.Equal(new[] { "Load(" + AppConfig.Instance.privacyPolicyURL + ")", "Show(False, None)" }, UniWebView.Calls);
            Assert.True(Object.FindObjectOfType<TabViewController>().tabs[0].isOn);
            run.Phone.Execute("call TopPanel.LeftButtonAction");

            UniWebView.Calls.Clear();
            // Row 2 opens the FAQ, which loads the FAQ URL in the web view and also lists
            // questions natively.
            run.Phone.Execute("call SettingsTableView.OnTapAction 2");
            Assert.Equal(new[] { "Load(" + AppConfig.Instance.faqURL + ")", "Show(False, None)" }, UniWebView.Calls);
            // Two frames let the FAQ list build before it is dumped.
            run.Phone.Frames(2);
            string faq = run.Phone.Dump(Settings + "FAQPanel(Clone)/content");
            Assert.Contains("/questionText \"How do I get more packs?\"", faq);
            Assert.Contains("/answerText \"Every card you open goes straight to your Album, sorted by collection and team.\"", faq);
            // The FAQ URL starts with the run's server address, so the web FAQ comes from the
            // run's own data.
            Assert.StartsWith(run.Server.BaseUrl, AppConfig.Instance.faqURL);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ContactSupportSendsTheChosenTopicAndRefusesAnEmptyMessage()
        {
            using var run = Open(13, "SettingsScene");
            const string form = Settings + "ContactSupportPanel(Clone)/";
            // Row 1 opens contact support; "type" fills an input field found by path.
            run.Phone.Execute("call SettingsTableView.OnTapAction 1");
            run.Phone.Execute("type " + form + "emailIdInputfield rookie@example.com");
            run.Phone.Execute("type " + form + "contactNo_InputField 5550100");
            // Setting the dropdown's value by call updates the shown topic as a pick would.
            run.Phone.Execute("call " + form + "m_dropDown/Dropdown.set_value 3");
            Assert.Contains("/selectIssueText \"" + LocalizationManager.Instance.GetText("SettingsDropdownText3") + "\"", run.Phone.Dump(form));
            // The description is still empty, so submit shows the mandatory fields alert and sends
            // no ticket.
            run.Phone.Execute("call ContactSupportView.OnSubmitButtonAction");
            Assert.Equal(LocalizationManager.Instance.GetText("MandatoryFields"), UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            Assert.False(run.Requested("POST", "/support/ticket"));
            // The right button dismisses that alert before the form is completed.
            run.Phone.Execute("call AlertView.RightButtonAction");

            run.Phone.Execute("type " + form + "description_InputField The pack I bought did not open.");
            run.Phone.Execute("call ContactSupportView.OnSubmitButtonAction");
            run.Phone.Wait(1f);
            var ticket = run.Server.Requests.Single(r => r.Path == "/support/ticket").Body;
            Assert.Contains("\"topicId\":\"10\"", ticket);   // ContactusType.ReportAProblem
            Assert.Contains("\"email\":\"rookie@example.com\"", ticket);
            // The message ends the body, after a line break tag that follows the other details.
            Assert.EndsWith("<br/>The pack I bought did not open.\"}", ticket);
            Assert.Equal(LocalizationManager.Instance.GetText("MessageSuccess").ToUpper(), UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            // After the ticket is sent the form closes, leaving no sub-view, and the success alert
            // shows the localized message in capitals.
            Assert.Equal(0, UIManager.Instance.GetSubViewCount());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void TheTutorialsPageShowsItsTabsAndTheHelpPagesScoringSystemAndRewards()
        {
            using var run = Open(13, "SettingsScene");
            // Row 0 opens the tutorials page, with its first tab on.
            run.Phone.Execute("call SettingsTableView.OnTapAction 0");
            const string help = Settings + "TutorialScrollPanel(Clone)/mainScrollViewContent";
            string dump = run.Phone.Dump(help);
            Assert.Contains("/titleText \"" + LocalizationManager.Instance.GetText("Tutorials") + "\"", run.Phone.Dump("Canvas/topPanel"));
            Assert.True(Object.FindObjectOfType<TutorialPanelView>().tabs[0].isOn);
            // Headers are sorted before comparing, as FindObjectsOfType promises no order.
            var headers = Object.FindObjectsOfType<TipsHeaderCell>().Select(h => h.middletTitleText.text);
            Assert.Equal(new[] { "BLITZ SCORING SYSTEM", "CONTEST REWARDS", "SEASON REWARDS" }, headers.OrderBy(h => h));
            // Each help section is a node named by its title, with key and value texts in its
            // cells.
            Assert.Contains(help + "/PASSING/content/helpCellCacheObject(Clone)/keyText \"Every 25 yards\"", dump);
            Assert.Contains(help + "/WEEKLY CONTEST/content/helpCellCacheObject(Clone)/valueText \"5000\"", dump);
            Assert.Contains(help + "/SEASON/title \"SEASON\"", dump);
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
