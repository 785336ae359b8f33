/*
 * Builds a white 96-point text, 640 by 128, anchored at the centre but placed 1024 units above it,
 * and gives it the skin. It then tweens the text down to the centre in half a second with an
 * overshooting ease. Two seconds after Initialize it terminates and then calls onTerminate, if one
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;
using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
	// "Time's Up" slides in to the centre and ends two seconds later
	public class TimesUpBox : ViewBackup
	{
		public Text noumenon;

		public System.Action onTerminate;

		public override void Initialize ()
		{
			noumenon = CreateNoumenon ();
			Reform ();

			// iTween calls OnSlideTo by name on each step with the current position.
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", noumenon.rectTransform.anchoredPosition,
				"to", Vector2.zero,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutBack,
				"onupdate", "OnSlideTo"
				));

			Invoke ("Terminate", 2f);
		}

		Text CreateNoumenon ()
		{
			var go_ = new GameObject ();
			go_.transform.SetParent (this.transform, false);
			var r = go_.AddComponent<RectTransform> ();
			r.name = string.Format ("Noumenon ({0})", r.GetHashCode ());
			r.SetAnchor (Anchor.MIDDLE_CENTER);
			r.SetWidth (640f);
			r.SetHeight (128f);
			r.SetPivot (Pivot.MIDDLE_CENTER);
			r.anchoredPosition = new Vector2 (0f, 1024f);
			var text = r.gameObject.AddComponent<Text> ();
			text.text = "Time's Up";
			text.font = Resources.GetBuiltinResource<Font> ("Arial.ttf");
			text.fontSize = 96;
			text.alignment = TextAnchor.MiddleCenter;
			text.color = Color.white;
			return text;
		}

		void OnSlideTo (Vector2 _value)
		{
			noumenon.rectTransform.anchoredPosition = _value;
		}

		// Takes the skin again after a retry
		public virtual void Reform ()
		{
			// The font and colour come from the ready box's textual skin entry.
			var _textualData = Customization.GetTextual ("ReadyBox.Noumenon");
			noumenon.font = _textualData.font;
			noumenon.color = _textualData.color;
		}

		public override void Terminate ()
		{
			base.Terminate ();
			if (onTerminate != null)
				onTerminate ();
		}
	}
}
