/*
 * Shows a rotating image banner read from a web feed. Start downloads the feed for the current
 * language once, then repeatedly walks its items, handing each item's encoded HTML to Decode and
 * pausing three seconds. Decode finds the image elements, loads each picture with LoadImageAsync,
 * swaps it into the Content image and points the Content button at the image's enclosing link.
 * Show and Hide slide the root in from 200 units below and fade it. They use per-key coroutines in
 * _routines, so a new call cancels the previous one on the same property.
 */
namespace Oblarel.Triangle.General.UI
{
    using UnityEngine;
    using B2Engine;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    using System.IO;
    using HtmlAgilityPack;
    using System.Linq;
    using System;
    
    public class BannerAds : MonoBehaviour
    {
        #region Field
        /// <summary>
        /// Child components cached by Awake under "Name@Type" keys.
        /// </summary>
        Dictionary<string, Component> _components;
        Dictionary<string, IEnumerator> _routines;
        #endregion

        #region Variable
        /// <summary>
        /// Sprites this component created. The one on display is kept here so it can be destroyed
        /// when the next banner arrives.
        /// </summary>
        List<Sprite> _sprites;
        public MonoBehaviour parent;
        #endregion

        #region Method
        void Awake()
        {
            _components = new Dictionary<string, Component>();
            _routines = new Dictionary<string, IEnumerator>();
            _sprites = new List<Sprite>();
            _components.Add("Root@RectTransform", gameObject.GetComponent<RectTransform>());
            _components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
            _components.Add("Background@Image", transform.Find<UnityEngine.UI.Image>("Background"));
            _components.Add("Content@RectTransform", transform.Find<RectTransform>("Content"));
            _components.Add("Content@Button", transform.Find<UnityEngine.UI.Button>("Content"));
            _components.Add("Content@Image", transform.Find<UnityEngine.UI.Image>("Content"));
        }
        
        public void Initialize()
        {
            // Starts hidden: transparent and 200 units below the anchored position 0 that Show
            // moves back to.
            Fade(0f);
            Translate(new Vector3(0, -200, 0f));
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so this loop lasts as long as the
        /// component.
        /// </summary>
        IEnumerator Start()
        {
            Language _language = (Language)Preferences.Instance.language;
            string _code;
            // Chinese maps to the tag "zh"; every other language falls back to "en".
            switch (_language)
            {
                case Language.Chinese:
                    _code = "zh";
                    break;
                default:
                    _code = "en";
                    break;
            }
            var _url = string.Format("https://banners.example/category/bannerads/feed/?tag={0}", _code);
            WWW _www = new WWW(_url);
            yield return _www;
            // On a download error the coroutine ends without a retry, and no banner is loaded.
            if (!string.IsNullOrEmpty(_www.error))
            {
                yield break;
            }
            Debug.LogFormat("[BannerAds] XmlReader.Create({0})", _url);
            // The feed text is downloaded once and re-parsed on each pass, so the banners cycle
            // through the same items.
            while (true)
            {
                var _found = false;
                using (var _reader = XmlReader.Create(new StringReader(_www.text)))
                {
                    while (_reader.ReadToFollowing("item"))
                    {
                        _found = true;
                        // Reads forward to the item's content:encoded element, matched by its
                        // prefixed name, and passes that element's text, the item's HTML, to
                        // Decode.
                        _reader.ReadToFollowing("content:encoded");
                        Decode(_reader.ReadElementContentAsString());
                        yield return new WaitForSeconds(3f);
                    }
                }
                // Without this exit, a feed with no items would loop forever without yielding and
                // freeze the frame.
                if (!_found)
                {
                    yield break;
                }
            }
        }

        void Decode(string html)
        {
            var _doc = new HtmlDocument();
            _doc.LoadHtml(html);
            // Only img elements that carry a class attribute are used. SelectNodes returns null,
            // not an empty list, when none match.
            var _images = _doc.DocumentNode.SelectNodes("//img[@class]");
            if (_images != null)
            {
                foreach (var _img in _images)
                {
                    var _src = _img.GetAttributeValue("src", string.Empty);
                    var rect = _components["Content@RectTransform"] as RectTransform;
                    var button = _components["Content@Button"] as UnityEngine.UI.Button;
                    var image = _components["Content@Image"] as UnityEngine.UI.Image;
                    // Downloads run concurrently, so with several images the one whose download
                    // finishes last ends up on screen.
                    StartCoroutine(LoadImageAsync(_src, (sprite) => {
                        // The content rect takes the texture's pixel size: a 728 by 90 image makes
                        // it 728 by 90 units.
                        rect.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
                        // The banners shown before are let go
                        _sprites.ForEach(_old => { Destroy(_old.texture); Destroy(_old); });
                        _sprites.Clear();
                        _sprites.Add(sprite);
                        image.sprite = sprite;
                        image.gameObject.SetActive(true);
                    }, (_error) => {
                        Debug.LogError("[BannerAds]" + _error);
                    }));
                    // Listeners are cleared for each image, so the button opens at most one link.
                    // With several images, the last image's link wins.
                    button.onClick.RemoveAllListeners();
                    var node = _img.SelectSingleNode("parent::a[@href]");
                    if (node == null)
                    {
                        // An image not wrapped in a link disables the button, so the banner is not
                        // clickable.
                        button.enabled = false;
                    }
                    else
                    {
                        var _href = node.GetAttributeValue("href", string.Empty);
                        button.onClick.AddListener(() => {
                            Application.OpenURL(_href);
                        });
                        button.enabled = true;
                    }
                }
            }
        }

        IEnumerator LoadImageAsync(string url, Action<Sprite> onSuccess, Action<string> onError)
        {
            WWW _www = new WWW(url);
            yield return _www;
            // Exactly one callback runs per call: onError with the message, or onSuccess with the
            // new sprite.
            if (!string.IsNullOrEmpty(_www.error))
            {
                if (onError != null)
                {
                    onError(_www.error);
                    onError = null;
                }
            }
            else
            {
                var _texture = _www.texture;
                // The sprite covers the whole texture, and its pivot is at the center.
                var _sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));
                if (onSuccess != null)
                {
                    onSuccess(_sprite);
                    onSuccess = null;
                }
            }
        }

