/*
 * Runs one game on a board of dots: the player links three dots of one colour (wild dots match
 * any), and the triangle they make swallows the dots strictly inside it. Update advances the
 * control and both streaks while playing, and Scan, Grab, Hook and Release are the public entry
 * points for input. CatchUp checks each dot's colour and on the third dot hands over to WindUp,
 * which scores, swallows, clears the corners and extends the combo and bonus streaks. Payoff and
 * Settlement record the game and pay Triangle Points, and the lucky draw can redo that payment
 * with a multiplier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;
using SimpleJSON;
using Oblarel.Triangle.Capture;
using Oblarel.Triangle.Gameplay.Dynamic;
using Oblarel.Triangle.Gameplay.UI;
using Oblarel.Triangle.Net;
using ShowOptions = UnityEngine.Advertisements.ShowOptions;
using ShowResult = UnityEngine.Advertisements.ShowResult;
using Advertisement = UnityEngine.Advertisements.Advertisement;
using UnityAction = UnityEngine.Events.UnityAction;
using PopupBox = Oblarel.Triangle.Common.UI.PopupBox;
using Booster = Oblarel.Triangle.Models.Booster;
using Trait = Oblarel.Triangle.Models.Trait;
using Convert = System.Convert;

namespace Oblarel.Triangle.Gameplay
{
	public abstract class BaseArena : MonoBehaviour
	{
		public enum State
		{
			None,
			Playing,
			Paused,
			Over
		}

		public Program program;
		public Cameraman cameraman;
		public BaseControl control;
		public Operation operation;

		public int width;
		public int height;

		public int score;
		public int numOfTriangles;
		public int bestScore;
		public int trianglePoint;

		// The colour of the link (a wild dot sets none)
		public Dot.Code lastCode = Dot.Code.None;

		public List<Dot> dots;
		public Dictionary<string, ParticleSystem> particles;

		/// <summary>
		/// Only Playing lets Update run the control and the streaks.
		/// </summary>
		protected State _state;
		protected BaseView _view;
		protected List<Dot> _connection;
		protected Streak _bonus;
		protected Streak _combo;
		protected Action onActivated;
		protected Texture2D _thumbnail;

		/// <summary>
		/// The state before Pause, which Resume restores.
		/// </summary>
		private State _lastState;
		/// <summary>
		/// A stretched bar from the last linked dot to the pointer; it is hidden while nothing is
		/// linked.
		/// </summary>
		private Transform _tether;
		/// <summary>
		/// Created on the first Watermark call and reused after that.
		/// </summary>
		private Image _watermark;

		public BaseView View
		{
			get { return _view; }
		}

		public Streak Bonus
		{
			get { return _bonus; }
		}

		public Streak Combo
		{
			get { return _combo; }
		}

		public bool IsPlaying
		{
			get { return _state == State.Playing; }
		}

		protected virtual void Awake()
		{
			program = Program.Instance;
			cameraman = program.cameraman;

			dots = new List<Dot>();
			_connection = new List<Dot>();

			// Bonus: each bonus dot swallowed doubles the score again
			_bonus = new Streak(5.0f);
			// Fires when the first bonus dot is swallowed and the count goes from 0 to 1: the skin
			// switches to Bonus and every dot is re-skinned, and onBreak undoes both.
			_bonus.onBegin += delegate
			{
				Customization.Situation = Situation.Bonus;
				Reform();
				_view.bonusBox.Show();
				_view.particles["SpeedLine"].Play();
			};
			_bonus.onBreak += delegate
			{
				Customization.Situation = Situation.Default;
				Reform();
				_view.bonusBox.Hide();
				_view.particles["SpeedLine"].Stop();
			};

			// Combo: triangles made one after another within the time
			_combo = new Streak(3.0f);
			// Only the counter is cleared here; Update sets the combo timer bar each frame.
			_combo.onBreak += delegate
			{
				_view.comboBox.SetCounter(0);
			};

			particles = new Dictionary<string, ParticleSystem>();
			GameObject _explosion = Instantiate(Resources.Load("ParticleSystems/explosion")) as GameObject;
			_explosion.transform.SetParent(transform, false);
			particles.Add("Explosion", _explosion.GetComponent<ParticleSystem>());

			_tether = (Instantiate(Resources.Load("Predefined/Tether")) as GameObject).transform;
			_tether.SetParent(transform, false);
			_tether.gameObject.SetActive(false);
		}

		public virtual void Initialize()
		{
			Models.BaseLevelDesign _design = LevelDb.Find(PlayerPrefs.GetString("Level.Code")).Design;
			width = _design.Width;
			height = _design.Height;

			// By default the whole board is in view; zoom in or out by half
			Camera _camera = cameraman.camera;
			// Distance at which the whole board fits the vertical field of view: with height 10,
			// width 8, aspect 0.5 and a 60° field, max(10, 16) / (2 × tan 30°) ≈ 13.9.
			float _distance = Mathf.Max(height, width / _camera.aspect) / (2.0f * Mathf.Tan(_camera.fieldOfView * 0.5f * Mathf.Deg2Rad));
			// The box is centred at −distance with a depth equal to the distance, so the camera's
			// z can range from 0.5 to 1.5 times it.
			cameraman.bounds = new Bounds(new Vector3(width / 2.0f, height / 2.0f, -_distance), new Vector3(width, height, _distance));

			// Mode B gets its own control; A and Z both fall to the default.
			switch (Preferences.Instance.controlMode)
			{
				case ControlMode.B:
					control = new StandaloneControlB();
					break;
				default:
					control = new StandaloneControl();
					break;
			}
			control.Initialize(this);

			// Each trait level adds half a second, and negative levels count as 0: level 4 gives 5
			// + 2 = 7 seconds.
			_bonus.duration = 5.0f + Mathf.Max(0.0f, Preferences.Instance.GetTraitLevel(Models.Trait.Type.BonusDuration)) * 0.5f;

			// The stamina of a game (a retry is charged by its caller)
			PII.Stamina -= 1 + PlayerPrefs.GetInt("Gameplay.Difficulty");
			// Stamina was just lowered by 1 plus the stored difficulty, so difficulty 2 costs 3
			// and a stored -1 costs nothing; the new value is uploaded straight away.
			PII.Sync(SyncDirection.UploadOnly);
		}

		public void Reset()
		{
			// Reset runs as a coroutine so that an override of DoReset can spread its work over
			// frames.
			StartCoroutine(DoReset());
		}

		protected virtual IEnumerator DoReset()
		{
			Release();
			operation = Operation.None;
			yield break;
		}

		public virtual void Begin()
		{
			_state = State.Playing;
			AudioPlayer.Play("SFX.GameStart");
		}

		public virtual void Pause()
		{
			// Kept so that Resume restores the state the game had, rather than always Playing.
			_lastState = _state;
			_state = State.Paused;

			// A link half made when pausing is dropped, so the game resumes with no link.
			Release();
			operation = Operation.None;

			// a game left from the pause box keeps its spent boosters spent
			Toolbox.Sync(SyncDirection.UploadOnly);
		}

		public virtual void Resume()
		{
			_state = _lastState;
		}

		public virtual void GameOver()
		{
			_state = State.Over;

			// the result box's replay thumbnail, of the screen's size (the last game's is let go)
			if (_thumbnail != null)
				Destroy(_thumbnail);
			// The previous game's texture is destroyed first, because Unity textures are not freed
			// when their references go.
			_thumbnail = new Texture2D(Screen.width, Screen.height);

			Release();
			operation = Operation.None;

			// Breaking the streaks fires their onBreak, so a running bonus also restores the
			// default skin and stops the speed lines.
			Bonus.Break();
			Combo.Break();
		}

		public void Retry()
		{
			// Stops the ended game's pending swallow, blow-up and watermark coroutines before
			// resetting.
			StopAllCoroutines();
			Reset();
		}

		// Records the game: best score and triangles (here and on the server), and the trials' points
		protected void Payoff()
		{
			Preferences _preferences = Preferences.Instance;

			if (score > _preferences.bestScore)
				_preferences.bestScore = score;
			// Triangles accumulate over games, while the best score only ever rises.
			_preferences.numOfTriangles += numOfTriangles;

			JSONClass _json = new JSONClass();
			// The server gets this game's score but the running total of triangles.
			_json.Add("point", new JSONData(score));
			_json.Add("numOfTriangles", new JSONData(_preferences.numOfTriangles));
			WebClient.Instance.UpdateAccount(System.Text.Encoding.UTF8.GetBytes(_json.ToString()), null, null);

			Scorekeeper.Sync(SyncDirection.UploadOnly);
			Toolbox.Sync(SyncDirection.UploadOnly);
		}

		protected virtual void Settlement()
		{
			// Triangle Point

			float _point = numOfTriangles / 2.0f + score / 200.0f;
			// From 20 triangles and a score of 1000, 10 + 5 = 15 points; trait level 2 adds 10%
			// per level, giving 18; a lucky-draw bonus of 2 then gives 36, floored to an int.
			_point *= 1.0f + Preferences.Instance.GetTraitLevel(Trait.Type.TrianglePointMultiplier) * 0.1f;
			_point *= PlayerPrefs.GetFloat("LuckyDraw.Bonus", 1.0f);

			trianglePoint = Mathf.FloorToInt(_point);
			// The multiplier is removed once it has been read, so it applies to one settlement
			// only.
			PlayerPrefs.DeleteKey("LuckyDraw.Bonus");

			Bank.Deposit(Currency.TrianglePoint, trianglePoint);
			Bank.Sync(SyncDirection.UploadOnly);
		}

		protected virtual void Announce()
		{
		}

		// The result box's Lucky Draw, Watch Replay and Share
		protected void HandleExtras(ResultBox resultBox)
		{
			resultBox.OnWatchReplayButtonClicked += delegate
			{
				Everyplay.PlayLastRecording();
			};

			resultBox.OnShareButtonClicked += delegate
			{
				Everyplay.ShowSharingModal();
			};

			resultBox.OnLuckyDrawButtonClicked += delegate
			{
				// Still On Cool Down?

				bool isCoolingDown = true;

				// Without a stored time the flag stays true, which offers the ad-watching draw; it
				// turns false, offering the paid draw, only when the last free draw was under ten
				// minutes ago.
				if (PlayerPrefs.HasKey("LuckyDraw.Free.DateTime"))
				{
					DateTime now = DateTime.Now;
					// Parsed with the invariant culture, the same culture used when the time is
					// stored after an ad.
					DateTime stamp = Convert.ToDateTime(PlayerPrefs.GetString("LuckyDraw.Free.DateTime"), CultureInfo.InvariantCulture);

					double coolDown = 10.0; // minutes
					double elapsed = now.Subtract(stamp).TotalMinutes;

					if (elapsed <= coolDown)
					{
						Debug.LogFormat("No Free LuckyDraw. Cooldown left: {0} min(s)", coolDown - elapsed);
						isCoolingDown = false;
					}
				}

				// Instantiate Prefab

				PopupBox popupBox = PopupBox.Create();
				popupBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceOverlay).transform, false);

				popupBox.type = PopupBox.Type.Polar;

				// Magical Link

				if (isCoolingDown)
				{
					popupBox.confirm.onClick.AddListener(delegate
					{
						// Set Option

						ShowOptions option = new ShowOptions();
						// Only a finished ad closes the result box, runs the draw and stamps the
						// time; a skipped or failed ad does nothing.
						option.resultCallback = delegate(ShowResult result)
						{
							switch (result)
							{
								case ShowResult.Finished:
									resultBox.Close();

									LuckyDraw();
									PlayerPrefs.SetString("LuckyDraw.Free.DateTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));

									break;
								case ShowResult.Skipped:
									break;
								case ShowResult.Failed:
									break;
							}
						};

						// Show!

						Advertisement.Show(null, option);
					});

					popupBox.SetSubject(Localization.Get("LuckyDraw.Free.Confirmation.Subject"));
					popupBox.SetMessage(string.Format(Localization.Get("LuckyDraw.Free.Confirmation.Message"), 1));
				}

				else
				{
					popupBox.confirm.onClick.AddListener(delegate
					{
						int price = 1;

						if (Bank.GetBalance(Currency.Crystal) >= price)
						{
							// Declared before it is assigned so that the handler can remove itself
							// after the first successful upload.
							UnityAction onUploadSucceed = null;
							onUploadSucceed = delegate
							{
								resultBox.Close();
								LuckyDraw();

								Bank.RemoveEventListener(Bank.EventType.Upload_Success, onUploadSucceed);
							};

							// The draw runs only once the bank reports a successful upload of the
							// withdrawal.
							Bank.AddEventListener(Bank.EventType.Upload_Success, onUploadSucceed);

							Bank.Withdraw(Currency.Crystal, 1);
							Bank.Sync(SyncDirection.UploadOnly);
						}

						else
							Bank.NotEnough(Currency.Crystal);
					});

					popupBox.SetSubject(Localization.Get("LuckyDraw.Payment.Confirmation.Subject"));
					popupBox.SetMessage(string.Format(Localization.Get("LuckyDraw.Payment.Confirmation.Message"), 1));
				}
			};
		}

		protected void LuckyDraw()
		{
			// Each booster is inserted with 0.3, and the point multipliers with 0.05, 0.025 and
			// 0.012, from double to quadruple points.
			Lottery<Prize> lottery = new Lottery<Prize>();
			{
				lottery.Insert(Prize.TP_x2, 0.05f);
				lottery.Insert(Prize.TP_x3, 0.025f);
				lottery.Insert(Prize.TP_x4, 0.012f);

				lottery.Insert(Prize.Booster_Sandglass, 0.3f);
				lottery.Insert(Prize.Booster_Killer, 0.3f);
				lottery.Insert(Prize.Booster_Wild, 0.3f);
			}

			Prize prize = lottery.Result;

			PlayerPrefs.SetInt("LuckyDraw.Prize", (int)prize);

			Debug.LogFormat("[LuckyDraw] Prize: {0}", prize);

			switch (prize)
			{
				case Prize.TP_x2:
					// A multiplier only takes effect when Settlement runs again after the draw
					// screen is disposed.
					PlayerPrefs.SetFloat("LuckyDraw.Bonus", 2.0f);
					break;
				case Prize.TP_x3:
					PlayerPrefs.SetFloat("LuckyDraw.Bonus", 3.0f);
					break;
				case Prize.TP_x4:
					PlayerPrefs.SetFloat("LuckyDraw.Bonus", 4.0f);
					break;
				case Prize.Booster_Sandglass:
					Toolbox.Fill(Booster.Type.Sandglass);
					Toolbox.Sync(SyncDirection.UploadOnly);
					break;
				case Prize.Booster_Killer:
					Toolbox.Fill(Booster.Type.Killer);
					Toolbox.Sync(SyncDirection.UploadOnly);
					break;
				case Prize.Booster_Wild:
					Toolbox.Fill(Booster.Type.Wild);
					Toolbox.Sync(SyncDirection.UploadOnly);
					break;
				case Prize.Crystal_x3:
					Bank.Deposit(Currency.Crystal, 3);
					break;
			}

			UI.LuckyDraw luckyDraw = UI.LuckyDraw.Create();
			luckyDraw.transform.SetParent(Program.GetCanvas().transform, false);

			luckyDraw.Portrait.OnClicked += delegate
			{
				luckyDraw.Draw();
			};

			luckyDraw.OnDisposed += delegate
			{
				// The points paid at game end are taken back and paid again by Settlement, which
				// now reads any multiplier: for a double, 18 go out and 36 come in.
				Bank.Withdraw(Currency.TrianglePoint, trianglePoint);
				Settlement();
			};
		}

		private void Update()
		{
			// Input and timers freeze whenever the state is not Playing.
			if (!IsPlaying)
				return;

			// The control runs before the streaks elapse, so a triangle made this frame refreshes
			// their timers first.
			control.Update();

			_combo.Elapse(Time.deltaTime);
			_bonus.Elapse(Time.deltaTime);

			_view.comboBox.SetTimer(_combo.Ratio);
			// The bonus bar is only fed while a bonus streak is running.
			if (_bonus.count > 0)
				_view.bonusBox.SetTimer(_bonus.Ratio);
		}

		protected virtual void FixedUpdate()
		{
		}

		// Input

		private Vector3 ScreenToBoard(Vector3 _screenPoint)
		{
			Camera _camera = cameraman.camera;
			// Sets the distance from the camera to the z = 0 board plane so the unprojected point
			// lands on the board; z is then zeroed against rounding.
			_screenPoint.z = -_camera.transform.position.z;

			Vector3 _point = _camera.ScreenToWorldPoint(_screenPoint);
			_point.z = 0.0f;

			return _point;
		}

		private Dot Pick()
		{
			Vector3 _point = ScreenToBoard(control.inputPosition);
			// Starts at the dot radius (size 1 with ratio 1.2 gives 0.6) and shrinks to each
			// closer hit, so the nearest dot within reach wins; reusable dots are skipped, and
			// null means no dot was found.
			float _radius = Dot.size / 2.0f * Preferences.Instance.dotSizeRatio;

			Dot _found = null;
			foreach (Dot _d in dots)
			{
				float _distance = Vector3.Distance(_d.transform.position, _point);
				if (_d.IsReusable || _distance > _radius)
					continue;

				_radius = _distance;
				_found = _d;
			}

			return _found;
		}

		public void Scan()
		{
			Dot _dot = Pick();
			// An ineligible or missed dot is ignored here, whereas Grab turns the same case into a
			// gesture.
			if (!IsEligible(_dot))
				return;

			operation = Operation.Link;
			CatchUp(_dot);
		}

		public void Grab()
		{
			Dot _dot = Pick();
			if (!IsEligible(_dot))
			{
				operation = Operation.Gesture;
				return;
			}

			operation = Operation.Link;
			CatchUp(_dot);
		}

		public void Hook()
		{
			if (_connection.Count == 0)
				return;

			// The tether runs from the last linked dot to the pointer: from (0,0) to (3,4) it is
			// centred at (1.5,2), 5 long and turned about 53°.
			Vector3 _from = _connection[_connection.Count - 1].transform.position;
			Vector3 _to = ScreenToBoard(control.inputPosition);
			Vector3 _delta = _to - _from;

			_tether.gameObject.SetActive(true);
			_tether.position = (_from + _to) / 2.0f;
			_tether.localScale = new Vector3(_delta.magnitude, 0.1f, 1.0f);
			_tether.localEulerAngles = new Vector3(0.0f, 0.0f, (float)System.Math.Atan2(_delta.y, _delta.x) * Mathf.Rad2Deg);
		}

		public void Release()
		{
			foreach (Dot _d in _connection)
				_d.Unlink();

			_connection.Clear();
			// Clearing the colour lets the next link start with any colour.
			lastCode = Dot.Code.None;

			_tether.gameObject.SetActive(false);
		}

		// Rules

		protected virtual bool IsEligible(Dot _dot)
		{
			return _dot != null && _dot.IsLinkable;
		}

		protected virtual void CatchUp(Dot _dot)
		{
			// Another colour lets the whole link go
			if (lastCode != Dot.Code.None && _dot.code != Dot.Code.Wild && _dot.code != lastCode)
			{
				// A dot of another colour drops the whole link once the link has a colour; wild
				// dots always pass, and a link of only wild dots has no colour yet.
				AudioPlayer.Play("SFX.Incorrect");
				Release();
				operation = Operation.None;
				return;
			}

			if (_dot.code != Dot.Code.Wild)
				lastCode = _dot.code;

			_dot.Link();
			_connection.Add(_dot);

			// The first two dots play SFX.CatchUp_01 and SFX.CatchUp_02; the third closes a
			// triangle.
			if (_connection.Count < 3)
				AudioPlayer.Play(string.Format("SFX.CatchUp_{0}", _connection.Count.ToString("00")));
			else
				WindUp();
		}

		// A triangle: score, swallow the dots inside, clear its corners, let the link go
		protected void WindUp()
		{
			Vector3 _a = _connection[0].transform.position;
			Vector3 _b = _connection[1].transform.position;
			Vector3 _c = _connection[2].transform.position;
			Vector3 _centroid = Geometry.GetTriangleCentroid(_a, _b, _c);

			OnWindUp();
			numOfTriangles++;

			// The swallowing dot is the first corner that is not wild, or the first corner when
			// all three are wild.
			Dot _murderer = _connection.Find(delegate(Dot _d) { return _d.code != Dot.Code.Wild; }) ?? _connection[0];

			// Corners are excluded, and dots lying on an edge do not count as inside.
			List<Dot> _victims = dots.FindAll(delegate(Dot _d)
			{
				return _d.IsSwallowable && !_connection.Contains(_d) && IsInside(_a, _b, _c, _d.transform.position);
			});

			int _bonuses = 0;
			foreach (Dot _victim in _victims)
			{
				// May have been blown up by a killer dot
				if (!_victim.IsSwallowable)
					continue;

				if (_victim.code == Dot.Code.Bonus)
					_bonuses++;

				// The delay grows by a tenth of a second per unit of distance from the centroid: a
				// dot 5 units away goes after 0.5 s.
				SwallowUp(_murderer, _victim, Vector3.Distance(_centroid, _victim.transform.position) / 10.0f);
			}

			// Corners are eliminated at once, unlike the victims, which wait for their delay.
			foreach (Dot _corner in _connection)
				OnWipeOut(_corner);

			// Combo and bonus count from the next triangle
			_combo.Extend();
			// Extended before the counter is shown, so the first triangle shows 1.
			_view.comboBox.SetCounter(_combo.count);

			// Each bonus dot swallowed extends the bonus once; the first extension from zero fires
			// onBegin and switches to the Bonus skin.
			for (; _bonuses > 0; _bonuses--)
				_bonus.Extend();

			Release();
			operation = Operation.None;
		}

		// Whether p is inside the triangle (not on an edge)
		private static bool IsInside(Vector3 a, Vector3 b, Vector3 c, Vector3 p)
		{
			// Each value is the cross product of an edge with the point, and its sign tells which
			// side of that edge the point is on; the point is inside when all three share a sign,
			// whatever the winding. For a(0,0), b(4,0), c(0,4) and p(1,1) they are 4, 8 and 4, so
			// p is inside; a zero means p is on an edge and fails the test.
			float ab = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
			float bc = (c.x - b.x) * (p.y - b.y) - (c.y - b.y) * (p.x - b.x);
			float ca = (a.x - c.x) * (p.y - c.y) - (a.y - c.y) * (p.x - c.x);
			return (ab > 0.0f && bc > 0.0f && ca > 0.0f) || (ab < 0.0f && bc < 0.0f && ca < 0.0f);
		}

		protected virtual void OnWindUp()
		{
		}

		protected virtual void OnWipeOut(Dot _dot)
		{
			_dot.Eliminate();
		}

		protected void SwallowUp(Dot _murderer, Dot _victim, float _delay)
		{
			// Doom marks the dot at once, while Eliminate waits for the delay.
			_victim.Doom();
			StartCoroutine(DoSwallowUp(_murderer, _victim, _delay));
		}

		protected virtual IEnumerator DoSwallowUp(Dot _murderer, Dot _victim, float _delay)
		{
			yield return new WaitForSeconds(_delay);
			_victim.Eliminate();
		}

		protected void BlowUp(Dot _dot, float _delay)
		{
			_dot.Doom();
			StartCoroutine(DoBlowUp(_dot, _delay));
		}

		protected virtual IEnumerator DoBlowUp(Dot _dot, float _delay)
		{
			yield return new WaitForSeconds(_delay);
			_dot.Eliminate();
		}

		protected Dot CreateDot(string _id, Dot.Code _code, Vector3 _position)
		{
			GameObject _object = Instantiate(Resources.Load("Predefined/Dot")) as GameObject;
			_object.transform.SetParent(transform, false);
			_object.transform.position = _position;

			Dot _dot = _object.AddComponent<Dot>();
			_dot.id = _id;
			_dot.code = _code;
			// Reform comes after id and code are set, so the dot takes the skin of its code.
			_dot.Reform();

			return _dot;
		}

		// View

		// Fades a large picture in under the board, and out after duration seconds
		protected void Watermark(Sprite _sprite, Color _color, Tone _tone, float _duration)
		{
			if (_watermark == null)
			{
				GameObject _object = new GameObject("Watermark");
				_object.transform.SetParent(_view.transform, false);
				// Made the first sibling so it is drawn behind the rest of the view.
				_object.transform.SetAsFirstSibling();

				RectTransform _rect = _object.AddComponent<RectTransform>();
				_rect.SetAnchor(Anchor.FULL);
				_rect.SetMargin(0.0f, 0.0f, 0.0f, 0.0f);

				_watermark = _object.AddComponent<Image>();
				// One material is fetched or stored under a fixed key, so later watermarks reuse
				// it.
				_watermark.material = ResourceManager.Instance.GetOrInsert<Material>("UI.Watermark@Material", Instantiate(Resources.Load("Materials/Sprites-Default")));
				_watermark.material.renderQueue = RenderQueue.Get("UI.Watermark");
			}

			_watermark.sprite = _sprite;
			_watermark.color = _color;
			// Jumps straight to 0.5 for Intense and 0.2 otherwise, with no fade-in.
			_watermark.CrossFadeAlpha(_tone == Tone.Intense ? 0.5f : 0.2f, 0.0f, false);

			// Restarting by name drops the earlier watermark's pending fade, so the new one gets
			// its full duration.
			StopCoroutine("FadeWatermark");
			StartCoroutine("FadeWatermark", _duration);
		}

		private IEnumerator FadeWatermark(float _duration)
		{
			yield return new WaitForSeconds(_duration);
			// Fades out over half a second.
			_watermark.CrossFadeAlpha(0.0f, 0.5f, false);
		}

		public virtual void Reform()
		{
			foreach (Dot _d in dots)
				_d.Reform();
		}
	}
}
