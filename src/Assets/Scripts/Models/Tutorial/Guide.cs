/*
 * Holds a tutorial guide's list of steps and loads them from a JSON "steps" array, parsing each
 * element with Step.FromJsonOverwrite.
 */
using System.Collections.Generic;
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models.Tutorial
{
	public class Guide
	{
		public string code;
		public List<Step> steps;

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
			JSONArray array = node ["steps"].AsArray;
			// A new list replaces any earlier one, so loading twice does not append steps.
			steps = new List<Step> ();
			int arrayCount = array.Count;
			for (int i = 0; i < arrayCount; i++)
			{
				Step _step = new Step ();
				_step.FromJsonOverwrite (array[i]);
				steps.Add (_step);
			}
		}
	}
}
