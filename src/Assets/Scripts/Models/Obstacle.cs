/*
 * Describes one obstacle by a Unity primitive type plus a position, rotation and scale, each
 * vector kept as text and converted to a Vector3 on every read. ToJsonObject and FromJsonOverwrite
 * write and read the stored strings as they are, under "type", "position", "rotation" and "scale",
 * so serialization parses no vectors.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class Obstacle
    {
        public Obstacle()
        {

        }

        int _type;
        string _position;
        string _rotation;
        string _scale;

        public PrimitiveType Type
        {
            // _type holds a PrimitiveType value as an int and starts at 0, because no constructor
            // sets it.
            get { return (PrimitiveType)_type; }
            set { _type = (int)value; }
        }

        public Vector3 Position
        {
            get { return B2Engine.Convert.ToVector3 (_position); }
            // Each setter rounds every component to three decimals through ToString("F3"), so a
            // value read back can differ from the one set; Rotation and Scale behave the same way.
            set { _position = value.ToString("F3"); }
        }

        public Vector3 Rotation
        {
            get { return B2Engine.Convert.ToVector3 (_rotation); }
            set { _rotation = value.ToString("F3"); }
        }

        public Vector3 Scale
        {
            get { return B2Engine.Convert.ToVector3 (_scale); }
            set { _scale = value.ToString("F3"); }
        }
        
        #region JSON Serialization
		public JSONClass ToJsonObject()
		{
			JSONClass json = new JSONClass ();
            json.Add ("type", new JSONData (_type));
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
			JSONNode node = SimpleJSON.JSON.Parse (json);
			FromJsonOverwrite (node);
		}
        
		public void FromJsonOverwrite (JSONNode node)
		{
            _type = node ["type"].AsInt;
			_position = node ["position"].Value;
			_rotation = node ["rotation"].Value;
			_scale = node ["scale"].Value;
        }
		#endregion
    }
}
