// Stand-in for DOTween's core (DG.Tweening.Core and its option types): the typed tweener that the shortcuts
// return, and the hidden [DOTween] object whose Update plays every tween by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore(object target, float duration, Func<Action<float>> begin) : base(target, duration, begin) { }
    }

    /// <summary>The component on the [DOTween] object (kept across scenes) that plays the tweens each frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => TweenManager.Update(Time.deltaTime);
    }

    internal static class TweenManager
    {
        static readonly List<Tween> playing = new List<Tween>();
        static DOTweenComponent runner;

        internal static void EnsureRunner()
        {
            if (runner != null) return;
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTweenComponent>();
        }

        internal static void Add(Tween t)
        {
            EnsureRunner();
            playing.Add(t);
        }

        internal static void Remove(Tween t) => playing.Remove(t);

        internal static void Update(float dt)
        {
            foreach (var t in playing.ToArray())
            {
                if (!t.active) continue;
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    t.active = false;
                    Lifecycle.Report(e);
                }
            }
            playing.RemoveAll(t => !t.active);
        }

        /// <summary>Kills the playing tweens of <paramref name="target"/>; gives back how many.</summary>
        internal static int Kill(object target)
        {
            int n = 0;
            foreach (var t in playing)
                if (t.active && ReferenceEquals(t.target, target)) { t.active = false; n++; }
            playing.RemoveAll(t => !t.active);
            return n;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct QuaternionOptions { }
    public struct ColorOptions { }
}
