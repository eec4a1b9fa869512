// Stand-in for Unity's coroutines, yield instructions and Invoke: nested coroutines that wait
// on null, WaitForSeconds, WaitForEndOfFrame, WaitUntil/WaitWhile, an AsyncOperation or another
// Coroutine, resumed by the player loop (Lifecycle.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal object waitingOn;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool finished;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressField;
        bool allow = true;
        public bool isDone => done;
        public float progress => done ? 1f : progressField;
        public virtual bool allowSceneActivation { get => allow; set => allow = value; }
        /// <summary>
        /// A handler added after Complete has run is never called in this stub, unlike Unity, which
        /// calls a handler registered on an already completed operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            if (done) return;
            done = true;
            progressField = 1f;
            completed?.Invoke(this);
        }
    }

    internal static class Coroutines
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Advances a coroutine until it yields something to wait on, or ends.</summary>
        static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                if (Object.IsNull(co.owner)) { Finish(co); return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Lifecycle.Report(e);
                    Finish(co);
                    return;
                }
                if (co.finished) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            running.Remove(co);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object y = co.waitingOn;
            switch (y)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Phase.FixedUpdate && Time.frameCount > co.yieldFrame;
            }
            if (phase != Phase.Update || Time.frameCount <= co.yieldFrame) return false;
            switch (y)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.resumeTime - 1e-5f;
                case Coroutine other: return other.finished;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; }
                    catch (Exception e) { Lifecycle.Report(e); return true; }
                default: return true;
            }
        }

        internal static void Resume(Phase phase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.finished) continue;
                if (Object.IsNull(co.owner)) { Finish(co); continue; }
                if (Ready(co, phase)) Step(co);
            }
        }

        internal static void Clear() => running.Clear();

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            if (co.owner == owner) Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var co in running.ToArray())
                if (co.owner == owner && co.methodName == methodName) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running.ToArray())
                if (ReferenceEquals(co.owner, owner)) Finish(co);
        }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string method; public float due; public float repeat; }
        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            entries.Add(new Entry { owner = owner, method = method, due = Time.time + Math.Max(0f, time), repeat = repeat });
        }

        internal static void Clear() => entries.Clear();

        internal static void Cancel(MonoBehaviour owner, string method) =>
            entries.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            entries.Any(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));

        internal static void Run()
        {
            foreach (var e in entries.ToArray())
            {
                if (!entries.Contains(e)) continue;
                if (Object.IsNull(e.owner)) { entries.Remove(e); continue; }
                if (e.due > Time.time + 1e-5f) continue;
                if (e.repeat > 0f) e.due += e.repeat;
                else entries.Remove(e);
                if (e.owner.gameObject.activeInHierarchy || e.repeat <= 0f) Lifecycle.Call(e.owner, e.method);
            }
        }
    }
}
