// Stand-in for B2Engine's layout helpers: Anchor/Pivot presets and the RectTransform extensions that set
// anchors, pivot, margins and size as Unity's RectTransform does; the Transform extensions Find<T>/AddChild.
using System;
using UnityEngine;

namespace B2Engine
{
    // Unstretched axes anchor at the middle; each spelling the game uses is an alias.
    [Flags]
    public enum Anchor
    {
        MiddleCenter = 0, HStretch = 1, VStretch = 2, StretchAll = HStretch | VStretch,
        CENTER = MiddleCenter, MIDDLE_CENTER = MiddleCenter, FULL = StretchAll
    }

    public enum Pivot { MiddleCenter, MIDDLE_CENTER = MiddleCenter }

    public static class RectTransformExtensions
    {
        public static void SetAnchor(this RectTransform rect, Anchor anchor)
        {
            bool h = (anchor & Anchor.HStretch) != 0, v = (anchor & Anchor.VStretch) != 0;
            rect.anchorMin = new Vector2(h ? 0 : .5f, v ? 0 : .5f);
            rect.anchorMax = new Vector2(h ? 1 : .5f, v ? 1 : .5f);
        }

        // MiddleCenter is the only pivot the game names
        public static void SetPivot(this RectTransform rect, Pivot pivot) => rect.pivot = new Vector2(.5f, .5f);

        // distances from the anchors' edges, inward
        public static void SetMargin(this RectTransform rect, float left, float top, float right, float bottom)
        {
            rect.offsetMin = new Vector2(left, bottom);
            rect.offsetMax = new Vector2(-right, -top);
        }

        public static void SetHorizontalMargin(this RectTransform rect, float left, float right)
        {
            rect.offsetMin = new Vector2(left, rect.offsetMin.y);
            rect.offsetMax = new Vector2(-right, rect.offsetMax.y);
        }

        // as SetSizeWithCurrentAnchors: sizeDelta is the size minus the anchors' span of the parent
        public static void SetWidth(this RectTransform rect, float width) =>
            rect.sizeDelta = new Vector2(width - rect.rect.width + rect.sizeDelta.x, rect.sizeDelta.y);

        public static void SetHeight(this RectTransform rect, float height) =>
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height - rect.rect.height + rect.sizeDelta.y);
    }
}

namespace UnityEngine
{
    // B2Engine's, declared here: five game files call Find<T>/AddChild without `using B2Engine;`.
    public static class TransformExtensions
    {
        public static T Find<T>(this Transform transform, string path) where T : Component
        {
            var child = transform.Find(path);
            return child == null ? null : child.GetComponent<T>();
        }

        public static Transform AddChild(this Transform transform, Object prefab, string name = null)
        {
            var o = (GameObject)Object.Instantiate(prefab);
            o.transform.SetParent(transform, false);
            if (name != null) o.name = name;
            return o.transform;
        }
    }
}
