/*
 * Builds a notice banner from HTML. Embed parses it and, for every img element with a class
 * attribute, clones the "Image (Template)" child, downloads the image into a sprite and shows it
 * at native size. When the image's direct parent is an a element with an href, the clone's Button
 * is enabled to open that link. Terminate fires onTerminated once and destroys the banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B2Engine.UI;
using HtmlAgilityPack;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// 系統公告。
	/// </summary>
	public class Notice : MonoBehaviour
	{
		/// <summary>
		/// 元件群。
		/// </summary>
		private Dictionary<string, Component> _components;

		/// <summary>
		/// 協程群。
		/// </summary>
		private Dictionary<string, IEnumerator> _routines;

		/// <summary>
		/// 當程序被終止時觸發的事件處理常式。
		/// </summary>
		public Action onTerminated;

		/// <summary>
		/// 父層。
		/// </summary>
		public MonoBehaviour parent;

		/// <summary>
		/// 父層。
		/// </summary>
		/// <value>
		/// The board.
		/// </value>
		public NoticeBoard board
		{
			// Null unless parent holds a NoticeBoard.
			get { return this.parent as NoticeBoard; }
		}

		#region UnityEngine
		/// <summary>
		/// 在腳本實例（instance）被載入時由Unity呼叫。
		/// </summary>
		private void Awake()
		{
			this._components = new Dictionary<string, Component>();
			this._components.Add("Root@RectTransform", this.gameObject.GetComponent<RectTransform>());
			this._routines = new Dictionary<string, IEnumerator>();
		}
		#endregion

		/// <summary>
		/// 嵌入公告。
		/// </summary>
		/// <param name='_html'>
		/// _html.
		/// </param>
		public void Embed(string _html)
		{
			this.Decode(_html);
		}

		/// <summary>
		/// 解析出公告文字內容並顯示。
		/// </summary>
		/// <param name='_html'>
		/// _html.
		/// </param>
		private void Decode(string _html)
		{
			HtmlDocument _document = new HtmlDocument();
			_document.LoadHtml(_html);
			// 首先找出引用的圖片；然後提取圖像和超連結。
			Transform _origin = this.transform;
			Transform _original;
			GameObject _object;
			// Only img elements that carry a class attribute are used; SelectNodes returns null
			// when none match.
			HtmlNodeCollection _imageNodes = _document.DocumentNode.SelectNodes("//img[@class]");

			if (_imageNodes != null)
			{
				foreach (HtmlNode _imageNode in _imageNodes)
				{
					// 參考模板以產生新按鈕；將按鈕設置於內容中。
					_original = _origin.Find("Image (Template)");
					// Each image gets its own clone of the template, parented to this same
					// transform so it sits beside the template.
					_object = GameObject.Instantiate(_original.gameObject);
					_object.transform.SetParent(_origin, false);
					// 抓到圖片。
					string _url = _imageNode.GetAttributeValue("src", string.Empty);
					Button _button = _object.GetComponent<Button>();
					Image _image = _object.GetComponent<Image>();
					// Each download runs as its own coroutine, so images can appear in any order.
					// The clone is activated only on success; on failure the error is logged.
					this.StartCoroutine(this.LoadImageAsync(_url, (Sprite _sprite) =>
					{
						_image.sprite = _sprite;
						_image.SetNativeSize();
						_image.gameObject.SetActive(true);
					}, (string _error) => Debug.LogError("[Notice] " + _error)));
					// 連結處理。
					HtmlNode _anchorNode = _imageNode.SelectSingleNode("parent::a[@href]");

					if (_anchorNode != null)
					{
						string _href = _anchorNode.GetAttributeValue("href", string.Empty);
						// Each listener captures its own href, and only linked images get an
						// enabled button.
						_button.onClick.AddListener(() => Application.OpenURL(_href));
						_button.enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// 進行非同步方式載入圖片。
		/// </summary>
		/// <returns>
		/// The image async.
		/// </returns>
		/// <param name='_url'>
		/// 圖片網址。
		/// </param>
		/// <param name="_onSuccess">成功時通知的事件。</param>
		/// <param name="_onError">失敗時通知的事件。</param>
		private IEnumerator LoadImageAsync(string _url, Action<Sprite> _onSuccess, Action<string> _onError)
		{
			WWW _www = new WWW(_url);
			yield return _www;

			if (!string.IsNullOrEmpty(_www.error))
			{
				if (_onError != null)
				{
					_onError(_www.error);
					_onError = null;
				}

				yield break;
			}

			// 取得貼圖。
			Texture2D _texture = _www.texture;
			// The sprite covers the whole texture, with its pivot at the center.
			Sprite _sprite = Sprite.Create(
				_texture, 
				new Rect(0.0f, 0.0f, _texture.width, _texture.height),
				new Vector2(0.5f, 0.5f));

			if (_onSuccess != null)
			{
				_onSuccess(_sprite);
				_onSuccess = null;
			}
		}

		/// <summary>
		/// 消除橫幅。
		/// </summary>
		public void Eliminate()
		{
			this.Terminate();
		}

		/// <summary>
		/// 終止處理並銷毀橫幅。
		/// </summary>
		public void Terminate()
		{
			// The callback is cleared after firing, so a second Terminate cannot raise it again.
			if (this.onTerminated != null)
			{
				this.onTerminated();
				this.onTerminated = null;
			}

			this.gameObject.SetActive(false);
			// The banner is deactivated first; destroying its GameObject then removes it and its
			// children at the end of the frame.
			GameObject.Destroy(this);
			GameObject.Destroy(this.gameObject);
		}
	}
}
