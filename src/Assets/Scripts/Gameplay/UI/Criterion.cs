/*
 * Runs a pooled banner that slides its Content child toward x = 0, flashes a light bar, fades in a
 * description, and after `duration` seconds fades out and deactivates itself. Initialize and Reuse
 * both call Reform, which applies the styling from Customization to the flashLight and description
 * elements that Awake looks up, so Awake has to have run before either. Play starts the animation
 * and the self-destruct timer together. Recycle flags the banner as reusable so it can be revived
 * with Reuse.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;
using Oblarel.Triangle.Common.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
    public class Criterion : ViewBackup
    {
        /// <summary>
        /// Holds child transforms keyed by path; only "Content" is added, and OnSlide reads it back
        /// under the same key.
        /// </summary>
        public Dictionary<string, Transform> groups;

        /// <summary>
        /// Seconds from Play until Eliminate starts the fade, counted from Play rather than from
        /// the end of the flash; the banner stays active about 1 s longer while the fade and
        /// Recycle run.
        /// </summary>
        public float duration;

        public Image flashLight;
        public Text description;

        /// <summary>
        /// True only between Recycle and the next Reuse.
        /// </summary>
        public bool reusable;
        #region Bind Elements
        public ScoreChart scoreChart
        {
            get
            {
                // The `as` cast yields null when the parent is not a ScoreChart, and arena then
                // throws a NullReferenceException.
                return parent as ScoreChart;
            }
        }

        public BaseArena arena
        {
            get
            {
                return scoreChart.arena;
            }
        }
        #endregion

        #region Unity Structure
        override protected void Awake()
        {
            base.Awake();

            groups = new Dictionary<string, Transform>();

            groups.Add("Content", transform.Find("Content"));
            this.flashLight = transform.Find<Image>("Content/FlashLight");
            this.description = transform.Find<Text>("Content/Description");
        }
        #endregion

        #region Initialization
        override public void Initialize()
        {
            Reform();
        }
        #endregion

        #region Manipulators
        public void Reuse()
        {
            this.gameObject.SetActive(true);
            reusable = false;

            Reform();
        }

        public void Play()
        {
            StartCoroutine(FlashOut());
            StartCoroutine(SelfDestruction(duration));
        }

        private IEnumerator FlashOut()
        {
            // Collapses the light to zero height and hides the description at once, so the first
            // frame shows neither.
            flashLight.rectTransform.localScale = new Vector3(1f, 0f, 1f);
            description.CrossFadeAlpha(0f, 0f, false);
            {
                // The start x is this banner's own anchored x, applied to the Content child: with
                // an own x of 300, Content jumps to 300 and eases to 0 over 0.25 s.
                float _from = rectTransform.anchoredPosition.x;
                float _to = 0f;

                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", _from, 
                    "to", _to, 
                    "time", 0.25f, 
                    "easetype", iTween.EaseType.easeOutQuad, 
                    "onupdate", "OnSlide"));
            }
            // At 0.1 s into the slide, the light is shown at full height.
            yield return new WaitForSeconds(0.1f);

            flashLight.transform.localScale = new Vector3(1f, 1f, 1f);
            // Waits one frame so the full-height light renders before ScaleTo shrinks it back to
            // zero height over 0.25 s while the description fades in over the same 0.25 s.
            yield return null;

            iTween.ScaleTo(flashLight.gameObject, iTween.Hash(
                "scale", new Vector3(1f, 0f, 1f), 
                "time", 0.25f, 
                "easetype", iTween.EaseType.easeOutQuad));
            description.CrossFadeAlpha(1f, 0.25f, false);
        }

        void OnSlide(float _value)
        {
            // Content must be a UI object with a RectTransform; otherwise the cast gives null and
            // the next line throws.
            RectTransform _rect = groups["Content"] as RectTransform;

            Vector2 _pos = _rect.anchoredPosition;
            _pos.x = _value;
            _rect.anchoredPosition = _pos;
        }

        IEnumerator SelfDestruction(float _time)
        {
            // Counts down by scaled frame time and stops on the first frame at or below zero, e.g.
            // a duration of 2 at 60 fps takes about 120 frames; a zero or negative duration calls
            // Eliminate on the coroutine's first step.
            float counter = _time;

            while (counter > 0f)
            {
                counter -= Time.deltaTime;
                yield return null;
            }
            Eliminate();
        }
        #endregion

        #region Reformator
        virtual public void Reform()
        {
            ImageData _imageData = null;
            // If the key yields something other than ImageData, the cast gives null and the sprite
            // assignment throws.
            _imageData = Customization.GetGraphical("DescriptionBox.FlashLight") as ImageData;
            this.flashLight.sprite = _imageData.sprite;
            this.flashLight.color = _imageData.color;

            TextualData _textData = null;
            _textData = Customization.GetTextual("DescriptionBox.Text");
            this.description.font = _textData.font;
            this.description.fontStyle = _textData.fontStyle;
            this.description.color = _textData.color;
        }
        #endregion

        #region Eliminator
        public override void Eliminate()
        {
            // The 1 s fade and the 1 s Invoke delay match, so the object deactivates as the text
            // finishes fading; Invoke finds Recycle by its name string, so that method must keep
            // its name.
            description.CrossFadeAlpha(0f, 1f, false);
            Invoke("Recycle", 1f);
        }

        public void Recycle()
        {
            this.gameObject.SetActive(false);
            reusable = true;
        }
        #endregion
    }
}
