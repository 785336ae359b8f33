/*
 * The timed-mode infobar. Awake adds a timer box and a scoreboard as children, and Start sorts and
 * styles them. SetRemainingTime floors the time, shows "--" for negatives and otherwise turns the
 * wheel 45 degrees. SetScore tweens the shown number from its current text to the new value, or
 * sets it at once when not animated.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class TimeInfobar : Infobar
	{
		static public new TimeInfobar Create () {
            UnityEngine.Object prefab = Resources.Load("Layouts/Gameplay/Infobar");
			GameObject obj = Instantiate (prefab) as GameObject;
			obj.name = "Infobar";
			return obj.AddComponent<TimeInfobar> ();
		}

		#region Private Fields
		private TimerBox _timerBox;
		private Scoreboard _scoreboard;
		#endregion

		#region Engine Events
		protected override void Awake () 
		{
			base.Awake ();

			_timerBox = TimerBox.Create ();
			_timerBox.transform.SetParent (transform, false);
			_scoreboard = Scoreboard.Create ();
			_scoreboard.transform.SetParent (transform, false);
			// Moving the hitbox last puts it above the two children added just before it.
			Hitbox.transform.SetAsLastSibling ();
		}

		protected override void Start () 
		{
			base.Start ();

			Sort ();
			Reform ();
		}
		#endregion

		#region APIs
		public void SetRemainingTime (float value, bool animated = true) {
			// Flooring comes before the sign check: 12.7 shows "12", 0.5 shows "0", and -0.3
			// floors to -1 and shows "--".
			value = Mathf.Floor (value);
			if (value < 0) {
				_timerBox.Time.text = "--";
				return;
			}
			_timerBox.Time.text = value.ToString ("0");
			if (!animated) return;
			// Stopping first cancels any running turn, so each call adds a fresh 45-degree turn
			// starting from wherever the wheel currently is.
			iTween.Stop (_timerBox.Wheel.gameObject);
			iTween.RotateAdd (_timerBox.Wheel.gameObject, iTween.Hash ("z", -45f, "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
		}

		public void SetScore (int value, bool animated = true) {
			if (value < 0) {
				_scoreboard.Score.text = "--";
				return;
			}
			int from;
			// When the text is "--" or otherwise not a number, TryParse leaves from at 0, so going
			// from "--" to 30 counts up from 0.
			int.TryParse (_scoreboard.Score.text, out from);
			int to = value;

			if (!animated) {
				OnScoreUpdate (to);
				return;
			}
			// Stopping the named tween makes a newer score restart from the currently shown value
			// instead of running two counters at once.
			iTween.StopByName (gameObject, "Score.ValueTo");
			// iTween calls OnScoreUpdate by name on this GameObject with each interpolated value.
			iTween.ValueTo (gameObject, iTween.Hash ("name", "Score.ValueTo", "from", from, "to", to, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnScoreUpdate")); 
		}

		void OnScoreUpdate(int _value) {
			_scoreboard.Score.text = _value.ToString ("0");
		}

		void OnClick () {
			var str = string.Format ("OnClick ({0})", name);
			Debug.Log (str);
			AudioPlayer.Play ("SFX.Click");
		}

		/// <summary>
		/// Needs Awake to have run, because _timerBox and _scoreboard are created there.
		/// </summary>
		public virtual void Reform () {
			var background = Customization.GetGraphical ("Infobar.Background") as ImageData;
			Background.sprite = background.sprite;
			Background.color = background.color;

			_timerBox.Reform ();
			_scoreboard.Reform ();
		}
		#endregion
	}
}
