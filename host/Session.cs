/*
 * Drives the game from text commands. The constructor resets the engine, seeds the random
 * generator and loads the Splash scene, with Main registered to be built when loaded. Run splits a
 * line into a command word and the rest, then ticks the engine, sends pointer or key input, or
 * reports scene state; input commands end by ticking one 1/60 s frame. Find and PathOf convert
 * between slash-separated paths and transforms for Click and Texts. Handler exceptions are logged
 * and kept in Engine.Errors instead of being thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Opencoding.CommandHandlerSystem;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Plays the engine's part: builds the Splash scene, registers the Main scene's builder, ticks frames of 1/60 s
    /// and runs the typed commands, returning what each shows.
    /// </summary>
    public class Session
    {
        public const float FrameTime = 1f / 60f;

        public Session(string persistentDataPath, int seed)
        {
            // The engine is reset before the data path is set, so each new session starts from an
            // empty engine.
            Engine.Reset();
            Engine.PersistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            // The same seed gives the same random sequence on every run.
            UnityEngine.Random.InitState(seed);
            var assets = new Assets();
            Engine.RegisterScene("Splash", SplashScene.Build);
            // Main is only registered here; its builder runs with the assets made here when the
            // Main scene is loaded later.
            Engine.RegisterScene("Main", () => MainScene.Build(assets));
            Engine.LoadScene("Splash");
        }

        public bool Quit { get; private set; }

        public void Wait(float seconds)
        {
            // The frame count is rounded: wait 0.5 ticks 30 frames, wait 0.01 ticks one (0.6
            // rounds to 1), and anything under half a frame ticks none.
            for (int frame = 0; frame < Mathf.RoundToInt(seconds / FrameTime); frame++)
            {
                Engine.Tick(FrameTime);
            }
        }

        /// <summary>Runs one typed command and returns what it shows.</summary>
        public string Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines, and lines whose first word starts with #, show nothing.
            if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
            {
                return string.Empty;
            }

            // The argument is the rest of the line after the command word with inner spaces kept,
            // so paths containing spaces still work.
            string argument = line.Trim().Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "wait":
                    // A missing or non-numeric number throws out of Run, since this call is not
                    // wrapped in Guard.
                    Wait(Number(words, 1));
                    return string.Empty;
                case "press":
                    // Coordinates are fractions of the screen: press 0.5 0.25 on an 800 by 600
                    // screen puts the pointer at (400, 150).
                    Engine.PointerDown(ScreenPoint(words));
                    return Frame();
                case "drag":
                    Engine.PointerMove(ScreenPoint(words));
                    return Frame();
                case "release":
                    Engine.PointerUp();
                    return Frame();
                case "click":
                    return Click(argument);
                case "back":
                    // Escape is held for one frame and released before the frame that is returned.
                    Engine.KeyDown(KeyCode.Escape);
                    Engine.Tick(FrameTime);
                    Engine.KeyUp(KeyCode.Escape);
                    return Frame();
                case "screens":
                    return string.Join(Environment.NewLine, Object.FindObjectsOfType<Pelsara.Galaga.UI.UIBaseScreen>().Select(s => s.name).OrderBy(n => n));
                case "texts":
                    return Texts(argument);
                case "state":
                    return GameState.Describe();
                case "console":
                    bool ran = false;
                    // If the command throws, ran stays false and the reply is the no-command
                    // message.
                    Guard(() => ran = CommandHandlers.Run(argument));
                    return ran ? Frame() : "no console command " + argument;
                case "pause":
                    Engine.ApplicationPause(true);
                    return string.Empty;
                case "resume":
                    Engine.ApplicationPause(false);
                    return string.Empty;
                case "quit":
                    Engine.ApplicationQuit();
                    // Setting Quit stops Program's read loop.
                    Quit = true;
                    return string.Empty;
                default:
                    return "unknown command " + words[0];
            }
        }

        /// <summary>As in Unity, an exception thrown by an input handler is logged and the game goes on.</summary>
        private static void Guard(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception exception)
            {
                // The exception is kept in Engine.Errors as well as logged.
                Engine.Errors.Add(exception);
                Debug.LogException(exception);
            }
        }

        private static string Frame()
        {
            Engine.Tick(FrameTime);
            return string.Empty;
        }

        private static float Number(string[] words, int index)
        {
            return float.Parse(words[index], CultureInfo.InvariantCulture);
        }

        private static Vector2 ScreenPoint(string[] words)
        {
            return new Vector2(Number(words, 1) * Screen.width, Number(words, 2) * Screen.height);
        }

        /// <summary>
        /// An active object by its path from a scene root, e.g. "Canvas/Menu/PlayButton"; a part written NAME#N is
        /// the N-th (from 1) of the same-named children, a part without #N the first.
        /// </summary>
        public static GameObject Find(string path)
        {
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                string[] nameAndIndex = part.Split('#');
                // A missing or unparseable #N means the first match; #0 gives index -1, which
                // ElementAtOrDefault turns into no match.
                int index = nameAndIndex.Length == 2 && int.TryParse(nameAndIndex[1], out int number) ? number - 1 : 0;
                // The first part is matched among scene roots, and each later part among the
                // children of the previous match.
                var candidates = found == null
                    ? Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
                    : Enumerable.Range(0, found.childCount).Select(found.GetChild);
                found = candidates.Where(t => t.name == nameAndIndex[0]).ElementAtOrDefault(index);
                if (found == null)
                {
                    return null;
                }
            }

            // Only the last object is checked, but activeInHierarchy also covers its ancestors.
            return found.gameObject.activeInHierarchy ? found.gameObject : null;
        }

        public static string PathOf(Transform transform)
        {
            // Builds the path root first, in the form Find reads, without #N indexes.
            return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
        }

        private static string Click(string path)
        {
            Button button = Find(path)?.GetComponent<Button>();
            if (button == null || !button.isActiveAndEnabled || !button.interactable)
            {
                return "no active, interactable button at " + path;
            }

            // onClick is invoked directly, with no pointer event, and one frame runs after it.
            Guard(button.onClick.Invoke);
            return Frame();
        }

        private static string Texts(string path)
        {
            // An empty path means every Text found; a path that finds nothing active is reported
            // instead.
            GameObject root = path.Length == 0 ? null : Find(path);
            if (path.Length > 0 && root == null)
            {
                return "nothing active at " + path;
            }

            Text[] texts = root == null ? Object.FindObjectsOfType<Text>() : root.GetComponentsInChildren<Text>();
            var shown = new StringBuilder();
            // Disabled texts and empty strings are skipped; each shown text is listed with its
            // path.
            foreach (Text text in texts.Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
            {
                shown.AppendLine(PathOf(text.transform) + ": " + text.text);
            }

            return shown.ToString().TrimEnd();
        }
    }
}
