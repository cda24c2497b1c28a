// The host example: does Unity's part (load the first scene, run frames, feed input) and reads typed commands,
// one a line, from standard input or from the file given as argument. See README.md for the command list.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Stubs;

namespace Host {

    public static class Program {

        const float Frame = 1f / 30f;

        public static int Main(string[] args) {
            string save = Environment.GetEnvironmentVariable("CATCAFE_SAVE");
            string file = null;
            for (int i = 0; i < args.Length; i++) {
                if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
                else file = args[i];
            }
            Engine.SaveFolder = Path.GetFullPath(string.IsNullOrEmpty(save) ? "save" : save);
            Console.WriteLine("save folder: " + Engine.SaveFolder);
            Engine.Log += line => Console.WriteLine("log: " + line);

            Scenes.Register();
            Engine.LoadFirstScene("StartScene");

            TextReader input = file != null ? new StreamReader(file) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null) {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (file != null) Console.WriteLine("$ " + line);
                if (!Run(line) || Engine.QuitRequested) break;
            }
            Engine.Quit();
            return 0;
        }

        // Runs one command; false ends the session.
        static bool Run(string line) {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command) {
                case "wait":
                    float seconds;
                    if (!float.TryParse(arg, System.Globalization.NumberStyles.Float,
                            System.Globalization.CultureInfo.InvariantCulture, out seconds)) {
                        Console.WriteLine("usage: wait <seconds>");
                        break;
                    }
                    Engine.Advance(seconds, Frame);
                    break;
                case "tap":
                    GameObject target = Find(arg);
                    if (target == null) Console.WriteLine("not found: " + arg);
                    else Engine.Tap(target);
                    break;
                case "escape":
                    Engine.PressKey(KeyCode.Escape);
                    Engine.Step(Frame);
                    break;
                case "pause":
                    Engine.Pause(true);
                    break;
                case "resume":
                    Engine.Pause(false);
                    break;
                case "show":
                    foreach (GameObject root in Engine.Roots) Show(root.transform, 0);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: wait <seconds> | tap <path, * = any name> | escape | pause | resume | show | quit");
                    break;
            }
            return true;
        }

        // Like GameObject.Find, but "*" matches any name, and an active object that takes raycasts is preferred when
        // several share a path (customers are named by their ID); null when no active object matches.
        public static GameObject Find(string path) {
            string[] parts = path.Split('/');
            foreach (GameObject root in Engine.Roots) {
                GameObject hit = Walk(root.transform, parts, 0);
                if (hit != null) return hit;
            }
            return null;
        }

        static GameObject Walk(Transform t, string[] parts, int i) {
            if ((parts[i] != "*" && t.name != parts[i]) || !t.gameObject.activeSelf) return null;
            if (i == parts.Length - 1) {
                Graphic graphic = Peek<Graphic>(t);
                return graphic == null || graphic.raycastTarget ? t.gameObject : null;
            }
            for (int c = 0; c < t.childCount; c++) {
                GameObject hit = Walk(t.GetChild(c), parts, i + 1);
                if (hit != null) return hit;
            }
            return null;
        }

        // Prints the active objects as an indented tree, keeping only branches with a text, a button, a toggle or a customer.
        static void Show(Transform t, int depth) {
            if (!Worth(t)) return;
            string label = new string(' ', depth * 2) + t.name;
            Button button = Peek<Button>(t);
            if (button != null) label += button.interactable ? " [button]" : " [button, off]";
            Toggle toggle = Peek<Toggle>(t);
            if (toggle != null) label += toggle.isOn ? " [on]" : " [off]";
            if (t.gameObject.tag == "Customer") label += " [customer]";
            Text text = Peek<Text>(t);
            if (text != null && !string.IsNullOrEmpty(text.text)) label += ": " + text.text.Replace("\n", " / ");
            Console.WriteLine(label);
            for (int c = 0; c < t.childCount; c++) Show(t.GetChild(c), depth + 1);
        }

        // GetComponent without making the component (objects built on demand would add it).
        static T Peek<T>(Transform t) where T : Component {
            bool auto = t.gameObject.AutoBuild;
            t.gameObject.AutoBuild = false;
            T c = t.GetComponent<T>();
            t.gameObject.AutoBuild = auto;
            return c;
        }

        static bool Worth(Transform t) {
            if (!t.gameObject.activeSelf) return false;
            Text text = Peek<Text>(t);
            if ((text != null && !string.IsNullOrEmpty(text.text)) || Peek<Selectable>(t) != null
                || t.gameObject.tag == "Customer") return true;
            for (int c = 0; c < t.childCount; c++) if (Worth(t.GetChild(c))) return true;
            return false;
        }
    }
}
