/*
 * Tracks which string IDs are checked into one room, with a size shared by every room. A room
 * counts as available only while it holds no IDs.
 */
namespace Oblarel.Triangle.Gameplay {
	using System.Collections.Generic;

	using UnityEngine;

	
	public class Room {
		private List<string> residentIds;

		public Room() {
			residentIds = new List<string>();
		}

		public static Vector2 size = new Vector2(1.0f, 1.0f);
		public static float width {
			get {
				return size.x;
			}
		}
		public static float height {
			get {
				return size.y;
			}
		}

		public bool isAvailable {
			get {
				return residentIds.Count == 0;
			}
		}

		public bool Contains(string _id) {
			return residentIds.Contains(_id);
		}
		/// <summary>
		/// No duplicate check: checking the same ID in twice stores it twice, and one CheckOut
		/// removes only one copy, so the room stays unavailable.
		/// </summary>
		public void CheckIn(string _id) {
			residentIds.Add(_id);
		}
		public void CheckOut(string _id) {
			if (false == residentIds.Contains(_id)) {
				Debug.LogWarning(string.Format("Dot (ID: {0}) is not existed!", _id));
				return;
			}
			residentIds.Remove(_id);
		}
		public void Empty() {
			residentIds.Clear();
		}
	}
}
