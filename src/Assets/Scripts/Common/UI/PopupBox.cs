/*
 * Builds a modal popup from the popupBox prefab, stores its child parts in a name-keyed
 * dictionary, and animates it open and closed. Awake looks up the parts and wires the outer,
 * negative and affirmative buttons. Start picks which buttons show for the popup type, snaps the
 * viewport to 64 by 64, hides the content and calls Expand. Clicking either option calls
 * Eliminate, which disables the options, runs Collapse and schedules Terminate one second later.
 * Each animation runs as a coroutine stored in _routines under its own key, so starting one stops
 * the earlier run of the same kind.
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
    public class PopupBox : ViewBackup
    {
        /// <summary>
        /// Polar shows both option buttons; Confirm shows only the affirmative one, as chosen in
        /// Start.
        /// </summary>
        public enum Type { Polar = 0, Confirm = 1 }

        /// <summary>
        /// Child components keyed as "Path@Type" and filled in Awake; the accessor properties cast
        /// entries back to their concrete type.
        /// </summary>
        protected Dictionary<string, Component> _components;
        /// <summary>
        /// Running animation coroutines keyed by kind (Expand, Collapse, Resize, Rescale), kept so
        /// a new run of a kind can stop the old one.
        /// </summary>
        protected Dictionary<string, IEnumerator> _routines;
        /// <summary>
        /// Option buttons keyed "Negative" and "Affirmative", filled by FindOptions.
        /// </summary>
        protected Dictionary<string, Button> _options;

        /// <summary>
        /// Read only in Start, so it must be set before the popup's first frame to take effect.
        /// </summary>
        public Type type = Type.Polar;

        /// <summary>
        /// Adds the component to the new instance; AddComponent runs Awake at once on an active
        /// object, so the parts are cached by the time this returns.
        /// </summary>
        public static PopupBox Create()
        {
            var prefab = Resources.Load("Layouts/Common/popupBox");
            var o = GameObject.Instantiate(prefab) as GameObject;
            o.name = "PopupBox";
            return o.AddComponent<PopupBox>();
        }

        public Button negative { get { return this._options["Negative"]; } }
        public Button affirmative { get { return this._options["Affirmative"]; } }
        /// <summary>
        /// Returns the same button as affirmative; the Confirm type only hides the negative button.
        /// </summary>
        public Button confirm { get { return this._options["Affirmative"]; } }

        public Image solid
        {
            get
            {
                return this._components["Solid@Image"] as Image;
            }
        }
        public Text subject
        {
            get
            {
                return this._components["Subject@Text"] as Text;
            }
        }
        public void SetSubject(string _subject)
        {
            this.subject.text = _subject;
        }
        public Text message
        {
            get
            {
                return this._components["Message@Text"] as Text;
            }
        }
        public void SetMessage(string _message)
        {
            this.message.text = _message;
            // A null or empty message hides the message object entirely instead of showing a blank
            // line.
            this.message.gameObject.SetActive(!string.IsNullOrEmpty(_message));
        }

        /// <summary>
        /// Called when the Outer button is clicked; OnDestroy clears it so the popup drops its
        /// reference to the handler.
        /// </summary>
        public Action outerclick;

        void OnDestroy()
        {
            this.outerclick = null;
        }

        /// <summary>
        /// Must run before Start and before any accessor, since every property and animation reads
        /// the dictionaries created here.
        /// </summary>
        protected new virtual void Awake()
        {
            this._components = new Dictionary<string, Component>();
            this._routines = new Dictionary<string, IEnumerator>();

            this._components.Add("Solid@Image", this.transform.Find<Image>("Solid"));
            this._components.Add("Outer@Button", this.transform.Find<Button>("Outer"));
            this._components.Add("Viewport@RectTransform", this.transform.Find<RectTransform>("Viewport"));
            this._components.Add("Window@RectTransform", this.transform.Find<RectTransform>("Viewport/Window"));
            this._components.Add("Window.Content@CanvasGroup", this.transform.Find<CanvasGroup>("Viewport/Window/Content"));
            this._components.Add("Header@RectTransform", this.transform.Find<RectTransform>("Viewport/Window/Content/Header"));
            this._components.Add("Subject@Text", this.transform.Find<Text>("Viewport/Window/Content/Header/Subject"));
            this._components.Add("Body@RectTransform", this.transform.Find<RectTransform>("Viewport/Window/Content/Body"));
            this._components.Add("Message@Text", this.transform.Find<Text>("Viewport/Window/Content/Body/Message"));
            this._components.Add("Options@RectTransform", this.transform.Find<RectTransform>("Viewport/Window/Content/Options"));

            (this._components["Outer@Button"] as Button).onClick.AddListener(() =>
            {
                Debug.Log("[PopupBox] Outer");
                // With no handler set, an outer click is only logged.
                if (this.outerclick != null)
                    this.outerclick();
            });
            // FindOptions must run before the next lines, which reach the buttons through
            // _options.
            this.FindOptions();

            // Turns the options on; Eliminate is what turns them off.
            this.affirmative.interactable = true;
            this.negative.interactable = true;
        }
        /// <summary>
        /// Both default buttons call Eliminate when clicked, so any listener a caller adds later
        /// runs in addition to closing the popup.
        /// </summary>
        protected virtual void FindOptions()
        {
            this._options = new Dictionary<string, Button>();
            
            var negative = this.transform.Find<Button>("Viewport/Window/Content/Options/Negative");
            negative.onClick.AddListener(() =>
            {
                Debug.Log("[PopupBox] Negative");
                this.Eliminate();
            });
            this._options.Add("Negative", negative);

            var affirmative = this.transform.Find<Button>("Viewport/Window/Content/Options/Affirmative");
            affirmative.onClick.AddListener(() =>
            {
                Debug.Log("[PopupBox] Affirmative");
                this.Eliminate();
            });
            this._options.Add("Affirmative", affirmative);
        }

        /// <summary>
        /// Runs on the first frame, after Awake and after any setup done between Create and that
        /// frame.
        /// </summary>
        protected virtual void Start()
        {
            switch (this.type)
            {
                case Type.Confirm:
                    this.affirmative.gameObject.SetActive(true);
                    this.negative.gameObject.SetActive(false);
                    break;
                case Type.Polar:
                    this.affirmative.gameObject.SetActive(true);
                    this.negative.gameObject.SetActive(true);
                    break;
            }

            // Snaps the viewport to 64 by 64 without animation and hides the content, so Expand
            // starts from a small empty box.
            this.Resize(new Vector2(64, 64));
            (this._components["Window.Content@CanvasGroup"] as CanvasGroup).alpha = 0;
            this.Expand();
        }

        public void Initialize()
        {

        }
        /// <summary>
        /// Stops only an Expand that is already running; a running Collapse uses another key and
        /// keeps going.
        /// </summary>
        public void Expand()
        {
            var routines = new string[] { "Expand" };
            foreach (var routine in routines)
            {
                if (!this._routines.ContainsKey(routine))
                    continue;
                this.StopCoroutine(this._routines[routine]);
                this._routines.Remove(routine);
            }

            this._routines.Add("Expand", this.Expander());
            this.StartCoroutine(this._routines["Expand"]);
        }
        /// <summary>
        /// Three 0.25-second stages: the viewport grows to the window's width at height 64, then to
        /// the window's full sizeDelta, then the content fades from its current alpha to 1.
        /// </summary>
        private IEnumerator Expander()
        {
            AudioPlayer.Play("SFX.PopupExpand");
            this.Resize(new Vector2((this._components["Window@RectTransform"] as RectTransform).sizeDelta.x, 64), 0.25f);
            yield return new WaitForSeconds(0.25f);
            this.Resize((this._components["Window@RectTransform"] as RectTransform).sizeDelta, 0.25f);

            yield return new WaitForSeconds(0.25f);
            var canvasGroup = this._components["Window.Content@CanvasGroup"] as CanvasGroup;
            var from = canvasGroup.alpha;
            var to = 1f;
            var duration = 0.25f;
            var time = 0f;
            // The loop ends after the first step where time passes duration; with duration 0.25
            // and 0.1-second frames, alpha is set at 0.1, 0.2 and 0.3.
            while (time <= duration)
            {
                time += Time.deltaTime;
                canvasGroup.alpha = Math.Linear(time, from, to, duration);
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Like Expand, this replaces only an earlier Collapse run.
        /// </summary>
        public void Collapse()
        {
            var routines = new string[] { "Collapse" };
            foreach (var routine in routines)
            {
                if (!this._routines.ContainsKey(routine))
                    continue;
                this.StopCoroutine(this._routines[routine]);
                this._routines.Remove(routine);
            }

            this._routines.Add("Collapse", this.Collapser());
            this.StartCoroutine(this._routines["Collapse"]);
        }
        /// <summary>
        /// Reverse of Expander: the content fades to 0, the viewport shrinks to the window's width
        /// at height 64, then to 64 by 64, then its scale goes to zero over 0.25 seconds.
        /// </summary>
        private IEnumerator Collapser()
        {
            var canvasGroup = this._components["Window.Content@CanvasGroup"] as CanvasGroup;
            var from = canvasGroup.alpha;
            var to = 0f; //Disappearing
            var duration = 0.25f;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                canvasGroup.alpha = Math.Linear(time, from, to, duration);
                yield return new WaitForEndOfFrame();
            }

            AudioPlayer.Play("SFX.PopupCollapse");
            this.Resize(new Vector2((this._components["Window@RectTransform"] as RectTransform).sizeDelta.x, 64), 0.25f);
            yield return new WaitForSeconds(0.25f);
            this.Resize(new Vector2(64, 64), 0.25f);
            yield return new WaitForSeconds(0.25f);
            this.Rescale(Vector2.zero, 0.25f);
        }

        /// <summary>
        /// Both Rescale and Resize act on the viewport, not on the popup root.
        /// </summary>
        private void Rescale(Vector2 value)
        {
            var rect = this._components["Viewport@RectTransform"] as RectTransform;
            rect.localScale = value;
        }
        /// <summary>
        /// A new call stops the running rescale, and Rescaler starts from the current scale.
        /// </summary>
        private void Rescale(Vector2 value, float duration)
        {
            var routines = new string[] { "Rescale" };
            foreach (var routine in routines)
            {
                if (!this._routines.ContainsKey(routine))
                    continue;
                this.StopCoroutine(this._routines[routine]);
                this._routines.Remove(routine);
            }

            this._routines.Add("Rescale", Rescaler(value, duration));
            this.StartCoroutine(this._routines["Rescale"]);
        }
        /// <summary>
        /// The start scale is read when the coroutine first runs, so an interrupted rescale
        /// continues from where the previous one stopped.
        /// </summary>
        private IEnumerator Rescaler(Vector2 value, float duration)
        {
            var rect = this._components["Viewport@RectTransform"] as RectTransform;
            var from = (Vector2)rect.localScale;
            var to = value;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                this.Rescale(Math.EaseOutQuad(time, from, to, duration));
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Sets width and height at once; the timed overload calls this on every frame.
        /// </summary>
        private void Resize(Vector2 value)
        {
            var rect = this._components["Viewport@RectTransform"] as RectTransform;
            rect.SetWidth(value.x);
            rect.SetHeight(value.y);
        }
        /// <summary>
        /// Expander and Collapser call this twice in a row; each call stops the earlier Resize, so
        /// only the latest target is pursued.
        /// </summary>
        private void Resize(Vector2 value, float duration)
        {
            var routines = new string[] { "Resize" };
            foreach (var routine in routines)
            {
                if (!this._routines.ContainsKey(routine))
                    continue;
                this.StopCoroutine(this._routines[routine]);
                this._routines.Remove(routine);
            }

            this._routines.Add("Resize", Resizer(value, duration));
            this.StartCoroutine(this._routines["Resize"]);
        }
        private IEnumerator Resizer(Vector2 value, float duration)
        {
            var rect = this._components["Viewport@RectTransform"] as RectTransform;
            var from = rect.sizeDelta;
            var to = value;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                this.Resize(Math.EaseOutQuad(time, from, to, duration));
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Disables every option so further clicks do nothing while the popup collapses; the
        /// one-second delay before Terminate equals the sum of Collapser's four 0.25-second stages.
        /// </summary>
        public override void Eliminate()
        {
            foreach (var option in this._options.Values)
                option.interactable = false;

            this.Collapse();
            this.Invoke("Terminate", 1);
        }
        /// <summary>
        /// Adds nothing to the base Terminate.
        /// </summary>
        public override void Terminate()
        {
            base.Terminate();
        }
    }
}
