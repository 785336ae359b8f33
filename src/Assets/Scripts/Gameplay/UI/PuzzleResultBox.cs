/*
 * Result dialog for puzzle levels that adds a star row and a Next button to the base ResultBox.
 * Create instantiates the prefab and attaches this component. Awake extends the inherited
 * component cache, forwards Next clicks to OnNextButtonClicked, and enables Next only when the
 * level found by the "Level.Code" player preference has a non-empty Next code. It also fills the
 * header and best-score captions from localization.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

using B2Engine;
using Oblarel.Triangle.Common.UI;


namespace Oblarel.Triangle.Gameplay.UI {
    public class PuzzleResultBox : ResultBox {

        public event EventHandler OnNextButtonClicked;

        /// <summary>
        /// Turns on the first value toggles in child order and turns off the rest. With 5 stars and
        /// value 3, stars 0–2 are on and 3–4 are off. A value of 0 or less clears all stars, and a
        /// value above the child count lights all of them.
        /// </summary>
        public int NumberOfStars {
            set {
                RectTransform stars = _components["Stars@RectTransform"].transform as RectTransform;
                // iterate:
                for (int i = 0, n = stars.childCount; i < n; i++) {
                    Toggle star = stars.GetChild(i).GetComponent<Toggle>();
                    star.isOn = i < value;
                }
            }
        }

        public static PuzzleResultBox Create() {

            UnityEngine.Object obj = Resources.Load("Layouts/Gameplay/PuzzleResultBox");

            GameObject gameObject = UnityEngine.Object.Instantiate(obj) as GameObject;
            gameObject.name = "PuzzleResultBox";

            return gameObject.AddComponent<PuzzleResultBox>();
        }

        protected override void Awake() {
            // The base setup runs before any entries are added to the inherited _components cache.
            base.Awake();
            // assets:
            _components.Add("Stars@RectTransform", transform.Find("Window/Content/Body/Stars").GetComponent<RectTransform>());
            _components.Add("Next@Button", transform.Find("Window/Content/Footer/Next").GetComponent<Button>());
            (_components["Next@Button"] as Button).onClick.AddListener(
                () => {
                    // The null check skips the call when no handler is subscribed; this box is
                    // passed as the sender.
                    if (OnNextButtonClicked != null) { OnNextButtonClicked.Invoke(this, EventArgs.Empty); }
                }
            );
            (_components["Next@Button"] as Button).interactable = !string.IsNullOrEmpty(LevelDb.Find(PlayerPrefs.GetString("Level.Code")).Next);

            transform.Find<Text>("Window/Content/Header/Caption/Label").text = Localization.Get("Gameplay.Result.Subject");
            transform.Find<Text>("Window/Content/Body/BestScore/Subject").text = Localization.Get("Gameplay.BestScore.Subject");
        }
    }
}
