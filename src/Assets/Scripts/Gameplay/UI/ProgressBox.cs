/*
 * Binds the Background, Wheel and Fill child images of a progress display and restyles them from
 * the customization table. Awake finds each child once by name and caches its Image in a
 * dictionary keyed "Name@Image". The three properties read from that cache, so they work only
 * after Awake has run. Reform copies sprite and color from the matching "ProgressBox.*" graphical
 * entries onto each image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Gameplay.Dynamic;

namespace Oblarel.Triangle.Gameplay.UI {
    /// <summary>
    /// Logic for showing the progression.
    /// </summary>
    public class ProgressBox : View {

        /// <summary>
        /// Filled only by Awake; keys follow "ChildName@ComponentType" and are read back by the
        /// properties below.
        /// </summary>
        protected Dictionary<string, Component> _components;

        public Image Background {
            get { return _components["Background@Image"] as Image; }
        }

        public Image Wheel {
            get { return _components["Wheel@Image"] as Image; }
        }

        public Image Fill {
            get { return _components["Fill@Image"] as Image; }
        }

        protected virtual void Awake() {
            // components:
            _components = new Dictionary<string, Component>();
            // Each lookup needs a direct child with exactly this name that carries an Image,
            // otherwise this line fails during Awake.
            _components.Add("Background@Image", transform.Find("Background").GetComponent<Image>());
            _components.Add("Wheel@Image", transform.Find("Wheel").GetComponent<Image>());
            _components.Add("Fill@Image", transform.Find("Fill").GetComponent<Image>());
        }

        protected virtual void Start() {
        }

        public virtual void Reform() {

            ImageData data;

            // background:
            data = Customization.GetGraphical("ProgressBox.Background") as ImageData;
            Background.sprite = data.sprite;
            Background.color = data.color;
            // wheel:
            data = Customization.GetGraphical("ProgressBox.Wheel") as ImageData;
            Wheel.sprite = data.sprite;
            Wheel.color = data.color;
            // fill:
            data = Customization.GetGraphical("ProgressBox.Fill") as ImageData;
            Fill.sprite = data.sprite;
            Fill.color = data.color;
        }
    }
}
