// Stand-in for UnityEngine.UI graphics (Graphic, Text, Image, Mask, Shadow, Outline): headless, nothing is
// drawn; they keep their state and CrossFadeAlpha fades `color`'s alpha over the frames of the given duration.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color _color = Color.white;
        IEnumerator _fade;
        public virtual Color color { get => _color; set => _color = value; }
        public virtual Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (_fade != null) { StopCoroutine(_fade); _fade = null; }
            // Like Unity, an inactive Graphic (which can't run the fade) takes the end value at once.
            if (duration > 0 && gameObject.activeInHierarchy) StartCoroutine(_fade = Fade(alpha, duration, ignoreTimeScale));
            else SetAlpha(alpha);
        }

        IEnumerator Fade(float to, float duration, bool unscaled)
        {
            float from = color.a, t = 0;
            while (t < duration)
            {
                yield return null;
                t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                SetAlpha(from + (to - from) * Math.Min(1f, t / duration));
            }
            _fade = null;
        }

        void SetAlpha(float a) { Color c = color; c.a = a; color = c; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    public class Image : MaskableGraphic
    {
        float _fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fill; set => _fill = Math.Clamp(value, 0f, 1f); }

        // The sprite's pixel size (the canvas's 100 reference pixels per unit match the sprites').
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Mask : UIBehaviour { }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }
}
