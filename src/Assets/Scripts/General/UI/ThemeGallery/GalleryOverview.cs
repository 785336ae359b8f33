/*
 * Runs a theme gallery panel. Awake caches child UI components in a dictionary keyed by strings,
 * wires five filter toggles and starts a banner slideshow read from a remote feed. Initialize asks
 * WebClient for the themes and builds one sale box for each component of every theme, sorted by
 * order. Clicking a box opens a purchase prompt or an already-owned notice; a confirmed purchase
 * goes through WebClient, then syncs preferences and the bank balance and refreshes. Show and Hide
 * fade the root CanvasGroup through an iTween value named "Alpha" that calls OnFade. Awake must
 * run before any other method, because they all read _components.
 */
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Data.Json;
using Oblarel.Triangle.General.UI.Shared;
using Oblarel.Triangle.Models;
using Oblarel.Triangle.Net;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using HtmlAgilityPack;

namespace Oblarel.Triangle.General.UI.ThemeGallery
{
	using Theme = Oblarel.Triangle.Models.Theme;
	public class GalleryOverview : ViewBackup
	{
		/// <summary>
		/// The parent cast to MainGalleryView; it is null when the parent is another type, and home
		/// and program then cannot be reached through it.
		/// </summary>
		public MainGalleryView mainView {
			get { return parent as MainGalleryView; }
		}

		public Home home {
			get { return mainView.home; }
		}

		public Program program {
			get { return mainView.program; }
		}

		/// <summary>
		/// Set together with name and cost from the same theme: from themes[0] once the themes
		/// load, and after that by the left/right handlers.
		/// </summary>
		public string SelectedThemeId { get; private set; }
		public string SelectedThemeName { get; private set; }
		public int SelectedThemeCost { get; private set; }

		public int selectedSet = 0;
		public CustomComponent.Type selectedType = CustomComponent.Type.None;
		/// <summary>
		/// Keys follow "&lt;child path&gt;@&lt;component type&gt;" and are filled only in Awake.
		/// Other methods index them by these exact strings, so renaming a key throws
		/// KeyNotFoundException at the first lookup.
		/// </summary>
		private Dictionary<string, Component> _components = null;
		public Dictionary<string, Button> buttons = null;
		public Dictionary<string, Toggle> toggleButtons = null;
		public List<CustomComponentBox> customComponentBoxes = null;

		public List<Theme> themes = null;
		private int currentThemeIndex = 0;
		/// <summary>
		/// Holds the sprite now on the banner, so that it and its texture can be destroyed when the
		/// next banner replaces it.
		/// </summary>
		private Sprite _bannerSprite = null;

		protected override void Awake()
		{
			base.Awake();
			currentThemeIndex = 0;
			themes = new List<Theme>();
			_components = new Dictionary<string, Component>();
			_components.Add("Root@CanvasGroup",  					gameObject.GetComponent<CanvasGroup>());
			_components.Add("Banner@RectTransform", 				transform.Find<RectTransform>("Banner"));
			_components.Add("Banner@Button",						transform.Find<Button>("Banner"));
			_components.Add("Banner@Image",  						transform.Find<Image>("Banner"));
			_components.Add("TrianglePoint.Quantity@Text",			transform.Find<Text>("TrianglePoint/Quantity"));
			_components.Add("CustomComponents@ScrollRect",			transform.Find<ScrollRect>("CustomComponents"));

			FindToggles();

			// The slideshow starts here rather than in Initialize, so banners can load before the
			// themes arrive.
			StartCoroutine(SlideShow());
		}

		/// <summary>
		/// Downloads the feed once, then loops over its item elements without end. Each item's HTML
		/// goes to Decode, with 3 seconds between items, and after the last item the same cached
		/// text is read again from the start. Without the _found check, a feed with no items would
		/// loop with no yield and freeze the frame.
		/// </summary>
		private IEnumerator SlideShow()
		{
			string _url = "https://blog.example/category/banners/feed/";
			WWW _www = new WWW(_url);
			yield return _www;
			// A failed request ends the slideshow and leaves the banner as the scene set it.
			if (!string.IsNullOrEmpty(_www.error)) { yield break; }
			UnityEngine.Debug.LogFormat("XmlReader.Create({0})", _url);

			while (true)
			{
				var _found = false;
				// A new reader on each pass because XmlReader only moves forward and cannot rewind
				// to the first item.
				using (var reader = XmlReader.Create(new StringReader(_www.text)))
				{
					while (reader.ReadToFollowing("item"))
					{
						_found = true;
						// Matched by qualified name, so the feed must use this exact prefix. The
						// element's text is the HTML handed to Decode.
						reader.ReadToFollowing("content:encoded");
						Decode(reader.ReadElementContentAsString());
						yield return new WaitForSeconds(3.0f);
					}
				}
				if (!_found) { yield break; }
			}
		}

