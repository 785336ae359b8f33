/*
 * A result box variant that instantiates the timed-mode prefab, names it, and otherwise inherits
 * all its behaviour; that prefab must contain every child path ResultBox.Awake looks up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class TimeResultBox : ResultBox
	{
		static public new TimeResultBox Create () {
			UnityEngine.Object prefab = Resources.Load ("Layouts/Gameplay/TimeResultBox");
			var obj = Instantiate (prefab) as GameObject;
			obj.name = "TimeResultBox";
			return obj.AddComponent<TimeResultBox> ();
		}

	}
}
