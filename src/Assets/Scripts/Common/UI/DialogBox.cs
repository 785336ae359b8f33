/*
 * Shows a queue of dialogue lines in a panel that slides in from the left, pairing a tutor with a
 * speech bubble. Create instantiates the prefab and attaches the component, whose Awake wires the
 * Hitbox button to Next. Start then builds the bubble and tutor and parks the panel at x -480.
 * ApplyDialogues loads the queue and shows the first line, each click advances it, and after the
 * last line the panel hides and onEnded fires. Close hides the panel and destroys it a second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;

namespace Oblarel.Triangle.Common.UI
{
    public class DialogBox : MonoBehaviour
    {
        /// <summary>
        /// Queue of pending lines; the head at index 0 is the one on screen.
        /// </summary>
        List<Models.Dialogue> _dialogues;
        Dictionary<string, Component> _components;
        Dictionary<string, IEnumerator> _routines;

        public Tutor tutor;
        public BubbleBox bubbleBox;

        /// <summary>
        /// AddComponent runs Awake immediately, so the returned box already has its hitbox wired.
        /// </summary>
        public static DialogBox Create()
        {
            var instance = (GameObject)Instantiate(Resources.Load("Layouts/Common/DialogBox"));
            instance.name = "DialogBox";
            return instance.AddComponent<DialogBox>();
        }

        public Button hitbox { get { return _components["Hitbox@Button"] as Button; } }

        public void Overwrite(Models.Dialogue dialogue)
        {
            bubbleBox.SetMessage(dialogue.Message);
        }

        #region Native Handler
        void Awake()
        {
            _dialogues = new List<Models.Dialogue>();
            _components = new Dictionary<string, Component>();
            _routines = new Dictionary<string, IEnumerator>();

            _components.Add("Root@RectTransform", gameObject.GetComponent<RectTransform>());
            _components.Add("Hitbox@Button", transform.Find<Button>("Hitbox"));
            hitbox.onClick.AddListener(Next);
        }
        #endregion

        /// <summary>
        /// Copies the array into a new list, so replacing entries in the caller's array later does
        /// not change the queue. An empty array throws when index 0 is read. Show and Overwrite use
        /// tutor and bubbleBox, which Start creates, so this must run after Start.
        /// </summary>
        public void ApplyDialogues(Models.Dialogue[] dialogues)
        {
            _dialogues.Clear();
            _dialogues = dialogues.ToList();

            Show();

            Overwrite(_dialogues[0]);
        }

        private void OnButtonClicked()
        {
            Debug.Log("OnButtonClicked");

            Close();
        }

        // Use this for initialization
        private void Start()
        {
            // Both children are inserted at sibling index 0, the bubble first and the tutor
            // second. The tutor therefore ends up behind the bubble, and both render behind the
            // prefab's own children, such as Hitbox.
            CreateBubbleBox();

            CreateTutor();

            // Starts off-screen to the left, without animation.
            Translate(new Vector3(-480f, 0f));
        }

        void CreateTutor()
        {
            var instance = (GameObject)Instantiate(Resources.Load("Layouts/Common/tutor"));
            instance.name = string.Format("Tutor ({0})", instance.GetHashCode());
            instance.transform.SetParent(transform, false);
            instance.transform.SetSiblingIndex(0);

            var component = instance.AddComponent<Tutor>();
            component.Initialize();

            tutor = component;
        }

        void CreateBubbleBox()
        {
            var instance = (GameObject)Instantiate(Resources.Load("Layouts/Common/bubbleBox"));
            instance.name = string.Format("BubbleBox ({0})", instance.GetHashCode());
            instance.transform.SetParent(transform, false);
            instance.transform.SetSiblingIndex(0);

            var component = instance.AddComponent<BubbleBox>();
            component.Initialize();

            bubbleBox = component;
        }

        [ContextMenu("Show")]
        public void Show()
        {
            Translate(new Vector3(0f, 0f), 0.5f);
            tutor.Show();
            bubbleBox.Show();
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            Translate(new Vector3(-480f, 0f), 0.5f);
            tutor.Hide();
            bubbleBox.Hide();
        }

        public void Translate(Vector3 value)
        {
            var rect = _components["Root@RectTransform"] as RectTransform;
            rect.anchoredPosition3D = value;
        }

        public void Translate(Vector3 value, float duration)
        {
            string[] keys = new[] { "Translate" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key)) continue;

                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }

            _routines.Add("Translate", Translater(value, duration));
            StartCoroutine(_routines["Translate"]);
        }

        private IEnumerator Translater(Vector3 value, float duration)
        {
            var rect = _components["Root@RectTransform"] as RectTransform;
            Vector3 from = rect.anchoredPosition3D, to = value;

            float time = 0f;
            // Same per-frame easing as the bubble: time grows before each sample, and the loop
            // ends once it passes duration.
            while (time <= duration)
            {
                time += Time.deltaTime;
                Translate(Math.EaseOutQuad(time, from, to, duration));

                yield return new WaitForEndOfFrame();
            }
        }

        public void Next()
        {
            if (_dialogues.Count == 0) return;

            _dialogues.RemoveAt(0);

            if (_dialogues.Count > 0)
            {
                Show();

                Overwrite(_dialogues[0]);
            } else
            {
                Hide();

                if (onEnded != null)
                {
                    onEnded();
                    // Cleared after the call, so it fires once per queue.
                    onEnded = null;
                }
            }
        }

        public void Close()
        {
            Hide();

            // Dispose runs one second later, after the 0.5 s slide-out has finished.
            Invoke("Dispose", 1f);
        }

        /// <summary>
        /// Fires onDisposed once, then deactivates and destroys both the component and its
        /// GameObject.
        /// </summary>
        public void Dispose()
        {
            if (onDisposed != null)
            {
                onDisposed();
                onDisposed = null;
            }

            gameObject.SetActive(false);

            Destroy(this);
            Destroy(gameObject);
        }
        public System.Action onEnded;
        public System.Action onDisposed;
    }
}
