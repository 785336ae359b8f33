/*
 * Keeps graphical data under string keys for one situation. The indexer logs and returns null for
 * a missing key, and logs each insert or replace.
 */
namespace Oblarel.Triangle {
	using System.Collections.Generic;

	using Oblarel.Triangle.Gameplay;

	using UnityEngine;


	public class Style {
		public Situation situation;
		
		public Dictionary<string, GraphicalData> graphicals;

		public Dictionary<string, TextualData> textuals;

		/// <summary>
		/// The constructor does not create textuals, so it stays null until assigned.
		/// </summary>
		public Style() {
			graphicals = new Dictionary<string, GraphicalData>();
		}

		public GraphicalData this[string _key] {
			get {
				if(false == Contains(_key)) {
					string s = string.Format("{0} is not existed in Style ({1})!", _key, situation);
					Debug.Log(s);
					return null;
				}

				return graphicals[_key];
			}
			set {
				// Replacing is a remove followed by an add, so the key ends up mapped to the new
				// value.
				if(Contains(_key)) {
					string s = string.Format("{0} is replaced in Style ({1})!", _key, situation);
					Debug.Log(s);
					graphicals.Remove(_key);
					graphicals.Add(_key, value);
				}
				else {
					string s = string.Format("{0} is inserted into Style ({1})!", _key, situation);
					Debug.Log(s);
					graphicals.Add(_key, value);
				}
			}
		}

		public bool Contains(string _key) {
			return graphicals.ContainsKey(_key);
		}
	}
}
