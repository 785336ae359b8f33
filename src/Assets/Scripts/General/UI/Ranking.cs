/*
 * Ranking menu panel with four text buttons. Awake binds each button to its handler and sets its
 * label from the localization key "Home.<object name>". The TopPlayers and two hit chart handlers
 * log, ask the Home view to redirect to the matching subsite and play a click. The Event handler
 * only logs and plays the click. Home is reached through the parent, which must be a Complex.
 */
using B2Engine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Oblarel.Triangle.General.UI
{
    public class Ranking : ViewBackup
    {
        public Dictionary<string, Button> buttons;
        
        /// <summary>
        /// The parent is cast with as, so a parent of another type gives null here. Reading home or
        /// program then throws NullReferenceException.
        /// </summary>
        public Complex complex
        {
            get { return parent as Complex; }
        }

        public Home home
        {
            get { return complex.home; }
        }

        public Program program
        {
            get { return complex.program; }
        }

        protected override void Awake()
        {
            base.Awake();
            
            buttons = new Dictionary<string, Button>();

            Button button;
            button = transform.Find<Button>("TopPlayers");
            button.onClick.AddListener(delegate ()
            {
                OnTopPlayersClicked();
            });
            buttons.Add("TopPlayers", button);

            button = transform.Find<Button>("VisualHitChart");
            button.onClick.AddListener(delegate ()
            {
                OnVisualHitChartClicked();
            });
            buttons.Add("VisualHitChart", button);

            button = transform.Find<Button>("AuditoryHitChart");
            button.onClick.AddListener(delegate ()
            {
                OnAuditoryHitChartClicked();
            });
            buttons.Add("AuditoryHitChart", button);

            button = transform.Find<Button>("Event");
            button.onClick.AddListener(delegate ()
            {
                OnEventClicked();
            });
            buttons.Add("Event", button);

            // The label is the button's targetGraphic cast to Text. For example, the object named
            // "TopPlayers" gets Localization.Get("Home.TopPlayers"). A target graphic that is not
            // a Text gives null and throws.
            foreach (Button item in buttons.Values)
            {
                string code = string.Format("Home.{0}", item.name);
                (item.targetGraphic as Text).text = Localization.Get(code);
            }
        }

        /// <summary>
        /// Logs with this panel's object name, switches Home to the TopPlayers subsite, then plays
        /// the click. The two hit chart handlers below follow the same steps.
        /// </summary>
        private void OnTopPlayersClicked()
        {
            string log = string.Format("OnTopPlayersClicked ({0})", name);
            Debug.Log(log);

            // Redirect submenu to TopPlayers
            home.Redirect(Subsite.TopPlayers);

            // Play sound effect
            AudioPlayer.Play("SFX.Click");
        }

        private void OnVisualHitChartClicked()
        {
            string log = string.Format("OnVisualHitChartClicked ({0})", name);
            Debug.Log(log);

            // Redirect submenu to VisualHitChart
            home.Redirect(Subsite.VisualHitChart);

            // Play sound effect
            AudioPlayer.Play("SFX.Click");
        }

        private void OnAuditoryHitChartClicked()
        {
            string log = string.Format("OnAuditoryHitChartClicked ({0})", name);
            Debug.Log(log);

            // Redirect submenu to AuditoryHitChart
            home.Redirect(Subsite.AuditoryHitChart);

            // Play sound effect
            AudioPlayer.Play("SFX.Click");
        }

        private void OnEventClicked()
        {
            string log = string.Format("OnEventClicked ({0})", name);
            Debug.Log(log);

            // Play sound effect
            AudioPlayer.Play("SFX.Click");
        }

        #region Field(s)

        /// <summary>
        /// Both overrides only defer to the base class.
        /// </summary>
        public override void Eliminate()
        {
            base.Eliminate();
        }

        public override void Terminate()
        {
            base.Terminate();
        }

        #endregion
    }
}
