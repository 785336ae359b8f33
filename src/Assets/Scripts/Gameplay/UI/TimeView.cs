/*
 * The timed-mode gameplay view. Awake creates a TimeInfobar and a TimeToolbar and parents them to
 * this view, and Reform restyles the base first and then both children.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class TimeView : BaseView
	{
		#region static APIs
		static public TimeView Create () {
			UnityEngine.Object prefab = Resources.Load ("Layouts/Gameplay/View");
			var obj = Instantiate (prefab) as GameObject;
			obj.name = "TimeView";
			return obj.AddComponent<TimeView> ();
		}
		#endregion

		#region Private Fields
		private Infobar _infobar;
		private Toolbar _toolbar;
		#endregion

		#region Public Properties
		/// <summary>
		/// The as-cast yields null if _infobar is not a TimeInfobar; Awake always assigns one, so
		/// in practice it is set.
		/// </summary>
		public TimeInfobar Infobar {
			get { return _infobar as TimeInfobar; }
		}

		public Toolbar Toolbar {
			get { return _toolbar; }
		}
		#endregion

		#region Engine Events

		protected override void Awake ()
		{
			base.Awake ();

			this._infobar = TimeInfobar.Create ();
			_infobar.transform.SetParent (transform, false);
			this._toolbar = TimeToolbar.Create ();
			_toolbar.transform.SetParent (transform, false);
		}

		protected override void Start ()
		{
			base.Start ();
		}
		#endregion

		#region Abstract Implementations
		/// <summary>
		/// Both children are created in Awake, so Reform must not run before Awake.
		/// </summary>
		public override void Reform () {
			base.Reform ();
			Infobar.Reform ();
			Toolbar.Reform ();
		}
		#endregion
	}
}
