/*
 * Parses JSON text into a SimpleJSON node.
 */
using UnityEngine;
using SimpleJSON;

namespace Oblarel.Triangle.Data.Json
{
	public class JsonReader
	{
		public static JSONNode Read(string _text)
		{
			return JSON.Parse(_text);
		}
	}
}
