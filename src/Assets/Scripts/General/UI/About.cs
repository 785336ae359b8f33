/*
 * Runs a panel that fades its canvas group in when initialized and fades it out on close, while
 * sliding the Back button between x = 0 and x = -512. The two link buttons each log, open an
 * external page and play a sound. Back, like any other caller of Eliminate, disables every button,
 * starts the hide animation, hands control back to the parent Home and schedules Terminate one
 * second later. The animations are iTween value tweens named "Alpha" and "Back.Slide" that report
 * each step to OnFade and OnBackSlide.
 */
namespace Oblarel.Triangle.General.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using B2Engine;
    using System.Collections;
    using System.Collections.Generic;

    public class About : ViewBackup
    {
        /// <summary>
        /// Keyed by the child object names. Showing, Hiding and OnBackSlide look up "Back" here, so
        /// FindButtons must run in Awake before any of them.
        /// </summary>
        public Dictionary<string, UnityEngine.UI.Button> buttons;
        public UnityEngine.CanvasGroup canvasGroup;
        public UnityEngine.UI.Image background;
        /// <summary>
        /// Null when the parent view is not a Home.
        /// </summary>
        public Home home { get { return parent as Home; } }

        protected override void Awake()
        {
            base.Awake();
            canvasGroup = transform.GetComponent<UnityEngine.CanvasGroup>();
            background = transform.Find<UnityEngine.UI.Image>("Background");
            FindButtons();
            transform.Find<UnityEngine.UI.Text>("Back/Label").text = Localization.Get("Common.Back");
        }

        private void FindButtons()
        {
            buttons = new Dictionary<string, UnityEngine.UI.Button>();
            UnityEngine.UI.Button button = transform.Find<UnityEngine.UI.Button>("Link/Facebook");
            button.onClick.AddListener(OnFacebookClicked);
            buttons.Add("Facebook", button);
            button = transform.Find<UnityEngine.UI.Button>("Link/Twitter");
            button.onClick.AddListener(OnTwitterClicked);
            buttons.Add("Twitter", button);
            button = transform.Find<UnityEngine.UI.Button>("Back");
            button.onClick.AddListener(() =>
            {
                OnBackClicked();
            });
            buttons.Add("Back", button);
        }

        private void OnFacebookClicked()
        {
            var text = string.Format("OnFacebookClicked ({0})", name);
            Debug.Log(text);
            Application.OpenURL("https://www.facebook.com/ExamplePage");
            AudioPlayer.Play("SFX.CatchUp_01");
        }

        private void OnTwitterClicked()
        {
            var text = string.Format("OnTwitterClicked ({0})", name);
            Debug.Log(text);
            Application.OpenURL("https://twitter.com/ExampleStudio");
            AudioPlayer.Play("SFX.CatchUp_02");
        }

        private void OnBackClicked()
        {
            var text = string.Format("OnBackClicked ({0})", name);
            Debug.Log(text);
            AudioPlayer.Play("SFX.Click");
            Eliminate();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Alpha is set to 0 first because Showing's tween starts from the current alpha, so
            // the panel fades in from fully transparent.
            OnFade(0f);
            Show();
        }

        public void Show()
        {
            // The coroutines are started by name so these string-based StopCoroutine calls can
            // cancel them. A Show during Hiding stops the hide before restarting.
            StopCoroutine("Showing");
            StopCoroutine("Hiding");
            StartCoroutine("Showing");
        }

        IEnumerator Showing()
        {
            iTween.StopByName(gameObject, "Alpha");
            iTween.StopByName(gameObject, "Back.Slide");
            // Waits one frame after stopping the named tweens before starting new ones under the
            // same names.
            yield return null;
            // iTween calls OnFade by method name on each update, so renaming OnFade silently stops
            // the fade without a compile error.
            iTween.ValueTo(gameObject, iTween.Hash("name", "Alpha", "from", canvasGroup.alpha, "to", 1f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnFade"));
            var _rect = buttons["Back"].transform as RectTransform;
            var _from = _rect.anchoredPosition;
            var _to = new Vector2(0, _from.y);
            iTween.ValueTo(gameObject, iTween.Hash("name", "Back.Slide", "from", _from, "to", _to, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "OnBackSlide"));
        }

        public void Hide()
        {
            StopCoroutine("Showing");
            StopCoroutine("Hiding");
            StartCoroutine("Hiding");
        }

        IEnumerator Hiding()
        {
            iTween.StopByName(gameObject, "Alpha");
            iTween.StopByName(gameObject, "Back.Slide");
            yield return null;
            iTween.ValueTo(gameObject, iTween.Hash("name", "Alpha", "from", canvasGroup.alpha, "to", 0f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnFade"));
            var _rect = buttons["Back"].transform as RectTransform;
            var _from = _rect.anchoredPosition;
            // -512 moves the Back button off to the left while keeping its y. Showing brings it
            // back to x = 0.
            var _to = new Vector2(-512, _from.y);
            iTween.ValueTo(gameObject, iTween.Hash("name", "Back.Slide", "from", _from, "to", _to, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "OnBackSlide"));
        }

        void OnFade(float _value)
        {
            canvasGroup.alpha = _value;
        }

        void OnBackSlide(Vector2 _value)
        {
            var _rect = buttons["Back"].transform as RectTransform;
            _rect.anchoredPosition = _value;
        }

        public override void Eliminate()
        {
            // Buttons are disabled first so no click reaches them during the one-second exit.
            foreach (var button in buttons.Values)
            {
                button.interactable = false;
            }
            Hide();
            home.Return();
            // One second outlasts the 0.5 second hide tweens, so the panel has faded before
            // Terminate runs.
            Invoke("Terminate", 1f);
        }
    }
}
