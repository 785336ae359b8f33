/*
 * Announcement ticker. Start downloads a web feed in the language stored in Preferences, reads
 * each item's encoded HTML and queues its non-empty paragraphs in _messages, adding a localized
 * no-news line if none were found. It then runs Marquee forever, showing one message at a time and
 * scrolling it sideways when it is wider than the screen. Show and Hide slide the panel vertically
 * with a named iTween value tween that calls OnSlide. Both restart their coroutines by name, so
 * either can interrupt the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;
using B2Engine.UI;
using HtmlAgilityPack;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// 廣播服務器。
	/// </summary>
	public class Loudspeaker : ViewBackup
	{
		/// <summary>
		/// Position in _messages of the message now shown; it wraps to 0 after the last one.
		/// </summary>
		private int _index;

		/// <summary>
		/// 待播放文字內容群。
		/// </summary>
		private List<string> _messages;

		/// <summary>
		/// 視口元件。
		/// </summary>
		private ScrollRect _scrollRect;

		/// <summary>
		/// 父層。
		/// </summary>
		/// <value>
		/// The home.
		/// </value>
		public Home home
		{
			get { return this.parent as Home; }
		}

		/// <summary>
		/// 父層。
		/// </summary>
		/// <value>
		/// The program.
		/// </value>
		public Program program
		{
			// Reached through home, so the parent must be a Home.
			get { return this.home.program; }
		}

		#region Unity Callbacks
		/// <summary>
		/// 在腳本實例（instance）被載入時由Unity呼叫。
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			// 抓取並設定元件。
			this._scrollRect = this.transform.Find<ScrollRect>("ScrollView");
			this._messages = new List<string>();
		}

		/// <summary>
		/// 在腳本啟用後的第一個影格更新前呼叫。
		/// </summary>
		/// <returns>
		/// The start.
		/// </returns>
		private IEnumerator Start()
		{
			// 組成網址。
			string _languageCode;

			// Any stored value other than Chinese, including unknown integers, selects the English
			// feed.
			switch ((Language)Preferences.Instance.language)
			{
				case Language.Chinese:
					_languageCode = "zh";
					break;
				case Language.English:
				default:
					_languageCode = "en";
					break;
			}

			string _url = string.Format("https://news.example/category/announcements/feed/?tag={0}", _languageCode);
			// 搜集網頁中的企業公告文。
			WWW _www = new WWW(_url);
			// Yielding the WWW suspends Start until the download finishes or fails.
			yield return _www;
			Debug.LogFormat("XmlReader.Create({0})", _url);

			// On a download error nothing is queued, so the fallback text below is used.
			if (string.IsNullOrEmpty(_www.error))
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(_www.text)))
				{
					// For each item, the next content:encoded element is read; reading its content
					// moves the reader past it, ready to seek the next item.
					while (reader.ReadToFollowing("item"))
					{
						reader.ReadToFollowing("content:encoded");
						this.Decode(reader.ReadElementContentAsString());
					}
				}
			}

			// 若沒有任何公告文，則填入提示文字。
			if (this._messages.Count == 0)
			{
				// Guarantees at least one entry, which Marquee needs because it reads _messages[0]
				// immediately.
				this.Insert(Localization.Get("Information.NoNewsAvailable"));
			}

			// 跑馬燈效果。
			yield return this.StartCoroutine(this.Marquee());
		}
		#endregion

		/// <summary>
		/// 解析出待播放文字內容後，依次插入佇列。
		/// </summary>
		/// <param name='_html'>
		/// _html.
		/// </param>
		private void Decode(string _html)
		{
			HtmlDocument _document = new HtmlDocument();
			_document.LoadHtml(_html);
			// SelectNodes returns null rather than an empty collection when no p element matches,
			// hence the check.
			HtmlNodeCollection _paragraphNodes = _document.DocumentNode.SelectNodes("//p");

			if (_paragraphNodes != null)
			{
				foreach (HtmlNode _paragraphNode in _paragraphNodes)
				{
					if (string.IsNullOrEmpty(_paragraphNode.InnerText))
					{
						continue;
					}

					this.Insert(_paragraphNode.InnerText);
				}
			}
		}

		/// <summary>
		/// 初始化佈局。
		/// </summary>
		public override void Initialize()
		{
			// -120 equals DoHide's target, so the panel starts in its hidden position without
			// animating.
			base.Initialize();
			// 預設隱藏訊息框。
			this.OnSlide(-120.0f);
		}

		/// <summary>
		/// 插入佇列。
		/// </summary>
		/// <param name='_text'>
		/// _text.
		/// </param>
		public void Insert(string _text)
		{
			this._messages.Add(_text);
		}

		/// <summary>
		/// 跑馬燈效果。
		/// </summary>
		private IEnumerator Marquee()
		{
			// 取得畫面尺寸。
			Canvas _canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
			// Pixel size divided by scaleFactor gives the canvas size in layout units, the same
			// units sizeDelta uses.
			Vector2 _screen = new Vector2(_canvas.pixelRect.width, _canvas.pixelRect.height) / _canvas.scaleFactor;
			// 取得「內容」、「文字容器」和組件。
			RectTransform _content = this._scrollRect.content;
			HorizontalLayoutGroup _layoutGroup = _content.GetComponent<HorizontalLayoutGroup>();
			RectTransform _rect = _content.Find<RectTransform>("TextField");
			Text _textField = _rect.GetComponent<Text>();
			this._index = 0;

			while (true)
			{
				// 取出待播放文字內容並設定文字。等待一個影格的時間，以確保「文字容器」可以取得新設定的文字。
				string _message = this._messages[this._index];
				_textField.text = _message;
				// Waiting until the end of the frame lets the layout group resize the content to
				// the new text before its width is measured.
				yield return new WaitForEndOfFrame();
				this._scrollRect.horizontalNormalizedPosition = 0.0f;

				// Only text wider than the screen scrolls; shorter text just stays up for the 3 s
				// hold.
				if (_content.sizeDelta.x > _screen.x)
				{
					yield return new WaitForSeconds(1.0f);
					// 試算跑馬燈完整跑完必須的總時間，然後執行之。
					float _duration = (_content.sizeDelta.x - _screen.x) / 100.0f;
					// The scroll speed is 100 units per second. For example, content 1300 wide on
					// an 800 wide screen gives 500 / 100 = 5 s, while the normalized position goes
					// from 0 to 1.
					float _time = 0.0f;

					while (_time < _duration)
					{
						_time += Time.deltaTime;
						this._scrollRect.horizontalNormalizedPosition = B2Engine.Math.Linear(_time, 0.0f, 1.0f, _duration);
						yield return null;
					}
				}

				// After the 3 s hold the index advances and wraps; with 3 messages it runs 0, 1,
				// 2, 0. Messages inserted later join the cycle.
				yield return new WaitForSeconds(3.0f);
				// 更新索引。
				this._index = (this._index + 1 < this._messages.Count) ? this._index + 1 : 0;
			}
		}

		/// <summary>
		/// 顯示訊息框。
		/// </summary>
		public void Show()
		{
			// 必須允許在短時間內中斷「訊息框」的動畫。
			this.StopCoroutine("DoShow");
			this.StopCoroutine("DoHide");
			this.StartCoroutine("DoShow");
		}

		/// <summary>
		/// 顯示訊息框。
		/// </summary>
		/// <returns>
		/// The show.
		/// </returns>
		private IEnumerator DoShow()
		{
			// 中斷進行中的直行緩動動畫。
			iTween.StopByName(this.gameObject, "Slide");
			// 等待一個影格的時間，以確保進行中的動畫已經停止。
			yield return null;
			// 計算訊息框目前的位置，也就是起始值。
			float _from = this.rectTransform.anchoredPosition.y;
			// 計算訊息框的停止位置，也就是目的值。
			float _to = 120.0f;
			// The tween is named "Slide" so the next DoShow or DoHide can stop it. iTween calls
			// OnSlide by name with each value, moving y from its current value to 120 over 0.5 s.
			iTween.ValueTo(this.gameObject, iTween.Hash("name", "Slide", "from", _from, "to", _to, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnSlide"));
		}

		/// <summary>
		/// 隱藏訊息框。
		/// </summary>
		public void Hide()
		{
			// 必須允許在短時間內中斷「訊息框」的動畫。
			this.StopCoroutine("DoShow");
			this.StopCoroutine("DoHide");
			this.StartCoroutine("DoHide");
		}

		/// <summary>
		/// 隱藏訊息框。
		/// </summary>
		/// <returns>
		/// The hide.
		/// </returns>
		private IEnumerator DoHide()
		{
			// 中斷進行中的直行緩動動畫。
			iTween.StopByName(this.gameObject, "Slide");
			// 等待一個影格的時間，以確保進行中的動畫已經停止。
			yield return null;
			// 計算訊息框目前的位置，也就是起始值。
			float _from = this.rectTransform.anchoredPosition.y;
			// 計算訊息框的停止位置，也就是目的值。
			float _to = -120.0f;
			// The hidden position, -120, is the same value Initialize applies.
			iTween.ValueTo(this.gameObject, iTween.Hash("name", "Slide", "from", _from, "to", _to, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnSlide"));
		}

		/// <summary>
		/// 直行緩動時由iTween呼叫。
		/// </summary>
		/// <param name='_value'>
		/// _value.
		/// </param>
		private void OnSlide(float _value)
		{
			// anchoredPosition returns a struct copy, so the copy's y is changed and the whole
			// value is assigned back.
			Vector2 _anchoredPosition = this.rectTransform.anchoredPosition;
			_anchoredPosition.y = _value;
			this.rectTransform.anchoredPosition = _anchoredPosition;
		}
	}
}
