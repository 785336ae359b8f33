/*
 * Runs a popup picture viewer that grows out of a 64 by 64 box. Initialize shrinks the Primary
 * rect and hides its content. Expander then widens the rect to 900, heightens it to 1440 and fades
 * the content in. Closing runs the reverse in Collapser and finally scales the rect to zero, while
 * Eliminate schedules Terminate one second later. Each timed animation runs as a coroutine stored
 * in _routines under its own key, so starting one stops whatever runs under that key. Left and
 * Right step the snapping scroll view and are enabled from its horizontal position.
 */
namespace Oblarel.Triangle.General.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;
    using common = Oblarel.Triangle.Common.UI;
    using B2Engine;

    public class Album : ViewBackup
    {
        /// <summary>
        /// Child components cached by Awake under "Name@Type" keys. The property getters and the
        /// animations read them, so none of these work before Awake.
        /// </summary>
        Dictionary<string, Component> _components;
        /// <summary>
        /// Running coroutines keyed "Expand", "Collapse", "Resize" and "Rescale". A key is removed
        /// before it is added again, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        Dictionary<string, IEnumerator> _routines;
        public List<string> descriptions;
        public Dictionary<string, UnityEngine.UI.Button> buttons;
        public UnityEngine.UI.ScrollRect scrollRect { get { return _components["Pictures@ScrollRect"] as UnityEngine.UI.ScrollRect; } }
        public B2Engine.UI.SnapToElement snapToElement { get { return _components["Pictures@SnapToElement"] as B2Engine.UI.SnapToElement; } }
        public UnityEngine.UI.Text subject { get { return _components["Subject@Text"] as UnityEngine.UI.Text; } }
        public UnityEngine.UI.Text details { get { return _components["Details@Text"] as UnityEngine.UI.Text; } }
        public Home home { get { return parent as Home; } }

        protected override void Awake()
        {
            base.Awake();
            _components = new Dictionary<string, Component>();
            _routines = new Dictionary<string, IEnumerator>();
            _components.Add("Primary@RectTransform", transform.Find<RectTransform>("Primary"));
            _components.Add("Background@Image", transform.Find<UnityEngine.UI.Image>("Primary/Background"));
            _components.Add("Primary.Content@CanvasGroup", transform.Find<UnityEngine.CanvasGroup>("Primary/Content"));
            _components.Add("Pictures@ScrollRect", transform.Find<UnityEngine.UI.ScrollRect>("Primary/Content/Pictures"));
            _components.Add("Pictures@SnapToElement", transform.Find<B2Engine.UI.SnapToElement>("Primary/Content/Pictures"));
            _components.Add("Pictures.Content@RectTransform", transform.Find<RectTransform>("Primary/Content/Pictures/Viewport/Content"));
            _components.Add("Subject@Text", transform.Find<UnityEngine.UI.Text>("Primary/Content/Subject/Label"));
            _components.Add("Details@Text", transform.Find<UnityEngine.UI.Text>("Primary/Content/Details/Label"));
            FindButtons();
            scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        }

        void OnScrollValueChanged(Vector2 _value)
        {
            // x is the horizontal normalized position, from 0 at the left end to 1 at the right.
            // The 0.01 and 0.99 margins disable a button at its end: at x = 0 only Right is
            // enabled, and at 0.5 both are.
            buttons["Left"].interactable = _value.x > 0.01f; 
            buttons["Right"].interactable = _value.x < 0.99f;
        }

        private void FindButtons()
        {
            buttons = new Dictionary<string, UnityEngine.UI.Button>();
            UnityEngine.UI.Button button = transform.Find<UnityEngine.UI.Button>("Solid");
            button.onClick.AddListener(() =>
            {
                OnSolidClicked();
            });
            buttons.Add("Solid", button);
            button = transform.Find<UnityEngine.UI.Button>("Left");
            button.onClick.AddListener(() =>
            {
                OnLeftClicked();
            });
            buttons.Add("Left", button);
            button = transform.Find<UnityEngine.UI.Button>("Right");
            button.onClick.AddListener(() =>
            {
                OnRightClicked();
            });
            buttons.Add("Right", button);
        }

        private void OnSolidClicked()
        {
            Debug.Log("[Album] Close");
            Eliminate();
            AudioPlayer.Play("SFX.Click");
        }

        private void OnLeftClicked()
        {
            Debug.Log("[Album] Left");
            snapToElement.Prev();
            AudioPlayer.Play("SFX.Click");
        }

        private void OnRightClicked()
        {
            Debug.Log("[Album] Right");
            snapToElement.Next();
            AudioPlayer.Play("SFX.Click");
        }

        public override void Initialize()
        {
            base.Initialize();
            // Applies the start-of-list state: Left disabled, Right enabled.
            OnScrollValueChanged(Vector2.zero);
            Resize(new Vector2(64f,64f));
            (_components["Primary.Content@CanvasGroup"] as CanvasGroup).alpha = 0f;
            Expand();
        }

        public void Insert(Sprite sprite, string description)
        {
            // Each picture is a clone of the child "Picture (Template)". It is added under the
            // scroll content with worldPositionStays false, so it takes local layout values.
            var content = _components["Pictures.Content@RectTransform"] as Transform;
            var forCloning = content.Find("Picture (Template)");
            var obj = GameObject.Instantiate(forCloning.gameObject);
            obj.transform.SetParent(content, false);
            // The clone copies the template's active state, so it is activated explicitly.
            obj.gameObject.SetActive(true);
            // GetComponentInChildren also searches the clone itself and returns the first Image
            // and the first Text found. The template's layout decides which ones receive the
            // sprite and the description.
            var image = obj.GetComponentInChildren<UnityEngine.UI.Image>();
            image.sprite = sprite;
            var text = obj.GetComponentInChildren<UnityEngine.UI.Text>();
            text.text = description;
        }

        public void Expand()
        {
            string[] keys = { "Expand" };
            foreach (var key in keys)
            {
                // A missing key is skipped, so the first Expand has nothing to stop.
                if (!_routines.ContainsKey(key))
                {
                    continue;
                }
                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }
            _routines.Add("Expand", Expander());
            StartCoroutine(_routines["Expand"]);
        }

        IEnumerator Expander()
        {
            // One frame passes before the sound and the 0.25 second width step to 900.
            yield return null;
            AudioPlayer.Play("SFX.PopupExpand");
            Resize(new Vector2(900f, 64f), 0.25f);
            yield return new WaitForSeconds(0.25f);
            // This step starts only after the width step's wait, so the popup opens in two stages,
            // width first and then height.
            Resize(new Vector2(900f, 1440f), 0.25f);
            yield return new WaitForSeconds(0.25f);
            var canvasGroup = _components["Primary.Content@CanvasGroup"] as CanvasGroup;
            var from = canvasGroup.alpha;
            var to = 1f;
            var duration = 0.25f;
            var time = 0f;
            // time grows by the frame delta before each sample, and the loop stops once time
            // passes duration. The fade therefore covers about 0.25 seconds of frames.
            while (time <= duration)
            {
                time += Time.deltaTime;
                canvasGroup.alpha = Math.Linear(time, from, to, duration);
                yield return new WaitForEndOfFrame();
            }
        }

        public void Collapse()
        {
            // Both keys are stopped, so a collapse interrupts an opening in progress as well as an
            // earlier collapse.
            string[] keys = { "Expand", "Collapse" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key))
                {
                    continue;
                }
                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }
            _routines.Add("Collapse", Collapser());
            StartCoroutine(_routines["Collapse"]);
        }

        IEnumerator Collapser()
        {
            iTween.StopByName(gameObject, "Alpha");
            yield return null;
            var canvasGroup = _components["Primary.Content@CanvasGroup"] as CanvasGroup;
            var from = canvasGroup.alpha;
            var to = 0f;
            var duration = 0.25f;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                canvasGroup.alpha = Math.Linear(time, from, to, duration);
                yield return new WaitForEndOfFrame();
            }
            // The box shrinks in the reverse order of Expander: height first back to 64, then
            // width to 64.
            AudioPlayer.Play("SFX.PopupCollapse");
            Resize(new Vector2(900f, 64f), 0.25f);
            yield return new WaitForSeconds(0.25f);
            Resize(new Vector2(64f, 64f), 0.25f);
            yield return new WaitForSeconds(0.25f);
            // As the last step, after about one second of collapsing, the Primary rect scales down
            // to zero.
            Rescale(Vector2.zero, 0.25f);
        }

        void Rescale(Vector2 value)
        {
            var rect = _components["Primary@RectTransform"] as RectTransform;
            // Assigning a Vector2 to localScale sets z to 0.
            rect.localScale = value;
        }

        void Rescale(Vector2 value, float duration)
        {
            string[] keys = { "Rescale" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key))
                {
                    continue;
                }
                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }
            _routines.Add("Rescale", Rescaler(value, duration));
            StartCoroutine(_routines["Rescale"]);
        }

        IEnumerator Rescaler(Vector2 value, float duration)
        {
            var rect = _components["Primary@RectTransform"] as RectTransform;
            var from = (Vector2)rect.localScale;
            var to = value;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                // Math.EaseOutQuad takes elapsed time, start, end and duration, the same argument
                // order as Math.Linear.
                Rescale(Math.EaseOutQuad(time, from, to, duration));
                yield return new WaitForEndOfFrame();
            }
        }

        void Resize(Vector2 value)
        {
            var rect = _components["Primary@RectTransform"] as RectTransform;
            rect.SetWidth(value.x);
            rect.SetHeight(value.y);
        }

        /// <summary>
        /// A new call stops the running Resizer, which would otherwise keep writing its old target.
        /// The new Resizer starts from the current size.
        /// </summary>
        void Resize(Vector2 value, float duration)
        {
            string[] keys = { "Resize" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key))
                {
                    continue;
                }
                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }
            _routines.Add("Resize", Resizer(value, duration));
            StartCoroutine(_routines["Resize"]);
        }

        IEnumerator Resizer(Vector2 value, float duration)
        {
            var rect = _components["Primary@RectTransform"] as RectTransform;
            var from = rect.sizeDelta;
            var to = value;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                Resize(Math.EaseOutQuad(time, from, to, duration));
                yield return new WaitForEndOfFrame();
            }
        }

        void Fade(float _alpha)
        {
            var group = _components["Primary.Content@CanvasGroup"] as CanvasGroup;
            group.alpha = _alpha;
        }

        public override void Eliminate()
        {
            // Buttons are disabled first so clicks during the closing animation are ignored.
            foreach (var button in buttons.Values)
            {
                button.interactable = false;
            }
            Collapse();
            // One second roughly matches Collapser: one frame, a 0.25 second fade, two 0.25 second
            // resize steps and the start of the 0.25 second rescale.
            Invoke("Terminate", 1f);
        }
    } 
}
