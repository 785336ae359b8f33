/*
 * Serializable account record holding identity and device fields, lists of traits, boosters and
 * scores, and a disabled flag. The string FromJsonOverwrite parses its input with SimpleJSON and
 * passes the resulting node to the node overload.
 */
using System.Collections.Generic;
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
	[System.Serializable]
	public class User
	{
		public User()
		{
			
		}

		public string uniqueId;
		public string token;
		public string deviceId;
		public string deviceType;
		public string deviceOS;
		public string username;
        [SerializeField] public List<Trait> traits;
        [SerializeField] public List<Booster> boosters;
        [SerializeField] public List<Score> scores;
		public bool disabled;

		#region JSON Serialization
		public string ToJson ()
		{
			JSONClass json = new JSONClass ();
			return json.ToString ();
		}

		public void FromJsonOverwrite (string json)
		{
			JSONNode node = SimpleJSON.JSON.Parse (json);
			FromJsonOverwrite (node);
		}

		public void FromJsonOverwrite (JSONNode node)
		{

		}
		#endregion
	}
}
