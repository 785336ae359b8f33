/*
 * The timed-mode pause box, built from its own prefab. Its Score and BestScore setters write into
 * the text entries of the base class's component table, showing "-" when the value is -1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class TimePauseBox : PauseBox
	{
		static public new TimePauseBox Create () {
			UnityEngine.Object prefab = Resources.Load ("Layouts/Gameplay/TimePauseBox");
			var obj = Instantiate (prefab) as GameObject;
			obj.name = "TimePauseBox";
			return obj.AddComponent<TimePauseBox> ();
		}

        #region Properties
        public override int Score
        {
            set
            {
                // Only -1 maps to "-"; any other negative, such as -5, prints as "-5".
                string str = value == -1 ? "-" : value.ToString("0");
                (_components["Score@Text"] as Text).text = str;
            }
        }

        public override int BestScore
        {
            set
            {
                string str = value == -1 ? "-" : value.ToString("0");
                (_components["BestScore@Text"] as Text).text = str;
            }
        }
        #endregion
    }
}
