/*
 * Builds a panel whose Gallery and Customize buttons each log a message, redirect the program's
 * Home element to the matching subsite, and play a click sound. Awake collects the buttons by name
 * and sets their labels from localization tokens. The accessors reach Home through the parent
 * Complex and its program.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;
using HtmlAgilityPack;

namespace Oblarel.Triangle.General.UI
{
	public class Theme : ViewBackup
	{
		public Dictionary<string, Button> buttons;

		public Complex complex
		{
			// The as cast gives null when parent is not a Complex.
			get { return (parent as Complex); }
		}

		public Program program
		{
			get { return complex.program; }
		}

		public Home home
		{
			get { return (program.elements["Home"] as Home); }
		}

		protected override void Awake ()
		{
			base.Awake();

			buttons = new Dictionary<string, Button>();

			// GALLERY

			Button button = transform.Find<Button>("Gallery");

			button.onClick.AddListener(
				() =>
				{
					OnGalleryClicked();
				}
			);

			buttons.Add("Gallery", button);

			// CUSTOMIZE

			button = transform.Find<Button>("Customize");

			button.onClick.AddListener(
				() =>
				{
					OnCustomizeClicked();
				}
			);

			buttons.Add("Customize", button);

			// LOCALIZATION

			foreach (Button item in buttons.Values)
			{
				// The token comes from the button's object name, e.g. "Home.Gallery", and the
				// label is the button's target graphic cast to Text.
				string token = string.Format("Home.{0}", item.name);

				(item.targetGraphic as Text).text = Localization.Get(token);
			}
		}

		void OnGalleryClicked ()
		{
			string log = string.Format("OnGalleryClicked ({0})", name);

			Debug.Log(log);

			home.Redirect(Subsite.Gallery);

			AudioPlayer.Play("SFX.Click");
		}

		void OnCustomizeClicked ()
		{
			string log = string.Format("OnCustomizeClicked ({0})", name);

			Debug.Log(log);

			home.Redirect(Subsite.Customize);

			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// Both overrides only call the base implementation.
		/// </summary>
		public override void Eliminate ()
		{
			base.Eliminate();
		}

		public override void Terminate ()
		{
			base.Terminate();
		}
	}
}
