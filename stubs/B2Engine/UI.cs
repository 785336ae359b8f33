// Stand-in for B2Engine.UI's Pagination (page markers) and SnapToElement (a horizontal ScrollRect that
// settles on the nearest page when the user lets go, and reports the page change): headless.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace B2Engine.UI
{
    // The page markers are the child Toggles; turning one on is the user choosing that page.
    public class Pagination : MonoBehaviour
    {
        public Action<int> onValueChanged;
        int _index;

        void Start()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                int page = i;
                var toggle = transform.GetChild(i).GetComponent<Toggle>();
                if (toggle != null) toggle.onValueChanged.AddListener(on =>
                {
                    if (!on || page == _index) return;
                    Select(page);
                    onValueChanged?.Invoke(page);
                });
            }
            Select(_index);
        }

        public void Select(int index)
        {
            _index = index;
            for (int i = 0; i < transform.childCount; i++)
            {
                var toggle = transform.GetChild(i).GetComponent<Toggle>();
                if (toggle != null) toggle.isOn = i == index;
            }
        }
    }

    // The pages are the active children of the ScrollRect's content, each as wide as the ScrollRect (the content as wide as
    // they are), equally spaced along its horizontal normalized position. Snap/Next/Prev move there (easing out); a scroll
    // the user made (the position moved by someone else) settles on the nearest page once the pointer is up, and reports
    // it if it changed.
    public class SnapToElement : MonoBehaviour
    {
        public Action<int> onValueChanged;
        int _index;
        float _from, _to, _time, _duration = -1, _set;

        ScrollRect Scroll => GetComponent<ScrollRect>();

        int Count
        {
            get
            {
                var content = Scroll.content;
                int n = 0;
                if (content != null)
                    for (int i = 0; i < content.childCount; i++) if (content.GetChild(i).gameObject.activeSelf) n++;
                return n;
            }
        }

        public void Snap(int index, float duration = 0)
        {
            int n = Count;
            _index = n > 0 ? System.Math.Clamp(index, 0, n - 1) : index;
            _from = Scroll.horizontalNormalizedPosition;
            _to = n > 1 ? _index / (float)(n - 1) : 0;
            _time = 0;
            _duration = duration;
            if (duration <= 0) { Set(_to); _duration = -1; }
        }

        public void Next() => Snap(_index + 1, .25f);
        public void Prev() => Snap(_index - 1, .25f);

        void Set(float position) => Scroll.horizontalNormalizedPosition = _set = position;

        void Update()
        {
            Scroll.content?.SetWidth(Count * ((RectTransform)transform).rect.width);
            if (_duration >= 0)
            {
                _time += Time.deltaTime;
                Set(_from + (_to - _from) * Math.Ease(Easing.QuadOut, Math.Progress(_time, _duration)));
                if (_time >= _duration) _duration = -1;
                return;
            }
            float p = Scroll.horizontalNormalizedPosition;
            int n = Count, last = _index;
            if (p == _set || n < 2 || Input.GetMouseButton(0)) return;
            Snap((int)MathF.Round(System.Math.Clamp(p, 0, 1) * (n - 1)), .25f);
            if (_index != last) onValueChanged?.Invoke(_index);
        }
    }
}
