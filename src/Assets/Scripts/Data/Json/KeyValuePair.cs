/*
 * A serializable pair of plain string key and value fields.
 */
using UnityEngine;
using System;

namespace Oblarel.Triangle.Data.Json
{
	[Serializable]
	public class KeyValuePair
	{
		#region Members
		public string key;
		public string value;
		#endregion
	}
}
