// Stand-in for Unity's UnityEngine.SceneManagement: the build's scenes come from the host (the
// start), each a list of root objects with their classes. Loads are single or additive, sync
// (next frame) or async with allowSceneActivation; unloads destroy a scene's roots.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>One root object of a scene in the build list: its name and its classes.</summary>
    public sealed class SceneRoot
    {
        public string Name;
        public Type[] Classes;
        /// <summary>Held hidden until the code shows it.</summary>
        public bool Inactive;
        public SceneRoot(string name, params Type[] classes) { Name = name; Classes = classes; }
    }

    /// <summary>A scene of the build list, as the host declares it.</summary>
    public sealed class SceneDefinition
    {
        public string Name;
        public List<SceneRoot> Roots = new List<SceneRoot>();
        /// <summary>"Root/a.field = Root/b" ("field[i]" for an element of a list): the field of a component at Root/a holds the object at Root/b.</summary>
        public List<(string Field, string Source)> Wires = new List<(string, string)>();
        public SceneDefinition(string name) { Name = name; }
    }

    public struct Scene
    {
        internal int handle;
        internal SceneManager.LoadedScene Loaded => SceneManager.ByHandle(handle);
        public int buildIndex => Loaded?.buildIndex ?? -1;
        public string name => Loaded?.name;
        public bool isLoaded => Loaded != null && Loaded.activated;
        /// <summary>
        /// An unloaded or invalid scene gives an empty array in this stub, unlike Unity, which
        /// throws an ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects() => Loaded?.roots.Where(g => !Object.IsNull(g)).ToArray() ?? new GameObject[0];
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class LoadedScene
        {
            public int handle;
            public int buildIndex;
            public string name;
            public bool activated;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        sealed class PendingLoad
        {
            public int buildIndex;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int requestFrame;
        }

        static readonly List<SceneDefinition> build = new List<SceneDefinition>();
        static readonly List<LoadedScene> loaded = new List<LoadedScene>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static readonly LoadedScene dontDestroy = new LoadedScene { handle = -1, buildIndex = -1, name = "DontDestroyOnLoad", activated = true };
        static LoadedScene active;
        static int nextHandle = 1;

        /// <summary>Sets the build's scene list; the index in the list is the build index.</summary>
        public static void SetBuildScenes(IEnumerable<SceneDefinition> scenes)
        {
            build.Clear();
            build.AddRange(scenes);
        }

        internal static void Reset()
        {
            pending.Clear();
            foreach (var root in AllRoots()) Object.DestroyImmediate(root);
            loaded.Clear();
            dontDestroy.roots.Clear();
            active = null;
        }

        /// <summary>Whether a class sits on a root object of a scene of the build list.</summary>
        internal static bool IsRootClass(Type type) => build.Any(s => s.Roots.Any(r => r.Classes.Contains(type)));

        internal static LoadedScene ByHandle(int handle) =>
            handle == -1 ? dontDestroy : loaded.FirstOrDefault(s => s.handle == handle);

        static Scene Wrap(LoadedScene s) => new Scene { handle = s?.handle ?? 0 };

        public static Scene GetActiveScene() => Wrap(active);
        public static Scene GetSceneByName(string name) => Wrap(loaded.FirstOrDefault(s => s.name == name));

        // ---- roots ---------------------------------------------------------------------------
        internal static void AddRoot(GameObject go)
        {
            var s = active ?? EnsureActive();
            go.sceneField = Wrap(s);
            if (!s.roots.Contains(go)) s.roots.Add(go);
        }

        static LoadedScene EnsureActive()
        {
            active = new LoadedScene { handle = nextHandle++, buildIndex = -1, name = "Untitled", activated = true };
            loaded.Add(active);
            return active;
        }

        internal static void RemoveRoot(GameObject go)
        {
            foreach (var s in loaded) s.roots.Remove(go);
            dontDestroy.roots.Remove(go);
        }

        internal static int RootIndex(GameObject go)
        {
            var s = ByHandle(go.sceneField.handle);
            return s?.roots.IndexOf(go) ?? 0;
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            // A child or an asset stays where it is and no message is given, whereas Unity logs a
            // warning that DontDestroyOnLoad only works for root objects.
            if (root.transform.parent != null || root.isAsset) return;
            RemoveRoot(root);
            root.sceneField = Wrap(dontDestroy);
            dontDestroy.roots.Add(root);
        }

        internal static IEnumerable<GameObject> AllRoots() =>
            loaded.SelectMany(s => s.roots).Concat(dontDestroy.roots).Where(g => !Object.IsNull(g)).ToArray();

        /// <summary>Loaded scenes in load order, then the DontDestroyOnLoad scene: what the dump prints.</summary>
        public static IEnumerable<Scene> LoadedScenes() => loaded.Select(Wrap).Concat(new[] { Wrap(dontDestroy) }).ToArray();

        // ---- loading -------------------------------------------------------------------------
        static int IndexOf(string name)
        {
            int i = build.FindIndex(s => s.Name == name || name.EndsWith("/" + s.Name + ".unity") || name == "Assets/Scenes/" + s.Name + ".unity");
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return i;
        }

        static AsyncOperation Request(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= build.Count)
                throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
            var op = new AsyncOperation();
            pending.Add(new PendingLoad { buildIndex = index, mode = mode, op = op, requestFrame = Time.frameCount });
            return op;
        }

        public static void LoadScene(int sceneBuildIndex) => Request(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => Request(IndexOf(sceneName), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Request(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Request(sceneBuildIndex, mode);

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex));

        static AsyncOperation Unload(LoadedScene s)
        {
            var op = new AsyncOperation();
            if (s == null || s == dontDestroy || loaded.Count <= 1)
            {
                Debug.LogError("Unloading the last loaded scene, or one that is not loaded, is not supported.");
                return null;
            }
            // The roots are destroyed and the operation completes within this call, whereas Unity
            // unloads over later frames and hands back an operation that is not yet done.
            UnloadNow(s);
            op.Complete();
            return op;
        }

        static void UnloadNow(LoadedScene s)
        {
            foreach (var root in s.roots.ToArray()) Object.DestroyImmediate(root);
            loaded.Remove(s);
            if (active == s) active = loaded.FirstOrDefault(x => x.activated);
        }

        /// <summary>Runs at the start of each frame: requests of an earlier frame load now, unless held back.</summary>
        internal static void ProcessLoads()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.requestFrame >= Time.frameCount) continue;
                if (!p.op.allowSceneActivation) { p.op.progressField = 0.9f; continue; }
                pending.Remove(p);
                Activate(p);
            }
        }

        static void Activate(PendingLoad p)
        {
            if (p.mode == LoadSceneMode.Single)
            {
                foreach (var s in loaded.ToArray()) UnloadRoots(s);
                loaded.Clear();
            }
            var def = build[p.buildIndex];
            var scene = new LoadedScene { handle = nextHandle++, buildIndex = p.buildIndex, name = def.Name };
            loaded.Add(scene);
            if (p.mode == LoadSceneMode.Single || active == null) active = scene;

            // Every root object exists before any Awake runs, as when Unity loads a scene.
            Lifecycle.Defer();
            try
            {
                var keep = active;
                active = scene;
                // "Root/a/b" is an object under a root that the code reaches by its place (a canvas's child).
                Transform At(string path)
                {
                    var parts = path.Split('/', 2);
                    var root = scene.roots.First(g => g.name == parts[0]).transform;
                    return parts.Length < 2 ? root : root.Find(parts[1]);
                }
                foreach (var r in def.Roots)
                {
                    var go = r.Name.IndexOf('/') < 0 ? new GameObject(r.Name, true, null, true) : At(r.Name).gameObject;
                    foreach (var t in r.Classes) go.AddComponent(t);
                    if (r.Inactive) go.SetActive(false);
                }
                // Unity restores object references from the serialized scene. Here each wire does
                // it instead: "Canvas.items[2] = Canvas/Row" finds the first component on Canvas
                // with a member named items. It then stores into element 2 the Row object itself,
                // its Transform, or its component of the element's type.
                foreach (var (field, source) in def.Wires)
                {
                    int dot = field.LastIndexOf('.'), bracket = field.IndexOf('[', dot);
                    string name = field.Substring(dot + 1, (bracket < 0 ? field.Length : bracket) - dot - 1);
                    var owner = At(field.Substring(0, dot)).gameObject.GetComponents<Component>().First(c => c.GetType().GetMember(name).Length > 0);
                    var f = owner.GetType().GetField(name);
                    var prop = owner.GetType().GetProperty(name);
                    Type type = f?.FieldType ?? prop.PropertyType;
                    if (bracket >= 0) type = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var from = At(source);
                    object value = type == typeof(GameObject) ? from.gameObject : typeof(Transform).IsAssignableFrom(type) ? from : from.gameObject.GetComponent(type);
                    if (bracket >= 0) ((System.Collections.IList)(f?.GetValue(owner) ?? prop.GetValue(owner)))[int.Parse(field.Substring(bracket + 1).TrimEnd(']'))] = value;
                    else if (f != null) f.SetValue(owner, value);
                    else prop.SetValue(owner, value);
                }
                active = keep;
            }
            finally
            {
                scene.activated = true;
                Lifecycle.Resume();
            }
            p.op.Complete();
        }

        static void UnloadRoots(LoadedScene s)
        {
            foreach (var root in s.roots.ToArray()) Object.DestroyImmediate(root);
        }
    }
}
