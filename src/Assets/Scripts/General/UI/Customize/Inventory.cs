/*
 * Shows a scrollable catalog of the custom components whose type is currently selected in the
 * overview page, and lets the player pick one to equip. Awake caches the canvas group, the catalog
 * label, the scroll view and the vertical layout group under its content. Initialize refreshes the
 * list and sets alpha to zero. Show and Hide each run a coroutine that tweens the alpha over half
 * a second, turning input on only after fading in and off before fading out. A click on a box
 * stores the component id in PlayerPrefs, marks the main view as modified and returns to the
 * Overview phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Transform = UnityEngine.Transform;
using UnityEngine.UI;
using B2Engine;
using Oblarel.Triangle.General;
using Oblarel.Triangle.General.UI.Shared;
using Oblarel.Triangle.Models;

namespace Oblarel.Triangle.General.UI.Customize
{
    public class Inventory : ViewBackup
    {
        /// <summary>
        /// Taken from this object in Awake; its alpha and its input flags are driven only by Show,
        /// Hide and OnFade.
        /// </summary>
        public CanvasGroup canvasGroup;

        /// <summary>
        /// Uses an "as" cast, so it is null when the parent is not a MainView, and overview and
        /// program then throw on access.
        /// </summary>
        public MainView mainView
        {
            get { return parent as MainView; }
        }

        public Overview overview
        {
            get { return mainView.overview; }
        }

        public Program program
        {
            get { return mainView.program; }
        }

        public Text catalog;
        /// <summary>
        /// Holds a single entry under the key "Catalog".
        /// </summary>
        public Dictionary<string, ScrollRect> scrollRects;
        /// <summary>
        /// Refresh reads "Catalog.Content" to find where catalog boxes are placed.
        /// </summary>
        public Dictionary<string, LayoutGroup> layoutGroups;
        public Dictionary<string, Button> buttons;
        /// <summary>
        /// A pool of every box created so far; in this class Refresh only adds to it and never
        /// removes.
        /// </summary>
        public List<CustomComponentBox> customComponentBoxes;

        protected override void Awake()
        {
            base.Awake();

            this.canvasGroup = this.transform.GetComponent<CanvasGroup>();
            this.catalog = this.transform.Find<Text>("Catalog/Label/Text");
            this.customComponentBoxes = new List<CustomComponentBox>();
            // The order matters: FindLayoutGroups reads scrollRects["Catalog"], so FindScrollRects
            // must run first.
            this.FindScrollRects();
            this.FindLayoutGroups();
            this.FindButtons();
        }

        private void FindScrollRects()
        {
            this.scrollRects = new Dictionary<string, ScrollRect>();

            ScrollRect _catalog = this.transform.Find<ScrollRect>("Catalog/ScrollView");
            this.scrollRects.Add("Catalog", _catalog);
        }

        private void FindLayoutGroups()
        {
            this.layoutGroups = new Dictionary<string, LayoutGroup>();

            LayoutGroup _catalog = this.scrollRects["Catalog"].content.GetComponent<VerticalLayoutGroup>();
            this.layoutGroups.Add("Catalog.Content", _catalog);
        }

        private void FindButtons()
        {
            this.buttons = new Dictionary<string, Button>();
        }

        //////////////////
        //  Initialize  //
        //////////////////
        public override void Initialize()
        {
            base.Initialize();
            Refresh();

            // Starts fully transparent so the first Show fades in from zero.
            this.OnFade(0.00f);
        }

        ////////////
        //  Show  //
        ////////////
        public void Show()
        {
            // Coroutines started by name can only be stopped by name, so both transitions use the
            // string form, and only one of them runs at a time.
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");
            StartCoroutine("DoShow");
        }

        private IEnumerator DoShow()
        {
            // Cancels any running "Alpha" tween, then waits one frame before starting a new one,
            // so two fades never fight over the alpha.
            iTween.StopByName(gameObject, "Alpha");
            yield return null;

            // The tween starts from the current alpha, so an interrupted Hide turns back smoothly;
            // from 0.4 it still takes the full 0.5 s to reach 1.
            iTween.ValueTo(gameObject, iTween.Hash
            (
                "name", "Alpha",
                "from", this.canvasGroup.alpha,
                "to", 1.00f,
                "time", 0.50f,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnFade"
            ));

            // Input comes back only once the fade-in time has passed.
            yield return new WaitForSeconds(0.50f);
            this.canvasGroup.blocksRaycasts = true;
            this.canvasGroup.interactable = true;
        }

        ////////////
        //  Hide  //
        ////////////
        public void Hide()
        {
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");
            StartCoroutine("DoHide");
        }
        private IEnumerator DoHide()
        {
            // Input is cut at once, so clicks made during the fade-out are ignored.
            this.canvasGroup.blocksRaycasts = false;
            this.canvasGroup.interactable = false;
            iTween.StopByName(gameObject, "Alpha");
            yield return null;

            iTween.ValueTo(gameObject, iTween.Hash
            (
                "name", "Alpha",
                "from", this.canvasGroup.alpha,
                "to", 0.00f,
                "time", 0.50f,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnFade"
            ));
        }

        ///////////////
        //  OnFade  //
        ///////////////
        private void OnFade(float _value)
        {
            // iTween calls this by name as the "onupdate" target, so its name and its float
            // parameter must stay as they are.
            this.canvasGroup.alpha = _value;
        }

        /////////////////
        //  Refresh    //
        /////////////////
        public void Refresh()
        {
            // The localization key is built from the selected type; for example, selectedType BGM
            // gives "Common.BGM".
            this.catalog.text = Localization.Get(string.Format("Common.{0}", this.overview.selectedType));

            // Every box is recycled first, which makes the whole pool a candidate for reuse in the
            // loop below.
            int limit = this.customComponentBoxes.Count;
            for (int i = 0; i < limit; i++)
            {
                CustomComponentBox _customComponentBox = this.customComponentBoxes[i];
                _customComponentBox.Recycle();
            }

            List<Models.CustomComponent> _catalogs = Preferences.Instance.FindCustomComponents(this.overview.selectedType);
            Transform _content = this.layoutGroups["Catalog.Content"].transform;

            limit = _catalogs.Count;
            for (int i = 0; i < limit; i++)
            {
                Models.CustomComponent _data = _catalogs[i];
                CustomComponent.Type _type = (CustomComponent.Type)_data.type;

                // A pooled box is reused when one reports reusable; a new one is instantiated only
                // when Find returns null.
                CustomComponentBox _customComponentBox = this.customComponentBoxes.Find(_c => { return _c.reusable; });
                if (_customComponentBox == null)
                {
                    _customComponentBox = CreateCustomComponentBox(_data);
                    // A new box is first parented to this view in CreateCustomComponentBox and is
                    // moved under the content here, keeping its local layout values.
                    _customComponentBox.transform.SetParent(_content, false);
                    this.customComponentBoxes.Add(_customComponentBox);
                }
                else
                {
                    _customComponentBox.Overwrite(_data);
                    _customComponentBox.Reuse();
                }

                // The delegate captures the _data declared inside this iteration, so each box
                // equips its own component. The isModified flag makes Back on the Overview page
                // upload the choice.
                _customComponentBox.onClick.AddListener(delegate
                {
                    // The key uses selectedType as it is when the click happens.
                    string key = string.Format("Snapshot.Equipped.{0}", overview.selectedType);
                    PlayerPrefs.SetString(key, _data.id);
                    this.mainView.isModified = true;
                    this.mainView.MoveTo(Phase.Overview);
                });
            }
        }

        private CustomComponentBox CreateCustomComponentBox(Models.CustomComponent _data)
        {
            CustomComponent.Type _type = (CustomComponent.Type)_data.type;
            // The prefab is loaded from Resources on each call. The hash code in the name keeps
            // box names distinct in the hierarchy.
            GameObject _gameObject = Instantiate(Resources.Load("Layouts/General/Shared/customComponentBox")) as GameObject;
            _gameObject.name = string.Format("CustomPartBox[{0}] ({1})", _type.ToString(), _gameObject.GetHashCode());
            _gameObject.transform.SetParent(gameObject.transform, false);

            CustomComponentBox _customComponentBox = _gameObject.AddComponent<CustomComponentBox>();
            // The parent must be set before Initialize runs.
            _customComponentBox.parent = this;
            _customComponentBox.Initialize();
            _customComponentBox.Overwrite(_data);
            return _customComponentBox;
        }

        ////////////////
        //  Eliminate //
        ////////////////
        public override void Eliminate()
        {
            this.Hide();
            // Terminate runs after 1 s, which leaves time for the 0.5 s fade-out to finish.
            this.Invoke("Terminate", 1.00f);
        }
    }
}
