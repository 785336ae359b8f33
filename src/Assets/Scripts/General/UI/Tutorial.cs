/*
 * Shows the tutorial lesson list. Awake wires the back button and one button per lesson child of
 * the scroll content. A lesson click stores that lesson's level code and a difficulty of -1 in
 * PlayerPrefs, then redirects to the tutorial gameplay site. Back disables the buttons, fades out,
 * returns to the parent Home and terminates the view a second later. Show and Hide run as named
 * coroutines that restart named iTween value tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using B2Engine;
namespace Oblarel.Triangle.General.UI
{
	public class Tutorial : ViewBackup
	{
		public Dictionary<string, Transform> transforms;
		public Dictionary<string, Button> buttons;
		public CanvasGroup canvasGroup;
		public Image background;
		/// <summary>
		/// Both accessors assume the parent view is a Home; otherwise home is null and program
		/// throws.
		/// </summary>
		public Program program
		{
			get
			{
				return home.program;
			}
		}
		public Home home
		{
			get
			{
				return parent as Home;
			}
		}
		protected override void Awake()
		{
			base.Awake();
			canvasGroup = transform.GetComponent<CanvasGroup>();
			background = transform.Find<Image>("Background");
			FindTransforms();
			FindButtons();
			transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");
		}
		private void FindTransforms()
		{
			transforms = new Dictionary<string, Transform>();
			transforms.Add("Content", transform.Find("Lessons/Viewport/Content"));
		}
		private void FindButtons()
		{
			buttons = new Dictionary<string, Button>();
			// Back Buttons
			Button _button = transform.Find<Button>("Back");
			_button.onClick.AddListener(delegate()
			{
				OnBackClicked();
			});
			buttons.Add("Back", _button);
			// Lesson Buttons
			Transform _content = transforms["Content"];
			int _count = _content.childCount;
			// Lessons are numbered by child index rather than by button count, so a child without
			// a Button still uses up a number.
			for (int i=0; i<_count; i++)
			{
				Transform _child = _content.GetChild(i);
				_button = _child.GetComponent<Button>();
				if(_button == null) continue;
				// The for variable is shared by every closure, so it is copied to give each
				// listener its own index.
				int _index = i;
				_button.onClick.AddListener(delegate()
				{
					OnLessonClicked(_index);
				});
				// Child names become keys, so a duplicate name or a child named "Back" makes Add
				// throw.
				buttons.Add(_child.name, _button);
				// Child 0 reads the key Tutorial_01.Subject.
				string _key = string.Format("Tutorial_{0}.Subject", (i+1).ToString("00"));
				_button.transform.Find<Text>("Text").text = Localization.Get(_key);
			}
		}
		private void OnLessonClicked(int index)
		{
			// Index 0 becomes lesson 1, which gives the level code TUTORIAL-000001.
			int _number = index + 1;
			string _format = "TUTORIAL-{0}";
			string _code = string.Format(_format, _number.ToString("000000"));
			PlayerPrefs.SetInt("Gameplay.Difficulty", -1);
			PlayerPrefs.SetString("Level.Code", _code);
			Program.Redirect(Site.Gameplay_Tutorial);
			AudioPlayer.Play("SFX.Click");
		}
		private void OnBackClicked()
		{
			string _message = string.Format("OnBackClicked ({0})", name);
			Debug.Log(_message);
			AudioPlayer.Play("SFX.Click");
			Eliminate();
		}
		public override void Initialize()
		{
			base.Initialize();
			// Alpha is set to zero before Show so the fade starts from invisible.
			OnFade(0.0f);
			Show();
		}
		public void Show()
		{
			// Both coroutines are stopped first, so only the latest Show or Hide keeps running.
			StopCoroutine("Showing");
			StopCoroutine("Hiding");
			StartCoroutine("Showing");
		}
		IEnumerator Showing()
		{
			iTween.StopByName(gameObject, "Alpha");
			iTween.StopByName(gameObject, "Back.Slide");
			// The one-frame wait separates stopping the named tweens from starting new tweens
			// under the same names.
			yield return null;
			// iTween calls OnFade and OnBackSlide by name on each update.
			iTween.ValueTo(gameObject, iTween.Hash(
				"name", "Alpha",
				"from", canvasGroup.alpha,
				"to", 1.0f, "time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnFade"
			));
			RectTransform _rect = buttons["Back"].transform as RectTransform;
			Vector2 _from = _rect.anchoredPosition;
			Vector2 _to = new Vector2(0, _from.y);
			iTween.ValueTo(gameObject, iTween.Hash(
				"name", "Back.Slide",
				"from", _from,
				"to", _to, "time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuad,
				"onupdate", "OnBackSlide"
			));
		}
		public void Hide()
		{
			StopCoroutine("Showing");
			StopCoroutine("Hiding");
			StartCoroutine("Hiding");
		}
		IEnumerator Hiding()
		{
			iTween.StopByName(gameObject, "Alpha");
			iTween.StopByName(gameObject, "Back.Slide");
			yield return null;
			iTween.ValueTo(gameObject, iTween.Hash(
				"name", "Alpha",
				"from", canvasGroup.alpha,
				"to", 0.0f, "time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnFade"
			));
			RectTransform _rect = buttons["Back"].transform as RectTransform;
			Vector2 _from = _rect.anchoredPosition;
			Vector2 _to = new Vector2(-512, _from.y);
			iTween.ValueTo(gameObject, iTween.Hash(
				"name", "Back.Slide",
				"from", _from,
				"to", _to, "time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuad,
				"onupdate", "OnBackSlide"
			));
		}
		private void OnFade(float _value)
		{
			canvasGroup.alpha = _value;
		}
		private void OnBackSlide(Vector2 _value)
		{
			RectTransform _rect = buttons["Back"].transform as RectTransform;
			_rect.anchoredPosition = _value;
		}
		public override void Eliminate()
		{
			foreach(Button _button in buttons.Values)
			{
				_button.interactable = false;
			}
			Hide();
			home.Return();
			// One second covers the 0.5 s Hide tweens before Terminate runs.
			Invoke("Terminate", 1.0f);
		}
	}
}
