/*
 * Empty class with only a parameterless constructor and no state.
 */
using HtmlAgilityPack;
using UnityEngine;

namespace Oblarel.Triangle.Data.Xml
{
	public class Reader
	{
		public Reader()
		{
			
		}
	}
}
