/*
 * Models a level read from SimpleJSON, with a design loaded from a separate JSON text asset.
 * FromJsonOverwrite overwrites every field from the node, then picks a design class by mode and
 * fills it from 'Data/Json/Levels/{design}' in Resources. Subclasses can override both virtual
 * JSON methods. ToJsonObject writes only the code.
 */
using System;
using UnityEngine;
using SimpleJSON;
using Oblarel.Triangle.Gameplay;

namespace Oblarel.Triangle.Models
{
	public class BaseLevel
	{
		#region Members
		protected string _code = null;
		/// <summary>
		/// -1 marks the enum-backed mode and difficulty as unset.
		/// </summary>
		protected int _mode = -1;
		protected int _difficulty = -1;
		protected int _order = -1;
		protected string _next = null;
		protected BaseLevelDesign _design = null;
		#endregion

		#region Constructor
		public BaseLevel()
		{
			_code = null;
			_mode = -1;
			_difficulty = -1;
			_order = -1;
			_next = null;
			// A default design object exists until FromJsonOverwrite replaces it.
			_design = new BaseLevelDesign();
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

		public Mode Mode
		{
			get
			{
				return (Mode)_mode;
			}
			set
			{
				_mode = (int)value;
			}
		}

		public Difficulty Difficulty
		{
			get
			{
				return (Difficulty)_difficulty;
			}
			set
			{
				_difficulty = (int)value;
			}
		}

		/// <summary>
		/// Order and Next have no setter; only FromJsonOverwrite assigns them.
		/// </summary>
		public int Order
		{
			get
			{
				return _order;
			}
		}

		public string Next
		{
			get
			{
				return _next;
			}
		}

		public BaseLevelDesign Design
		{
			get
			{
				return _design;
			}
			set
			{
				_design = value;
			}
		}
		#endregion

		#region Methods
		public virtual JSONClass ToJsonObject()
		{
			JSONClass _object = new JSONClass();
			_object.Add("code", new JSONData(this.Code));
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

		public virtual void FromJsonOverwrite(JSONNode node)
		{
			// Unlike Achievement, every key is read without a presence check, so absent keys still
			// overwrite the fields.
			_code = node["code"].Value;
			_mode = node["mode"].AsInt;
			_difficulty = node["difficulty"].AsInt;
			_order = node["order"].AsInt;
			_next = node["next"].Value;
			// The no-op delegate and the loading delegate both run when action() is invoked, so
			// the design is loaded before the method returns.
			Action action = delegate ()
			{
				// do nothing
			};
			action += delegate ()
			{
				BaseLevelDesign _design;
				// Relies on _mode having been assigned above. Puzzle levels get a
				// PuzzleLevelDesign, and all other modes get the base design.
				switch (Mode)
				{
					case Mode.Puzzle:
						_design = new PuzzleLevelDesign();
						break;
					default:
						_design = new BaseLevelDesign();
						break;
				}
				// E.g. a 'design' value 'level1' loads Data/Json/Levels/level1 from Resources. If
				// the asset is missing, Resources.Load returns null and reading .text throws.
				string _contents = Resources.Load<TextAsset>(string.Format("Data/Json/Levels/{0}", node["design"].Value)).text;
				_design.FromJsonOverwrite(JSON.Parse(_contents));
				// The field is set only after parsing succeeds, so a failure leaves the earlier
				// design in place.
				this._design = _design;
			};
			action();
		}
		#endregion
	}
}
