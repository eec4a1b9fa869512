// Stand-in for Unity's Resources and its asset types. Resources reads src/Assets/Resources, copied
// beside the build: a prefab is a text file naming its root's component classes, one a line (and
// "a = b" lines for two fields that hold one object, "a = b/c/Prefab" for a field that holds another prefab, "path: classes" lines for an object under the
// root that the code reaches by its place, "inactive" among them for one held hidden, or "path: None"
// for a field that the code sets; a line's last class may be followed by the JSON of the values that
// the prefab held in its plain fields); a
// ScriptableObject asset is JSON of its fields; a TextAsset is any other file. Art is not on these
// machines: a sprite, texture, sound, video or missing prefab gives a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object assetField;
        public Object asset => assetField;
    }

    public static class Resources
    {
        static string root;
        internal static bool loadingAsset;
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        /// <summary>The Resources folder: Assets/Resources beside the build, unless the run sets another.</summary>
        public static string Root
        {
            get => root ??= Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
            set { root = value; cache.Clear(); }
        }

        /// <summary>Forgets the loaded assets; they count as destroyed, as when the player quits.</summary>
        internal static void Reset()
        {
            foreach (var asset in cache.Values) if (!Object.IsNull(asset)) asset.OnDestroyedByEngine();
            cache.Clear();
        }

        /// <summary>Finds a game class by its name in the loaded assemblies.</summary>
        public static Type FindType(string name)
        {
            name = name.Trim();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(name, false);
                if (t != null) return t;
            }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.Name == name && (typeof(Component).IsAssignableFrom(x) || typeof(ScriptableObject).IsAssignableFrom(x)));
                if (t != null) return t;
            }
            return null;
        }

        static string FileFor(string path, params string[] extensions)
        {
            foreach (var ext in extensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
                // Unity's Resources paths ignore case ("prefabs/views/X" finds Prefabs/Views/X).
                f = IgnoringCase(Root, (path + ext).Split('/'), 0);
                if (f != null) return f;
            }
            return null;
        }

        static string IgnoringCase(string dir, string[] parts, int i)
        {
            if (!Directory.Exists(dir)) return null;
            foreach (var entry in Directory.EnumerateFileSystemEntries(dir))
            {
                if (!string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase)) continue;
                if (i == parts.Length - 1) { if (File.Exists(entry)) return entry; }
                else if (IgnoringCase(entry, parts, i + 1) is string found) return found;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (cache.TryGetValue((path, type), out var hit) && !Object.IsNull(hit)) return hit;
            Object result = LoadUncached(path, type);
            if (result != null) { result.name = Path.GetFileName(path); cache[(path, type)] = result; }
            return result;
        }

        static Object LoadUncached(string path, Type type)
        {
            if (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // A load answers with the asset's own type: the file's extension tells, and a
                // settings asset names its class in "m_Script", as Unity's asset files do.
                if (FileFor(path, ".png", ".jpg") != null) type = typeof(Texture2D);
                else if (FileFor(path, ".mp3", ".wav", ".ogg") != null) type = typeof(AudioClip);
                else if (FileFor(path, ".json") is string json && ScriptClass(json) is Type script && type.IsAssignableFrom(script)) type = script;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                string prefab = FileFor(path, ".prefab");
                if (prefab != null || type != typeof(Object) || FileFor(path, ".json", ".txt", ".bytes", ".xml", ".csv") == null)
                {
                    GameObject go = LoadPrefab(path, prefab);
                    if (type == typeof(GameObject) || type == typeof(Object)) return go;
                    return go.GetComponent(type);
                }
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string f = FileFor(path, ".json", ".txt", ".bytes", ".xml", ".csv", "");
                return f == null ? null : new TextAsset(File.ReadAllBytes(f));
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string f = FileFor(path, ".json", ".asset");
                var so = ScriptableObject.CreateInstance(type);
                if (f != null) JsonUtility.FromJsonOverwrite(File.ReadAllText(f), so);
                return so;
            }
            if (type.IsAbstract) return null;
            return (Object)Activator.CreateInstance(type, true);
        }

        static Type ScriptClass(string jsonFile)
        {
            try
            {
                var name = (string)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(jsonFile))["m_Script"];
                var t = name == null ? null : FindType(name);
                return t != null && typeof(ScriptableObject).IsAssignableFrom(t) ? t : null;
            }
            catch (Newtonsoft.Json.JsonException) { return null; }
        }

        static GameObject LoadPrefab(string path, string file)
        {
            bool wasLoading = loadingAsset;
            var outerSame = Placeholders.SameObject;
            loadingAsset = true;
            try
            {
                var go = new GameObject(Path.GetFileName(path), true, null, true);
                if (file != null)
                {
                    // A line "a = b" wires the root's field a to the object of its field b, as the prefab held one object for both.
                    Placeholders.SameObject = File.ReadAllLines(file).Where(l => l.Contains('=') && !l.Contains('{') && !l.TrimStart().StartsWith("#"))
                        .ToDictionary(l => l.Split('=')[0].Trim(), l => l.Split('=')[1].Trim());
                    foreach (var raw in File.ReadAllLines(file))
                    {
                        // "... Class {json}": the prefab's values of that class's plain fields (texts, lists of data).
                        int values = raw.IndexOf('{');
                        string line = values < 0 ? raw : raw.Substring(0, values);
                        if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || line.Contains('=')) continue;
                        // "a/b: Class Class" names the classes of the object at a/b under the root, content that
                        // the code reaches by its place; "a/b: None" leaves the field b of the object at a empty,
                        // as a prefab's None does where the code sets the field.
                        int colon = line.IndexOf(':');
                        string where = colon < 0 ? "" : line.Substring(0, colon).Trim(), classes = line.Substring(colon + 1).Trim();
                        if (classes == "None")
                        {
                            int slash = where.LastIndexOf('/');
                            Placeholders.NoneByPrefabs.Add((slash < 0 ? go.transform : go.transform.Find(where.Substring(0, slash)), where.Substring(slash + 1)));
                            continue;
                        }
                        GameObject target = colon < 0 ? go : go.transform.Find(where).gameObject;
                        for (Transform t = target.transform; t != go.transform; t = t.parent) Placeholders.PlacedByPrefabs.Add(t);
                        Component added = null;
                        foreach (var name in classes.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        {
                            // "inactive": the prefab holds the object hidden until the code shows it.
                            if (name == "inactive") { target.SetActive(false); continue; }
                            Type t = FindType(name);
                            if (t == null) { Debug.LogError("Prefab " + path + ": no class " + name); continue; }
                            added = target.AddComponent(t);
                        }
                        if (values >= 0 && added != null) JsonUtility.FromJsonOverwrite(raw.Substring(values), added);
                    }
                }
                return go;
            }
            finally { loadingAsset = wasLoading; Placeholders.SameObject = outerSame; }
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest { assetField = Load(path, type) };
            req.Complete();
            return req;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
