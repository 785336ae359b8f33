/*
 * Shows a pooled banner with a text label and a flash image, both built in code by Initialize,
 * which has to run before Play, Reform, SetColor or Reuse. Play widens the flash to the canvas
 * width, collapses it vertically, waits, and then fades the label and recycles. SetColor tints
 * both label and flash, and Reform restyles only the label with the "Indicator.Text" style.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;
using B2Engine.Variables;

namespace Oblarel.Triangle.Gameplay.UI
{
    public class Laud : ViewBackup
    {
        public Text label;
        public Image flashLight;

        public bool reusable;
        #region Bind Elements
        public BaseView View
        {
            get
            {
                return this.parent as BaseView;
            }
        }
        #endregion

        #region Unity Structure
        override protected void Awake()
        {
            base.Awake();
        }
        #endregion

        #region Initialization
        override public void Initialize()
        {
            CreateLabel();
            CreateFlashLight();

            Reform();
        }

        protected void CreateLabel()
        {
            GameObject _object = new GameObject();

            _object.transform.SetParent(transform, false);

            RectTransform _rect = _object.AddComponent<RectTransform>();
            // The hash code keeps the generated child names distinct.
            _rect.name = string.Format("Label ({0})", _rect.GetHashCode());

            _rect.SetAnchor(Anchor.StretchAll);
            _rect.SetMargin(0f, 0f, 0f, 0f);

            Text _text = _rect.gameObject.AddComponent<Text>();

            _text.text = "LABEL";
            _text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            _text.fontSize = 72;
            _text.alignment = TextAnchor.MiddleCenter;
            _text.color = Color.white;

            // Overflow lets long labels extend past the rect instead of wrapping or being clipped.
            _text.horizontalOverflow = HorizontalWrapMode.Overflow;
            _text.verticalOverflow = VerticalWrapMode.Overflow;

            Outline _shadow = _rect.gameObject.AddComponent<Outline>();

            _shadow.effectDistance = new Vector2(2f, -2f);
            _shadow.effectColor = Color.white;

            this.label = _text;
        }

        protected void CreateFlashLight()
        {
            GameObject _object = new GameObject();

            _object.transform.SetParent(transform, false);

            RectTransform _rect = _object.AddComponent<RectTransform>();
            _rect.name = string.Format("FlashLight ({0})", _rect.GetHashCode());

            _rect.SetAnchor(Anchor.StretchAll);
            _rect.SetMargin(0f, 0f, 0f, 0f);

            Image _image = _rect.gameObject.AddComponent<Image>();

            // With no sprite, the Image draws a plain rectangle in its color, which SetColor sets.
            _image.sprite = null;

            this.flashLight = _image;
        }
        #endregion

        #region Manipulators
        public void Reuse()
        {
            this.gameObject.SetActive(true);
            reusable = false;

            Reform();
            // the label faded out when it was eliminated
            label.CrossFadeAlpha(1f, 0f, false);
        }

        public void Play()
        {
            StartCoroutine(FlashOut());
        }

        private IEnumerator FlashOut()
        {
            Canvas _canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);

            // The pixel width divided by the scale factor gives the canvas width in the same units
            // as anchoredPosition and sizeDelta.
            float _width = _canvas.pixelRect.width / _canvas.scaleFactor;
            Vector2 _half = rectTransform.sizeDelta / 2f;

            // Example: canvas width 1080, anchored x 540, width 200 (half 100) gives _left = -440
            // and _right = -(1080 - 640) = -440.
            float _left = -(rectTransform.anchoredPosition.x - _half.x);
            float _right = -(_width - (rectTransform.anchoredPosition.x + _half.x));

            flashLight.rectTransform.SetHorizontalMargin(_left, _right);

            // Full height for one frame, then a collapse to zero height over 0.25 s.
            flashLight.rectTransform.localScale = new Vector3(1f, 1f, 1f);
            yield return null;

            iTween.ScaleTo(flashLight.gameObject, iTween.Hash(
                "scale", new Vector3(1f, 0f, 1f), 
                "time", 0.25f, 
                "easetype", iTween.EaseType.easeOutQuad));
            // The 1 s wait counts from the start of the collapse; the 0.5 s fade and Recycle
            // follow, so one Play lasts about 1.5 s.
            yield return new WaitForSeconds(1f);

            Eliminate();
        }

        public void SetColor(Color _color)
        {
            this.label.color = _color;
            // SetColor is the only place the flash color is set; Reform sets only the label color.
            this.flashLight.color = _color;
        }
        #endregion

        #region Reformator
        virtual public void Reform()
        {
            TextualData _textData = null;

            _textData = Customization.GetTextual("Indicator.Text");

            label.font = _textData.font;
            label.color = _textData.color;
        }
        #endregion

        #region Eliminator
        public override void Eliminate()
        {
            label.CrossFadeAlpha(0f, 0.5f, false);
            Invoke("Recycle", 0.5f);
        }

        public void Recycle()
        {
            this.gameObject.SetActive(false);
            reusable = true;
        }
        #endregion
    }
}
