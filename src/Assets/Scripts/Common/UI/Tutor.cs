/*
 * Drives a UI element that has an animator: it caches its root RectTransform, CanvasGroup and
 * Animator, and moves or fades them at once or over time. Each timed Translate or Fade runs as a
 * coroutine stored in _routines under its kind. A new call stops the earlier run of that kind
 * while the other kind keeps running. The instant overloads are also the per-frame setters those
 * coroutines call.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using B2Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using Math = B2Engine.Math;

namespace Oblarel.Triangle.Common.UI
{
    public class Tutor : MonoBehaviour
    {
        private Dictionary<string, Component> _components;
        /// <summary>
        /// Running coroutines keyed "Translate" and "Fade".
        /// </summary>
        private Dictionary<string, IEnumerator> _routines;

        void Awake()
        {
            this._components = new Dictionary<string, Component>();
            this._routines = new Dictionary<string, IEnumerator>();
            this._components.Add("Root@RectTransform", this.gameObject.GetComponent<RectTransform>());
            this._components.Add("Root@CanvasGroup", this.gameObject.GetComponent<CanvasGroup>());
            this._components.Add("Root@Animator", this.gameObject.GetComponent<Animator>());
        }

        /// <summary>
        /// Hides the element instantly; Show fades it back in over one second.
        /// </summary>
        public void Initialize()
        {
            this.Fade(0);
        }

        [ContextMenu("Show")]
        public void Show()
        {
            this.Fade(1f, 1f);
        }
        [ContextMenu("Hide")]
        public void Hide()
        {
            this.Fade(0f, 1f);
        }
        /// <summary>
        /// Speak sets the animator's SpeechRate parameter to 1 and ShutUp sets it to 0.
        /// </summary>
        [ContextMenu("Speak")]
        public void Speak()
        {
            var animator = this._components["Root@Animator"] as Animator;
            animator.SetFloat("SpeechRate", 1f);
        }
        [ContextMenu("ShutUp")]
        public void ShutUp()
        {
            var animator = this._components["Root@Animator"] as Animator;
            animator.SetFloat("SpeechRate", 0f);
        }
        
        public void Translate(Vector3 value)
        {
            var rect = this._components["Root@RectTransform"] as RectTransform;
            rect.anchoredPosition3D = value;
        }
        /// <summary>
        /// A new call stops the running translate, and Translater reads the current position as its
        /// start, so movement continues from wherever the previous one stopped.
        /// </summary>
        public void Translate(Vector3 value, float duration)
        {
            var routines = new string[] { "Translate" };
            foreach (var routine in routines)
            {
                if (!this._routines.ContainsKey(routine))
                    continue;
                this.StopCoroutine(this._routines[routine]);
                this._routines.Remove(routine);
            }

            this._routines.Add("Translate", Translater(value, duration));
            this.StartCoroutine(this._routines["Translate"]);
        }
        private IEnumerator Translater(Vector3 value, float duration)
        {
            var rect = this._components["Root@RectTransform"] as RectTransform;
            var from = rect.anchoredPosition3D;
            var to = value;
            var time = 0f;
            // The loop ends after the first step past duration; with duration 1 and 0.4-second
            // frames, positions are set at 0.4, 0.8 and 1.2 seconds.
            while (time <= duration)
            {
                time += Time.deltaTime;
                this.Translate(Math.EaseOutQuad(time, from, to, duration));
                yield return new WaitForEndOfFrame();
            }
        }

        public void Fade(float value)
        {
            var canvasGroup = this._components["Root@CanvasGroup"] as CanvasGroup;
            canvasGroup.alpha = value;
        }
        public void Fade(float value, float duration)
        {
            var routines = new string[] { "Fade" };
            foreach (var routine in routines)
            {
                if (!this._routines.ContainsKey(routine))
                    continue;
                this.StopCoroutine(this._routines[routine]);
                this._routines.Remove(routine);
            }

            this._routines.Add("Fade", Fader(value, duration));
            this.StartCoroutine(this._routines["Fade"]);
        }
        /// <summary>
        /// Writes alpha through Fade(float) each frame, linearly from the alpha read when the
        /// coroutine starts.
        /// </summary>
        private IEnumerator Fader(float value, float duration)
        {
            var canvasGroup = this._components["Root@CanvasGroup"] as CanvasGroup;
            var from = canvasGroup.alpha;
            var to = value;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                this.Fade(Math.Linear(time, from, to, duration));
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
