/*
 * A screen under Home with Back and Save buttons. Initialize sets alpha to 0 and calls Show, which
 * fades in and slides both buttons to x = 0. Hide fades out and slides Save to x = 512 and Back to
 * x = -512. Save calls Preferences.Save. Back reloads preferences with Load, then calls Eliminate,
 * which hides the screen, calls home.Return and terminates after 1 s. Tweens are named "Alpha",
 * "Back.Slide" and "Save.Slide" so each can be stopped before it restarts.
 */
using B2Engine;
using Oblarel.Triangle.Common.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Oblarel.Triangle.General.UI
{
    public class Gallery : ViewBackup
    {
        public Home home
        {
            get
            {
                return this.parent as Home;
            }
        }

        // Game Objects
        public Dictionary<string, Button> buttons;
        public CanvasGroup canvasGroup;
        public Image background;

        protected override void Awake()
        {
            base.Awake();

            this.canvasGroup = this.transform.GetComponent<CanvasGroup>();

            this.background = this.transform.Find<Image>("Background");

            FindButtons();
        }

        private void FindButtons()
        {
            this.buttons = new Dictionary<string,Button>();

            Button _button = null;

            // Back
            _button = this.transform.Find<TextualButton>("Back");
            // The buttons are looked up as TextualButton. Showing, OnBackSlide and OnSaveSlide
            // cast the entries back to TextualButton for rectTransform, so these entries must stay
            // TextualButton.
            _button.onClick.AddListener(() =>
            {
                OnBackClicked();
            });
            this.buttons.Add("Back", _button);

            // Save
            _button = this.transform.Find<TextualButton>("Save");
            _button.onClick.AddListener(() =>
            {
                OnSaveClicked();
            });
            this.buttons.Add("Save", _button);
        }

        /// <summary>
        /// When Save button clicked, save the preferences.
        /// </summary>
        private void OnSaveClicked()
        {
            string _info = string.Format("OnSaveClicked ({0})", this.name);
            UnityEngine.Debug.Log(_info);

            Preferences.Instance.Save();
        }

        /// <summary>
        /// When Back button clicked, Revert all selections.
        /// </summary>
        private void OnBackClicked()
        {
            string _info = string.Format("OnBackClicked ({0})", this.name);
            UnityEngine.Debug.Log(_info);

            // Load runs before Eliminate, replacing in-memory changes not yet saved before the
            // screen closes.
            Preferences.Instance.Load();
            Eliminate();
        }

        public override void Initialize()
        {
            base.Initialize();

            Refresh();

            // Setting alpha to 0 before Show makes the fade always run 0→1 on first display.
            OnFade(0.0f);
            Show();
        }

        /// <summary>
        /// Show this instance.
        /// </summary>
        public void Show()
        {
            // Started by name so StopCoroutine(string) can stop them. Stopping both first lets
            // only one direction run.
            StopCoroutine("Showing");
            StopCoroutine("Hiding");
            StartCoroutine("Showing");
        }

        /// <summary>
        /// Showing.
        /// </summary>
        /// <returns>The show.</returns>
        IEnumerator Showing()
        {
            // Stops all three named tweens and waits one frame, so the new tweens start from the
            // current alpha and positions.
            iTween.StopByName(this.gameObject, "Alpha");
            iTween.StopByName(this.gameObject, "Save.Slide");
            iTween.StopByName(this.gameObject, "Back.Slide");
            yield return null;

            // Fade
            iTween.ValueTo
            (
                this.gameObject,
                iTween.Hash
                (
                    "name", "Alpha",
                    "from", this.canvasGroup.alpha,
                    "to", 1.0f,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.linear,
                    "onupdate", "OnFade"
                )
            );

            // Back.Slide
            RectTransform _rect = (buttons["Back"] as TextualButton).rectTransform;
            Vector2 _from = _rect.anchoredPosition;
            // Only x changes and y is kept. Example: after a finished Hide left Back at (-512, y),
            // it slides from x = -512 to 0 over 0.5 s with easeOutQuad.
            Vector2 _to = new Vector2(0.0f, _from.y);
            iTween.ValueTo
            (
                this.gameObject,
                iTween.Hash
                (
                    "name", "Back.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnBackSlide"
                )
            );

            // Save.Slide
            _rect = (buttons["Save"] as TextualButton).rectTransform;
            _from = _rect.anchoredPosition;
            _to = new Vector2(0.0f, _from.y);
            iTween.ValueTo
            (
                this.gameObject,
                iTween.Hash
                (
                    "name", "Save.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnSaveSlide"
                )
            );
        }

        /// <summary>
        /// Hide this instance.
        /// </summary>
        public void Hide()
        {
            StopCoroutine("Showing");
            StopCoroutine("Hiding");
            StartCoroutine("Hiding");
        }

        /// <summary>
        /// Hides the coroutine.
        /// </summary>
        /// <returns>The hiding.</returns>
        IEnumerator Hiding()
        {
            iTween.StopByName(this.gameObject, "Alpha");
            iTween.StopByName(this.gameObject, "Save.Slide");
            iTween.StopByName(this.gameObject, "Back.Slide");
            yield return null;

            // Fade
            iTween.ValueTo
            (
                this.gameObject,
                iTween.Hash
                (
                    "name", "Alpha",
                    "from", this.canvasGroup.alpha,
                    "to", 0.0f,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.linear,
                    "onupdate", "OnFade"
                )
            );

            // Save.Slide
            RectTransform _rect = this.buttons["Save"].GetComponent<RectTransform>();
            Vector2 _from = _rect.anchoredPosition;
            // Save goes 512 right and Back 512 left from where they stand now, so an interrupted
            // Show reverses from mid-slide.
            Vector2 _to = new Vector2(512.0f, _from.y);
            iTween.ValueTo
            (
                this.gameObject,
                iTween.Hash
                (
                    "name", "Save.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnSaveSlide"
                )
            );

            // Back.Slide
            _rect = this.buttons["Back"].GetComponent<RectTransform>();
            _from = _rect.anchoredPosition;
            _to = new Vector2(-512.0f, _from.y);
            iTween.ValueTo
            (
                this.gameObject,
                iTween.Hash
                (
                    "name", "Back.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnBackSlide"
                )
            );
        }

        void OnFade(float _value)
        {
            this.canvasGroup.alpha = _value;
        }

        /// <summary>
        /// iTween "onupdate" receivers that write the tweened Vector2 straight into each button's
        /// anchoredPosition.
        /// </summary>
        void OnBackSlide(Vector2 _value)
        {
            RectTransform _rect = (buttons["Back"] as TextualButton).rectTransform;
            _rect.anchoredPosition = _value;
        }

        void OnSaveSlide(Vector2 _value)
        {
            RectTransform _rect = (buttons["Save"] as TextualButton).rectTransform;
            _rect.anchoredPosition = _value;
        }

        public void Refresh()
        {
        }

        public override void Eliminate()
        {
            Hide();
            // Return is called at once, while the fade is still running. Terminate waits 1 s,
            // longer than the 0.5 s tweens.
            home.Return();
            Invoke("Terminate", 1.0f);
        }
    }
}
