// Stand-in for the Unity player: loads the game's first scene (a main camera and the scene root with Program),
// runs frames on simulated time and takes typed commands: show, tap, type, key, drag, wait, quit.
// A file given as argument is read for the commands instead of standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static class Player
    {
        public static void Main(string[] args)
        {
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Load();
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                var output = Execute(line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
        }

        // The first scene: the main camera and the scene root with Program, then its first frame.
        public static void Load()
        {
            Engine.Reset();
            new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            new GameObject("Program").AddComponent<Program>();
            Engine.Step();
        }

        public static string Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "show":
                    return Show();
                case "tap":
                    return Tap(argument);
                case "type":
                    var split = argument.IndexOf(' ');
                    return split < 0 ? "usage: type PATH TEXT" : Type(argument.Substring(0, split), argument.Substring(split + 1));
                case "key":
                    if (!Enum.TryParse(argument, true, out KeyCode key))
                        return "unknown key: " + argument;
                    Input.PressKey(key);
                    Engine.Step();
                    return "";
                case "drag":
                    return Drag(argument);
                case "wait":
                    Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    return "";
                default:
                    return "unknown command: " + parts[0];
            }
        }

        // Every active text, button, toggle, image and input field, one a line, by path.
        public static string Show()
        {
            var output = new StringBuilder();
            foreach (var o in Active())
            {
                var path = PathOf(o);
                foreach (var text in o.GetComponents<Text>())
                    output.AppendLine(string.Format("{0}  \"{1}\"", path, text.text));
                foreach (var button in o.GetComponents<Button>())
                    output.AppendLine(string.Format("{0}  [button{1}]", path, Interactable(button) ? "" : ", disabled"));
                foreach (var toggle in o.GetComponents<Toggle>())
                    output.AppendLine(string.Format("{0}  [toggle {1}{2}]", path, toggle.isOn ? "on" : "off", Interactable(toggle) ? "" : ", disabled"));
                foreach (var image in o.GetComponents<Image>())
                    output.AppendLine(string.Format("{0}  [image]", path));
                foreach (var field in o.GetComponents<InputField>())
                    output.AppendLine(string.Format("{0}  [input \"{1}\"]", path, field.text));
            }
            return output.ToString().TrimEnd();
        }

        private static string Tap(string path)
        {
            var target = Find(path);
            if (target == null)
                return "not found: " + path;
            var button = target.GetComponents<Button>().FirstOrDefault();
            var toggle = target.GetComponents<Toggle>().FirstOrDefault();
            Selectable selectable = (Selectable)button ?? toggle;
            if (selectable == null)
                return "nothing to tap: " + path;
            if (!Interactable(selectable))
                return "not interactable: " + path;
            if (button != null)
                button.onClick.Invoke();
            else
                toggle.isOn = !toggle.isOn;
            Engine.Step();
            return "";
        }

        private static string Type(string path, string text)
        {
            var field = Find(path)?.GetComponents<InputField>().FirstOrDefault();
            if (field == null)
                return "no input field: " + path;
            if (!Interactable(field))
                return "not interactable: " + path;
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            Engine.Step();
            return "";
        }

        // A pointer held down along the points, a frame each, then released.
        private static string Drag(string argument)
        {
            var points = new List<Vector3>();
            foreach (var word in argument.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                var xy = word.Split(',');
                if (xy.Length != 2)
                    return "usage: drag X,Y X,Y ...";
                points.Add(new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f));
            }
            if (points.Count == 0)
                return "usage: drag X,Y X,Y ...";
            foreach (var point in points)
            {
                Input.SetPointer(point, true);
                Engine.Step();
            }
            Input.SetPointer(points[points.Count - 1], false);
            Engine.Step();
            return "";
        }

        // The first active object (in tree order) whose path ends with the given path.
        private static GameObject Find(string path)
        {
            var wanted = path.Trim('/').Split('/');
            return Active().FirstOrDefault(o =>
            {
                var names = PathOf(o).Split('/');
                return names.Length >= wanted.Length && names.Skip(names.Length - wanted.Length).SequenceEqual(wanted);
            });
        }

        // Active objects in tree order, leaving out what a fully transparent canvas group hides.
        private static IEnumerable<GameObject> Active()
        {
            var stack = new Stack<Transform>(Engine.Roots.Where(o => o.activeSelf).Select(o => o.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (var i = t.childCount - 1; i >= 0; i--)
                    if (t.GetChild(i).gameObject.activeSelf && !t.GetChild(i).GetComponents<CanvasGroup>().Any(g => g.alpha <= 0f))
                        stack.Push(t.GetChild(i));
            }
        }

        // Names without the instance number that the views append, e.g. "Splash (1234)" -> "Splash".
        private static string PathOf(GameObject o)
        {
            var names = new List<string>();
            for (var t = o.transform; t != null; t = t.parent)
                names.Insert(0, Regex.Replace(t.name, @" \(-?\d+\)$", ""));
            return string.Join("/", names);
        }

        // A selectable takes input when it and every canvas group above it are interactable.
        private static bool Interactable(Selectable selectable)
        {
            if (!selectable.interactable)
                return false;
            for (var t = selectable.transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (!group.interactable || !group.blocksRaycasts)
                        return false;
            return true;
        }
    }
}
