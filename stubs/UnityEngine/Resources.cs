// Stand-in for UnityEngine.Resources and the asset types (TextAsset, Sprite, Texture, Material, Font, AudioClip,
// AssetBundle): TextAssets from files under <app>/Resources, prefabs as blank layout templates, art as blank objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            // With no type given, the kind of asset is guessed from the files on disk and from the
            // path, whereas Unity loads whatever asset sits at that path.
            if (type == typeof(Object))
                type = FindFile(path, false) != null ? typeof(TextAsset) : path.StartsWith("Materials/", StringComparison.OrdinalIgnoreCase) ? typeof(Material) : typeof(GameObject);
            if (type.IsSubclassOf(typeof(Component))) return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out var o) && o) return o;
            return cache[key] = Make(type, path);
        }
        /// <summary>
        /// The path is treated as a single asset, so at most one object comes back, whereas Unity's
        /// LoadAll returns every asset in the folder or file at that path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { var a = Load<T>(path); return (object)a == null ? new T[0] : new[] { a }; }
        /// <summary>
        /// This looks in the same Resources folder as Load, whereas Unity's GetBuiltinResource
        /// reads the engine's own built-in assets.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object => Load<T>(path);
        /// <summary>
        /// Nothing is freed and the cache keeps every object it has loaded, unlike Unity, which
        /// unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        internal static Object Make(Type type, string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(TextAsset)) { var f = FindFile(path, false); return f == null ? null : new TextAsset(File.ReadAllText(f)) { name = name }; }
            if (type == typeof(GameObject)) return Template(path, name);
            var o = (Object)Activator.CreateInstance(type, true);
            // Such an object is named by the whole path, folders included, whereas a Unity asset
            // loaded this way is named by its file name alone.
            o.name = path;
            return o;
        }

        // A prefab: an inactive-in-scene template made from a layout, its root stretched over its parent (as a view's is);
        // `<path>.layout` lists "Child/Path: Type Type" lines ("!Child/Path" for an object that starts inactive, such as a
        // template the code clones and activates).
        static GameObject Template(string path, string name)
        {
            var g = new GameObject(name, true) { layout = true };
            g.tr.anchorMin = g.tr.sizeDelta = Vector2.zero;
            g.tr.anchorMax = Vector2.one;
            var file = FindFile(path, true);
            if (file != null)
                foreach (var raw in File.ReadAllLines(file))
                {
                    var line = raw.Trim();
                    if (line.Length == 0 || line[0] == '#') continue;
                    int i = line.IndexOf(':');
                    var p = (i < 0 ? line : line.Substring(0, i)).Trim();
                    bool off = p.StartsWith("!");
                    if (off) p = p.Substring(1);
                    var go = p.Length == 0 || p == "." ? g : g.tr.Find(p).gameObject;
                    if (off) go.self = false;
                    if (i >= 0)
                        foreach (var n in line.Substring(i + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        {
                            var t = TypeByName(n);
                            if (t == null) Debug.LogWarning("[Resources] unknown component " + n + " in " + file);
                            else if (go.Find(t) == null) go.AddComponent(t);
                        }
                }
            return g;
        }

        // A component type by simple name, preferring UnityEngine and UnityEngine.UI, else any loaded assembly.
        static Type TypeByName(string n)
        {
            if (types.TryGetValue(n, out var t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var x in all)
                    if (x != null && (x.Name == n || x.FullName == n) && x.IsSubclassOf(typeof(Component))
                        && (t == null || x.Namespace == "UnityEngine" || x.Namespace == "UnityEngine.UI")) t = x;
            }
            return types[n] = t;
        }

        // <app>/Resources/<path>.<ext>, matching names case-insensitively; a layout file or any other file.
        static string FindFile(string path, bool layout)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var segs = path.Split('/');
            for (int i = 0; dir != null && i < segs.Length - 1; i++)
                dir = Directory.Exists(dir) ? Array.Find(Directory.GetDirectories(dir), d => Same(Path.GetFileName(d), segs[i])) : null;
            if (dir == null || !Directory.Exists(dir)) return null;
            return Array.Find(Directory.GetFiles(dir), f => Same(Path.GetFileNameWithoutExtension(f), segs[^1])
                && (Path.GetExtension(f) == ".layout") == layout && Path.GetExtension(f) != ".meta");
        }
        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        /// <summary>
        /// The text is re-encoded as UTF-8 here, so a binary file or a file in another encoding
        /// does not round-trip, whereas Unity returns the file's raw bytes.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }
    public class Texture : Object { public virtual int width { get; set; } public virtual int height { get; set; } }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        Texture2D tex;
        public Texture2D texture => tex ??= new Texture2D { name = name };
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is ignored and no pivot is stored, whereas a sprite made by Unity
        /// keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { tex = texture, rect = rect, name = texture?.name };
    }
    public class Material : Object { public Texture mainTexture { get; set; } public int renderQueue { get; set; } }
    public class Font : Object { }
    public sealed class AudioClip : Object { }
    public class AssetBundle : Object
    {
        /// <summary>
        /// Any name yields a newly built object, made as Resources would make one from that path
        /// and not cached; Unity returns null for a name the bundle does not hold.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object => (T)Resources.Make(typeof(T), name);
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => new[] { LoadAsset<T>(name) };
    }
}
