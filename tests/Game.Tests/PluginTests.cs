/*
 * Checks that a Postiontween added at run time tweens its RectTransform's anchored y up to the 50
 * target within about a second at speed 1, then back near 0 over the next second.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PluginTests
    {
        [Fact]
        public void PositionTweenMovesToItsTargetAndBackThroughDOTween()
        {
            using var run = new GameRun();
            var go = new GameObject("arrow");
            Object.DontDestroyOnLoad(go);
            var tween = go.AddComponent<Postiontween>();
            tween.targetPos = new Vector3(0, 50, 0);
            tween.speed = 1f;

            run.Phone.Wait(1.05f);
            Assert.InRange(((RectTransform)go.transform).anchoredPosition.y, 48f, 50f);
            run.Phone.Wait(1f);
            Assert.InRange(((RectTransform)go.transform).anchoredPosition.y, 0f, 2f);
        }
    }
}
