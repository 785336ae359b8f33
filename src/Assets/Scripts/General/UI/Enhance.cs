/*
 * A ViewBackup under a Complex with two buttons, Traits and Boosters. Each click logs, asks Home
 * to Redirect to the matching Subsite, and plays "SFX.Click". Home is found through
 * program.elements rather than through the parent. Awake wires the listeners, then localizes each
 * button's label.
 */
using B2Engine;
using Oblarel.Triangle.Common.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Oblarel.Triangle.General.UI
{
    public class Enhance : ViewBackup
    {
        public Complex complex
        {
            get
            {
                return this.parent as Complex;
            }
        }

        public Program program
        {
            get
            {
                return complex.program;
            }
        }

        /// <summary>
        /// Gets the home object.
        /// </summary>
        /// <value>The home object.</value>
        public Home home
        {
            get
            {
                // Throws NullReferenceException when the parent is not a Complex, because complex
                // is an as-cast.
                return this.program.elements["Home"] as Home;
            }
        }

        public Dictionary<string, Button> buttons;

        protected override void Awake()
        {
            base.Awake();

            // Get All Buttons
            this.buttons = new Dictionary<string, Button>();

            Button _button = null;
            _button = this.transform.Find<Button>("Traits");
            _button.onClick.AddListener(() =>
            {
                OnTraitsClicked();
            });
            this.buttons.Add("Traits", _button);

            _button = this.transform.Find<Button>("Boosters");
            _button.onClick.AddListener(() =>
            {
                OnBoostersClicked();
            });
            this.buttons.Add("Boosters", _button);

            // The key comes from the button's GameObject name, e.g. "Traits" → "Home.Traits". The
            // cast needs targetGraphic to be a Text, or it throws InvalidCastException.
            foreach (Button _b in this.buttons.Values)
            {
                string _entry = string.Format("Home.{0}", _b.name);
                ((Text)_b.targetGraphic).text = Localization.Get(_entry);
            }
        }

        private void OnTraitsClicked()
        {
            string _info = string.Format("OnTraitsClicked ({0})", this.name);
            UnityEngine.Debug.Log(_info);

            // Redirect is called before the click sound plays.
            home.Redirect(Subsite.Traits);

            AudioPlayer.Play("SFX.Click");
        }

        private void OnBoostersClicked()
        {
            string _info = string.Format("OnBoostersClicked ({0})", this.name);
            UnityEngine.Debug.Log(_info);

            home.Redirect(Subsite.Boosters);

            AudioPlayer.Play("SFX.Click");
        }

        public override void Eliminate()
        {
            base.Eliminate();
        }

        public override void Terminate()
        {
            base.Terminate();
        }
    }
}
