// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour): headless; lifecycle
// messages are found by name and run by Engine; objects made from a layout follow the placeholder rules of the contract.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string _name;
        internal bool dead;
        internal static void ResetIds() => nextId = 0;
        internal virtual Object Owner => this;
        public string name { get => Owner._name; set => Owner._name = value; }
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && dead;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) => (object)a == null ? (object)b == null || b.dead : (object)b == null ? a.dead : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => (object)o != null && !o.dead;
        internal Object Copy() { var o = (Object)MemberwiseClone(); o.id = ++nextId; o.dead = false; return o; }
        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if ((object)obj != null) Engine.doomed.Add((obj, Time.t + t)); }
        public static Object Instantiate(Object original) => Engine.Instantiate(original);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly RectTransform tr;
        internal bool self = true, asset, layout;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            tr = new RectTransform { go = this };
            comps.Add(tr);
            if (!asset) Engine.objects.Add(this);
        }
        public Transform transform => tr;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => self;
        public bool activeInHierarchy => !asset && self && ((object)tr.par == null || tr.par.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy) Engine.Activate(this, value);
        }

        // A primitive shape (Cube, Sphere...): here only a named object with a renderer.
        public static GameObject CreatePrimitive(PrimitiveType type) { var g = new GameObject(type.ToString()); g.AddComponent<Renderer>(); return g; }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            Engine.Attach(c);
            if (c is MonoBehaviour b && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        internal Component Find(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        // Layout placeholders: a concrete component missing on an object made from a layout is added on first look-up.
        Component Placeholder(Type type) => layout && type.IsSubclassOf(typeof(Component)) && !type.IsAbstract ? AddComponent(type) : null;
        public Component GetComponent(Type type) => Find(type) ?? Placeholder(type);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public bool TryGetComponent<T>(out T component) { component = (T)(object)Find(typeof(T)); return component != null; }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in comps) if (c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>() => (T)(object)(InChildren(typeof(T)) ?? Placeholder(typeof(T)));
        Component InChildren(Type type)
        {
            if (!self) return null;
            var c = Find(type);
            if (c) return c;
            foreach (var t in tr.kids) if ((c = t.go.InChildren(type))) return c;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal override Object Owner => (object)go != null ? go : this;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour b) Engine.EnabledChanged(b); }
        }
        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, on;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Named(methodName, new object[0]);
        public Coroutine StartCoroutine(string methodName, object value) => Named(methodName, new[] { value });
        Coroutine Named(string m, object[] args)
        {
            var mi = Engine.Method(GetType(), m, args.Length);
            if (mi == null) { Debug.LogError("Coroutine '" + m + "' couldn't be started!"); return null; }
            return Engine.StartRoutine(this, (IEnumerator)mi.Invoke(this, args), m);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.Stop(c => c.owner == this && c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.Stop(c => c == routine);
        public void StopCoroutine(string methodName) => Engine.Stop(c => c.owner == this && c.method == methodName);
        public void StopAllCoroutines() => Engine.Stop(c => c.owner == this);
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Inv { b = this, m = methodName, due = Time.t + time });
        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// Unlike Unity's ContextMenu attribute, which keeps the item name in its menuItem field, this
    /// attribute drops the name it is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }
}
