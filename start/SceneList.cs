// The build's scene list, as the Unity project's build settings held it: for each build index,
// the scene's name and its root objects, each with its name and classes, and no more. The
// indices follow the SceneType enum, since SceneController casts build indices to it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class SceneList
    {
        /// <summary>Scene name, then one "RootName: Class Class ..." entry per root object (or "RootName/a/b: ..." for
        /// an object under a root that the code reaches by its place; "inactive" among the classes for one held hidden),
        /// and "RootName/a.field = RootName/b" ("field[i]" for a list's element) for a field that holds another object.</summary>
        static readonly string[][] Scenes =
        {
            // The managers come first, so that their Awake runs before Videolaunch's uses them. GameManager's
            // API handler and VIP manager are its children (its serialized fields); the screenshot share sits on it.
            new[] { "Video", "UIManager: UIManager", "GameManager: GameManager NativeShare", "InAppPurchase: InAppPurchase",
                "NotificationManager: NotificationManager", "SocialNetworkingManager: SocialNetworkingManager", "UpshotCallback: UpshotCallback", "AndroidBack: AndroidBack DontDestroy", "Videolaunch: Videolaunch AudioSource",
                "Videolaunch/permissionDeniedAlertView: inactive" },
            // LoadingView's loading bar and scene handler (with its canvases and top panel) are its children.
            new[] { "Launch", "LoadingView: LoadingView", "TopCanvas: Canvas" },
            // LevelLoader's transition (its blitzAnimator, a TransitionAnimation) is its child: one transition a switch.
            new[] { "Transition", "LevelLoader: LevelLoader" },
            // LaunchScreen is the Login flow's screen (SignUpScreen runs as its child); its scene handler is its child.
            new[] { "LoginScene", "LaunchScreen: LaunchScreen", "Canvas: Canvas", "TopCanvas: Canvas" },
            // Each game scene: the scene handler on "Canvas" (found by name), "TopCanvas" for pop-ups, an EventSystem.
            new[] { "HomeScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "ProfileScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "AlbumScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "SocialScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "StoreScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "TradeScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            // The main canvas's background is its first child, so the screen is its second (the Case Breaker
            // screen's pop-ups find it there).
            new[] { "CaseBreakerScene", "Canvas: Canvas SceneHandler", "Canvas/mainCanvas/Background: Image", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "PackwarScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            // The arena's card selection (a trade screen's table of the player's cards) is the scene's own, which Arena_Manger
            // holds as the view of its state (ArenaUiState.CardSelect); its power-up screen is the view of that state (ArenaUiState.PowerUpScreen).
            // The country picker is the map's view (ArenaUiState.Map), hidden until shown; its scroll list is the map's regions.
            new[] { "ArenaScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem", "ArenaCardSelection: TradeCreateViewController", "Arena_Manger: ArenaUimanger Arena_Manger",
                "Arena_Manger/views8: ArenaComboPowerUpView", "Arena_Manger/mapScrollFitter: inactive",
                "Arena_Manger.views[1] = Arena_Manger/mapScrollFitter", "Arena_Manger.views[5] = ArenaCardSelection", "Arena_Manger/mapScrollFitter/ScollRect.content = Arena_Manger/mapParent" },
            new[] { "InventoryScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "InboxScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "SettingsScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
            new[] { "CardHunterUnity", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem", "CardHunterController: CardHunterController" },
            new[] { "ContestScene", "Canvas: Canvas SceneHandler", "TopCanvas: Canvas", "EventSystem: EventSystem" },
        };

        /// <summary>The screens: the classes of the view prefabs (Resources/Prefabs/Views) that the game's
        /// navigation makes at run time (those placed under a root that holds none, where the prefab holds its
        /// view deeper). No scene holds one, so a field that refers to one is the code's to set.</summary>
        public static HashSet<Type> Screens()
        {
            var screens = new HashSet<Type>();
            string views = System.IO.Path.Combine(Resources.Root, "Prefabs", "Views");
            if (!System.IO.Directory.Exists(views)) return screens;
            foreach (var file in System.IO.Directory.GetFiles(views, "*.prefab"))
            {
                var lines = System.IO.File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).ToList();
                if (!lines.Any(l => Resources.FindType(l) != null))
                    lines = lines.Where(l => l.Contains(':')).SelectMany(l => l.Substring(l.IndexOf(':') + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList();
                foreach (var line in lines)
                    if (Resources.FindType(line) is Type t) screens.Add(t);
            }
            return screens;
        }

        /// <summary>Builds the scene definitions; classes not in the build are listed in <paramref name="missing"/>.</summary>
        public static List<SceneDefinition> Build(List<string> missing)
        {
            var list = new List<SceneDefinition>();
            foreach (var scene in Scenes)
            {
                var def = new SceneDefinition(scene[0]);
                for (int i = 1; i < scene.Length; i++)
                {
                    string[] parts = scene[i].Split(':');
                    if (parts.Length < 2)
                    {
                        def.Wires.Add((scene[i].Split('=')[0].Trim(), scene[i].Split('=')[1].Trim()));
                        continue;
                    }
                    var classes = new List<Type>();
                    foreach (var name in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (name == "inactive") continue;
                        Type t = Resources.FindType(name);
                        if (t == null) missing.Add(scene[0] + "/" + parts[0] + ": " + name);
                        else classes.Add(t);
                    }
                    def.Roots.Add(new SceneRoot(parts[0].Trim(), classes.ToArray()) { Inactive = parts[1].Contains("inactive") });
                }
                list.Add(def);
            }
            return list;
        }
    }
}