        [ContextMenu("Show")]
        public void Show()
        {
            // Both animations take one second. Hide reverses them to alpha 0 and y = -200.
            Fade(1f, 1f);
            Translate(new Vector3(0, 0, 0), 1f);
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            Fade(0f, 1f);
            Translate(new Vector3(0, -200, 0), 1f);
        }

        public void Translate(Vector3 value)
        {
            var rect = _components["Root@RectTransform"] as RectTransform;
            rect.anchoredPosition3D = value;
        }

        public void Translate(Vector3 value, float duration)
        {
            // Stopping the stored coroutine first lets Show cancel a Hide in progress. The new
            // Translater starts from the current position.
            string[] keys = { "Translate" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key))
                {
                    continue;
                }
                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }
            _routines.Add("Translate", Translater(value, duration));
            StartCoroutine(_routines["Translate"]);
        }

        IEnumerator Translater(Vector3 value, float duration)
        {
            var rect = _components["Root@RectTransform"] as RectTransform;
            var from = rect.anchoredPosition3D;
            var to = value;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                // Eases out quadratically from the position captured at the start toward value.
                Translate(B2Engine.Math.EaseOutQuad(time, from, to, duration));
                yield return new WaitForEndOfFrame();
            }
        }

        public void Fade(float value)
        {
            var group = _components["Root@CanvasGroup"] as CanvasGroup;
            group.alpha = value;
        }

        public void Fade(float value, float duration)
        {
            string[] keys = { "Fade" };
            foreach (var key in keys)
            {
                if (!_routines.ContainsKey(key))
                {
                    continue;
                }
                StopCoroutine(_routines[key]);
                _routines.Remove(key);
            }
            _routines.Add("Fade", Fader(value, duration));
            StartCoroutine(_routines["Fade"]);
        }

        IEnumerator Fader(float value, float duration)
        {
            var group = _components["Root@CanvasGroup"] as CanvasGroup;
            var from = group.alpha;
            var to = value;
            var time = 0f;
            while (time <= duration)
            {
                time += Time.deltaTime;
                // Interpolates linearly, unlike the eased movement in Translater.
                Fade(B2Engine.Math.Linear(time, from, to, duration));
                yield return new WaitForEndOfFrame();
            }
        }
        #endregion
    }
}
