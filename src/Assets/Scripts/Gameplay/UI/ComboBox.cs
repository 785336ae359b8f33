/*
 * Shows the combo counter and its timer. SetCounter slides the box in with a scale pulse on the
 * number when the count is positive, and slides it out otherwise. SetTimer sets the timer image's
 * fill. Slides are named iTweens on this object that move only the x of its anchored position, and
 * Reform applies the customised sprites and fonts.
 */
using UnityEngine;
using UnityEngine.UI;
using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class ComboBox : ViewBackup
	{
		public Image background;
		public Text counter;
		public Text subject;
		public Text multiply;
		public Image timer;

		public System.Action onTerminate;

		protected override void Awake()
		{
			base.Awake();
			background = transform.Find<Image>("Content/Background");
			counter = transform.Find<Text>("Content/Counter");
			subject = transform.Find<Text>("Content/Subject");
			timer = transform.Find<Image>("Content/Timer");
		}

		public override void Initialize()
		{
			base.Initialize();

			Reform();
		}

		public void SetCounter(int _value)
		{
			// A zero or negative count hides the box and leaves the previous number in the text.
			if(_value > 0)
			{
				counter.text = _value.ToString("0");
				Show();
			}
			else
			{
				Hide();
			}
		}

		public void SetTimer(float _value)
		{
			timer.fillAmount = _value;
		}

		public void Show()
		{
			// Stopping the "Slide" tween first keeps a show and a hide from driving x at once.
			// Each new slide starts from the current x.
			iTween.StopByName(gameObject, "Slide");
			//	Show
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"name", "Slide",
				"from", rectTransform.anchoredPosition.x,
				"to", 0.0f,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnSlide"
				));

			// The counter jumps to 1.2× and eases back to 1 over 0.25 s.
			var _from = 1.2f;
			counter.rectTransform.localScale = Vector3.one * _from;
			iTween.StopByName(gameObject, "Counter.Beat");
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"name", "Counter.Beat",
				"from", _from,
				"to", 1.0f,
				"time", 0.25f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnCounterBeat"
				));
		}

		/// <summary>
		/// Slides x out to the box's own width, taken from sizeDelta.x.
		/// </summary>
		public void Hide()
		{
			iTween.StopByName(gameObject, "Slide");
			//	Hide
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"name", "Slide",
				"from", rectTransform.anchoredPosition.x,
				"to", rectTransform.sizeDelta.x,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnSlide"
				));
		}

		void OnSlide(float _value)
		{
			var position = rectTransform.anchoredPosition;
			position.x = _value;
			this.rectTransform.anchoredPosition = position;
		}

		void OnCounterBeat(float _value)
		{
			counter.rectTransform.localScale = Vector3.one * _value;
		}

		// 取消
		public override void Terminate()
		{
			base.Terminate();
			if (onTerminate != null)
			{
				onTerminate();
				// Cleared after the call so the handler runs only once.
				onTerminate = null;
			}
		}

		// 重玩后部分更改Layout的执行
		public virtual void Reform()
		{
			var _graphicData = Customization.GetGraphical("ComboBox.Background") as ImageData;
			this.background.sprite = _graphicData.sprite;
			this.background.color = _graphicData.color;

			// Resizes the background to the native size of its new sprite.
			this.background.SetNativeSize();

			 _graphicData = Customization.GetGraphical("ComboBox.Timer") as ImageData;
			this.timer.sprite = _graphicData.sprite;
			this.timer.color = _graphicData.color;

			var _textualData = Customization.GetTextual("ComboBox.Text");
			counter.font = _textualData.font;
			counter.fontStyle = _textualData.fontStyle;
			counter.color = _textualData.color;
			subject.font = _textualData.font;
			subject.fontStyle = _textualData.fontStyle;
			subject.color = _textualData.color;
		}
	}
}
