// Stand-in for UnityEngine.UI ScrollRect, layout groups and LayoutElement: headless, plain state
// (nothing is laid out or scrolled; setting a normalized position fires onValueChanged when it changes).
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

        public float horizontalNormalizedPosition { get => _position.x; set => Scroll(new Vector2(value, _position.y)); }
        public float verticalNormalizedPosition { get => _position.y; set => Scroll(new Vector2(_position.x, value)); }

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
