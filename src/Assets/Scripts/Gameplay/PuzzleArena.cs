/*
 * Runs one puzzle level on top of BaseArena. Initialize loads the level named in PlayerPrefs,
 * builds its obstacles and resets. DoReset clears the board, places the design's dots and shows a
 * ready box whose end calls Begin, which plays the guide's dialogues before the game starts. Each
 * triangle counted in numOfTriangles is a step: CatchUp keeps the board from before it for Undo,
 * updates the remaining steps and ends the game on a clear or when no steps remain. Pause and
 * result boxes queue an action in onActivated, which runs only once the box is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using B2Engine;
using Oblarel.Triangle.Gameplay.Dynamic;
using Oblarel.Triangle.Gameplay.UI;
using Oblarel.Triangle.Net;
using Button = UnityEngine.UI.Button;
using Booster = Oblarel.Triangle.Models.Booster;
using BaseLevel = Oblarel.Triangle.Models.BaseLevel;
using Obstacle = Oblarel.Triangle.Models.Obstacle;
using PuzzleLevelDesign = Oblarel.Triangle.Models.PuzzleLevelDesign;
using PuzzleRecord = Oblarel.Triangle.Models.PuzzleRecord;
using Board = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Oblarel.Triangle.Gameplay.Dynamic.Dot.Code, UnityEngine.Vector3>>;

namespace Oblarel.Triangle.Gameplay
{
	// Each triangle is a step; clearing every regular dot within the step limit clears the level
	public class PuzzleArena : BaseArena
	{
		public BaseLevel level;
		public PuzzleLevelDesign design;

		// The steps a game may take (negative: no limit)
		public int stepLimit;

		// The guide's current step
		private int _guide;

		// The board before the last step (for Undo)
		private Board _undoable;

		public new PuzzleView View
		{
			get { return _view as PuzzleView; }
		}

		public PuzzleInfobar Infobar
		{
			get { return View.Infobar; }
		}

		public PuzzleToolbar Toolbar
		{
			get { return View.Toolbar; }
		}

		public int RemainingSteps
		{
			// A limit of 10 with 4 triangles made gives 6, and an ExtraStep raises this to 7. A
			// negative limit gives -1 whatever the count.
			get { return stepLimit < 0 ? -1 : stepLimit - numOfTriangles; }
		}

		// Cleared: no regular dot is left
		public bool IsCleared
		{
			// Only Alive regular dots count; linked, doomed, dying and dead ones are treated as
			// gone.
			get { return !dots.Exists(delegate(Dot _d) { return _d.IsRegular && _d.IsSwallowable; }); }
		}

		// up to 3 steps over the minimum still earn 2 stars
		protected virtual int DefaultStepLimit
		{
			// A design whose MinStep is 7 gives a limit of 10.
			get { return design.MinStep + 3; }
		}

		// The menu a quit goes back to
		protected virtual string Menu
		{
			get { return "PuzzleMania_LevelSelection"; }
		}

		private int Price
		{
			// The stamina spent on a retry: difficulty 0 costs 1 and 2 costs 3. PlayerPrefs.GetInt
			// gives 0 for a missing key, so the cost is then 1.
			get { return 1 + PlayerPrefs.GetInt("Gameplay.Difficulty"); }
		}

		private void OnDestroy()
		{
			// The view is parented to the canvas, not to the arena, so it has to be destroyed
			// separately.
			Destroy(_view.gameObject);
		}

		protected override void Awake()
		{
			base.Awake();

			_view = PuzzleView.Create();
			_view.transform.SetParent(Program.GetCanvas().transform, false);

			Infobar.OnClicked += delegate { Pause(); };

			Toolbar.Find(Booster.Type.ExtraStep).OnClicked += delegate
			{
				// DoReset leaves this box non-interactable when there is no limit.
				stepLimit++;
				Infobar.SetRemainingTime(RemainingSteps);
			};

			Toolbar.Find(Booster.Type.Undo).OnClicked += delegate { Undo(); };
		}

		public override void Initialize()
		{
			base.Initialize();

			level = LevelDb.Find(PlayerPrefs.GetString("Level.Code"));
			design = level.Design as PuzzleLevelDesign;

			foreach (Obstacle _o in design.Obstacles)
			{
				// Position and eulerAngles are world values, set after parenting; the scale is
				// local.
				Transform _obstacle = GameObject.CreatePrimitive(_o.Type).transform;
				_obstacle.SetParent(transform, false);
				_obstacle.position = _o.Position;
				_obstacle.eulerAngles = _o.Rotation;
				_obstacle.localScale = _o.Scale;
			}

			Reset();
		}

		protected override IEnumerator DoReset()
		{
			yield return StartCoroutine(base.DoReset());

			// Input, the infobar and the toolbar stay locked while the board is rebuilt, and Begin
			// unlocks them.
			_state = State.None;
			Infobar.Interactable = false;
			Toolbar.Interactable = false;
			control.ResetInput();

			Bonus.Break();
			Combo.Break();

			numOfTriangles = 0;
			stepLimit = DefaultStepLimit;
			_guide = 0;
			_undoable = null;
			Infobar.SetRemainingTime(RemainingSteps, false);

			BoosterBox _extraStep = Toolbar.Find(Booster.Type.ExtraStep);
			_extraStep.state = BoosterBox.State.Standby;
			// ExtraStep works only with a limit. Undo stays off until the first step, where
			// CatchUp may enable it.
			_extraStep.interactable = stepLimit >= 0;

			BoosterBox _undo = Toolbar.Find(Booster.Type.Undo);
			_undo.state = BoosterBox.State.Standby;
			_undo.interactable = false;

			Customization.Situation = Situation.Default;
			Reform();

			// Every dot not yet dead starts its 0.25 s shrink. The 0.5 s wait lets them reach
			// Dead, so Place can reuse them.
			foreach (Dot _dot in dots)
			{
				if (!_dot.IsReusable)
					_dot.Eliminate();
			}

			yield return new WaitForSeconds(0.5f);

			cameraman.MovePosition(cameraman.bounds.center);
			// The design's model dots become (code, position) pairs, and each dot's id is its
			// index.
			Place(Array.ConvertAll(design.Dots, delegate(Models.Dot _d) { return new KeyValuePair<Dot.Code, Vector3>(_d.Code, _d.Position); }));

			GameObject _instance = Instantiate(Resources.Load("Layouts/Gameplay/readyBox")) as GameObject;
			_instance.name = "ReadyBox";
			_instance.transform.SetParent(Program.GetCanvas().transform, false);

			ReadyBox _readyBox = _instance.AddComponent<ReadyBox>();
			_readyBox.onTerminate = Begin;
			_readyBox.Initialize();
		}

		public override void Begin()
		{
			// First the guide's dialogues, step by step (a tap for the next line)
			if (_guide < design.Guide.steps.Count)
			{
				// Begin calls itself again 0.5 s after each dialogue ends, until the guide runs
				// out. Invoke needs the method name as written. Since DoReset sets _guide to 0, a
				// retry replays the guide.
				View.DialogBox.onEnded = delegate { Invoke("Begin", 0.5f); };
				View.DialogBox.ApplyDialogues(design.Guide.steps[_guide++].dialogues);
				return;
			}

			base.Begin();

			Infobar.Interactable = true;
			Toolbar.Interactable = true;
		}

		public override void Pause()
		{
			base.Pause();

			PuzzlePauseBox _pauseBox = PuzzlePauseBox.Create();
			_pauseBox.transform.SetParent(View.transform, false);

			// The buttons only close the box and queue an action, so that action runs after the
			// box is gone.
			_pauseBox.OnDisposed += delegate { Activate(); };

			_pauseBox.Score = numOfTriangles;
			_pauseBox.BestScore = (History.Find(level.Code) as PuzzleRecord).Step;

			_pauseBox.OnQuitButtonClicked += delegate
			{
				_pauseBox.Close();
				onActivated += Quit;
			};

			_pauseBox.OnResumeButtonClicked += delegate
			{
				_pauseBox.Close();
				onActivated += Resume;
			};

			_pauseBox.OnRetryButtonClicked += delegate
			{
				// When stamina is short, the box stays open and a prompt is shown. Otherwise Price
				// is spent and uploaded before the retry is queued.
				if (!Affordable())
					return;

				PII.Stamina -= Price;
				PII.Sync(SyncDirection.UploadOnly);

				_pauseBox.Close();
				onActivated += Retry;
			};
		}

		public override void GameOver()
		{
			base.GameOver();

			Infobar.Interactable = false;
			Toolbar.Interactable = false;

			// The steps ran out without a clear: settle after 1 s and record nothing.
			if (!IsCleared)
			{
				Invoke("Settlement", 1.0f);
				return;
			}

			GameObject _object = new GameObject("ClearBox");
			_object.transform.SetParent(Program.GetCanvas().transform, false);
			_object.AddComponent<RectTransform>();

			ClearBox _clearBox = _object.AddComponent<ClearBox>();
			// Record runs before Settlement, so the result box sees the new best and the unlocked
			// next level.
			_clearBox.onTerminated = delegate
			{
				Record();
				Settlement();
			};
			_clearBox.Initialize();
		}

		// Records a clear: the fewest steps, and unlocks the next level
		protected void Record()
		{
			PuzzleRecord _record = History.Find(level.Code) as PuzzleRecord;
			// The first clear always stores its step count; after that, only fewer steps do. With
			// a best of 9, a clear in 8 stores 8, and a clear in 10 keeps 9.
			if (!_record.IsCompleted || numOfTriangles < _record.Step)
				_record.Step = numOfTriangles;

			if (!string.IsNullOrEmpty(level.Next))
				History.Find(level.Next).IsUnlocked = true;

			History.Sync(SyncDirection.UploadOnly);
		}

		protected override void Announce()
		{
			PuzzleRecord _record = History.Find(level.Code) as PuzzleRecord;

			PuzzleResultBox _resultBox = PuzzleResultBox.Create();
			_resultBox.transform.SetParent(View.transform, false);

			_resultBox.OnDisposed += delegate { Activate(); };

			_resultBox.Score.text = string.Format("{0} {1}", numOfTriangles, Localization.Get("Gameplay.Step"));
			_resultBox.TrianglePoint.text = trianglePoint.ToString("0");
			// Shows "-" until the level has been cleared once.
			_resultBox.BestScore.text = _record.IsCompleted ? _record.Step.ToString("0") : "-";

			// Stars as the level selection counts them; no stars unless cleared; the next level only once unlocked
			PuzzleRecord _run = new PuzzleRecord();
			// A record that is never stored; it only lets this run's steps go through the same
			// Star rule as the saved best.
			_run.Code = level.Code;
			_run.Step = numOfTriangles;
			_resultBox.NumberOfStars = IsCleared ? _run.Star : 0;
			if (!string.IsNullOrEmpty(level.Next))
				_resultBox.transform.Find<Button>("Window/Content/Footer/Next").interactable = History.Find(level.Next).IsUnlocked;

			HandleExtras(_resultBox);

			_resultBox.OnQuitButtonClicked += delegate
			{
				_resultBox.Close();
				onActivated += Quit;
			};

			_resultBox.OnRetryButtonClicked += delegate
			{
				if (!Affordable())
					return;

				PII.Stamina -= Price;
				PII.Sync(SyncDirection.UploadOnly);

				_resultBox.Close();
				onActivated += Retry;
			};

			_resultBox.OnNextButtonClicked += delegate
			{
				if (!Affordable())
					return;

				_resultBox.Close();
				// Initialize reads Level.Code after the redirect, so the next level loads.
				onActivated += delegate
				{
					PlayerPrefs.SetString("Level.Code", level.Next);
					Program.Redirect(Site.Gameplay_PuzzleMania);
				};
			};
		}

		// the TP of the game, then the result box (again after a lucky draw)
		protected override void Settlement()
		{
			base.Settlement();
			Announce();
		}

		protected void Quit()
		{
			// Home reads AutoRedirect to go on to this arena's menu.
			PlayerPrefs.SetString("AutoRedirect", Menu);
			Program.Redirect(Site.Home);
		}

		private void Activate()
		{
			// The queued actions run once and are then cleared. Because buttons add with +=, two
			// queued before a dispose both run.
			if (onActivated == null)
				return;

			onActivated();
			onActivated = null;
		}

		// Enough stamina for another go (else a prompt)
		private bool Affordable()
		{
			if (PII.Stamina >= Price)
				return true;

			PII.NotEnough(Parameter.Stamina);
			return false;
		}

		// Steps

		protected override void CatchUp(Dot _dot)
		{
			// The snapshot is taken before base.CatchUp, which may swallow dots.
			Board _before = Snapshot();
			int _steps = numOfTriangles;

			base.CatchUp(_dot);

			// No new triangle means no step, and the snapshot is dropped.
			if (numOfTriangles == _steps)
				return;

			_undoable = _before;
			Infobar.SetRemainingTime(RemainingSteps);

			// A clear is checked first, so clearing on the last step still counts as a clear. Zero
			// is never reached with no limit, where RemainingSteps stays -1.
			if (IsCleared || RemainingSteps == 0)
			{
				GameOver();
				return;
			}

			BoosterBox _undo = Toolbar.Find(Booster.Type.Undo);
			// Undo is re-enabled only while its box is still in standby.
			if (_undo.IsStandby)
				_undo.interactable = true;
		}

		protected override IEnumerator DoSwallowUp(Dot _murderer, Dot _victim, float _delay)
		{
			// A killer dot swallowed blows up every dot of its colour
			if (_victim.code == Dot.Code.Killer)
			{
				// Blowups ripple outward: a dot 3 units from the murderer goes after 0.3 s. Dots
				// in the current connection are spared.
				foreach (Dot _d in dots)
				{
					if (_d.code == _murderer.code && _d.IsSwallowable && !_connection.Contains(_d))
						BlowUp(_d, Vector3.Distance(_murderer.transform.position, _d.transform.position) / 10.0f);
				}
			}

			return base.DoSwallowUp(_murderer, _victim, _delay);
		}

		// Undo: the board as before the last step, one step back
		private void Undo()
		{
			// Stops this arena's pending swallows and blowups before the board is replaced.
			StopAllCoroutines();
			Release();

			foreach (Dot _dot in dots)
			{
				if (!_dot.IsReusable)
					_dot.Eliminate();
			}

			Place(_undoable);
			// One step fewer, so RemainingSteps grows by one.
			numOfTriangles--;

			Bonus.Break();
			Combo.Break();
			Infobar.SetRemainingTime(RemainingSteps);
		}

		private Board Snapshot()
		{
			Board _board = new Board();
			foreach (Dot _d in dots)
			{
				// Only Alive and Linked dots are kept; dots already doomed or vanishing are left
				// out.
				if (_d.state == Dot.State.Alive || _d.state == Dot.State.Linked)
					_board.Add(new KeyValuePair<Dot.Code, Vector3>(_d.code, _d.transform.position));
			}
			return _board;
		}

		private void Place(IList<KeyValuePair<Dot.Code, Vector3>> _board)
		{
			for (int i = 0; i < _board.Count; i++)
			{
				// A dead dot is reused when there is one; otherwise a new one is created and added
				// to the pool. Either way, its id is its index on the board.
				Dot _dot = dots.Find(delegate(Dot _d) { return _d.IsReusable; });

				if (_dot == null)
				{
					_dot = CreateDot(i.ToString(), _board[i].Key, _board[i].Value);
					dots.Add(_dot);
				}

				else
				{
					_dot.id = i.ToString();
					_dot.code = _board[i].Key;
					_dot.transform.position = _board[i].Value;
					_dot.Reuse();
				}

				// Each placed dot grows in, and special kinds are traced on the radar.
				_dot.Play();
			}
		}
	}
}
