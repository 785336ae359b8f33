/*
 * The pause window shows the current and best score and raises quit, resume and retry events from
 * its three buttons, each click playing the click sound first. Awake looks its parts up by path
 * under Window/Content and keeps them by key, so the score setters and Close depend on Awake
 * having run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class PauseBox : View
	{
		#region Fields, Properties
		public event EventHandler OnQuitButtonClicked;
		public event EventHandler OnResumeButtonClicked;
		public event EventHandler OnRetryButtonClicked;

		public virtual int Score {
			// Written as a whole number with the format "0".
			set { (_components ["Score@Text"] as Text).text = value.ToString ("0"); }
		}

		public virtual int BestScore {
			set { (_components ["BestScore@Text"] as Text).text = value.ToString ("0"); }
		}
		#endregion

		#region Engine Events
		protected virtual void Awake () {
			_components = new Dictionary<string, Component> ();
			_components.Add ("Root@CanvasGroup", GetComponent<CanvasGroup> ());
			_components.Add ("Score@Text", transform.Find ("Window/Content/Body/Score").GetComponent<Text> ());
			_components.Add ("BestScore@Text", transform.Find ("Window/Content/Body/BestScore/Value").GetComponent<Text> ());
			_components.Add ("Quit@Button", transform.Find ("Window/Content/Footer/Quit").GetComponent<Button> ());
			_components.Add ("Resume@Button", transform.Find ("Window/Content/Footer/Resume").GetComponent<Button> ());
			_components.Add ("Retry@Button", transform.Find ("Window/Content/Footer/Retry").GetComponent<Button> ());

			(_components ["Quit@Button"] as Button).onClick.AddListener (() => { AudioPlayer.Play ("SFX.Click"); if (OnQuitButtonClicked != null) OnQuitButtonClicked (this, EventArgs.Empty); });
			(_components ["Resume@Button"] as Button).onClick.AddListener (() => { AudioPlayer.Play ("SFX.Click"); if (OnResumeButtonClicked != null) OnResumeButtonClicked (this, EventArgs.Empty); });
			(_components ["Retry@Button"] as Button).onClick.AddListener (() => { AudioPlayer.Play ("SFX.Click"); if (OnRetryButtonClicked != null) OnRetryButtonClicked (this, EventArgs.Empty); });

			transform.Find<Text> ("Window/Content/Body/BestScore/Subject").text = Localization.Get ("Gameplay.BestScore.Subject");
		}
		#endregion

		#region Abstract Implementations
		public override void Close () {
			CanvasGroup root = _components ["Root@CanvasGroup"] as CanvasGroup;
			// The buttons stop answering at once, so no second click lands during the fade.
			root.interactable = false;

			// Alpha runs from 1 to 0 over 0.25 s, and Dispose is timed for the moment the fade
			// ends.
			Tween tween = Tween.Create (gameObject, Easing.Linear, 1f, 0f, 0.25f);
			tween.onValueChanged += delegate (ValueType value) {
				root.alpha = (float)value;
			};
			Invoke ("Dispose", 0.25f);
		}
		#endregion
	}
}
