// Stand-in for Unity's player loop: Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate,
// OnDisable and OnDestroy, found by reflection as Unity finds them, in Unity's order; the
// destroy queue; and the frame that the host (the start) runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Lifecycle
    {
        class State
        {
            public bool awoken, started, enabledCalled;
        }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<MonoBehaviour, State> states = new Dictionary<MonoBehaviour, State>(ReferenceEqualityComparer.Instance);
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int deferDepth;

        /// <summary>Raised before each frame's scripts run: the hook that the web requests and scene loads use.</summary>
        public static event Action BeforeFrame;
        /// <summary>Raised when a script throws; the host counts these.</summary>
        public static event Action<Exception> ExceptionThrown;

        // ---- reflection ----------------------------------------------------------------------
        public static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name, argCount), out var m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                    if (m != null) break;
                }
                return methods[(type, name, argCount)] = m;
            }
        }

        /// <summary>Calls a message by name, if the script has it, logging what it throws, as Unity does.</summary>
        public static object Call(object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 0);
            object[] args = null;
            if (arg != null || m == null)
            {
                var m1 = FindMethod(target.GetType(), name, 1);
                if (m1 != null) { m = m1; args = new[] { arg }; }
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        public static void Report(Exception e)
        {
            Debug.LogException(e);
            ExceptionThrown?.Invoke(e);
        }

        // ---- creation and activation ---------------------------------------------------------
        internal static void Defer() => deferDepth++;

        internal static void Resume()
        {
            if (--deferDepth > 0) return;
            while (pending.Count > 0)
            {
                var batch = pending.ToArray();
                pending.Clear();
                foreach (var mb in batch) AwakeAndEnable(mb);
            }
        }

        internal static void Added(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            behaviours.Add(mb);
            states[mb] = new State();
            if (mb.gameObject.activeInHierarchy) Enqueue(mb);
        }

        static void Enqueue(MonoBehaviour mb)
        {
            if (deferDepth > 0) { if (!pending.Contains(mb)) pending.Add(mb); }
            else AwakeAndEnable(mb);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (Object.IsNull(mb) || !mb.gameObject.activeInHierarchy || !states.TryGetValue(mb, out var s)) return;
            if (!s.awoken)
            {
                s.awoken = true;
                Call(mb, "Awake");
                // As in Unity, the scripts that wake as the application starts (its first frame) receive OnApplicationPause(false).
                if (Time.frameCount <= 1) Call(mb, "OnApplicationPause", false);
            }
            if (!Object.IsNull(mb) && mb.isActiveAndEnabled && !s.enabledCalled)
            {
                s.enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Activated(GameObject go)
        {
            Defer();
            try
            {
                foreach (var g in go.SelfAndDescendants(false).ToArray())
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb) Enqueue(mb);
            }
            finally { Resume(); }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var g in Subtree(go))
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) Disable(mb);
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform t in go.transform.children.ToArray())
                foreach (var g in Subtree(t.gameObject)) yield return g;
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!states.TryGetValue(mb, out var s)) return;
            Coroutines.StopAll(mb);
            if (s.enabledCalled)
            {
                s.enabledCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (b is not MonoBehaviour mb) return;
            if (value) Enqueue(mb);
            else if (states.TryGetValue(mb, out var s) && s.enabledCalled)
            {
                s.enabledCalled = false;
                Call(mb, "OnDisable");
            }
        }

        // ---- destruction ---------------------------------------------------------------------
        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else SceneManagement.SceneManager.RemoveRoot(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb) { Disable(mb); DestroyBehaviour(mb); }
                c.gameObject.RemoveComponent(c);
                c.OnDestroyedByEngine();
            }
            else obj.OnDestroyedByEngine();
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) DestroyBehaviour(mb);
                c.OnDestroyedByEngine();
            }
            go.OnDestroyedByEngine();
        }

        static void DestroyBehaviour(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            Invokes.Cancel(mb, null);
            if (states.TryGetValue(mb, out var s))
            {
                states.Remove(mb);
                behaviours.Remove(mb);
                // Unity sends OnDestroy only to scripts that were awoken.
                if (s.awoken) Call(mb, "OnDestroy");
            }
        }

        // ---- the frame -----------------------------------------------------------------------
        static MonoBehaviour[] Live() => behaviours.Where(b => !Object.IsNull(b) && b.isActiveAndEnabled).ToArray();

        static void Message(string name)
        {
            foreach (var mb in Live())
            {
                if (Object.IsNull(mb) || !mb.isActiveAndEnabled) continue;
                if (!states.TryGetValue(mb, out var s) || !s.started) continue;
                if (FindMethod(mb.GetType(), name, 0) != null) Call(mb, name);
            }
        }

        /// <summary>Runs one frame in Unity's order.</summary>
        public static void Frame()
        {
            BeforeFrame?.Invoke();
            Time.Advance();
            SceneManagement.SceneManager.ProcessLoads();

            // Start runs before the script's first update.
            foreach (var mb in Live())
            {
                if (!states.TryGetValue(mb, out var s) || s.started || !s.awoken || Object.IsNull(mb) || !mb.isActiveAndEnabled) continue;
                s.started = true;
                if (Call(mb, "Start") is IEnumerator routine && !Object.IsNull(mb) && mb.gameObject.activeInHierarchy)
                    Coroutines.Start(mb, routine, "Start");
            }

            // FixedUpdate and its coroutines run exactly once per frame in this stub, just before
            // Update, unlike Unity, which runs them on its fixed timestep, so zero, one or several
            // times in a frame.
            Message("FixedUpdate");
            Coroutines.Resume(Coroutines.Phase.FixedUpdate);
            Message("Update");
            Invokes.Run();
            Coroutines.Resume(Coroutines.Phase.Update);
            Message("LateUpdate");
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);

            var due = destroyQueue.Where(d => d.time <= Time.time).ToArray();
            foreach (var d in due) { destroyQueue.Remove(d); DestroyNow(d.obj); }
        }

        /// <summary>Destroys every object and forgets every script, coroutine, invoke and scene, so
        /// that the host can start the game afresh in the same process (the tests do).</summary>
        public static void Reset()
        {
            SceneManagement.SceneManager.Reset();
            foreach (var mb in behaviours.ToArray()) if (!Object.IsNull(mb)) DestroyNow(mb.gameObject);
            behaviours.Clear();
            states.Clear();
            pending.Clear();
            destroyQueue.Clear();
            deferDepth = 0;
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            Resources.Reset();
            Application.Reset();
        }

        /// <summary>Sends OnApplicationPause/OnApplicationQuit and the like to every live script.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var mb in behaviours.ToArray())
                if (!Object.IsNull(mb) && mb.isActiveAndEnabled) Call(mb, message, arg);
        }
    }
}
