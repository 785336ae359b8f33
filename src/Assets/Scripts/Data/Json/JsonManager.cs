/*
 * Keeps parsed SimpleJSON nodes under string keys in a singleton component created on first use,
 * so loaders such as Customization can fetch config nodes by name. Lookups of missing keys log a
 * warning and return null, Insert refuses to overwrite, and Replace inserts or overwrites.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

namespace Oblarel.Triangle.Data.Json
{
	/// <summary>
	/// 만약을 위해 JSON을 사용하는 레퍼런스를 보관하는 용도의 클래스
	/// (Manager 네이밍의 사용은 기피되어야 함)
	/// </summary>
	public class JsonManager : MonoBehaviour
	{
		#region Members
		/// <summary>
		/// Created in Awake, which the AddComponent call in Instance runs before the instance is
		/// returned.
		/// </summary>
		private Dictionary<string, JSONNode> _nodes = null;
		#endregion

		#region Methods Of MonoBehaviour
		private void Awake()
		{
			_nodes = new Dictionary<string, JSONNode>();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Same result as Get: the node, or null with a warning when the key is absent.
		/// </summary>
		public JSONNode this[string _key]
		{
			get
			{
				if (!this.Contains(_key))
				{
					Debug.LogWarning(string.Format("{0} is not existed in {1}!", _key, this.name));
					return null;
				}

				return _nodes[_key];
			}
		}
		#endregion

		#region Methods
		public JSONNode Get(string _key)
		{
			if (!this.Contains(_key))
			{
				Debug.LogWarning(string.Format("{0} is not existed in {1}!", _key, this.name));
				return null;
			}

			return _nodes[_key];
		}

		public bool Contains(string _key)
		{
			return _nodes.ContainsKey(_key);
		}

		/// <summary>
		/// An existing key is kept, and the new node is dropped with a warning.
		/// </summary>
		public void Insert(string _key, JSONNode _node)
		{
			if (this.Contains(_key))
			{
				Debug.LogWarning(string.Format("{0} is already existed in {1}!", _key, this.name));
				return;
			}

			_nodes.Add(_key, _node);
		}

		public void Remove(string _key)
		{
			if (!this.Contains(_key))
			{
				Debug.LogWarning(string.Format("{0} is not existed in {1}!", _key, this.name));
				return;
			}

			_nodes.Remove(_key);
		}

		/// <summary>
		/// Works as an upsert: a missing key only logs a warning and is then added.
		/// </summary>
		public void Replace(string _key, JSONNode _node)
		{
			if (!this.Contains(_key))
			{
				Debug.LogWarning(string.Format("{0} is not existed in {1}!", _key, this.name));
			}
			else
			{
				_nodes.Remove(_key);
			}
			_nodes.Add(_key, _node);
		}
		#endregion

		#region Statics
		/// <summary>
		/// 싱글턴 인스턴스
		/// </summary>
		private static JsonManager _instance = null;
		#endregion

		#region Statics
		public static JsonManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// The first access builds a GameObject that carries the component.
					var _object = new GameObject("JsonManager (Singleton)");
					_instance = _object.AddComponent<JsonManager>();
				}
				return _instance;
			}
		}
		#endregion
	}
}
