/*
 * Shows a ranked chart of custom components, with All and Monthly period tabs and a Back button.
 * Awake caches the canvas group, the chart content transform and the buttons, and localizes the
 * labels. Initialize then creates ten ranking boxes, starts the view transparent, fades it in and
 * selects All. Selecting a period recolors the tabs and calls the virtual Refresh, which is empty
 * here. The two OnReceiveTopComponents handlers either fill the boxes from results or offer a
 * retry. Eliminate fades out, returns to Home and terminates the view a second later.
 */
using UnityEngine;
using Transform = UnityEngine.Transform;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using B2Engine;
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.General.UI.Shared;
using Oblarel.Triangle.Models;
using Oblarel.Triangle.Net;

namespace Oblarel.Triangle.General.UI
{
    public class HitChart : ViewBackup
    {
        /// <summary>
        /// FindTransforms and FindButtons fill these during Awake. Other members read them by fixed
        /// keys (Chart.Content, Back, All, Monthly), so an override must keep those keys.
        /// </summary>
        public Dictionary<string, Transform> transforms;
        public Dictionary<string, Button> buttons;

        /// <summary>
        /// After Initialize this holds ten boxes in rank order: the first uses the extended layout
        /// and the other nine the regular one.
        /// </summary>
        public List<CustomComponentBox> customComponentBoxes;

        public CanvasGroup canvasGroup;
        public Image background;

        /// <summary>
        /// This holds the last period chosen by a tab, and it becomes All once Initialize runs.
        /// </summary>
        public Period period;

        public HitChart() : base()
        {

        }

        /// <summary>
        /// This is null unless the parent is a Home; the error popup and Eliminate both rely on it.
        /// </summary>
        public Home home
        {
            get { return this.parent as Home; }
        }

        protected override void Awake()
        {
            base.Awake();

            customComponentBoxes = new List<CustomComponentBox>();

            canvasGroup = this.GetComponent<CanvasGroup>();
            background = this.transform.Find<Image>("Background");

            // Both must run before anything reads transforms or buttons. They are virtual, so an
            // override that drops an entry breaks every lookup that expects it.
            FindTransforms();
            FindButtons();

            this.transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");
            this.transform.Find<Text>("Categories/All/Text").text = Localization.Get("Common.All");
            this.transform.Find<Text>("Categories/Monthly/Text").text = Localization.Get("Common.Monthly");
        }

        protected virtual void FindTransforms()
        {
            transforms = new Dictionary<string, Transform>();

            Transform chartContent = this.transform.Find("Chart/Viewport/Content");
            transforms.Add("Chart.Content", chartContent);
        }

        protected virtual void FindButtons()
        {
            buttons = new Dictionary<string, Button>();

            // Back //
            Button backButton = this.transform.Find<Button>("Back");
            backButton.onClick.AddListener(OnBackClicked);
            buttons.Add("Back", backButton);

            // All //
            TextualButton allButton = this.transform.Find<TextualButton>("Categories/All");
            allButton.onClick.AddListener(OnAllClicked);
            buttons.Add("All", allButton);

            // Monthly //
            TextualButton monthlyButton = this.transform.Find<TextualButton>("Categories/Monthly");
            monthlyButton.onClick.AddListener(OnMonthlyClicked);
            buttons.Add("Monthly", monthlyButton);
        }

        protected void OnBackClicked()
        {
            string text = string.Format("OnBackClicked ({0})", this.name);
            Debug.Log(text);

            AudioPlayer.Play("SFX.Click");
            // This calls this class's Eliminate, which hides the view and returns to Home instead
            // of terminating at once.
            this.Eliminate();
        }

        protected void OnAllClicked()
        {
            string text = string.Format("OnAllClicked ({0})", this.name);
            Debug.Log(text);

            // The period is stored before Refresh runs, so Refresh sees the new choice.
            this.OnPeriodSelected(Period.All);
            this.Refresh();

            AudioPlayer.Play("SFX.Click");
        }

        protected void OnMonthlyClicked()
        {
            string text = string.Format("OnMonthlyClicked ({0})", this.name);
            Debug.Log(text);

            this.OnPeriodSelected(Period.Monthly);
            this.Refresh();

            AudioPlayer.Play("SFX.Click");
        }

