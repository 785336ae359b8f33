/*
 * Shows a loading indicator made of a ring of shape images, placed evenly around a circle and
 * animated by staggered looping tweens, plus process and message text lines. Create instantiates
 * the prefab and attaches this component, which makes Awake cache the texts and lay out the ring.
 * Start then attaches one tween per shape. Callers update the texts through SetProcess and
 * SetMessage and close the box with Eliminate, which destroys the object and fires onTerminate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class LoadingBox : MonoBehaviour
    {
        #region Accessibilies

        Dictionary<string, Component>       _components;
        public Dictionary<string, Transform> transforms;

        Text                                _process;
        Text                                _message;

        List<Image>                         _shapes;

        public Action onTerminate;

        #endregion

        #region Initializers

        /// <summary>
        /// Awake runs during AddComponent when the prefab's root is active, so the returned box can
        /// take SetProcess and SetMessage right away.
        /// </summary>
        public static LoadingBox Create ()
        {
            var prefab = Resources.Load("Layouts/Common/loadingBox");
            var go = Instantiate(prefab) as GameObject;
            return go.AddComponent<LoadingBox>();
        }

        public void SetProcess (string value)
        {
            _process.text = value;
        }

        public void SetMessage (string value)
        {
            _message.text = value;
        }

        #endregion

        #region Monobehaviours

        void Awake ()
        {
            _components = new Dictionary<string, Component>();
            _components.Add("Soild@Image",      transform.Find("Solid").GetComponent<Image>());
            _components.Add("Background@Image", transform.Find("Primary/Background").GetComponent<Image>());

            _process        = transform.Find("Primary/Process/Value").GetComponent<Text>();
            _message        = transform.Find("Message/Value").GetComponent<Text>();

            // Gathering atomizer shapes
            //-------------------------------------
            _shapes = new List<Image>();
            var layout = transform.Find("Primary/Shapes");
            int count = layout.childCount;
            for (int i = 0; i < count; i++)
            {
                var shape = layout.GetChild(i).GetComponent<Image>();
                // Shapes are spaced clockwise from the top. With 8 children the step is 45
                // degrees, so child 1 gets angle -45, lands at about (181, 181) on the 256-unit
                // radius, and is turned to -135 degrees. Each shape's rotation therefore follows
                // its position around the ring.
                var angle = -(360f / count) * i;
                var position = (Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.up);
                shape.rectTransform.anchoredPosition = (Vector2)position * 256f;
                shape.transform.localEulerAngles = new Vector3(0f, 0f, -90f + angle);
                // Lock squence
                _shapes.Add(shape);
            }
            //-------------------------------------
        }

        /// <summary>
        /// Caches the Primary root and its Shapes container under dotted keys in the public
        /// transforms map.
        /// </summary>
        void FindTransforms ()
        {
            transforms = new Dictionary<string, Transform>();
            transforms.Add("Primary",           transform.Find("Primary"));
            transforms.Add("Primary.Shapes",    transform.Find("Primary/Shapes"));
        }

        /// <summary>
        /// Repeats the ring layout from Awake and replaces _shapes with a fresh list in the same
        /// child order.
        /// </summary>
        void FindShapes ()
        {
            _shapes = new List<Image>();

            var layout = transform.Find("Primary/Shapes");
            int count = layout.childCount;
            for (int i = 0; i < count; i++)
            {
                var shape = layout.GetChild(i).GetComponent<Image>();
                var angle = -(360f / count) * i;
                var position = (Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.up);
                shape.rectTransform.anchoredPosition = (Vector2)position * 256f;
                shape.transform.localEulerAngles = new Vector3(0f, 0f, -90f + angle);

                // Lock squence
                _shapes.Add(shape);
            }
        }

        void Start ()
        {
            // Atomizer
            //------------------------------------------------
            var totalTime = 2f;
            // Delays are staggered across one 2-second cycle. With 8 shapes, each tween starts
            // 0.25 s after the previous one and the last starts at 1.75 s, so the animation
            // travels around the ring.
            var waitTime = totalTime / _shapes.Count;
            float baseTime = 0f;
            int count = _shapes.Count;
            for (int i = 0; i < count; i++)
            {
                // A per-iteration copy is needed because the callback runs later, when a captured
                // i would already equal count.
                var index = i;
                var tween = B2Engine.Tween.Create(_shapes[index].gameObject, Easing.Linear, 1f, 0f, totalTime);
                tween.Delay = baseTime;
                tween.Loop = WrapMode.Loop;
                // Each tweened value drives both uniform scale and alpha, so a shape shrinks and
                // fades together.
                tween.onValueChanged = (ValueType value) =>
                {
                    _shapes[index].transform.localScale     = Vector3.one * (float)value;
                    _shapes[index].color     = new Color(1f, 1f, 1f, (float)value);
                };
                baseTime += waitTime;
            }
            //------------------------------------------------
        }

        #endregion

        #region Tweeners

        /// <summary>
        /// Makes every shape invisible and dims the process text to half alpha at once. Then, every
        /// 15 seconds, it flashes the process text to full alpha and fades it back to half over 2
        /// seconds. This loops until the coroutine is stopped or the object is destroyed.
        /// </summary>
        IEnumerator Loading ()
        {
            foreach (var shape in _shapes) shape.CrossFadeAlpha(0f, 0f, false);
            _process.CrossFadeAlpha(0.5f, 0f, false);
            yield return null;

            while (true)
            {
                var totalTime = 2f;
                var waitTime = totalTime / _shapes.Count;

                yield return new WaitForSeconds(15f);

                _process.CrossFadeAlpha(1f, 0f, false);
                _process.CrossFadeAlpha(0.5f, totalTime, false);
            }
        }

        public void ChangeImageScale (Image image, float value)
        {
            image.transform.localScale = Vector3.one * value;
        }

        public void Eliminate ()
        {
            Terminate();
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so onTerminate still runs while the object
        /// exists. Clearing the callback afterwards means a second Terminate call does not invoke
        /// it again.
        /// </summary>
        void Terminate ()
        {
            Destroy(gameObject);
            if (onTerminate != null)
            {
                onTerminate();
                onTerminate = null;
            }
        }

        #endregion
    }
}
