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
            using var run = new GameRun(GameRun.SampleData);
            run.FinishTransition("LoginScene");

            Assert.Contains("LaunchScreen", run.Phone.Dump());
            Assert.True(run.Requested("GET", "/teams/mobile/teams"));
            Assert.True(run.Requested("GET", "/banners"));
            Assert.False(run.Requested("GET", "/users/v2/user"));
            Assert.Empty(run.Phone.Exceptions);
        }

        [Fact]
        public void PlayerWithASavedTokenGoesToTheHomeSceneWithTheirDetails()
        {
            using var run = GameRun.SignedIn();
            run.FinishTransition("HomeScene");

            Assert.Contains("/playerNameText \"ROOKIERUNNER\"", run.Phone.Dump());
            var details = run.Server.Requests.First(r => r.Method == "GET" && r.Path == "/users/v2/user");
            Assert.Equal("Bearer tk-123", details.Headers["Authorization"]);
            Assert.Empty(run.Phone.Exceptions);
        }
    }
}
