/*
 * Drives the game's account flows end to end through a GameRun, which pairs a simulated phone that
 * takes "type" and "call" commands with a server that records each request and answers from a
 * folder of sample replies. Most tests start at the Login scene through AtLogin or at the settings
 * through AtSettings, act on scene objects by their hierarchy paths, and then check the phone's
 * dump, the alert text, the recorded request bodies and the saved token. Body and SavedToken only
 * read back what already happened, so the request or login must come first. Most tests end by
 * requiring that the phone raised no exceptions.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using API;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The account jobs from the Login scene and the settings: sign up, log in, social sign-in, the
    /// favourite team, the password, logging out and the token refresh.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Hierarchy path prefixes of the two launch screens; field names are appended to them in
        /// "type" commands and dump checks.
        /// </summary>
        const string SignUp = "LaunchScreen/SignUpScreen(Clone)/";
        const string Login = "LaunchScreen/LoginScreen(Clone)/";

        /// <summary>A new player on the Login scene, with some of the sample player's details changed (name, value).</summary>
        static GameRun AtLogin(params (string field, string value)[] userFields)
        {
            // Without overrides the untouched sample folder is used, so the user file is only read
            // and rewritten when fields are given.
            string data = GameRun.SampleData;
            if (userFields.Length > 0)
            {
                // The sample reply to GET /users/v2/user is parsed so that fields of its "data"
                // object can be overwritten; each value is set as a JSON string, so ("fav_team",
                // "") gives an empty string, not a missing field.
                var user = JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(GameRun.SampleData, "GET/users/v2/user.json")));
                foreach (var (field, value) in userFields) user["data"][field] = value;
                // The edited user JSON is passed back under the same relative path, and GameRun is
                // built on the data this call returns.
                data = GameRun.SampleDataWith(("GET/users/v2/user.json", user.ToJsonString()));
            }
            var run = new GameRun(data);
            // Each test starts only once the Login scene has finished loading.
            run.FinishTransition("LoginScene");
            return run;
        }

        /// <summary>
        /// Null while no alert is open, which is what the WaitUntil(() =&gt; Alert() != null) loops
        /// poll for.
        /// </summary>
        static string Alert() => UIManager.Instance.alertViewController.CurrentAlertView?.descriptionText.text;

        /// <summary>The launch panel's sign-up button: a guest login, then the sign-up screen.</summary>
        static void OpenSignUp(GameRun run)
        {
            run.Phone.Execute("call LaunchScreen.SignUpButtonAction");
            // The sign-up screen only appears after the guest login answers, so this waits up to 5
            // seconds, then one more frame before any field is typed.
            Assert.True(run.Phone.WaitUntil(() => UnityEngine.Object.FindObjectOfType<SignUpScreen>() != null, 5f));
            run.Phone.Frames(1);
        }

        /// <summary>
        /// Fills the login form with the sample account's credentials; the caller waits for
        /// whatever the login leads to.
        /// </summary>
        static void LogIn(GameRun run)
        {
            run.Phone.Execute("call LaunchScreen.ExistingUserButtonAction");
            run.Phone.Execute("type " + Login + "emailInputField rookie@example.com");
            run.Phone.Execute("type " + Login + "passwordInputField secret123");
            run.Phone.Execute("call LoginScreen.LoginButtonAction");
        }

        /// <summary>
        /// Takes the last matching request, so a repeated call checks the newest body. Plus signs
        /// turn into spaces before unescaping, as in form encoding: "a+b%40c" becomes "a b@c",
        /// while an encoded "%2B" still ends as "+".
        /// </summary>
        static string Body(GameRun run, string method, string path) =>
            Uri.UnescapeDataString(run.Server.Requests.Last(r => r.Method == method && r.Path == path).Body.Replace('+', ' '));

        /// <summary>
        /// The token file is stored encrypted, so it is read through FileEncryptor before being
        /// parsed as a TokenModel.
        /// </summary>
        static TokenModel SavedToken() => JsonUtility.FromJson<TokenModel>(FileEncryptor.Read(AppConfig.Instance.TokenPath));

        [Fact]
        public void SignUpByEmailChecksTheFieldsRegistersTheGuestAndLeadsToTheLogin()
        {
            using var run = AtLogin();
            OpenSignUp(run);
            // The guest login done by OpenSignUp must already have stored a guest id, and the
            // register body is later required to carry the same id.
            string guestId = SavedToken().guestId;
            Assert.False(string.IsNullOrEmpty(guestId));

            run.Phone.Execute("type " + SignUp + "firstNameInputField Riley");
            run.Phone.Execute("type " + SignUp + "lastNameInputField Rook");
            run.Phone.Execute("type " + SignUp + "passwordInputField secret123");
            run.Phone.Execute("type " + SignUp + "confirmPasswordInputField secret123");
            // The e-mail field is still empty here, so validation must show the warning and send
            // nothing.
            run.Phone.Execute("call SignUpScreen.SignUpButtonAction");
            Assert.Contains("/warningText \"" + LocalizationManager.Instance.GetText("ValidEmail") + "\"", run.Phone.Dump(SignUp));
            Assert.False(run.Requested("POST", "/auth/register"));

            run.Phone.Execute("type " + SignUp + "emailInputField new.rookie@example.com");
            run.Phone.Execute("call SignUpScreen.SignUpButtonAction");
            // Registration ends on the login screen, whose path then shows up in the dump.
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains(Login), 5f));
            string body = Body(run, "POST", "/auth/register");
            Assert.Contains("\"email\":\"new.rookie@example.com\"", body);
            Assert.Contains("\"guestId\":\"" + guestId + "\"", body);
            Assert.Equal("Your account was created. Please sign in.", Alert());

            // Closes the success alert before the new account logs in.
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.Phone.Execute("type " + Login + "emailInputField new.rookie@example.com");
            run.Phone.Execute("type " + Login + "passwordInputField secret123");
            run.Phone.Execute("call LoginScreen.LoginButtonAction");
            run.FinishTransition("HomeScene");
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ForgotPasswordShowsTheServersRefusalThenTheLoginSavesTheTokenAndOpensHome()
        {
            // The forgot-password reply is replaced with an error body, and the ".status" entry
            // makes the server answer with HTTP 400.
            using var run = new GameRun(GameRun.SampleDataWith(
                ("GET/auth/forgot-pwd.json", "{\"status\":400,\"message\":\"No account uses this e-mail\",\"timestamp\":1717000000}"),
                ("GET/auth/forgot-pwd.status", "400")));
            run.FinishTransition("LoginScene");
            run.Phone.Execute("call LaunchScreen.ExistingUserButtonAction");
            run.Phone.Execute("type " + Login + "emailInputField rookie@example.com");
            run.Phone.Execute("call LoginScreen.ForgotPasswordButtonAction");
            Assert.True(run.Phone.WaitUntil(() => Alert() != null, 5f));
            // The alert shows the server's message text unchanged.
            Assert.Equal("No account uses this e-mail", Alert());
            // The e-mail goes in the query as q, URL-encoded, so "@" is sent as "%40".
            Assert.Equal("q=rookie%40example.com", run.Server.Requests.Single(r => r.Path == "/auth/forgot-pwd").Query);
            run.Phone.Execute("call AlertView.RightButtonAction");

            run.Phone.Execute("type " + Login + "passwordInputField secret123");
            run.Phone.Execute("call LoginScreen.LoginButtonAction");
            run.FinishTransition("HomeScene");
            Assert.Contains("\"loginType\":\"byEmail\"", Body(run, "POST", "/auth/login"));
            var token = SavedToken();
            // The token value comes from the sample login reply and must be the one written to the
            // token file.
            Assert.Equal("tok_u1_8f2c4a", token.token);
            Assert.Equal(ELoginType.Email, token.eLoginType);
            Assert.Contains("/playerNameText \"ROOKIERUNNER\"", run.Phone.Dump());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void FacebookSignInOfAGuestAsksANicknameAndAvatarThenOpensHome()
        {
            // These variables supply the social identity that OnFBLogin uses here; the finally
            // block clears them so later tests see no identity.
            Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER_ID", "fb-1001");
            Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER_NAME", "Riley Rook");
            try
            {
                // Turns the sample user into a guest with a nickname and no picture; the test then
                // expects the nickname panel rather than Home.
                using var run = AtLogin(("source", "Guest"), ("nick_name", "Guest4821"), ("profile_picture", ""));
                OpenSignUp(run);
                run.Phone.Execute("call SignUpScreen.OnFBLogin");
                Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains(SignUp + "go_NickNamePanel"), 5f));
                Assert.Contains("\"socialNetworkId\":\"fb-1001\"", Body(run, "POST", "/auth/login"));
                Assert.Equal(ELoginType.Social, SavedToken().eLoginType);

                // Save checks the nickname first and the avatar second, so each call shows one
                // warning in the same text object.
                run.Phone.Execute("call SignUpScreen.SaveButtonAction");
                Assert.Contains("/nickNameWarningText \"" + LocalizationManager.Instance.GetText("NicknameShouldNotBeEmpty") + "\"", run.Phone.Dump(SignUp));
                run.Phone.Execute("type " + SignUp + "nickNameInputField RileyR");
                run.Phone.Execute("call SignUpScreen.SaveButtonAction");
                Assert.Contains("/nickNameWarningText \"" + LocalizationManager.Instance.GetText("ChooseAvatarImage") + "\"", run.Phone.Dump(SignUp));

                run.Phone.Execute("call SignUpScreen.ProfileImageButtonAction");
                Assert.True(run.Phone.WaitUntil(() => UnityEngine.Object.FindObjectOfType<ProfilePicView>() != null, 5f));
                var avatar = UnityEngine.Object.FindObjectOfType<ProfilePicView>();
                // The avatar's toggle is switched on directly before its tap handler runs, and the
                // picker's save then hands the choice back to the sign-up screen.
                avatar.toggle.isOn = true;
                avatar.OnTapAction();
                run.Phone.Execute("call ProfilePicSelectionController.OnSaveButtonAction");
                run.Phone.Execute("call SignUpScreen.SaveButtonAction");
                run.FinishTransition("HomeScene");
                string update = Body(run, "PUT", "/users/v2/user");
                Assert.Contains("\"nick_name\":\"RileyR\"", update);
                // The profile update must carry the imageUrl of the avatar that was picked.
                Assert.Contains("\"profile_picture\":\"" + avatar.dataModel.imageUrl + "\"", update);
                Assert.Empty(run.Phone.Exceptions);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER_ID", null);
                Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER_NAME", null);
            }
        }

        [Fact]
        public void SocialSignInWithNoIdentityIsCancelledAndTwitterIsComingSoon()
        {
            using var run = AtLogin();
            OpenSignUp(run);
            // No identity variables are set, so the social sign-in is cancelled: the only
            // /auth/login request is the guest login from OpenSignUp.
            run.Phone.Execute("call SignUpScreen.OnGPlusLogin");
            run.Phone.Wait(1f);
            Assert.Single(run.Server.Requests, r => r.Path == "/auth/login");
            // The cancelled sign-in must stop the loader and leave the sign-up panel in place.
            Assert.False(GameManager.getInstance().IsLoaderIsRunning());
            Assert.Contains(SignUp + "go_SignUpPanel", run.Phone.Dump());

            run.Phone.Execute("call SignUpScreen.OnTwitterLogin");
            // The OnTwitterLogin action only shows the localized "Comingsoon!" alert and stays on
            // the Login scene.
            Assert.Equal(LocalizationManager.Instance.GetText("Comingsoon!"), Alert());
            Assert.Equal("LoginScene", run.ActiveScene);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PlayerWithNoFavouriteTeamPicksOneFromTheSearchedListAndGoesHome()
        {
            // Empty fav_team and team_id make the login open the team selection panel instead of
            // going Home.
            using var run = AtLogin(("fav_team", ""), ("team_id", ""));
            LogIn(run);
            const string rows = "LaunchScreen/SelectionPanel(Clone)/tableView/tableView/Content/cellPrefab(Clone)/teamNameText ";
            Assert.True(run.Phone.WaitUntil(() => run.Phone.Dump().Contains(rows + "\"SUMMIT RAMS\""), 5f));
            // The sample list has four teams, counted as the dump lines that carry the row path.
            Assert.Equal(4, run.Phone.Dump().Split('\n').Count(l => l.Contains(rows)));

            // "co" matches only one of the four names, so the filtered list holds that one row.
            run.Phone.Execute("type LaunchScreen/sceneHandler/topPanel/searchInputField co");
            run.Phone.Execute("call TopPanel.OnTextValueChange");
            var shown = run.Phone.Dump().Split('\n').Where(l => l.Contains(rows)).Select(l => l.Trim()).ToArray();
            Assert.Equal(new[] { rows + "\"MESA COYOTES\"" }, shown);

            // The tap hits the single row left by the search, and the right button then saves that
            // team.
            run.Phone.Execute("call SelectedItem.OnTapItem");
            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.FinishTransition("HomeScene");
            string update = Body(run, "PUT", "/users/v2/user");
            Assert.Contains("\"fav_team\":\"Mesa Coyotes\"", update);
            // The team is sent by name and by its id, both as strings.
            Assert.Contains("\"team_id\":\"2\"", update);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void AFailedFavouriteTeamSaveCanBeSentAgainAndThenGoesHome()
        {
            using var run = AtLogin(("fav_team", ""), ("team_id", ""));
            // Moving the PUT reply file away makes the server answer "not found" until it is moved
            // back.
            string reply = System.IO.Path.Combine(run.Server.DataFolder, "PUT/users/v2/user.json");
            System.IO.File.Move(reply, reply + ".away");
            LogIn(run);
            Assert.True(run.Phone.WaitUntil(() => UnityEngine.Object.FindObjectOfType<SelectionPanel>() != null, 5f));
            run.Phone.Wait(1f);
            run.Phone.Execute("call SelectedItem.OnTapItem");
            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.Phone.Wait(1f);
            // The failed save shows the server's text and keeps the player on the Login scene with
            // the chosen team.
            Assert.Equal("not found", Alert());
            run.Phone.Execute("call AlertView.RightButtonAction");
            Assert.Equal("LoginScene", run.ActiveScene);

            System.IO.File.Move(reply + ".away", reply);
            // Sending again through the right button reuses the earlier choice without tapping a
            // row again.
            run.Phone.Execute("call TopPanel.RightButtonAction");
            run.FinishTransition("HomeScene");
            // Both attempts, the failed one and the retry, must have sent a PUT carrying fav_team.
            Assert.Equal(2, run.Server.Requests.Count(r => r.Method == "PUT" && r.Path == "/users/v2/user" && r.Body.Contains("fav_team")));
            Assert.Empty(run.Phone.Exceptions);
        }

        /// <summary>A signed-in player on the settings screen.</summary>
        static GameRun AtSettings()
        {
            // Item 13 of the side menu opens the settings scene.
            return GameRun.AtHome().OpenFromSideMenu(13, "SettingsScene");
        }

        [Fact]
        public void ChangePasswordChecksTheConfirmationThenSendsBothPasswords()
        {
            using var run = AtSettings();
            // Row 3 of the settings table opens the change-password panel.
            run.Phone.Execute("call SettingsTableView.OnTapAction 3");
            const string form = "Canvas/topPanel/ChangePasswordPanel(Clone)/";
            run.Phone.Execute("type " + form + "oldPassword secret123");
            run.Phone.Execute("type " + form + "newPassword newSecret9");
            run.Phone.Execute("type " + form + "confirmNewPassword newSecret8");
            run.Phone.Execute("call ChangePasswordView.OnSaveAction");
            // The mismatch is caught on the phone, so no request is sent.
            Assert.Contains("/go_errorMessage \"" + LocalizationManager.Instance.GetText("PasswordNotMatch") + "\"", run.Phone.Dump(form));
            Assert.False(run.Requested("POST", "/auth/updatePassword"));

            run.Phone.Execute("type " + form + "confirmNewPassword newSecret9");
            run.Phone.Execute("call ChangePasswordView.OnSaveAction");
            Assert.True(run.Phone.WaitUntil(() => Alert() != null, 5f));
            Assert.Equal("Your password was changed.", Alert());
            // The body must hold exactly the old and the new password, and nothing of the
            // confirmation field.
            Assert.Equal("{\"oldPassword\":\"secret123\",\"newPassword\":\"newSecret9\"}", Body(run, "POST", "/auth/updatePassword"));
            // A successful change closes the panel.
            Assert.Null(UnityEngine.Object.FindObjectOfType<ChangePasswordView>());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void LogoutClearsTheTokenAndShowsTheLoginScene()
        {
            using var run = AtSettings();
            // Row 6 asks to log out, and the alert's right button confirms it.
            run.Phone.Execute("call SettingsTableView.OnTapAction 6");
            run.Phone.Execute("call AlertView.RightButtonAction");
            run.FinishTransition("LoginScene");
            // Logging out deletes the token file and clears the cached user details.
            Assert.False(System.IO.File.Exists(AppConfig.Instance.TokenPath));
            Assert.Null(GameManager.getInstance().dataHandler.GetLatestUserDetails());
            Assert.Contains("LaunchScreen/go_LaunchScreenPanel", run.Phone.Dump());
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void RefreshedTokenIsSavedAndSentWithTheNextRequest()
        {
            using var run = GameRun.AtHome();
            var api = GameManager.getInstance().apiHandler;
            // AtHome starts from a saved token whose value is "tk-123".
            Assert.Equal("tk-123", api.GetAuthToken());
            run.Phone.Execute("call APIHandler.GetToken");
            // GetToken runs asynchronously, so this waits until the stored token changes.
            Assert.True(run.Phone.WaitUntil(() => api.GetAuthToken() != "tk-123", 5f));
            Assert.Equal("tok_u1_c7e3b1", api.GetAuthToken());

            // Answer blocks until the callback reports, so the user request has been sent before
            // its header is read.
            run.Answer<UserDetailsResponseModel>(done => api.GetUserDetails(true, (ok, user) => done(user)));
            // The next request must send the refreshed token as a Bearer header.
            Assert.Equal("Bearer tok_u1_c7e3b1", run.Server.Requests.Last(r => r.Path == "/users/v2/user").Headers["Authorization"]);
        }
    }
}
