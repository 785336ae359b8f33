/*
 * Shows one box for each custom-component type (Illustration, Dot, UserInterface, BGM, SFX) under
 * a MainView. Clicking a box records its type in selectedType and moves the main view to the
 * Inventory phase. Awake looks up the scroll rect, layout groups and buttons and localizes the
 * labels. Initialize then builds the boxes, calls Snapshot to store each equipped component's id
 * in PlayerPrefs under "Snapshot.Equipped.<Type>", calls Refresh to fill each box from those
 * stored ids, and sets alpha to 0. Show and Hide fade the CanvasGroup with an iTween value tween
 * named "Alpha" that calls OnFade on each update.
 */
using B2Engine;
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.General.Stages;
using Oblarel.Triangle.General.UI.Shared;
using Oblarel.Triangle.Models;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Text = UnityEngine.UI.Text;

namespace Oblarel.Triangle.General.UI.Customize
{
    public class Overview : ViewBackup
    {
        /// <summary>
        /// An as-cast of parent, so it is null when the parent is not a MainView, and home and
        /// program then throw NullReferenceException.
        /// </summary>
        public MainView mainView
        {
            get
            {
                return parent as MainView;
            }
        }

        public Home home
        {
            get
            {
                return mainView.home;
            }
        }

        public Program program
        {
            get
            {
                return mainView.program;
            }
        }

        public int selectedSet = 0;

        /// <summary>
        /// Set by a box's click handler just before MoveTo(Phase.Inventory), so code that reads it
        /// after the phase change sees the clicked box's type.
        /// </summary>
        public CustomComponent.Type selectedType;

        // Game Objects
        public CanvasGroup canvasGroup;
        /// <summary>
        /// String-keyed lookups filled in Awake: "Sets" here; "Sets.Content" and
        /// "Components.Content" for layout groups; "Preview", "Rename", "Sets.Left" and
        /// "Sets.Right" for buttons. Dictionary.Add throws on a duplicate key, so each Find method
        /// builds a fresh dictionary.
        /// </summary>
        public Dictionary<string, ScrollRect> scrollRects;
        public Dictionary<string, LayoutGroup> layoutGroups;
        public Dictionary<string, Button> buttons;
        public List<CustomComponentBox> customComponentBoxes;

        protected override void Awake()
        {
            base.Awake();

            this.canvasGroup = this.transform.GetComponent<CanvasGroup>();

            // FindLayoutGroups reads scrollRects["Sets"], so FindScrollRects has to run first.
            FindScrollRects();
            FindLayoutGroups();
            FindButtons();

            this.transform.Find<Text>("Sets/Label/Text").text = Localization.Get("Customize.Sets.Label");
            this.transform.Find<Text>("Components/Label/Text").text = Localization.Get("Customize.Components.Label");
            this.transform.Find<Text>("Bonus/Subject").text = Localization.Get("Customize.Bonus.Subject");
        }

        private void FindScrollRects()
        {
            this.scrollRects = new Dictionary<string, ScrollRect>();

            ScrollRect _scrollRect = null;

            _scrollRect = this.transform.Find<ScrollRect>("Sets/ScrollView");
            this.scrollRects.Add("Sets", _scrollRect);
        }

        private void FindLayoutGroups()
        {
            this.layoutGroups = new Dictionary<string, LayoutGroup>();

            LayoutGroup _layoutGroup = null;

            // The Sets grid is taken from the scroll rect's content object, not found by path.
            _layoutGroup = this.scrollRects["Sets"].content.GetComponent<GridLayoutGroup>();
            this.layoutGroups.Add("Sets.Content", _layoutGroup);

            _layoutGroup = this.transform.Find<VerticalLayoutGroup>("Components/Content");
            this.layoutGroups.Add("Components.Content", _layoutGroup);
        }

        private void FindButtons()
        {
            this.buttons = new Dictionary<string, Button>();

            Button _button = null;

            _button = this.transform.Find<GraphicalButton>("Preview");
            _button.onClick.AddListener(OnPreviewClicked);
            this.buttons.Add("Preview", _button);

            _button = this.transform.Find<GraphicalButton>("Rename");
            _button.onClick.AddListener(OnRenameClicked);
            this.buttons.Add("Rename", _button);

            _button = this.transform.Find<Button>("Sets/Left");
            _button.onClick.AddListener(OnLeftClicked);
            this.buttons.Add("Sets.Left", _button);

            _button = this.transform.Find<Button>("Sets/Right");
            _button.onClick.AddListener(OnRightClicked);
            this.buttons.Add("Sets.Right", _button);
        }

