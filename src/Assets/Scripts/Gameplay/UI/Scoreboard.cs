/*
 * Shows the score in the gameplay infobar. Create instantiates the prefab and attaches this
 * component, Awake maps the Score child's text, and Reform applies the customised font and colour;
 * Start runs it once, and it can be called again to restyle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class Scoreboard : View
	{
		static public Scoreboard Create () {
			UnityEngine.Object prefab = Resources.Load ("Layouts/Gameplay/scoreboard");
			var obj = Instantiate (prefab) as GameObject;
			return obj.AddComponent<Scoreboard> ();
		}

		#region Private Fields
		Dictionary<string, Component> _components;
		#endregion

		#region Properties
		public Text Score {
			get { return _components["Score@Text"] as Text; }
		}
		#endregion

		#region Engine Events
		/// <summary>
		/// This runs during AddComponent in Create when the instance is active, so Score can be
		/// used as soon as Create returns.
		/// </summary>
		void Awake () {
			_components = new Dictionary<string, Component> ();
			_components .Add ("Score@Text", transform.Find ("Score").GetComponent<Text>());
		}

		void Start () {
			Reform ();
		}
		#endregion

		#region APIs
		public void Reform () {
			var score = Customization.GetTextual ("Infobar.Scoreboard.Score");
			Score.font = score.font;
			Score.color = score.color;
		}
		#endregion
	}
}
