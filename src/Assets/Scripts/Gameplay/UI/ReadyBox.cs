/*
 * Shows a centered "Ready" label and runs a callback after a fixed delay. Initialize creates the
 * label as a child Text object, calls Reform, and schedules Terminate two seconds later. Terminate
 * runs the base termination and then invokes onTerminate. The view, arena and program properties
 * reach upward by casting parent to BaseView.
 */
using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI {
    public class ReadyBox : ViewBackup {

        /// <summary>
        /// Must be set before Terminate runs, because Terminate calls it without a null check.
        /// </summary>
        public System.Action onTerminate;

        public BaseView view {
            get { return parent as BaseView; }
        }

        public BaseArena arena {
            get { return view.Arena; }
        }

        public Program program {
            get { return arena.program; }
        }

        protected override void Awake() {
        }

        public override void Initialize() {

            // view:
            CreateNoumenon();
            Reform();

            // termination:
            Invoke("Terminate", 2.0f);
        }

        private Text CreateNoumenon() {

            GameObject gameObject = new GameObject();
            gameObject.transform.SetParent(transform, false);

            RectTransform rect = gameObject.AddComponent<RectTransform>();
            // The hash code only gives each created object a distinct name.
            rect.name = string.Format("Noumenon ({0})", rect.GetHashCode());
            rect.SetParent(transform, false);

            // Center anchor and center pivot make anchoredPosition the offset of the 512×128
            // rect's center from the parent's center.
            rect.SetAnchor(Anchor.MiddleCenter);
            rect.SetWidth(512);
            rect.SetHeight(128);
            rect.SetPivot(Pivot.MiddleCenter);

            // set start position, to make it right in once...
            rect.anchoredPosition = new Vector2(-1024.0f, 0.0f);
            rect.transform.localScale = new Vector3(1, 1, 1);

            // create graphic:
            Text text = rect.gameObject.AddComponent<Text>();
            text.text = "Ready";
            // Unity's built-in Arial font is used, so the label needs no font asset in the
            // project.
            text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            text.fontSize = 96;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = Color.white;

            return text;
        }

        public override void Eliminate() {
        }

        public override void Terminate() {

            base.Terminate();
            // The callback runs only after the base termination has finished.
            onTerminate();
        }

        public virtual void Reform() {
        }
    }
}
