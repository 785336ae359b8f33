/*
 * Animates a circular loading indicator built on ViewBackup. Awake caches the solid image,
 * background, icon and a list of ellipse images, each given a random fill amount. Initialize shows
 * it at once, and DoShow scales the icon, background and ellipses in on a staggered timeline and
 * sets each ellipse spinning endlessly at a random speed. Eliminate hides the indicator, and a
 * second later Terminate fires onTerminate a single time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class CircularLoadingBox : ViewBackup
    {
        /// <summary>
        /// Hides any inherited member of the same name; it is filled with the Primary and
        /// Primary/Icon transforms.
        /// </summary>
        new public Dictionary<string, Transform> transforms;

        public Image solid;
        /// <summary>
        /// A background for icon and ellipses.
        /// </summary>
        public Image background;
        /// <summary>
        /// Ellipses for WaitCursor.
        /// </summary>
        public List<Image> ellipses;

        protected override void Awake()
        {
            base.Awake();

            solid = transform.Find<Image>("Solid");
            background = transform.Find<Image>("Primary/Background");

            FindTransforms();
            FindEllipses();
        }

        void FindTransforms()
        {
            transforms = new Dictionary<string, Transform>();

            transforms.Add("Primary", transform.Find("Primary"));
            transforms.Add("Primary.Icon", transform.Find("Primary/Icon"));
        }

        /// <summary>
        /// Every child of Primary/Ellipses must carry an Image. Each gets a fill between 0.25 and
        /// 0.75, so the rings look uneven.
        /// </summary>
        void FindEllipses()
        {
            ellipses = new List<Image>();

            Transform parent = transform.Find("Primary/Ellipses");
            int count = parent.childCount;
            for (int index = 0; index < count; index++)
            {
                Image item = parent.GetChild(index).GetComponent<Image>();
                item.fillAmount = UnityEngine.Random.Range(0.25f, 0.75f);

                ellipses.Add(item);
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            Show();
        }

        /// <summary>
        /// Both coroutines are stopped by name first, so showing restarts the animation instead of
        /// running it alongside a hide.
        /// </summary>
        public void Show()
        {
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");

            StartCoroutine("DoShow");
        }

        IEnumerator DoShow()
        {
            iTween.StopByName(gameObject, "Alpha");

            // Everything starts at zero scale, and each ellipse at a random angle, before the
            // frame yield.
            background.transform.localScale = Vector3.zero;
            transforms["Primary.Icon"].transform.localScale = Vector3.zero;
            foreach (var item in ellipses)
            {
                item.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360f));
                item.transform.localScale = Vector3.zero;
            }

            yield return null;

            // Timeline after the yield: icon at 0 s, background at 0.1 s, first ellipse at 0.35 s
            // and each further ellipse 0.1 s later, each growing over 0.5 s.
            iTween.ScaleTo(transforms["Primary.Icon"].gameObject, iTween.Hash(
                "scale", Vector3.one,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutBack
            ));

            yield return new WaitForSeconds(0.1f);

            iTween.ScaleTo(background.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutBack
            ));

            yield return new WaitForSeconds(0.25f);

            foreach (var item in ellipses)
            {
                iTween.ScaleTo(item.gameObject, iTween.Hash(
                 "scale", Vector3.one,
                 "time", 0.5f,
                 "easetype", iTween.EaseType.easeOutBack
                ));

                // Adds -360° about local z per loop, with a loop time of 5 to 10 seconds chosen
                // per ellipse.
                iTween.RotateAdd(item.gameObject, iTween.Hash(
                 "z", -360f,
                 "space", Space.Self,
                 "time", UnityEngine.Random.Range(5f, 10f),
                 "easetype", iTween.EaseType.linear,
                 "looptype", iTween.LoopType.loop
                ));

                yield return new WaitForSeconds(0.1f);
            }
        }

        public void Hide()
        {
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");

            StartCoroutine("DoHide");
        }

        IEnumerator DoHide()
        {
            iTween.StopByName(gameObject, "Alpha");

            yield return null;
        }

        /// <summary>
        /// Waits one second after hiding before calling Terminate.
        /// </summary>
        public override void Eliminate()
        {
            Hide();

            Invoke("Terminate", 1f);
        }
        
        /// <summary>
        /// onTerminate is cleared after it runs, so it fires at most once even if Terminate is
        /// called again.
        /// </summary>
        public override void Terminate()
        {
            base.Terminate();

            if (onTerminate != null)
            {
                onTerminate();
                onTerminate = null;
            }
        }
        public Action onTerminate;
    }
}
