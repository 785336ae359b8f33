/*
 * Runs a timed mode of the arena. A grid of rooms records which cell each dot occupies, a clock
 * advanced in FixedUpdate ends the round, and three boosters change play. Awake builds the view
 * and wires its buttons, and Initialize sizes the rooms before calling Reset. The DoReset
 * coroutine clears the round, refills about 60% of the rooms and shows a ready box whose end calls
 * Begin. When time runs out, GameOver shows a times-up box, then Payoff and Settlement run, and
 * Announce shows the result once the Bank upload succeeds. Every scored removal frees the dot's
 * room and spawns a replacement through WaitAndSpawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using B2Engine;
using Oblarel.Triangle.Gameplay.Dynamic;
using Oblarel.Triangle.Gameplay.UI;
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Net;
using UnityEvent = UnityEngine.Events.UnityEvent;
using Image = UnityEngine.UI.Image;
using Random = UnityEngine.Random;
using Booster = Oblarel.Triangle.Models.Booster;
using Trait = Oblarel.Triangle.Models.Trait;
using Convert = System.Convert;

namespace Oblarel.Triangle.Gameplay
{
	public class TimeArena : BaseArena
	{
		/// <summary>
		/// One Room per grid cell (width * height). Index i maps to column i % width and row i /
		/// width. A dot's id is checked in when it spawns and checked out when it is removed.
		/// </summary>
		public Room[] rooms;

		/// <summary>
		/// Seconds of arena time elapsed in the round. TimeFlow advances it by fixedDeltaTime *
		/// timeScale, so it stops while not playing.
		/// </summary>
		public float time;
		/// <summary>
		/// Starts at 60 plus the ExtraTime trait level, and each Sandglass adds 10.
		/// </summary>
		public float timeLimit;
		/// <summary>
		/// 1 normally and 0.2 while Scouter runs, which slows both the clock and Countdown.
		/// </summary>
		public float timeScale;

		/// <summary>
		/// The Killer or Wild booster armed and waiting for a tap, otherwise None. Sandglass is
		/// applied at once and never stays here.
		/// </summary>
		public Booster.Type booster = Booster.Type.None;

		/// <summary>
		/// Floored, so with timeLimit 62 and time 3.4 it gives floor(58.6) = 58. It can become
		/// negative.
		/// </summary>
		public float RemainingTime
		{
			get { return Mathf.Floor(timeLimit - time); }
		}

		/// <summary>
		/// True while Killer or Wild is armed. This switches both IsEligible and CatchUp to scout
		/// behaviour.
		/// </summary>
		public bool IsScout
		{
			get { return booster != Booster.Type.None; }
		}

		public new TimeView View
		{
			get { return _view as TimeView; }
		}

		public TimeInfobar Infobar
		{
			get { return View.Infobar; }
		}

		public Toolbar Toolbar
		{
			get { return View.Toolbar; }
		}

		/// <summary>
		/// The view is parented to the shared canvas, not to this object, so it must be destroyed
		/// here or it would outlive the arena.
		/// </summary>
		private void OnDestroy()
		{
			Destroy(_view.gameObject);
		}

		protected override void Awake()
		{
			base.Awake();

			// Infobar and Toolbar are read through View, so the view must exist before the click
			// handlers below are attached.
			_view = TimeView.Create();
			// Passing false keeps the view's local layout instead of its world position when it
			// moves under the canvas.
			_view.transform.SetParent(Program.GetCanvas().transform, false);

			Infobar.OnClicked += delegate(object sender, EventArgs e)
			{
				Pause();
			};

			Toolbar.Find(Booster.Type.Sandglass).OnClicked += delegate(object sender, EventArgs e)
			{
				ActivateBooster(Booster.Type.Sandglass);
			};

			Toolbar.Find(Booster.Type.Killer).OnClicked += delegate(object sender, EventArgs e)
			{
				ActivateBooster(Booster.Type.Killer);
			};

			Toolbar.Find(Booster.Type.Wild).OnClicked += delegate(object sender, EventArgs e)
			{
				ActivateBooster(Booster.Type.Wild);
			};
		}

		public override void Initialize()
		{
			base.Initialize();

			// Rooms are built before Reset because the refill in DoReset spawns into them.
			int _length = width * height;
			rooms = new Room[_length];

			for (int i = 0; i < _length; i++)
				rooms[i] = new Room();

			Reset();

			// While a bonus runs, booster boxes that are not yet activated are disabled, and
			// onBreak enables them again. Activated boxes are skipped by both handlers, so spent
			// boosters stay disabled.
			_bonus.onBegin += delegate
			{
				Booster.Type[] types =
				{

					Booster.Type.Sandglass,
					Booster.Type.Killer,
					Booster.Type.Wild
				};

				for (int i = 0; i < types.Length; i++)
				{
					BoosterBox boosterBox = Toolbar.Find(types[i]);
					if (boosterBox.IsActivated)
						continue;

					boosterBox.interactable = false;
				}
			};

			_bonus.onBreak += delegate
			{
				Booster.Type[] types =
				{

					Booster.Type.Sandglass,
					Booster.Type.Killer,
					Booster.Type.Wild
				};

				for (int i = 0; i < types.Length; i++)
				{
					BoosterBox boosterBox = Toolbar.Find(types[i]);
					if (boosterBox.IsActivated)
						continue;

					boosterBox.interactable = true;
				}
			};
		}

		protected override IEnumerator DoReset()
		{
			// Waits for the base reset coroutine to finish before clearing this mode's state.
			yield return StartCoroutine(base.DoReset());

			cameraman.MovePosition(cameraman.bounds.center);

			Release();

			_state = State.None;
			operation = Operation.None;

			// Input stays off until Begin runs after the ready box closes.
			Infobar.Interactable = false;
			Toolbar.Interactable = false;

			// Initialize Variables

			control.ResetInput();

			// Breaking bonus and combo makes their counts, which multiply every score, start
			// fresh.
			Bonus.Break();
			Combo.Break();

			score = 0;
			numOfTriangles = 0;

			lastCode = Dot.Code.None;

			time = 0.0f;
			timeLimit = 60.0f;
			// For example, an ExtraTime level of 3 gives a 63 second limit.
			timeLimit += Preferences.Instance.GetTraitLevel(Trait.Type.ExtraTime) * 1.0f;
			timeScale = 1.0f;

			booster = Booster.Type.None;

			Infobar.SetRemainingTime(RemainingTime);
			Infobar.SetScore(score);

			Booster.Type[] types =
			{

				Booster.Type.Sandglass,
				Booster.Type.Killer,
				Booster.Type.Wild
			};

			for (int i = 0; i < types.Length; i++)
			{
				BoosterBox boosterBox = Toolbar.Find(types[i]);

				// A box is ready only if the Toolbox still holds that booster. Otherwise it is
				// marked Activated and disabled, which also makes the bonus handlers leave it
				// alone.
				if (Toolbox.Exists(types[i]))
				{
					boosterBox.state = BoosterBox.State.Standby;
					boosterBox.interactable = true;
				}

				else
				{
					boosterBox.state = BoosterBox.State.Activated;
					boosterBox.interactable = false;
				}
			}

			Customization.Situation = Situation.Default;
			Reform();

			// Dots that are not already reusable are eliminated before the board is refilled.
			foreach (Dot _dot in dots)
			{
				if (_dot.IsReusable)
					continue;

				_dot.Eliminate();
			}

			// Fill Rooms Animation

			yield return new WaitForSeconds(1.0f);

			// Moves the camera back to z -10 while the board fills, and returns it to 0
			// afterwards.
			iTween.MoveTo(cameraman.camera.gameObject, iTween.Hash("z", -10.0f, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));

			// Rooms are emptied before spawning so occupancy starts clean.
			Array.ForEach(rooms, delegate(Room _r)
			{
				_r.Empty();
			});

			// With 80 rooms this gives 48 dots and a delay of 0.25 / 48 ≈ 0.0052 s between spawns,
			// so the fill takes about a quarter second. If fewer than two rooms exist, _length is
			// 0 and the loop never runs.
			int _length = Mathf.FloorToInt(rooms.Length * 0.6f);
			float _delay = 0.25f / _length;

			for (int i = 0; i < _length; i++)
			{
				Spawn();

				yield return new WaitForSeconds(_delay);
			}

			yield return new WaitForSeconds(0.25f);

			iTween.MoveTo(cameraman.camera.gameObject, iTween.Hash("z", 0.0f, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));

			GameObject instance = Instantiate(Resources.Load("Layouts/Gameplay/readyBox")) as GameObject;
			instance.name = "ReadyBox";

			instance.transform.SetParent(Program.GetCanvas().transform, false);

			ReadyBox readyBox = instance.AddComponent<ReadyBox>();
			// Closing the ready box leads to OnReadyBoxTerminated, which starts play.
			readyBox.onTerminate = OnReadyBoxTerminated;
			readyBox.Initialize();
		}

		protected void OnReadyBoxTerminated()
		{
			Debug.Log(string.Format("OnReadyBoxTerminated ({0})", name));

			Begin();
		}

		public override void Begin()
		{
			base.Begin();

			Infobar.Interactable = true;
			Toolbar.Interactable = true;
		}

		/// <summary>
		/// Each button closes the box and queues an action on onActivated. OnDisposed runs the
		/// queued action once and clears it, so quitting, resuming or retrying happens only after
		/// the box is gone.
		/// </summary>
		public override void Pause()
		{
			base.Pause();

			// Instantiate Prefab

			PauseBox pauseBox = TimePauseBox.Create();
			pauseBox.transform.SetParent(View.transform, false);

			// Actions

			pauseBox.OnDisposed += delegate(object sender, EventArgs e)
			{
				if (onActivated != null)
				{
					onActivated();
					onActivated = null;
				}
			};

			pauseBox.Score = score;
			pauseBox.BestScore = Preferences.Instance.bestScore;

			pauseBox.OnQuitButtonClicked += delegate(object sender, EventArgs e)
			{
				pauseBox.Close();

				onActivated += delegate
				{
					// Stores a preference before redirecting home.
					PlayerPrefs.SetString("AutoRedirect", "TimeAttack");
					Program.Redirect(Site.Home);
				};
			};

			pauseBox.OnResumeButtonClicked += delegate(object sender, EventArgs e)
			{
				pauseBox.Close();
				onActivated += Resume;
			};

			pauseBox.OnRetryButtonClicked += delegate(object sender, EventArgs e)
			{
				// Retrying costs 1 stamina plus the difficulty level, so difficulty 2 costs 3.
				// When stamina is short, the box stays open and the shortage is reported.
				int _price = 1 + PlayerPrefs.GetInt("Gameplay.Difficulty");

				if (PII.Stamina < _price)
					PII.NotEnough(Parameter.Stamina);

				else
				{
					PII.Stamina -= _price;
					PII.Sync(SyncDirection.UploadOnly);

					pauseBox.Close();
					onActivated += Retry;
				}
			};
		}

		public override void Resume()
		{
			base.Resume();
		}

		public override void GameOver()
		{
			base.GameOver();
			// TimesUp is called after the base game-over handling.
			TimesUp();
		}

		/// <summary>
		/// Requests the player's own time-attack leaderboard entry and sets bestScore from its
		/// point on success. On error, a popup offers a retry that resends the same request.
		/// onCompleted removes the loading box, which is assigned in onBegan. Announce is
		/// registered for the next Bank upload success before base.Settlement runs.
		/// </summary>
		protected override void Settlement()
		{
			Canvas canvas = Program.GetCanvas();
			LoadingBox loadingBox = null;

			WebRequest request = WebRequest.Create(WebRequest.Method.GET, WebRequest.Type.Leaderboard_TimeAttack_Self_All);

			request.onBegan += delegate
			{
				Transform _transform = canvas.transform.AddChild(Resources.Load("Layouts/Common/loadingBox"));

				loadingBox = _transform.gameObject.AddComponent<LoadingBox>();
				loadingBox.SetProcess(Localization.Get("Connection.Request"));
				loadingBox.SetMessage(string.Empty);
			};

			request.onSucceed += delegate
			{
				UserData userData = new UserData();
				userData.FromJsonOverwrite(request.response);

				bestScore = userData.point;
			};

			request.onError += delegate
			{
				Transform _transform = canvas.transform.AddChild(Resources.Load("Layouts/Common/popupBox"));

				PopupBox popupBox = _transform.gameObject.AddComponent<PopupBox>();
				popupBox.type = PopupBox.Type.Confirm;
				popupBox.Initialize();

				popupBox.confirm.onClick.AddListener(delegate
				{
					request.Retry();
				});

				popupBox.SetSubject(Localization.Get("Connection.Error.Subject"));
				popupBox.SetMessage(string.Format(Localization.Get("Connection.Error.Message"), request.error));
			};

			request.onCompleted += delegate
			{
				loadingBox.Eliminate();
			};

			WebClient.Send(request);

			Bank.AddEventListener(Bank.EventType.Upload_Success, Announce);

			base.Settlement();
		}

		/// <summary>
		/// Uses the same queued-action pattern as Pause. It unregisters itself at the end, so one
		/// settlement shows one result box.
		/// </summary>
		protected override void Announce()
		{
			TimeResultBox resultBox = TimeResultBox.Create();
			resultBox.transform.SetParent(View.transform, false);

			// Actions

			resultBox.OnDisposed += delegate
			{
				if (onActivated != null)
				{
					onActivated();
					onActivated = null;
				}
			};

			resultBox.Score.text = score.ToString("0");
			resultBox.TrianglePoint.text = trianglePoint.ToString("0");
			resultBox.BestScore.text = bestScore.ToString("0");

			HandleExtras(resultBox);

			resultBox.OnQuitButtonClicked += delegate
			{
				resultBox.Close();

				onActivated += delegate
				{
					Program.Redirect(Site.Home);
				};
			};

			resultBox.OnRetryButtonClicked += delegate
			{
				int _price = 1 + PlayerPrefs.GetInt("Gameplay.Difficulty");

				if (PII.Stamina < _price)
					PII.NotEnough(Parameter.Stamina);

				else
				{
					PII.Stamina -= _price;
					PII.Sync(SyncDirection.UploadOnly);

					resultBox.Close();
					onActivated += Retry;
				}
			};

			// The recorded thumbnail is shown only when the recording preference is 1.
			if (PlayerPrefs.GetInt("Everyplay.Recording.Enabled") == 1)
				resultBox.SetThumbnail(_thumbnail);

			Achievements.Instance.Refresh(true);

			Bank.RemoveEventListener(Bank.EventType.Upload_Success, Announce);
		}

		/// <summary>
		/// The clock runs only while playing, so pausing or ending the round freezes time.
		/// </summary>
		protected override void FixedUpdate()
		{
			if (!IsPlaying)
				return;

			TimeFlow();
		}

		/// <summary>
		/// Floored remaining time is compared before and after the step, so the infobar updates
		/// once per whole second. For example, time 53.99 gives 6, and after a step to 54.01 it
		/// gives 5, which also starts Countdown. The round ends once RemainingTime is 0 or less,
		/// meaning under one second is left: with a 60 second limit that happens at time 59.01.
		/// </summary>
		private void TimeFlow()
		{
			float lastRemainingTime = Mathf.Floor(RemainingTime);
			time += Time.fixedDeltaTime * timeScale;
			float currRemainingTime = Mathf.Floor(RemainingTime);

			if (lastRemainingTime != currRemainingTime)
			{
				Infobar.SetRemainingTime(RemainingTime, true);

				if (currRemainingTime == 5.0f)
					StartCoroutine(Countdown());
			}

			if (RemainingTime > 0.0f)
				return;

			Debug.Log("Gameover");
			GameOver();
		}

		private void TimesUp()
		{
			// New Game Object

			GameObject gameObject = new GameObject();
			gameObject.name = "PauseBox";

			gameObject.transform.SetParent(Program.GetCanvas().transform, false);

			gameObject.AddComponent<RectTransform>();
			TimesUpBox timesUpBox = gameObject.AddComponent<TimesUpBox>();

			// Actions

			timesUpBox.onTerminate = delegate()
			{
				Payoff();
				Settlement();
			};

			timesUpBox.Initialize();

			// Alarm!

			AudioPlayer.Play("SFX.Alarm");
		}

		/// <summary>
		/// Ticks every 0.25 s and shows a watermark with a heartbeat every 1 s, both measured in
		/// arena time. It therefore slows under Scouter and halts while paused. Both markers start
		/// at the current time, so the first tick fires on the next advance. The loop ends when
		/// RemainingTime rises above 5, for example after a Sandglass, and the next drop to 5
		/// starts it again.
		/// </summary>
		private IEnumerator Countdown()
		{
			float _nextTickTock = time;
			float _nextCount = time;

			while (RemainingTime <= 5.0f)
			{
				if (IsPlaying)
				{
					if (time > _nextTickTock)
					{
						_nextTickTock += 0.25f;
						AudioPlayer.Play("SFX.Tick");
					}

					if (time > _nextCount)
					{
						_nextCount += 1.0f;

						string key = string.Empty;

						switch (Mathf.FloorToInt(RemainingTime))
						{
							case 5:
								key = "Watermark.Five";
								break;
							case 4:
								key = "Watermark.Four";
								break;
							case 3:
								key = "Watermark.Three";
								break;
							case 2:
								key = "Watermark.Two";
								break;
							case 1:
								key = "Watermark.One";
								break;
						}

						ImageData imageData = Customization.GetGraphical(key) as ImageData;
						Watermark(imageData.sprite, imageData.color, Tone.None, 0.0f);

						AudioPlayer.Play("SFX.Heartbeat");
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// Scout mode accepts any interchangeable dot, while normal play accepts only linkable
		/// dots.
		/// </summary>
		protected override bool IsEligible(Dot _dot)
		{
			// Return False
			// =============
			// 1. Out Of Bounds Exception (Dot == null)

			if (_dot == null)
				return false;

			// Return True

			if (IsScout)
			{
				// a. [Booster Activated] Dot Is Not Anchor

				if (!_dot.IsInterchangeable)
					return false;
			}

			else
			{
				// b. [Booster Not Activated] Dot Is Not Linkable

				if (!_dot.IsLinkable)
					return false;
			}

			return true;
		}

		/// <summary>
		/// In scout mode, a tap turns the dot into a Killer or Wild dot instead of linking it. It
		/// spends the booster from the Toolbox, records the trial point, and clears booster, which
		/// also ends the Scouter loop.
		/// </summary>
		protected override void CatchUp(Dot _dot)
		{
			// In Scout Mode?

			if (IsScout)
			{
				Dot.Code code = Dot.Code.None;

				switch (booster)
				{
					case Booster.Type.Killer:
						code = Dot.Code.Killer;

						Toolbox.Deplete(Booster.Type.Killer);
						Scorekeeper.GainPoint(Trial.Type.Time_Killer);

						break;

					case Booster.Type.Wild:
						code = Dot.Code.Wild;

						Toolbox.Deplete(Booster.Type.Wild);
						Scorekeeper.GainPoint(Trial.Type.Time_Wild);

						break;

					default:
						Debug.LogError(string.Format("Bug: Dot.Code.{0} is not available to interchange! (Impossible to happen!)", code.ToString()));

						break;
				}

				Interchange(_dot, code);

				booster = Booster.Type.None;
				control.ResetInput();
			}

			// Normal

			else
				base.CatchUp(_dot);
		}

		public void Interchange(Dot _victim, Dot.Code _code)
		{
			Debug.Log("Interchange.");
			StartCoroutine(DoInterchange(_victim, _code));
		}

		/// <summary>
		/// The victim's id and position are read before Eliminate. The new dot reuses that id, so
		/// the room that held the victim still records it correctly, and rooms are not touched
		/// here. A reusable pooled dot is preferred over creating one.
		/// </summary>
		private IEnumerator DoInterchange(Dot _victim, Dot.Code _code)
		{
			// Get Position

			string _id = _victim.id;
			Vector3 _position = _victim.transform.position;

			// Eliminate

			_victim.Eliminate();
			AudioPlayer.Play("SFX.Interchange");

			yield return new WaitForSeconds(0.5f);

			// Create New One 
			// (( Must Reactivate Existed One If Possible ))

			Debug.LogFormat("CreateDot (Code: {0}, Position: {1})", _code, _position);

			Dot _dot = dots.Find(delegate(Dot _d)
			{
				return _d.IsReusable;
			});

			if (_dot == null)
			{
				_dot = CreateDot(_id, _code, _position);
				dots.Add(_dot);
			}

			else
			{
				_dot.id = _id;
				_dot.code = _code;
				_dot.transform.position = _position;

				_dot.Reuse();
			}

			// Play!

			_dot.Play();
		}

		/// <summary>
		/// Points are 100 × (1 + p²/1000) × (1 + combo) × 2^bonus, where p is the triangle area as
		/// a percentage of width * height. For example, on an 80-area board a triangle of area 20
		/// gives p = 25, so 100 × 1.625 = 162.5. Combo 1 doubles that to 325, and bonus 1 doubles
		/// it to 650, which adds 650, shakes the camera and shows COOL.
		/// </summary>
		protected override void OnWindUp()
		{
			// Calculate Score

			float _area = Geometry.CalculateTriangleArea(_connection[0].transform.position, _connection[1].transform.position, _connection[2].transform.position);
			float _ratio = _area / (width * height);

			float _percentage = _ratio * 100.0f;
			float _additional = Mathf.Pow(_percentage, 2.0f) / 1000.0f;

			float _point = 100.0f;
			_point *= 1.0f + _additional;
			_point *= 1.0f + Combo.count;
			_point *= Mathf.Pow(2.0f, Bonus.count);

			score += Mathf.FloorToInt(_point);
			Infobar.SetScore(score, true);

			// Remark Factors

			string remark;

			if (Combo.count > 0)
			{
				remark = string.Format("COMBO {0}x", (1.0f + Combo.count).ToString("0.0"));
				_view.scoreChart.Remark(remark, 1.0f);
			}

			// The AREA remark appears only when p exceeds 10.
			if (_additional > 0.1f)
			{
				remark = string.Format("AREA {0}x", (1.0f + _additional).ToString("0.0"));
				_view.scoreChart.Remark(remark, 1.0f);
			}

			if (Bonus.count > 0)
			{
				remark = string.Format("BONUS {0}x", Mathf.Pow(2.0f, Bonus.count).ToString("0.0"));
				_view.scoreChart.Remark(remark, 1.0f);
			}

			// Show Score

			Vector2 _centroid = Geometry.GetTriangleCentroid(_connection[0].transform.position, _connection[1].transform.position, _connection[2].transform.position);
			Vector3 _viewportPoint = cameraman.camera.WorldToViewportPoint(new Vector3(_centroid.x, _centroid.y, 0.0f));

			_view.ShowScore(_viewportPoint + new Vector3(0.0f, 0.01f, 0.0f), _point);

			// Any Combo?

			if (_point > 250.0f)
				cameraman.Shake(0.5f);

			if (_point > 1000.0f)
				_view.Belaud(_viewportPoint - new Vector3(0.0f, 0.01f, 0.0f), "PERFECT", Mastermind.color);

			else if (_point > 750.0f)
				_view.Belaud(_viewportPoint - new Vector3(0.0f, 0.01f, 0.0f), "EXCELLENT", Mastermind.color);

			else if (_point > 500.0f)
				_view.Belaud(_viewportPoint - new Vector3(0.0f, 0.01f, 0.0f), "COOL", Mastermind.color);

			else if (_point > 250.0f)
				_view.Belaud(_viewportPoint - new Vector3(0.0f, 0.01f, 0.0f), "NICE", Mastermind.color);

			// Any Luck?

			Randomizer _randomizer = new Randomizer();

			float _probability = 0.03f;
			// Each special dot has a 3% base chance raised 5% per trait level, so level 4 gives
			// 0.03 × 1.2 = 0.036.
			_probability *= 1.0f + Preferences.Instance.GetTraitLevel(Trait.Type.BonusChance) * 0.05f;
			_randomizer.Add(Dot.Code.Bonus, _probability);

			_probability = 0.03f;
			_probability *= 1.0f + Preferences.Instance.GetTraitLevel(Trait.Type.KillerChance) * 0.05f;
			_randomizer.Add(Dot.Code.Killer, _probability);

			_probability = 0.03f;
			_probability *= 1.0f + Preferences.Instance.GetTraitLevel(Trait.Type.WildChance) * 0.05f;
			_randomizer.Add(Dot.Code.Wild, _probability);

			// When the randomizer yields no value, -1 is cast to a code.
			Dot.Code code = (Dot.Code)(_randomizer.value ?? -1);

			// Spawn Other Dot

			Vector3 _boundSize = new Vector3(width - 2, height - 2, 0.0f);
			Vector3 _boundCenter = new Vector3(width, height, 0.0f) / 2;
			Bounds _bounds = new Bounds(_boundCenter, _boundSize);

			if (code != Dot.Code.None)
				Spawn(code, _bounds);
		}

		/// <summary>
		/// Frees the dot's room and queues a replacement before eliminating the dot, which keeps
		/// the dot count steady.
		/// </summary>
		protected override void OnWipeOut(Dot _dot)
		{
			Room _room = Array.Find(rooms, delegate(Room _r)
			{
				return _r.Contains(_dot.id);
			});

			_room.CheckOut(_dot.id);
			Spawn();

			_dot.Eliminate();
		}

		/// <summary>
		/// The room is freed and a replacement spawned at once, and the score uses the OnWindUp
		/// formula. A Killer victim also blows up every swallowable dot sharing the murderer's code
		/// that is not in the current connection. Each blast waits distance / 10, so a dot 15 units
		/// away explodes after 1.5 s, which makes the explosions ripple outward.
		/// </summary>
		protected override IEnumerator DoSwallowUp(Dot _murderer, Dot _victim, float _delay)
		{
			Room _room = Array.Find(rooms, delegate(Room _r)
			{
				return _r.Contains(_victim.id);
			});

			_room.CheckOut(_victim.id);
			Spawn(0.0f);

			float _area = Geometry.CalculateTriangleArea(_connection[0].transform.position, _connection[1].transform.position, _connection[2].transform.position);
			float _ratio = _area / (width * height);

			float _percentage = _ratio * 100.0f;
			float _additional = Mathf.Pow(_percentage, 2.0f) / 1000.0f;

			float _point = 100.0f;
			_point *= 1.0f + _additional;
			_point *= 1.0f + Combo.count;
			_point *= Mathf.Pow(2.0f, Bonus.count);

			score += Mathf.FloorToInt(_point);
			Infobar.SetScore(score, true);

			switch (_victim.code)
			{
				case Dot.Code.Killer:

					List<Dot> list = dots.FindAll(delegate(Dot _d)
					{
						return _d.code == _murderer.code;
					});

					foreach (Dot _d in list)
					{
						if (_connection.Exists(delegate(Dot d) { return d == _d; }))
							continue;

						if (!_d.IsSwallowable)
							continue;

						float distance = Vector3.Distance(_murderer.transform.position, _d.transform.position);
						BlowUp(_d, distance / 10.0f);
					}

					break;

				default:
					break;
			}

			yield return new WaitForSeconds(_delay);

			// Eliminate

			_victim.Eliminate();

			// Show Score

			Vector3 _viewportPoint = cameraman.camera.WorldToViewportPoint(_victim.transform.position);
			_view.ShowScore(_viewportPoint, _point);
		}

		/// <summary>
		/// Uses the same room and score bookkeeping as DoSwallowUp. The score comes from the
		/// current connection's triangle, so each blown dot earns that triangle's points.
		/// </summary>
		protected override IEnumerator DoBlowUp(Dot _dot, float _delay)
		{
			Room _room = Array.Find(rooms, delegate(Room _r)
			{
				return _r.Contains(_dot.id);
			});

			_room.CheckOut(_dot.id);
			Spawn();

			float _area = Geometry.CalculateTriangleArea(_connection[0].transform.position, _connection[1].transform.position, _connection[2].transform.position);
			float _ratio = _area / (width * height);

			float _percentage = _ratio * 100.0f;
			float _additional = Mathf.Pow(_percentage, 2.0f) / 1000.0f;

			float _point = 100.0f;
			_point *= 1.0f + _additional;
			_point *= 1.0f + Combo.count;
			_point *= Mathf.Pow(2.0f, Bonus.count);

			score += Mathf.FloorToInt(_point);
			Infobar.SetScore(score, true);

			yield return new WaitForSeconds(_delay);

			particles["Explosion"].Emit(_dot.transform.position, Vector3.zero, 2.0f, 0.45f, Color.white);

			_dot.Eliminate();

			Vector3 _viewportPoint = cameraman.camera.WorldToViewportPoint(_dot.transform.position);
			_view.ShowScore(_viewportPoint, _point);

			// Random.Range with ints excludes 5, so the sound is picked from Explosion_01 to
			// Explosion_04.
			AudioPlayer.Play(string.Format("SFX.Explosion_{0}", Random.Range(1, 5).ToString("00")));
		}

		/// <summary>
		/// A room is eligible when it is available and its center lies inside _bounds. For example,
		/// with width 8, index 19 is column 3 and row 2, so its center is x = 3.5 × Room.width and
		/// y = 2.5 × Room.height. When no room qualifies, a random room is used regardless of
		/// occupancy.
		/// </summary>
		private IEnumerator WaitAndSpawn(Dot.Code _code, Bounds _bounds, float _waitTime)
		{
			yield return new WaitForSeconds(_waitTime);

			// For Avoiding No Space

			List<int> _eligibles = new List<int>();

			int _length = rooms.Length;

			for (int i = 0; i < _length; i++)
			{
				if (!rooms[i].isAvailable)
					continue;

				Vector3 _point = Vector3.zero;
				_point.x = Mathf.Floor(i % width) * Room.width;
				_point.y = Mathf.Floor(i / width) * Room.height;
				_point.x += Room.width / 2.0f;
				_point.y += Room.height / 2.0f;

				if (!_bounds.Contains(_point))
					continue;

				_eligibles.Add(i);
			}

			// Select Room
			// (( Don't Send Error Even There is No Space ))

			int _index;

			if (_eligibles.Count == 0)
			{
				Debug.LogWarning("No More Space!");
				_index = Random.Range(0, rooms.Length);
			}

			else
				_index = _eligibles[Random.Range(0, _eligibles.Count)];

			Room _chosen = rooms[_index];

			// Get Position Of Chosen Room

			Vector3 _position = Vector3.zero;
			_position.x = Mathf.Floor(_index % width) * Room.width;
			_position.y = Mathf.Floor(_index / width) * Room.height;
			_position.x += Room.width / 2.0f;
			_position.y += Room.height / 2.0f;

			// Generate Guid

			Guid _guid = Guid.NewGuid();
			// The id is the Base64 form of the 16 GUID bytes.
			string _id = Convert.ToBase64String(_guid.ToByteArray());

			// Create Dot On Chosen Position

			Vector3 _offset = Random.insideUnitCircle * (Room.width / 2.0f) * 0.9f;
			_position += _offset;

			Debug.Log(string.Format("Create Dot (Position: {0}, Code: {1})", _position, _code));

			Dot _dot = dots.Find(delegate(Dot _d)
			{
				return _d.IsReusable;
			});

			if (_dot == null)
			{
				_dot = CreateDot(_id, _code, _position);
				dots.Add(_dot);
			}

			else
			{
				_dot.id = _id;
				_dot.code = _code;
				_dot.transform.position = _position;

				_dot.Reuse();
			}

			_dot.Play();

			// Set Room As Full

			_chosen.CheckIn(_id);
		}

		/// <summary>
		/// Picks one of the five regular codes at random and spawns it anywhere on the board, using
		/// bounds centered at (width / 2, height / 2) with size width × height.
		/// </summary>
		public void Spawn(float _delay = 0.0f)
		{
			Dot.Code[] selections =
			{

				Dot.Code.Regular_A,
				Dot.Code.Regular_B,
				Dot.Code.Regular_C,
				Dot.Code.Regular_D,
				Dot.Code.Regular_E
			};

			int index = Random.Range(0, selections.Length);

			Vector3 _boundSize = new Vector3(width, height, 0.0f);
			Vector3 _boundCenter = new Vector3(width, height, 0.0f) / 2;
			Bounds _bounds = new Bounds(_boundCenter, _boundSize);

			Spawn(selections[index], _bounds, _delay);
		}

		public void Spawn(Bounds _bounds, float _delay = 0f)
		{
			Dot.Code[] selections =
			{

				Dot.Code.Regular_A,
				Dot.Code.Regular_B,
				Dot.Code.Regular_C,
				Dot.Code.Regular_D,
				Dot.Code.Regular_E
			};

			int index = Random.Range(0, selections.Length);

			Spawn(selections[index], _bounds, _delay);
		}

		public void Spawn(Dot.Code _code, float _delay = 0.0f)
		{
			Vector3 _boundSize = new Vector3(width, height, 0.0f);
			Vector3 _boundCenter = new Vector3(width, height, 0.0f) / 2;
			Bounds _bounds = new Bounds(_boundCenter, _boundSize);

			Spawn(_code, _bounds, _delay);
		}

		/// <summary>
		/// Every overload ends here, and the actual placement happens later in the WaitAndSpawn
		/// coroutine.
		/// </summary>
		public void Spawn(Dot.Code _code, Bounds _bounds, float _delay = 0.0f)
		{
			StartCoroutine(WaitAndSpawn(_code, _bounds, _delay));
		}

		public void ActivateBooster(Booster.Type type)
		{
			switch (type)
			{
				case Booster.Type.Sandglass:

					// Clearing booster also ends a running Scouter, because IsScout becomes false.
					booster = Booster.Type.None;

					Toolbox.Deplete(Booster.Type.Sandglass);
					Scorekeeper.GainPoint(Trial.Type.Time_Sandglass, 1);

					timeLimit += 10.0f;
					Infobar.SetRemainingTime(RemainingTime);

					break;

				case Booster.Type.Killer:
				case Booster.Type.Wild:

					// Arms Killer or Wild for a 10 second scout window that CatchUp consumes on
					// the next tap.
					booster = type;

					float _duration = 10.0f;
					StartCoroutine(Scouter(_duration));

					break;
			}

			// Watermark

			string key = string.Format("Watermark.{0}", type.ToString());
			ImageData imageData = Customization.GetGraphical(key) as ImageData;
			Watermark(imageData.sprite, imageData.color, Tone.Intense, 1.0f);

			// Cooldown

			{
				Booster.Type[] types =
				{

					Booster.Type.Sandglass,
					Booster.Type.Killer,
					Booster.Type.Wild
				};

				// The two other boosters go on a 5 second cooldown, and the chosen one does not.
				for (int i = 0; i < types.Length; i++)
				{
					if (types[i] == type)
						continue;

					float _cooldown = 5.0f;
					Toolbar.Find(types[i]).Cooldown(_cooldown);
				}
			}

		}

		/// <summary>
		/// Counts the duration in real deltaTime, and only while playing. Meanwhile timeScale 0.2
		/// runs the round clock five times slower, so a full 10 second scout uses about 2 s of
		/// round time. It ends early when booster is cleared, then restores the default speed and
		/// visuals.
		/// </summary>
		private IEnumerator Scouter(float _duration)
		{
			float _counter = _duration;

			Debug.Log("Scout Start.");

			timeScale = 0.2f;
			Customization.Situation = Situation.Slow;
			Reform();

			while (_counter > 0.0f && IsScout)
			{
				if (IsPlaying)
					_counter -= Time.deltaTime;

				yield return null;
			}

			Debug.Log("Scout Over.");

			timeScale = 1.0f;
			Customization.Situation = Situation.Default;
			Reform();

			booster = Booster.Type.None;
		}

		/// <summary>
		/// The base reform runs first so the view can follow the current Customization.Situation.
		/// </summary>
		public override void Reform()
		{
			base.Reform();
			_view.Reform();
		}
	}
}
