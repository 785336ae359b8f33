/*
 * Base view for subclasses: they fill an optional background image, caption and a map of named
 * child groups through the virtual Find methods. Awake must run before any Find call, because it
 * creates the groups dictionary and button list those methods write into.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B2Engine.UI;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// 版型。
	/// </summary>
	public class Layout : ViewBackup
	{
		/// <summary>
		/// 背景。
		/// </summary>
		[HideInInspector]
		public Image background;

		/// <summary>
		/// 標題。
		/// </summary>
		[HideInInspector]
		public Text caption;

		/// <summary>
		/// 子版塊群組。
		/// </summary>
		[HideInInspector]
		public Dictionary<string, Transform> groups;

		/// <summary>
		/// 按鈕群組。
		/// </summary>
		[HideInInspector]
		public List<Button> buttons;

		/// <summary>
		/// 父層。
		/// </summary>
		[HideInInspector]
		public Program program;

		#region Unity Callbacks
		protected override void Awake()
		{
			base.Awake();
			this.groups = new Dictionary<string, Transform>();
			this.buttons = new List<Button>();
		}
		#endregion

		#region Auxiliaries
		/// <summary>
		/// 擷取相關的元件。
		/// </summary>
		protected virtual void FindBackground()
		{
			RectTransform _objectRect = this.transform.Find("Background") as RectTransform;

			// Background is optional; without that child the field keeps its current value, null
			// by default.
			if (_objectRect == null)
			{
				return;
			}

			this.background = _objectRect.GetComponent<Image>();
		}

		/// <summary>
		/// 擷取相關的元件。
		/// </summary>
		protected virtual void FindCaption()
		{
			RectTransform _objectRect = this.transform.Find("Caption") as RectTransform;

			if (_objectRect == null)
			{
				return;
			}

			this.caption = _objectRect.GetComponent<Text>();
		}

		/// <summary>
		/// 擷取相關的元件。
		/// </summary>
		protected virtual void FindButtons()
		{
			// Calling this twice throws, since Dictionary.Add rejects the duplicate "Buttons" key;
			// a missing child is stored as null.
			this.groups.Add("Buttons", this.transform.Find("Buttons"));
		}
		#endregion
	}
}
