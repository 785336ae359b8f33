using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B2Engine.UI;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// 關卡格。
	/// </summary>
	public class LevelBox : Button
	{
		/// <summary>
		/// 元件群。
		/// </summary>
		private Dictionary<string, Component> _components;

		/// <summary>
		/// 編碼。
		/// </summary>
		private string _code;

		/// <summary>
		/// 在群組中的次序。
		/// </summary>
		private int _index;

		/// <summary>
		/// 產生並插入物件。
		/// </summary>
		/// <returns>
		/// The create.
		/// </returns>
		public static LevelBox Create()
		{
			// 載入並產生作為複製樣本的物件。
			UnityEngine.Object _original = Resources.Load("Layouts/General/LevelBox");
			GameObject _object = UnityEngine.Object.Instantiate(_original) as GameObject;
			// 設定物件名稱；然後附加元件至物件。
			_object.name = "LevelBox";
			// If the loaded prefab is active, Unity runs Awake inside AddComponent, which fills
			// _components so Name can be set right after Create.
			return _object.AddComponent<LevelBox>();
		}

		/// <summary>
		/// 編碼。
		/// </summary>
		/// <value>
		/// The code.
		/// </value>
		public string Code
		{
			get
			{
				return this._code;
			}

			set
			{
				this._code = value;
			}
		}

		/// <summary>
		/// 在群組中的次序。
		/// </summary>
		/// <value>
		/// The index.
		/// </value>
		public int Index
		{
			get
			{
				return this._index;
			}

			set
			{
				this._index = value;
			}
		}

		/// <summary>
		/// 名稱。
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name
		{
			// Write-only. Works only after Awake has run, because _components is null until then.
			set { (this._components["Name@Text"] as Text).text = value; }
		}

		#region UnityEngine
		/// <summary>
		/// 在腳本實例（instance）被載入時由Unity呼叫。
		/// </summary>
		private void Awake()
		{
			this._components = new Dictionary<string, Component>();
			// The prefab needs a child named "Name" with a Text; the Name setter and
			// LevelSelection.Select both rely on it.
			this._components.Add("Name@Text", this.transform.Find("Name").GetComponent<Text>());
		}
		#endregion
	}
}
