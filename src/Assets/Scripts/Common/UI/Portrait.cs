/*
 * A clickable portrait built from the Portrait prefab: it caches its root components, fades its
 * canvas group with B2Engine tweens, and drives animator states and a speech-rate parameter. Start
 * fades it in over ten seconds and plays the nervous pose, and clicks raise OnClicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using B2Engine;
using System;
using System.Collections.Generic;

namespace Oblarel.Triangle.Common.UI
{
    public class Portrait : View
    {
        public static Portrait Create()
        {
            var prefab = Resources.Load("Layouts/Common/Portrait");
            var o = GameObject.Instantiate(prefab) as GameObject;
            o.name = "Portrait";
            return o.AddComponent<Portrait>();
        }

        /// <summary>
        /// Fills the _components dictionary inherited from View with components on the root object;
        /// the button listener raises OnClicked with this portrait as sender.
        /// </summary>
        void Awake()
        {
            this._components = new Dictionary<string, Component>();
            this._components.Add("Root@RectTransform", this.gameObject.GetComponent<RectTransform>());
            this._components.Add("Root@CanvasGroup", this.gameObject.GetComponent<CanvasGroup>());
            this._components.Add("Root@Button", this.gameObject.GetComponent<Button>());
            this._components.Add("Root@Animator", this.gameObject.GetComponent<Animator>());

            (this._components["Root@Button"] as Button).onClick.AddListener(() => 
            {
                if (this.OnClicked != null)
                    this.OnClicked(this, EventArgs.Empty);
            });
        }

        void Start()
        {
            this.Fade(1f, 10f);
            this.Nervous();
        }

        /// <summary>
        /// ContextMenu lets each fade or pose be triggered from the inspector.
        /// </summary>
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
        /// Sets the animator's SpeechRate parameter to 1; ShutUp sets it back to 0.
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
        [ContextMenu("Nervous")]
        public void Nervous()
        {
            var animator = this._components["Root@Animator"] as Animator;
            animator.Play("Side-Idle-B", 0);
            animator.Play("Side-Stunned-A", 1);
            animator.Play("Side-Blink-A", 2);
        }
        [ContextMenu("Rejoice")]
        public void Rejoice()
        {
            var animator = this._components["Root@Animator"] as Animator;
            animator.Play("Side-Idle-A", 0);
            animator.Play("Side-Laugh-A", 1);
            animator.Play("Side-Blink-A", 2);
        }

        public event EventHandler OnClicked;
        /// <summary>
        /// A duration of 0 is still passed to a tween rather than setting alpha directly.
        /// </summary>
        public void Fade(float alpha)
        {
            this.Fade(alpha, 0);
        }
        /// <summary>
        /// Starts from the canvas group's current alpha, so a fade started mid-fade continues from
        /// the visible value; onValueChanged writes each tween value back.
        /// </summary>
        public void Fade(float alpha, float duration)
        {
            var canvasGroup = this._components["Root@CanvasGroup"] as CanvasGroup;
            var from = canvasGroup.alpha;
            var to = alpha;
            Tween.Create(this.gameObject, Easing.Linear, from, to, duration).onValueChanged = (value) => 
            {
                canvasGroup.alpha = (float)value;
            };
        }
    }
}
