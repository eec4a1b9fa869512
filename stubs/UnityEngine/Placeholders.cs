// Stand-in for the content of Unity's scenes and prefabs, which are not on these machines:
// every null serialized field of an engine type gets a blank object named after the field, as
// the scene or prefab would have held one (a text asset field reads Resources/TextAssets/<Class>/<field>
// where that file ships); a scene's object that refers to a class of the scene's
// root objects gets that object. Serialized strings, arrays and lists start empty, as Unity's
// serializer leaves them, but for an array of the game's own entries that wire objects (a tutorial's steps).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        /// <summary>How deep blanks are filled below a scene's or prefab's root component.</summary>
        public const int MaxDepth = 4;
        /// <summary>How many blanks an array or list of objects gets.</summary>
        public const int ListCount = 16;

        [ThreadStatic] static int depth;
        [ThreadStatic] static System.Reflection.Assembly filling;

        /// <summary>Set by the host: the classes that the game's code only ever makes at run time, which
        /// a scene or prefab therefore never holds.</summary>
        public static Func<Type, bool> MadeAtRunTime;

        internal static bool CanBlank(Type type) =>
            typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
            && type != typeof(Transform) && type != typeof(RectTransform) && !type.ContainsGenericParameters;

        /// <summary>Adds a blank child carrying a component of the given type (or none).</summary>
        internal static Component BlankChild(Transform parent, string name, Type type)
        {
            var go = new GameObject(name, true, parent, true);
            if (type == null) return go.transform;
            return go.AddComponent(type);
        }

        /// <summary>Copies the fields that a component's class and its bases (below MonoBehaviour) declare.</summary>
        internal static void CopyFields(Component from, Component to)
        {
            for (Type t = from.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, f.GetValue(from));
        }

        /// <summary>Fills the null serialized fields of a scene's or prefab's component.</summary>
        public static void Fill(Component c)
        {
            if (depth >= MaxDepth) return;
            depth++;
            var outer = filling;
            try
            {
                filling = c.GetType().Assembly;
                foreach (var f in Serialization.SerializedFields(c.GetType()))
                {
                    if (c.GetType().Assembly == typeof(Object).Assembly) break;
                    object current = f.GetValue(c);
                    // A text asset that the prefab referred to is the file Resources/TextAssets/<Class>/<field>, where one ships.
                    object value = f.FieldType == typeof(TextAsset) && (current == null || Object.IsNull((Object)current))
                        ? Resources.Load<TextAsset>("TextAssets/" + c.GetType().Name + "/" + f.Name) ?? Blank(f.FieldType, f.Name, c.transform, current)
                        : Blank(f.FieldType, f.Name, c.transform, current);
                    if (!ReferenceEquals(value, current)) f.SetValue(c, value);
                }
            }
            finally { depth--; filling = outer; }
        }

        static object Blank(Type type, string name, Transform owner, object current)
        {
            if (current is Object o && !Object.IsNull(o)) return current;
            // An empty array or list of objects from a field initializer is what the scene's own list replaces.
            bool emptyObjectList = current is ICollection c && c.Count == 0 && ElementType(type) is Type et && typeof(Object).IsAssignableFrom(et);
            if (current != null && !(current is Object) && !emptyObjectList) return current;
            if (type == typeof(string)) return "";
            if (typeof(Object).IsAssignableFrom(type)) return BlankObject(type, name, owner);
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Type e = type.GetElementType();
                bool objects = typeof(Object).IsAssignableFrom(e);
                // A scene's array of the game's own entries that wire its objects (a tutorial's steps) holds a few, filled in turn.
                bool entries = !objects && current == null && WiresObjects(e);
                var arr = Array.CreateInstance(e, objects || entries ? ListCount : 0);
                for (int i = 0; i < arr.Length; i++) arr.SetValue(objects ? BlankObject(e, name + i, owner) : BlankEntry(e, owner), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (typeof(Object).IsAssignableFrom(e))
                    for (int i = 0; i < ListCount; i++) list.Add(BlankObject(e, name + i, owner));
                return list;
            }
            // Unity's serializer never leaves a [Serializable] class field null (AnimationCurve, a game's settings class...).
            if (current == null && type.IsClass && !type.IsAbstract && (type.IsSerializable || type.Assembly == typeof(Object).Assembly)
                && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object made = Activator.CreateInstance(type, true);
                // A class of the component's own code is serialized with its fields, which the scene filled in turn (a
                // sound manager's clips); a plugin's settings class is left as the plugin's stand-in expects it.
                return type.Assembly == filling ? FillEntry(made, owner) : made;
            }
            return current;
        }

        static bool WiresObjects(Type e) =>
            e.Assembly == filling && e.IsSerializable && !e.IsPrimitive && !e.IsEnum && Serialization.SerializedFields(e).Any(f =>
                typeof(Object).IsAssignableFrom(f.FieldType) || (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())));

        static object BlankEntry(Type e, Transform owner) => FillEntry(Activator.CreateInstance(e, true), owner);

        /// <summary>Fills the serialized fields of an entry of the game's own classes, as the scene held them.</summary>
        static object FillEntry(object made, Transform owner)
        {
            if (depth >= MaxDepth) return made;
            depth++;
            try { foreach (var f in Serialization.SerializedFields(made.GetType())) f.SetValue(made, Blank(f.FieldType, f.Name, owner, f.GetValue(made))); }
            finally { depth--; }
            return made;
        }

        /// <summary>The objects that prefab files' "path: classes" lines placed, and those on their paths.</summary>
        internal static readonly HashSet<Transform> PlacedByPrefabs = new HashSet<Transform>();
        /// <summary>The fields (owner, name) that prefab files' "path: None" lines leave empty.</summary>
        internal static readonly HashSet<(Transform, string)> NoneByPrefabs = new HashSet<(Transform, string)>();

        static Transform Placed(Transform owner, string name)
        {
            foreach (Transform child in owner.children)
                if (PlacedByPrefabs.Contains(child) && (child.name == name ? child : Placed(child, name)) is Transform found) return found;
            return null;
        }

        static Type ElementType(Type type) =>
            type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;

        /// <summary>While a prefab loads: its fields that hold the object of another field.</summary>
        internal static Dictionary<string, string> SameObject;

        static object BlankObject(Type type, string name, Transform owner)
        {
            // "a = b/c/Prefab" (a path that is not under the owner) refers to another prefab, an asset of its own.
            if (SameObject != null && SameObject.TryGetValue(name, out var other)
                && (owner.FindExisting(other) ?? (other.Contains('/') ? Resources.Load<GameObject>(other).transform : null)) is Transform same)
                return type == typeof(GameObject) ? same.gameObject : typeof(Transform).IsAssignableFrom(type) ? same : same.gameObject.GetComponent(type);
            // A prefab file may leave the field empty, or have put its object deeper under its owner.
            if (owner.gameObject.isAsset && NoneByPrefabs.Contains((owner, name))) return null;
            if (owner.gameObject.isAsset && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && Placed(owner, name) is Transform placed)
                return type == typeof(GameObject) ? placed.gameObject : placed.gameObject.GetComponent(type);
            if (type == typeof(GameObject) || type == typeof(Object)) return new GameObject(name, true, owner, true);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return new GameObject(name, true, owner, true).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                // A scene wires a reference to one of the game's own components back to the one
                // above it (a side menu to its top panel) rather than to a copy.
                if (type.Assembly != typeof(Object).Assembly)
                {
                    var above = owner.gameObject.GetComponentInParent(type);
                    if (above != null) return above;
                    // A prefab can't hold a reference to a scene's object: the code sets it.
                    if (owner.gameObject.isAsset && SceneManagement.SceneManager.IsRootClass(type)) return null;
                    // A scene's object refers to the scene's own (a cell's scene handler), not to a copy.
                    if (SceneManagement.SceneManager.IsRootClass(type) && Object.FindObjectOfType(type, true) is Component scenes) return scenes;
                    // Objects that the code makes at run time (the host names them) are in no scene or
                    // prefab: a field that holds one is set by the code.
                    if (MadeAtRunTime != null && MadeAtRunTime(type)) return null;
                }
                return CanBlank(type) ? BlankChild(owner, name, type) : null;
            }
            if (type.IsAbstract) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