        private void OnPreviewClicked()
        {
            string _info = string.Format("OnPreviewClicked ({0})", this.name);
            UnityEngine.Debug.Log(_info);
        }

        private void OnRenameClicked()
        {
            string _info = string.Format("OnRenameClicked ({0})", this.name);
            UnityEngine.Debug.Log(_info);
        }

        private void OnLeftClicked()
        {
            string _info = string.Format("OnLeftClicked ({0})", this.name);
            UnityEngine.Debug.Log(_info);
        }

        private void OnRightClicked()
        {
            string _info = string.Format("OnRightClicked ({0})", this.name);
            UnityEngine.Debug.Log(_info);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Refresh looks up boxes by type and reads the keys Snapshot writes, so this order is
            // required. OnFade(0) leaves the panel fully transparent until Show is called.
            CreateCustomComponentBoxes();

            Snapshot();
            Refresh();

            OnFade(0.0f);
        }

        /// <summary>
        /// Creates the CustomComponentBox game objects.
        /// </summary>
        private void CreateCustomComponentBoxes()
        {
            this.customComponentBoxes = new List<CustomComponentBox>();

            // Boxes are created in this order under the vertical Components layout, so it sets
            // their top-to-bottom order on screen.
            CustomComponent.Type[] _types = new CustomComponent.Type[]
            {
                CustomComponent.Type.Illustration,
                CustomComponent.Type.Dot,
                CustomComponent.Type.UserInterface,
                CustomComponent.Type.BGM,
                CustomComponent.Type.SFX,
            };

            for (int i = 0; i < _types.Length; i++)
            {
                // A fresh local is made on each pass, so each click lambda captures its own type
                // and not the shared loop variable.
                CustomComponent.Type _cachedType = _types[i];

                // A placeholder model with an empty id. Refresh later overwrites each box with the
                // model found from the snapshot.
                CustomComponent _ccModel = new CustomComponent();
                _ccModel.id = string.Empty;
                _ccModel.type = (int)_cachedType;
                CustomComponentBox _ccBox = CreateCustomComponentBox(_ccModel);
                // worldPositionStays is false, so the layout group positions the box. This
                // reparents it away from this.transform, where CreateCustomComponentBox first put
                // it.
                _ccBox.transform.SetParent(this.layoutGroups["Components.Content"].transform, false);
                _ccBox.onClick.AddListener(() =>
                {
                    string _info = string.Format("Select CustomComponentBox (Type: {0})", _cachedType);
                    UnityEngine.Debug.Log(_info);

                    // 1. Change the selected custom component's type to the cached value.
                    this.selectedType = _cachedType;

                    // 2. Move to CustomizeInventory.
                    mainView.MoveTo(Phase.Inventory);
                });

                this.customComponentBoxes.Add(_ccBox);
            }
        }

        /// <summary>
        /// Creates a CustomComponentBox.
        /// </summary>
        /// <returns>The custom component box.</returns>
        /// <param name="ccModel">CustomComponent Model.</param>
        private CustomComponentBox CreateCustomComponentBox(CustomComponent ccModel)
        {
            // The prefab is loaded from Resources by path. The as-cast gives null if the asset is
            // not a GameObject, and the next line then throws.
            GameObject _gameObject = Instantiate(Resources.Load("Layouts/General/shared/customComponentBox")) as GameObject;
            // The hash code is added so boxes sharing an id still get distinct names. Here the id
            // is always empty.
            _gameObject.name = string.Format("CustomComponentBox[{0}] ({1})", ccModel.id, _gameObject.GetHashCode());
            _gameObject.transform.SetParent(this.transform, false);
            CustomComponentBox _customComponentBox = _gameObject.AddComponent<CustomComponentBox>();
            // parent is assigned before Initialize, and the model is applied last with Overwrite,
            // after the format is set.
            _customComponentBox.parent = this;
            _customComponentBox.Initialize();
            _customComponentBox.format = CustomComponentBox.Format.Standard;
            _customComponentBox.Overwrite(ccModel);
            return _customComponentBox;
        }

