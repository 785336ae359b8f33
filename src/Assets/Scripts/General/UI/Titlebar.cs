using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;

namespace Oblarel.Triangle.General.UI
{
    public class Titlebar : View
    {
        public static Titlebar Create()
        {
            var _prefab = Resources.Load("Layouts/General/Titlebar");
            var _clone = Instantiate(_prefab) as GameObject;
            _clone.name = "Titlebar";
            return _clone.AddComponent<Titlebar>();
        }

        public Text Subject
        {
            get { return pq["Subject@Text"] as Text; }
        }

        private void Awake()
        {
            pq = new Dictionary<string, Component>();
            pq.Add("Root@RectTransform", GetComponent<RectTransform>());
            pq.Add("Root@CanvasGroup", GetComponent<CanvasGroup>());
            pq.Add("Background@Image", transform.Find("Background").GetComponent<Image>());
            pq.Add("Subject@Text", transform.Find("Subject").GetComponent<Text>());
        }

        private void Start()
        {
            (pq["Root@RectTransform"] as RectTransform).anchoredPosition = new Vector2(0f, 120f);
        }

        [ContextMenu("Show")]
        public void Show()
        {
            var _rect = pq["Root@RectTransform"] as RectTransform;
            var _from = _rect.anchoredPosition;
            var _to = new Vector2(_from.x, -120f);
            var _tween = Tween.Create(gameObject, Easing.easeOutQuad, _from, _to, 0.5f);
            _tween.onValueChanged += (ValueType value) =>
            {
                var _value = (Vector2)value;
                _rect.anchoredPosition = _value;
            };
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            var _rect = pq["Root@RectTransform"] as RectTransform;
            var _from = _rect.anchoredPosition;
            var _to = new Vector2(_from.x, 120f);
            var _tween = Tween.Create(gameObject, Easing.easeOutQuad, _from, _to, 0.5f);
            _tween.onValueChanged += (ValueType value) =>
            {
                var _value = (Vector2)value;
                _rect.anchoredPosition = _value;
            };
        }
    }
}
