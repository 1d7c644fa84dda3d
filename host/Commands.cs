/*
 * Turns one command line into simulated input or a state report. Execute dispatches on the first
 * word; input commands set keys or the mouse through Input and run Engine.Frame so the game reacts
 * before the result line is printed. Tap resolves a name to a scene object and either clicks its
 * tk2dUIItem or presses the mouse at its projected point. Swipe and drag share Drag's press, move
 * and release from the screen centre. Show prints menu state, screens, texts, player details, map
 * markers and the current level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The typed commands: tap, swipe, drag, back, wait, pause, resume, credit, show, quit.
    /// </summary>
    public partial class GameHost
    {
        /// <summary>
        /// Invariant culture makes "1.5" parse the same under any machine locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Screen directions of the swipes (screen y is up).</summary>
        static readonly Dictionary<string, Vector2> Swipes = new Dictionary<string, Vector2>
        {
            ["north"] = new Vector2(1, 1), ["east"] = new Vector2(1, -1), ["south"] = new Vector2(-1, -1), ["west"] = new Vector2(-1, 1),
        };

        /// <summary>
        /// MenuManager field names that Show reads through SceneBuilder.Get, which throws
        /// MissingFieldException for a name that is absent.
        /// </summary>
        static readonly string[] ScreenFields = { "SplashScreen", "MainMenu", "MenuGeneric", "CharacterSelection", "InGame", "InGamePassive",
            "InGameContinue", "InGameDeath", "levelComplete", "Overworld", "TimerTextDisplay", "gatchaScreen", "PauseDisplay", "Dailyreward" };

        /// <summary>
        /// A missing or unparsable argument throws out of this method; Run catches it and prints an
        /// error line.
        /// </summary>
        void Execute(string[] words)
        {
            // "tap Play   Button" splits to tap, Play, Button, so arg rejoins the rest as "Play
            // Button".
            string arg = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "tap": Tap(arg); break;
                case "swipe":
                    if (!Swipes.TryGetValue(arg, out var dir)) { Print("swipe: direction must be north, east, south or west"); break; }
                    // The diagonals have length √2; normalising then scaling gives 200 px, so
                    // north (1,1) becomes about (141.4, 141.4), printed 141,141.
                    dir = dir.normalized * 200f;
                    Drag(dir.x, dir.y);
                    Print($"swipe {arg}: dragged {dir.x:0},{dir.y:0} px over 5 frames");
                    break;
                case "drag":
                    Drag(float.Parse(words[1], Inv), float.Parse(words[2], Inv));
                    Print($"drag: dragged {words[1]},{words[2]} px over 5 frames");
                    break;
                case "back":
                    // Escape is held for one frame and released in the next, so the press and the
                    // release land in separate frames.
                    Input.SetKey(KeyCode.Escape, true);
                    Engine.Frame();
                    Input.SetKey(KeyCode.Escape, false);
                    Engine.Frame();
                    Print("back: pressed the back key");
                    break;
                case "wait":
                    Engine.RunFor(float.Parse(arg, Inv));
                    Print($"wait: ran {arg} s");
                    break;
                case "pause":
                case "resume":
                    // One frame runs so the game handles the focus change before the line prints.
                    Engine.Pause(words[0] == "pause");
                    Engine.Frame();
                    Print(words[0] == "pause" ? "pause: app sent to the background" : "resume: app back in the foreground");
                    break;
                case "credit":
                    AdNetwork.Credit(int.Parse(arg, Inv));
                    Engine.Frame();
                    Print($"credit: the offerwall credited {arg}");
                    break;
                case "show": Show(); break;
                case "quit":
                    Print("quit: quitting (progress saved)");
                    Engine.Quit();
                    break;
                default: Print($"unknown command: {words[0]}"); break;
            }
        }

        /// <summary>
        /// A button is clicked if it is on screen through the camera that draws it (the nearest one hanging beside one
        /// of its ancestors: the UI camera, the carousel's camera); any other object gets a mouse press and release at
        /// its screen point, through a camera whose ray hits it, preferring one in the object's own hierarchy (the map
        /// camera for map markers).
        /// </summary>
        void Tap(string name)
        {
            // OrderBy puts false before true and keeps ties in found order, so an object carrying
            // a tk2dUIItem wins over a plain object of the same name; among equals the first one
            // found is used.
            var target = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name)
                .OrderBy(g => g.GetComponent<tk2dUIItem>() == null).FirstOrDefault();
            if (target == null) { Print($"tap {name}: no active object of that name"); return; }
            var button = target.GetComponent<tk2dUIItem>();
            if (button != null)
            {
                var ancestors = new List<Transform>();
                for (var t = target.transform; t != null; t = t.parent) ancestors.Add(t);
                // Cameras whose parent is the target or one of its ancestors qualify, and the
                // nearest ancestor wins, else the main camera is used. For UI/MainMenu/PlayButton,
                // UICamera hangs under UI and is chosen.
                Camera drawing = Object.FindObjectsOfType<Camera>().Where(c => ancestors.Contains(c.transform.parent))
                    .OrderBy(c => ancestors.IndexOf(c.transform.parent)).FirstOrDefault() ?? Scene.MainCamera;
                Vector3 at = drawing.WorldToScreenPoint(target.transform.position);
                // Slid-aside panels stay active, so an off-screen projection is what marks a
                // hidden button.
                if (OffScreen(at)) { Print($"tap {name}: off screen at {at.x:0},{at.y:0}"); return; }
                var collider = target.GetComponent<Collider>();
                // Greyed buttons are switched off through their collider, so both the component
                // and any collider must be enabled.
                bool live = button.enabled && (collider == null || collider.enabled);
                if (live) button.SimulateClick();
                Engine.Frame();
                Print($"tap {name}: {(live ? "clicked" : "button is disabled")}");
                return;
            }
            Camera camera = Scene.MainCamera;
            Vector3 point = camera.WorldToScreenPoint(target.transform.position);
            // Cameras under the target's own root are tried first. The first camera whose ray hits
            // the target, a child of it, or one of its ancestors is used.
            foreach (var c in Object.FindObjectsOfType<Camera>().OrderBy(c => c.transform.root != target.transform.root))
            {
                var p = c.WorldToScreenPoint(target.transform.position);
                if (Physics.Raycast(c.ScreenPointToRay(p), out var hit) &&
                    (hit.transform.IsChildOf(target.transform) || target.transform.IsChildOf(hit.transform)))
                {
                    camera = c;
                    point = p;
                    break;
                }
            }
            if (OffScreen(point))
            {
                Print($"tap {name}: off screen at {point.x:0},{point.y:0}");
                return;
            }
            // Down, held and up each get their own frame.
            Input.SetMousePosition(point);
            Input.SetMouseButton(0, true);
            Engine.Frame();
            Engine.Frame();
            Input.SetMouseButton(0, false);
            Engine.Frame();
            Print($"tap {name}: pressed at {point.x:0},{point.y:0} through {camera.name}");
        }

        static bool OffScreen(Vector3 point) => point.x < 0f || point.y < 0f || point.x > Screen.width || point.y > Screen.height;

        /// <summary>Mouse press at the screen centre, moved by (dx, dy) pixels over 5 frames, then released.</summary>
        void Drag(float dx, float dy)
        {
            // On an 800 × 600 screen the press starts at (400, 300), and a north swipe ends near
            // (541, 441).
            var start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Input.SetMousePosition(start);
            Input.SetMouseButton(0, true);
            Engine.Frame();
            // Each step adds a fifth of the offset; counting the press and release frames, a drag
            // takes seven frames.
            for (int i = 1; i <= 5; i++)
            {
                Input.SetMousePosition(start + new Vector3(dx, dy, 0f) * (i / 5f));
                Engine.Frame();
            }
            Input.SetMouseButton(0, false);
            Engine.Frame();
        }

        /// <summary>The continue and death overlays stay active off-screen while their behaviour is off.</summary>
        static bool Parked(Component c)
        {
            // && binds tighter than ||: a component is parked when it sits under a disabled
            // ContinueOverlay or under a disabled DeathOverlay.
            var continueOverlay = c.GetComponentInParent<ContinueOverlay>();
            var deathOverlay = c.GetComponentInParent<DeathOverlay>();
            return continueOverlay != null && !continueOverlay.enabled || deathOverlay != null && !deathOverlay.enabled;
        }

        void Show()
        {
            var menu = Scene.Menu;
            var state = menu.MenuState;
            Print($"state: {state}{(menu.PopUpActivated ? ", popup open" : "")}{(Time.timeScale == 0f ? ", time stopped" : "")}");
            var map = ((GameObject)SceneBuilder.Get(menu, "Overworld")).transform;
            var screens = new List<string>();
            foreach (var field in ScreenFields)
            {
                var o = SceneBuilder.Get(menu, field);
                // A field may hold a GameObject or a component. A Behaviour must also be enabled,
                // so a disabled SplashScreen on an active object is left out.
                var go = o as GameObject ?? (o as Component)?.gameObject;
                if (go != null && go.activeInHierarchy && (!(o is Behaviour b) || b.enabled)) screens.Add(go.name);
            }
            screens.AddRange(Object.FindObjectsOfType<PopUpPanel>().Where(p => p.DisplayPanel.activeInHierarchy).Select(p => p.DisplayPanel.name));
            Print("screens: " + string.Join(", ", screens));
            // Skips empty texts and those on the map, under the level controller or in a parked
            // overlay; line breaks print as " / ".
            foreach (var text in Object.FindObjectsOfType<tk2dTextMesh>())
                if (!string.IsNullOrEmpty(text.text) && !text.transform.IsChildOf(map) && !text.transform.IsChildOf(Scene.Levels.transform) && !Parked(text))
                    Print($"  {text.name}: {text.text.Replace("\n", " / ")}");

            var d = UserDetails.playerdetails;
            Print($"player: coins {d.Currency}, shields {d.amountOfShields}, stars {d.totalStars}, highscore {d.Highscore}, " +
                  $"arcade highscore {d.ArcadeHighscore}, highest level {d.HighestLevel}, score {Scene.Game.sessionStats.score}" +
                  (UserDetails.ARCADEMODE ? $", arcade level {UserDetails.ArcadeLevel}, arcade score {UserDetails.ArcadeScore}" : "") +
                  $", music {(UserDetails.MusicOn ? "on" : "off")}, sound {(UserDetails.AudioOn ? "on" : "off")}");

            if (state == MenuManager.MenuStateEnum.Overworld)
            {
                // Markers at or beyond the loaded level count are left out, and the rest are
                // sorted by level.
                Print("map: " + string.Join(", ", Object.FindObjectsOfType<OverworldLevel>().Where(l => l.Level < Scene.Game.LevelCount).OrderBy(l => l.Level)
                    .Select(l => $"{l.name} {(l.IsUnlocked ? "open" : "locked")}{(l.IsCurrent ? " (current)" : "")}")));
                Print("bonus: " + string.Join(", ", Object.FindObjectsOfType<OverworldBonusLevel>().Where(l => l.Level < Scene.Game.BonusLevelCount).OrderBy(l => l.Level)
                    .Select(l => $"{l.name} {(!l.IsUnlocked ? "locked" : l.IsAvailable ? "open" : "waiting")}")));
            }

            var level = Scene.Levels.CurrentLevel;
            // Nothing is printed for the level without a current level, or when neither a player
            // nor any enemy exists.
            if (level == null || Scene.Levels.Player == null && Object.FindObjectsOfType<Enemy>().Length == 0) return;
            // Flat row-major index: with Width 7, index 17 prints 3,2, and a negative index prints
            // "-".
            string At(int p) => p < 0 ? "-" : $"{p % level.Width},{p / level.Width}";
            Print($"level: {level.name} ({level.Width}x{level.Height}), word {Scene.Levels.CurrentWord ?? "-"}, timer {Scene.Game.levelTimer.GameTimer:0.0}");
            if (Scene.Levels.Player != null) Print($"  player at {At(Scene.Levels.Player.LevelPosition)}");
            foreach (var enemy in Object.FindObjectsOfType<Enemy>()) Print($"  {enemy.name} at {At(enemy.LevelPosition)}");
            foreach (var item in Object.FindObjectsOfType<Collectable>())
            {
                // Types are tested in this order, and any other Collectable prints as a coin.
                string what = item is Bit b ? $"bit {b.Color}" : item is Letter l ? $"letter {l.Character}" : item is Fruit f ? $"fruit {f.FruitType}"
                    : item is Powerup p ? $"powerup {p.PowerupType}" : "coin";
                Print($"  {what} at {At(item.LevelPosition)}");
            }
        }
    }
}
