/*
 * Pairs a reward kind with a quantity, both -1 until set, and converts them to and from
 * SimpleJSON.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class Reward
    {
        public enum Type
        {
            None = -1,
            TrianglePoint
        }

        [SerializeField] int _type;
        [SerializeField] public int quantity;

        public Reward()
        {
            _type = -1;
            quantity = -1;
        }

        public Type type
        {
            get { return (Type)_type; }
            set { _type = (int)value; }
        }

		#region JSON Serialization
        public JSONClass ToJsonObject()
        {
			JSONClass json = new JSONClass ();

			// Fields still at -1 are left out, so an unset reward serializes to an empty object.
			if (_type != -1) 
				json.Add ("_type", new JSONData (_type));

			if (quantity != -1)
				json.Add ("quantity", new JSONData (quantity));

			return json;
		}

		public string ToJson()
		{
			return ToJsonObject ().ToString ();
		}

		public void FromJsonOverwrite (string json)
		{
			JSONNode node = SimpleJSON.JSON.Parse (json);
			FromJsonOverwrite (node);
		}

		public void FromJsonOverwrite (JSONNode node)
		{
			// Reads the "_type" key, matching the key that ToJsonObject writes, rather than
			// "type".
			_type = node ["_type"].AsInt;
			quantity = node ["quantity"].AsInt;
		}
		#endregion
    }
}