		/// <summary>
		/// For every img that has a class attribute, starts a download into the banner and rewires
		/// the banner button to the img's enclosing link. With several images, the last img sets
		/// the button, and the banner shows whichever download finishes last.
		/// </summary>
		private void Decode(string _html)
		{
			var htmlDoc = new HtmlAgilityPack.HtmlDocument();
			htmlDoc.LoadHtml(_html);

			// Find image element(s)
			var imgNodes = htmlDoc.DocumentNode.SelectNodes("//img[@class]");
			// HtmlAgilityPack returns null rather than an empty collection when nothing matches.
			if (imgNodes == null) { return; }

			foreach (var imgNode in imgNodes)
			{
				// Write attribute "src" to Image
				var src = imgNode.GetAttributeValue("src", string.Empty);
				var _rect = _components["Banner@RectTransform"] as RectTransform;
				var button = _components["Banner@Button"] as Button;
				var _image = _components["Banner@Image"] as Image;

				StartCoroutine(LoadImageAsync(src,
					_onSuccess: (_sprite) =>
					{
						// The banner takes the texture's pixel size; a 640x200 image gives a
						// sizeDelta of (640, 200).
						_rect.sizeDelta = new Vector2(_sprite.texture.width, _sprite.texture.height);
						// The banner shown before is let go
						if (_bannerSprite != null) { Destroy(_bannerSprite.texture); Destroy(_bannerSprite); }
						_bannerSprite = _sprite;
						_image.sprite = _sprite;
						_image.gameObject.SetActive(true);
					},
					_onError: (_error) =>
					{
						Debug.LogError("[Bulletin]" + _error);
					}
				));

				// Find the enclosing <a href="(...)>
				button.onClick.RemoveAllListeners();
				// Only a direct a parent that has an href counts; an img inside a p inside an a
				// does not match.
				var hrefNode = imgNode.SelectSingleNode("parent::a[@href]");
				if (hrefNode == null)
				{
					button.enabled = false;
					continue;
				}

				// Write attribute "href" into Button
				var _href = hrefNode.GetAttributeValue("href", string.Empty);
				button.onClick.AddListener(() =>
				{
					UnityEngine.Application.OpenURL(_href);
				});
				button.enabled = true;
			}
		}

