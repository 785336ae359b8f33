/*
 * Root gameplay view that owns the puzzle infobar, toolbar and dialog box. Create instantiates the
 * "Layouts/Gameplay/View" prefab and attaches this component. Awake creates the three parts and
 * parents them under this transform. The typed properties cast the stored base-typed fields, and
 * Reform passes restyling from the base view down to the infobar and toolbar.
 */
using UnityEngine;

using Oblarel.Triangle.Common.UI;

namespace Oblarel.Triangle.Gameplay.UI {
    public class PuzzleView : BaseView {

        private Infobar _infobar;

        private Toolbar _toolbar;

        private DialogBox _dialogBox;

        public PuzzleInfobar Infobar {
            // as yields null for a non-PuzzleInfobar; Awake, the only place that assigns this
            // field, always stores a PuzzleInfobar.
            get { return _infobar as PuzzleInfobar; }
        }

        public PuzzleToolbar Toolbar {
            get { return _toolbar as PuzzleToolbar; }
        }

        public DialogBox DialogBox {
            get { return _dialogBox; }
        }

        public static PuzzleView Create() {

            Object obj = Resources.Load("Layouts/Gameplay/View");

            GameObject gameObject = Object.Instantiate(obj) as GameObject;
            gameObject.name = "PuzzleView";

            return gameObject.AddComponent<PuzzleView>();
        }

        protected override void Awake() {
            base.Awake();
            // infobar:
            _infobar = PuzzleInfobar.Create();
            // Passing false keeps the prefab's local layout values instead of keeping its world
            // position.
            _infobar.transform.SetParent(transform, false);
            // toolbar:
            _toolbar = PuzzleToolbar.Create();
            _toolbar.transform.SetParent(transform, false);
            // dialog box:
            _dialogBox = DialogBox.Create();
            _dialogBox.transform.SetParent(transform, false);
        }

        protected override void Start() {
            base.Start();
    }

        public override void Reform() {

            base.Reform();
            // The base view is restyled first, then the infobar and toolbar; the dialog box is not
            // restyled here.
            Infobar.Reform();
            Toolbar.Reform();
        }
    }
}
