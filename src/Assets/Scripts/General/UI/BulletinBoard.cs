/*
 * A news list opened under Home. Start downloads a bulletin category feed tagged "zh" or "en" from
 * the language preference. For each item it clones the "Bulletin (Template)" object under the
 * scroll content and hands it the item's link, and each Bulletin then fetches and renders its own
 * post. Initialize makes the view transparent and fades it in with the Back button sliding in.
 * Back fades it out, returns to Home and schedules Terminate after one second.
 */
namespace Oblarel.Triangle.General.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using UnityEngine;
    using UnityEngine.UI;

    public class BulletinBoard : ViewBackup
    {
        //--------------------------------------------------------------------------------------------------------------
        // Fields
        //--------------------------------------------------------------------------------------------------------------

        public  Dictionary<string, Component>   components;
        /// <summary>
        /// Holds only "Back", which the slide tweens and Eliminate look up by that name.
        /// </summary>
        public  Dictionary<string, Button>      buttons;
        public  CanvasGroup                     canvasGroup;
        public  Image                           background;

        //--------------------------------------------------------------------------------------------------------------
        // Properties
        //--------------------------------------------------------------------------------------------------------------

        public Home home
        {
            get { return this.parent as Home; }
        }

        //--------------------------------------------------------------------------------------------------------------
        // Methods
        //--------------------------------------------------------------------------------------------------------------

        protected override void Awake()
        {
            base.Awake();

            this.background = this.transform.Find<Image>("Background");

            this.components = new Dictionary<string, Component>();
            // Insert reads the content entry by this exact key string, spelling included.
            this.components.Add("Root@CanvasGroup", this.gameObject.GetComponent<CanvasGroup>());
            this.components.Add("Bulletins.Content@RectTrasform", this.transform.Find<RectTransform>("Bulletins/Viewport/Content"));

            this.FindButtons();

            this.transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");
        }

        private void FindButtons()
        {
            this.buttons = new Dictionary<string, Button>();

            Button  button = this.transform.Find<Button>("Back");

            // The only button on this view.
            button.onClick.AddListener(() => this.OnBackClicked());

            this.buttons.Add("Back", button);
        }

        private void OnBackClicked()
        {
            string  method = string.Format("OnBackClicked ({0})", this.name);

            Debug.Log(method);

            this.Eliminate();

            AudioPlayer.Play("SFX.Click");
        }

        private IEnumerator Start()
        {
            // Chinese selects the "zh" tag. Every other language falls back to "en".
            Language    _lang = (Language)Preferences.Instance.language;

            string  languageCode = (_lang == Language.Chinese) ? "zh" : "en";

            string  _url = string.Format("https://news.example/category/bulletins/feed/?tag={0}", languageCode);

            WWW     _www = new WWW(_url);

            yield return _www;

            // On a download error nothing is inserted and the list stays empty without a message.
            if (!string.IsNullOrEmpty(_www.error))
            {
                yield break;
            }

            Debug.LogFormat("XmlReader.Create({0})", _url);

            using (XmlReader reader = XmlReader.Create(new StringReader(_www.text)))
            {
                // Reads the first link after each item and inserts bulletins in feed order.
                while (reader.ReadToFollowing("item"))
                {
                    reader.ReadToFollowing("link");

                    string  _uri = reader.ReadElementContentAsString();

                    this.Insert(_uri);
                }
            }
        }

        private void Insert(string _uri)
        {
            RectTransform   parent = this.components["Bulletins.Content@RectTrasform"] as RectTransform;

            // The template is looked up by name on every insert and cloned with worldPositionStays
            // false, so the clone keeps the content's local layout.
            Transform   template = parent.Find("Bulletin (Template)");
            GameObject  instance = Instantiate(template.gameObject);

            instance.transform.SetParent(parent, false);

            Bulletin    bulletin = instance.GetComponent<Bulletin>();

            // The object name carries the link, so each row is identifiable in the hierarchy.
            bulletin.name = string.Format("Bulletin[{0}]", _uri);
            // Set before SetActive(true) because Bulletin.Start, which runs on first enable,
            // builds its feed address from it.
            bulletin.uri = _uri;
            bulletin.gameObject.SetActive(true);
        }

        /// <summary>
        /// Starts fully transparent and fades in. Refresh has no body.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.Refresh();

            this.OnFade(0f);
            this.Show();
        }

        /// <summary>
        /// Both coroutines are stopped by name before starting so a show and a hide never overlap.
        /// </summary>
        public void Show()
        {
            this.StopCoroutine("DoShow");
            this.StopCoroutine("DoHide");
            this.StartCoroutine("DoShow");
        }

        private IEnumerator DoShow()
        {
            CanvasGroup _canvasGroup = this.components["Root@CanvasGroup"] as CanvasGroup;

            // Stopping the named tweens first keeps two tweens from driving the alpha or the
            // button together. The new ones start one frame later.
            iTween.StopByName(this.gameObject, "Alpha");
            iTween.StopByName(this.gameObject, "Back.Slide");

            yield return null;

            // Fading from the current alpha lets an interrupted hide reverse smoothly.
            iTween.ValueTo
            (
                this.gameObject,

                iTween.Hash
                (
                    "name", "Alpha",
                    "from", _canvasGroup.alpha,
                    "to", 1f,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInQuart,
                    "onupdate", "OnFade"
                ) // End of Hash
            ); // End of iTween.ValueTo

            RectTransform _rect = this.buttons["Back"].transform as RectTransform;

            Vector2 _from = _rect.anchoredPosition;
            // Slides Back to x = 0 and keeps its y.
            Vector2 _to = new Vector2(0f, _from.y);

            iTween.ValueTo
            (
                this.gameObject,

                iTween.Hash
                (
                    "name", "Back.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInOutCubic,
                    "onupdate", "OnBackSlide"
                ) // End of Hash
            ); // End of iTween.ValueTo
        }

        public void Hide()
        {
            this.StopCoroutine("DoShow");
            this.StopCoroutine("DoHide");
            this.StartCoroutine("DoHide");
        }

        private IEnumerator DoHide()
        {
            CanvasGroup canvasGroup = this.components["Root@CanvasGroup"] as CanvasGroup;

            iTween.StopByName(this.gameObject, "Alpha");
            iTween.StopByName(this.gameObject, "Back.Slide");

            yield return null;

            iTween.ValueTo
            (
                this.gameObject,

                iTween.Hash
                (
                    "name", "Alpha",
                    "from", canvasGroup.alpha,
                    "to", 0f,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInQuart,
                    "onupdate", "OnFade"
                ) // End of Hash
            ); // End of iTween.ValueTo

            RectTransform _rect = this.buttons["Back"].transform as RectTransform;

            Vector2 _from = _rect.anchoredPosition;
            // Sends Back off to x = -512 over 0.5 s while the view fades out.
            Vector2 _to = new Vector2(-512f, _from.y);

            iTween.ValueTo
            (
                this.gameObject,

                iTween.Hash
                (
                    "name", "Back.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInOutCubic,
                    "onupdate", "OnBackSlide"
                ) // End of Hash
            ); // End of iTween.ValueTo
        }

        /// <summary>
        /// The onupdate target for the alpha tween, also called directly from Initialize.
        /// </summary>
        private void OnFade(float _value)
        {
            CanvasGroup _canvasGroup = this.components["Root@CanvasGroup"] as CanvasGroup;

            _canvasGroup.alpha = _value;
        }

        private void OnBackSlide(Vector2 _value)
        {
            RectTransform _rect = this.buttons["Back"].transform as RectTransform;

            _rect.anchoredPosition = _value;
        }

        /// <summary>
        /// Called from Initialize but does nothing. The list is filled by Start instead.
        /// </summary>
        public void Refresh()
        {
            
        }

        /// <summary>
        /// Disables the buttons so nothing is clicked during the 0.5 s fade. It then hides, hands
        /// control back to Home and calls Terminate by name after 1 s.
        /// </summary>
        public override void Eliminate()
        {
            foreach (Button button in this.buttons.Values)
            {
                button.interactable = false;
            }

            this.Hide();

            this.home.Return();
            this.Invoke("Terminate", 1f);
        }
    }
}
