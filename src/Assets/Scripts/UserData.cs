/*
 * Holds the player's account fields and converts them to and from JSON. ToJson builds a partial
 * object for upload. FromJsonOverwrite copies in only the keys a reply contains, so earlier values
 * survive a partial reply. uniqueId, token, disabled, rank and ownedComponents are read but never
 * written.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Oblarel.Triangle.Models;

// ToJson writes only the fields that were set: the server updates only those
public class UserData
{
	public string uniqueId;
	public string token;
	public string username;
	public bool disabled;
	public int rank;
	public int point;
	public int numOfTriangles;
	public int trianglePoint;
	public int prestige;
	public Dictionary<Trait.Type, int> traits = new Dictionary<Trait.Type, int>();
	public Dictionary<CustomComponent.Type, string> equipped = new Dictionary<CustomComponent.Type, string>();
	public List<CustomComponent> ownedComponents = new List<CustomComponent>();

	/// <summary>
	/// The only slot types read from "equipped"; any other key in that object is ignored.
	/// </summary>
	private static readonly CustomComponent.Type[] ComponentTypes = {
		CustomComponent.Type.Illustration, CustomComponent.Type.Dot, CustomComponent.Type.UserInterface,
		CustomComponent.Type.BGM, CustomComponent.Type.SFX
	};

	public string ToJson()
	{
		JSONClass json = new JSONClass();
		if (username != null) json.Add("username", new JSONData(username));
		// A zero counts as unset and is left out, e.g. prestige 0 sends no "prestige" key.
		if (point != 0) json.Add("point", new JSONData(point));
		if (numOfTriangles != 0) json.Add("numOfTriangles", new JSONData(numOfTriangles));
		if (trianglePoint != 0) json.Add("trianglePoint", new JSONData(trianglePoint));
		if (prestige != 0) json.Add("prestige", new JSONData(prestige));
		if (traits.Count > 0)
		{
			JSONArray array = new JSONArray();
			foreach (KeyValuePair<Trait.Type, int> pair in traits)
			{
				JSONClass trait = new JSONClass();
				trait.Add("_type", new JSONData((int)pair.Key));
				trait.Add("level", new JSONData(pair.Value));
				array.Add(trait);
			}
			json.Add("traits", array);
		}
		if (equipped.Count > 0)
		{
			JSONClass set = new JSONClass();
			foreach (KeyValuePair<CustomComponent.Type, string> pair in equipped)
				set.Add(pair.Key.ToString(), new JSONData(pair.Value));
			json.Add("equipped", set);
		}
		return json.ToString();
	}

	public void FromJsonOverwrite(string json)
	{
		FromJsonOverwrite(JSON.Parse(json));
	}

	public void FromJsonOverwrite(JSONNode node)
	{
		if (node["uniqueId"] != null) uniqueId = node["uniqueId"].Value;
		if (node["token"] != null) token = node["token"].Value;
		if (node["username"] != null) username = node["username"].Value;
		if (node["disabled"] != null) disabled = node["disabled"].AsBool;
		if (node["rank"] != null) rank = node["rank"].AsInt;
		if (node["point"] != null) point = node["point"].AsInt;
		if (node["numOfTriangles"] != null) numOfTriangles = node["numOfTriangles"].AsInt;
		if (node["trianglePoint"] != null) trianglePoint = node["trianglePoint"].AsInt;
		if (node["prestige"] != null) prestige = node["prestige"].AsInt;
		if (node["traits"] != null)
		{
			// A traits array that is present replaces the whole map: traits missing from it are
			// dropped, and an empty array empties the map.
			traits.Clear();
			JSONArray array = node["traits"].AsArray;
			for (int i = 0; i < array.Count; i++)
				traits[(Trait.Type)array[i]["_type"].AsInt] = array[i]["level"].AsInt;
		}
		if (node["equipped"] != null)
		{
			equipped.Clear();
			foreach (CustomComponent.Type type in ComponentTypes)
				if (node["equipped"][type.ToString()] != null)
					equipped.Add(type, node["equipped"][type.ToString()].Value);
		}
		if (node["ownedComponents"] != null)
		{
			ownedComponents.Clear();
			JSONArray array = node["ownedComponents"].AsArray;
			for (int i = 0; i < array.Count; i++)
				ownedComponents.Add(JsonUtility.FromJson<CustomComponent>(array[i].ToString()));
		}
	}
}
