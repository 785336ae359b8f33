/*
 * Pause dialog variant that shows the score and best score as step counts. Each setter writes into
 * the Text cached under "Score@Text" or "BestScore@Text", putting the number before the localized
 * "Gameplay.Step" term, which is set smaller with a rich-text size tag. Create instantiates the
 * PuzzlePauseBox prefab and attaches this component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI {
    public class PuzzlePauseBox : PauseBox {

        public override int Score {
            set {
                // -1 means no score and shows "-". For example, 12 renders as "12" followed by the
                // step term at size 72; BestScore uses size 48.
                string stepScoreText = value == -1 ? "-" : value.ToString("0");
                string stepTerm = Localization.Get("Gameplay.Step");
                (_components["Score@Text"] as Text).text = string.Format("{0} <size=72>{1}</size>", stepScoreText, stepTerm);
            }
        }

        public override int BestScore {
            set {
                string stepScoreText = value == -1 ? "-" : value.ToString("0");
                string stepTerm = Localization.Get("Gameplay.Step");
                (_components["BestScore@Text"] as Text).text = string.Format("{0} <size=48>{1}</size>", stepScoreText, stepTerm);
            }
        }

        public static PuzzlePauseBox Create() {

            Object obj = Resources.Load("Layouts/Gameplay/PuzzlePauseBox");

            GameObject gameObject = Object.Instantiate(obj) as GameObject;
            gameObject.name = "PuzzlePauseBox";

            return gameObject.AddComponent<PuzzlePauseBox>();
        }
    }
}
