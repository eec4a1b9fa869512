// Stand-in for DOTween's tweens (DG.Tweening): Tween, Tweener and Sequence, played by the engine's frames,
// with delays, Restart/Yoyo loops (-1 = infinite) and OnComplete. Every ease is played as linear.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Restart and Yoyo are declared here; DOTween's LoopType also has Incremental.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// Only Fast is declared here; DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public static class DOTween
    {
        /// <summary>Creates the [DOTween] object that plays the tweens, if it is not there yet.</summary>
        public static void Init() => TweenManager.EnsureRunner();

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        /// <summary>False once the tween has completed or been killed.</summary>
        internal bool active = true;

        float elapsed;
        bool begun, atCycleStart;
        int cycle;
        float position;

        /// <summary>The length of one cycle, in seconds.</summary>
        internal abstract float Duration { get; }

        /// <summary>Moves the tween within one cycle from position <paramref name="from"/> to <paramref name="to"/>
        /// (seconds); <paramref name="fromStart"/> marks a move that begins a cycle.</summary>
        internal abstract void Goto(float from, float to, bool fromStart);

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        /// <summary>Plays a top-level tween on by <paramref name="dt"/> seconds.</summary>
        internal void Advance(float dt)
        {
            if (!active) return;
            if (TargetDestroyed) { active = false; return; }
            elapsed += dt;
            if (elapsed < delay) return;
            float t = elapsed - delay;
            float d = Duration;
            if (!begun) { begun = true; cycle = 0; position = 0f; atCycleStart = true; }

            if (d <= 0f)
            {
                Goto(0f, 0f, true);
                if (loops >= 0) Finish();
                return;
            }

            int last = loops < 0 ? int.MaxValue : loops;
            long reached = (long)(t / d);
            bool done = reached >= last;
            int newCycle = done ? last - 1 : (int)reached;
            float newPosition = done ? d : t - newCycle * d;

            while (true)
            {
                bool final = cycle == newCycle;
                Step(cycle, d, position, final ? newPosition : d, atCycleStart);
                if (final) break;
                cycle++;
                position = 0f;
                atCycleStart = true;
            }
            position = newPosition;
            atCycleStart = false;
            if (done) Finish();
        }

        void Step(int c, float d, float from, float to, bool fromStart)
        {
            if (loopType == LoopType.Yoyo && c % 2 == 1) Goto(d - from, d - to, fromStart);
            else Goto(from, to, fromStart);
        }

        void Finish()
        {
            active = false;
            Invoke(onComplete);
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Lifecycle.Report(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        readonly float duration;
        readonly Func<Action<float>> begin;
        Action<float> apply;

        /// <summary><paramref name="begin"/> reads the start value when the tween starts and gives back the
        /// setter for a fraction from 0 (start) to 1 (end).</summary>
        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        internal override float Duration => Mathf.Max(0f, duration);

        internal override void Goto(float from, float to, bool fromStart)
        {
            if (TargetDestroyed) return;
            apply ??= begin();
            // The fraction is elapsed time over duration, linear whatever ease is set, so halfway
            // through the cycle gives 0.5; DOTween shapes the fraction by the tween's ease, which
            // is OutQuad unless it is changed.
            apply(duration > 0f ? Mathf.Clamp01(to / duration) : 1f);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        float duration;

        internal Sequence() { }

        internal override float Duration => duration;

        internal void Add(Tween tween)
        {
            TweenManager.Remove(tween);
            items.Add((duration, tween, null));
            // The sequence grows by one cycle of the appended tween, and Sequence.Goto drives that
            // tween's Goto directly, so its own delay, loops and OnComplete are not applied inside
            // the sequence; DOTween counts a nested tween's finite loops in the sequence's length.
            duration += tween.Duration;
        }

        internal void Add(TweenCallback callback) => items.Add((duration, null, callback));

        internal override void Goto(float from, float to, bool fromStart)
        {
            if (to >= from)
            {
                foreach (var (at, tween, callback) in items)
                {
                    if (at > to) break;
                    if (callback != null)
                    {
                        if (fromStart ? at >= from : at > from) Invoke(callback);
                        continue;
                    }
                    float d = tween.Duration, end = at + d;
                    if (fromStart ? end < from : end <= from) continue;
                    tween.Goto(0f, Mathf.Clamp(to - at, 0f, d), fromStart);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var (at, tween, _) = items[i];
                    if (tween == null) continue;
                    float d = tween.Duration, end = at + d;
                    if (end < to) break;
                    if (fromStart ? at > from : at >= from) continue;
                    tween.Goto(d, Mathf.Clamp(to - at, 0f, d), fromStart);
                }
            }
        }
    }

    /// <summary>DOTween's chained settings.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Tweens play as soon as they are made; this keeps the chain.</summary>
        public static T Play<T>(this T t) where T : Tween => t;

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (t != null) s.Add(t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (callback != null) s.Add(callback);
            return s;
        }
    }
}
