/*
 * Stores a progress record's code and unlocked flag and converts them to and from SimpleJSON under
 * the keys "code" and "unlocked". ToJson and the string FromJsonOverwrite call the virtual node
 * methods, so subclasses that override those methods add their own keys in both directions.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class BaseRecord
    {
        [SerializeField] protected string _code;
        [SerializeField] protected bool _unlocked;

        public BaseRecord()
        {
            // A new record is locked and has no code until it is set or loaded.
            _code = null;
            _unlocked = false;
        }

        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public bool IsUnlocked
        {
            get { return _unlocked; }
            set { _unlocked = value; }
        }

		#region JSON Serialization
		public virtual JSONClass ToJsonObject()
		{
			JSONClass json = new JSONClass ();
			json.Add ("code", new JSONData (_code));
			json.Add ("unlocked", new JSONData (_unlocked));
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

		public virtual void FromJsonOverwrite (JSONNode node)
		{
			_code = node ["code"].Value;
			_unlocked = node ["unlocked"].AsBool;
		}
		#endregion
    }
}
