/*
 * Plays short text remarks using a pool of criterion widgets kept under this object. Remark reuses
 * the first criterion flagged reusable; if none is, it instantiates a new one from the prefab and
 * adds it to the pool, then sets its duration and text and plays it. view and arena are reached
 * through parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class ScoreChart : ViewBackup
	{
		#region Fields
		public List<Criterion> criterions;
		#endregion

		#region Properties
		public BaseView view {
			get { return parent as BaseView;}
		}

		public BaseArena arena {
			get { return view.Arena; }
		}
		#endregion

		#region Engine Events
		protected override void Awake ()
		{
			base.Awake ();
			criterions = new List<Criterion> ();
		}

		public override void Initialize ()
		{
			base.Initialize ();
		}
		#endregion

		#region APIs
		public Criterion CreateCriterion () {
			GameObject obj = Instantiate (Resources.Load ("Layouts/Gameplay/criterion")) as GameObject;
			// The hash-code suffix helps tell instances apart in the hierarchy.
			obj.name = string.Format ("Criterion ({0})", obj.GetHashCode());
			obj.transform.SetParent (transform, false);
			Criterion component = obj.AddComponent<Criterion> ();
			// parent is set before Initialize so the criterion can reach this chart during setup.
			component.parent = this;
			component.Initialize ();
			return component;
		}

		public void Remark (string _text, float _duration) {
			// List.Find returns the first match or null, and null is the case that grows the pool.
			Criterion criterion = criterions.Find (_c => _c.reusable);
			if (criterion == null) {
				criterion = CreateCriterion ();
				criterions.Add (criterion);
			} else {
				criterion.Reuse ();
			}
			criterion.duration = _duration;
			criterion.description.text = _text;
			criterion.Play ();
		}
		#endregion
	}
}
