/*
 * Drives a speech-bubble UI prefab. It caches the root, window, content and message components
 * from fixed child paths, then offers instant and animated setters for position, window size and
 * opacity. Each animated setter stops the earlier coroutine stored under the same key before
 * starting a new one, so at most one tween per property runs at a time. Tweens start from the
 * property's current value and advance once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using B2Engine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Common.UI
{
    public class BubbleBox : MonoBehaviour
    {
        /// <summary>
        /// Components keyed as child name @ type. Awake fills it, so every other member needs Awake
        /// to have run.
        /// </summary>
        Dictionary<string, Component> _components;
        /// <summary>
        /// Holds at most one enumerator per animated property; entries for finished tweens stay
        /// until the next call replaces them.
        /// </summary>
        Dictionary<string, IEnumerator> _routines;

        Text message { get { return _components["Message@Text"] as Text; } }

        public void SetMessage(string value)
        {
            message.text = value;
        }

        #region Native Handlers
        void Awake()
        {
            _components = new Dictionary<string, Component>();
            _routines = new Dictionary<string, IEnumerator>();

            _components.Add("Root@RectTransform", gameObject.GetComponent<RectTransform>());
            _components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());

            _components.Add("Viewport@RectTransform", transform.Find<RectTransform>("Viewport"));
            _components.Add("Window@RectTransform", transform.Find<RectTransform>("Viewport/Window"));
            _components.Add("Content@CanvasGroup", transform.Find<CanvasGroup>("Viewport/Window/Content"));

            _components.Add("Message@Text", transform.Find<Text>("Viewport/Window/Content/Message"));
        }
        
        #endregion

        /// <summary>
        /// Hides the bubble instantly, so a later Show fades it in from 0.
        /// </summary>
        public void Initialize()
        {
            Fade(0f);
        }

        [ContextMenu("Show")]
        public void Show()
        {
            Fade(1f, 1f);
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            Fade(0f, 1f);
        }

        public void Translate(Vector3 value)
        {
            var rect = _components["Root@RectTransform"] as RectTransform;
            rect.anchoredPosition3D = value;
        }

        /// <summary>
        /// The key loop stops and removes any earlier Translate routine; without the Remove,
        /// Dictionary.Add would throw on the duplicate key.
        /// </summary>
        public void Translate(Vector3 value, float duration)
        {
            string[] keys = new[]{ "Translate" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key)) continue;

                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }

            _routines.Add("Translate", Translater(value, duration));
            StartCoroutine(_routines["Translate"]);
        }

        private IEnumerator Translater(Vector3 value, float duration)
        {
            var rect = _components["Root@RectTransform"] as RectTransform;
            Vector3 from = rect.anchoredPosition3D, to = value;

            float time = 0f;
            // time is advanced before sampling, so the first frame already moves and the loop ends
            // on the first frame where time exceeds duration. A duration of 0 still produces one
            // sample.
            while (time <= duration)
            {
                time += Time.deltaTime;
                Translate(Math.EaseOutQuad(time, from, to, duration));

                yield return new WaitForEndOfFrame();
            }
        }

        public void Resize(Vector2 value)
        {
            var rect = _components["Window@RectTransform"] as RectTransform;
            rect.SetWidth(value.x);
            rect.SetHeight(value.y);
        }

        /// <summary>
        /// Takes a Vector3, but only x and y are used: Resizer casts the eased value back to
        /// Vector2.
        /// </summary>
        public void Resize(Vector3 value, float duration)
        {
            string[] keys = new[]{ "Resize" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key)) continue;

                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }

            _routines.Add("Resize", Resizer(value, duration));
            StartCoroutine(_routines["Resize"]);
        }

        private IEnumerator Resizer(Vector3 value, float duration)
        {
            var rect = _components["Window@RectTransform"] as RectTransform;
            // sizeDelta widens to a Vector3 with z 0, and the cast below drops the eased z.
            Vector3 from = rect.sizeDelta, to = value;

            float time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                Resize((Vector2)Math.EaseOutQuad(time, from, to, duration));

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Alpha is set on the root CanvasGroup, so it affects the whole bubble.
        /// </summary>
        public void Fade(float value)
        {
            var canvasGroup = _components["Root@CanvasGroup"] as CanvasGroup;
            canvasGroup.alpha = value;
        }

        public void Fade(float value, float duration)
        {
            string[] keys = new[]{ "Fade" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key)) continue;

                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }

            _routines.Add("Fade", Fader(value, duration));
            StartCoroutine(_routines["Fade"]);
        }

        private IEnumerator Fader(float value, float duration)
        {
            var canvasGroup = _components["Root@CanvasGroup"] as CanvasGroup;
            float from = canvasGroup.alpha, to = value;

            float time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                // Opacity eases linearly, unlike position and size.
                Fade(Math.Linear(time, from, to, duration));

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
