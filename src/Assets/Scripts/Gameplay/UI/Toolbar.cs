/*
 * A bar of booster boxes that can be made non-interactable as a whole through its canvas group.
 * The box list starts empty in Awake; Find returns the box for a booster type, or null, and Reform
 * re-skins every box.
 */
using System.Collections.Generic;
using UnityEngine;
using Booster = Oblarel.Triangle.Models.Booster;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class Toolbar : View
	{
		#region Fields
		protected List<BoosterBox> _boxes;
		#endregion

		#region Properties
		public bool Interactable {
			get { return (_components ["Root@CanvasGroup"] as CanvasGroup).interactable; }
			// Setting this also blocks input to every box inside the bar.
			set { (_components ["Root@CanvasGroup"] as CanvasGroup).interactable = value; }
		}
		#endregion

		#region Engine Events
		protected virtual void Awake () {
			_components = new Dictionary<string, Component> ();
			_components.Add ("Root@CanvasGroup", GetComponent<CanvasGroup> ());
			_components.Add ("Boxes@RectTransform", transform.Find ("Boxes").GetComponent<RectTransform> ());
			_boxes = new List<BoosterBox> ();
		}
		#endregion

		#region APIs
		public BoosterBox Find (Booster.Type type) {
			return _boxes.Find (box => box.type == type);
		}

		public virtual void Reform () {
			_boxes.ForEach (box => box.Reform ());
		}
		#endregion
	}
}