        protected void OnPeriodSelected(Period _period)
        {
            period = _period;

            Color32 colorNormal = new Color32(128, 128, 128, 255);
            Color32 colorEnabled = new Color32(255, 128, 0, 255);
            (buttons["All"] as TextualButton).text.color = (_period == Period.All) ? colorEnabled : colorNormal;
            (buttons["Monthly"] as TextualButton).text.color = (_period == Period.Monthly) ? colorEnabled : colorNormal;
        }

        /// <summary>
        /// This is empty here. It runs on each tab click, on the initial All selection in
        /// Initialize and on the error popup's retry.
        /// </summary>
        protected virtual void Refresh()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // The boxes must exist before OnAllClicked triggers a Refresh whose results fill them.
            CreateCustomComponentBoxes();

            // Alpha is forced to 0 so that Show's fade starts from fully transparent.
            this.OnFade(0f);
            this.Show();
            this.OnAllClicked();
        }

        protected void OnReceiveTopComponentsSucceed(CustomComponent[] _ccModels)
        {
            Debug.Log("Top Components Received.");

            // The loop walks the boxes, not the results. With 4 models, boxes 0 to 3 get ranks 1
            // to 4 and boxes 4 to 9 are hidden; any model past the tenth is ignored.
            for (int a = 0; a < customComponentBoxes.Count; a++)
            {
                CustomComponentBox ccBox = customComponentBoxes[a];

                if (a > _ccModels.Length - 1)
                {
                    ccBox.gameObject.SetActive(false);
                }
                else
                {
                    CustomComponent ccModel = _ccModels[a];
                    ccBox.Overwrite(ccModel);
                    ccBox.gameObject.SetActive(true);

                    int index = a + 1;
                    ccBox.Assign(index);
                }
            }
        }

        protected void OnReceiveTopComponentsErrored(string _error)
        {
            // This adds a polar popup under Home, and its affirmative button reruns Refresh to
            // retry.
            PopupBox popupBox = this.home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            popupBox.type = PopupBox.Type.Polar;
            popupBox.Initialize();
            popupBox.affirmative.onClick.AddListener(() =>
            {
                this.Refresh();
            });
            popupBox.SetSubject("Connection - Error");
            popupBox.SetMessage("Retry?");
        }

        private void CreateCustomComponentBoxes()
        {
            Transform contentTransform = transforms["Chart.Content"];

            CustomComponentBox ccBox;
            // The same placeholder model, with an empty id and type -1, is passed to all ten boxes
            // until results overwrite them.
            CustomComponent ccModel = new CustomComponent();
            ccModel.id = string.Empty;
            ccModel.type = -1;
            ccModel.thumbnail = "[AssetBundle]classic-thumbnails/visual[0]";

            ccBox = CreateCustomComponentBoxExtended(ccModel);
            // Each box is built under this view with local layout and then moved into the scroll
            // content; SetParent without a second argument keeps the world position.
            ccBox.transform.SetParent(contentTransform);
            customComponentBoxes.Add(ccBox);

            // Nine regular boxes follow the extended one, which gives ten ranks in total.
            for (int a = 0; a < 9; a++)
            {
                ccBox = CreateCustomComponentBox(ccModel);
                ccBox.transform.SetParent(contentTransform);
                customComponentBoxes.Add(ccBox);
            }
        }

        protected CustomComponentBox CreateCustomComponentBoxExtended(CustomComponent ccModel)
        {
            CustomComponent.Type type = (CustomComponent.Type)ccModel.type;
            GameObject g = Instantiate(Resources.Load("Layouts/General/Shared/customComponentBoxExtended")) as GameObject;
            // The hash code keeps instance names distinct in the hierarchy.
            g.name = string.Format("CustomPartBox[{0}] ({1})", type.ToString(), g.GetHashCode());
            g.transform.SetParent(this.transform, false);

            CustomComponentBox ccBox = g.AddComponent<CustomComponentBox>();
            ccBox.parent = this;
            ccBox.Initialize();
            ccBox.format = CustomComponentBox.Format.Rank;
            ccBox.Overwrite(ccModel);

            return ccBox;
        }

