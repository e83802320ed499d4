// The player: does the Unity player's part for the stand-in engine. It registers the scene and
// prefab builders, loads "Loader", runs the frame loop, turns typed commands into clicks, touches
// and keys, and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public sealed class GamePlayer
    {
        readonly StringBuilder output = new StringBuilder();

        GamePlayer() { }

        /// <summary>
        /// Starts the game as a new program would: from the repository root, with the persistent
        /// folder given (or the PERSISTENT_DATA_PATH setting), the stand-ins' state new and the
        /// scene "Loader" loaded. A seed makes the run repeatable.
        /// </summary>
        public static GamePlayer Start(string persistentDataPath = null, int? seed = null)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            Directory.SetCurrentDirectory(FindRoot());
            if (persistentDataPath != null)
                Environment.SetEnvironmentVariable(UnityEngine.Application.PersistentPathVariable, persistentDataPath);
            Statics.Restore();
            Engine.Reset();
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Loader");
            return new GamePlayer();
        }

        /// <summary>The repository root: the nearest folder up from here or from the program that holds Assets/Resources.</summary>
        static string FindRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }

        public bool HasQuit { get { return Engine.HasQuit; } }

        /// <summary>Ends the run as the end of input does: Application.Quit (OnApplicationQuit saves).</summary>
        public void Quit()
        {
            if (!Engine.HasQuit) UnityEngine.Application.Quit();
        }

        /// <summary>Runs each line of a script; returns what they printed.</summary>
        public string RunScript(string script)
        {
            var all = new StringBuilder();
            foreach (string line in script.Split('\n'))
            {
                if (HasQuit) break;
                all.Append(Run(line));
            }
            return all.ToString();
        }

        /// <summary>Runs one command line; returns what it printed.</summary>
        public string Run(string line)
        {
            output.Clear();
            // '#' starts a comment at the line's start or after a space ("Line#2" names a sibling).
            line = System.Text.RegularExpressions.Regex.Replace(line, @"(^|\s)#.*$", string.Empty);
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || HasQuit) return string.Empty;
            try { Execute(words[0].ToLowerInvariant(), words.Skip(1).ToArray()); }
            catch (FormatException) { Say("bad command: " + line.Trim()); }
            catch (IndexOutOfRangeException) { Say("bad command: " + line.Trim()); }
            return output.ToString();
        }

        void Say(string text) { output.AppendLine(text); }

        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        void Execute(string command, string[] args)
        {
            switch (command)
            {
                case "wait":
                    Engine.RunSeconds(Number(args[0]));
                    break;
                case "click":
                    Act(args, go =>
                    {
                        var button = go.GetComponent<Button>();
                        if (button != null && button.enabled)
                        {
                            if (!button.interactable) return "not interactable: ";
                            button.onClick.Invoke();
                            return null;
                        }
                        IPointerClickHandler[] handlers = go.GetComponents<IPointerClickHandler>();
                        if (handlers.Length == 0) return "not clickable: ";
                        foreach (IPointerClickHandler h in handlers) h.OnPointerClick(new PointerEventData());
                        return null;
                    });
                    break;
                case "toggle":
                    Act(args, go =>
                    {
                        var toggle = go.GetComponent<Toggle>();
                        if (toggle == null) return "not a toggle: ";
                        if (!toggle.interactable) return "not interactable: ";
                        toggle.isOn = !toggle.isOn;
                        return null;
                    });
                    break;
                case "slide":
                    float value = Number(args[1]);
                    Act(args, go =>
                    {
                        var slider = go.GetComponent<Slider>();
                        if (slider == null) return "not a slider: ";
                        slider.value = value;
                        return null;
                    });
                    break;
                case "tap":
                    Touches.Tap(new Vector3(Number(args[0]), 0f, Number(args[1])));
                    Engine.RunFrames(3);
                    break;
                case "drag":
                    int frames = Touches.Drag(new Vector3(Number(args[0]), 0f, Number(args[1])), new Vector3(Number(args[2]), 0f, Number(args[3])));
                    Engine.RunFrames(frames + 1);
                    break;
                case "key":
                    if (!Enum.TryParse(args[0], true, out KeyCode key)) { Say("no such key: " + args[0]); break; }
                    UnityEngine.Input.PressKey(key);
                    Engine.RunFrame();
                    break;
                case "show":
                    output.Append(ScreenText.Show());
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Say("unknown command: " + command);
                    break;
            }
        }

        /// <summary>Finds the UI element at the path and acts on it during the next frame, as the event system does.</summary>
        void Act(string[] args, Func<GameObject, string> action)
        {
            GameObject target = ScreenText.Find(args[0]);
            if (target == null) { Say("not found: " + args[0]); return; }
            string problem = null;
            Engine.RunFrame(() => problem = action(target));
            if (problem != null) Say(problem + args[0]);
        }
    }
}
