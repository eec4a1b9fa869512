/*
 * Drives the engine test harness: one test lets a two-second timer run over frames until its
 * callback fires and it destroys itself, and the other boots scene 0 and checks the scene dump.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineTests
    {
        [Fact]
        public void TimerCountsDownThroughFramesThenFiresAndGoes()
        {
            using var run = new GameRun();
            int fired = 0;
            Timer timer = Timer.Createtimer(2f, () => fired++, "countdown");

            run.Phone.Wait(1f);
            Assert.Equal(0, fired);
            Assert.InRange(timer.currenttime, 0.9f, 1.1f);
            // One of two seconds is left here, so the formatted text reads 00:01.
            Assert.Equal("00:01", timer.GetFormatedText());

            run.Phone.Wait(1.2f);
            Assert.Equal(1, fired);
            // The local still holds its reference, so this holds only because the destroyed timer
            // compares equal to null.
            Assert.True(timer == null);
            Assert.Null(GameObject.Find("countdown"));
        }

        [Fact]
        public void StartLoadsSceneZeroAndDumpsIt()
        {
            using var run = new GameRun();
            string dump = run.Phone.Execute("dump");
            Assert.Contains("[scene Video]", dump);
            Assert.Contains("Videolaunch", dump);
        }
    }
}
