/*
 * Stores one dot's code and position for a level design and converts it to and from SimpleJSON.
 * The position is kept as text and converted to a Vector3 on each read. FromJsonOverwrite accepts
 * the position either at the top level or nested under "transform".
 */
using Oblarel.Triangle.Gameplay.Dynamic;
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class Dot
    {
        public Dot()
        {
            
        }

        private int _code;
        private string _position;
        /// <summary>
        /// The transform reference is neither written nor read by the JSON methods.
        /// </summary>
        public Transform transform;

        /// <summary>
        /// Fully qualified because this class is also named Dot; the int field is cast to the
        /// gameplay Dot.Code enum.
        /// </summary>
        public Oblarel.Triangle.Gameplay.Dynamic.Dot.Code Code
        {
            get { return (Oblarel.Triangle.Gameplay.Dynamic.Dot.Code)_code; }
            set { _code = (int)value; }
        }

        public Vector3 Position
        {
            get { return B2Engine.Convert.ToVector3 (_position); }
            // Stored through Vector3.ToString("F3"), so each component is rounded to three
            // decimals; for example 1.23456 is kept as 1.235.
            set { _position = value.ToString("F3"); }
        }

        #region JSON Serialization
        public JSONClass ToJsonObject()
        {
            JSONClass json = new JSONClass();
            json.Add("code", new JSONData(_code));
            json.Add("position", new JSONData(_position));
            return json;
        }

        public string ToJson()
        {
            return ToJsonObject().ToString();
        }

        public void FromJsonOverwrite(string json)
        {
            JSONNode node = SimpleJSON.JSON.Parse(json);
            FromJsonOverwrite(node);
        }

        public void FromJsonOverwrite(JSONNode node)
        {
            _code = node["code"].AsInt;

			if (node ["position"] != null)
			{
				_position = node ["position"].Value;
			}

			// Checked after the top-level key, so when both keys are present the nested transform
			// position wins.
			if (node ["transform"] ["position"] != null)
			{
				_position = node ["transform"] ["position"].Value;
			}
        }
        #endregion
    }
}
