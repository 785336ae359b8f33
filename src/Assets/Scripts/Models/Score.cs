/*
 * Holds a score value tagged with a Trial.Type and loads both from the JSON keys "_type" and
 * "value".
 */
using Oblarel.Triangle.Models.Json;
using Oblarel.Triangle.Repositories;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
	[System.Serializable]
	public class Score
	{
		[SerializeField] private int _type;
		public int value;

		public Trial.Type type
		{
			// The int field is cast directly, with no check that it names a defined Trial.Type.
			get { return (Trial.Type)_type; }
			set { _type = (int)value; }
		}

		public void FromJsonOverwrite (string json)
		{
			JSONNode node = SimpleJSON.JSON.Parse (json);
			FromJsonOverwrite (node);
		}

		public void FromJsonOverwrite (JSONNode node)
		{
			_type = node ["_type"].AsInt;
			value = node ["value"].AsInt;
		}
	}
}
