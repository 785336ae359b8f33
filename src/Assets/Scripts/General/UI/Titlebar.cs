/*
 * Builds a title bar from a prefab and keeps its components in a string-keyed dictionary. It
 * starts parked at y 120 and slides between y 120 and y -120 over 0.5 s through Show and Hide.
 */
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
            // Only the clone is named; the caller must parent the returned component's object.
            return _clone.AddComponent<Titlebar>();
        }

        public Text Subject
        {
            get { return _components["Subject@Text"] as Text; }
        }

        /// <summary>
        /// Keys follow "Child@Type". Subject and both slide methods read this dictionary, so Awake
        /// must run before them.
        /// </summary>
        private void Awake()
        {
            _components = new Dictionary<string, Component>();
            _components.Add("Root@RectTransform", GetComponent<RectTransform>());
            _components.Add("Root@CanvasGroup", GetComponent<CanvasGroup>());
            _components.Add("Background@Image", transform.Find("Background").GetComponent<Image>());
            _components.Add("Subject@Text", transform.Find("Subject").GetComponent<Text>());
        }

        private void Start()
        {
            (_components["Root@RectTransform"] as RectTransform).anchoredPosition = new Vector2(0f, 120f);
        }

        [ContextMenu("Show")]
        public void Show()
        {
            var _rect = _components["Root@RectTransform"] as RectTransform;
            var _from = _rect.anchoredPosition;
            var _to = new Vector2(_from.x, -120f);
            // Each tween starts from the bar's current position and keeps its x, so calling Show
            // or Hide during a slide continues from where the bar is.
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
            var _rect = _components["Root@RectTransform"] as RectTransform;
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
