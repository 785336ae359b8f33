// Stand-in for UnityEngine.UI ScrollRect, layout groups and LayoutElement: headless, plain state (nothing is laid out;
// setting a normalized position fires onValueChanged when it changes; a pointer drag scrolls a ScrollRect, clamped, no inertia).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        RectTransform _content;
        Vector2 _position;

        // Until assigned, the child "Viewport/Content" if there is one (the hierarchy Unity gives a new Scroll View).
        public RectTransform content
        {
            get { if (_content == null) _content = transform.Find("Viewport/Content") as RectTransform; return _content; }
            set => _content = value;
        }

        /// <summary>
        /// The value is kept as given and reported to listeners at once. Unity's ScrollRect instead
        /// moves the content and fires onValueChanged later, from its LateUpdate.
        /// </summary>
        public float horizontalNormalizedPosition { get => _position.x; set => Scroll(new Vector2(value, _position.y)); }

        // A drag goes to the smallest shown ScrollRect whose screen rect (the screen is centred on the origin) holds the press;
        // while held, the pointer's move over the scrollable length (content minus the ScrollRect's rect) moves the position.
        static ScrollRect dragged;
        static int pressed;
        Vector3 last;

        Rect View => ((RectTransform)transform).rect;

        bool Holds(Vector3 m)
        {
            Rect r = View;
            var p = transform.position;
            if (!new Rect(p.x + r.x + Screen.width / 2f, p.y + r.y + Screen.height / 2f, r.width, r.height).Contains(m)) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>()) if (g.alpha <= 0 || !g.blocksRaycasts) return false;
            return true;
        }

        void Update()
        {
            Vector3 m = Input.mousePosition, d = m - last;
            last = m;
            if (Input.GetMouseButtonDown(0))
            {
                if (pressed != Time.frameCount) { pressed = Time.frameCount; dragged = null; }
                if (Holds(m) && (dragged == null || View.width * View.height < dragged.View.width * dragged.View.height)) dragged = this;
            }
            else if (dragged == this && Input.GetMouseButton(0) && content != null)
            {
                Rect v = View, c = content.rect;
                float w = c.width - v.width, h = c.height - v.height;
                Scroll(new Vector2(w > 0 ? Mathf.Clamp01(_position.x - d.x / w) : _position.x, h > 0 ? Mathf.Clamp01(_position.y - d.y / h) : _position.y));
            }
        }

        void Scroll(Vector2 p)
        {
            if (p.x == _position.x && p.y == _position.y) return;
            _position = p;
            onValueChanged.Invoke(p);
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }
}
