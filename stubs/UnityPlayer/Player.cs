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

        // The first scene: the main camera and the scene root with Program (a canvas: the views under it cover the screen),
        // then its first frame.
        public static void Load()
        {
            Engine.Reset();
            new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            new GameObject("Program").AddComponent<Canvas>().gameObject.AddComponent<Program>();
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

        // Every active text, button, toggle, image and input field, one a line, by path; and where a rendered object is on screen.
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
                if (Camera.main != null && o.GetComponents<Renderer>().Any(r => !(r is ParticleSystemRenderer)))
                {
                    var p = Camera.main.WorldToViewportPoint(o.transform.position);
                    output.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}  @ {1:0},{2:0}", path, p.x * Screen.width, p.y * Screen.height));
                }
                foreach (var dropdown in o.GetComponents<Dropdown>())
                    output.AppendLine(string.Format("{0}  [dropdown {1}]", path, dropdown.value));
                foreach (var slider in o.GetComponents<Slider>())
                    output.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}  [slider {1}]", path, slider.value));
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

        // Text into an input field (a read-only one is only selected and left); an option's index into a dropdown,
        // a value into a slider.
        private static string Type(string path, string text)
        {
            var target = Find(path)?.GetComponents<Selectable>().FirstOrDefault(s => s is InputField || s is Dropdown || s is Slider);
            if (target == null)
                return "no input field: " + path;
            if (!Interactable(target))
                return "not interactable: " + path;
            if (target is Dropdown dropdown)
                dropdown.value = int.Parse(text);
            else if (target is Slider slider)
                slider.value = float.Parse(text, CultureInfo.InvariantCulture);
            else
            {
                var field = (InputField)target;
                if (!field.readOnly)
                    field.text = text;
                field.onEndEdit.Invoke(field.text);
            }
            Engine.Step();
            return "";
        }

        // A finger pressed on the first point, moved to each next one over a few frames, then lifted.
        private const int DragFrames = 4;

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
            Input.SetPointer(points[0], true);
            Engine.Step();
            for (var i = 0; i < points.Count; i++)
                for (var frame = 1; frame <= (i == 0 ? 1 : DragFrames); frame++)
                {
                    Input.SetPointer(Vector3.Lerp(points[Math.Max(i - 1, 0)], points[i], (float)frame / DragFrames), true);
                    Engine.Step();
                }
            Input.SetPointer(points[points.Count - 1], false);
            Engine.Step();
            return "";
        }

        // The first active object (in tree order) whose path ends with the given path; "PATH#N" takes the N-th one.
        private static GameObject Find(string path)
        {
            var nth = Regex.Match(path, @"#(\d+)$");
            var wanted = path.Substring(0, path.Length - nth.Length).Trim('/').Split('/');
            return Active().Where(o =>
            {
                var names = PathOf(o).Split('/');
                return names.Length >= wanted.Length && names.Skip(names.Length - wanted.Length).SequenceEqual(wanted);
            }).ElementAtOrDefault(nth.Success ? int.Parse(nth.Groups[1].Value) - 1 : 0);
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
            if (!selectable.interactable || !selectable.enabled)
                return false;
            for (var t = selectable.transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (!group.interactable || !group.blocksRaycasts)
                        return false;
            return true;
        }
    }
}
