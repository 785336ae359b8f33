/*
 * Shows the puzzle difficulty picker. Awake enables each of the three difficulty buttons only when
 * at least one puzzle level of that difficulty is unlocked in History. It also localizes the
 * labels and turns each button click into its event, each event already playing a click sound.
 * Visibility runs through Fade: Show and Hide drive it with tweens. Fade with a duration runs the
 * Fader coroutine and keeps it in _routines, so a newer fade stops the older one. Expand and
 * Collapse perform the same fade and back button slide with hand-stepped coroutines.
 */
using B2Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Oblarel.Triangle.General.UI
{
    public class PuzzleMania : View
    {
        public event EventHandler OnNormalButtonClicked;
        public event EventHandler OnAdvanceButtonClicked;
        public event EventHandler OnExpertButtonClicked;
        public event EventHandler OnBackButtonClicked;

        /// <summary>
        /// Holds running coroutines by key. Keeping the enumerator lets StopCoroutine stop exactly
        /// the one that was started.
        /// </summary>
        private Dictionary<string, IEnumerator> _routines;
        
        public static PuzzleMania Create()
        {
            UnityEngine.Object origin = Resources.Load("Layouts/General/PuzzleMania");
            GameObject target = Instantiate(origin) as GameObject;
            target.name = "PuzzleMania";

            return target.AddComponent<PuzzleMania>();
        }

        /// <summary>
        /// A difficulty button stays non-interactable if none of its levels is unlocked, or if it
        /// has no levels at all, since Exists on an empty list is false.
        /// </summary>
        private void Awake()
        {
            components = new Dictionary<string, Component>();
            _routines = new Dictionary<string, IEnumerator>();

            components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
            components.Add("Options.Normal@Button", transform.Find("Options/Normal").GetComponent<Button>());
            components.Add("Options.Advance@Button", transform.Find("Options/Advance").GetComponent<Button>());
            components.Add("Options.Expert@Button", transform.Find("Options/Expert").GetComponent<Button>());
            components.Add("Back@Button", transform.Find("Back").GetComponent<Button>());

            // Setup Interactivity
            (components["Options.Normal@Button"] as Button).interactable = LevelDb.FindAll(Gameplay.Mode.Puzzle, Gameplay.Difficulty.Normal).Exists(m => History.Find(m.Code).IsUnlocked);
            (components["Options.Advance@Button"] as Button).interactable = LevelDb.FindAll(Gameplay.Mode.Puzzle, Gameplay.Difficulty.Advance).Exists(m => History.Find(m.Code).IsUnlocked);
            (components["Options.Expert@Button"] as Button).interactable = LevelDb.FindAll(Gameplay.Mode.Puzzle, Gameplay.Difficulty.Expert).Exists(m => History.Find(m.Code).IsUnlocked);

            // Bind Event(s)
            OnNormalButtonClicked += (sender, e) => AudioPlayer.Play("SFX.Click");
            OnAdvanceButtonClicked += (sender, e) => AudioPlayer.Play("SFX.Click");
            OnExpertButtonClicked += (sender, e) => AudioPlayer.Play("SFX.Click");
            OnBackButtonClicked += (sender, e) => AudioPlayer.Play("SFX.Click");

            // Bind Listener(s)
            (components["Options.Normal@Button"] as Button).onClick.AddListener(delegate ()
            {
                // The null check guards against a missing handler, though Awake has already
                // subscribed the click sound to this event.
                if (OnNormalButtonClicked != null)
                {
                    OnNormalButtonClicked(this, EventArgs.Empty);
                }
            });

            (components["Options.Advance@Button"] as Button).onClick.AddListener(delegate ()
            {
                if (OnAdvanceButtonClicked != null)
                {
                    OnAdvanceButtonClicked(this, EventArgs.Empty);
                }
            });

            (components["Options.Expert@Button"] as Button).onClick.AddListener(delegate ()
            {
                if (OnExpertButtonClicked != null)
                {
                    OnExpertButtonClicked(this, EventArgs.Empty);
                }
            });

            (components["Back@Button"] as Button).onClick.AddListener(delegate ()
            {
                if (OnBackButtonClicked != null)
                {
                    OnBackButtonClicked(this, EventArgs.Empty);
                }
            });

            // Setup Localization(s)
            transform.Find("Back/Label").GetComponent<Text>().text = Localization.Get("Common.Back");
            transform.Find("Options/Normal/Label").GetComponent<Text>().text = Localization.Get("Gameplay.Difficulty.Normal");
            transform.Find("Options/Advance/Label").GetComponent<Text>().text = Localization.Get("Gameplay.Difficulty.Advance");
            transform.Find("Options/Expert/Label").GetComponent<Text>().text = Localization.Get("Gameplay.Difficulty.Expert");

        }

        /// <summary>
        /// Sets alpha to 0 so the fade tween in Show starts from invisible.
        /// </summary>
        private void Start()
        {
            Fade(0F);
            Show();
        }

        /// <summary>
        /// Starts two 0.5 second tweens. One moves alpha from 0 to 1 through Fade. The other eases
        /// the back button's x from its current position to 0, keeping y.
        /// </summary>
        public void Show()
        {
            Tween.Create(gameObject, Easing.Linear, 0F, 1F, 0.5F).onValueChanged += delegate (System.ValueType value)
            {
                float alpha = (float)value;
                Fade(alpha);
            };

            Vector2 source = (components["Back@Button"].transform as RectTransform).anchoredPosition;
            Vector2 target = new Vector2(0F, source.y);
            Tween.Create(gameObject, Easing.EaseOutQuad, source, target, 0.5F).onValueChanged += delegate (System.ValueType value)
            {
                RectTransform rect = (components["Back@Button"].transform) as RectTransform;
                rect.anchoredPosition = (Vector2) value;
            };
        }

        /// <summary>
        /// Coroutine form of Show. It waits one frame, starts a 0.5 second Fader toward alpha 1,
        /// then moves the back button to x = 0 itself by adding Time.deltaTime each frame. At 60
        /// frames per second that is about 30 steps, and the last step is taken at a time just past
        /// 0.5.
        /// </summary>
        private IEnumerator Expand()
        {
            yield return null;
            Fade(1.0F, 0.5F);

            RectTransform rect = (components["Back@Button"] as Button).transform as RectTransform;
            Vector2 source = rect.anchoredPosition;
            Vector2 target = new Vector2(0F, source.y);

            float time = 0F;
            float duration = 0.5F;
            while (time <= duration)
            {
                time = time + Time.deltaTime;
                rect.anchoredPosition = B2Engine.Math.EaseOutQuad(time, source, target, duration);

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Reverse of Show: alpha goes from 1 to 0 and the back button moves to x = -480.
        /// </summary>
        public void Hide()
        {
            Tween.Create(gameObject, Easing.Linear, 1F, 0F, 0.5F).onValueChanged += delegate (System.ValueType value)
            {
                float alpha = (float)value;
                Fade(alpha);
            };

            Vector2 source = (components["Back@Button"].transform as RectTransform).anchoredPosition;
            Vector2 target = new Vector2(-480F, source.y);
            Tween.Create(gameObject, Easing.EaseOutQuad, source, target, 0.5F).onValueChanged += delegate (System.ValueType value)
            {
                RectTransform rect = (components["Back@Button"].transform) as RectTransform;
                rect.anchoredPosition = (Vector2)value;
            };
        }

        /// <summary>
        /// Coroutine form of Hide. After one frame it fades to 0 over 0.5 seconds and steps the
        /// back button to x = -480 frame by frame.
        /// </summary>
        private IEnumerator Collapse()
        {
            yield return null;
            Fade(0F, 0.5F);

            RectTransform rect = (components["Back@Button"] as Button).transform as RectTransform;
            Vector2 source = rect.anchoredPosition;
            Vector2 target = new Vector2(-480F, source.y);

            float time = 0F;
            float duration = 0.5F;
            while (time <= duration)
            {
                time = time + Time.deltaTime;
                rect.anchoredPosition = B2Engine.Math.EaseOutQuad(time, source, target, duration);

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Sets root alpha at once; the tweens and Fader call this on every step.
        /// </summary>
        public void Fade(float value)
        {
            CanvasGroup canvasGroup = components["Root@CanvasGroup"] as CanvasGroup;
            canvasGroup.alpha = value;
        }

        /// <summary>
        /// Restarts the named fade. Any old "Fade" entry is stopped and removed first, because
        /// Dictionary.Add would throw on the duplicate key. A finished fade leaves its entry
        /// behind, and the next call clears it the same way.
        /// </summary>
        public void Fade(float value, float duration)
        {
            // Clean Coroutine(s)
            string[] keys = new string[] { "Fade" };
            foreach (string key in keys)
            {
                if (_routines.ContainsKey(key))
                {
                    StopCoroutine(_routines[key]);
                    _routines.Remove(key);
                }
            }

            // Run Coroutine(s)
            _routines.Add("Fade", Fader(value, duration));
            StartCoroutine(_routines["Fade"]);
        }

        /// <summary>
        /// Starts from the alpha at the moment the fade begins, not from 0 or 1. A fade stopped
        /// halfway, say at 0.4, therefore continues from 0.4 toward the new target. Each frame,
        /// Math.Linear maps the elapsed time between from and to.
        /// </summary>
        private IEnumerator Fader(float value, float duration)
        {
            CanvasGroup canvasGroup = components["Root@CanvasGroup"] as CanvasGroup;
            float from = canvasGroup.alpha;
            float to = value;

            float time = 0F;
            while (time <= duration)
            {
                time = time + Time.deltaTime;
                Fade(B2Engine.Math.Linear(time, from, to, duration));

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Clicks are blocked on the root first, Hide starts its 0.5 second tweens, and Dispose is
        /// invoked by name 1 second later.
        /// </summary>
        public override void Close()
        {
            (components["Root@CanvasGroup"] as CanvasGroup).interactable = false;

            // Hide dialog
            Hide();

            // Terminate dialog
            Invoke("Dispose", 1.0F);
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
