// Stand-in for Unity's renderer: a text dump of the active hierarchy of the loaded scenes, with what each
// object's UI would show (its Text, InputField, Toggle, Image sprite and interactable state).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class HierarchyDump
    {
        /// <summary>One line per active object: its path, indented two spaces per depth, and what it shows.
        /// With a path, only that object's subtree.</summary>
        public static string Dump(string path = null)
        {
            var sb = new StringBuilder();
            if (path == null)
            {
                foreach (var scene in SceneManagement.SceneManager.LoadedScenes())
                {
                    sb.Append("[scene ").Append(scene.name).Append("]\n");
                    foreach (var root in scene.GetRootGameObjects()) Write(sb, root.transform, root.name, 0);
                }
                return sb.ToString();
            }
            var go = Resolve(path);
            if (go == null) return "(no active object at " + path + ")\n";
            Write(sb, go.transform, PathOf(go.transform), 0);
            return sb.ToString();
        }

        /// <summary>The active object at a path from a root ("Root/Child/Leaf", or "Root/Row[1]/Leaf" for the second
        /// of same-named objects), as GameObject.Find resolves one.</summary>
        public static GameObject Resolve(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Trim('/').Split('/');
            foreach (var root in Roots())
            {
                var t = Walk(root.transform, parts, 0);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        static IEnumerable<GameObject> Roots() =>
            SceneManagement.SceneManager.LoadedScenes().SelectMany(s => s.GetRootGameObjects()).Where(g => g.activeInHierarchy);

        static Transform Walk(Transform t, string[] parts, int i)
        {
            if (t.name != Name(parts[i]) || !t.gameObject.activeInHierarchy) return null;
            if (i == parts.Length - 1) return t;
            // "Name[n]" is the n-th active child of that name (a list's rows), counting from 0.
            int n = Index(parts[i + 1]), seen = 0;
            for (int c = 0; c < t.childCount; c++)
            {
                var child = t.GetChild(c);
                if (n >= 0 && (child.name != Name(parts[i + 1]) || !child.gameObject.activeInHierarchy || seen++ != n)) continue;
                var found = Walk(child, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }

        static string Name(string part) => Index(part) < 0 ? part : part.Substring(0, part.LastIndexOf('['));
        static int Index(string part) =>
            part.EndsWith("]") && part.LastIndexOf('[') > 0 && int.TryParse(part.Substring(part.LastIndexOf('[') + 1).TrimEnd(']'), out int n) ? n : -1;

        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        static void Write(StringBuilder sb, Transform t, string path, int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(path).Append(Shows(t.gameObject)).Append('\n');
            for (int c = 0; c < t.childCount; c++)
            {
                var child = t.GetChild(c);
                Write(sb, child, path + "/" + child.name, depth + 1);
            }
        }

        static string Shows(GameObject go)
        {
            var sb = new StringBuilder();
            foreach (var c in go.GetComponents<Behaviour>())
            {
                if (!c.enabled) continue;
                switch (c)
                {
                    case Text text: sb.Append(" \"").Append(Escape(text.text)).Append('"'); break;
                    case InputField input: sb.Append(" input \"").Append(Escape(input.text)).Append('"'); break;
                    case Toggle toggle: sb.Append(toggle.isOn ? " on" : " off"); break;
                    case Image image: sb.Append(" image ").Append(Object.IsNull(image.sprite) ? "none" : image.sprite.name); break;
                }
                if (c is Selectable s && !s.interactable) sb.Append(" disabled");
            }
            return sb.ToString();
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"");
    }
}