        /// <summary>
        /// Show this instance.
        /// </summary>
        public void Show()
        {
            // The coroutines are started by name because StopCoroutine(string) only stops
            // coroutines started that way. Stopping both first keeps a show and a hide from
            // running at the same time.
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");
            StartCoroutine("DoShow");
        }

        /// <summary>
        /// Shows the routine.
        /// </summary>
        /// <returns>The show.</returns>
        IEnumerator DoShow()
        {
            // Stops any running "Alpha" tween and waits one frame, so the new tween starts from
            // the current alpha. Example: a hide interrupted at alpha 0.4 is followed by a show
            // fading 0.4→1 over a fixed 0.5 s.
            iTween.StopByName(this.gameObject, "Alpha");
            yield return null;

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

            // Input is enabled only after the 0.5 s fade ends. If Hide interrupts first, these
            // lines never run.
            yield return new WaitForSeconds(0.5f);

            this.canvasGroup.blocksRaycasts = true;
            this.canvasGroup.interactable = true;
        }

        /// <summary>
        /// Hides this instance.
        /// </summary>
        public void Hide()
        {
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");
            StartCoroutine("DoHide");
        }

        /// <summary>
        /// Hides the routine.
        /// </summary>
        /// <returns>The hide.</returns>
        IEnumerator DoHide()
        {
            // Input is cut off at once, before the fade starts.
            this.canvasGroup.blocksRaycasts = false;
            this.canvasGroup.interactable = false;

            iTween.StopByName(this.gameObject, "Alpha");
            yield return null;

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
        }

        /// <summary>
        /// Named as the iTween "onupdate" receiver. Initialize also calls it directly to set alpha
        /// to 0.
        /// </summary>
        void OnFade(float _value)
        {
            this.canvasGroup.alpha = _value;
        }

        /// <summary>
        /// Snapshot equipped CustomComponents on PlayerPrefs.
        /// </summary>
        public void Snapshot()
        {
            CustomComponent.Type[] _types = new CustomComponent.Type[]
            {
                CustomComponent.Type.Illustration,
                CustomComponent.Type.Dot,
                CustomComponent.Type.UserInterface,
                CustomComponent.Type.BGM,
                CustomComponent.Type.SFX,
            };

            foreach (CustomComponent.Type _type in _types)
            {
                CustomComponent _ccModel = Preferences.Instance.FindEquippedCustomComponent(_type);
                // Enum names form the keys, e.g. "Snapshot.Equipped.BGM". Refresh builds the same
                // string to read the value back.
                string _entry = string.Format("Snapshot.Equipped.{0}", _type);
                PlayerPrefs.SetString(_entry, _ccModel.id);
            }
        }

        /// <summary>
        /// Refresh the custom component boxes from the snapshot.
        /// </summary>
        public void Refresh()
        {
            // Each key and box is found by type, so a different array order only changes the order
            // in which boxes are overwritten.
            CustomComponent.Type[] _types = new CustomComponent.Type[]
            {
                CustomComponent.Type.Illustration,
                CustomComponent.Type.UserInterface,
                CustomComponent.Type.Dot,
                CustomComponent.Type.BGM,
                CustomComponent.Type.SFX
            };

            foreach (CustomComponent.Type _type in _types)
            {
                CustomComponent.Type _cachedType = _type;
                string _entry = string.Format("Snapshot.Equipped.{0}", _cachedType);
                string _ccId = PlayerPrefs.GetString(_entry);
                CustomComponent _ccModel = Preferences.Instance.FindCustomComponent(_ccId);
                // List.Find returns null when no box has this type, so CreateCustomComponentBoxes
                // must have made one box for each type first.
                CustomComponentBox _ccBox = this.customComponentBoxes.Find(_c => _c.type == _cachedType);
                _ccBox.Overwrite(_ccModel);
            }
        }

        public override void Eliminate()
        {
            Hide();
            // Terminate is invoked by name after 1 s, longer than the 0.5 s fade started by Hide.
            Invoke("Terminate", 1.0f);
        }
    }
}
