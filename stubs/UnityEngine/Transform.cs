// Stand-in for UnityEngine.Transform/RectTransform: parenting, siblings, Find, local/world position, rotation and scale
// composed along the parent chain; RectTransform keeps anchors/pivot/sizeDelta/anchoredPosition and computes rect.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 ap;   // anchoredPosition3D: the position relative to the anchor reference point
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;
        internal Transform() { }
        internal virtual Vector2 Anchor => Vector2.zero;
        internal virtual void CopyFrom(Transform s) { ap = s.ap; lr = s.lr; ls = s.ls; }
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Transform parent { get => par; set => SetParent(value); }
        public Vector3 localPosition
        {
            get { var a = Anchor; return new Vector3(ap.x + a.x, ap.y + a.y, ap.z); }
            set { var a = Anchor; ap = new Vector3(value.x - a.x, value.y - a.y, value.z); }
        }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get
            {
                var p = localPosition;
                for (var t = par; (object)t != null; t = t.par) p = t.lr * Vector3.Scale(p, t.ls) + t.localPosition;
                return p;
            }
            set => localPosition = (object)par == null ? value : Div(Quaternion.Inverse(par.rotation) * (value - par.position), par.lossyScale);
        }
        public Quaternion rotation
        {
            get { var r = lr; for (var t = par; (object)t != null; t = t.par) r = t.lr * r; return r; }
            set => lr = (object)par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale { get { var s = ls; for (var t = par; (object)t != null; t = t.par) s = Vector3.Scale(s, t.ls); return s; } }
        public Vector3 forward => rotation * Vector3.forward;
        public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays) { ls = Div(ws, (object)p == null ? Vector3.one : p.lossyScale); rotation = wr; position = wp; }
            if (was != go.activeInHierarchy) Engine.Activate(go, !was);
        }

        // Path with '/'. On an object made from a layout, a missing child is created (each segment).
        public Transform Find(string name)
        {
            var t = this;
            foreach (var s in name.Split('/'))
            {
                Transform c = null;
                foreach (var k in t.kids) if (k.go.name == s) { c = k; break; }
                if ((object)c == null)
                {
                    if (!t.go.layout) return null;
                    var g = new GameObject(s, t.go.asset) { layout = true };
                    g.tr.SetParent(t, false);
                    c = g.tr;
                }
                t = c;
            }
            return t;
        }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        /// <summary>
        /// A root always reports index 0, and SetSiblingIndex leaves a root where it is, whereas
        /// Unity orders root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => (object)par == null ? 0 : par.kids.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if ((object)par == null) return;
            par.kids.Remove(this);
            par.kids.Insert(Mathf.Clamp(index, 0, par.kids.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => ap; set => ap = new Vector3(value.x, value.y, ap.z); }
        public Vector3 anchoredPosition3D { get => ap; set => ap = value; }
        static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public Vector2 offsetMin
        {
            get => anchoredPosition - Mul(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Mul(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Mul(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Mul(d, pivot); }
        }
        // The parent's rect; a root's parent is the screen, centred on the origin.
        Rect ParentRect => par is RectTransform p ? p.rect : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                Vector2 s;
                if ((object)par == null && go.Find(typeof(Canvas)) is Canvas c && c.renderMode != RenderMode.WorldSpace)
                    s = new Vector2(Screen.width / c.scaleFactor, Screen.height / c.scaleFactor);   // a root canvas covers the screen
                else { var r = ParentRect; s = Mul(new Vector2(r.width, r.height), anchorMax - anchorMin) + sizeDelta; }
                return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
            }
        }
        internal override Vector2 Anchor
        {
            get { var r = ParentRect; var a = anchorMin + Mul(anchorMax - anchorMin, pivot); return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y); }
        }
        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            var r = (RectTransform)s;
            anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta;
        }
    }
}
