using B2Engine;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Oblarel.Triangle.General.UI
{
    public class ProductBox : Button
    {
        public Image background;
        public Text subject;
        public Text cost;
        public Image frame;

        /// <summary>
        /// Called when an enabled script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // Setup Component(s)
            background = transform.Find<Image>("Viewport/Background");
            subject = transform.Find<Text>("Viewport/Content/Subject");
            cost = transform.Find<Text>("Viewport/Content/Cost");
            frame = transform.Find<Image>("Frame");

            // Button state tints are applied to the background image.
            targetGraphic = background;
        }

        /// <summary>
        /// Start is called on the frame when a script is enabled just before any of the Update methods are called the first time.
        /// </summary>
        private void Start()
        {
            // This runs after the click listener from Premium.AddProduct has been added, so this
            // log comes second.
            onClick.AddListener(OnClick);
        }

        protected virtual void OnClick()
        {
            string message = string.Format("OnClicked ({0})", name);
            Debug.Log(message);
        }
    }
}
