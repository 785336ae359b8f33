/*
 * Stores position, rotation and scale as strings and converts them to Vector3 on access. It reads
 * and writes them as a SimpleJSON object with those three keys. Both FromJsonOverwrite overloads
 * end by replacing all three strings from a parsed node.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class Transform
    {
        public Transform()
        {
            
        }

        string _position;
        string _rotation;
        string _scale;

        public Vector3 position
        {
            get { return B2Engine.Convert.ToVector3 (_position); }
            // The "R" round-trip format is applied to each component, which keeps full float
            // precision so the value survives storage as a string.
            set { _position = value.ToString("R"); }
        }

        public Vector3 rotation
        {
            get { return B2Engine.Convert.ToVector3 (_rotation); }
            set { _rotation = value.ToString("R"); }
        }

        public Vector3 scale
        {
            get { return B2Engine.Convert.ToVector3 (_scale); }
            set { _scale = value.ToString("R"); }
        }
        
		#region JSON Serialization
		public JSONClass ToJsonObject()
		{
			JSONClass json = new JSONClass ();
			json.Add ("position", new JSONData (_position));
			json.Add ("rotation", new JSONData (_rotation));
			json.Add ("scale", new JSONData (_scale));
			return json;
		}

		public string ToJson()
		{
			return ToJsonObject ().ToString ();
		}

		public void FromJsonOverwrite (string json)
		{
			// The string overload parses the text and then uses the node overload for the field
			// assignments.
			JSONNode node = SimpleJSON.JSON.Parse (json);
			FromJsonOverwrite (node);
		}

		public void FromJsonOverwrite (JSONNode node)
		{
			_position = node ["position"].Value;
			_rotation = node ["rotation"].Value;
			_scale = node ["scale"].Value;
		}
		#endregion
    }
}
