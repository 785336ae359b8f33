/*
 * Runs the home screen. Start builds the dashboard, banner ads, title bar and status bar. It wires
 * dashboard widgets and status bar clicks to popups or to Redirect(Subsite), then shows the
 * GameMode section and calls Return. Redirect(Subsite) hides the home chrome, waits, and builds
 * the chosen subsite view; most of those views call Return when closed. Return either follows a
 * stored "AutoRedirect" key or runs Retuner, which restores the chrome, the Gift cooldown state
 * and the notice check. Timestamps and flags shared between methods live in PlayerPrefs.
 * FixedUpdate tilts the camera from the accelerometer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;

using Oblarel.Triangle;
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Capture;
using Oblarel.Triangle.Net;
using Oblarel.Triangle.General.UI.ThemeGallery;
using Oblarel.Triangle.General.UI.Customize;

using HtmlAgilityPack;

using System.Xml;
using System.IO;

namespace Oblarel.Triangle.General.UI
{
public class Home : ViewBackup {

	/// <summary>
	/// Components cached under "Root@&lt;Type&gt;" keys; Awake adds only the root CanvasGroup,
	/// which Fade and Fader read back.
	/// </summary>
	Dictionary<string, Component> _components;
	/// <summary>
	/// Keeps at most one running coroutine per key; Show and Hide stop and remove the "Fade" entry
	/// before adding a new one, since Dictionary.Add throws on a duplicate key.
	/// </summary>
	Dictionary<string, IEnumerator> _routines;

    /// <summary>
    /// Last Section passed to Redirect(Section); Retuner reads it to rebuild the title text after a
    /// subsite closes.
    /// </summary>
    public Section section;
    public Dashboard _dashboard;
    private Titlebar _titlebar;
    public BannerAds bannerAds;
    private StatusBar _statusBar;
    private bool _awaked;

    public Program program
    {
        get { return parent as Program; }
    }

    public Cameraman cameraman
    {
        get { return program.cameraman; }
    }

    /// <summary>
    /// Looked up by the "Complex" key and cast with as, so it is null if the entry is missing or of
    /// another type.
    /// </summary>
    public Complex complex
    {
        get { return program.elements["Complex"] as Complex; }
    }

    protected override void Awake ()
    {
        base.Awake();

        // Created here in Awake, before Start runs, because Show in Start already uses _routines
        // and the root CanvasGroup.
        _components = new Dictionary<string, Component>();
        _components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());

        _routines = new Dictionary<string, IEnumerator>();
    }

	void Update ()
	{
        // Each release of Escape adds a new quit-confirmation popup; the application quits only
        // from its affirmative button.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            var popupBox = this.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            popupBox.type = PopupBox.Type.Polar;
            popupBox.Initialize();
            popupBox.SetSubject(Localization.Get("Application.Quit.Subject"));
            popupBox.SetMessage(Localization.Get("Application.Quit.Message"));
            popupBox.affirmative.onClick.AddListener(() =>
            {
                Application.Quit();
			});
        }
    }

    protected void FixedUpdate()
    {
        // Runs in the fixed step because Cinematography scales its motion by Time.fixedDeltaTime.
        Cinematography();
    }

    protected void Cinematography ()
    {
        Vector3 acceleration = Input.acceleration;
        // Clamping tilt to ±0.5 caps the target angles below at ±10° pitch and ±15° yaw.
        acceleration.x = Mathf.Clamp(acceleration.x, -0.5f, 0.5f);
        acceleration.y = Mathf.Clamp(acceleration.y, -0.5f, 0.5f);

        // Example: acceleration.y = -0.3 gives angle.x = 0.3 × 2 × 10 = 6°, and acceleration.x =
        // 0.5 gives angle.y = 0.5 × 2 × 15 = 15°.
        Vector2 angle = new Vector2(-acceleration.y, acceleration.x) * 2f;
        angle.x *= 10f;
        angle.y *= 15f;

        Vector2 angularDisplacement = Vector2.zero;
        // DeltaAngle returns the shortest signed gap in -180..180, so the camera never swings the
        // long way round across 0/360.
        angularDisplacement.x = Mathf.DeltaAngle(cameraman.transform.eulerAngles.x, angle.x);
        angularDisplacement.y = Mathf.DeltaAngle(cameraman.transform.eulerAngles.y, angle.y);
        // The gap is scaled by 5 per second. At a 0.02 s step, a 6° gap moves 6 × 5 × 0.02 = 0.6°
        // this step, so the camera eases toward the target instead of snapping. Z stays untouched
        // because the Vector2 casts to a Vector3 with z = 0.
        angularDisplacement *= 5f;
        cameraman.transform.eulerAngles += (Vector3)angularDisplacement * Time.fixedDeltaTime;

        Vector3 forward = new Vector3(0, 0, 100);
        // This places the camera 100 units behind the point (0,0,100) along its own forward axis,
        // so it orbits that point and keeps facing it.
        forward += cameraman.transform.forward * -100;
        cameraman.transform.position = forward;
    }

    IEnumerator Start () {
        SetupCameraman();

        // The dashboard must exist before the widget lookups below; a widget name missing from
        // Widgets throws KeyNotFoundException.
        _dashboard = Dashboard.Create();
		_dashboard.transform.SetParent(transform, false);
        _dashboard.parent = this;

        CreateBannerAds();

        _titlebar = Titlebar.Create();
		_titlebar.transform.SetParent(transform, false);

		_statusBar = StatusBar.Create();
		_statusBar.transform.SetParent(transform, false);

        Show();

        _dashboard.Widgets["News"].onClick.AddListener(() =>
        {
            Redirect(Subsite.BulletinBoard);
		});

        _dashboard.Widgets["Gift"].onClick.AddListener(() =>
        {
            var popupBox = PopupBox.Create();
            popupBox.transform.SetParent(transform, false);
            popupBox.type = PopupBox.Type.Polar;
            popupBox.SetSubject(Localization.Get("Advertisement.Periodical.AskForWatchingAds.Subject"));
            popupBox.SetMessage(Localization.Get("Advertisement.Periodical.AskForWatchingAds.Message"));
            // The affirmative button only starts PeriodicalVideo, which still enforces the
            // 10-minute cooldown itself.
            popupBox.affirmative.onClick.AddListener(PeriodicalVideo);
		});

        _dashboard.Widgets["Recorder"].onClick.AddListener(() =>
        {      
            // Only a stored 1 counts as on; a missing key reads as 0 (off). The value is flipped,
            // the checkmark shows the new state, and the new state is written back.
            bool isRecordingEnabled = PlayerPrefs.GetInt("Everyplay.Recording.Enabled") == 1;
            var checkmark = _dashboard.Widgets["Recorder"].transform.Find("Checkmark");
            isRecordingEnabled = !isRecordingEnabled;
            checkmark.gameObject.SetActive(isRecordingEnabled);
            PlayerPrefs.SetInt("Everyplay.Recording.Enabled", isRecordingEnabled ? 1 : 0);
            Debug.LogFormat("[PlayerPrefs] Everyplay.Recording.Enabled: {0}", isRecordingEnabled ? "1 (TRUE)" : "0 (FALSE)");           
        });
        
        _dashboard.Widgets["Trials"].onClick.AddListener(() =>
        {
            Redirect(Subsite.Trials);
		});

        _dashboard.Widgets["Settings"].onClick.AddListener(() =>
        {
            Redirect(Subsite.Settings);
		});

        _dashboard.Widgets["Premium"].onClick.AddListener(()=>
        {
            Redirect(Subsite.Premium);
		});

		_statusBar.OnStaminaClicked += (sender, e)=>
        {
            OnStaiminaClicked();
		};

		_statusBar.OnCrystalClicked += (sender, e)=>
        {
            OnCrystalClicked();
		};

        // Defers the first Redirect and Return until the end of this frame, after the views
        // created above have run through it once.
        yield return new WaitForEndOfFrame();
        // Sets section before Return, because the Retuner that Return starts titles the bar from
        // it.
        Redirect(Section.GameMode);
        Return();
	}

	void OnStaiminaClicked () {
		// Nothing happens at full stamina; otherwise a refill costs 1 crystal, the same number
		// shown in the message.
		if (PII.Stamina >= PII.MaxStamina) {
			return;
		}

		var popupBox = PopupBox.Create();
		popupBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceOverlay).transform, false);
		popupBox.type = PopupBox.Type.Polar;
		popupBox.SetSubject(Localization.Get("Stamina.Refill.Subject"));
		popupBox.SetMessage(string.Format(Localization.Get("Stamina.Refill.Message"), 1));
		popupBox.affirmative.onClick.AddListener(()=>{
			var cost = 1;
			if (Bank.GetBalance(Currency.Crystal) >= cost) {
                // Declared null first so the lambda can refer to itself. After the first upload
                // success it sets stamina to max, uploads it, and removes this exact delegate, so
                // the refill applies once.
                UnityAction onUploadSucceed = null;
                onUploadSucceed = ()=>{
                    PII.Stamina = PII.MaxStamina;
                    PII.Sync(SyncDirection.UploadOnly);
                    Bank.RemoveEventListener(Bank.EventType.Upload_Success, onUploadSucceed);
                };
                // Registered before the withdrawal and upload start, so it is already listening
                // when the upload success event is raised.
                Bank.AddEventListener(Bank.EventType.Upload_Success, onUploadSucceed);
                Bank.Withdraw(Currency.Crystal, cost);
                Bank.Sync(SyncDirection.UploadOnly);
			}
			else {
				Bank.NotEnough(Currency.Crystal);
			}
		});
	}

    /// <summary>
    /// Stores "Premium" under "AutoRedirect" and reloads the home site; Return later parses that
    /// string into Subsite.Premium, opens it and deletes the key.
    /// </summary>
    void OnCrystalClicked()
    {
        var popupBox = PopupBox.Create();
        popupBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceOverlay).transform, false);
        popupBox.type = PopupBox.Type.Polar;
        popupBox.SetSubject(Localization.Get("Rundown.Redirect.Subject"));
        popupBox.SetMessage(string.Format(Localization.Get("Rundown.Redirect.Message"), Localization.Get("Home.Premium")));
        popupBox.affirmative.onClick.AddListener(()=>{
            PlayerPrefs.SetString("AutoRedirect", "Premium");
            Program.Redirect(Site.Home);
        });
	}

    void SetupCameraman()
    {
        // Zero-size bounds at the origin; Cinematography then overwrites the camera position every
        // fixed step.
        cameraman.bounds = new Bounds(Vector3.zero, Vector3.zero);        
        cameraman.MovePosition(Vector3.zero);
    }

	void PeriodicalVideo () {
        // The timestamp is written by HandleShowResult with the invariant culture and parsed the
        // same way, so it reads back the same on any device locale.
        var hasData = PlayerPrefs.HasKey("PeriodicalVideo.DateTime");
        if (hasData)
        {
            var now = System.DateTime.Now;
            var last = System.Convert.ToDateTime(PlayerPrefs.GetString("PeriodicalVideo.DateTime"), System.Globalization.CultureInfo.InvariantCulture);
            var cooldown = 10d;
            var minute = now.Subtract(last).TotalMinutes;
            // Example: last video 4 minutes ago gives minute = 4 ≤ 10, so it logs 6 minutes left
            // and shows no ad.
            if (minute <= cooldown)
            {
                Debug.LogFormat("No Periodical Video. Cooldown left: {0} min(s)", cooldown - minute);
                return;
            }            
        }
        
        ShowOptions options = new ShowOptions
        {
          resultCallback = HandleShowResult
        };

        Advertisement.Show(null, options);
    }

    /// <summary>
    /// Only a finished ad pays out. Skipped, failed or other results leave the Gift widget
    /// untouched, so it can be tried again.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        Debug.LogFormat("[Advertisement] {0}", result);

        switch (result)
        {
            case ShowResult.Finished:
                // Disables Gift and starts the 10-minute cooldown through the timestamp below;
                // Retuner re-enables Gift once that time has passed.
                _dashboard.Widgets["Gift"].interactable = false;
                _dashboard.Widgets["Gift"].Incaution();

                Bank.Deposit(Currency.TrianglePoint, 250);
                Bank.Sync(SyncDirection.UploadOnly);
                // OnTransactionSucceed removes itself when it runs, so each reward shows one
                // popup.
                Bank.AddEventListener(Bank.EventType.Upload_Success, OnTransactionSucceed);

                PlayerPrefs.SetString("PeriodicalVideo.DateTime", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
            default:
                break;
        }
    }

    void OnTransactionSucceed()
    {
        var popupBox = PopupBox.Create();
        popupBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceOverlay).transform, false);
        popupBox.type = PopupBox.Type.Confirm;
        popupBox.SetSubject(Localization.Get("Advertisement.Periodical.Rewarded.Subject"));
        popupBox.SetMessage(
            string.Format(Localization.Get("Advertisement.Periodical.Rewarded.Message"),
            250,
            10));

        Bank.RemoveEventListener(Bank.EventType.Upload_Success, OnTransactionSucceed);
    }

    void CreateBannerAds()
    {
        var prefab = Resources.Load("Layouts/General/bannerAds");
        // The local gameObject hides Component.gameObject, and the local bannerAds hides the
        // field, hence the this. assignment below; the hash code makes each instance's name
        // distinct.
        var gameObject = Instantiate(prefab) as GameObject;
        gameObject.name = string.Format("BannerAds ({0})",
            gameObject.GetHashCode());
        gameObject.transform.SetParent(transform, false);
        var bannerAds = gameObject.AddComponent<BannerAds>();
        bannerAds.parent = this;
        this.bannerAds = bannerAds;

    }
    
    #region Animation

    [ContextMenu("Show")]
	public void Show () {
		// Stops any fade still running, so two coroutines never write alpha at once; the new one
		// is stored under the same key so Hide can stop it.
		foreach (var key in new string[] { "Fade" }) {
			if (_routines.ContainsKey(key)) {
				StopCoroutine(_routines[key]);
				_routines.Remove(key);
			}
		}

		// Fades the root CanvasGroup to fully visible over 0.5 s.
		_routines.Add("Fade", Fader(1f, 0.5f));
        StartCoroutine(_routines["Fade"]);
    }
    
    [ContextMenu("Hide")]
	public void Hide () {
		foreach (var key in new string[] { "Fade" }) {
			if (_routines.ContainsKey(key)) {
				StopCoroutine(_routines[key]);
				_routines.Remove(key);
			}
		}

		// Fades the root CanvasGroup to fully transparent over 0.5 s.
		_routines.Add("Fade", Fader(0f, 0.5f));
        StartCoroutine(_routines["Fade"]);
    }

	void Fade (float value) {
		(_components["Root@CanvasGroup"] as CanvasGroup).alpha = value;
	}

	IEnumerator Fader (float value, float duration) {
		// Starts from the current alpha, so a fade interrupted halfway continues from where it was
		// instead of jumping.
		var from = (_components["Root@CanvasGroup"] as CanvasGroup).alpha;
		var to = value;
		var time = 0f;

		// Each frame passes the elapsed time, start, target and duration to Linear; at 60 fps a
		// 0.5 s fade takes about 30 iterations.
		while(time <= duration) {
			time += Time.deltaTime;

			Fade(B2Engine.Math.Linear(time, from, to, duration));
			yield return new WaitForEndOfFrame();
		}
	}

	void Translate (Vector3 value) {
		var target = (_components["Root@RectTransform"] as RectTransform);
		target.anchoredPosition3D = value;
	}

	IEnumerator Translater (Vector3 value, float duration) {
		// Works like Fader, but applies EaseOutQuad to the anchored position.
		var from = (_components["Root@RectTransform"] as RectTransform).anchoredPosition3D;
		var to = value;
		var time = 0f;

		while(time <= duration) {
			time += Time.deltaTime;

			Translate(B2Engine.Math.EaseOutQuad(time, from, to, duration));
			yield return new WaitForEndOfFrame();
		}
	}

	#endregion
	
	public void Redirect (Section section) {
        this.section = section;
        // Example: Section.GameMode looks up the localization key "Home.GameMode".
        var key = string.Format("Home.{0}", section.ToString());
        _titlebar.Subject.text = Localization.Get(key);
        complex.Redirect(section);
	}

    public void Redirect(Subsite site)
    {
        // Returns immediately; the view is built only after Redirector's 0.5 s wait.
        StartCoroutine(Redirector(site));
    }

    IEnumerator Redirector (Subsite site) {
        // Releases assets no longer referenced before the next view's prefab is loaded.
        Resources.UnloadUnusedAssets();

        _statusBar.Hide();
        _titlebar.Hide();

        _dashboard.Hide();
        bannerAds.Hide();
        complex.Hide();
        // Waits 0.5 s, the same length as Home's own fades, before building the next view.
        yield return new WaitForSeconds(0.5f);

        Component view = null;
        switch (site) {
            case Subsite.Title:
                view = this.AddChild<Title>(Resources.Load("Layouts/General/title"));
                (view as Title).Initialize();
			break;
            case Subsite.TimeAttack:
                // The mode is stored before the view opens; singleplayer then needs at least 1
                // stamina and fixes difficulty 0 and level code "TIME-DEFAULT" before loading
                // gameplay.
                PlayerPrefs.SetInt("Gameplay.Mode", (int)Gameplay.Mode.Time);
                view = TimeAttack.Create();
                view.transform.SetParent(transform, false);
                (view as TimeAttack).OnSingleplayerButtonClicked += (sender, e) =>
                {                                           
                    if (PII.Stamina < 1)
                    {
                        PII.NotEnough(Parameter.Stamina);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("Gameplay.Difficulty", 0);
                        PlayerPrefs.SetString("Level.Code", "TIME-DEFAULT");
                        Program.Redirect(Site.Gameplay_TimeAttack);
                    }                  
                };
                (view as TimeAttack).OnBackButtonClicked += (sender, e) => {
                    (sender as TimeAttack).Close();
                    Return();
                };
            break;
            case Subsite.PuzzleMania:
                PlayerPrefs.SetInt("Gameplay.Mode", (int)Gameplay.Mode.Puzzle);
                view = PuzzleMania.Create();
                view.transform.SetParent(transform, false);
                (view as PuzzleMania).OnNormalButtonClicked += (sender, e) => {
                    (sender as PuzzleMania).Close();
                    // Each difficulty button closes the menu, stores its difficulty and reopens
                    // the level selection through Redirect.
                    PlayerPrefs.SetInt("Gameplay.Difficulty", (int)Gameplay.Difficulty.Normal);
                    Redirect(Subsite.PuzzleMania_LevelSelection);
                };
                (view as PuzzleMania).OnAdvanceButtonClicked += (sender, e) => {
                    (sender as PuzzleMania).Close();
                    PlayerPrefs.SetInt("Gameplay.Difficulty", (int)Gameplay.Difficulty.Advance);
                    Redirect(Subsite.PuzzleMania_LevelSelection);
                };
                (view as PuzzleMania).OnExpertButtonClicked += (sender, e) =>
                {
                    (sender as PuzzleMania).Close();
                    PlayerPrefs.SetInt("Gameplay.Difficulty", (int)Gameplay.Difficulty.Expert);
                    Redirect(Subsite.PuzzleMania_LevelSelection);
                };
                (view as PuzzleMania).OnBackButtonClicked += (sender, e) => {
                    (sender as PuzzleMania).Close();
                    Return();
                };
            break;
            case Subsite.PuzzleMania_LevelSelection:
                view = LevelSelection.Create();
                view.transform.SetParent(transform, false);
                (view as LevelSelection).OnLevelSelected += (sender, e) =>
                {
                    // Cost grows with the difficulty's enum value; for example, a value of 2 costs
                    // 1 + 2 = 3 stamina.
                    int amountOfStamina = 1 + (int)e.Difficulty;
                    if (PII.Stamina < amountOfStamina)
                    {
                        PII.NotEnough(Parameter.Stamina);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("Gameplay.Difficulty", (int)e.Difficulty);
                        PlayerPrefs.SetString("Level.Code", e.Code);
                        Program.Redirect(Site.Gameplay_PuzzleMania);
                    }      
                };
                (view as LevelSelection).OnBackButtonClicked += (sender, e) =>
                {
                    (sender as LevelSelection).Close();
                    // Back from level selection goes to the PuzzleMania menu, not to home.
                    Redirect(Subsite.PuzzleMania);
                };
            break;
			case Subsite.Trials:
				view = Trials.Create();
				view.transform.SetParent(transform, false);
				(view as Trials).OnBackButtonClicked += (sender, e) => {
					(sender as Trials).Close();
					Return();
				};
			break;
			case Subsite.BulletinBoard:
				// This and the following prefab-loaded views register no back handler here.
				view = this.AddChild<BulletinBoard>(Resources.Load("Layouts/General/bulletinBoard"));
				(view as BulletinBoard).Initialize();
			break;
			case Subsite.Traits:
				view = this.AddChild<Traits>(Resources.Load("Layouts/General/traits"));
				(view as Traits).Initialize();
			break;
			case Subsite.Boosters:
				view = this.AddChild<Boosters>(Resources.Load("Layouts/General/boosters"));
				(view as Boosters).Initialize();
			break;
#region Gallery
            case Subsite.Gallery:
                view = this.AddChild<MainGalleryView>(Resources.Load("Layouts/General/ThemeGallery/gallery"));
                (view as MainGalleryView).Initialize();
			break;
#endregion
#region Customize
            case Subsite.Customize:
                view = this.AddChild<MainView>(Resources.Load("Layouts/General/Customize/mainView"));
                (view as MainView).Initialize();
			break;
#endregion
            case Subsite.TopPlayers:
                view = this.AddChild<TopPlayers>(Resources.Load("Layouts/General/topPlayers"));
                (view as TopPlayers).Initialize();
			break;
#region HitChart
			case Subsite.VisualHitChart:
				// The visual and auditory charts load the same layout and are both initialized
				// through the HitChart type.
				view = this.AddChild<VisualHitChart>(Resources.Load("Layouts/General/hitChart"));
				(view as HitChart).Initialize();
			break;
			case Subsite.AuditoryHitChart:
				view = this.AddChild<AuditoryHitChart>(Resources.Load("Layouts/General/hitChart"));
				(view as HitChart).Initialize();
			break;
#endregion
            case Subsite.About:
				view = this.AddChild<About>(Resources.Load("Layouts/General/about"));
				(view as About).Initialize();
			break;
            case Subsite.Settings:
                view = this.AddChild<Settings>(Resources.Load("Layouts/General/settings"));
                (view as Settings).Initialize();
			break;
            case Subsite.Tutorial :
                view = this.AddChild<Tutorial>(Resources.Load("Layouts/General/tutorial"));
                (view as Tutorial).Initialize();
			break;
            case Subsite.Premium:
                view = Premium.Create();
                view.transform.SetParent(transform, false);
                (view as Premium).OnBackButtonClicked += (sender, e) =>
                {
                    (sender as Premium).Close();
                    Return();
                };
            break;
        }

        // First sibling draws first, so the new view renders behind the dashboard, bars and popups
        // that are later children of Home.
        view.transform.SetAsFirstSibling();
        // The title screen keeps the chrome hidden and starts looped title music only if it is not
        // already playing.
        if (site == Subsite.Title)
        {
            if (!AudioPlayer.IsPlaying("BGM.Title"))
            {
                AudioPlayer.Play("BGM.Title", true);
            }
        }
        else
        {
            _statusBar.Show();

            // Example: Subsite.Trials looks up the localization key "Home.Trials".
            var _key = string.Format("Home.{0}", site.ToString());
            _titlebar.Subject.text = Localization.Get(_key);
            _titlebar.Show();
            
            // A missing key reads as 0 and allows the interstitial; any nonzero value skips it.
            int hasAds = PlayerPrefs.GetInt("NoAds", 0);
            if (hasAds==0)
            {
                EnforcedInterstitial();
            }
            
        }
    }

    /// <summary>
    /// Shows an interstitial unless the stored timestamp is at most 7 minutes old. Example: 10
    /// minutes ago gives 10 &gt; 7, so it shows; 5 minutes ago logs 2 minutes left.
    /// </summary>
    void EnforcedInterstitial()
    {
        var hasData = PlayerPrefs.HasKey("EnforcedInterstitial.DateTime");
        if (hasData)
        {
            var now = System.DateTime.Now;
            var last = System.Convert.ToDateTime(PlayerPrefs.GetString("EnforcedInterstitial.DateTime"), System.Globalization.CultureInfo.InvariantCulture);
            var cooldown = 7d;
            var minute = now.Subtract(last).TotalMinutes;
            if (minute <= cooldown)
            {
                Debug.LogFormat("No Enforced Interstitial. Cooldown left: {0} min(s)", cooldown - minute);
                return;
            }
        }

        AdMob.Show(Ad.Type.Interstitial);
    }

    public void Return () {
        var hasKey = PlayerPrefs.HasKey("AutoRedirect");
        if (hasKey) {
            // Enum.Parse throws ArgumentException if the stored string is not a Subsite name. The
            // key is deleted right after Redirect only starts its coroutine, so it is gone before
            // the view is built.
            var site = (Subsite)System.Enum.Parse(typeof(Subsite), PlayerPrefs.GetString("AutoRedirect"));
            Redirect(site);
            PlayerPrefs.DeleteKey("AutoRedirect");
        }
        else {
            StartCoroutine(Retuner());

            // Either answer clears IsNovice, so the tutorial prompt appears only while it is 1.
            var isNovice = PlayerPrefs.GetInt("IsNovice") == 1;
            if (isNovice) {
                var popupBox = this.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
                popupBox.type = PopupBox.Type.Polar;
                popupBox.Initialize();
                popupBox.SetSubject(Localization.Get("Tutorial.AskForTutorial.Subject"));
                popupBox.SetMessage(Localization.Get("Tutorial.AskForTutorial.Message"));
                popupBox.affirmative.onClick.AddListener(() => {
                    Redirect(Subsite.Tutorial);
                    PlayerPrefs.SetInt("IsNovice", 0);
                });
                popupBox.negative.onClick.AddListener(() => {
                    PlayerPrefs.SetInt("IsNovice", 0);
                });
            }
            
        }
    }

    IEnumerator Retuner () {
        Debug.Log("[Home] Retuner");
        // Hides the bars for the same 0.5 s used by Redirector, then retitles them from section
        // while they are hidden.
        _statusBar.Hide();
        _titlebar.Hide();
        yield return new WaitForSeconds(0.5f);

        var _key = string.Format("Home.{0}", section.ToString());
        _titlebar.Subject.text = Localization.Get(_key);

        // Stops title music and starts looped home music only if it is not already playing.
        AudioPlayer.Stop("BGM.Title");
        if (!AudioPlayer.IsPlaying("BGM.Home"))
        {
            AudioPlayer.Play("BGM.Home", true);
        }

        _statusBar.Show();
        _titlebar.Show();
        _dashboard.Show();
        bannerAds.Show();
        complex.Show();

        var interactable = true;

        // Gift is enabled when there is no timestamp or at least 10 minutes have passed. Example:
        // 12 minutes gives true, so it is also flagged with Caution.
        var hasData = PlayerPrefs.HasKey("PeriodicalVideo.DateTime");
        if (hasData)
        {
            var now = System.DateTime.Now;
            var last = System.Convert.ToDateTime(PlayerPrefs.GetString("PeriodicalVideo.DateTime"), System.Globalization.CultureInfo.InvariantCulture);
            var cooldown = 10d;
            var minute = now.Subtract(last).TotalMinutes;
            interactable = minute >= cooldown;  
        }

        if (interactable)
        {
            _dashboard.Widgets["Gift"].Caution();
        }

        _dashboard.Widgets["Gift"].interactable = interactable;

        // Notices are fetched only when both flags are 0. DontShowUntilQuit is set to 1 first, so
        // later Returns skip the fetch while it stays 1. The yield waits for RequestNotices to
        // finish.
        var isNewDay = PlayerPrefs.GetInt("NoticeBoard.DontShowAgainToday") == 0;
        var isAskForBulletinBoard = PlayerPrefs.GetInt("NoticeBoard.DontShowUntilQuit") == 0;
        if (isNewDay && isAskForBulletinBoard)
        {
            PlayerPrefs.SetInt("NoticeBoard.DontShowUntilQuit", 1);
            yield return StartCoroutine(RequestNotices());
        }

    }

	IEnumerator RequestNotices () {
        var loadingBox = LoadingBox.Create();
        loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
        loadingBox.SetProcess(Localization.Get("Connection.Request"));
        loadingBox.SetMessage(string.Empty);

        var language = (Language)Preferences.Instance.language;
        // Chinese maps to "zh"; every other language falls back to "en".
        var languageCode = 
            (language == Language.Chinese) ? 
                "zh" : 
                "en";
        var url = string.Format("https://notices.example/category/notices/feed/?tag={0}", languageCode);
        var www = new WWW(url);
		// Suspends until the request completes; the loading box is then removed whether it
		// succeeded or not.
		yield return www;

        loadingBox.Eliminate();

        bool hasNotice = false;
        using (XmlReader reader = XmlReader.Create(new StringReader(www.text)))
        {
            // Short-circuit order means the reader is only advanced when there is no error and the
            // text is non-empty; one "item" element in the feed is enough to show the board.
            if (string.IsNullOrEmpty(www.error) && www.text.Length > 0 && reader.ReadToFollowing("item"))
            {
                hasNotice = true;
            }
        }

        if (hasNotice)
        {
            var prefab = Resources.Load("Layouts/General/noticeBoard");
            var gameObject = Instantiate(prefab) as GameObject;
            gameObject.name = string.Format("NoticeBoard ({0})", gameObject.GetHashCode());
            gameObject.transform.SetParent(transform, false);
            var noticeBoard = gameObject.AddComponent<NoticeBoard>();
            noticeBoard.parent = this;
            noticeBoard.Initialize();

            // When the board closes, its checkbox is stored as DontShowAgainToday, which Retuner
            // checks before fetching again.
            noticeBoard.onTerminated = ()=>{
                var isOn = noticeBoard.dontShowAgainToday.isOn;
                PlayerPrefs.SetInt("NoticeBoard.DontShowAgainToday", isOn ? 1 : 0);
                Debug.LogFormat("[PlayerPrefs] NoticeBoard.DontShowAgainToday: {0}",
                    isOn ? "1 (TRUE)" : "0 (FALSE)");
            };
        }
	}
}
}
