/*
 * Moves a coloured arrow to the screen edge in the direction of its target dot, and shows it only
 * while the dot is out of view. The owning radar calls OnParentFixedUpdated, and the tracer calls
 * the radar's Refresh in return only when its state flips.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Oblarel.Triangle.Gameplay.Dynamic;

namespace Oblarel.Triangle.Gameplay.UI {

    /// <summary>
    /// Radar blip: while its target dot is off screen, it sits on the screen edge in the target's direction.
    /// </summary>
    public class Tracer : View {

        public enum State {
            Deactivate,
            Activate
        }

        public State state = State.Deactivate;
        /// <summary>
        /// Controlled by <see cref="Radar"/>.
        /// </summary>
        public Radar superior = null;
        public Dot target = null;

        public Image Arrow {
            get { return _components["Arrow@Image"] as Image; }
        }

        public static Tracer Create() {

            Object obj = Resources.Load("Layouts/Gameplay/tracer");

            GameObject gameObject = Object.Instantiate(obj) as GameObject;
            gameObject.name = "Tracer";

            return gameObject.AddComponent<Tracer>();
        }

        void Awake() {
            _components = new Dictionary<string, Component>();
            _components.Add("Arrow@Image", transform.Find("Arrow").GetComponent<Image>());
            Arrow.enabled = false;
        }

        void Start() {
            Reform();
        }

        public void OnParentFixedUpdated() {

            Vector3 point = Camera.main.WorldToViewportPoint(target.transform.position);
            Vector2 offset = new Vector2(point.x - 0.5f, point.y - 0.5f);
            // The largest axis offset from the viewport centre; scaling the offset by 0.5 / reach
            // puts it on the border: a dot at viewport (1.5, 0.75) has offset (1, 0.25), reach 1
            // and anchor (1, 0.625).
            float reach = Mathf.Max(Mathf.Abs(offset.x), Mathf.Abs(offset.y));

            // on the edge, towards the target:
            RectTransform rect = transform as RectTransform;
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f) + (reach > 0f ? offset * (0.5f / reach) : Vector2.zero);

            // Past 0.5 the dot lies outside the viewport.
            State current = reach > 0.5f ? State.Activate : State.Deactivate;
            if (current == state) { return; }

            state = current;
            Arrow.enabled = state == State.Activate;
            superior.Refresh();
        }

        public void Reform() {

            // The arrow takes the theme's colour for the dot's code.
            DotData data = Customization.GetGraphical(string.Format("Dot.{0}", target.code)) as DotData;
            Arrow.color = data.color;
        }
    }
}
