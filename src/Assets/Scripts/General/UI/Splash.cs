/*
 * Plays the opening splash: each logo child scales in from zero with a pop sound, stays for a
 * while and fades out, one after another. Then the program redirects to the Home site.
 */
using B2Engine;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Oblarel.Triangle.Capture;

namespace Oblarel.Triangle.General.UI
{
    public class Splash : ViewBackup
    {
        public Image background;
        public List<Image> logos;

        public Program program => parent as Program;
        public Cameraman cameraman => program.cameraman;

        protected override void Awake()
        {
            base.Awake();
            background = transform.Find<Image>("Background");
            FindLogos();
        }

        private void FindLogos()
        {
            logos = new List<Image>();
            // Logos are taken in child order, which sets the order they appear.
            var total = transform.Find("Logos").childCount;
            for(var count = 0; count < total; count++)
            {
                var image = transform.Find("Logos").GetChild(count).GetComponent<Image>();
                logos.Add(image);
            }
        }

        public override void Initialize()
        {
            StartCoroutine(PopOut());
        }

        /// <summary>
        /// Each logo takes 0.25 s to pop in, 2 s to hold and 0.5 s to fade: 2.75 s each, so three
        /// logos take 8.25 s.
        /// </summary>
        private IEnumerator PopOut()
        {
            foreach(var _image in logos)
            {
                // All logos start at scale zero so that none shows before its turn.
                _image.rectTransform.localScale = Vector3.zero;
            }
            yield return null;
            foreach(var _image in logos)
            {
                iTween.ScaleTo(_image.gameObject, iTween.Hash("scale", Vector3.one, 
                                                              "time", 0.25f,
                                                              "easetype", iTween.EaseType.easeOutBack));
                AudioPlayer.Play("SFX.Pop");
                yield return new WaitForSeconds(0.25f);
                yield return new WaitForSeconds(2f);
                _image.CrossFadeAlpha(0f, 0.5f, false);
                yield return new WaitForSeconds(0.5f);
            }
            Program.Redirect(Site.Home);
        }
    }
}
