/*
 * Builds the game-mode menu. On Awake it finds five child buttons by name, connects each one to a
 * click handler, stores them under those names and fills their labels from localized text.
 * Clicking Time Attack or Puzzle Mania tells the Home, reached through the parent Complex, to
 * redirect to that subsite. Every handler logs the click and plays the click sound. Teardown is
 * left to the base view.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using B2Engine;

namespace Oblarel.Triangle.General.UI
{
    public class GameMode : ViewBackup
    {
        public Dictionary<string, Button> buttons;

        public GameMode() : base()
        {

        }

        /// <summary>
        /// This is null when the parent is not a Complex, and then home and program throw when
        /// read, so the Time Attack and Puzzle Mania handlers need this view to sit under a
        /// Complex.
        /// </summary>
        public Complex complex
        {
            get { return this.parent as Complex; }
        }

        public Home home
        {
            get { return this.complex.home; }
        }

        public Program program
        {
            get { return this.complex.program; }
        }

        protected override void Awake()
        {
            base.Awake();

            // Keys must be unique because Add throws on a duplicate name, so each button is stored
            // once, under the same name it was found by.
            buttons = new Dictionary<string, Button>();

            // Time Attack //
            Button buttonTime = this.transform.Find<Button>("TimeAttack");
            buttonTime.onClick.AddListener(() => { this.OnTimeClicked(); });
            buttons.Add("TimeAttack", buttonTime);

            // Puzzle Mania //
            Button buttonPuzzle = this.transform.Find<Button>("PuzzleMania");
            buttonPuzzle.onClick.AddListener(() => { this.OnPuzzleClicked(); });
            buttons.Add("PuzzleMania", buttonPuzzle);

            // Count Down //
            Button buttonCountDown = this.transform.Find<Button>("CountDown");
            buttonCountDown.onClick.AddListener(() => { this.OnCountDownClicked(); });
            buttons.Add("CountDown", buttonCountDown);

            // PVP //
            Button buttonPvp = this.transform.Find<Button>("Pvp");
            buttonPvp.onClick.AddListener(() => { this.OnPvpClicked(); });
            buttons.Add("Pvp", buttonPvp);

            // Coop //
            Button buttonCoop = this.transform.Find<Button>("Coop");
            buttonCoop.onClick.AddListener(() => { this.OnCoopClicked(); });
            buttons.Add("Coop", buttonCoop);

            // The localization key comes from the button GameObject's name, not from the
            // dictionary key, so a button named Pvp reads Home.Pvp. The cast expects each button's
            // target graphic to be a Text.
            foreach (Button button in buttons.Values)
            {
                string key = string.Format("Home.{0}", button.name);
                string value = Localization.Get(key);
                (button.targetGraphic as Text).text = value;
            }
        }

        private void OnTimeClicked()
        {
            Debug.Log("[Game Mode] OnTimeClicked.");
            // The redirect is requested before the click sound plays, and the same order is used
            // in the Puzzle Mania handler.
            this.home.Redirect(Subsite.TimeAttack);
            AudioPlayer.Play("SFX.Click");
        }

        private void OnPuzzleClicked()
        {
            Debug.Log("[Game Mode] OnPuzzleClicked.");
            this.home.Redirect(Subsite.PuzzleMania);
            AudioPlayer.Play("SFX.Click");
        }

        private void OnCountDownClicked()
        {
            Debug.Log("[Game Mode] OnCountDownClicked.");
            AudioPlayer.Play("SFX.Click");
        }

        private void OnPvpClicked()
        {
            Debug.Log("[Game Mode] OnPvpClicked.");
            AudioPlayer.Play("SFX.Click");
        }

        private void OnCoopClicked()
        {
            Debug.Log("[Game Mode] OnCoopClicked.");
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