        protected CustomComponentBox CreateCustomComponentBox(CustomComponent _model)
        {
            CustomComponent.Type type = (CustomComponent.Type)_model.type;
            GameObject g = Instantiate(Resources.Load("Layouts/General/Shared/customComponentBox")) as GameObject;
            g.name = string.Format("CustomComponentBox[{0}] ({1})", type.ToString(), g.GetHashCode());
            g.transform.SetParent(this.transform, false);

            CustomComponentBox ccBox = g.AddComponent<CustomComponentBox>();
            ccBox.parent = this;
            ccBox.Initialize();
            ccBox.Overwrite(_model);
            ccBox.format = CustomComponentBox.Format.Rank;

            return ccBox;
        }

        public void Show()
        {
            // The coroutines are started and stopped by string name. Stopping both keeps a show
            // and a hide from running at the same time.
            this.StopCoroutine("Showing");
            this.StopCoroutine("Hiding");

            this.StartCoroutine("Showing");
        }

        private IEnumerator Showing()
        {
            iTween.StopByName(this.gameObject, "Alpha");
            iTween.StopByName(this.gameObject, "Back.Slide");

            // Waits one frame after stopping the named tweens before starting new ones under the
            // same names.
            yield return null;

            // The fade starts from the current alpha, so an interrupted hide reverses from where
            // it stopped. iTween sends each value to OnFade by name.
            iTween.ValueTo(this.gameObject, iTween.Hash("name", "Alpha",
                                                        "from", this.canvasGroup.alpha,
                                                        "to", 1.0f,
                                                        "time", 0.5f,
                                                        "easetype", iTween.EaseType.easeInOutSine,
                                                        "onupdate", "OnFade"));

            RectTransform _rect = buttons["Back"].transform as RectTransform;
            Vector2 _from = _rect.anchoredPosition;
            // Slides the Back button to x = 0 and keeps its y; Hide slides it to x = -512 instead.
            Vector2 _to = new Vector2(0f, _from.y);

            iTween.ValueTo(this.gameObject, iTween.Hash("name", "Back.Slide",
                                                        "from", _from,
                                                        "to", _to,
                                                        "time", 0.5f,
                                                        "easetype", iTween.EaseType.easeInQuad,
                                                        "onupdate", "OnBackSlide"));
        }

        public void Hide()
        {
            this.StopCoroutine("Showing");
            this.StopCoroutine("Hiding");

            this.StartCoroutine("Hiding");
        }

        private IEnumerator Hiding()
        {
            iTween.StopByName(this.gameObject, "Alpha");
            iTween.StopByName(this.gameObject, "Back.Slide");

            yield return null;

            iTween.ValueTo(this.gameObject, iTween.Hash("name", "Alpha",
                                                        "from", this.canvasGroup.alpha,
                                                        "to", 0.0f,
                                                        "time", 0.5f,
                                                        "easetype", iTween.EaseType.easeInOutSine,
                                                        "onupdate", "OnFade"));

            RectTransform _rect = buttons["Back"].transform as RectTransform;
            Vector2 _from = _rect.anchoredPosition;
            Vector2 _to = new Vector2(-512f, _from.y);

            iTween.ValueTo(this.gameObject, iTween.Hash("name", "Back.Slide",
                                                        "from", _from,
                                                        "to", _to,
                                                        "time", 0.5f,
                                                        "easetype", iTween.EaseType.easeInQuad,
                                                        "onupdate", "OnBackSlide"));
        }

        /// <summary>
        /// iTween's onupdate calls this by name, so renaming it silently stops the fade.
        /// </summary>
        private void OnFade(float _value)
        {
            this.canvasGroup.alpha = _value;
        }

        /// <summary>
        /// iTween's onupdate calls this by name for the Back.Slide tween, and the rect is looked up
        /// again on each update.
        /// </summary>
        private void OnBackSlide(Vector2 _value)
        {
            RectTransform rect = buttons["Back"].transform as RectTransform;
            rect.anchoredPosition = _value;
        }

        /// <summary>
        /// This does not call base.Eliminate. The fade takes 0.5 seconds, Home is told to return,
        /// and Terminate is invoked by name after 1 second, once the fade has finished.
        /// </summary>
        public override void Eliminate()
        {
            Hide();
            this.home.Return();
            this.Invoke("Terminate", 1f);
        }
    }
}
