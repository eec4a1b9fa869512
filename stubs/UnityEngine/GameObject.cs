// Stand-in for Unity's GameObject: components, activation with the lifecycle messages, tags,
// finding by name, and the lenient placeholders that stand in for scene and prefab content.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> live = new List<GameObject>();
        internal static IEnumerable<GameObject> LiveObjects() => live.ToArray().Where(g => !g.destroyed && !g.isAsset);

        internal readonly List<Component> components = new List<Component>();
        internal bool activeField = true;
        /// <summary>A placeholder stands in for scene or prefab content: what it is asked of its
        /// components and children, it answers with blanks.</summary>
        internal bool isPlaceholder;
        /// <summary>Prefab assets loaded by Resources are not in any scene and get no lifecycle.</summary>
        internal bool isAsset;
        internal SceneManagement.Scene sceneField;

        public GameObject(string name) : this(name, false, null, true) { }

        internal GameObject(string name, bool placeholder, Transform parent, bool active)
        {
            this.name = name;
            isPlaceholder = placeholder;
            activeField = active;
            isAsset = parent != null ? parent.gameObject.isAsset : Resources.loadingAsset;
            var t = new RectTransform();
            t.Attach(this);
            components.Add(t);
            transform = t;
            if (parent != null) t.SetParentRaw(parent);
            else if (!isAsset) SceneManagement.SceneManager.AddRoot(this);
            live.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Unity throws when a tag that is not defined in the project is assigned; this stub
        /// accepts any string.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf => activeField;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeField) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeField == value) return;
            if (!value)
            {
                bool was = activeInHierarchy;
                activeField = false;
                if (was) Lifecycle.Deactivated(this);
            }
            else
            {
                activeField = true;
                if (activeInHierarchy) Lifecycle.Activated(this);
            }
        }

        // ---- components ----------------------------------------------------------------------
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// Unity's AddComponent never fills in values; on a placeholder this stub fills the new
        /// component with blanks.
        /// </summary>
        public Component AddComponent(Type type) => AttachNew(type, fill: isPlaceholder);

        internal Component AttachNew(Type type, bool fill, bool addRequired = true)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            if (type.IsAbstract) throw new ArgumentException("Cannot add the abstract component " + type.Name);
            Component c;
            Lifecycle.Defer();
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
                c.Attach(this);
                components.Add(c);
                if (fill) Placeholders.Fill(c);
                var required = addRequired ? type.GetCustomAttributes(typeof(RequireComponent), true) : new object[0];
                foreach (RequireComponent req in required)
                    foreach (var t in req.types)
                        if (t != null && !t.IsAbstract && !components.Any(x => t.IsInstanceOfType(x))) AttachNew(t, fill);
                Lifecycle.Added(c);
            }
            finally { Lifecycle.Resume(); }
            return c;
        }

        internal void RemoveComponent(Component c) => components.Remove(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
            // Unity returns null when no component of the type is present; a placeholder instead
            // adds a new blank component and returns it. For example, a placeholder that holds a
            // blank of a game base class gets a new subclass blank that carries over that blank's
            // field values.
            if (isPlaceholder && !destroyed && Placeholders.CanBlank(type))
            {
                // A blank of a game class's base (a table's cell template) stood for the prefab's one
                // component of the class asked for: the new blank takes over the values set on it.
                var baseBlank = components.FirstOrDefault(c => !IsNull(c) && type.IsSubclassOf(c.GetType()) && c.GetType().Assembly != typeof(Object).Assembly);
                var added = AddComponent(type);
                if (baseBlank != null) Placeholders.CopyFields(baseBlank, added);
                return added;
            }
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !IsNull(c) && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in SelfAndDescendants(includeInactive))
                foreach (var c in go.components)
                    if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
            // Where Unity would return null, a placeholder creates a new child named after the
            // type that holds a blank of it, and returns that blank.
            if (isPlaceholder && !destroyed && Placeholders.CanBlank(type))
                return Placeholders.BlankChild(transform, type.Name, type);
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = SelfAndDescendants(includeInactive).SelectMany(g => g.components).Where(c => !IsNull(c) && c is T).Cast<T>().ToArray();
            // A placeholder that holds no engine component of the type (no Text, no Image) answers with a few
            // blanks, as the scene or prefab would have held them; the game's own components are listed as added.
            if (found.Length == 0 && isPlaceholder && !destroyed && Placeholders.CanBlank(typeof(T)) && typeof(T).Assembly == typeof(Object).Assembly)
                found = Enumerable.Range(0, Placeholders.ListCount).Select(i => (T)(object)Placeholders.BlankChild(transform, typeof(T).Name + i, typeof(T))).ToArray();
            // For an engine type on a placeholder that holds none, the result is
            // Placeholders.ListCount new blank children named after the type plus an index, where
            // Unity would return an empty array.
            return found;
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (destroyed || (!includeInactive && !activeInHierarchy && !isAsset)) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return g;
        }

        // ---- finding -------------------------------------------------------------------------
        /// <summary>Finds an active object by name, or by a path "A/B" from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                foreach (var root in SceneManagement.SceneManager.AllRoots())
                {
                    if (root.name != first || !root.activeInHierarchy) continue;
                    var t = path.Length == first.Length ? root.transform : root.transform.FindExisting(path.Substring(first.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (!name.StartsWith("/"))
                    foreach (var go in LiveObjects())
                        if (go.activeInHierarchy && go.name == first)
                        {
                            var t = go.transform.FindExisting(path.Substring(first.Length + 1));
                            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                        }
                return null;
            }
            foreach (var root in SceneManagement.SceneManager.AllRoots())
                foreach (var go in root.SelfAndDescendants(false))
                    if (go.name == name) return go;
            return null;
        }

        internal override void OnDestroyedByEngine()
        {
            base.OnDestroyedByEngine();
            live.Remove(this);
        }
    }
}
