/*
 * Runs the trait upgrade screen, where the player spends triangle points to raise the levels of
 * six traits. Initialize builds one TraitBox per trait, then saves a snapshot of balance, prestige
 * and levels to PlayerPrefs, and Back can restore that snapshot. Save sends the current levels to
 * the server in a PUT request, applies the levels the server returns, and takes a new snapshot.
 * When every trait is at its limit, Prestige resets all traits to zero and raises prestige. Show
 * and Hide start coroutines that drive fade and slide tweens, which feed values back through
 * callbacks that iTween finds by method name.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using B2Engine;
using Oblarel;
using Oblarel.Triangle;
using Oblarel.Triangle.Net;
using Oblarel.Triangle.Common.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Trait = Oblarel.Triangle.Models.Trait;

namespace Oblarel.Triangle.General.UI
{
	public class Traits : ViewBackup
	{
		/// <summary>
		/// Cached components keyed as "Name@Type". Awake fills it, and OnFade, Refresh and the show
		/// and hide coroutines read it.
		/// </summary>
		private Dictionary<string, Component> _components;
		private Dictionary<string, IEnumerator> _routines;
		public Dictionary<Trait.Type, TraitBox> traitBoxes;
		public Dictionary<string, Button> buttons;
		public Text trianglePoint;
		public Image readyToPrestige;
		public ScrollRect scrollRect;
		/// <summary>
		/// Set by a successful LevelUp. Cleared when the player accepts the Save or Back
		/// confirmation, which decides whether those buttons ask before acting.
		/// </summary>
		public bool isModified = false;

		/// <summary>
		/// Null if the parent view is not a Home, and every popup and the return navigation depend
		/// on it.
		/// </summary>
		public Home home
		{
			get { return parent as Home; }
		}

		protected override void Awake()
		{
			base.Awake();

			this._components = new Dictionary<string, Component>();
			this._components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
			this._components.Add("Badge@Image", transform.Find<Image>("Badge"));

			this._routines = new Dictionary<string, IEnumerator>();
			this.traitBoxes = new Dictionary<Trait.Type, TraitBox>();
			this.trianglePoint = transform.Find<Text>("TrianglePoint/Amount");
			this.readyToPrestige = transform.Find<Image>("ReadyToPrestige");
			this.scrollRect = transform.Find<ScrollRect>("ScrollView");
			// Each scroll movement updates whether the Left and Right buttons can be pressed.
			scrollRect.onValueChanged.AddListener((Vector2 _value) => { OnScrollValueChanged(_value); });

			FindButtons();
			transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");
			transform.Find<Text>("Save/Label").text = Localization.Get("Common.Save");
		}

		/// <summary>
		/// The horizontal normalized position runs from 0 at the left edge to 1 at the right edge.
		/// The small margins disable Left when the view is within 1% of the start and Right when it
		/// is within 1% of the end.
		/// </summary>
		private void OnScrollValueChanged(Vector2 _value)
		{
			buttons["Left"].interactable = (_value.x > 0.01f);
			buttons["Right"].interactable = (_value.x < 0.99f);
		}

		/// <summary>
		/// Left and Right get no click listeners here. They are only stored so that scrolling and
		/// the show coroutine can toggle them.
		/// </summary>
		private void FindButtons()
		{
			buttons = new Dictionary<string, Button>();

			Button button = transform.Find<Button>("Help");
			button.onClick.AddListener(() => { OnHelpClicked(); });
			buttons.Add("Help", button);

			button = transform.Find<Button>("Save");
			button.onClick.AddListener(() => { OnSaveClicked(); });
			buttons.Add("Save", button);

			button = transform.Find<Button>("Back");
			button.onClick.AddListener(() => { OnBackClicked(); });
			buttons.Add("Back", button);

			button = transform.Find<Button>("Left");
			buttons.Add("Left", button);

			button = transform.Find<Button>("Right");
			buttons.Add("Right", button);
		}

		/// <summary>
		/// Builds an album of five help pages. Each sprite is cached under a key such as
		/// "Traits.Help_01@Sprite", and its description comes from the matching localization key.
		/// </summary>
		private void OnHelpClicked()
		{
			string message = string.Format("OnHelpClicked ({0})", name);
			Debug.Log(message);

			Album album = home.AddChild<Album>(Resources.Load("Layouts/General/album"));
			album.Initialize();
			album.subject.text = Localization.Get("Home.Traits");

			for (int i = 1; i <= 5; i++)
			{
				string path;
				string key;

				path = string.Format("Textures/General/UI/Traits/help_{0}", i.ToString("00"));
				key = string.Format("Traits.Help_{0}@Sprite", i.ToString("00"));
				// The first sprite in the loaded asset is used. GetOrInsert receives it as the
				// value to store under the key.
				Sprite _sprite = ResourceManager.Instance.GetOrInsert<Sprite>(key, Resources.LoadAll<Sprite>(path)[0]);

				key = string.Format("Traits.Help_{0}.Description", i.ToString("00"));
				string _message = Localization.Get(key);
				album.Insert(_sprite, _message);
			}
		}

		/// <summary>
		/// Without unsaved changes this only plays the click sound. With changes, the player must
		/// confirm before the upload starts.
		/// </summary>
		private void OnSaveClicked()
		{
			string message = string.Format("OnSaveClicked ({0})", name);
			Debug.Log(message);

			if (isModified)
			{
				PopupBox _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
				_popupBox.type = PopupBox.Type.Polar;
				_popupBox.Initialize();
				// The flag is cleared before the upload starts, so an accepted Save no longer
				// counts as unsaved changes.
				_popupBox.affirmative.onClick.AddListener(() => { isModified = false; Checkout(); });

				_popupBox.SetSubject(Localization.Get("Traits.Checkout.Subject"));
				_popupBox.SetMessage(Localization.Get("Traits.Checkout.Message"));
			}

			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// With unsaved changes, accepting the popup reverts to the snapshot and closes the screen.
		/// Without changes, the screen closes at once.
		/// </summary>
		private void OnBackClicked()
		{
			string message = string.Format("OnBackClicked ({0})", name);
			Debug.Log(message);

			if (isModified)
			{
				PopupBox _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
				_popupBox.type = PopupBox.Type.Polar;
				_popupBox.Initialize();
				_popupBox.affirmative.onClick.AddListener(() => { isModified = false; Cancel(); });

				_popupBox.SetSubject(Localization.Get("Traits.Cancel.Subject"));
				_popupBox.SetMessage(Localization.Get("Traits.Cancel.Message"));
			}
			else
			{
				Eliminate();
			}

			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// Undoes every purchase made since the last Snapshot. It restores the triangle point
		/// balance and each trait level from the PlayerPrefs keys that Snapshot wrote.
		/// </summary>
		private void Cancel()
		{
			Bank.SetBalance(Currency.TrianglePoint, PlayerPrefs.GetInt("Snapshot.TrianglePoint"));

			foreach (Trait.Type type in traitBoxes.Keys)
			{
				string key = string.Format("Snapshot.Trait.{0}", type.ToString());
				int _level = PlayerPrefs.GetInt(key);
				Preferences.Instance.SetTraitLevel(type, _level);
			}

			// The view is refreshed before it is closed, so the boxes show the restored levels
			// during the hide animation.
			Refresh();

			Eliminate();
			AudioPlayer.Play("SFX.Cancel");
		}

		/// <summary>
		/// Uploads the bank balance first, then sends the current level of every trait. On success
		/// the levels in the server's response replace the local ones.
		/// </summary>
		private void Checkout()
		{
			Bank.Sync(SyncDirection.UploadOnly);

			UserData userData = new UserData();
			foreach (Trait.Type type in traitBoxes.Keys)
			{
				int _level = Preferences.Instance.GetTraitLevel(type);
				userData.traits.Add(type, _level);
			}

			Canvas canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
			// The loading box is created in onBegan and removed in onCompleted, so the two
			// handlers share this captured variable.
			LoadingBox loadingBox = null;
			WebRequest request = WebRequest.Create(WebRequest.Method.PUT, WebRequest.Type.Profile_Information);
			request.json = userData.ToJson();

			request.onBegan += () =>
			{
				Transform content = canvas.transform.AddChild(Resources.Load("Layouts/Common/loadingBox"));
				loadingBox = content.gameObject.AddComponent<LoadingBox>();
				loadingBox.SetProcess(Localization.Get("Connection.Request"));
				loadingBox.SetMessage(string.Empty);
			};

			request.onSucceed += () =>
			{
				UserData _userData = new UserData();
				_userData.FromJsonOverwrite(request.response);
				OnCheckoutSucceed(_userData);
			};

			request.onError += () =>
			{
				Transform content = canvas.transform.AddChild(Resources.Load("Layouts/Common/popupBox"));
				PopupBox popupBox = content.gameObject.AddComponent<PopupBox>();
				popupBox.type = PopupBox.Type.Confirm;
				popupBox.Initialize();
				// Confirm sends the same request again, with the same JSON payload.
				popupBox.confirm.onClick.AddListener(() => { request.Retry(); });

				popupBox.SetSubject(Localization.Get("Connection.Error.Subject"));
				popupBox.SetMessage(string.Format(Localization.Get("Connection.Error.Message"), request.error));
			};

			request.onCompleted += () =>
			{
				loadingBox.Eliminate();
			};

			WebClient.Send(request);
		}

		/// <summary>
		/// The new snapshot becomes the baseline, so a later Back reverts only to this saved state.
		/// </summary>
		private void OnCheckoutSucceed(UserData _userData)
		{
			Debug.Log("Checkout Succeed.");

			foreach (KeyValuePair<Trait.Type, int> pair in _userData.traits)
			{
				Trait.Type type = pair.Key;
				int _level = pair.Value;
				Preferences.Instance.SetTraitLevel(type, _level);
			}
			Snapshot();

			AudioPlayer.Play("SFX.Confirm");

			// A save that brings every trait to its limit leads straight to the prestige offer.
			if (IsReadyToPrestige())
			{
				AskForPrestige();
			}
		}

		private void OnCheckoutErrored(string _error)
		{
			Debug.Log("Checkout Errored.");
			PopupBox _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
			_popupBox.type = PopupBox.Type.Confirm;
			_popupBox.Initialize();
			_popupBox.affirmative.onClick.AddListener(() => { Checkout(); });

			_popupBox.SetSubject("Connection - Error");
			string _message = string.Format("Unable to connect the server, please try again.\n\n({0})", _error);
			_popupBox.SetMessage(_message);
		}

		/// <summary>
		/// Order matters here. The boxes must exist before Snapshot and Refresh, because both loop
		/// over traitBoxes. Alpha is set to 0 so that DoShow fades in from fully transparent.
		/// </summary>
		override public void Initialize()
		{
			base.Initialize();

			CreateTraitBoxes();

			Snapshot();
			Refresh();
			OnFade(0f);

			Show();
		}

		private void CreateTraitBoxes()
		{
			// This array sets both which traits appear and the order of their boxes in the scroll
			// view.
			Trait.Type[] types = new Trait.Type[] { Trait.Type.ExtraTime, Trait.Type.BonusDuration, Trait.Type.BonusChance, Trait.Type.KillerChance, Trait.Type.WildChance, Trait.Type.TrianglePointMultiplier };

			foreach (Trait.Type type in types)
			{
				TraitBox box = CreateTraitBox(type);
				box.transform.SetParent(scrollRect.content, false);
				traitBoxes.Add(type, box);
			}
		}

		/// <summary>
		/// The hash code in the name keeps the box names distinct. The box is parented to this view
		/// first, and CreateTraitBoxes then moves it into the scroll content.
		/// </summary>
		private TraitBox CreateTraitBox(Trait.Type _type)
		{
			GameObject game = Instantiate(Resources.Load("Layouts/General/traitBox")) as GameObject;
			game.name = string.Format("TraitBox[{0}] ({1})", _type.ToString(), game.GetHashCode());
			game.transform.SetParent(transform, false);

			TraitBox box = game.AddComponent<TraitBox>();
			box.parent = this;
			box.type = _type;
			box.Initialize();

			return box;
		}

		/// <summary>
		/// Raises a trait by one level if the player can pay for it. For example, with a balance of
		/// 5 and the trait at level 1, GetCost returns 3, so the balance drops to 2 and the level
		/// becomes 2. A trait at its limit plays the incorrect sound instead.
		/// </summary>
		public void LevelUp(Trait.Type type)
		{
			int _level = Preferences.Instance.GetTraitLevel(type);
			string message;

			if (IsReachLevelLimit(type))
			{
				// The prestige offer appears only when no purchases are unsaved. Otherwise
				// accepting it would reset levels that were never uploaded.
				if (!isModified && IsReadyToPrestige())
				{
					AskForPrestige();
				}

				message = string.Format("Trait ({0}) has reached the Maximum Level.", type.ToString());
				AudioPlayer.Play("SFX.Incorrect");
			}
			else
			{
				int _cost = GetCost(type);

				if (Bank.GetBalance(Currency.TrianglePoint) >= _cost)
				{
					isModified = true;
					_level += 1;
					Bank.Withdraw(Currency.TrianglePoint, _cost);
					Preferences.Instance.SetTraitLevel(type, _level);
					Refresh();

					message = string.Format("Trait ({0}) Level {1}.", type.ToString(), _level.ToString());
				}
				else
				{
					message = "Not enough Triangle Point";
				}
			}

			Debug.Log(message);
		}

		/// <summary>
		/// The limit is 20 plus 5 per prestige. For example, at prestige 2 a trait is capped once
		/// it reaches level 30.
		/// </summary>
		public bool IsReachLevelLimit(Trait.Type type)
		{
			int _levelLimit = 20;
			_levelLimit += Preferences.Instance.prestige * 5;

			return Preferences.Instance.GetTraitLevel(type) >= _levelLimit;
		}

		/// <summary>
		/// Prestige is read from the snapshot, while trait levels are read live through
		/// IsReachLevelLimit. A snapshotted prestige of 4 never qualifies, which matches the cap of
		/// 4 in Prestige.
		/// </summary>
		public bool IsReadyToPrestige()
		{
			int _prestige = PlayerPrefs.GetInt("Snapshot.Prestige");
			if (_prestige == 4)
				return false;

			foreach (Trait.Type type in traitBoxes.Keys)
			{
				if (!IsReachLevelLimit(type))
				{
					return false;
				}
			}

			return true;
		}

		private void AskForPrestige()
		{
			PopupBox _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
			_popupBox.type = PopupBox.Type.Polar;
			_popupBox.Initialize();
			_popupBox.affirmative.onClick.AddListener(Prestige);

			_popupBox.SetSubject(Localization.Get("Traits.AskForPrestige.Subject"));
			_popupBox.SetMessage(Localization.Get("Traits.AskForPrestige.Message"));
		}

		/// <summary>
		/// The context menu entry lets this be run from the component's menu in the Unity editor.
		/// </summary>
		[ContextMenu("Prestige")]
		public void Prestige()
		{
			// Empties the bank and uploads the now empty balance before the trait reset request is
			// built.
			Bank.Bankrupt();
			Bank.Sync(SyncDirection.UploadOnly);

			UserData userData = new UserData();
			// Prestige goes up by one but is capped at 4. For example, 3 becomes 4, and 4 stays 4.
			userData.prestige = Mathf.Min(Preferences.Instance.prestige + 1, 4);

			foreach (Trait.Type type in traitBoxes.Keys)
			{
				userData.traits.Add(type, 0);
			}

			Canvas canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
			LoadingBox loadingBox = null;
			WebRequest request = WebRequest.Create(WebRequest.Method.PUT, WebRequest.Type.Profile_Information);
			request.json = userData.ToJson();

			request.onBegan += () =>
			{
				Transform content = canvas.transform.AddChild(Resources.Load("Layouts/Common/loadingBox"));
				loadingBox = content.gameObject.AddComponent<LoadingBox>();
				loadingBox.SetProcess(Localization.Get("Connection.Request"));
				loadingBox.SetMessage(string.Empty);
			};

			request.onSucceed += () =>
			{
				UserData _userData = new UserData();
				_userData.FromJsonOverwrite(request.response);
				OnPrestigeSucceed(_userData);
			};

			request.onError += () =>
			{
				Transform content = canvas.transform.AddChild(Resources.Load("Layouts/Common/popupBox"));
				PopupBox popupBox = content.gameObject.AddComponent<PopupBox>();
				popupBox.type = PopupBox.Type.Confirm;
				popupBox.Initialize();
				popupBox.confirm.onClick.AddListener(() => { request.Retry(); });

				popupBox.SetSubject(Localization.Get("Connection.Error.Subject"));
				popupBox.SetMessage(string.Format(Localization.Get("Connection.Error.Message"), request.error));
			};

			request.onCompleted += () =>
			{
				loadingBox.Eliminate();
			};

			WebClient.Send(request);
		}

		/// <summary>
		/// Applies the prestige and trait levels returned by the server, records the prestige as a
		/// trial score, and makes this the new snapshot. It then refreshes the view and uploads
		/// scores and refreshes achievements.
		/// </summary>
		private void OnPrestigeSucceed(UserData _userData)
		{
			Debug.Log("Prestige Succeed.");

			Preferences.Instance.prestige = _userData.prestige;
			Scorekeeper.SetPoint(Trial.Type.Time_Prestige, Preferences.Instance.prestige);

			foreach (KeyValuePair<Trait.Type, int> pair in _userData.traits)
			{
				Trait.Type type = pair.Key;
				int _level = pair.Value;
				Preferences.Instance.SetTraitLevel(type, _level);
			}

			Snapshot();
			Refresh();

			Scorekeeper.Sync(SyncDirection.UploadOnly);
			Achievements.Instance.Refresh(true);

			AudioPlayer.Play("SFX.Prestige");
		}

		/// <summary>
		/// Writes the baseline that Cancel restores and that IsReadyToPrestige reads its prestige
		/// from.
		/// </summary>
		public void Snapshot()
		{
			PlayerPrefs.SetInt("Snapshot.TrianglePoint", Bank.GetBalance(Currency.TrianglePoint));
			PlayerPrefs.SetInt("Snapshot.Prestige", Preferences.Instance.prestige);

			foreach (Trait.Type type in traitBoxes.Keys)
			{
				string key = string.Format("Snapshot.Trait.{0}", type.ToString());
				int _level = Preferences.Instance.GetTraitLevel(type);
				PlayerPrefs.SetInt(key, _level);
			}
		}

		public void Refresh()
		{
			// The badge shown matches the prestige, for example "badge_02" at prestige 2. This
			// method never hides the badge, so with prestige 0 it keeps whatever state it already
			// had.
			if (Preferences.Instance.prestige > 0)
			{
				string path = string.Format("Textures/General/UI/Traits/badge_{0}", Preferences.Instance.prestige.ToString("00"));
				string key = string.Format("Traits.Badge_{0}@Sprite", Preferences.Instance.prestige.ToString("00"));

				Image image = _components["Badge@Image"] as Image;
				image.sprite = ResourceManager.Instance.GetOrInsert<Sprite>(key, Resources.Load<Sprite>(path));
				image.gameObject.SetActive(true);
			}

			readyToPrestige.gameObject.SetActive(IsReadyToPrestige());

			trianglePoint.text = Bank.GetBalance(Currency.TrianglePoint).ToString("0");
			foreach (TraitBox box in traitBoxes.Values)
			{
				box.Refresh();
			}
		}

		/// <summary>
		/// Cost is floor((level+1) × 1.35^(level+1)). For example, level 0 costs floor(1.35) = 1,
		/// level 1 costs floor(2 × 1.8225) = 3, and level 2 costs floor(3 × 2.460375) = 7.
		/// </summary>
		public int GetCost(Trait.Type type)
		{
			int _level = Preferences.Instance.GetTraitLevel(type);
			return Mathf.FloorToInt((_level + 1) * Mathf.Pow(1.35f, _level + 1));
		}

		/// <summary>
		/// Coroutines started by name can be stopped by name. Stopping both first keeps a show and
		/// a hide from running at the same time.
		/// </summary>
		public void Show()
		{
			StopCoroutine("DoShow");
			StopCoroutine("DoHide");
			StartCoroutine("DoShow");
		}

		IEnumerator DoShow()
		{
			// Running tweens with the same names are stopped first, so the new tweens start from
			// the current alpha and positions instead of competing with them.
			iTween.StopByName(gameObject, "Alpha");
			iTween.StopByName(gameObject, "Save.Slide");
			iTween.StopByName(gameObject, "Back.Slide");
			foreach (Button _button in buttons.Values)
			{
				_button.interactable = false;
			}
			foreach (TraitBox _traitBox in traitBoxes.Values)
			{
				_traitBox.interactable = false;
			}

			// Waits one frame after stopping the old tweens before starting new ones with the same
			// names.
			yield return null;

			{
				iTween.ValueTo(gameObject, iTween.Hash(
					"name", "Alpha",
					"from", (_components["Root@CanvasGroup"] as CanvasGroup).alpha,
					"to", 1f,
					"time", 0.5f,
					"easetype", iTween.EaseType.linear,
					"onupdate", "OnFade"
				));
			}

			{
				RectTransform _rect = buttons["Save"].transform as RectTransform;
				Vector2 _from = _rect.anchoredPosition;
				Vector2 _to = new Vector2(0f, _from.y);
				iTween.ValueTo(gameObject, iTween.Hash(
					"name", "Save.Slide",
					"from", _from,
					"to", _to,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeOutQuad,
					"onupdate", "OnSaveSlide"
				));
			}

			{
				RectTransform _rect = buttons["Back"].transform as RectTransform;
				Vector2 _from = _rect.anchoredPosition;
				Vector2 _to = new Vector2(0f, _from.y);
				iTween.ValueTo(gameObject, iTween.Hash(
					"name", "Back.Slide",
					"from", _from,
					"to", _to,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeOutQuad,
					"onupdate", "OnBackSlide"
				));
			}

			// The wait matches the 0.5 second tweens, so input comes back only once the screen has
			// settled.
			yield return new WaitForSeconds(0.5f);

			foreach (Button _button in buttons.Values)
			{
				_button.interactable = true;
			}
			foreach (TraitBox _traitBox in traitBoxes.Values)
			{
				_traitBox.interactable = true;
			}

			if (IsReadyToPrestige())
			{
				AskForPrestige();
			}
		}

		/// <summary>
		/// Hide also stops a running show, so closing during the fade-in reverses it from the
		/// current alpha.
		/// </summary>
		public void Hide()
		{
			StopCoroutine("DoShow");
			StopCoroutine("DoHide");
			StartCoroutine("DoHide");
		}

		/// <summary>
		/// Fades out and slides Back to x = -512 and Save to x = 512. Input is not turned back on
		/// here, since this path leads to the view closing.
		/// </summary>
		IEnumerator DoHide()
		{
			iTween.StopByName(gameObject, "Alpha");
			iTween.StopByName(gameObject, "Save.Slide");
			iTween.StopByName(gameObject, "Back.Slide");

			yield return null;

			{
				iTween.ValueTo(gameObject, iTween.Hash(
					"name", "Alpha",
					"from", (_components["Root@CanvasGroup"] as CanvasGroup).alpha,
					"to", 0f,
					"time", 0.5f,
					"easetype", iTween.EaseType.linear,
					"onupdate", "OnFade"
				));
			}

			{
				RectTransform _rect = buttons["Back"].transform as RectTransform;
				Vector2 _from = _rect.anchoredPosition;
				Vector2 _to = new Vector2(-512, _from.y);
				iTween.ValueTo(gameObject, iTween.Hash(
					"name", "Back.Slide",
					"from", _from,
					"to", _to,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeOutQuad,
					"onupdate", "OnBackSlide"
				));
			}

			{
				RectTransform _rect = buttons["Save"].transform as RectTransform;
				Vector2 _from = _rect.anchoredPosition;
				Vector2 _to = new Vector2(512, _from.y);
				iTween.ValueTo(gameObject, iTween.Hash(
					"name", "Save.Slide",
					"from", _from,
					"to", _to,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeOutQuad,
					"onupdate", "OnSaveSlide"
				));
			}
		}

		/// <summary>
		/// Called by iTween through the "onupdate" name string, as are OnBackSlide and OnSaveSlide.
		/// Renaming any of them silently breaks its animation.
		/// </summary>
		private void OnFade(float _value)
		{
			(_components["Root@CanvasGroup"] as CanvasGroup).alpha = _value;
		}

		private void OnBackSlide(Vector2 _value)
		{
			RectTransform _rect = buttons["Back"].transform as RectTransform;
			_rect.anchoredPosition = _value;
		}

		private void OnSaveSlide(Vector2 _value)
		{
			RectTransform _rect = buttons["Save"].transform as RectTransform;
			_rect.anchoredPosition = _value;
		}

		/// <summary>
		/// Blocks input, starts the hide animation and returns the home view. Terminate runs one
		/// second later, which leaves time for the 0.5 second hide tweens to finish.
		/// </summary>
		override public void Eliminate()
		{
			foreach (Button _button in buttons.Values)
			{
				_button.interactable = false;
			}
			foreach (TraitBox _traitBox in traitBoxes.Values)
			{
				_traitBox.interactable = false;
			}

			Hide();
			home.Return();
			Invoke("Terminate", 1f);
		}
	}
}
