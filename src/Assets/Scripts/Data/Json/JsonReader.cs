using UnityEngine;
using SimpleJSON;

namespace Oblarel.Triangle.Data.Json
{
	public class JsonReader
	{
		public static JSONNode Read(string _text)
		{
			JSONNode _object = JSON.Parse(_text);
			return _object;
		}
	}
}
