// The host's part, as the Unity player on a phone: it loads build index 0, runs frames, and
// takes the touches and the screen as commands. Tests call the same public methods in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start
{
    public sealed class Phone
    {
        /// <summary>Classes of the scene list that are not in the build yet.</summary>
        public List<string> MissingClasses { get; } = new List<string>();
        /// <summary>Exceptions thrown by the game's scripts since start-up.</summary>
        public List<Exception> Exceptions { get; } = new List<Exception>();

        static Phone current;

        Phone() { }

        /// <summary>Sets the data folder and the game server's base URL (GAME_SERVER_URL, read by the
        /// game's AppConfig), registers the scene list and loads build index 0.</summary>
        public static Phone Boot(string dataFolder, string serverUrl = null)
        {
            var phone = new Phone();
            if (serverUrl != null) Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
            Assembly.Load("Game");
            if (current != null) Lifecycle.ExceptionThrown -= current.Exceptions.Add;
            current = phone;
            Lifecycle.Reset();
            Application.DataRoot = dataFolder;
            Lifecycle.ExceptionThrown += phone.Exceptions.Add;
            SceneManager.SetBuildScenes(SceneList.Build(phone.MissingClasses));
            Placeholders.MadeAtRunTime = SceneList.Screens().Contains;
            SceneManager.LoadScene(0);
            phone.Frames(1);
            return phone;
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n && !Application.QuitRequested; i++) Lifecycle.Frame();
        }

        /// <summary>Runs the frames that the given game time takes.</summary>
        public void Wait(float seconds) => Frames(Math.Max(1, (int)Math.Ceiling(seconds / Time.Step)));

        /// <summary>Runs frames until the condition holds, or the game time runs out; true when it held.</summary>
        public bool WaitUntil(Func<bool> condition, float seconds = 30f)
        {
            int frames = (int)Math.Ceiling(seconds / Time.Step);
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return true;
                Frames(1);
            }
            return condition();
        }

        static GameObject Find(string path) =>
            HierarchyDump.Resolve(path) ?? throw new ArgumentException("no active object at " + path);

        /// <summary>A touch on a Button or a Toggle: nothing happens when it is not interactable.</summary>
        public void Click(string path)
        {
            var go = Find(path);
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            // The components the object holds: a placeholder would answer GetComponent with a blank.
            var toggle = go.GetComponents<Toggle>().FirstOrDefault();
            if (toggle != null) { toggle.OnPointerClick(data); return; }
            var button = go.GetComponents<Button>().FirstOrDefault() ?? throw new ArgumentException("no Button or Toggle at " + path);
            button.OnPointerClick(data);
        }

        /// <summary>A swipe from the middle of the screen by dx, dy pixels over the object at the path: the object
        /// there or above it that takes drags gets the begin, a move and the end, as the EventSystem sends them.</summary>
        public void Drag(string path, float dx, float dy)
        {
            Transform t = Find(path).transform;
            while (t != null && !t.GetComponents<Component>().OfType<UnityEngine.EventSystems.IDragHandler>().Any()) t = t.parent;
            if (t == null) throw new ArgumentException("nothing takes a drag at " + path);
            var start = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = start };
            foreach (var h in t.GetComponents<Component>().OfType<UnityEngine.EventSystems.IBeginDragHandler>().ToList()) h.OnBeginDrag(data);
            data.position = start + new Vector2(dx, dy);
            data.delta = new Vector2(dx, dy);
            foreach (var h in t.GetComponents<Component>().OfType<UnityEngine.EventSystems.IDragHandler>().ToList()) h.OnDrag(data);
            foreach (var h in t.GetComponents<Component>().OfType<UnityEngine.EventSystems.IEndDragHandler>().ToList()) h.OnEndDrag(data);
        }

        /// <summary>Types into an InputField and ends the edit, as the keyboard would.</summary>
        public void Type(string path, string text)
        {
            var field = Find(path).GetComponent<InputField>() ?? throw new ArgumentException("no InputField at " + path);
            field.ActivateInputField();
            field.text = text;
            field.DeactivateInputField();
        }

        /// <summary>Invokes a public method on the active component of a class, as a button the scene wires up would.</summary>
        public object Call(string className, string method, params string[] args) => CallAt(null, className, method, args);

        /// <summary>The same on the component of that class at PATH (one cell of a list); all objects when the path is null.
        /// "Class[N]" takes the N-th (from 0) such component at or under PATH, in the dump's order (one of cells of one name).</summary>
        public object CallAt(string path, string className, string method, params string[] args)
        {
            // A button that the scene wires to GameObject.SetActive: the object is found under its shown parent.
            if (className == "GameObject" && method == "SetActive" && path != null)
            {
                Find(path.Substring(0, path.LastIndexOf('/'))).transform.Find(path.Substring(path.LastIndexOf('/') + 1)).gameObject.SetActive(bool.Parse(args[0]));
                return null;
            }
            int index = className.EndsWith("]") ? int.Parse(className.Substring(className.IndexOf('[') + 1).TrimEnd(']')) : -1;
            if (index >= 0) className = className.Substring(0, className.IndexOf('['));
            Type type = Resources.FindType(className) ?? throw new ArgumentException("no class " + className);
            var target = (path == null ? UnityEngine.Object.FindObjectOfType(type) : index < 0 ? Find(path).GetComponent(type)
                : Find(path).GetComponentsInChildren<Component>().Where(type.IsInstanceOfType).ElementAtOrDefault(index)) ?? throw new ArgumentException("no active " + className);
            // A message that the engine sends from content it doesn't have here (a physics trigger) is found private too, as Unity finds it.
            var m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Concat(type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Where(x => x.Name.StartsWith("OnTrigger")))
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
                ?? throw new ArgumentException("no public " + className + "." + method + " with " + args.Length + " arguments");
            var values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            return m.Invoke(target, values);
        }

        static object Convert(string value, Type type)
        {
            if (type == typeof(string)) return value;
            // An object argument that the scene wires (a toggle, a tab's page) is given by its PATH.
            if (type == typeof(GameObject)) return Find(value);
            if (typeof(Component).IsAssignableFrom(type)) return Find(value).GetComponent(type);
            if (type.IsEnum) return Enum.Parse(type, value, true);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public string Dump(string path = null) => HierarchyDump.Dump(path);

        /// <summary>The phone's Back key, read by the game on the next frame.</summary>
        public void Back()
        {
            Input.SimulateKeyDown(KeyCode.Escape);
            Frames(1);
        }

        /// <summary>Runs one command line; returns what it prints.</summary>
        public string Execute(string line)
        {
            string[] parts = line.Trim().Split(' ', 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "": return "";
                case "frames": Frames(int.Parse(rest)); return "";
                case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return "";
                case "click": Click(rest); Frames(1); return "";
                case "drag":
                    {
                        string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Drag(a[0], float.Parse(a[1], CultureInfo.InvariantCulture), float.Parse(a[2], CultureInfo.InvariantCulture));
                        Frames(1);
                        return "";
                    }
                case "type":
                    {
                        string[] a = rest.Split(' ', 2);
                        Type(a[0], a.Length > 1 ? a[1] : "");
                        Frames(1);
                        return "";
                    }
                case "call":
                    {
                        string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        int slash = a[0].LastIndexOf('/');
                        string[] target = a[0].Substring(slash + 1).Split('.');
                        object result = CallAt(slash < 0 ? null : a[0].Substring(0, slash), target[0], target[1], a.Skip(1).ToArray());
                        Frames(1);
                        return result == null ? "" : result.ToString();
                    }
                case "dump": return Dump(rest.Length > 0 ? rest : null);
                case "back": Back(); return "";
                case "chat":
                    {
                        // Another player's phone: USER sends TEXT to the chat channel; with no USER, the channel's stored messages.
                        string[] a = rest.Split(' ', 3);
                        if (a.Length == 3) { SendBird.ChatService.Send(a[1], a[0], a[2]); Frames(1); return ""; }
                        return string.Join("\n", SendBird.ChatService.Messages(a[0]).Select(m => m.Key + ": " + m.Value));
                    }
                case "quit": Application.Quit(); return "";
                default: throw new ArgumentException("unknown command " + parts[0]);
            }
        }
    }
}
