using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine; // For MonoBehaviour

using UnityEngine.UI;

using B2Engine.UI; // For Pagination
using B2Engine;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// Class <c>NoticeBoard</c> Used to display notices defined in WordPress
	/// </summary>
	public class NoticeBoard : MonoBehaviour
	{
	#region Members
		// Appearance Type
		public enum Type {
			/// <summary>
			/// Polar shows both buttons and Confirm only the affirmative one; see Initialize.
			/// </summary>
			Polar, // OK and Cancel
			Confirm // OK
		}

		// Appearance Type
		public Type type;

		// Components
		private Dictionary<string, Component> _components;

		// Coroutines
		private Dictionary<string, IEnumerator> _routines;

		// Notice segments
		private List<Notice> _notices;

		// Selectables of the NoticeBoard
		public Dictionary<string, Selectable> selectables;

		// Background
		public Image	solid;
	#endregion

	#region Callbacks
		/// <summary>
		/// Callback when the NoticeBoard was terminated.
		/// </summary>
		public Action onTerminated;
	#endregion

		/// <summary>
		/// [Optional] Parent
		/// </summary>
		public MonoBehaviour parent;

		/// <summary>
		/// Wrapper for dont show again today.
		/// </summary>
		public Toggle dontShowAgainToday {
			get {
				return _components["DontShowAgainToday@Toggle"] as Toggle;
			}
		}

		/// <summary>
		/// Wrapper for negative.
		/// </summary>
		public Button negative {
			get {
				return selectables["Negative"] as Button;
			}
		}

		/// <summary>
		/// Wrapper for affirmative.
		/// </summary>
		public Button affirmative {
			get {
				return selectables["Affirmative"] as Button;
			}
		}

		/// <summary>
		/// Wrapper for affirmative.
		/// </summary>
		public Button confirm {
			// Same button as affirmative; Confirm mode uses the Affirmative slot.
			get {
				return selectables["Affirmative"] as Button;
			}
		}

		/// <summary>
		/// This function is called when the script instance is being loaded.
		/// </summary>
		void Awake()
		{
			// Initialize
			_components = new Dictionary<string, Component>();
			_components.Add("Viewport@RectTransform", transform.Find<RectTransform>("Viewport"));
			_components.Add("Viewport@Mask", transform.Find<UnityEngine.UI.Mask>("Viewport"));
			_components.Add("Primary@RectTransform", transform.Find<RectTransform>("Viewport/Primary"));
			_components.Add("Primary.Content@CanvasGroup", transform.Find<CanvasGroup>("Viewport/Primary/Content"));
			_components.Add("Secondary@ScrollRect", transform.Find<ScrollRect>("Viewport/Primary/Content/Secondary"));
			_components.Add("Secondary@SnapToElement", transform.Find<SnapToElement>("Viewport/Primary/Content/Secondary"));
			_components.Add("Pagination@Main", transform.Find<Pagination>("Viewport/Primary/Content/Secondary/Pagination"));
			_components.Add("DontShowAgainToday@Toggle", transform.Find<Toggle>("Viewport/Primary/Content/DontShowAgainToday"));
			_routines = new Dictionary<string, IEnumerator>();
			_notices = new List<Notice>();

			// Others
			solid = transform.Find<UnityEngine.UI.Image>("Solid");

			// Find selectables in the hierarchy
			FindSelectables();

			var _pagination = _components["Pagination@Main"] as Pagination;
			// Pagination and SnapToElement both route through MoveTo, which updates both, so they
			// stay in step whichever one the user moves.
			_pagination.onValueChanged += (value) => {
				MoveTo(value);
			};

			var _snapToElement = _components["Secondary@SnapToElement"] as SnapToElement;
			_snapToElement.onValueChanged += (value) => {
				MoveTo(value);
			};

			affirmative.interactable = true;
			negative.interactable = true;

			// Set texts of UI Elements
			transform.Find<Text>("Viewport/Primary/Content/Subject/Label").text = Localization.Get("NoticeBoard.Subject");
			transform.Find<Text>("Viewport/Primary/Content/DontShowAgainToday/Label").text = Localization.Get("NoticeBoard.DontShowAgainToday");
		}

		/// <summary>
		/// Function to find Selectables
		/// </summary>
		private void FindSelectables() {
			// Initialize
			selectables = new Dictionary<string, Selectable>();

			// Find Selectables
			selectables.Add("Negative", transform.Find<Selectable>("Viewport/Primary/Content/Options/Negative"));
			selectables.Add("Affirmative", transform.Find<Selectable>("Viewport/Primary/Content/Options/Affirmative"));

			// Add onClick listener
			(selectables["Negative"] as Button).onClick.AddListener(OnButtonClicked);
			(selectables["Affirmative"] as Button).onClick.AddListener(OnButtonClicked);
		}

		/// <summary>
		/// Hide the NoticeBoard
		/// </summary>
		private void OnButtonClicked()
		{
			Debug.Log("[NoticeBox] OnButtonClicked");
			Eliminate();
		}

		/// <summary>
		/// Function to initialize the NoticeBoard
		/// </summary>
		public void Initialize()
		{
			// type is forced to Confirm here, so a value set before Initialize is overwritten and
			// the negative button ends up hidden.
			type = Type.Confirm;
			switch(type)
			{
				case Type.Confirm:
					affirmative.gameObject.SetActive(true);
					negative.gameObject.SetActive(false);
					break;
				case Type.Polar:
					affirmative.gameObject.SetActive(true);
					negative.gameObject.SetActive(true);
					break;
			}

			// Resize
			Resize(new Vector2(64, 64));

			// Fade
			Fade(0);

			// Expand NoticeBoard
			Show();

			// Perform HTTP request to get feeds from
			StartCoroutine(RequestFeed());
		}

		/// <summary>
		/// Coroutine to request feeds
		/// </summary>
		private IEnumerator RequestFeed() {
			// Chinese selects the "zh" feed tag; every other language falls back to "en".
			var _languageCode = (Preferences.Instance.language == (int)Language.Chinese) ? "zh" : "en";
			var _url = string.Format("https://notices.example/category/notices/feed/?tag={0}", _languageCode);
			var _www = new WWW(_url);
			yield return _www;
			// A network error or an empty body ends the request with no notice inserted.
			if( !string.IsNullOrEmpty( _www.error ) || _www.text.Length == 0 ) yield break;
			using( var reader = XmlReader.Create( new StringReader( _www.text ) ) )
			{
				// Each feed item adds its content:encoded HTML as one notice page, in feed order.
				while( reader.ReadToFollowing( "item" ) )
				{
					// Find content:encoded elements
					reader.ReadToFollowing( "content:encoded" );
					Insert(reader.ReadElementContentAsString());
				}
			}
		}

		/// <summary>
		/// Move the content to specified index
		/// </summary>
		public void MoveTo(int index) {
			var _pagination = _components["Pagination@Main"] as Pagination;
			_pagination.Select(index);

			var _snapToElement = _components["Secondary@SnapToElement"] as SnapToElement;
			_snapToElement.Snap(index, .25f);
		}

		/// <summary>
		/// Function to insert html content
		/// </summary>
		private void Insert(string _html) {
			var _content = (_components["Secondary@ScrollRect"] as ScrollRect).content;
			var _clone = _content.Find("Notice (Template)");
			var _gameObject = UnityEngine.Object.Instantiate(_clone.gameObject);
			// Named from the current count, so Notice[0], Notice[1] and so on match page indexes.
			_gameObject.name = string.Format("Notice[{0}]", _notices.Count);
			_gameObject.SetActive(true);
			_gameObject.transform.SetParent(_content, false);
			var _notice = _gameObject.GetComponent<Notice>();
			_notice.Embed(_html);
			_notices.Add(_notice);
		}

		/// <summary>
		/// Function to Show
		/// </summary>
		[ContextMenu("Show")]
		public void Show()
		{
			// Both routines are stopped and removed first because Dictionary.Add throws on a
			// duplicate key; this also lets Show interrupt a running Hide.
			string[] _keys = new string[2]{"Expand", "Collapse"};
			foreach(var _key in _keys) {
				if(!_routines.ContainsKey(_key)) continue;
				StopCoroutine(_routines[_key]);
				_routines.Remove(_key);
			}
			_routines.Add("Expand", Expand());
			StartCoroutine(_routines["Expand"]);
		}

		private IEnumerator Expand()
		{
			// Extend width to it's maximum
			yield return StartCoroutine(Resizer(new Vector2(((RectTransform)_components["Primary@RectTransform"]).sizeDelta.x, 64), .25f));

			// Extend height to it's maximum
			yield return StartCoroutine(Resizer(((RectTransform)_components["Primary@RectTransform"]).sizeDelta, .25f));

			// Fade in
			yield return StartCoroutine(Fader(1, .25f));
		}

		/// <summary>
		/// Function to Hide
		/// </summary>
		[ContextMenu("Hide")]
		public void Hide()
		{
			string[] _keys = new string[2]{"Expand", "Collapse"};
			foreach(var _key in _keys) {
				if(!_routines.ContainsKey(_key)) continue;
				StopCoroutine(_routines[_key]);
				_routines.Remove(_key);
			}
			_routines.Add("Collapse", Collapse());
			StartCoroutine(_routines["Collapse"]);
		}

		/// <summary>
		/// Reverses Expand and then scales to zero: four 0.25 s steps, about 1 s, roughly the delay
		/// before Eliminate calls Terminate.
		/// </summary>
		private IEnumerator Collapse()
		{
			// Fade out
			yield return StartCoroutine(Fader(0, .25f));

			// Collapse width to it's minimum
			yield return StartCoroutine(Resizer(new Vector2(((RectTransform)_components["Primary@RectTransform"]).sizeDelta.x, 64), .25f));

			// Collapse height to it's minimum
			yield return StartCoroutine(Resizer(new Vector2(64, 64), .25f));

			// Rescale to zero
			yield return StartCoroutine(Rescaler(Vector3.zero, .25f));
		}

		#region UI Animations

		/// <summary>
		/// Set the RectTransform's size
		/// </summary>
		private void Resize(Vector2 _value) {
			// Sizes the Viewport; the target sizes in Expand and Collapse are read from Primary.
			var _rect = _components["Viewport@RectTransform"] as RectTransform;
			_rect.SetWidth(_value.x);
			_rect.SetHeight(_value.y);
		}

		/// <summary>
		/// Resize the RectTransform during specified duration
		/// </summary>
		private IEnumerator Resizer(Vector2 _value, float _duration) {
			var _rect = _components["Viewport@RectTransform"] as RectTransform;
			var _from = _rect.sizeDelta;
			var _to = _value;
		    var _time = 0f;
			// _time grows before each evaluation, so the first frame already moves and the last
			// call gets a _time just past _duration.
			while( _time <= _duration ) {
				_time += Time.deltaTime;
				Resize(B2Engine.Math.EaseOutQuad(_time, _from, _to, _duration));
		        yield return new WaitForEndOfFrame();
		    }
		}

		/// <summary>
		/// Set the RectTransform's scale
		/// </summary>
		private void Rescale(Vector3 _value) {
			var _rect = _components["Viewport@RectTransform"] as RectTransform;
			_rect.transform.localScale = _value;
		}

		/// <summary>
		/// Rescale the RectTransform during specified duration
		/// </summary>
		private IEnumerator Rescaler(Vector3 _value, float _duration) {
			var _rect = _components["Viewport@RectTransform"] as RectTransform;
			var _from = _rect.transform.localScale;
			var _to = _value;
		    var _time = 0f;
			while( _time <= _duration ) {
				_time += Time.deltaTime;
				Rescale(B2Engine.Math.EaseOutQuad(_time, _from, _to, _duration));
		        yield return new WaitForEndOfFrame();
		    }
		}

		/// <summary>
		/// Set Alpha of specified CanvasGroup
		/// </summary>
		private void Fade(float _value) {
			// Alpha applies to Primary's content only; the viewport frame stays visible during
			// fades.
			var _canvasGroup = _components["Primary.Content@CanvasGroup"] as CanvasGroup;
			_canvasGroup.alpha = _value;
		}

		/// <summary>
		/// Fade the CanvasGroup to specified alpha during specified duration
		/// </summary>
		private IEnumerator Fader(float _value, float _duration) {
			var _canvasGroup = _components["Primary.Content@CanvasGroup"] as CanvasGroup;
			var _from = _canvasGroup.alpha;
			var _to = _value;
			var _time = 0f;
			while( _time <= _duration ) {
				_time += Time.deltaTime;
				Fade(B2Engine.Math.Linear(_time, _from, _to, _duration));
				yield return new WaitForEndOfFrame();
			}
		}
		#endregion

		#region Eliminate
		/// <summary>
		/// Remove the NoticeBoard in HIERARCHY
		/// </summary>
		public void Eliminate()
		{
			// Bypass InteractableChecker
			var _canvasGroup = _components["Primary.Content@CanvasGroup"] as CanvasGroup;
			// Stops further button presses during the hide; Terminate is scheduled 1 s later,
			// after the collapse.
			_canvasGroup.interactable = false;

			// Hide NoticeBoard
			Hide();

			// Schedule Terminate
			Invoke("Terminate", 1);
		}

		/// <summary>
		/// Destroy the NoticeBoard from Unity
		/// </summary>
		public void Terminate()
		{
			// onTerminated is cleared after its call, so it fires only once even if Terminate runs
			// again.
			if(onTerminated != null)
			{
				onTerminated();
				onTerminated = null;
			}

			gameObject.SetActive(false);
			Destroy(this);
			Destroy(gameObject);
		}
		#endregion
	}
}
