/*
 * A progress box variant that adds a Time text. Awake registers it in the base's component table,
 * and Reform applies the customised font and colour after the base styling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class TimerBox : ProgressBox
	{
		static public new TimerBox Create () {
			UnityEngine.Object prefab = Resources.Load ("Layouts/Gameplay/timerBox");
			var obj = Instantiate (prefab) as GameObject;
			return obj.AddComponent<TimerBox> ();
		}

		#region Properties
		public Text Time { get { return _components["Time@Text"] as Text; }}
		#endregion

		#region Engine Events
		protected override void Awake () {
			base.Awake ();
			// This must follow base.Awake, which is expected to create _components. Adding
			// "Time@Text" a second time would throw.
			_components .Add ("Time@Text", transform.Find ("Time").GetComponent<Text>());
		}

		protected override void Start () {
			base.Start ();
			Reform ();
		}
		#endregion

		#region APIs
		public override void Reform () {
			base.Reform ();
			var time = Customization.GetTextual ("Infobar.TimerBox.Time");
			Time.font = time.font;
			Time.color = time.color;
		}
		#endregion
	}
}
