/*
 * Models an achievement whose state round-trips through SimpleJSON. Enum-backed values are kept as
 * ints, and -1 or null marks a field as unset. ToJsonObject writes only fields that are set, and
 * FromJsonOverwrite copies only keys present in the node, so a partial node updates just those
 * fields. Name and Description return localized text through Localization.Get, while serialization
 * carries the raw stored values.
 */
using System;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
	[Serializable]
	public class Achievement
	{
		#region Members
		/// <summary>
		/// Only SerializeField members take part in Unity serialization. The order, current and
		/// target values travel only through the SimpleJSON methods.
		/// </summary>
		[SerializeField]
		private string _code;
		/// <summary>
		/// 성취의 이름
		/// </summary>
		[SerializeField]
		private string _name;
		/// <summary>
		/// 성취의 설명
		/// </summary>
		[SerializeField]
		private string _description;
		/// <summary>
		/// 성취의 모드
		/// </summary>
		[SerializeField]
		private int _mode;
		/// <summary>
		/// 성취의 타입
		/// </summary>
		[SerializeField]
		private int _type;
		/// <summary>
		/// 다른 모드나 다른 난이도의 성취를 관리하기 위한 인덱스
		/// </summary>
		private int _order;
		/// <summary>
		/// 성취 진행 값
		/// </summary>
		private int _currentValue;
		/// <summary>
		/// 성취 목표 값
		/// </summary>
		private int _targetValue;
		/// <summary>
		/// 성취의 상태
		/// </summary>
		[SerializeField]
		private int _status;
		/// <summary>
		/// 성취의 보상
		/// </summary>
		[SerializeField]
		private Reward _reward;
		#endregion

		#region Constructor
		/// <summary>
		/// Every field starts at its unset marker, so a fresh achievement serializes to an empty
		/// object.
		/// </summary>
		public Achievement()
		{
			_code = null;
			_name = null;
			_description = null;
			// Enumerators
			_mode = -1;
			_type = -1;
			// Num-values
			_order = -1;
			_currentValue = -1;
			_targetValue = -1;
			// Enumerators
			_status = -1;
			// Referecnce
			_reward = null;
		}
		#endregion

		#region Properties
		public string Code
		{
			get
			{
				return _code;
			}
			set
			{
				_code = value;
			}
		}

		public string Name
		{
			get
			{
				// The stored value is passed to Localization.Get on each read, while the setter
				// stores the raw text.
				return Localization.Get(_name);
			}
			set
			{
				_name = value;
			}
		}

		public string Description
		{
			get
			{
				return Localization.Get(_description);
			}
			set
			{
				_description = value;
			}
		}

		public Gameplay.Mode Mode
		{
			get
			{
				// Cast without a range check, so an unset field comes back as the enum value -1.
				return (Gameplay.Mode)_mode;
			}
			set
			{
				_mode = (int)value;
			}
		}

		public Trial.Type Type
		{
			get
			{
				return (Trial.Type)_type;
			}
			set
			{
				_type = (int)value;
			}
		}

		public int Order
		{
			get
			{
				return _order;
			}
			set
			{
				_order = value;
			}
		}

		public int CurrentValue
		{
			get
			{
				return _currentValue;
			}
			set
			{
				_currentValue = value;
			}
		}

		public int TargetValue
		{
			get
			{
				return _targetValue;
			}
			set
			{
				_targetValue = value;
			}
		}

		public Trial.Status Status
		{
			get
			{
				return (Trial.Status)_status;
			}
			set
			{
				_status = (int)value;
			}
		}

		public Reward Reward
		{
			get
			{
				return _reward;
			}
			set
			{
				_reward = value;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Key names mix plain and underscore forms ('code', 'mode', 'order', 'current', 'target'
		/// but '_name', '_type', '_status', '_reward'). FromJsonOverwrite reads the same names, so
		/// both methods must change together.
		/// </summary>
		public JSONClass ToJsonObject()
		{
			JSONClass _object = new JSONClass();

			if (!string.IsNullOrEmpty(this.Code))
			{
				_object.Add("code", new JSONData(this.Code));
			}
			if (!string.IsNullOrEmpty(_name))
			{
				_object.Add("_name", new JSONData(_name));
			}
			if (!string.IsNullOrEmpty(_description))
			{
				_object.Add("_description", new JSONData(_description));
			}
			// A real value of -1 cannot be told apart from unset and is left out.
			if (_mode != -1)
			{
				_object.Add("mode", new JSONData(_mode));
			}
			if (_type != -1)
			{
				_object.Add("_type", new JSONData(_type));
			}
			if (_order != -1)
			{
				_object.Add("order", new JSONData(_order));
			}
			if (_currentValue != -1)
			{
				_object.Add("current", new JSONData(_currentValue));
			}
			if (_targetValue != -1)
			{
				_object.Add("target", new JSONData(_targetValue));
			}
			if (_status != -1)
			{
				_object.Add("_status", new JSONData(_status));
			}
			if (_reward != null)
			{
				_object.Add("_reward", _reward.ToJsonObject());
			}

			return _object;
		}

		public string ToJson()
		{
			return this.ToJsonObject().ToString();
		}

		public void FromJsonOverwrite(string json)
		{
			JSONNode _object = JSONNode.Parse(json);
			this.FromJsonOverwrite(_object);
		}

		/// <summary>
		/// E.g. a node holding only 'current' updates CurrentValue and leaves every other field
		/// unchanged.
		/// </summary>
		public void FromJsonOverwrite(JSONNode node)
		{
			if (node["code"] != null)
			{
				this.Code = node["code"].Value;
			}
			if (node["_name"] != null)
			{
				// Goes through the setter, so the raw key is stored rather than localized text.
				this.Name = node["_name"].Value;
			}
			if (node["_description"] != null)
			{
				this.Description = node["_description"].Value;
			}
			if (node["mode"] != null)
			{
				this.Mode = (Gameplay.Mode)node["mode"].AsInt;
			}
			if (node["_type"] != null)
			{
				this.Type = (Trial.Type)node["_type"].AsInt;
			}
			if (node["order"] != null)
			{
				this.Order = node["order"].AsInt;
			}
			if (node["current"] != null)
			{
				this.CurrentValue = node["current"].AsInt;
			}
			if (node["target"] != null)
			{
				this.TargetValue = node["target"].AsInt;
			}
			if (node["_status"] != null)
			{
				this.Status = (Trial.Status)node["_status"].AsInt;
			}
			if (node["_reward"] != null)
			{
				// A new Reward replaces any existing one before its fields are read, so reward
				// values are not merged.
				this.Reward = new Reward();
				this.Reward.FromJsonOverwrite(node["_reward"]);
			}
		}
		#endregion
	}
}
