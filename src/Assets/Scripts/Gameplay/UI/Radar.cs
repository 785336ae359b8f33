/*
 * Shows a background panel while at least one tracked Dot has an active Tracer, and hides it
 * otherwise. Trace creates a child Tracer for a target; UnTrace removes and closes the first
 * tracer for that target. Both then call Refresh, which checks the tracers' states and starts the
 * Showing or Hiding coroutine. Show and Hide stop both coroutines before starting one, so only the
 * latest request animates. FixedUpdate forwards each physics step to every tracer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Oblarel.Triangle.Gameplay.Dynamic;

namespace Oblarel.Triangle.Gameplay.UI {

    public class Radar : View {

        private Dictionary<string, Component> _components;

        /// <summary>
        /// Created in Awake with one entry per Trace call, so tracing the same Dot twice adds two
        /// tracers.
        /// </summary>
        public List<Tracer> tracers = null;
        /// <summary>
        /// Controlled by <see cref="BaseView"/>.
        /// </summary>
        public Component superior = null;

        public Image Background {
            get { return _components["Background@Image"] as Image; }
        }

        /// <summary>
        /// View, and through it Arena, depends on superior being a BaseView; otherwise View is
        /// null.
        /// </summary>
        public BaseView View {
            get { return superior as BaseView; }
        }

        public BaseArena Arena {
            get { return View.Arena; }
        }

        void Awake() {
            _components = new Dictionary<string, Component>();

            _components.Add("Background@Image", transform.Find("Background").GetComponent<Image>());

            tracers = new List<Tracer>();
        }

        void Start() {
            Reform();
        }

        void FixedUpdate() {

            tracers.ForEach(t => { t.OnParentFixedUpdated(); });
        }

        public void Trace(Dot _target) {

            tracers.Add(CreateTracer(_target));

            Refresh();
        }

        public void UnTrace(Dot _target) {

            // Find returns the first match, so each call removes only one tracer, even for a
            // target that was traced twice.
            Tracer tracer = tracers.Find(_t => _t.target == _target);
            tracers.Remove(tracer);

            tracer.Close();

            Refresh();
        }

        private Tracer CreateTracer(Dot _target) {

            Tracer tracer = Tracer.Create();
            tracer.transform.SetParent(transform, false);

            // following:
            tracer.superior = this;
            tracer.target = _target;

            return tracer;
        }

        public void Show() {
            // StopCoroutine with a string stops coroutines that were started by that name, which
            // matches how Show and Hide start them.
            StopCoroutine("Showing");
            StopCoroutine("Hiding");
            StartCoroutine("Showing");
        }

        private IEnumerator Showing() {

            iTween.StopByName(Background.gameObject, "Scale");
            // The one-frame wait separates stopping the running "Scale" tween from starting a new
            // one under the same name.
            yield return null;

            // The fade and the scale run together for 0.5 s; the growth to full size uses an
            // easing that overshoots slightly before it settles.
            Background.CrossFadeAlpha(1.0f, 0.5f, false);

            // grow:
            iTween.ScaleTo(Background.gameObject, iTween.Hash(
                "name", "Scale",
                "scale", Vector3.one,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutBack
            ));
        }

        public void Hide() {
            StopCoroutine("Showing");
            StopCoroutine("Hiding");
            StartCoroutine("Hiding");
        }

        private IEnumerator Hiding() {

            iTween.StopByName(Background.gameObject, "Scale");
            yield return null;

            // Hiding mirrors Showing: it fades to transparent and shrinks to zero over 0.5 s, with
            // no overshoot.
            Background.CrossFadeAlpha(0.0f, 0.5f, false);

            // shrink:
            iTween.ScaleTo(Background.gameObject, iTween.Hash(
                "name", "Scale",
                "scale", Vector3.zero,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutQuad
            ));
        }

        public void Refresh() {

            bool result = false;

            // check whether any tracer is active..
            result = tracers.Exists(t => t.state == Tracer.State.Activate);

            // draw..
            if (result == false ) { Hide(); }
            else if (result) { Show(); }
        }

        /// <summary>
        /// Called from Start; applies sprite and color from the "Radar.Background" graphical entry.
        /// </summary>
        public void Reform() {

            ImageData data;

            // background:
            data = Customization.GetGraphical("Radar.Background") as ImageData;
            Background.sprite = data.sprite;
            Background.color = data.color;
        }
    }
}
