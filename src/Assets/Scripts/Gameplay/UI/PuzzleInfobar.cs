/*
 * Gameplay infobar with a countdown timer. Create instantiates the "Layouts/Gameplay/Infobar"
 * prefab and attaches this component. Awake adds a TimerBox as a child, and Start sorts and
 * restyles the bar. SetRemainingTime writes whole seconds into the timer text and turns its wheel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Oblarel.Triangle.Gameplay.UI {
    public class PuzzleInfobar : Infobar {

        private TimerBox _timerBox;

        public static PuzzleInfobar Create() {

            Object obj = Resources.Load("Layouts/Gameplay/Infobar");

            GameObject gameObject = Object.Instantiate(obj) as GameObject;
            gameObject.name = "Infobar";

            return gameObject.AddComponent<PuzzleInfobar>();
        }

        protected override void Awake() {
            base.Awake();
            _timerBox = TimerBox.Create();
            _timerBox.transform.SetParent(transform, false);
            // Runs after the timer box is parented, so the hit box ends up last among its siblings
            // and is drawn and hit-tested above earlier ones.
            Hitbox.transform.SetAsLastSibling();
        }

        protected override void Start() {
            base.Start();
            Sort();
            Reform();
        }

        public void SetRemainingTime(float value, bool animated = true) {

            // Flooring rounds toward negative infinity: 3.7 shows as "3", while -0.2 becomes -1
            // and takes the negative branch.
            value = Mathf.Floor(value);

            // time:
            if (value < 0) {
                // A negative time shows this placeholder and returns before the wheel animation.
                _timerBox.Time.text = "\u002D\u002D"; // double dash
                return;
            }
            else {
                _timerBox.Time.text = value.ToString("0");
            }

            if (!animated) { return; }
            // animation:
            iTween.Stop(_timerBox.Wheel.gameObject);
            iTween.RotateAdd(_timerBox.Wheel.gameObject, iTween.Hash(
                "z", -45f,
                "time", 0.25f,
                "easetype", iTween.EaseType.easeOutBack
            ));
        }

        void OnClick() {
            string message = string.Format("OnClick ({0})", name);
            Debug.Log(message);
            AudioPlayer.Play("SFX.Click");
        }

        /// <summary>
        /// Called from Start, so the background and the timer box built in Awake already exist.
        /// Applies "Infobar.Background", then hands off to the timer box's own Reform.
        /// </summary>
        public virtual void Reform() {

            ImageData data;

            // Background:
            data = Customization.GetGraphical("Infobar.Background") as ImageData;
            Background.sprite = data.sprite;
            Background.color = data.color;

            // timer box:
            _timerBox.Reform();
        }
    }
}
