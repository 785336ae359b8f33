/*
 * Shows a pooled floating score number that pops in with overshoot and rises 50 units, then fades
 * out after 0.5 s and deactivates. Its Text child is built in code by Initialize, so Initialize
 * must run before Play, Reform or Reuse, which all dereference score. Recycle flags it reusable,
 * and Reuse reactivates it, restyles it and restores the text alpha.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
    public class Indicator : ViewBackup
    {
        public Text score;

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
            CreateScore();
            Reform();
        }

        protected void CreateScore()
        {
            GameObject _object = new GameObject();

            _object.transform.SetParent(transform, false);

            RectTransform _rect = _object.AddComponent<RectTransform>();
            // The hash code keeps the generated child names distinct between instances.
            _rect.name = string.Format("Score ({0})", _rect.GetHashCode());

            // Stretching to all four edges with zero margins makes the text fill and follow the
            // indicator's rect.
            _rect.SetAnchor(Anchor.StretchAll);
            _rect.SetMargin(0f, 0f, 0f, 0f);

            Text _text = _rect.gameObject.AddComponent<Text>();

            _text.text = "0";
            _text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            _text.fontSize = 72;
            _text.alignment = TextAnchor.MiddleCenter;
            _text.color = Color.white;

            // The outline stays white at an offset of (2, -2); Reform changes only the text font
            // and color.
            Outline _shadow = _rect.gameObject.AddComponent<Outline>();

            _shadow.effectDistance = new Vector2(2f, -2f);
            _shadow.effectColor = Color.white;

            this.score = _text;
        }
        #endregion

        #region Manipulators
        public void Reuse()
        {
            this.gameObject.SetActive(true);
            reusable = false;

            Reform();
            // the score faded out when it was eliminated
            score.CrossFadeAlpha(1f, 0f, false);
        }

        public void Play()
        {
            StartCoroutine(PopOut());
        }

        private IEnumerator PopOut()
        {
            // Scales from zero to full size over 0.5 s with easeOutBack, which briefly overshoots.
            score.rectTransform.localScale = Vector3.zero;
            iTween.ScaleTo(score.gameObject, iTween.Hash(
                "scale", Vector3.one, 
                "time", 0.5f, 
                "easetype", iTween.EaseType.easeOutBack));

            {
                // Rises 50 units over 1 s, e.g. (100, 200, 0) to (100, 250, 0); the fade and
                // Recycle end at about 1 s, so the rise runs until the object deactivates.
                Vector3 _from = rectTransform.anchoredPosition3D;
                Vector3 _to = _from + Vector3.up * 50f;

                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", _from, 
                    "to", _to, 
                    "time", 1f, 
                    "easetype", iTween.EaseType.easeOutQuad, 
                    "onupdate", "OnSlideTo"));
            }
            yield return new WaitForSeconds(0.5f);

            Eliminate();
        }

        /// <summary>
        /// iTween calls this by name each frame of the ValueTo tween.
        /// </summary>
        private void OnSlideTo(Vector3 _value)
        {
            rectTransform.anchoredPosition3D = _value;
        }
        #endregion

        #region Reformator
        virtual public void Reform()
        {
            TextualData _textData = null;

            // Uses the "Indicator.Text" style, which Laud also uses.
            _textData = Customization.GetTextual("Indicator.Text");

            score.font = _textData.font;
            score.color = _textData.color;
        }
        #endregion

        #region Eliminator
        public override void Eliminate()
        {
            score.CrossFadeAlpha(0f, 0.5f, false);
            // The fade and the Invoke delay are both 0.5 s; Recycle must keep its name because
            // Invoke finds it by string.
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
