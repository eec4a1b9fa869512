using System;
using System.IO;
using System.Linq;
using GameServer;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A run of the game from scene 0 in a fresh data folder, as the start boots it, with
    /// the game server stand-in on its own port when a data folder is given.</summary>
    public sealed class GameRun : IDisposable
    {
        /// <summary>The game server stand-in's sample data.</summary>
        public static readonly string SampleData = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/GameServer/data"));

        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        public Phone Phone { get; }
        public StandInServer Server { get; }

        public GameRun(string serverData = null, Action beforeBoot = null)
        {
            if (serverData != null)
            {
                Server = new StandInServer(serverData);
                Server.Start();
            }
            Application.DataRoot = DataFolder;
            beforeBoot?.Invoke();
            Phone = Phone.Boot(DataFolder, Server?.BaseUrl);
        }

        public string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>Runs frames until the given scene is loaded and active.</summary>
        public void WaitForScene(string name, float seconds = 30f) =>
            Assert.True(Phone.WaitUntil(() => ActiveScene == name, seconds), "scene " + name + " never became active; active: " + ActiveScene);

        /// <summary>Plays the transition scene's animation events, as its clip would (the stand-in has
        /// no clips): the loop start lets the next scene in, the end closes the transition.</summary>
        public void FinishTransition(string target)
        {
            Assert.True(Phone.WaitUntil(() => UnityEngine.Object.FindObjectOfType<TransitionAnimation>() != null), "no transition to " + target);
            Phone.Wait(1f);
            Phone.Execute("call TransitionAnimation.OnStartLoopAnimation");
            Assert.True(Phone.WaitUntil(() => SceneManager.GetSceneByName(target).isLoaded), target + " never loaded");
            Phone.Frames(3);
            Phone.Execute("call TransitionAnimation.OnAnimationCompletion");
            WaitForScene(target);
        }

        /// <summary>Saves a player's token, as a run's beforeBoot does (a guest's when not signed up).</summary>
        public static void SaveToken(bool signedUp = true) =>
            FileEncryptor.Write(AppConfig.Instance.TokenPath, JsonUtility.ToJson(new API.TokenModel { token = "tk-123", isLoggedIn = true, isSignedUp = signedUp }));

        /// <summary>A game run of a player with a saved token (a guest when not signed up), on the server stand-in's
        /// sample data (or the given data).</summary>
        public static GameRun SignedIn(string serverData = null, bool signedUp = true) => new GameRun(serverData ?? SampleData, () => SaveToken(signedUp));

        /// <summary>A player with a saved token, on Home.</summary>
        public static GameRun AtHome(string serverData = null, bool signedUp = true)
        {
            var run = SignedIn(serverData, signedUp);
            run.FinishTransition("HomeScene");
            return run;
        }

        /// <summary>The side menu, held hidden by the real scene, starts out shown as a placeholder: the top bar's
        /// menu button is tapped until it hides, as a player would.</summary>
        public GameRun HideSideMenu()
        {
            var topPanel = UnityEngine.Object.FindObjectOfType<TopPanel>();
            for (int i = 0; i < 2 && topPanel.IsSideMenuShowing(); i++)
            {
                topPanel.HomeButtonAnimation();
                Phone.Wait(0.6f);
            }
            return this;
        }

        /// <summary>The top bar's menu button, then the side menu's row.</summary>
        public void TapSideMenu(int row)
        {
            Phone.Execute("call TopPanel.LeftButtonAction");
            Phone.Execute("call SideMenuPanel.TapAction " + row);
        }

        /// <summary>Opens a side menu row's scene.</summary>
        public GameRun OpenFromSideMenu(int row, string scene)
        {
            TapSideMenu(row);
            FinishTransition(scene);
            return this;
        }

        /// <summary>Makes a call whose answer comes to a callback, and runs frames until it has come.</summary>
        public T Answer<T>(Action<Action<T>> call) where T : class
        {
            T answer = null;
            call(a => answer = a);
            Assert.True(Phone.WaitUntil(() => answer != null, 10f), "no answer");
            return answer;
        }

        /// <summary>A copy of the sample data with some replies replaced (path under the data folder, then its
        /// text); a ".status" file beside a reply gives its HTTP status.</summary>
        public static string SampleDataWith(params (string path, string text)[] replies)
        {
            string copy = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(SampleData, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, Path.GetRelativePath(SampleData, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            foreach (var (path, text) in replies) File.WriteAllText(Path.Combine(copy, path), text);
            return copy;
        }

        public bool Requested(string method, string path) => Server.Requests.Any(r => r.Method == method && r.Path == path);

        public void Dispose()
        {
            Server?.Dispose();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
            if (Server != null && Server.DataFolder.Contains("game-data-"))
                try { Directory.Delete(Server.DataFolder, true); } catch (IOException) { }
        }
    }
}
