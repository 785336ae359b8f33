/*
 * Serializable record that stores position, rotation and scale as strings, parsed to Vector3 when
 * read. It also holds key/value arguments that are rebuilt into a dictionary after Unity
 * deserializes the object.
 */
using System.Collections.Generic;
using Oblarel.Triangle.Data.Json;
using KeyValuePair = Oblarel.Triangle.Data.Json.KeyValuePair;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
	[System.Serializable]
	public class Dynamic : ISerializationCallbackReceiver
	{
		[SerializeField] List<KeyValuePair> _arguments;
		[System.NonSerialized] public Dictionary<string, string> arguments;
		[SerializeField] string _position;
		[SerializeField] string _rotation;
		[SerializeField] public string _scale;

		public Vector3 position
		{
			get { return B2Engine.Convert.ToVector3 (_position); }
			set { _position = value.ToString (); }
		}

		public Vector3 rotation
		{
			get { return B2Engine.Convert.ToVector3 (_rotation); }
			set { _rotation = value.ToString (); }
		}

		public Vector3 scale
		{
			get { return B2Engine.Convert.ToVector3 (_scale); }
			set { _scale = value.ToString (); }
		}

		public void OnBeforeSerialize ()
		{
		}

		public void OnAfterDeserialize ()
		{
			// The dictionary is rebuilt on each deserialize, and Add throws on a duplicate key.
			// Changes to arguments are never written back to _arguments, because OnBeforeSerialize
			// does nothing.
			arguments = new Dictionary<string, string> ();
			foreach (KeyValuePair pair in _arguments)
			{
				arguments.Add (pair.key, pair.value);
			}
		}
	}
}
