/*
 * Builds the top status bar from a prefab and keeps it in step with stamina and currency values
 * from PII and Bank. Awake caches the child components in elements and creates a one-second timer.
 * Start wires the button clicks and the timer tick, subscribes OnValidate to the Validate events
 * of both sources, then calls Validate on each. OnValidate is the shared refresh path: it writes
 * the stamina and balance texts and starts or stops the recovery countdown. Show and Hide slide
 * the bar vertically with a half-second tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.General.UI
{
	public class StatusBar : View
	{
		private int _counter;

		private Timer _countdown;

		public event EventHandler OnStaminaClicked;

		public event EventHandler OnCrystalClicked;

		/// <summary>
		/// Awake runs during AddComponent when the instantiated object is active, so elements is
		/// already filled when the component is returned.
		/// </summary>
		public static StatusBar Create ()
		{
			UnityEngine.Object prefab = Resources.Load("Layouts/General/StatusBar");

			GameObject gameObject = Instantiate(prefab) as GameObject;
			gameObject.name = "StatusBar";

			return gameObject.AddComponent<StatusBar>();
		}

		public int Stamina
		{
			set { (elements["Stamina.Value@Text"] as Text).text = value.ToString("0"); }
		}

		public int MaxStamina
		{
			set { (elements["Stamina.MaxValue@Text"] as Text).text = value.ToString("0"); }
		}

		public int RecoveryTime
		{
			set
			{
				if (value > 0)
				{
					// The value is in seconds and split into minutes and seconds, e.g. 125 gives 2
					// and 5 and shows "02:05"; zero or a negative value shows "--:--".
					int minute = Mathf.FloorToInt(value * 1f / 60f);
					int second = Mathf.FloorToInt(value * 1f % 60f);

					(elements["Stamina.RecoveryTime@Text"] as Text).text = string.Format("{0}:{1}", minute.ToString("00"), second.ToString("00"));
				}
				else
				{
					(elements["Stamina.RecoveryTime@Text"] as Text).text = "--:--";
				}
			}
		}

		public int TrianglePoint
		{
			// A negative balance shows "-"; any other value goes through B2Engine.Convert.ToSI.
			set { (elements["TrianglePoint.Value@Text"] as Text).text = value < 0 ? "-" : B2Engine.Convert.ToSI(value); }
		}

		public int Crystal
		{
			set { (elements["Crystal.Value@Text"] as Text).text = value < 0 ? "-" : B2Engine.Convert.ToSI(value); }
		}

		void OnDestroy ()
		{
			// Removes the listeners that Start adds, so the sources stop calling OnValidate on a
			// destroyed view.
			PII.RemoveEventListener(PII.EventType.Validate, OnValidate);
			Bank.RemoveEventListener(Bank.EventType.Validate, OnValidate);
		}

		void Awake ()
		{
			// Keys take the form "childPath@ComponentType", and the setters and tweens look up
			// components by these exact strings.
			elements = new Dictionary<string, Component>();
			elements.Add("Root@RectTransform", transform.GetComponent<RectTransform>());
			elements.Add("Root@CanvasGroup", transform.GetComponent<CanvasGroup>());
			elements.Add("Stamina@Button", transform.Find("Stamina").GetComponent<Button>());
			elements.Add("Stamina.Value@Text", transform.Find("Stamina/Value").GetComponent<Text>());
			elements.Add("Stamina.MaxValue@Text", transform.Find("Stamina/MaxValue").GetComponent<Text>());
			elements.Add("Stamina.RecoveryTime@Text", transform.Find("Stamina/RecoveryTime").GetComponent<Text>());
			elements.Add("TrianglePoint.Value@Text", transform.Find("TrianglePoint/Value").GetComponent<Text>());
			elements.Add("Crystal@Button", transform.Find("Crystal").GetComponent<Button>());
			elements.Add("Crystal.Value@Text", transform.Find("Crystal/Value").GetComponent<Text>());

			// The timer lives on the recovery text's object, and each tick is one second of
			// countdown.
			_countdown = Timer.Create(elements["Stamina.RecoveryTime@Text"].gameObject);
			_countdown.Interval = 1f;
		}

		void Start ()
		{
			(elements["Root@RectTransform"] as RectTransform).anchoredPosition = new Vector2(0f, 120f);

			(elements["Stamina@Button"] as Button).onClick.AddListener(
				delegate
				{
					if (OnStaminaClicked != null)
					{
						OnStaminaClicked(this, EventArgs.Empty);
					}
				}
			);

			(elements["Crystal@Button"] as Button).onClick.AddListener(
				delegate
				{
					if (OnCrystalClicked != null)
					{
						OnCrystalClicked(this, EventArgs.Empty);
					}
				}
			);

			// Each tick removes one second, clamped so it never drops below zero, and stops the
			// timer once it reaches zero.
			_countdown.Elapsed += delegate (object sender, EventArgs e)
			{
				_counter = Mathf.Clamp(_counter - 1, 0, int.MaxValue);
				RecoveryTime = _counter;

				if (_counter <= 0)
				{
					_countdown.Stop();
				}
			};

			PII.AddEventListener(PII.EventType.Validate, OnValidate);
			Bank.AddEventListener(Bank.EventType.Validate, OnValidate);

			// The listeners are added first, so any Validate event these calls raise reaches
			// OnValidate.
			PII.Validate();
			Bank.Validate();
		}

		void OnValidate ()
		{
			Stamina = PII.Stamina;
			MaxStamina = PII.MaxStamina;

			// The countdown runs only below maximum stamina; a remaining time of 59.7 is floored
			// to 59.
			if (PII.Stamina < PII.MaxStamina)
			{
				_counter = Mathf.FloorToInt(PII.Recovery.RemainingTime);

				_countdown.Interval = 1f;
				_countdown.Start();
			}
			else
			{
				// At full stamina the timer stops, and -1 makes the setter show "--:--".
				_countdown.Stop();
				RecoveryTime = -1;
			}

			TrianglePoint = Bank.GetBalance(Currency.TrianglePoint);
			Crystal = Bank.GetBalance(Currency.Crystal);
		}

		void OnTransactionSucceed ()
		{
			// Refreshes only the two balances and leaves the stamina fields unchanged.
			TrianglePoint = Bank.GetBalance(Currency.TrianglePoint);
			Crystal = Bank.GetBalance(Currency.Crystal);
		}

		[ContextMenu("Show")]
		public void Show ()
		{
			RectTransform rect = elements["Root@RectTransform"] as RectTransform;

			Vector2 from = rect.anchoredPosition;
			Vector2 to = new Vector2(from.x, 0f);

			// The tween runs for 0.5 seconds from the current position, and the callback writes
			// each interpolated value back to the RectTransform.
			Tween tween = Tween.Create(gameObject, Easing.sineInOut, from, to, 0.5f);

			tween.onValueChanged += delegate (ValueType value)
			{
				rect.anchoredPosition = (Vector2)value;
			};
		}

		[ContextMenu("Hide")]
		public void Hide ()
		{
			RectTransform rect = elements["Root@RectTransform"] as RectTransform;

			Vector2 from = rect.anchoredPosition;
			Vector2 to = new Vector2(from.x, 120f);

			Tween tween = Tween.Create(gameObject, Easing.sineInOut, from, to, 0.5f);

			tween.onValueChanged += delegate (ValueType value)
			{
				rect.anchoredPosition = (Vector2)value;
			};
		}
	}
}
