/*
 * Drives a scrolling panel of five section views whose two navigation controls, a pagination strip
 * and a snap-to-element scroller, are kept in step through the enum Section, whose integer value
 * is used as the page index. Awake caches the root and child components in a string-keyed
 * dictionary that every other method reads from, so it must run before Initialize, Redirect, Show
 * or Hide. Initialize builds the sections under the scroll content and leaves the panel in its
 * hidden pose. Show and Hide run paired fade and move coroutines, tracked by name so that a new
 * call replaces any that are still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;
using B2Engine.UI;

namespace Oblarel.Triangle.General.UI
{
    public class Complex : ViewBackup
    {
        /// <summary>
        /// Keys follow "Object@Type"; lookups cast with as, so a missing component turns up later
        /// as a null dereference, not here.
        /// </summary>
        private Dictionary<string, Component> _components;
        /// <summary>
        /// Holds the running "Fade" and "Translate" enumerators so they can be stopped by
        /// reference.
        /// </summary>
        private Dictionary<string, IEnumerator> _routines;

        public Program program
        {
            get { return parent as Program; }
        }

        public Home home
        {
            get { return program.elements["Home"] as Home; }
        }

        protected override void Awake()
        {
            base.Awake();

            this._components = new Dictionary<string, Component>();
            this._components.Add("Root@RectTransform", gameObject.GetComponent<RectTransform>());
            this._components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
            this._components.Add("Root@ScrollRect", gameObject.GetComponent<ScrollRect>());
            this._components.Add("Root@SnapToElement", gameObject.GetComponent<SnapToElement>());
            this._components.Add("Pagination@Main", transform.Find<Pagination>("Pagination"));
            this._routines = new Dictionary<string, IEnumerator>();

            Pagination _pagination = _components["Pagination@Main"] as Pagination;
            // A user tap on a page forwards the index to Home as a Section and plays a click
            // sound.
            _pagination.onValueChanged = delegate(int value)
            {
                Section section = (Section)value;
                home.Redirect(section);
                AudioPlayer.Play("SFX.Click");
            };

            SnapToElement _snapToElement = _components["Root@SnapToElement"] as SnapToElement;
            // Swipe-driven snaps redirect the same way but without the click sound.
            _snapToElement.onValueChanged = delegate(int value)
            {
                Section section = (Section)value;
                home.Redirect(section);
            };
        }

        public override void Initialize()
        {
            // Call order sets the child order under the scroll content and therefore each
            // section's index, which has to match the Section value used by Redirect.
            this.AddSection<GameMode>(Resources.Load("Layouts/General/gameMode"));
            this.AddSection<Enhance>(Resources.Load("Layouts/General/enhance"));
            this.AddSection<Theme>(Resources.Load("Layouts/General/theme"));
            this.AddSection<Ranking>(Resources.Load("Layouts/General/ranking"));
            this.AddSection<Other>(Resources.Load("Layouts/General/other"));

            // Starts in the same state Hide ends in: fully transparent and offset 500 units along
            // z.
            this.Translate(new Vector3(0.0f, 0.0f, 500.0f));
            this.Fade(0.0f);
        }

        private void AddSection<T>(Object layout) where T : ViewBackup
        {
            ScrollRect _scrollRect = _components["Root@ScrollRect"] as ScrollRect;
            T _view = base.AddChild<T>(layout);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            _view.transform.SetParent(_scrollRect.content, false);
            _view.Initialize();
        }

        public void Redirect(Section section)
        {
            int index = (int)section;
            SnapToElement snapToElement = _components["Root@SnapToElement"] as SnapToElement;
            // Snaps to the page over 0.25 seconds, for example Section value 2 scrolls to the
            // third child.
            snapToElement.Snap(index, 0.25f);

            Pagination pagination = _components["Pagination@Main"] as Pagination;
            pagination.Select(index);
        }

        [ContextMenu("Show")]
        public void Show()
        {
            string[] _names = new string[] { "Fade", "Translate" };
            foreach (string _name in _names)
            {
                // Any earlier animation is stopped and its key removed first, since Dictionary.Add
                // throws on a duplicate key.
                if (!this._routines.ContainsKey(_name)) { continue; }
                base.StopCoroutine(this._routines[_name]);
                this._routines.Remove(_name);
            }

            // Each coroutine captures its start value when first stepped, so a Show that
            // interrupts Hide resumes from the current alpha and position.
            this._routines.Add("Fade", this.Fader(1.00f, 0.5f));
            this._routines.Add("Translate", this.Translater(Vector3.zero, 0.5f));
            StartCoroutine(this._routines["Fade"]);
            StartCoroutine(this._routines["Translate"]);
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            string[] _names = new string[] { "Fade", "Translate" };
            foreach (string _name in _names)
            {
                if (!this._routines.ContainsKey(_name)) { continue; }
                base.StopCoroutine(this._routines[_name]);
                this._routines.Remove(_name);
            }

            this._routines.Add("Fade", Fader(0.00f, 0.5f));
            this._routines.Add("Translate", Translater(new Vector3(0.0f, 0.0f, 500.0f), 0.5f));
            StartCoroutine(this._routines["Fade"]);
            StartCoroutine(this._routines["Translate"]);
        }

        private void Fade(float _alpha)
        {
            CanvasGroup _canvasGroup = _components["Root@CanvasGroup"] as CanvasGroup;
            _canvasGroup.alpha = _alpha;
        }

        private IEnumerator Fader(float _alpha, float _duration)
        {
            CanvasGroup _canvasGroup = _components["Root@CanvasGroup"] as CanvasGroup;
            float _from = _canvasGroup.alpha;
            float _to = _alpha;

            float _time = 0.00f;
            // Advances by frame time until elapsed time passes the duration, so the last step is
            // computed with a time at or beyond the duration.
            while (_time <= _duration)
            {
                _time += Time.deltaTime;
                Fade(Math.Linear(_time, _from, _to, _duration));
                yield return new WaitForEndOfFrame();
            }
        }

        private void Translate(Vector3 _value)
        {
            RectTransform _rect = _components["Root@RectTransform"] as RectTransform;
            _rect.anchoredPosition3D = _value;
        }

        private IEnumerator Translater(Vector3 _value, float _duration)
        {
            RectTransform _rect = _components["Root@RectTransform"] as RectTransform;
            Vector3 _from = _rect.anchoredPosition3D;
            Vector3 _to = _value;

            float _time = 0.00f;
            while (_time <= _duration)
            {
                _time += Time.deltaTime;
                // Same timing as Fader, but the position follows Math.EaseOutQuad instead of
                // Math.Linear.
                Translate(Math.EaseOutQuad(_time, _from, _to, _duration));
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
