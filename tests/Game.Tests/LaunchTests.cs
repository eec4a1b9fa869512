/*
 * Runs the game from launch with recorded server replies and checks where a player ends up. Each
 * test builds a GameRun from the sample data, sometimes with single reply files swapped through
 * SampleDataWith, and disposes it when the test ends. The tests then check three things: text in
 * the phone's scene dump, requests logged by run.Server (through Requested or the raw list), and
 * the phone's exception list. A run without a saved token stops at LoginScene. A run made by
 * SignedIn reaches HomeScene and sends its token as a bearer header.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void NewPlayerGoesFromTheSplashThroughLaunchToTheLoginScene()
        {
            // No token is saved here, so the launch has to stop at the login scene without asking
            // for the user's details.
            using var run = new GameRun(GameRun.SampleData);
            run.FinishTransition("LoginScene");

            Assert.Contains("LaunchScreen", run.Phone.Dump());
            Assert.True(run.Requested("GET", "/teams/mobile/teams"));
            Assert.True(run.Requested("GET", "/banners"));
            // The user details endpoint is only requested when a token exists, so its absence
            // shows that the token check ran.
            Assert.False(run.Requested("GET", "/users/v2/user"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PlayerWithASavedTokenGoesToTheHomeSceneWithTheirDetails()
        {
            using var run = GameRun.SignedIn();
            run.FinishTransition("HomeScene");

            Assert.Contains("/playerNameText \"ROOKIERUNNER\"", run.Phone.Dump());
            // Only the first details request is inspected; its Authorization header must carry the
            // saved token value after the "Bearer " prefix.
            var details = run.Server.Requests.First(r => r.Method == "GET" && r.Path == "/users/v2/user");
            Assert.Equal("Bearer tk-123", details.Headers["Authorization"]);
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void ATeamsRequestThatFailsKeepsTheTeamsTheLastLaunchSaved()
        {
            // The last launch saved the teams; this one gets no answer to the teams request.
            string teams = System.IO.File.ReadAllText(System.IO.Path.Combine(GameRun.SampleData, "GET/teams/mobile/teams.json"));
            // The teams reply becomes a 503 with a plain-text body. The setup delegate writes the
            // token and an encrypted teams file, as the previous launch would have. The file holds
            // only the data part of the sample reply, round-tripped through JsonUtility.
            using var run = new GameRun(GameRun.SampleDataWith(("GET/teams/mobile/teams.json", "Service unavailable"), ("GET/teams/mobile/teams.status", "503")), () =>
            {
                GameRun.SaveToken();
                FileEncryptor.Write(AppConfig.Instance.TeamsInfoPath, JsonUtility.ToJson(JsonUtility.FromJson<API.TeamsZipResponseModel>(teams).data));
            });
            run.FinishTransition("HomeScene");
            Assert.True(run.Requested("GET", "/teams/mobile/teams"));
            // Row 1 of the side menu opens the profile; the two-second wait lets its panel fill
            // before the edit action is called.
            run.OpenFromSideMenu(1, "ProfileScene");
            run.Phone.Wait(2f);

            run.Phone.Execute("call ProfileView.OnTeamEditAction");
            var cells = Object.FindObjectOfType<TeamEditPanelView>().content.GetComponentsInChildren<TeamCell>();
            // These names in this order can only come from the saved file, because the teams
            // request at this launch failed.
            Assert.Equal(new[] { "Harbor City Gulls", "Mesa Coyotes", "Lakeside Herons", "Summit Rams" }, cells.Select(c => c.teamNameText.text));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void LoginRefusesABadAddressAtOnceAndShowsTheServersRefusal()
        {
            // The login reply is replaced by a 401 whose message the alert must show word for
            // word.
            using var run = new GameRun(GameRun.SampleDataWith(
                ("POST/auth/login.json", "{\"status\":401,\"message\":\"Wrong e-mail or password\",\"timestamp\":1717000000}"),
                ("POST/auth/login.status", "401")));
            run.FinishTransition("LoginScene");
            run.Phone.Execute("call LaunchScreen.ExistingUserButtonAction");
            const string form = "LaunchScreen/LoginScreen(Clone)/";
            // An address without "@" has to fail the local check: the warning appears and no login
            // request is sent.
            run.Phone.Execute("type " + form + "emailInputField rookie-at-example");
            run.Phone.Execute("type " + form + "passwordInputField secret123");
            run.Phone.Execute("call LoginScreen.LoginButtonAction");
            Assert.Contains("/warningText \"" + LocalizationManager.Instance.GetText("ValidEmail") + "\"", run.Phone.Dump(form));
            Assert.False(run.Requested("POST", "/auth/login"));

            run.Phone.Execute("type " + form + "emailInputField rookie@example.com");
            run.Phone.Execute("call LoginScreen.LoginButtonAction");
            // WaitUntil gives up after 5 s and returns false, which fails the assert instead of
            // hanging.
            Assert.True(run.Phone.WaitUntil(() => UIManager.Instance.alertViewController.CurrentAlertView != null, 5f));
            Assert.Equal("Wrong e-mail or password", UIManager.Instance.alertViewController.CurrentAlertView.descriptionText.text);
            // A refused login must leave no token file and keep the player on LoginScene.
            Assert.False(System.IO.File.Exists(AppConfig.Instance.TokenPath));
            Assert.Equal("LoginScene", run.ActiveScene);
        }
    }
}
