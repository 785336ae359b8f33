/*
 * The timed-mode toolbar. Create returns it typed as the base Toolbar, and Awake creates one
 * booster box each for Sandglass, Killer and Wild under the Boxes container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Booster = Oblarel.Triangle.Models.Booster;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class TimeToolbar : Toolbar
	{
		#region Static APIs
		static public new Toolbar Create () {
			UnityEngine.Object prefab = Resources.Load ("Layouts/Gameplay/Toolbar");
			var obj = Instantiate (prefab) as GameObject;
			obj.name = "Toolbar";
			return obj.AddComponent<TimeToolbar> ();
		}
		#endregion

		#region Engine Events
		protected override void Awake () {
			base.Awake ();

			// Whatever list _boxes held after base.Awake is replaced. The array order below sets
			// both the sibling order and the list order: Sandglass, then Killer, then Wild.
			_boxes = new List<BoosterBox> ();
			Booster.Type[] types = new Booster.Type[]{Booster.Type.Sandglass, Booster.Type.Killer, Booster.Type.Wild};
			Transform parent = components ["Boxes@RectTransform"].transform;
			for (int i = 0; i < types.Length; ++i) {
				BoosterBox box = BoosterBox.Create ();
				box.transform.SetParent (parent, false);
				box.name = string.Format ("BoosterBox [{0}]", types [i]);
				box.type = types [i];
				_boxes.Add (box);
			}
		}
		#endregion
	}
}
