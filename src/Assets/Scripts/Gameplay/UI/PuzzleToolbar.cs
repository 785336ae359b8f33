/*
 * Puzzle toolbar that fills the base toolbar's box container with booster slots. Create
 * instantiates the "Layouts/Gameplay/Toolbar" prefab and attaches this component. After the base
 * setup, Awake builds one BoosterBox for each entry of a fixed array and parents it under
 * "Boxes@RectTransform". Each box is named and typed after its booster.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using Oblarel.Triangle.Gameplay.Dynamic;
using Booster = Oblarel.Triangle.Models.Booster;

namespace Oblarel.Triangle.Gameplay.UI {

    public class PuzzleToolbar : Toolbar {

        public static Toolbar Create() {

            Object obj = Resources.Load("Layouts/Gameplay/Toolbar");

            GameObject gameObject = Object.Instantiate(obj) as GameObject;
            gameObject.name = "Toolbar";

            return gameObject.AddComponent<PuzzleToolbar>();
        }

        protected override void Awake() {

            base.Awake();

            // create empty boxes:
            _boxes = new List<BoosterBox>();
            // SetParent appends each box as the last child, so this order is both the on-screen
            // order and the order in _boxes: ExtraStep first, then Undo.
            Booster.Type[] boosters = {
                Booster.Type.ExtraStep,
                Booster.Type.Undo
            };
            RectTransform parent = _components["Boxes@RectTransform"].transform as RectTransform;
            for (int i = 0; i < boosters.Length; i++) {
                BoosterBox box = BoosterBox.Create();
                box.transform.SetParent(parent, false);
                box.name = string.Format("BoosterBox [{0}]", boosters[i]);
                box.type = boosters[i];
                _boxes.Add(box);
            }
        }
    }
}
