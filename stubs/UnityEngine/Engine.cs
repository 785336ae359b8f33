// Stand-in for the Unity player loop (headless): Engine.Step runs one 1/30 s frame (Start, Update, coroutines, Invoke,
// FixedUpdate, LateUpdate, end of frame, Destroy); also Instantiate/Destroy and the lifecycle messages, found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>
        /// Each Step first starts behaviours that are awake and active, repeating until no more
        /// start. It then calls Update, resumes coroutines and runs due Invoke calls, followed by
        /// FixedUpdate and LateUpdate. After that it resumes end-of-frame coroutines and destroys
        /// every object whose Destroy is due. Lifecycle messages are found by name and arity
        /// through reflection, and an exception they throw is recorded rather than passed on.
        /// </summary>
        public const float FrameTime = 1f / 30;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        internal class Inv { public MonoBehaviour b; public string m; public double due; }
        internal static readonly List<Inv> invokes = new List<Inv>();
        static bool inFrame, inEof;

        public static event Action OnFrame;
        public static bool QuitRequested { get; internal set; }
        public static readonly List<Exception> Exceptions = new List<Exception>();   // exceptions thrown by game callbacks (logged, as Unity does)
        public static IEnumerable<GameObject> Roots => objects.FindAll(g => (object)g.tr.par == null);

        public static void Run(float seconds) { for (int i = Math.Max(1, (int)Math.Round(seconds * 30)); i > 0; i--) Step(); }

        public static void Step()
        {
            Bury();   // what the host did between frames (a tap) belongs to the last frame: its Destroy is done before the next
            Time.Advance();
            Input.Begin();
            inFrame = true;
            try
            {
                for (bool again = true; again;)
                {
                    again = false;
                    foreach (var b in behaviours.ToArray())
                        if (!b.started && b.awoken && !b.dead && b.isActiveAndEnabled)
                        {
                            b.started = again = true;
                            if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                        }
                }
                Each("Update");
                try { OnFrame?.Invoke(); } catch (Exception e) { Fail(e); }
                Resume(false);
                foreach (var i in invokes.ToArray())
                {
                    if (i.due > Time.t + 1e-6 || !invokes.Contains(i)) continue;
                    invokes.Remove(i);
                    Call(i.b, i.m);
                }
                // FixedUpdate runs exactly once per frame, after Update, coroutines and Invoke,
                // and not at all while timeScale is 0. Unity instead runs it on its own fixed
                // timestep, zero or more times per frame and before Update, so per-frame counts
                // and ordering against Update differ from Unity.
                if (Time.timeScale > 0) Each("FixedUpdate");
                Each("LateUpdate");
                inEof = true;
                Resume(true);
                Bury();
            }
            finally { inFrame = inEof = false; Input.End(); }
        }

        static void Bury()
        {
            for (List<(Object obj, double due)> now; (now = doomed.FindAll(d => d.due <= Time.t + 1e-6)).Count > 0;)
            {
                doomed.RemoveAll(d => d.due <= Time.t + 1e-6);
                foreach (var d in now) DestroyNow(d.obj);
            }
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if ((object)g.tr.par == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); Resources.cache.Clear();
            Object.ResetIds(); Time.Reset(); Input.Reset(); PlayerPrefs.Load();
            QuitRequested = false;
            Exceptions.Clear();
        }

        static void Each(string m)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && !b.dead && b.isActiveAndEnabled && Method(b.GetType(), m, 0) != null) Call(b, m);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        // The most-derived method of that name and arity, public or not, declared in the type or a base below MonoBehaviour.
        internal static MethodInfo Method(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var mi)) return mi;
            for (var t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { mi = m; break; }
            return methods[(type, name, argc)] = mi;
        }

        internal static object Call(MonoBehaviour b, string m, params object[] args)
        {
            var mi = Method(b.GetType(), m, args.Length);
            if (mi == null) return null;
            try { return mi.Invoke(b, args); }
            catch (TargetInvocationException e) { Fail(e.InnerException); return null; }
        }

        internal static void Fail(Exception e) { Exceptions.Add(e); Debug.LogException(e); }

        internal static void Attach(Component c) { if (c is MonoBehaviour b && !c.go.asset) behaviours.Add(b); }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (!b.on && !b.dead && b.isActiveAndEnabled) { b.on = true; Call(b, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour b) { if (b.on) { b.on = false; Call(b, "OnDisable"); } }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.go.activeInHierarchy) return;
            if (b.enabled) Wake(b); else Sleep(b);
        }

        // g's activeInHierarchy became `on`: wake or put to sleep its behaviours and those of its active children.
        internal static void Activate(GameObject g, bool on)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (g.activeInHierarchy != on) return;
                if (c is MonoBehaviour b && !b.dead) { if (on) Wake(b); else { Sleep(b); StopRoutines(b); } }
            }
            foreach (var t in g.tr.kids.ToArray()) if (t.go.self) Activate(t.go, on);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) { g.self = false; Activate(g, false); }
                g.tr.par?.kids.Remove(g.tr);
                Kill(g);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c) { Kill(c); c.go.comps.Remove(c); }
            else o.dead = true;
        }

        static void Kill(GameObject g)
        {
            foreach (var t in g.tr.kids.ToArray()) Kill(t.go);
            foreach (var c in g.comps.ToArray()) Kill(c);
            g.dead = true;
            objects.Remove(g);
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Sleep(b);
                StopRoutines(b);
                invokes.RemoveAll(i => ReferenceEquals(i.b, b));
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.dead = true;
        }

        // Instantiate: a GameObject (or a component's GameObject) is deep-copied with its children and components; references
        // into the copied hierarchy are re-pointed, UnityEvents start empty, and a game script's fields that Unity would not
        // serialize get the values of a fresh instance. Awake/OnEnable run on the copies. Other assets are copied.
        internal static Object Instantiate(Object original)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            if ((object)src == null) { var o = original.Copy(); o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneGo(src, null, map);
            root.name = src.name + "(Clone)";
            foreach (var c in map.Values) if (c is Component k && !(k is Transform)) Fix(k, map);
            if (root.activeInHierarchy) Activate(root, true);
            return map[original];
        }

        static GameObject CloneGo(GameObject s, GameObject parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { self = s.self, tag = s.tag, layout = s.layout };
            g.tr.CopyFrom(s.tr);
            if ((object)parent != null) { g.tr.par = parent.tr; parent.tr.kids.Add(g.tr); }
            map[s] = g;
            map[s.tr] = g.tr;
            foreach (var c in s.comps)
                if (!(c is Transform))
                {
                    var k = (Component)c.Copy();
                    k.go = g;
                    if (k is MonoBehaviour b) b.awoken = b.started = b.on = false;
                    g.comps.Add(k);
                    map[c] = k;
                    Attach(k);
                }
            foreach (var t in s.tr.kids) CloneGo(t.go, g, map);
            return g;
        }

        static void Fix(Component c, Dictionary<Object, Object> map)
        {
            object fresh = null;
            for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly != typeof(Object).Assembly && !((f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType)))
                        f.SetValue(c, f.GetValue(fresh ??= Activator.CreateInstance(c.GetType(), true)));
                    else f.SetValue(c, Remap(f.GetValue(c), map));
        }

        static bool Serialized(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Namespace?.StartsWith("UnityEngine") == true
            || (t.IsArray ? Serialized(t.GetElementType()) : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serialized(t.GetGenericArguments()[0])
                : t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true);

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);   // runtime listeners are not copied
                case Array a when a.Rank == 1:
                    a = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                    return a;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var n = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) n.Add(Remap(x, map));
                    return n;
                default: return v;
            }
        }
    }
}
