/*
 * Builds the level picker for the mode and difficulty stored in PlayerPrefs. Awake caches named
 * child components and localizes labels, then creates one LevelBox for each unlocked level from
 * LevelDb; Start fades the panel in and selects the first box. Scrolling the SnapToElement calls
 * Select, which leaves only that box clickable and shows its best steps and stars from History.
 * Clicking the active box raises OnLevelSelected, Back raises OnBackButtonClicked, and Close fades
 * out then disposes one second later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Transform = UnityEngine.Transform;
using UnityEngine.UI;
using B2Engine;
using B2Engine.UI;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.Models;

namespace Oblarel.Triangle.General.UI
{
	/// <summary>
	/// 關卡選擇。
	/// </summary>
	public class LevelSelection : View
	{
		/// <summary>
		/// 關卡格。
		/// </summary>
		private List<LevelBox> _boxes;

		/// <summary>
		/// 選取關卡時觸發。
		/// </summary>
		public event EventHandler<LevelSelectedEventArgs> OnLevelSelected;

		/// <summary>
		/// 點選「返回」按鈕時觸發。
		/// </summary>
		public event EventHandler OnBackButtonClicked;

		/// <summary>
		/// 產生並插入物件。
		/// </summary>
		/// <returns>
		/// The create.
		/// </returns>
		public static LevelSelection Create()
		{
			// 載入並產生作為複製樣本的物件。
			UnityEngine.Object _original = Resources.Load("Layouts/General/LevelSelection");
			GameObject _object = UnityEngine.Object.Instantiate(_original) as GameObject;
			// 設定物件名稱；然後附加元件至物件。
			_object.name = "LevelSelection";
			return _object.AddComponent<LevelSelection>();
		}

		#region UnityEngine
		/// <summary>
		/// 在腳本實例（instance）被載入時由Unity呼叫。
		/// </summary>
		private void Awake()
		{
			// Keys follow "path@Type"; Show, Hide, Select and Close look entries up by these keys
			// and cast them back to the named type.
			this.components = new Dictionary<string, Component>();
			this.components.Add("Root@CanvasGroup", this.transform.GetComponent<CanvasGroup>());
			this.components.Add("Difficulty@Text", this.transform.Find("Difficulty").GetComponent<Text>());
			this.components.Add("Cost.Value@Text", this.transform.Find("Cost/Value").GetComponent<Text>());
			this.components.Add("Steps.Value@Text", this.transform.Find("BestRecord/Steps/Value").GetComponent<Text>());
			this.components.Add("Stars@RectTransform", this.transform.Find("BestRecord/Stars").GetComponent<RectTransform>());
			this.components.Add("Levels@SnapToElement", this.transform.Find("Levels").GetComponent<SnapToElement>());
			this.components.Add("Levels.Content@RectTransform", this.transform.Find("Levels/Viewport/Content").GetComponent<RectTransform>());
			this.components.Add("Back@Button", this.transform.Find("Back").GetComponent<Button>());
			this._boxes = new List<LevelBox>();
			// Subscribed during Awake, before any outside handler can subscribe, so the click
			// sound is the first handler run for each Back press.
			this.OnBackButtonClicked += delegate(object sender, EventArgs e) { AudioPlayer.Play("SFX.Click"); };
			(this.components["Back@Button"] as Button).onClick.AddListener(() => { if (this.OnBackButtonClicked != null) this.OnBackButtonClicked(this, EventArgs.Empty); });
			(this.components["Levels@SnapToElement"] as SnapToElement).onValueChanged += delegate(int value) { this.Select(value); };
			// PlayerPrefs.GetInt returns 0 for a key that was never set, so both casts then give
			// the enum value 0.
			Mode _gameMode = (Mode)PlayerPrefs.GetInt("Gameplay.Mode");
			// Difficulty drives both the localized title and the cost label, which shows its
			// integer plus one; for example, value 2 displays "3".
			Difficulty _gameDifficulty = (Difficulty)PlayerPrefs.GetInt("Gameplay.Difficulty");
			(this.components["Cost.Value@Text"] as Text).text = (1 + (int)_gameDifficulty).ToString("0");
			this.transform.Find("Difficulty").GetComponent<Text>().text = Localization.Get(string.Format("Gameplay.Difficulty.{0}", _gameDifficulty));
			this.transform.Find("Cost/Label").GetComponent<Text>().text = Localization.Get("Puzzle.Cost");
			this.transform.Find("BestRecord/Label").GetComponent<Text>().text = Localization.Get("Puzzle.BestRecord");
			this.transform.Find("BestRecord/Steps/Noun").GetComponent<Text>().text = Localization.Get("Puzzle.Step");
			this.transform.Find("Back/Label").GetComponent<Text>().text = Localization.Get("Common.Back");
			// Insert skips locked levels, so _boxes holds only unlocked ones. A box's position in
			// that list, not its Order, is the index Select receives.
			LevelDb.FindAll(_gameMode, _gameDifficulty).ForEach(delegate(BaseLevel m) { this.Insert(m); });
		}

		/// <summary>
		/// 在腳本啟用後的第一個影格更新前呼叫。
		/// </summary>
		private void Start()
		{
			(this.components["Root@CanvasGroup"] as CanvasGroup).alpha = 0.0f;
			(this.components["Levels@SnapToElement"] as SnapToElement).Snap(0);
			// With no unlocked levels, Select only logs a warning and the panel still fades in.
			this.Select(0);
			this.Show();
		}
		#endregion

		/// <summary>
		/// 穿出。
		/// </summary>
		public void Show()
		{
			// Two 0.5 s tweens run together: alpha goes 0→1 linearly while the Back button slides
			// from its current x to 0 with BackOut easing, keeping its y.
			Tween _fade = Tween.Create(this.gameObject, Easing.Linear, 0.0f, 1.0f, 0.5f);
			_fade.onValueChanged += delegate (ValueType value) { (this.components["Root@CanvasGroup"] as CanvasGroup).alpha = (float)value; };
			// 位移處理。
			Vector2 _anchoredPositionFrom = (this.components["Back@Button"].transform as RectTransform).anchoredPosition;
			Vector2 _anchoredPositionTo = new Vector2(0.0f, _anchoredPositionFrom.y);
			Tween _tween = Tween.Create(this.gameObject, Easing.BackOut, _anchoredPositionFrom, _anchoredPositionTo, 0.5f);
			_tween.onValueChanged += delegate(ValueType value) { (this.components["Back@Button"].transform as RectTransform).anchoredPosition = (Vector2)value; };
		}

		/// <summary>
		/// 退出。
		/// </summary>
		public void Hide()
		{
			Tween _fade = Tween.Create(this.gameObject, Easing.Linear, 1.0f, 0.0f, 0.5f);
			_fade.onValueChanged += delegate(ValueType value) { (this.components["Root@CanvasGroup"] as CanvasGroup).alpha = (float)value; };
			// 位移處理。
			Vector2 _anchoredPositionFrom = (this.components["Back@Button"].transform as RectTransform).anchoredPosition;
			// Back slides to x = -480 while alpha goes 1→0; Close waits 1 s, longer than these 0.5
			// s tweens, before disposing.
			Vector2 _anchoredPositionTo = new Vector2(-480.0f, _anchoredPositionFrom.y);
			Tween _tween = Tween.Create(this.gameObject, Easing.BackOut, _anchoredPositionFrom, _anchoredPositionTo, 0.5f);
			_tween.onValueChanged += delegate (ValueType value) { (this.components["Back@Button"].transform as RectTransform).anchoredPosition = (Vector2)value; };
		}

		/// <summary>
		/// 插入關卡格。
		/// </summary>
		/// <param name='model'>
		/// 模型。
		/// </param>
		private void Insert(BaseLevel model)
		{
			// 若尚未解鎖則略過。
			if (! History.Find(model.Code).IsUnlocked)
			{
				// The History record is used without a null check, so every level code LevelDb
				// returns needs a record.
				return;
			}

			// The label prefix uses the stored difficulty, while the event args below carry
			// model.Difficulty.
			Difficulty _difficulty = (Difficulty)PlayerPrefs.GetInt("Gameplay.Difficulty");
			// 產生關卡格。
			Transform _parent = (this.components["Levels.Content@RectTransform"] as RectTransform).transform;
			LevelBox _box = LevelBox.Create();
			_box.name = string.Format("LevelBox ({0})", model.Code);
			// Passing false keeps the prefab's local position, rotation and scale under the
			// content instead of preserving its world placement.
			_box.transform.SetParent(_parent, false);
			_box.Code = model.Code;
			// For example, Order 3 gives the localized difficulty name followed by " 03".
			_box.Name = Localization.Get(string.Format("Gameplay.Difficulty.{0}", _difficulty)) + " " + model.Order.ToString("00");
			// The closure captures model, so each box reports its own level. It can fire only
			// while Select keeps that box interactable.
			_box.onClick.AddListener(delegate()
			{
				LevelSelectedEventArgs _args = new LevelSelectedEventArgs();
				_args.Code = model.Code;
				_args.Difficulty = model.Difficulty;
				_args.Order = model.Order;

				if (this.OnLevelSelected != null)
				{
					this.OnLevelSelected(this, _args);
				}
			});
			this._boxes.Add(_box);
		}

		/// <summary>
		/// 選擇關卡格。
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		private void Select(int index)
		{
			// 若沒有任何關卡則略過。
			if (this._boxes.Count == 0)
			{
				Debug.LogWarning("No level is available.");
				return;
			}
			// 逐一設定關卡格：選取的關卡格可互動並反白、其餘則停用並變灰。
			int _count = this._boxes.Count;

			// Only the box at index stays interactable and white; every other box is disabled and
			// dimmed. An index outside the range leaves all of them disabled.
			for (int i = 0; i < _count; i++)
			{
				if (index == i)
				{
					this._boxes[i].interactable = true;
					this._boxes[i].transform.Find("Name").GetComponent<Text>().color = Color.white;
				}
				else
				{
					this._boxes[i].interactable = false;
					this._boxes[i].transform.Find("Name").GetComponent<Text>().color = new Color(0.5019608f, 0.5019608f, 0.5019608f, 1.0f);
				}
			}
			// 先定義「更新正在挑戰」的連續動作，然後執行之。
			Action _action = delegate() { };
			// The empty first delegate plus this one form a multicast action that is invoked once
			// below. Steps show "-" until the record is completed.
			_action += delegate()
			{
				// 取得該關紀錄。
				PuzzleRecord _record = History.Find(this._boxes[index].Code) as PuzzleRecord;
				// 更新最佳紀錄「步數」數字。
				(this.components["Steps.Value@Text"] as Text).text = _record.IsCompleted ? _record.Step.ToString("0") : "-";
				// 更新最佳紀錄「星星數」。
				int _star = _record.Star;
				Transform _starLayer = this.components["Stars@RectTransform"].transform;

				// The first _star toggles are switched on; for example, 2 stars with 3 children
				// gives on, on, off.
				for (int _j = 0; _j < _starLayer.childCount; _j++)
				{
					Toggle _starToggle = _starLayer.GetChild(_j).GetComponent<Toggle>();
					_starToggle.isOn = _j < _star;
				}
			};
			_action();
		}

		/// <summary>
		/// 穿出後銷毀介面。
		/// </summary>
		public override void Close()
		{
			(this.components["Root@CanvasGroup"] as CanvasGroup).interactable = false;
			// Interaction is switched off first so no box or Back click is handled during the
			// fade-out.
			this.Hide();
			// Invoke finds Dispose by name, so renaming that method silently stops the delayed
			// teardown.
			this.Invoke("Dispose", 1f);
		}

		/// <summary>
		/// 銷毀介面。
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}
	}

	/// <summary>
	/// Payload of OnLevelSelected, filled from the BaseLevel model of the clicked box.
	/// </summary>
	public class LevelSelectedEventArgs : EventArgs
	{
		public string Code { get; set; }

		public Difficulty Difficulty { get; set; }

		public int Order { get; set; }
	}
}
