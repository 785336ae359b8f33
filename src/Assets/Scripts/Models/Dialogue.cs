/*
 * Holds one line of dialogue: narrator and message keys read from JSON, each returned through
 * Localization.Get when it is accessed.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    public class Dialogue
    {
        public Dialogue()
        {
			
        }

        int _character;
        int _emotion;
		string _narrator;
        string _message;
        
        public string character
        {
            get 
            {
                return string.Empty;
            }
        }

        public string emotion
        {
            get 
            {
                return string.Empty;
            }
        }

        public string Narrator
        {
            // Each read calls Localization.Get with the stored key, so no localized text is cached
            // in this object.
            get { return Localization.Get(_narrator); }
        }

        public string Message
        {
            get { return Localization.Get(_message); }
        }

		public JSONClass ToJsonObject()
		{
			JSONClass json = new JSONClass ();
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

		/// <summary>
		/// Only "narrator" and "message" are read; any other keys in the node are ignored.
		/// </summary>
		public void FromJsonOverwrite (JSONNode node)
		{
            _narrator = node["narrator"].Value;
            _message = node["message"].Value;
			return;
		}
    }
}
