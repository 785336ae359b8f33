/*
 * Builds and runs the achievement list screen. Create instantiates the layout, Awake caches its
 * widgets, builds one collapsible section per gameplay mode and wires the back and filter buttons,
 * and Start fades in and shows the in-progress trials. Filter recycles every pooled TrialBox and
 * refills the sections through Insert for the chosen criteria. Clicking an accomplished box opens
 * a reward prompt whose confirm pays the reward, marks the trial rewarded and filters again. Close
 * fades out and disposes one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using B2Engine;
using Models = Oblarel.Triangle.Models;
using Gameplay = Oblarel.Triangle.Gameplay;
namespace Oblarel.Triangle.General.UI
{
	public class Trials : View
	{
		private enum Criteria
		{
			InProgress, Completed
		}
		public event EventHandler OnBackButtonClicked;
		public event EventHandler OnFilterButtonClicked;
		private Dictionary<Gameplay.Mode, Accordion> _accordions;
		private List<TrialBox> _boxes;
		/// <summary>
		/// Starts as InProgress, the enum default, which matches Start's first Filter call; the
		/// filter button flips it before each later Filter call.
		/// </summary>
		private Criteria _criteria;
		public static Trials Create()
		{
			UnityEngine.Object _res = Resources.Load("Layouts/General/Trials");
			GameObject _obj = Instantiate(_res) as GameObject;
			_obj.name = "Trials";
			// Unity runs Awake inside AddComponent when the instantiated object is active, so the
			// returned view already has its widgets cached.
			return _obj.AddComponent<Trials>();
		}
		private void Awake()
		{
			_components = new Dictionary<string, Component>();
			_components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
			_components.Add("Completion.Percentage@Text", transform.Find<Text>("Completion/Percentage"));
			_components.Add("Filter@Button", transform.Find<Button>("Filter"));
			_components.Add("Filter.Label@Text", transform.Find<Text>("Filter/Label"));
			_components.Add("Content@RectTransform", transform.Find<RectTransform>("Scroll View/Viewport/Content"));
			_components.Add("Description.Message@Text", transform.Find<Text>("Description/Message"));
			_components.Add("Back@Button", transform.Find<Button>("Back"));
			_boxes = new List<TrialBox>();
			Action _build = delegate ()
			{
				_accordions = new Dictionary<Gameplay.Mode, Accordion>();
				// Only these three modes get a section, so Insert throws for a model whose Mode is
				// any other value.
				Gameplay.Mode[] _modes = new Gameplay.Mode[]{Gameplay.Mode.None, Gameplay.Mode.Time, Gameplay.Mode.Puzzle};
				Transform _transform = _components["Content@RectTransform"].transform;
				Transform _template = _transform.Find("Accordion (Template)");
				foreach(Gameplay.Mode m in _modes)
				{
					GameObject _obj = Instantiate(_template.gameObject);
					_obj.name = string.Format("Accordion ({0})", m);
					_obj.SetActive(true);
					Accordion _panel = _obj.GetComponent<Accordion>();
					_panel.Subject = Localization.Get(string.Format("Gameplay.Mode.{0}", m));
					_panel.Completion = Achievements.GetPoC(m);
					_accordions.Add(m, _panel);
					_obj.transform.SetParent(_transform, false);
				}
			};
			_build();
			OnBackButtonClicked += delegate (object sender, EventArgs e)
			{
				AudioPlayer.Play("SFX.Click");
			};
			OnFilterButtonClicked += delegate (object sender, EventArgs e)
			{
				AudioPlayer.Play("SFX.Click");
			};
			OnFilterButtonClicked += delegate (object sender, EventArgs e)
			{
				// Toggles between the two criteria, so the first press moves from InProgress to
				// Completed.
				switch(_criteria)
				{
					case Criteria.InProgress:
						_criteria = Criteria.Completed;
						break;
					case Criteria.Completed:
						_criteria = Criteria.InProgress;
						break;
				}
				Filter(_criteria);
			};
			(_components["Back@Button"] as Button).onClick.AddListener(delegate()
			{
				if(OnBackButtonClicked != null)
				{
					OnBackButtonClicked(this, EventArgs.Empty);
				}
			});
			(_components["Filter@Button"] as Button).onClick.AddListener(delegate()
			{
				if(OnFilterButtonClicked != null)
				{
					OnFilterButtonClicked(this, EventArgs.Empty);
				}
			});
			transform.Find<Text>("Completion/Label").text = Localization.Get("Trials.Completion");
			transform.Find<Text>("Description/Label").text = Localization.Get("Trials.Description");
			transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");
		}
		private void Start()
		{
			(_components["Root@CanvasGroup"] as CanvasGroup).alpha = 0.0f;
			Show();
			Filter(Criteria.InProgress);
			(_components["Completion.Percentage@Text"] as Text).text = Achievements.GetPoC(Trial.Type.All).ToString("0") + "%";
		}
		private void Filter(Criteria criteria)
		{
			// Every box returns to the pool first, so any box not refilled below stays hidden.
			_boxes.ForEach(delegate(TrialBox b)
			{
				b.Recycle();
			});
			switch(criteria)
			{
				case Criteria.InProgress:
					// Accomplished but unrewarded trials are inserted first, so they come first in
					// their sections. After them, for each non-negative trial type, the currently
					// enabled trial is added if one exists.
					List<Models.Achievement> _completedModels = Achievements.FindAll(Trial.Status.Accomplished);
					foreach(Models.Achievement model in _completedModels)
					{
						Insert(model);
					}
					foreach(Trial.Type t in Enum.GetValues(typeof(Trial.Type)))
					{
						if((int) t < 0) continue;
						Models.Achievement _model = Achievements.Find(t, Trial.Status.Enabled);
						if(_model == null) continue;
						Insert(_model);
					}
					break;
				case Criteria.Completed:
					List<Models.Achievement> _rewardedModels = Achievements.FindAll(Trial.Status.Rewarded);
					foreach(Models.Achievement model in _rewardedModels)
					{
						Insert(model);
					}
					break;
			}
			(_components["Filter.Label@Text"] as Text).text = Localization.Get(string.Format("Trials.Criteria.{0}", criteria));
			(_components["Description.Message@Text"] as Text).text = "-";
			// Only the Mode.None section is opened after each refresh.
			_accordions[Gameplay.Mode.None].Expand();
		}
		public void Show()
		{
			// Fades the screen in over 0.5 s and, at the same time, slides the back button to x =
			// 0.
			Tween tween = Tween.Create(gameObject, Easing.QuadraticEaseOut, 0.0f, 1.0f, 0.5f);
			tween.onValueChanged += delegate(ValueType value)
			{
				(_components["Root@CanvasGroup"] as CanvasGroup).alpha = (float) value;
			};
			Vector2 _from1 = (_components["Back@Button"].transform as RectTransform).anchoredPosition;
			Vector2 _to1 = new Vector2(0,_from1.y);
			tween = Tween.Create(gameObject, Easing.CubicEaseOut, _from1, _to1, 0.5f);
			tween.onValueChanged += delegate(ValueType value)
			{
				(_components["Back@Button"].transform as RectTransform).anchoredPosition = (Vector2) value;
			};
		}
		public void Hide()
		{
			Tween tween = Tween.Create(gameObject, Easing.QuadraticEaseOut, 1.0f, 0.0f, 0.5f);
			tween.onValueChanged += delegate(ValueType value)
			{
				(_components["Root@CanvasGroup"] as CanvasGroup).alpha = (float) value;
			};
			Vector2 _from1 = (_components["Back@Button"].transform as RectTransform).anchoredPosition;
			// Hide mirrors Show: alpha goes to 0 and the back button slides to x = -480 over 0.5
			// s.
			Vector2 _to1 = new Vector2(-480,_from1.y);
			tween = Tween.Create(gameObject, Easing.CubicEaseOut, _from1, _to1, 0.5f);
			tween.onValueChanged += delegate(ValueType value)
			{
				(_components["Back@Button"].transform as RectTransform).anchoredPosition = (Vector2) value;
			};
		}
		public void Insert(Models.Achievement model)
		{
			Transform _parent = _accordions[model.Mode].Panel;
			// Takes the first box marked reusable and clones the template only when none is free,
			// so the pool grows to the largest number of boxes shown at once.
			TrialBox _box = _boxes.Find(delegate(TrialBox b)
			{
				return b.IsReusable;
			});
			if(_box == null)
			{
				Transform _transform = transform.Find("Scroll View/Viewport/Content/TrialBox (Template)");
				GameObject _obj = Instantiate(_transform.gameObject);
				_obj.name = string.Format("TrialBox ({0})", model.Code);
				_obj.SetActive(true);
				_box = _obj.GetComponent<TrialBox>();
				_boxes.Add(_box);
			}
			// Reuse clears the reusable flag, so later Inserts in the same pass cannot pick this
			// box again.
			_box.Reuse();
			_box.Overwrite(model);
			_box.transform.SetParent(_parent, false);
			// The closure captures this model, and Recycle removes it again, so each box responds
			// only for the achievement it currently shows.
			_box.onClick.AddListener(delegate()
			{
				(_components["Description.Message@Text"] as Text).text = model.Description;
				if(model.Status == Trial.Status.Accomplished)
				{
					AskForReward(model);
				}
			});
		}
		private void AskForReward(Models.Achievement model)
		{
			Canvas _background = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
			Transform _transform = _background.transform.AddChild(Resources.Load("Layouts/Common/popupBox"));
			Common.UI.PopupBox _popup = _transform.gameObject.AddComponent<Common.UI.PopupBox>();
			_popup.type = Common.UI.PopupBox.Type.Polar;
			_popup.Initialize();
			// Only TrianglePoint rewards are deposited. The bank upload is then started, the
			// achievement is marked Rewarded and uploaded, and the list is rebuilt under the
			// current criteria so the box leaves the in-progress view.
			_popup.confirm.onClick.AddListener(delegate ()
			{
				switch(model.Reward.type)
				{
					case Models.Reward.Type.TrianglePoint:
						Bank.Deposit(Currency.TrianglePoint, model.Reward.quantity);
						break;
				}
				Bank.Sync(Net.SyncDirection.UploadOnly);
				Bank.AddEventListener(Bank.EventType.Upload_Success, OnTransactionSucceed);
				Achievements.Find(model.Code).Status = Trial.Status.Rewarded;
				Achievements.Sync(Net.SyncDirection.UploadOnly);
				Filter(_criteria);
			});
			_popup.SetSubject(Localization.Get("Trials.AskForReward.Subject"));
			_popup.SetMessage(string.Format(Localization.Get("Trials.AskForReward.Message"), model.Name));
		}
		private void OnTransactionSucceed()
		{
			AudioPlayer.Play("SFX.Confirm");
			Bank.RemoveEventListener(Bank.EventType.Upload_Success, OnTransactionSucceed);
		}
		public override void Close()
		{
			(_components["Root@CanvasGroup"] as CanvasGroup).interactable = false;
			Hide();
			// One second gives Hide's 0.5 s fade and slide time to finish before disposal.
			Invoke("Dispose", 1.0f);
		}
		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
