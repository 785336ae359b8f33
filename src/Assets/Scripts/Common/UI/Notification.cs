/*
 * Drives one sliding notification panel. The panel is parked 128 units above its anchor, slides in
 * over 0.5 s on Show, and counts down duration seconds. It then slides out and destroys itself.
 * Content is added by cloning named image or text templates inside the content area. Slides are
 * tracked by key in _routines so a new slide cancels a running one, and onTerminated lets an owner
 * react just before the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class Notification : MonoBehaviour
    {
        #region Accessiblity

        /// <summary>
        /// Seconds the panel stays after Show before it starts eliminating itself. With zero, the
        /// countdown ends inside the Show call and the panel slides straight back out.
        /// </summary>
        public float duration                                                 = 0f;

        Dictionary<string, Component>                   _components;
        Dictionary<string, IEnumerator>                 _routines;

        public Action onTerminated;

        #endregion

        #region Monobehaviors

        void Awake ()
        {
            _components = new Dictionary<string, Component>();
            _routines   = new Dictionary<string, IEnumerator>();

            _components.Add("Root@RectTransform",       gameObject.GetComponent<RectTransform>());
            _components.Add("Content@RectTransform",    transform.Find<RectTransform>("Viewport/Content"));
        }

        #endregion

        #region Initializers

        /// <summary>
        /// Places the panel at its hidden offset without animation; Awake must already have cached
        /// the root RectTransform.
        /// </summary>
        public void Initialize ()
        {
            Translate(new Vector2(0f, 128f));
        }

        [ContextMenu("Show")]
        public void Show ()
        {
            // The countdown starts together with the slide-in, so the 0.5-second slide counts
            // toward duration.
            Translate(new Vector2(0f, 0f), 0.5f);
            StartCoroutine(Countdown());
        }

        [ContextMenu("Hide")]
        public void Hide ()
        {
            Translate(new Vector2(0f, 128f), 0.5f);
        }

        #endregion

        #region Routines

        IEnumerator Countdown ()
        {
            // Time is clamped to duration, so the loop exits on the frame that reaches it instead
            // of overshooting.
            float time = 0f;
            while (time < duration)
            {
                time += Time.deltaTime;
                time = Mathf.Clamp(time, 0f, duration);
                yield return null;
            }

            Eliminate();
        }

        #endregion

        #region Setters

        public void Translate (Vector3 value)
        {
            var root = _components["Root@RectTransform"] as RectTransform;
            root.anchoredPosition3D = value;
        }

        public void Translate (Vector3 value, float duration)
        {
            // Any running slide is stopped and removed first. Otherwise two coroutines would write
            // the position every frame, and Add would throw on the duplicate key.
            var routines = new string[] { "Translate" };
            foreach (var key in routines)
            {
                if (_routines.ContainsKey(key))
                {
                    StopCoroutine(_routines[key]);
                    _routines.Remove(key);
                }
            }

            _routines.Add("Translate", Translater(value, duration));
            StartCoroutine(_routines["Translate"]);
        }

        /// <summary>
        /// Starts from wherever the panel is now, so an interrupted slide continues toward the new
        /// target from its current position.
        /// </summary>
        IEnumerator Translater (Vector3 value, float duration)
        {
            var rect = _components["Root@RectTransform"] as RectTransform;
            var from = rect.anchoredPosition3D;
            var to = value;

            float time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                Translate(B2Engine.Math.EaseOutQuad(time, from, to, duration)); 
                yield return new WaitForEndOfFrame();
            }
        }

        public void Insert (Sprite image)
        {
            var layout = _components["Content@RectTransform"] as Transform;

            // Each call clones the named template and activates the clone, leaving the template
            // itself untouched for later inserts.
            var support = layout.Find("Image (Template)");
            var go = GameObject.Instantiate(support.gameObject);
            go.transform.SetParent(layout, false);
            go.gameObject.SetActive(true);

            go.GetComponent<Image>().sprite = image;

            // Set size
            var element = go.GetComponent<LayoutElement>();
            // The layout element is fixed to the sprite's pixel rect with no flexible space, so a
            // 64 by 32 sprite takes exactly 64 by 32 units in the content layout.
            element.preferredWidth = image.rect.width;
            element.preferredHeight = image.rect.height;
            element.flexibleWidth = 0f;
            element.flexibleHeight = 0f;
        }

        public void Insert (string text)
        {
            var layout = _components["Content@RectTransform"] as Transform;

            var support = layout.Find("Text (Template)");
            var _object = GameObject.Instantiate(support.gameObject);
            _object.transform.SetParent(layout, false);
            _object.gameObject.SetActive(true);

            _object.GetComponent<Text>().text = text;
        }

        #endregion

        #region Eliminators

        [ContextMenu("Eliminate")]
        public void Eliminate ()
        {
            StartCoroutine(Eliminater());
        }

        /// <summary>
        /// Waits the same 0.5 seconds as the hide slide, so the panel is out of view before it is
        /// destroyed.
        /// </summary>
        IEnumerator Eliminater ()
        {
            Hide();
            yield return new WaitForSeconds(0.5f);
            Terminate();
        }

        [ContextMenu("Terminate")]
        void Terminate ()
        {
            // The callback runs before Destroy and is cleared so it fires only once.
            if (onTerminated != null)
            {
                onTerminated();
                onTerminated = null;
            }

            Destroy(gameObject);
        }

        #endregion
    }
}
