using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;
using B2Engine.UI;
using Quaternion = UnityEngine.Quaternion;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// 導航列。
	/// </summary>
	public class NavigationBar : ViewBackup
	{
		/// <summary>
		/// 背景。
		/// </summary>
		[HideInInspector]
		public Image background;

		/// <summary>
		/// 視口元件。
		/// </summary>
		[HideInInspector]
		public ScrollRect scrollRect;

		/// <summary>
		/// 按鈕群組。
		/// </summary>
		[HideInInspector]
		public List<Button> buttons;

		#region Unity Callbacks
		/// <summary>
		/// 在腳本實例（instance）被載入時由Unity呼叫。
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			// 抓取並設定元件。
			this.background = this.GetComponent<Image>();
			this.scrollRect = this.GetComponent<ScrollRect>();
			// Every scroll change rotates the shared stage through OnValueChanged.
			this.scrollRect.onValueChanged.AddListener((Vector2 _value) => this.OnValueChanged(_value));
			this.buttons = new List<Button>();
		}
		#endregion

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
			get { return this.home.program; }
		}

		/// <summary>
		/// 插入新按鈕。
		/// </summary>
		/// <param name='_text'>
		/// _text.
		/// </param>
		public void Insert(string _text)
		{
			// 參考模板以產生新按鈕；將按鈕設置於內容中。
			Transform _parent = this.scrollRect.content;
			// The "Template" child is cloned and each clone is activated; the template stays as
			// found.
			Transform _original = _parent.Find("Template");
			GameObject _object = GameObject.Instantiate(_original.gameObject);
			_object.transform.SetParent(_parent, false);
			// 設定按鈕物件名稱和容器索引；再解除隱藏狀態。
			int _index = this.buttons.Count;
			Button _button = _object.GetComponent<Button>();
			_button.name = string.Format("Button[{0}]", _index);
			_button.gameObject.SetActive(true);
			// 設定按鈕的目標圖像。
			(_button.targetGraphic as Text).text = _text;
			// 按鈕按下時，重定位子版面。
			_button.onClick.AddListener(() => this.OnClick(_index));
			// 按鈕插入容器中。
			this.buttons.Add(_button);
		}

		/// <summary>
		/// 按鈕按下時觸發。
		/// </summary>
		/// <param name='_index'>
		/// _index.
		/// </param>
		private void OnClick(int _index)
		{
			Section _section = (Section)_index;
			this.home.Redirect(_section);
			// 發出音效。
			AudioPlayer.Play("SFX.Click");
		}

		/// <summary>
		/// 初始化佈局。
		/// </summary>
		public override void Initialize()
		{
			// Places the bar at the hidden y of -160, the same value DoHide tweens to.
			base.Initialize();
			// 預設隱藏導航列。
			this.OnSlide(-160.0f);
		}

		/// <summary>
		/// 顯示導航欄。
		/// </summary>
		public void Show()
		{
			// 必須允許在短時間內中斷「導航欄」的動畫。
			this.StopCoroutine("DoShow");
			// Stopped by name before restarting, so a Show during a running Hide (or the reverse)
			// replaces it; this needs the string form of StartCoroutine.
			this.StopCoroutine("DoHide");
			this.StartCoroutine("DoShow");
		}

		/// <summary>
		/// 顯示導航欄。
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
			// 計算導航欄目前的位置，也就是起始值。
			float _from = this.rectTransform.anchoredPosition.y;
			// 計算導航欄的停止位置，也就是目的值。
			float _to = 120.0f;
			// Named "Slide" so the next DoShow or DoHide can stop it. Starts from the current y,
			// so an interrupted slide carries on from where it was; shown y is 120, hidden y is
			// -160.
			iTween.ValueTo(this.gameObject, iTween.Hash("name", "Slide", "from", _from, "to", _to, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnSlide"));
		}

		/// <summary>
		/// 隱藏導航欄。
		/// </summary>
		public void Hide()
		{
			// 必須允許在短時間內中斷「導航欄」的動畫。
			this.StopCoroutine("DoShow");
			this.StopCoroutine("DoHide");
			this.StartCoroutine("DoHide");
		}

		/// <summary>
		/// 隱藏導航欄。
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
			// 計算導航欄目前的位置，也就是起始值。
			float _from = this.rectTransform.anchoredPosition.y;
			// 計算導航欄的停止位置，也就是目的值。
			float _to = -160.0f;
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
			Vector2 _anchoredPosition = this.rectTransform.anchoredPosition;
			_anchoredPosition.y = _value;
			this.rectTransform.anchoredPosition = _anchoredPosition;
		}

		/// <summary>
		/// 視野改變時觸發。
		/// </summary>
		/// <param name='_value'>
		/// _value.
		/// </param>
		private void OnValueChanged(Vector2 _value)
		{
			// Horizontal scroll position drives the stage's yaw at 90 degrees per unit, e.g. x =
			// 0.5 gives 45 degrees.
			Quaternion _rotation = Quaternion.Euler(0.0f, _value.x * 90.0f, 0.0f);
			Program.Stage.transform.rotation = _rotation;
		}
	}
}
