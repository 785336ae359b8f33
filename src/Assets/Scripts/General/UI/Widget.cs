/*
 * A button with an icon and a caution marker. Caution shows the marker and starts an endless
 * pulse, and Incaution hides it and returns the widget to normal size. Each coroutine is stored
 * under a name in _routines, so starting one with a name already in use first stops the earlier
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using B2Engine;
namespace Oblarel.Triangle.General.UI
{
	public class Widget : Button
	{
		private Dictionary<string, Component> _components;
		private Dictionary<string, IEnumerator> _routines;
		public MonoBehaviour parent;
		public Image icon
		{
			get
			{
				return _components["Icon@Image"] as Image;
			}
		}
		private void Awake()
		{
			_components = new Dictionary<string, Component>();
			_components.Add("Root@RectTransform", gameObject.GetComponent<RectTransform>());
			_components.Add("Icon@Image", transform.Find<Image>("Icon"));
			_components.Add("Caution@Image", transform.Find<Image>("Caution"));
			_routines = new Dictionary<string, IEnumerator>();
		}
		[ContextMenu("Caution")]
		public void Caution()
		{
			(_components["Caution@Image"] as Image).gameObject.SetActive(true);
			string[] _keys = new string[]{"Breath"};
			foreach(string _key in _keys)
			{
				if(_routines.ContainsKey(_key))
				{
					StopCoroutine(_routines[_key]);
					_routines.Remove(_key);
				}
			}
			_routines.Add("Breath", Breath());
			StartCoroutine(_routines["Breath"]);
		}
		[ContextMenu("Incaution")]
		public void Incaution()
		{
			(_components["Caution@Image"] as Image).gameObject.SetActive(false);
			string[] _keys = new string[]{"Breath"};
			foreach(string _key in _keys)
			{
				if(_routines.ContainsKey(_key))
				{
					StopCoroutine(_routines[_key]);
					_routines.Remove(_key);
				}
			}
			// A zero duration still runs one Scaler step, because the loop checks the time before
			// adding the frame's delta.
			Scale(1.0f, 0.0f);
		}
		/// <summary>
		/// Alternates 0.5 s eases toward 1.2x and back to 1x until Incaution stops it.
		/// </summary>
		private IEnumerator Breath()
		{
			while(true)
			{
				Scale(1.2f, 0.50f);
				yield return new WaitForSeconds(0.50f);
				Scale(1.0f, 0.50f);
				yield return new WaitForSeconds(0.50f);
			}
		}
		public void Scale(float value)
		{
			Scale(Vector3.one * value);
		}
		public void Scale(float value, float duration)
		{
			Scale(Vector3.one * value, duration);
		}
		public void Scale(Vector3 value)
		{
			(_components["Root@RectTransform"] as RectTransform).localScale = value;
		}
		/// <summary>
		/// Any running scale tween is stopped first, so each of Breath's calls replaces the
		/// previous one.
		/// </summary>
		public void Scale(Vector3 value, float duration)
		{
			string[] _keys = new string[]{"Scale"};
			foreach(string _key in _keys)
			{
				if(_routines.ContainsKey(_key))
				{
					StopCoroutine(_routines[_key]);
					_routines.Remove(_key);
				}
			}
			_routines.Add("Scale", Scaler(value, duration));
			StartCoroutine(_routines["Scale"]);
		}
		private IEnumerator Scaler(Vector3 value, float duration)
		{
			RectTransform _rect = _components["Root@RectTransform"] as RectTransform;
			// Starts from the current scale, so an interrupted tween continues from wherever it
			// stopped.
			Vector3 _from = _rect.localScale;
			Vector3 _to = value;
			float _time = 0.0f;
			while(_time <= duration)
			{
				_time += Time.deltaTime;
				Scale(B2Engine.Math.EaseOutQuad(_time, _from, _to, duration));
				yield return new WaitForEndOfFrame();
			}
		}
		/// <summary>
		/// Null unless parent is a Dashboard.
		/// </summary>
		public Dashboard dashboard
		{
			get
			{
				return parent as Dashboard;
			}
		}
	}
}
