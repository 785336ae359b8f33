/*
 * A Button subclass that finds or creates a Background image and a Text child; AttachTo adds it to
 * an existing transform, initializes it and wires a click action.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class TextualButton : Button
    {
        public RectTransform rectTransform;
        public Image background;
        public Text text;
        public MonoBehaviour parent;

        /// <summary>
        /// AddComponent runs Awake first on an active object, so Initialize sees the children Awake
        /// found and creates only the missing ones.
        /// </summary>
        public static TextualButton AttachTo(Transform _transform, UnityAction _action)
        {
            var textualButton = _transform.gameObject.AddComponent<TextualButton>();
            textualButton.Initialize();
            textualButton.onClick.AddListener(() => _action());
            return textualButton;
        }

        /// <summary>
        /// Background becomes the target graphic only when none is assigned, so an assigned one is
        /// kept.
        /// </summary>
        protected virtual void Awake()
        {
            this.rectTransform = this.gameObject.GetComponent<RectTransform>();

            var background = this.transform.Find<Image>("Background");
            if (background != null)
            {
                this.background = background;
                if (this.targetGraphic == null)
                {
                    this.targetGraphic = this.background;
                }
            }

            this.text = this.transform.Find<Text>("Text");
        }

        public virtual void Initialize()
        {
            if (this.background == null)
            {
                this.CreateBackground();
                if (this.targetGraphic == null)
                {
                    this.targetGraphic = this.background;
                }
            }
            if (this.text == null)
            {
                this.CreateText();
            }
        }

        /// <summary>
        /// Empty in this class, so Initialize leaves background null unless an override sets it.
        /// </summary>
        protected virtual void CreateBackground()
        {

        }
        protected virtual void CreateText()
        {

        }
    }
}
