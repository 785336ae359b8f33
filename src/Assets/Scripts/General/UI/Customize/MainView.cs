/*
 * Runs the customize screen, which holds an Overview page and an Inventory page side by side in a
 * grid and slides between them by phase. Initialize sizes each grid cell to the canvas width,
 * creates both pages, fades the view in and enters the Overview phase. MoveTo hides the current
 * page, shows and refreshes the new one, then scrolls the grid so the page at the phase's index is
 * visible. Choices made in Inventory are stored in PlayerPrefs and set isModified. Back on
 * Overview then uploads them through the web client, applies the server's result to Preferences
 * and closes, or offers a retry popup if the upload fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.General;
using CustomComponent = Oblarel.Triangle.Models.CustomComponent;

namespace Oblarel.Triangle.General.UI.Customize
{
    /// <summary>
    /// The enum order is the page index used by DoFlip: Overview is 0 and Inventory is 1, which
    /// matches the order the pages are added to the grid.
    /// </summary>
    public enum Phase { Overview, Inventory }

    public class MainView : ViewBackup
    {
        /// <summary>
        /// The field defaults to Overview, so the first MoveTo in Initialize hides the Overview
        /// page and then shows it again.
        /// </summary>
        public Phase phase;
        public Home home
        {
            // Uses an "as" cast, so it is null unless the parent is a Home, and program, Alter's
            // error popup and Eliminate all depend on it.
            get { return parent as Home; }
        }
        public Program program
        {
            get { return home.program; }
        }

        public Overview overview;
        public Inventory inventory;
        public CanvasGroup canvasGroup;
        public Image background;
        public Dictionary<string, LayoutGroup> layoutGroups;
        public Dictionary<string, Button> buttons;

        protected override void Awake()
        {
            base.Awake();

            this.canvasGroup = this.transform.GetComponent<CanvasGroup>();
            this.background = this.transform.Find<Image>("Background");

            this.FindLayoutGroups();
            this.FindButtons();

            Text _backLabel = this.transform.Find<Text>("Back/Label");
            _backLabel.text = Localization.Get("Common.Back");
        }

        private void FindLayoutGroups()
        {
            this.layoutGroups = new Dictionary<string, LayoutGroup>();

            LayoutGroup _container = this.transform.Find<GridLayoutGroup>("Content");
            this.layoutGroups.Add("Content", _container);
        }

        private void FindButtons()
        {
            this.buttons = new Dictionary<string, Button>();

            Button _back = this.transform.Find<Button>("Back");
            _back.onClick.AddListener(delegate
            {
                this.OnBackClicked();
            });

            this.buttons.Add("Back", _back);
        }

        private void OnBackClicked()
        {
            string text = string.Format("OnBackClicked ({0})", base.name);
            Debug.Log(text);

            // Back on Inventory returns to Overview. On Overview, it either uploads pending
            // changes or closes the screen.
            switch (this.phase)
            {
                case Phase.Overview:
                {
                    if (this.isModified)
                    {
                        // The flag is cleared before the upload. If Alter then fails, the next
                        // Back press closes without saving, and retrying is left to the popup.
                        this.isModified = false;
                        this.Alter();
                    }
                    else
                    {
                        this.Eliminate();
                    }

                    break;
                }

                case Phase.Inventory:
                {
                    this.MoveTo(Phase.Overview);
                    break;
                }
            }

            // The click sound plays after the action, whatever the phase.
            AudioPlayer.Play("SFX.Click");
        }

        //////////////////
        //  Initialize  //
        //////////////////
        public override void Initialize()
        {
            base.Initialize();

            // Cells are sized before the pages are created, and both pages must exist before
            // MoveTo, because it calls overview.Hide and inventory.Hide.
            this.SetupLayoutGroups();
            this.CreateOverview();
            this.CreateInventory();

            this.OnFade(0.00f);
            this.Show();
            this.MoveTo(Phase.Overview);
        }

        private void SetupLayoutGroups()
        {
            Canvas _canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
            // This is the canvas size in canvas units; for example, 1080 px wide at scale factor
            // 1.5 gives 720.
            Vector2 _area = new Vector2(_canvas.pixelRect.width, _canvas.pixelRect.height) / _canvas.scaleFactor;

            GridLayoutGroup _container = this.layoutGroups["Content"] as GridLayoutGroup;
            // Each cell is as wide as the canvas, so a single page fills the screen width and the
            // grid content can be shifted by whole cells.
            _container.cellSize = new Vector2(_area.x, 1920.00f);
        }

        private void CreateOverview()
        {
            Transform _content = this.layoutGroups["Content"].transform;
            // The Overview is added first, so it sits at grid index 0, matching Phase.Overview.
            Overview _overview = base.AddChild<Overview>(Resources.Load("Layouts/General/Customize/overview"));
            _overview.transform.SetParent(_content, false);
            _overview.Initialize();
            this.overview = _overview;
        }

        private void CreateInventory()
        {
            Transform _content = this.layoutGroups["Content"].transform;
            // The Inventory is added second, at index 1, matching Phase.Inventory.
            Inventory _inventory = base.AddChild<Inventory>(Resources.Load("Layouts/General/Customize/inventory"));
            _inventory.transform.SetParent(_content, false);
            _inventory.Initialize();
            this.inventory = _inventory;
        }

        ////////////
        //  Show  //
        ////////////
        public void Show()
        {
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");
            StartCoroutine("DoShow");
        }

        private IEnumerator DoShow()
        {
            iTween.StopByName(gameObject, "Alpha");
            // The fade and the Back button slide are both named tweens on this object, so both are
            // stopped before new ones start.
            iTween.StopByName(gameObject, "Back.Slide");
            yield return null;

            iTween.ValueTo(gameObject, iTween.Hash
            (
                "name", "Alpha",
                "from", this.canvasGroup.alpha,
                "to", 1.00f,
                "time", 0.50f,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnFade"
            ));

            {
                RectTransform _rect = this.buttons["Back"].transform as RectTransform;
                Vector2 _from = _rect.anchoredPosition;
                // The Back button slides from wherever it is to x 0; DoHide sends it to x -512
                // instead.
                Vector2 _to = new Vector2(0.00f, _from.y);

                iTween.ValueTo(gameObject, iTween.Hash
                (
                    "name", "Back.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.50f,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnBackSlide"
                ));
            }

            // Input comes back only after the 0.5 s fade-in.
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
            // Input is cut at once, before any tween starts.
            this.canvasGroup.blocksRaycasts = false;
            this.canvasGroup.interactable = false;
            iTween.StopByName(gameObject, "Alpha");
            iTween.StopByName(gameObject, "Back.Slide");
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

            {
                RectTransform _rect = this.buttons["Back"].transform as RectTransform;
                Vector2 _from = _rect.anchoredPosition;
                Vector2 _to = new Vector2(-512.00f, _from.y);

                iTween.ValueTo(gameObject, iTween.Hash
                (
                    "name", "Back.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.50f,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnBackSlide"
                ));
            }
        }

        ///////////////
        //  OnFade  //
        ///////////////
        private void OnFade(float _value)
        {
            this.canvasGroup.alpha = _value;
        }

        /// <summary>
        /// The "Back.Slide" tween calls this by name on each update with the interpolated position.
        /// </summary>
        private void OnBackSlide(Vector2 _value)
        {
            RectTransform _rect = this.buttons["Back"].transform as RectTransform;
            _rect.anchoredPosition = _value;
        }

        //////////////
        //  MoveTo  //
        //////////////
        public void MoveTo(Phase _phase)
        {
            // The current page is hidden before the phase changes. Passing the phase that is
            // already current hides, shows and refreshes that same page.
            switch (this.phase)
            {
                case Phase.Overview:
                {
                    this.overview.Hide();
                    break;
                }

                case Phase.Inventory:
                {
                    this.inventory.Hide();
                    break;
                }
            }

            this.phase = _phase;

            switch (this.phase)
            {
                case Phase.Overview:
                {
                    this.overview.Show();
                    this.overview.Refresh();
                    break;
                }

                case Phase.Inventory:
                {
                    this.inventory.Show();
                    this.inventory.Refresh();
                    break;
                }
            }

            // The flip restarts each time, so a new move starts from wherever the content is at
            // that moment.
            StopCoroutine("DoFlip");
            StartCoroutine("DoFlip", _phase);
        }

        private IEnumerator DoFlip(Phase _phase)
        {
            int _index = (int)_phase;
            GridLayoutGroup _layoutGroup = this.layoutGroups["Content"] as GridLayoutGroup;
            RectTransform _rect = this.layoutGroups["Content"].transform as RectTransform;
            Vector2 _from = _rect.anchoredPosition;
            // The target x is minus the index times the cell width; for example, a 720 cell width
            // and Inventory (index 1) give -720.
            Vector2 _to = new Vector2(_index * -_layoutGroup.cellSize.x, _from.y);

            float _duration = 0.50f;
            float _time = 0.00f;
            // Elapsed time grows by the frame delta, and the position is set each frame until half
            // a second has passed.
            while (_time < _duration)
            {
                _time += Time.deltaTime;
                _rect.anchoredPosition = Math.EaseOutQuad(_time, _from, _to, _duration);
                yield return null;
            }
        }

        private void OnContentTranslate(Vector2 _value)
        {
            RectTransform _rect = this.layoutGroups["Content"].transform as RectTransform;
            _rect.anchoredPosition = _value;
        }

        ////////////////
        //  Alter     //
        ////////////////
        public bool isModified;

        private void Alter()
        {
            UserData _userData = new UserData();

            // Each of these five types is read from its "Snapshot.Equipped.<type>" key; a type
            // never chosen is sent with PlayerPrefs' default value.
            CustomComponent.Type[] _types =
            {
                CustomComponent.Type.Illustration,
                CustomComponent.Type.Dot,
                CustomComponent.Type.UserInterface,
                CustomComponent.Type.BGM,
                CustomComponent.Type.SFX
            };
            foreach (var _type in _types)
            {
                string key = string.Format("Snapshot.Equipped.{0}", _type);
                string value = PlayerPrefs.GetString(key);
                _userData.equipped.Add(_type, value);
            }

            {
                LoadingBox _loadingBox = LoadingBox.Create();
                _loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
                _loadingBox.SetProcess(Localization.Get("Connection.Request"));
                _loadingBox.SetMessage(string.Empty);
                _loadingBox.Eliminate();
            }
            // Success applies the result and closes the screen; an error opens a retry popup.
            Net.WebClient.Instance.UpdateAccount(_userData, this.OnAlterSucceed, this.OnAlterErrored);
        }

        private void OnAlterSucceed(UserData _userData)
        {
            Debug.Log("Alter Succeed.");

            // Applies the equipped map the server returned, not the snapshot that was sent.
            foreach (KeyValuePair<CustomComponent.Type, string> _equipped in _userData.equipped)
            {
                CustomComponent.Type _type = _equipped.Key;
                string _id = _equipped.Value;
                Preferences.Instance.EquipCustomComponent(_type, _id);
            }
            Preferences.Instance.Save();
            // Reskin is started on the program rather than on this view, which is eliminated right
            // after.
            this.program.StartCoroutine("Reskin");

            AudioPlayer.Play("SFX.Confirm");
            this.Eliminate();
        }

        private void OnAlterErrored(string _error)
        {
            Debug.Log("Alter Errored.");

            PopupBox _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
            // Retry calls Alter again, which reads PlayerPrefs afresh and uploads again.
            _popupBox.affirmative.onClick.AddListener(delegate { this.Alter(); });
            _popupBox.SetSubject("Connection - Error");
            string _message = string.Format("Unable to connect the server, please try again.\n\n({0})", _error);
            _popupBox.SetMessage(_message);
        }

        public void Refresh()
        {
            // Returns at once without doing anything.
            return;
        }

        ////////////////
        //  Eliminate //
        ////////////////
        public override void Eliminate()
        {
            this.Hide();
            home.Return();
            // Terminate runs 1 s later, after the 0.5 s fade-out has finished.
            this.Invoke("Terminate", 1.00f);
        }
    }
}
