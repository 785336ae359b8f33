/*
 * Builds and animates the end-of-round results popup. Awake looks up child widgets by path into a
 * string-keyed component table, which the property getters, both animations and Close all read. It
 * also wires the five buttons to events and uses a stored recording flag to show the replay button
 * and enable sharing. Start runs Expand, which shrinks the window to a 64-unit square at screen
 * centre, slides it to the origin, grows it to the content size, fades the content in, then raises
 * the LookAround panel and spins its light. Close blocks input, runs Collapse (roughly the
 * reverse) and disposes after 1.5 s. A banner ad is shown in Awake and hidden in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;
using Convert = System.Convert;

namespace Oblarel.Triangle.Gameplay.UI
{

		public class ResultBox : View
		{

			#region Fields, Constants, Properties

		/// <summary>
		/// These are raised only by the button listeners added in Awake. WatchReplay, Quit, Retry
		/// and Share each also get a click-sound handler there; LuckyDraw gets none.
		/// </summary>
		public new event EventHandler OnWatchReplayButtonClicked;
		public new event EventHandler OnQuitButtonClicked;
		public new event EventHandler OnRetryButtonClicked;
		public new event EventHandler OnShareButtonClicked;
		public new event EventHandler OnLuckyDrawButtonClicked;

		/// <summary>
		/// Each getter reads the table filled in Awake, so reading one before Awake throws because
		/// _components is still null. Score and BestScore are virtual so subclasses can point them
		/// elsewhere.
		/// </summary>
		public Text Caption{get{ return _components["Caption@Text"] as Text; }} 
		public virtual Text Score{get{ return _components["Score@Text"] as Text; }}
		public Text TrianglePoint{get{ return _components["TrianglePoint@Text"] as Text; }}
		public virtual Text BestScore{get{ return _components["BestScore@Text"] as Text; }}
		#endregion

		#region Engine Events
		/// <summary>
		/// Pairs with AdMob.Show at the end of Awake, so the banner lives exactly as long as this
		/// object.
		/// </summary>
		protected virtual void OnDestroy ()
		{
			AdMob.Hide (Ad.Type.Banner);
		}

		protected virtual void Awake ()
		{
			// Keys follow a "Path@Type" pattern. Dictionary.Add throws on a duplicate key, and a
			// missing child path makes transform.Find return null, so the prefab must contain
			// every path listed here.
			_components = new Dictionary<string, Component> ();
			_components.Add ("Root@CanvasGroup", transform.GetComponent<CanvasGroup>());
			_components.Add ("LookAround@RectTransform", transform.Find ("LookAround").GetComponent<RectTransform>());
			_components.Add ("LookAround@CanvasGroup", transform.Find ("LookAround").GetComponent<CanvasGroup>());
			_components.Add ("BuddhaLight@Image", transform.Find ("LookAround/BuddhaLight").GetComponent<Image>());
			// The listener checks the event for null, so a click with no subscribers does nothing.
			_components.Add("LuckyDraw@Button", transform.Find("LookAround/LuckyDraw").GetComponent<Button>());
			(_components["LuckyDraw@Button"] as Button).onClick.AddListener(()=>{if(OnLuckyDrawButtonClicked!=null){OnLuckyDrawButtonClicked(this, EventArgs.Empty);}});
			_components.Add("LuckyDraw.Free@Image", transform.Find("LookAround/LuckyDraw/Free").GetComponent<Image>());


			_components.Add ("Window.Content@RectTransform", transform.Find ("Window/Content").GetComponent<RectTransform>());
			_components.Add ("Window.Content@CanvasGroup", transform.Find ("Window/Content").GetComponent<CanvasGroup>());
			_components.Add ("Window.Content@LayoutGroup", transform.Find ("Window/Content").GetComponent<LayoutGroup>());
			_components.Add ("Window@RectTransform", transform.Find ("Window").GetComponent<RectTransform>());
			_components.Add ("Caption@Text", transform.Find ("Window/Content/Header/Caption/Label").GetComponent<Text>());
			_components.Add ("Score@Text", transform.Find ("Window/Content/Body/Rewards/Score").GetComponent<Text>());
			_components.Add ("TrianglePoint@Text", transform.Find ("Window/Content/Body/Rewards/TrianglePoint/Amount").GetComponent<Text>());
			_components.Add ("BestScore@Text", transform.Find ("Window/Content/Body/BestScore/Value").GetComponent<Text>());

			// These are subscribed inside Awake, before any caller can attach a handler, so the
			// click sound plays before other handlers because multicast delegates run in
			// subscription order.
			OnWatchReplayButtonClicked += (object sender, EventArgs e)=>{AudioPlayer.Play ("SFX.Click");};
			OnQuitButtonClicked += (object sender, EventArgs e)=>{AudioPlayer.Play("SFX.Click");};
			OnRetryButtonClicked +=	(object sender, EventArgs e)=>{AudioPlayer.Play("SFX.Click");};
			OnShareButtonClicked += (object sender, EventArgs e)=>{AudioPlayer.Play("SFX.Click");};


			_components.Add ("WatchReplay@Button", transform.Find ("Window/Content/Body/WatchReplay").GetComponent<Button>());
			(_components ["WatchReplay@Button"] as Button).onClick.AddListener (() => {if (OnWatchReplayButtonClicked != null) {OnWatchReplayButtonClicked (this, EventArgs.Empty);}});
			_components.Add ("Quit@Button", transform.Find ("Window/Content/Footer/Quit").GetComponent<Button>());
			(_components ["Quit@Button"] as Button).onClick.AddListener (() => {if (OnQuitButtonClicked != null) {OnQuitButtonClicked (this, EventArgs.Empty);}});
			_components.Add ("Retry@Button", transform.Find ("Window/Content/Footer/Retry").GetComponent<Button>());
			(_components ["Retry@Button"] as Button).onClick.AddListener (() => {if (OnRetryButtonClicked != null) {OnRetryButtonClicked (this, EventArgs.Empty);}});
			_components.Add ("Share@Button", transform.Find ("Window/Content/Footer/Share").GetComponent<Button>());
			(_components ["Share@Button"] as Button).onClick.AddListener (() => {if (OnShareButtonClicked != null) {OnShareButtonClicked (this, EventArgs.Empty);}});

			// The content's layout group must be a VerticalLayoutGroup; with any other type, the
			// as-cast yields null and setting spacing throws.
			var layoutGroup = _components ["Window.Content@LayoutGroup"] as VerticalLayoutGroup;
			// GetInt returns 0 for a missing key, so recording counts as disabled by default. When
			// enabled, the replay button shows with 40 spacing; otherwise it is hidden and the
			// spacing widens to 80 to fill the gap. The Share button's interactable state follows
			// the same flag.
			if (PlayerPrefs.GetInt ("Everyplay.Recording.Enabled") == 1) {
				layoutGroup.spacing = 40;
				_components ["WatchReplay@Button"].gameObject.SetActive (true);
			(_components ["Share@Button"] as Button).interactable = true;
			} else {
				layoutGroup.spacing = 80;
				_components ["WatchReplay@Button"].gameObject.SetActive (false);
			(_components ["Share@Button"] as Button).interactable = false;
			}


			// The same label is also registered as Caption@Text, so later writes through Caption
			// replace this localized text.
			transform.Find<Text>("Window/Content/Header/Caption/Label").text= Localization.Get("Gameplay.Result.Subject");
			transform.Find<Text>("Window/Content/Body/BestScore/Subject").text= Localization.Get("Gameplay.BestScore.Subject");

			AdMob.Show (Ad.Type.Banner);
		}

		void Start ()
		{
			// Start runs after Awake, so the component table is filled before the animation reads
			// it.
			StartCoroutine (Expand ());


		}

		#endregion

		#region Public API
		/// <summary>
		/// The sprite covers the whole texture with a centred pivot. A null texture throws, and
		/// every call creates a new Sprite.
		/// </summary>
		public void SetThumbnail (Texture2D texture)
		{
			var sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			var image = transform.Find ("Window/Content/Body/WatchReplay/Thumbnail/Content/Image").GetComponent<Image> ();
			image.sprite = sprite;
		}
		#endregion

		#region Private API
		/// <summary>
		/// Each wait matches the length of the step before it. The drips end at 0.5 s, the popup
		/// expands at 1.0 s, and the width, height and fade steps take 0.25 s each, so LookAround
		/// appears at 1.75 s.
		/// </summary>
		IEnumerator Expand ()
		{
			Canvas canvas = Program.GetCanvas (RenderMode.ScreenSpaceCamera);
			// Dividing by scaleFactor turns pixels into canvas units: a 1080-pixel-wide canvas at
			// scale 2 is 540 units wide, so the square starts at x = 270.
			float screenWidth = canvas.pixelRect.width / canvas.scaleFactor;
			float screenHeight = canvas.pixelRect.height / canvas.scaleFactor;
			(_components ["LookAround@RectTransform"] as RectTransform).anchoredPosition = Vector2.zero;
			// LookAround is reset to the origin and hidden, and the content is fully transparent
			// until the fade step.
			_components ["LookAround@CanvasGroup"].gameObject.SetActive (false);
			(_components ["Window.Content@CanvasGroup"] as CanvasGroup).alpha = 0;

			Action turnIntoBall = delegate() {
				var rectTransform = _components ["Window@RectTransform"] as RectTransform;
				rectTransform.SetWidth (64);
				rectTransform.SetHeight (64);
				rectTransform.anchoredPosition = new Vector2(screenWidth/2, screenHeight/2);
			};
			turnIntoBall ();
			// Holds only the most recently created tween; each action below overwrites it.
			Tween tween;
			Action rotate = delegate () {
				var rectTransform = _components ["Window@RectTransform"] as RectTransform;
				float a = rectTransform.anchoredPosition.x, b = 0;
				// Slides x from screen centre to 0 over 1 s, while bounce below moves y to 0 over
				// 0.75 s at the same time.
				tween = Tween.Create (gameObject, Easing.QuadOut, a, b, 1.0f);
				tween.onValueChanged += delegate (ValueType value) {
					var v = rectTransform.anchoredPosition;
					v.x = (float)value;
					rectTransform.anchoredPosition = v;
				};
			};
			rotate ();
			Action bounce = delegate () {
				var rectTransform = _components ["Window@RectTransform"] as RectTransform;
				float a = rectTransform.anchoredPosition.y, b = 0;
				tween = Tween.Create (gameObject, Easing.BounceOut, a, b, 0.75f);
				tween.onValueChanged += delegate (ValueType value) {
					var v = rectTransform.anchoredPosition;
					v.y = (float)value;
					rectTransform.anchoredPosition = v;
				};
			};
			bounce ();
			// The two drips sound at 0.25 s and 0.5 s, while the bounce is still running.
			for (int i = 0; i < 2; ++i) {
				yield return new WaitForSeconds (0.25f);
				AudioPlayer.Play ("SFX.Drip");
			}


			yield return new WaitForSeconds (0.5f);
			AudioPlayer.Play ("SFX.PopupExpand");
			Action resize = null;
			// The first pass widens the square to the content width while keeping its height at
			// 64. The reassignment below then grows it to the full content size, so the popup
			// opens sideways first and then downward.
			resize = delegate () {
				var rectTransform = _components ["Window@RectTransform"] as RectTransform;
				var a = rectTransform.sizeDelta;
				var b = new Vector2((_components ["Window.Content@RectTransform"] as RectTransform).sizeDelta.x, 64);
				tween = Tween.Create (gameObject, Easing.QuadOut, a, b, 0.25f);
				tween.onValueChanged += delegate (ValueType value) {
					rectTransform.sizeDelta = (Vector2)value;
				};
			};
			resize();
			yield return new WaitForSeconds (0.25f);
			resize = delegate () {
				var rectTransform = _components ["Window@RectTransform"] as RectTransform;
				var a = rectTransform.sizeDelta;
				var b = (_components ["Window.Content@RectTransform"] as RectTransform).sizeDelta;
				tween = Tween.Create (gameObject, Easing.QuadOut, a, b, 0.25f);
				tween.onValueChanged += delegate (ValueType value) {
					rectTransform.sizeDelta = (Vector2)value;
				};
			};
			resize();
			yield return new WaitForSeconds (0.25f);
			Action fade = delegate () {
				tween = Tween.Create (gameObject, Easing.Linear, 0f, 1f, 0.25f);
				tween.onValueChanged += delegate (ValueType value) {
					(_components ["Window.Content@CanvasGroup"] as CanvasGroup).alpha = (float)value;
				};
			};
			fade ();
			yield return new WaitForSeconds (0.25f);
			_components ["LookAround@CanvasGroup"].gameObject.SetActive (true);
			// The Free badge shows only when more than 10 minutes have passed since the stored
			// time: 15 minutes gives 15 > 10 and shows it, exactly 10 hides it. Without the key,
			// the badge keeps its prefab state. A string that does not parse under the invariant
			// culture throws and ends the coroutine here.
			if (PlayerPrefs.HasKey ("LuckyDraw.Free.DateTime")) {
				var _current = System.DateTime.Now;
				var _last = Convert.ToDateTime (PlayerPrefs.GetString ("LuckyDraw.Free.DateTime"), CultureInfo.InvariantCulture);
				double _cooldown = 10;
				double _diff = _current.Subtract (_last).TotalMinutes;
				_components ["LuckyDraw.Free@Image"].gameObject.SetActive (_diff>_cooldown);
			}

			Action surface = delegate () {
				var rectTransform = _components ["LookAround@RectTransform"] as RectTransform;
				var a = Vector2.zero;
				// Raises LookAround to half the content height minus 60; for content 800 units
				// tall that is y = 340.
				var b = new Vector2(a.x, (_components ["Window.Content@RectTransform"] as RectTransform).sizeDelta.y/2-60);
				tween = Tween.Create (gameObject, Easing.QuadOut, a, b, 0.5f);
				tween.onValueChanged += delegate (ValueType value) {
					rectTransform.anchoredPosition = (Vector2)value;
				};
			};
			surface();
			// Reassigns rotate to spin the light from 0 to -360 degrees every 20 s, looping. Its
			// tween is attached to the image's own GameObject.
			rotate = delegate () {
				var image = _components["BuddhaLight@Image"] as Image;
				tween = Tween.Create(image.gameObject, Easing.Linear, 0f, -360f, 20.0f);
				tween.Loop = WrapMode.Loop;
				tween.onValueChanged += delegate(ValueType value) {
					var e = image.transform.localEulerAngles;
					e.z = (float)value;
					image.transform.localEulerAngles = e;
				};
			};
			rotate();
		}

		/// <summary>
		/// The steps take 0.5 + 0.25 + 0.25 + 0.25 + 0.25 = 1.5 s, matching the Dispose delay in
		/// Close. The final step scales the window to 0 rather than leaving a 64-unit square.
		/// </summary>
		IEnumerator Collapse ()
		{
			Tween tween;
			Action dive = delegate () {
				var rectTransform = _components ["LookAround@RectTransform"] as RectTransform;
				var a = rectTransform.anchoredPosition;
				var b = Vector2.zero;
				tween = Tween.Create (gameObject, Easing.QuadOut, a, b, 0.5f);
				tween.onValueChanged += delegate (ValueType value) {
					rectTransform.anchoredPosition = (Vector2)value;
				};
			};
			dive ();
			yield return new WaitForSeconds (0.5f);
			_components ["LookAround@CanvasGroup"].gameObject.SetActive (false);
			Action Fade = delegate () {
				tween = Tween.Create (gameObject, Easing.Linear, 1f, 0f, 0.25f);
				tween.onValueChanged += delegate (ValueType value) {
					(_components ["Window.Content@CanvasGroup"] as CanvasGroup).alpha = (float)value;
				};
			};
			Fade ();
			yield return new WaitForSeconds (0.25f);
			AudioPlayer.Play ("SFX.PopupCollapse");
			Action resize = null;
			resize = delegate () {
				var rectTransform = _components ["Window@RectTransform"] as RectTransform;
				var a = rectTransform.sizeDelta;
				var b = new Vector2((_components ["Window.Content@RectTransform"] as RectTransform).sizeDelta.x, 64);
				tween = Tween.Create (gameObject, Easing.QuadOut, a, b, 0.25f);
				tween.onValueChanged += delegate (ValueType value) {
					rectTransform.sizeDelta = (Vector2)value;
				};
			};
			resize();
			yield return new WaitForSeconds (0.25f);
			resize = delegate () {
				var rectTransform = _components ["Window@RectTransform"] as RectTransform;
				var a = rectTransform.sizeDelta;
				var b = new Vector2(64, 64);
				tween = Tween.Create (gameObject, Easing.QuadOut, a, b, 0.25f);
				tween.onValueChanged += delegate (ValueType value) {
					rectTransform.sizeDelta = (Vector2)value;
				};
			};
			resize();
			yield return new WaitForSeconds (0.25f);
			Action minify = delegate () {
				var rectTransform = _components ["Window@RectTransform"] as RectTransform;
				tween = Tween.Create (gameObject, Easing.QuadOut, 1f, 0f, 0.25f);
				tween.onValueChanged += delegate (ValueType value) {
					rectTransform.localScale = Vector3.one * (float)value;
				};
			};
			minify ();
		}
		#endregion

		#region Abstract Implementations

		/// <summary>
		/// Turning off interactable blocks further button clicks during the collapse. Invoke looks
		/// up Dispose by name after 1.5 s, the length of Collapse.
		/// </summary>
		public override void Close ()
		{
			(_components ["Root@CanvasGroup"] as CanvasGroup).interactable = false;
			StartCoroutine (Collapse ());
			Invoke ("Dispose", 1.5f);
		}

		public override void Dispose ()
		{
			base.Dispose ();
		}
		#endregion

		#region Fields
		/// <summary>
		/// Protected so subclasses can read it and add entries; it is created and filled in Awake.
		/// </summary>
		protected Dictionary<string, Component> _components;
		#endregion
	}
}
