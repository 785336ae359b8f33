/*
 * Plain data for a theme: name, thumbnail URL, cost, creation time and its components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
	[System.Serializable]
	public class Theme
	{
		[SerializeField] private string _id;
		public string name;
		public string thubmnailURL;
		public int cost;
		public List<CustomComponent> components;
		public DateTime created;

		public string Id
		{
			// Read-only; nothing here assigns _id, which is marked for Unity serialization.
			get { return _id; }
		}
	}
}