		/// <summary>
		/// Each callback fires at most once. The sprite covers the whole texture with a centred
		/// pivot, and the caller owns both; Decode destroys them when they are replaced.
		/// </summary>
		private IEnumerator LoadImageAsync(string _url, Action<Sprite> _onSuccess, Action<string> _onError)
		{
			WWW _www = new WWW(_url);
			yield return _www;

			if (!string.IsNullOrEmpty(_www.error))
			{
				if (_onError != null) { _onError(_www.error); _onError = null; }
				yield break;
			}

			var _texture = _www.texture;
			var _sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));
			if (_onSuccess != null) { _onSuccess(_sprite); _onSuccess = null; }
		}

		/// <summary>
		/// Each toggle is set off after its listener is added. Any callback that fires then passes
		/// false, which every handler ignores, so no filter is applied here.
		/// </summary>
		private void FindToggles()
		{
			toggleButtons = new Dictionary<string, Toggle>();

			// < Visual >
			var buttonVisual = transform.Find<Toggle>("FilterButtons/ButtonVisual");
			buttonVisual.onValueChanged.AddListener(OnButtonVisualClicked);
			buttonVisual.isOn = false;
			toggleButtons.Add("ButtonVisual", buttonVisual);
			// </ Visual >

			// < UI >
			var buttonUI = transform.Find<Toggle>("FilterButtons/ButtonUI");
			buttonUI.onValueChanged.AddListener(OnButtonUIClicked);
			buttonUI.isOn = false;
			toggleButtons.Add("ButtonUI", buttonUI);
			// </ UI >

			// < Dots >
			var buttonDots = transform.Find<Toggle>("FilterButtons/ButtonDots");
			buttonDots.onValueChanged.AddListener(OnButtonDotsClicked);
			buttonDots.isOn = false;
			toggleButtons.Add("ButtonDots", buttonDots);
			// </ Dots >

			// < BGM >
			var buttonBGM = transform.Find<Toggle>("FilterButtons/ButtonBGM");
			buttonBGM.onValueChanged.AddListener(OnButtonBGMClicked);
			buttonBGM.isOn = false;
			toggleButtons.Add("ButtonBGM", buttonBGM);
			// </ BGM >

			// < SFX >
			var buttonSFX = transform.Find<Toggle>("FilterButtons/ButtonSFX");
			buttonSFX.onValueChanged.AddListener(OnButtonSFXClicked);
			buttonSFX.isOn = false;
			toggleButtons.Add("ButtonSFX", buttonSFX);
			// </ SFX >
		}

		// FilterButtons -> Visuals
		private void OnButtonVisualClicked(bool enabled)
		{
			if (enabled)
			{
				Filter(CustomComponent.Type.Illustration);
				Debug.Log("Button visual clicked");
			}			
		}

		private void OnButtonUIClicked(bool enabled)
		{
			if (enabled)
			{
				Filter(CustomComponent.Type.UserInterface);
				Debug.Log("Button ui clicked");
			}
		}

		private void OnButtonDotsClicked(bool enabled)
		{
			if (enabled)
			{
				Filter(CustomComponent.Type.Dot);
				Debug.Log("Button dots clicked");
			}
		}
		private void OnButtonBGMClicked(bool enabled)
		{
			if (enabled)
			{
				Filter(CustomComponent.Type.BGM);
				Debug.Log("Button BGM clicked");
			}
		}

		private void OnButtonSFXClicked(bool enabled)
		{
			if (enabled)
			{
				Filter(CustomComponent.Type.SFX);
				Debug.Log("Button SFX clicked");
			}
		}

		private void OnPreviewClicked()
		{
			var message = string.Format("OnPreviewClicked ({0})", name);
			Debug.Log(message);
		}

		private void OnRenameClicked()
		{
			string message = string.Format("OnRenameClicked ({0})", name);
			Debug.Log(message);
		}

		/// <summary>
		/// Wraps to the last theme; with 3 themes, index 0 becomes 2. The filter is then reset to
		/// None, which shows the boxes of every theme, since the list is not split by theme.
		/// </summary>
		private void OnLeftClicked()
		{
			string message = string.Format("OnLeftClicked ({0})", name);
			Debug.Log(message);

			this.currentThemeIndex--;
			if (currentThemeIndex < 0)
			{
				currentThemeIndex = themes.Count - 1;
			}

			SelectedThemeId = themes[currentThemeIndex].Id;
			SelectedThemeName = themes[currentThemeIndex].name;
			SelectedThemeCost = themes[currentThemeIndex].cost;

			Filter(CustomComponent.Type.None);
		}

		/// <summary>
		/// Wraps to the first theme; with 3 themes, index 2 becomes 0.
		/// </summary>
		private void OnRightClicked()
		{
			string message = string.Format("OnRightClicked ({0})", name);
			Debug.Log(message);

			this.currentThemeIndex++;
			if (currentThemeIndex >= themes.Count)
			{
				currentThemeIndex = 0;
			}

			SelectedThemeId = themes[currentThemeIndex].Id;
			SelectedThemeName = themes[currentThemeIndex].name;
			SelectedThemeCost = themes[currentThemeIndex].cost;

			Filter(CustomComponent.Type.None);
		}

		/// <summary>
		/// SetupThemes only starts a request, so Refresh runs at once on the still-empty box list
		/// and updates just the balance text. OnFade(0) makes the panel invisible until Show but
		/// leaves the CanvasGroup's input flags as they are.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			SetupThemes();
			Refresh();

			OnFade(0.0f);
		}

		private void SetupThemes()
		{
			this.customComponentBoxes = new List<CustomComponentBox>();

			var _canvasTransform = Program.GetCanvas().transform;
			var _loadingBox = LoadingBox.Create();
			_loadingBox.transform.SetParent(_canvasTransform, false);
			_loadingBox.SetProcess(Localization.Get("Connection.Request"));
			_loadingBox.SetMessage(string.Empty);
			// On success, themes are appended, the boxes rebuilt and the first theme selected, and
			// the Visual filter is applied directly without changing that toggle's isOn. An empty
			// list only removes the loading box and leaves the Selected properties unset. On
			// error, the loading box is removed and the error logged.
			WebClient.Instance.GetThemes(
				_themes => {
					foreach(var _theme in _themes.ToArray()) {
						CreateTheme(_theme);
					}

					CreateThemeComponents(_themes.ToArray());
					if (themes.Count == 0) { _loadingBox.Eliminate(); return; }
					SelectedThemeId = themes[0].Id;
					SelectedThemeName = themes[0].name;
					SelectedThemeCost = themes[0].cost;

					_loadingBox.Eliminate();
					OnButtonVisualClicked(true);
				},
				_error => {
					Debug.LogError(_error);
					_loadingBox.Eliminate();
				}
			);
		}

		private void CreateTheme(Theme _theme)
		{
			this.themes.Add(_theme);	
		}

		/// <summary>
		/// Rebuilds the boxes from this.themes. Old boxes are deactivated and destroyed, then one
		/// box is made for each component of every theme. The list is sorted by Order and the
		/// sibling indexes are set to match, so boxes with Orders 3, 1, 2 are laid out as 1, 2, 3.
		/// </summary>
		private void CreateThemeComponents(Theme[] _theme)
		{
			foreach (var comp in this.customComponentBoxes) {
				comp.gameObject.SetActive(false);
				Destroy(comp);
			}

			this.customComponentBoxes.Clear();
			var customComponentOrigin = (_components["CustomComponents@ScrollRect"] as ScrollRect).content;

			foreach (var theme in this.themes) {
				for (int i = 0; i < theme.components.Count; ++i) {
					var ccModel = theme.components[i];
					var ccType = (CustomComponent.Type)ccModel.type;
					var ccId = ccModel.id;
					Debug.LogFormat("Adding CustomComponentBox (Type: {0}, ID: {1}, Subject: {2}, Order: {3})", ccType.ToString(), ccId, ccModel.subject, ccModel.order);

					var newCustomComponentBox = CreateCustomComponentBox(ccModel);
					newCustomComponentBox.transform.SetParent(customComponentOrigin, false);

					// ccType, ccId and ccModel are declared inside the loop, so each listener
					// keeps its own component's values rather than the last one's.
					newCustomComponentBox.onClick.AddListener(() =>
					{
						var message = string.Format("Select CustomComponentBox (Type: {0}, ID: {1})", ccType, ccId);
						Debug.Log(message);
						selectedType = ccType;

						BuyComponentPrompt(ccModel.id, ccModel.subject, ccModel.cost);
					});
					this.customComponentBoxes.Add(newCustomComponentBox);
				}
			}

			// Sort by order
			this.customComponentBoxes.Sort((c1, c2) => c1.Order.CompareTo(c2.Order));
			// Set sibling index
			int n = this.customComponentBoxes.Count;
			for (int i = 0; i < n; i++)
			{
				this.customComponentBoxes[i].transform.SetSiblingIndex(i);
			}
		}

		/// <summary>
		/// Makes a single box like the loop above, but appends it without sorting or setting
		/// sibling indexes.
		/// </summary>
		private void CreateCustomComponent(CustomComponent model)
		{
			var customComponentOrigin = (_components["CustomComponents@ScrollRect"] as ScrollRect).content;
			var ccModel = model;
			var ccType = (CustomComponent.Type)ccModel.type;
			var ccId = ccModel.id;
			Debug.LogFormat("Adding CustomComponentBox (Type: {0}, ID: {1}, Subject: {2}, Order: {3})", ccType.ToString(), ccId, model.subject, model.order);

			var newCustomComponentBox = CreateCustomComponentBox(model);
			newCustomComponentBox.transform.SetParent(customComponentOrigin, false);

			newCustomComponentBox.onClick.AddListener(() =>
			{
				var message = string.Format("Select CustomComponentBox (Type: {0}, ID: {1})", ccType, ccId);
				Debug.Log(message);
				selectedType = ccType;

				BuyComponentPrompt(ccModel.id, ccModel.subject, ccModel.cost);
			});
			this.customComponentBoxes.Add(newCustomComponentBox);
		}

		/// <summary>
		/// A component already in Preferences gets a plain confirm popup. Otherwise a yes/no popup
		/// shows the name, the cost and the current balance as format arguments 0 to 2, and its
		/// affirmative button stores the id under "Cache.CCID" in PlayerPrefs before Purchase.
		/// </summary>
		private void BuyComponentPrompt(string _componentId, string _name, int _cost)
		{
			var popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
			if (Preferences.Instance.FindCustomComponent(_componentId) == null)
			{
				popupBox.type = PopupBox.Type.Polar;
				popupBox.Initialize();

				var _cachedCCID = _componentId;
				popupBox.affirmative.onClick.AddListener(() =>
					{
						PlayerPrefs.SetString("Cache.CCID", _cachedCCID);
						Purchase(_cachedCCID);
					});
				popupBox.SetSubject(Localization.Get("Gallery.AskForPurchase.Subject"));
				popupBox.SetMessage(string.Format(Localization.Get("Gallery.AskForPurchase.Message"), _name, _cost, Bank.GetBalance(Currency.TrianglePoint)));
			} else
			{
				popupBox.type = PopupBox.Type.Confirm;
				popupBox.Initialize();
				popupBox.SetSubject(Localization.Get("Gallery.AlreadyPurchased.Subject"));
				var message = Localization.Get("Gallery.AlreadyPurchased.Message");
				popupBox.SetMessage(message);
			}
		}

		/// <summary>
		/// The loading box is removed on both outcomes before the result handler runs.
		/// </summary>
		private void Purchase(string componentId)
		{
			var _canvasTransform = Program.GetCanvas().transform;
			var loadingBox = LoadingBox.Create();
			loadingBox.transform.SetParent(_canvasTransform, false);
			loadingBox.SetProcess(Localization.Get("Connection.Request"));
			loadingBox.SetMessage(string.Empty);
			WebClient.Instance.BuyComponent(componentId,
				_userData =>
				{
					loadingBox.Eliminate();
					OnPurchaseSucceed(_userData);
				},
				_err =>
				{
					loadingBox.Eliminate();
					OnPurchaseErrored(_err);
				}
			);
		}

		/// <summary>
		/// The returned UserData decides the new state: preferences are synchronized and the local
		/// balance is overwritten with userData.trianglePoint and uploaded. Refresh then redraws
		/// the balance text and every box.
		/// </summary>
		private void OnPurchaseSucceed(UserData userData)
		{
			Debug.Log("Purchase Succeed.");
			var popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
			popupBox.type = PopupBox.Type.Confirm;
			popupBox.Initialize();
			popupBox.SetSubject(Localization.Get("Gallery.Purchase.Success.Subject"));
			popupBox.SetMessage(Localization.Get("Gallery.Purchase.Success.Message"));
			Debug.LogFormat("User current number of owned components: {0}", userData.ownedComponents.Count);

			Preferences.Instance.Synchronize(userData);
			Bank.SetBalance(Currency.TrianglePoint, userData.trianglePoint);
			Bank.Sync(SyncDirection.UploadOnly);
			Refresh();
		}

		/// <summary>
		/// Every error shows the not-enough-points message, whatever _error contains.
		/// </summary>
		private void OnPurchaseErrored(string _error)
		{
			Debug.Log("Purchase Errored.");
			var popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
			popupBox.type = PopupBox.Type.Confirm;
			popupBox.Initialize();
			popupBox.SetSubject(Localization.Get("Gallery.NotEnoughTP.Subject"));
			popupBox.SetMessage(Localization.Get("Gallery.NotEnoughTP.Message"));
		}

		/// <summary>
		/// The box is parented to this view first, and the caller then moves it under the scroll
		/// content. Its name includes the id and a hash code so that copies can be told apart. Sale
		/// format is set after Initialize and before Overwrite.
		/// </summary>
		private CustomComponentBox CreateCustomComponentBox(CustomComponent ccModel)
		{
			var blockGo = Instantiate(Resources.Load("Layouts/General/Shared/customComponentBox")) as GameObject;
			blockGo.name = string.Format("CustomComponentBox[{0}] ({1})", ccModel.id, blockGo.GetHashCode());
			blockGo.transform.SetParent(transform, false);

			var blockComponent = blockGo.AddComponent<CustomComponentBox>();
			blockComponent.parent = this;
			blockComponent.Initialize();
			blockComponent.format = CustomComponentBox.Format.Sale;
			blockComponent.Overwrite(ccModel);

			return blockComponent;
		}

		/// <summary>
		/// StopCoroutine by string only stops coroutines that were started by string, which is why
		/// both Show and Hide start them that way. Stopping both means the latest call wins.
		/// </summary>
		public void Show()
		{
			StopCoroutine("DoShow");
			StopCoroutine("DoHide");
			StartCoroutine("DoShow");
		}

		/// <summary>
		/// Waits a frame after stopping the named tween so a new "Alpha" tween does not clash with
		/// it. Input turns on only once the 0.5-second fade has had time to finish.
		/// </summary>
		private IEnumerator DoShow()
		{
			var _canvasGroup = (_components["Root@CanvasGroup"] as CanvasGroup);
			iTween.StopByName(gameObject, "Alpha");
			yield return null;

			float _from = _canvasGroup.alpha;
			float _to = 1.0f;
			iTween.ValueTo(gameObject, iTween.Hash(
				"name",			"Alpha",
				"from",			_from,
				"to",			_to,
				"time",			0.5f,
				"easetype",		iTween.EaseType.linear,
				"onupdate",		"OnFade"
			));

			yield return new WaitForSeconds(0.5f);
			_canvasGroup.blocksRaycasts = true;
			_canvasGroup.interactable = true;
		}

		public void Hide()
		{
			StopCoroutine("DoShow");
			StopCoroutine("DoHide");
			StartCoroutine("DoHide");
		}

		/// <summary>
		/// Input is cut at once, so nothing can be clicked while the panel fades out.
		/// </summary>
		private IEnumerator DoHide()
		{
			var _canvasGroup = (_components["Root@CanvasGroup"] as CanvasGroup);
			_canvasGroup.blocksRaycasts = false;
			_canvasGroup.interactable = false;

			iTween.StopByName(gameObject, "Alpha");
			yield return null;

			iTween.ValueTo(gameObject, iTween.Hash(
				"name",			"Alpha",
				"from",			_canvasGroup.alpha,
				"to",			0.0f,
				"time",			0.5f,
				"easetype",		iTween.EaseType.linear,
				"onupdate",		"OnFade"
			));
		}

		/// <summary>
		/// iTween's onupdate calls this method by its name string, so renaming it silently stops
		/// every fade.
		/// </summary>
		private void OnFade(float _value)
		{
			(_components["Root@CanvasGroup"] as CanvasGroup).alpha = _value;
		}

		/// <summary>
		/// This method sets which block will be displayed.
		/// </summary>
		public void Filter(CustomComponent.Type type)
		{
			// The box list exists only after SetupThemes. None shows every box; any other type
			// shows only the boxes of that type.
			if (this.customComponentBoxes != null)
			{
				foreach (var box in this.customComponentBoxes)
				{
					box.gameObject.SetActive(box.type == type || type == CustomComponent.Type.None);
				}
			}
		}

		/// <summary>
		/// The balance is formatted with no decimal places, and then each box redraws itself.
		/// </summary>
		public void Refresh()
		{
			(_components["TrianglePoint.Quantity@Text"] as Text).text = Bank.GetBalance(Currency.TrianglePoint).ToString("0");

			this.customComponentBoxes.ForEach(c =>
			{
				c.Refresh();
			});
		}

		/// <summary>
		/// Terminate is called by name after 1 second, once the 0.5-second fade-out has ended.
		/// </summary>
		public override void Eliminate()
		{
			Hide();
			Invoke("Terminate", 1.0f);
		}
	}
}
