/*
 * One entry in the bulletin list. Once `uri` is set, Start downloads that post's feed, puts the
 * item's title and publish date into the brief row and passes the item's HTML body to Decode.
 * Decode clones the "Image (Template)" and "Paragraph (Template)" children of Details, loading
 * each picture through LoadImageAsync and turning linked images and paragraphs into buttons that
 * open the link. The Brief toggle shows or hides Details.
 */
namespace Oblarel.Triangle.General.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using HtmlAgilityPack;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class Bulletin : MonoBehaviour
    {
        /// <summary>
        /// Keyed as "Name@ComponentType". Awake fills it, and the toggle handler and Decode read
        /// it.
        /// </summary>
        public Dictionary<string, Component>  components;
        public string uri;

        public Text subject;
        public Text date;

        //--------------------------------------------------------------------------------------------------------------
        // Methods
        //--------------------------------------------------------------------------------------------------------------

        private void Awake()
        {
            this.components = new Dictionary<string, Component>();

            this.components.Add("Brief@RectTransform", this.transform.Find<RectTransform>("Brief"));
            this.components.Add("Brief@Toggle", this.transform.Find<Toggle>("Brief"));
            this.components.Add("Details@RectTransform", this.transform.Find<RectTransform>("Details"));

            this.subject = this.transform.Find<Text>("Brief/Subject");
            this.date = this.transform.Find<Text>("Brief/Date");

            Toggle  _toggle = this.components["Brief@Toggle"] as Toggle;

            // The toggle state maps directly to whether Details is active.
            _toggle.onValueChanged.AddListener(delegate(bool _value)
            {
                RectTransform   _rect = this.components["Details@RectTransform"] as RectTransform;

                _rect.gameObject.SetActive(_value);
            });
        }

        /// <summary>
        /// Runs as a coroutine when the object is first enabled, so `uri` must be set before that.
        /// </summary>
        private IEnumerator Start()
        {
            // The suffix is appended with no separator, so `uri` must already end where "feed/"
            // can follow.
            string  _url = this.uri + "feed/?withoutcomments=1";
            WWW     _www = new WWW(_url);

            yield return _www;

            // On a download error it stops silently, leaving the template's subject and date text.
            if (!string.IsNullOrEmpty(_www.error))
            {
                yield break;
            }

            Debug.LogFormat("XmlReader.Create({0})", _url);

            using (XmlReader reader = XmlReader.Create(new StringReader(_www.text)))
            {
                // Each item overwrites subject and date and appends its content to Details, so
                // with several items the last one's title and date are shown.
                while (reader.ReadToFollowing("item"))
                {
                    reader.ReadToFollowing("title");

                    subject.text = reader.ReadElementContentAsString();

                    reader.ReadToFollowing("pubDate");

                    // DateTime.Parse and the "d" short-date format both follow the current
                    // culture.
                    DateTime    _publishDate = DateTime.Parse(reader.ReadElementContentAsString());

                    date.text = _publishDate.Date.ToString("d");

                    reader.ReadToFollowing("content:encoded");

                    this.Decode(reader.ReadElementContentAsString());
                }
            }
        }

        private void Decode(string _html)
        {
            HtmlDocument    doc = new HtmlDocument();

            doc.LoadHtml(_html);

            Transform   parent = this.components["Details@RectTransform"] as Transform;

            Transform   _template;
            GameObject  _instance;

            // Only img elements with a class attribute are used. All images are added before any
            // paragraph, so Details lists every image first rather than following document order.
            HtmlNodeCollection  _images = doc.DocumentNode.SelectNodes("//img[@class]");

            if (_images != null)
            {
                foreach (HtmlNode _node in _images)
                {
                    // Prepare underlying object.
                    _template = parent.Find("Image (Template)");
                    // Cloned and parented with worldPositionStays false so it takes the layout's
                    // local values.
                    _instance = Instantiate(_template.gameObject);
                    _instance.transform.SetParent(parent, false);

                    // Get URL.
                    string  _src = _node.GetAttributeValue("src", string.Empty);

                    // Get client-sided object.
                    LayoutElement   _layoutElement = _instance.GetComponent<LayoutElement>();
                    Button          _button = _instance.GetComponent<Button>();
                    // The image object is activated only in the success callback, at the
                    // downloaded texture's pixel size.
                    Image           _image = _instance.GetComponent<Image>();

                    // Load remote image.
                    this.StartCoroutine
                    (
                        LoadImageAsync
                        (
                            _src,

                            // Go...
                            delegate(Sprite _sprite)
                            {
                                _layoutElement.preferredWidth = _sprite.texture.width;
                                _layoutElement.preferredHeight = _sprite.texture.height;

                                _image.sprite = _sprite;
                                _image.gameObject.SetActive(true);
                            },

                            // Oops...
                            delegate(string _error)
                            {
                                Debug.LogError("[Bulletin] " + _error);
                            }
                        ) // End of LoadImageAsync(...)
                    ); // End of StartCoroutine(...)

                    // Only when the image sits directly inside a link with an href does its button
                    // open that link, and only then is the button enabled.
                    HtmlNode    _anchor = _node.SelectSingleNode("parent::a[@href]");

                    if (_anchor != null)
                    {
                        UnityEvent  _onClick = _button.onClick;

                        string  _href = _anchor.GetAttributeValue("href", string.Empty);

                        // Each lambda captures its own _href because the variable is declared
                        // inside the loop.
                        _onClick.AddListener(() => Application.OpenURL(_href));

                        _button.enabled = true;
                    }
                }
            }

            // Paragraphs with no text are skipped. Whitespace-only text is not empty and still
            // produces an entry.
            HtmlNodeCollection  _paragraphs = doc.DocumentNode.SelectNodes("//p");

            if (_paragraphs != null)
            {
                foreach (HtmlNode _node in _paragraphs)
                {
                    if (string.IsNullOrEmpty(_node.InnerText))
                    {
                        // Ignore an empty paragraph.
                        continue;
                    }

                    // Prepare underlying object.
                    _template = parent.Find("Paragraph (Template)");
                    _instance = Instantiate(_template.gameObject);
                    _instance.transform.SetParent(parent, false);

                    // Get client-sided object.
                    Button  _button = _instance.GetComponent<Button>();
                    Text    _text = _instance.GetComponent<Text>();

                    _text.text = _node.InnerText;
                    _text.gameObject.SetActive(true);

                    // Only a direct child link counts, and the first one found makes the whole
                    // paragraph a blue button to that address.
                    HtmlNode    _anchor = _node.SelectSingleNode("a[@href]");

                    if (_anchor != null)
                    {
                        UnityEvent  _onClick = _button.onClick;

                        string  _href = _anchor.GetAttributeValue("href", string.Empty);

                        _onClick.AddListener(() => Application.OpenURL(_href));

                        _button.enabled = true;

                        _text.color = Color.blue;
                    }
                }
            }
        }

        /// <summary>
        /// Downloads an image and calls the error callback with the message, or the success
        /// callback with a sprite covering the whole texture and pivoted at its centre. A null
        /// callback is skipped.
        /// </summary>
        private IEnumerator LoadImageAsync(string _url, Action<Sprite> _onSuccess, Action<string> _onError)
        {
            WWW _www = new WWW(_url);

            yield return _www;

            if (!string.IsNullOrEmpty(_www.error))
            {
                if (_onError != null)
                {
                    _onError(_www.error);
                    // Nulling only clears the local parameter, so the callback runs at most once
                    // here.
                    _onError = null;
                }
            }
            else
            {
                // Note: WWW.texture contains non-null data when error is empty.

                Texture2D   _texture = _www.texture;
                Sprite      _sprite = Sprite.Create(_texture, new Rect(0f, 0f, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));

                if (_onSuccess != null)
                {
                    _onSuccess(_sprite);
                    _onSuccess = null;
                }
            }
        }
    }
}
