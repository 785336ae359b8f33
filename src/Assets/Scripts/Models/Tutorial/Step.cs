/*
 * Holds one tutorial step: a StepType stored as an int plus an array of dialogues, loaded from the
 * JSON keys "type" and "dialogues".
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models.Tutorial
{
    [System.Serializable]
    public class Step
    {
        private int _type;
        public Dialogue[] dialogues;

		public StepType Type
		{
            get { return (StepType)_type; }
            set { _type = (int)value; }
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

		public void FromJsonOverwrite (JSONNode node)
		{
            _type = node["type"].AsInt;
            JSONArray dialogues_ = node["dialogues"].AsArray;
            int dialoguesCount = dialogues_.Count;
            // The array is sized from the JSON array and filled in the same order, which replaces
            // any earlier dialogues.
            dialogues = new Dialogue[dialoguesCount];
			for (int i = 0; i < dialoguesCount; i++)
			{
                // Each dialogue reads its own narrator and message keys from its element.
                Dialogue dialogue = new Dialogue();
                dialogue.FromJsonOverwrite(dialogues_[i]);
                dialogues[i] = dialogue;
			}
		}
	}
}
