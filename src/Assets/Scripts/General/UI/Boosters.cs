/*
 * A booster shop view opened under Home. Initialize builds one BoosterBox per booster type inside
 * the scroll content, writes a snapshot of the point balance and of each type's ownership to
 * PlayerPrefs, refreshes the labels and fades in. A successful Purchase spends points, fills the
 * booster and sets `isModified`. While that flag is set, Save asks for confirmation and then
 * uploads and retakes the snapshot (Checkout), and Back asks for confirmation and then restores
 * the snapshot (Cancel). Eliminate blocks input, animates out, returns control to Home and
 * schedules Terminate.
 */
namespace Oblarel.Triangle.General.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

	using Oblarel.Triangle.Common.UI;
	using Oblarel.Triangle.Models;

	public class Boosters : ViewBackup
	{
		/// <summary>
		/// Filled by CreateBoosterBoxes during Initialize. Snapshot and Cancel iterate its keys, so
		/// only types that have a box are saved or rolled back.
		/// </summary>
		public	Dictionary<Booster.Type, BoosterBox>	boosterBoxes;
		/// <summary>
		/// Keyed by "Help", "Save", "Back", "Left" and "Right". The scroll handler, the slide
		/// tweens and Eliminate all look buttons up by these exact names.
		/// </summary>
		public	Dictionary<string, Button>				buttons;
		public	CanvasGroup								canvasGroup;
		public	Image									background;
		public	Text									trianglePoint;

        public ScrollRect scrollRect;

        /// <summary>
        /// Set only by a successful Purchase and cleared only when the user confirms the Save or
        /// Back popup. While it is true, neither button acts without a popup.
        /// </summary>
        public  bool isModified;

		/// <summary>
		/// The `as` cast yields null if the parent is not Home. The help, popup and Eliminate paths
		/// all dereference it.
		/// </summary>
		public Home home
		{
			get { return this.parent as Home; }
		}

		protected override void Awake()
		{
			base.Awake();

			this.boosterBoxes = new Dictionary<Booster.Type, BoosterBox>();

			this.canvasGroup = this.transform.GetComponent<CanvasGroup>();

			this.background = this.transform.Find<Image>("Background");

			this.trianglePoint = this.transform.Find<Text>("TrianglePoint/Amount");

            this.scrollRect = this.transform.Find<ScrollRect>("ScrollView");

            // Each scroll movement re-evaluates which arrow buttons can be pressed.
            this.scrollRect.onValueChanged.AddListener((Vector2 _value) =>
            {
                this.OnScrollValueChanged(_value);
            });

            this.FindButtons();

            this.transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");
            this.transform.Find<Text>("Save/Label").text = Localization.Get("Common.Save");
		}

        /// <summary>
        /// The horizontal normalized position runs from 0 to 1. At 0 only Right is enabled, at 0.5
        /// both are, and at 1 only Left is. The 0.01 and 0.99 margins treat a position next to an
        /// edge as that edge.
        /// </summary>
        private void OnScrollValueChanged(Vector2 _value)
        {
            this.buttons["Left"].interactable = (_value.x > 0.01f);
            this.buttons["Right"].interactable = (_value.x < 0.99f);
        }

		private void FindButtons()
		{
			this.buttons = new Dictionary<string, Button>();

			// Help, Save and Back get click handlers. Left and Right are only stored so the scroll
			// handler can toggle their interactable state.
			Button  button = this.transform.Find<Button>("Help");

			button.onClick.AddListener(() => { this.OnHelpClicked(); });

			this.buttons.Add("Help", button);

			button = this.transform.Find<Button>("Save");

			button.onClick.AddListener(() => { this.OnSaveClicked(); });

			this.buttons.Add("Save", button);

			button = this.transform.Find<Button>("Back");

			button.onClick.AddListener(() => { this.OnBackClicked(); });

			this.buttons.Add("Back", button);

			button = this.transform.Find<Button>("Left");

			this.buttons.Add("Left", button);

			button = this.transform.Find<Button>("Right");

			this.buttons.Add("Right", button);
		}

		private void OnHelpClicked()
		{
			string  method = string.Format("OnHelpClicked ({0})", this.name);

			Debug.Log(method);

			// The album is attached to Home rather than to this view.
			Album   album = this.home.AddChild<Album>(Resources.Load("Layouts/General/album"));
            string  spriteKey;
            string  spriteURI;
            Sprite  sprite;
            string  descriptionKey;
            string  description;

			album.Initialize();
			
            album.subject.text = Localization.Get("Home.Boosters");

			// Builds seven pages, i = 1 to 7. The "00" format gives names such as help_01 and keys
			// such as "Boosters.Help_01@Sprite".
			for (int i = 1; i < 8; i++)
			{
                spriteURI = string.Format("Textures/General/UI/Boosters/help_{0}", i.ToString("00"));
                spriteKey = string.Format("Boosters.Help_{0}@Sprite", i.ToString("00"));

                // Takes the first sprite found at the path. LoadAll runs before GetOrInsert, so it
                // runs even when the key is already cached.
                sprite = ResourceManager.Instance.GetOrInsert<Sprite>(
                    spriteKey,
                    Resources.LoadAll<Sprite>(spriteURI)[0]);

                descriptionKey = string.Format("Boosters.Help_{0}.Description", i.ToString("00"));

                description = Localization.Get(descriptionKey);

                album.Insert(sprite, description);
			}
		}

		private void OnSaveClicked()
		{
			string  method = string.Format("OnSaveClicked ({0})", this.name);

			Debug.Log(method);

			// With no unsaved purchase, Save only plays the click sound.
			if (this.isModified)
			{
				PopupBox popupBox = this.home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));

                popupBox.type = PopupBox.Type.Polar;

				popupBox.Initialize();

				// Only the affirmative button is hooked. Declining leaves `isModified` true and
				// the purchases in place.
				popupBox.affirmative.onClick.AddListener(() =>
				{
                    this.isModified = false;

                    this.Checkout();
				});

				popupBox.SetSubject(Localization.Get("Boosters.Checkout.Subject"));
                popupBox.SetMessage(Localization.Get("Boosters.Checkout.Message"));
			}
			else
			{
			}

            AudioPlayer.Play("SFX.Click");
		}

		private void OnBackClicked()
		{
			string  method = string.Format("OnBackClicked ({0})", this.name);

			Debug.Log(method);

			// Unsaved purchases need a confirmation that rolls them back. Without any, Back closes
			// the view at once.
			if (this.isModified)
			{
				PopupBox    popupBox = this.home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));

                popupBox.type = PopupBox.Type.Polar;

				popupBox.Initialize();

				popupBox.affirmative.onClick.AddListener(() =>
				{
					this.isModified = false;

                    // Rollback snapshot.
					this.Cancel();
				});

				popupBox.SetSubject(Localization.Get("Boosters.Cancel.Subject"));
                popupBox.SetMessage(Localization.Get("Boosters.Cancel.Message"));
			}
            else
            {
                this.Eliminate();
            }

            AudioPlayer.Play("SFX.Click");
		}

        private void Cancel()
        {
            // Restores the balance saved under the key that Snapshot writes.
            Bank.SetBalance(Currency.TrianglePoint, PlayerPrefs.GetInt("Snapshot.TrianglePoint"));

            // A type that was owned at snapshot time is left alone (the empty branch). A type that
            // was not owned but exists now is depleted. For example, if Killer was saved as 0 and
            // then bought, desired is false and Exists is true, so it is depleted and Purchase's
            // effect is undone.
            foreach (Booster.Type type in this.boosterBoxes.Keys)
            {
                string  key = string.Format("Snapshot.Booster.{0}", type.ToString());

                bool    desired = PlayerPrefs.GetInt(key) == 1;

                if (desired)
                {
                }
                else
                {
                    // Because desired is false here, `existed` is true only when the type is also
                    // absent now, so there is nothing to undo.
                    bool existed = (desired == Toolbox.Exists(type));

                    if (existed)
                    {
                        continue;
                    }

                    Toolbox.Deplete(type);
                }
            }

            // Labels are refreshed before closing so the restored values show during the fade-out.
            this.Refresh();

            this.Eliminate();

            AudioPlayer.Play("SFX.Cancel");
        }

        private void Checkout()
        {
            // Bank and Toolbox are uploaded first, then the snapshot is retaken so a later Cancel
            // rolls back only to this saved point.
            Bank.Sync(Oblarel.Triangle.Net.SyncDirection.UploadOnly);
            Toolbox.Sync(Oblarel.Triangle.Net.SyncDirection.UploadOnly);
            this.Snapshot();

            AudioPlayer.Play("SFX.Confirm");
        }

		public override void Initialize()
		{
			base.Initialize();

            // Order matters: Snapshot iterates boosterBoxes, so the boxes must exist first.
            // Passing Vector2.zero sets the arrows as if scrolled to the start, with Left off and
            // Right on. Alpha is forced to 0 so Show fades in from fully transparent.
            this.CreateBoosterBoxes();

            this.Snapshot();
			this.Refresh();

            this.OnScrollValueChanged(Vector2.zero);
			this.OnFade(0f);
            this.Show();
		}

        private void CreateBoosterBoxes()
        {
            Booster.Type[]
            types = new Booster.Type[]
            {
                Booster.Type.Sandglass,
                Booster.Type.Killer,
                Booster.Type.Wild
            };

            foreach (Booster.Type type in types)
            {
                BoosterBox
                boosterBox = this.CreateBoosterBox(type);

                // The box is first parented to this view in CreateBoosterBox and then moved here.
                // Passing false keeps its local layout values instead of its world position.
                boosterBox.transform.SetParent(this.scrollRect.content, false);

                this.boosterBoxes.Add(type, boosterBox);
            }
        }

        private BoosterBox CreateBoosterBox(Booster.Type _type)
        {
            GameObject
            gameObject = Instantiate(Resources.Load("Layouts/General/boosterBox")) as GameObject;

            // The hash code keeps object names distinct in the hierarchy even for equal types.
            gameObject.name = string.Format("BoosterBox[{0}] ({1})", _type.ToString(), gameObject.GetHashCode());

            gameObject.transform.SetParent(this.transform, false);

            // The component is added at runtime to the prefab instance. `parent` and `type` are
            // set before Initialize, because Refresh reads both through them.
            BoosterBox
            boosterBox = gameObject.AddComponent<BoosterBox>();

            boosterBox.parent = this;
            boosterBox.type = _type;

            boosterBox.Initialize();

            return boosterBox;
        }

		/// <summary>
		/// Only logs when the type is already owned or the balance is short. For example, with a
		/// balance of 180, Sandglass (200) is refused, while Killer (100) leaves 80, fills Killer
		/// and marks the view modified.
		/// </summary>
		public void Purchase(Booster.Type type)
		{
            bool exists = Toolbox.Exists(type);

            string message;

            if (exists)
            {
                message = string.Format("Booster ({0}) is already existed.", type.ToString());
            }
            else
            {
                int cost = this.GetCost(type);

                int balance = Bank.GetBalance(Currency.TrianglePoint);

                if (balance >= cost)
                {
                    this.isModified = true;

                    Bank.Withdraw(Currency.TrianglePoint, cost);

                    Toolbox.Fill(type);

                    // Updates the balance label and every tile's owned state.
                    this.Refresh();

                    message = string.Format("Booster ({0}) is Re-Filled.", type.ToString());
                }
                else
                {
                    message = "Not enough Triangle Point";
                }
            }

            Debug.Log(message);
		}

        /// <summary>
        /// Writes the balance and a 1 or 0 per box type under keys such as "Snapshot.Booster.Wild".
        /// Cancel reads them back. It runs at Initialize and after each Checkout.
        /// </summary>
        public void Snapshot()
        {
            PlayerPrefs.SetInt("Snapshot.TrianglePoint", Bank.GetBalance(Currency.TrianglePoint));

            foreach (Booster.Type type in this.boosterBoxes.Keys)
            {
                string  key = string.Format("Snapshot.Booster.{0}", type.ToString());
                int     value = Toolbox.Exists(type) ? 1 : 0;

                PlayerPrefs.SetInt(key, value);
            }
        }

		public void Refresh()
		{
            this.trianglePoint.text = Bank.GetBalance(Currency.TrianglePoint).ToString("0");

            foreach (BoosterBox boosterBox in this.boosterBoxes.Values)
            {
                boosterBox.Refresh();
            }
		}

        /// <summary>
        /// Fixed prices in points. Any other type costs 0, so buying it succeeds whenever the
        /// balance is not negative.
        /// </summary>
        public int GetCost(Booster.Type _type)
        {
            switch (_type)
            {
                case Booster.Type.Sandglass: return 200;
                case Booster.Type.Killer: return 100;
                case Booster.Type.Wild: return 150;
            }

            return 0;
        }

        /// <summary>
        /// Both coroutines are stopped by name before starting so a show and a hide never run
        /// together. Stopping by name works only because they are started by name.
        /// </summary>
        public void Show()
        {
            this.StopCoroutine("Showing");
            this.StopCoroutine("Hiding");
            this.StartCoroutine("Showing");
        }

        private IEnumerator Showing()
        {
            // Stopping the named tweens first keeps the old and new tweens from driving the same
            // values. The new ones start one frame later.
            iTween.StopByName(this.gameObject, "Alpha");
            iTween.StopByName(this.gameObject, "Save.Slide");
            iTween.StopByName(this.gameObject, "Back.Slide");

            yield return null;

            // Starting from the current alpha lets an interrupted hide reverse smoothly. iTween
            // calls OnFade with each value.
            iTween.ValueTo
            (
                this.gameObject,

                iTween.Hash
                (
                    "name", "Alpha",
                    "from", this.canvasGroup.alpha,
                    "to", 1f,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInQuart,
                    "onupdate", "OnFade"
                ) // End of Hash
            ); // End of iTween.ValueTo

            RectTransform _rect = this.buttons["Save"].transform as RectTransform;

            Vector2 _from = _rect.anchoredPosition;
            // Slides the button to x = 0 and keeps its y.
            Vector2 _to = new Vector2(0f, _from.y);

            iTween.ValueTo
            (
                this.gameObject,

                iTween.Hash
                (
                    "name", "Save.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInOutCubic,
                    "onupdate", "OnSaveSlide"
                ) // End of Hash
            ); // End of iTween.ValueTo

            _rect = this.buttons["Back"].transform as RectTransform;

            _from = _rect.anchoredPosition;
            _to = new Vector2(0f, _from.y);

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
            this.StopCoroutine("Showing");
            this.StopCoroutine("Hiding");
            this.StartCoroutine("Hiding");
        }

        private IEnumerator Hiding()
        {
            iTween.StopByName(this.gameObject, "Alpha");
            iTween.StopByName(this.gameObject, "Save.Slide");
            iTween.StopByName(this.gameObject, "Back.Slide");

            yield return null;

            // Mirrors Showing, fading to 0 and sending the two buttons out in opposite directions.
            iTween.ValueTo
            (
                this.gameObject,

                iTween.Hash
                (
                    "name", "Alpha",
                    "from", this.canvasGroup.alpha,
                    "to", 0f,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInQuart,
                    "onupdate", "OnFade"
                ) // End of Hash
            ); // End of iTween.ValueTo

            RectTransform _rect = this.buttons["Back"].transform as RectTransform;

            Vector2 _from = _rect.anchoredPosition;
            // Back goes to x = -512 and Save to x = 512 over the same 0.5 s.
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

            _rect = this.buttons["Save"].transform as RectTransform;

            _from = _rect.anchoredPosition;
            _to = new Vector2(512f, _from.y);

            iTween.ValueTo
            (
                this.gameObject,

                iTween.Hash
                (
                    "name", "Save.Slide",
                    "from", _from,
                    "to", _to,
                    "time", 0.5f,
                    "easetype", iTween.EaseType.easeInOutCubic,
                    "onupdate", "OnSaveSlide"
                ) // End of Hash
            ); // End of iTween.ValueTo
        }

        /// <summary>
        /// The onupdate target for the alpha tween, also called directly from Initialize.
        /// </summary>
        private void OnFade(float _value)
        {
            this.canvasGroup.alpha = _value;
        }

        private void OnBackSlide(Vector2 _value)
        {
            RectTransform _rect = this.buttons["Back"].transform as RectTransform;

            _rect.anchoredPosition = _value;
        }

        private void OnSaveSlide(Vector2 _value)
        {
            RectTransform _rect = this.buttons["Save"].transform as RectTransform;

            _rect.anchoredPosition = _value;
        }

		/// <summary>
		/// Disables every button and tile so nothing is clicked during the 0.5 s animation. It then
		/// hides, hands control back to Home and calls Terminate by name after 1 s, once the tweens
		/// have finished.
		/// </summary>
		public override void Eliminate()
		{
            foreach (Button button in this.buttons.Values)
            {
                button.interactable = false;
            }

            foreach (BoosterBox boosterBox in this.boosterBoxes.Values)
            {
                boosterBox.interactable = false;
            }

			this.Hide();

            this.home.Return();
			this.Invoke("Terminate", 1f);
		}
	}
}
