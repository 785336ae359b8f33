/*
 * Runs the title screen: on Start it fades the view in, spins in the three logo fragments, slides
 * the logo up, fades in the credit and version labels, then pulses the tap-to-start text and makes
 * the canvas group interactable. A tap on the hitbox passes through ordered gates: a remote
 * version check, then authentication, which steps through register, data migration, rename and
 * login. Each asynchronous step's success handler calls back into Authenticate or OnClicked, so
 * one tap can move through every gate. PlayerPrefs keys such as IsDataMigrated and IsRenamed
 * record progress between steps and across restarts. Once past all gates, the tap starts download
 * syncs, removes this view and returns to the Home parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;
using Oblarel.Triangle.Capture;
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Net;
using Trait = Oblarel.Triangle.Models.Trait;

namespace Oblarel.Triangle.General.UI
{
    /// <summary>
    /// The home, program and cameraman properties all go through parent; if the parent is not a
    /// Home, home is null and program or cameraman throw NullReferenceException.
    /// </summary>
    public class Title : ViewBackup
    {
        /// <summary>
        /// Holds only the "Logo" entry; DoShow and OnLogoTranslate look it up by that key and cast
        /// it to RectTransform.
        /// </summary>
        public Dictionary<string, Transform> transforms;
        /// <summary>
        /// Keyed by the child object's name, with one entry for each of the four wired buttons.
        /// </summary>
        public Dictionary<string, Button> buttons;
        public CanvasGroup canvasGroup;
        public Text tapToStart;
        public Text credit;
        public Text version;
        /// <summary>
        /// DoShow and DoHide index entries 0 to 2, so this list must hold the three fragments added
        /// by FindFragments.
        /// </summary>
        public List<Image> fragments;
        /// <summary>
        /// Counts taps on the version label and is never reset, so the tenth tap and every tap
        /// after it open another easter-egg popup.
        /// </summary>
        private int _numOfClicks;
        /// <summary>
        /// Stays false until VerifyVersion finds the running version equal to or newer than the
        /// published one, so the remote check repeats on each tap until it passes.
        /// </summary>
        public bool isLatestVersion;

        public Title()
        {
        }

        public Home home
        {
            get
            {
                return parent as Home;
            }
        }

        public Program program
        {
            get
            {
                return this.home.program;
            }
        }

        public Cameraman cameraman
        {
            get
            {
                return this.home.cameraman;
            }
        }

        /// <summary>
        /// Child lookups use fixed paths under this transform, and FindButtons adds click
        /// listeners, so the prefab must contain every named child.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // The CanvasGroup on this object drives the whole view's fade through OnFade and
            // blocks input while interactable is false.
            this.canvasGroup = gameObject.GetComponent<CanvasGroup>();
            this.tapToStart = transform.Find<Text>("TapToStart");
            this.credit = transform.Find<Text>("Credit");
            this.version = transform.Find<Text>("Version");
            this.FindTransforms();
            this.FindButtons();
            this.FindFragments();
            transform.Find<Text>("Transfer/Text").text = Localization.Get("Title.Transfer");
            transform.Find<Text>("TapToStart").text = Localization.Get("Title.TapToStart");
        }

        private void Start()
        {
            // The localized Title.Version text is a format string whose {0} receives
            // Program.version.
            this.version.text = string.Format(Localization.Get("Title.Version"), Program.version);
            // Sets alpha to 0 before Show starts, so the view does not appear at full opacity
            // during the frame DoShow waits before its fade tween.
            this.OnFade(0.0f);
            this.Show();
        }

        private void FindTransforms()
        {
            this.transforms = new Dictionary<string, Transform>();
            Transform transform = this.transform.Find("Logo");
            this.transforms.Add("Logo", transform);
        }

        private void FindButtons()
        {
            this.buttons = new Dictionary<string, Button>();
            Button hitboxButton = this.transform.Find<Button>("Hitbox");
            hitboxButton.onClick.AddListener(this.OnClicked);
            this.buttons.Add("Hitbox", hitboxButton);
            Button clearTokenButton = this.transform.Find<Button>("ClearToken");
            clearTokenButton.onClick.AddListener(this.OnClearTokenClicked);
            this.buttons.Add("ClearToken", clearTokenButton);
            Button transferButton = this.transform.Find<Button>("Transfer");
            transferButton.onClick.AddListener(this.OnTransferClicked);
            this.buttons.Add("Transfer", transferButton);
            Button versionButton = this.transform.Find<Button>("Version");
            versionButton.onClick.AddListener(this.OnVersionClicked);
            this.buttons.Add("Version", versionButton);
        }

        /// <summary>
        /// Each early return hands control to an asynchronous step whose success path calls
        /// OnClicked again, so the tap goes on from the gate it stopped at.
        /// </summary>
        private void OnClicked()
        {
            string message = string.Format("OnClicked ({0})", this.name);
            Debug.Log(message);
            if (!isLatestVersion)
            {
                StartCoroutine(VerifyVersion());
                return;
            }
            if (!WebClient.Instance.IsAuthenticated)
            {
                Authenticate();
                return;
            }
            // The three download-only syncs start before the view is eliminated, and this method
            // does not wait for them to finish.
            PII.Sync(SyncDirection.DownloadOnly);
            LevelDb.Sync(SyncDirection.DownloadOnly);
            History.Sync(SyncDirection.DownloadOnly);
            Eliminate();
            // Stores the current time in invariant-culture form under this key, so any reader must
            // parse it with the same culture.
            PlayerPrefs.SetString("EnforcedInterstitial.DateTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            home.Return();
            AudioPlayer.Play("SFX.GameStart");
        }

        /// <summary>
        /// Appends the current tick count to the query so each request URL differs and a cache
        /// cannot answer with an older status.
        /// </summary>
        private IEnumerator VerifyVersion()
        {
            var _www = new WWW(string.Format("https://updates.example/v3.0/production/status.json?random={0}", DateTime.Now.Ticks));
            var loadingBox = Oblarel.Triangle.Common.UI.LoadingBox.Create();
            loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
            loadingBox.SetProcess(Localization.Get("Connection.Request"));
            loadingBox.SetMessage(string.Empty);
            // Waits for the download to complete. The loading box is removed on both outcomes,
            // before the error check.
            yield return _www;
            loadingBox.Eliminate();

            // On a network error only a popup is shown and isLatestVersion stays false, so the
            // next tap retries the check.
            if (!string.IsNullOrEmpty(_www.error))
            {
                var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
                _popupBox.type = PopupBox.Type.Confirm;
                _popupBox.Initialize();
                _popupBox.SetSubject(Localization.Get("Connection.Error.Subject"));
                var _message = string.Format(Localization.Get("Connection.Error.Message"), _www.error);
                _popupBox.SetMessage(_message);
                yield break;
            }

            var _node = SimpleJSON.JSON.Parse(_www.text);
            var _currentVersion = new System.Version(Program.version);
            // Reads version.android from the JSON; System.Version throws on a missing or malformed
            // value, which ends the coroutine with no popup.
            var _latestVersion = new System.Version(_node["version"]["android"].Value);
            Debug.LogFormat("Current version: {0}, Latest version: {1}", Program.version, _latestVersion);
            // Compares component by component: a running 1.2.10 against a published 1.2.9 gives a
            // positive result, and 1.2.9 against 1.3 gives a negative one. A 1.2 build compares
            // lower than 1.2.0, because an unset component counts as lower than 0.
            var _result = _currentVersion.CompareTo(_latestVersion);
            // A build newer than the published one is treated as a test build and passes the gate.
            if (_result > 0)
            {
                Debug.Log("Test-build");
                isLatestVersion = true;
                // With isLatestVersion now true, this re-entry skips the version gate and goes on
                // to authentication.
                OnClicked();
            }
            else if (_result < 0)
            {
                Debug.Log("NOT matched with latest version");
                var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
                _popupBox.type = PopupBox.Type.Confirm;
                _popupBox.Initialize();
                _popupBox.SetSubject(Localization.Get("Application.Version.Error.Subject"));
                _popupBox.SetMessage(Localization.Get("Application.Version.Error.Message"));
                // The affirmative button only opens the store page; isLatestVersion stays false,
                // so the app remains blocked at this gate.
                _popupBox.affirmative.onClick.AddListener(() =>
                {
                    var _url = "https://play.google.com/store/apps/details?id=com.example.triangle";
                    Application.OpenURL(_url);
                });
            }
            else
            {
                Debug.Log("Matched with latest version");
                isLatestVersion = true;
                OnClicked();
            }
        }

        /// <summary>
        /// Removes the stored identity keys and both flags that Authenticate checks, so the migrate
        /// and rename steps run again after the restart the popup asks for.
        /// </summary>
        private void OnClearTokenClicked()
        {
            PlayerPrefs.DeleteKey("UniqueID");
            PlayerPrefs.DeleteKey("Token");
            PlayerPrefs.DeleteKey("IsDataMigrated");
            PlayerPrefs.DeleteKey("IsRenamed");
            var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
            _popupBox.affirmative.onClick.AddListener(Application.Quit);
            // The affirmative button quits the application rather than closing the popup.
            _popupBox.SetSubject("Authentication - Token");
            _popupBox.SetMessage("Please restart application in order to RE-Register.");
        }

        /// <summary>
        /// Form values are read back by position, so the ID field must be added first (index 0) and
        /// the password second (index 1).
        /// </summary>
        private void OnTransferClicked()
        {
            var _form = home.AddChild<Form>(Resources.Load("Layouts/Common/form"));
            _form.type = PopupBox.Type.Polar;
            _form.Initialize();
            _form.SetSubject(Localization.Get("Profile.DataTransfer.Subject"));
            _form.SetMessage(Localization.Get("Profile.DataTransfer.Input.Message"));
            var _idField = _form.AddField("ID", Localization.Get("Profile.DataTransfer.ID"));
            var _passwordField = _form.AddField("Password", Localization.Get("Profile.DataTransfer.Password"));
            _form.affirmative.onClick.AddListener(() =>
            {
                // The entered values go through PlayerPrefs; DataTransfer reads them back and
                // deletes them at once.
                PlayerPrefs.SetString("UserID", _form.GetValue(0));
                PlayerPrefs.SetString("UserPassword", _form.GetValue(1));
                DataTransfer();
            });
        }

        private void OnVersionClicked()
        {
            this._numOfClicks++;
            if (this._numOfClicks < 10)
                return;
            var _prefab = Resources.Load("Layouts/Common/easterEgg_01");
            var _popupBox = home.AddChild<PopupBox>("EasterEgg", _prefab);
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
        }

        private void DataTransfer()
        {
            // Both keys are deleted right after being read, so the credentials stay in PlayerPrefs
            // only between the form callback and this call.
            var _userid = PlayerPrefs.GetString("UserID");
            var _password = PlayerPrefs.GetString("UserPassword");
            PlayerPrefs.DeleteKey("UserID");
            PlayerPrefs.DeleteKey("UserPassword");
            Debug.LogFormat("UserID: {0}", _userid);
            var loadingBox = Oblarel.Triangle.Common.UI.LoadingBox.Create();
            loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
            loadingBox.SetProcess(Localization.Get("Connection.Request"));
            loadingBox.SetMessage(string.Empty);
            WebClient.Instance.TransferData(
                _userid,
                _password,
                () =>
                {
                    loadingBox.Eliminate();
                    // The account comes migrated and named: the next start logs straight in.
                    PlayerPrefs.SetInt("IsDataMigrated", 1);
                    PlayerPrefs.SetInt("IsRenamed", 1);
                    // The restart sends the user back through the title flow, where Authenticate
                    // finds both flags already set.
                    Program.Instance.Restart();
                },
                _e =>
                {
                    loadingBox.Eliminate();
                    // The error popup has no retry listener, so the user must open the transfer
                    // form again.
                    OnDataTransferError();
                });
        }

        private void OnDataTransferError()
        {
            var _popupBox = home.AddChild<PopupBox>("PopupBox", Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
            _popupBox.SetSubject(Localization.Get("Connection.DataTransfer.Error.Subject"));
            _popupBox.SetMessage(Localization.Get("Connection.DataTransfer.Error.Message"));
        }

        private void FindFragments()
        {
            this.fragments = new List<Image>();
            this.fragments.Add(this.transform.Find<Image>("Logo/Fragment_0"));
            this.fragments.Add(this.transform.Find<Image>("Logo/Fragment_1"));
            this.fragments.Add(this.transform.Find<Image>("Logo/Fragment_2"));
        }

        /// <summary>
        /// Gates run in a fixed order: registration, then migration, then rename, then login. The
        /// success handler of every step except login calls Authenticate again. A fresh install
        /// therefore goes Register, DataMigrate, AskForRename, Rename and finally Login. Only the
        /// presence of the flag keys is checked, never their values.
        /// </summary>
        private void Authenticate()
        {
            if (!WebClient.Instance.IsRegistered)
            {
                Register();
                return;
            }
            if (!PlayerPrefs.HasKey("IsDataMigrated"))
            {
                DataMigrate();
                return;
            }
            if (!PlayerPrefs.HasKey("IsRenamed"))
            {
                AskForRename();
                return;
            }
            Login();
        }

        private void Login()
        {
            var loadingBox = Oblarel.Triangle.Common.UI.LoadingBox.Create();
            loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
            loadingBox.SetProcess(Localization.Get("Connection.Request"));
            loadingBox.SetMessage(string.Empty);
            // Both callbacks remove the loading box before handing the result on, so it never
            // stays on screen after a reply.
            WebClient.Instance.Login(
                u =>
                {
                    loadingBox.Eliminate();
                    OnLoginSucceed(u);
                },
                e =>
                {
                    loadingBox.Eliminate();
                    OnLoginErrored(e);
                });
        }

        /// <summary>
        /// A disabled account sets the client back to Unauthenticated and offers registration
        /// through a two-button popup instead of continuing.
        /// </summary>
        private void OnLoginSucceed(UserData userData)
        {
            Debug.Log("Login Succeed.");
            if (userData.disabled)
            {
                WebClient.Instance.status = WebClient.Status.Unauthenticated;
                var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
                _popupBox.type = PopupBox.Type.Polar;
                _popupBox.Initialize();
                _popupBox.affirmative.onClick.AddListener(Register);
                _popupBox.SetSubject(Localization.Get("Authentication.Exception.AccountDisabled.Subject"));
                _popupBox.SetMessage(Localization.Get("Authentication.Exception.AccountDisabled.Message"));
            }
            else
            {
                // Starts the account syncs before the date check; none of them is awaited.
                Preferences.Instance.Synchronize(userData);
                Achievements.Request();
                Scorekeeper.Sync(SyncDirection.DownloadOnly);
                Achievements.Sync(SyncDirection.DownloadOnly);
                Bank.Sync(SyncDirection.DownloadOnly);
                Toolbox.Sync(SyncDirection.DownloadOnly);
                DateTime _currentDate = DateTime.Now.Date;
                bool _isNewDay = false;
                // A missing last-login key counts as a new day.
                if (!PlayerPrefs.HasKey("Profile.LastLoginDate"))
                {
                    _isNewDay = true;
                }
                else
                {
                    DateTime _lastLoginDate = DateTime.Parse(PlayerPrefs.GetString("Profile.LastLoginDate"), CultureInfo.InvariantCulture);
                    // Both values are date-only, so any stored date that differs from today,
                    // whether earlier or later, counts as a new day and resets the notice board's
                    // once-a-day suppression.
                    _isNewDay = !(DateTime.Compare(_lastLoginDate, _currentDate) == 0);
                }
                if (_isNewDay)
                {
                    PlayerPrefs.SetInt("NoticeBoard.DontShowAgainToday", 0);
                    Debug.LogFormat("[PlayerPrefs] NoticeBoard.DontShowAgainToday: {0}", "0 (FALSE)");
                }
                // Saved in invariant culture so the Parse call above reads it back the same way on
                // the next login.
                PlayerPrefs.SetString("Profile.LastLoginDate", _currentDate.ToString(CultureInfo.InvariantCulture));
                Debug.LogFormat("[PlayerPrefs] Profile.LastLoginDate: {0}", DateTime.Now.Date);
                // Re-enters OnClicked so the tap that started authentication continues through its
                // remaining gates.
                OnClicked();
            }
        }

        private void OnLoginErrored(string error)
        {
            Debug.Log("Login Errored.");
            var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
            // The Confirm popup's button retries Login with no limit on attempts.
            _popupBox.affirmative.onClick.AddListener(Login);
            _popupBox.SetSubject(Localization.Get("Authentication.Login.Error.Subject"));
            var _message = string.Format(Localization.Get("Authentication.Login.Error.Message"), error);
            _popupBox.SetMessage(_message);
        }

        private void Register()
        {
            var loadingBox = Oblarel.Triangle.Common.UI.LoadingBox.Create();
            loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
            loadingBox.SetProcess(Localization.Get("Connection.Request"));
            loadingBox.SetMessage(string.Empty);
            WebClient.Instance.Register(
                _u =>
                {
                    loadingBox.Eliminate();
                    OnRegisterSucceed(_u);
                },
                _e =>
                {
                    loadingBox.Eliminate();
                    OnRegisterErrored(_e);
                });
        }

        private void OnRegisterSucceed(UserData _userData)
        {
            Debug.Log("Register Succeed.");
            // Marks the player as new before Authenticate moves on to the migration gate.
            PlayerPrefs.SetInt("IsNovice", 1);
            Authenticate();
        }

        private void OnRegisterErrored(string _error)
        {
            Debug.Log("Register Errored.");
            var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
            _popupBox.affirmative.onClick.AddListener(Register);
            _popupBox.SetSubject(Localization.Get("Authentication.Register.Error.Subject"));
            var _message = string.Format(Localization.Get("Authentication.Register.Error.Message"), _error);
            _popupBox.SetMessage(_message);
        }

        /// <summary>
        /// Builds an account update from locally stored values. PlayerGetInt returns 0 for missing
        /// keys, so on a device with no stored progress every trait and total uploads as 0.
        /// </summary>
        private void DataMigrate()
        {
            var _userData = new UserData();
            var _traits = new[]
            {
                Trait.Type.ExtraTime,
                Trait.Type.BonusDuration,
                Trait.Type.BonusChance,
                Trait.Type.KillerChance,
                Trait.Type.WildChance,
                Trait.Type.TriangleScaleUp,
                Trait.Type.TrianglePointMultiplier
            };
            foreach (var _trait in _traits)
            {
                // Each trait's key is "Trait." followed by its enum name, for example
                // "Trait.ExtraTime".
                var _key = string.Format("Trait.{0}", _trait.ToString());
                var _value = PlayerPrefs.GetInt(_key);
                _userData.traits.Add(_trait, _value);
            }
            // The stored BestScore value is sent as the account's point field.
            _userData.point = PlayerPrefs.GetInt("BestScore");
            _userData.trianglePoint = PlayerPrefs.GetInt("TrianglePoint");
            _userData.prestige = PlayerPrefs.GetInt("Prestige");

            var loadingBox = Oblarel.Triangle.Common.UI.LoadingBox.Create();
            loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
            loadingBox.SetProcess(Localization.Get("Connection.Request"));
            loadingBox.SetMessage(string.Empty);
            WebClient.Instance.UpdateAccount(_userData,
                _u =>
                {
                    loadingBox.Eliminate();
                    OnDataMigrateSucceed(_u);
                },
                _e =>
                {
                    loadingBox.Eliminate();
                    OnDataMigrateErrored(_e);
                });
        }

        private void OnDataMigrateSucceed(UserData _userData)
        {
            Debug.Log("Data Migrate Succeed.");
            // Setting this flag lets the next Authenticate pass skip migration and move on to
            // rename.
            PlayerPrefs.SetInt("IsDataMigrated", 1);
            Authenticate();
        }

        private void OnDataMigrateErrored(string _error)
        {
            Debug.Log("Data Migrate Errored.");
            var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
            // A retry rebuilds the update from PlayerPrefs rather than reusing the failed object.
            _popupBox.affirmative.onClick.AddListener(DataMigrate);
            _popupBox.SetSubject(Localization.Get("Connection.Error.Subject"));
            var _message = string.Format(Localization.Get("Connection.Error.Message"), _error);
            _popupBox.SetMessage(_message);
        }

        /// <summary>
        /// The name is written to PlayerPrefs before Rename, so a retry from OnRenameErrored sends
        /// the same name without asking again.
        /// </summary>
        private void AskForRename()
        {
            var _prefab = Resources.Load("Layouts/Common/inputBox");
            var _inputBox = home.AddChild<InputBox>("InputBox", _prefab);
            _inputBox.type = PopupBox.Type.Confirm;
            _inputBox.Initialize();
            _inputBox.SetSubject(Localization.Get("Registration.Rename.Subject"));
            _inputBox.SetMessage(Localization.Get("Registration.Rename.Message"));
            _inputBox.inputField.contentType = InputField.ContentType.Name;
            // Name content type and an 8-character limit restrict what the player can type.
            _inputBox.inputField.characterLimit = 8;
            _inputBox.affirmative.onClick.AddListener(() =>
            {
                PlayerPrefs.SetString("Username", _inputBox.inputField.text);
                Rename();
            });
        }

        private void Rename()
        {
            var _username = PlayerPrefs.GetString("Username");
            // The update carries only the username.
            var _userData = new UserData();
            _userData.username = _username;

            var loadingBox = Oblarel.Triangle.Common.UI.LoadingBox.Create();
            loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
            loadingBox.SetProcess(Localization.Get("Connection.Request"));
            loadingBox.SetMessage(string.Empty);
            WebClient.Instance.UpdateAccount(_userData,
                _u =>
                {
                    loadingBox.Eliminate();
                    OnRenameSucceed(_u);
                },
                _e =>
                {
                    loadingBox.Eliminate();
                    OnRenameErrored(_e);
                });
        }

        private void OnRenameSucceed(UserData _userData)
        {
            Debug.Log("Rename Succeed.");
            PlayerPrefs.SetInt("IsRenamed", 1);
            // The stored name is cleared only after the server accepts it, then Authenticate moves
            // on to login.
            PlayerPrefs.DeleteKey("Username");
            Authenticate();
        }

        private void OnRenameErrored(string _error)
        {
            Debug.Log("Rename Errored.");
            var _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Polar;
            _popupBox.Initialize();
            _popupBox.affirmative.onClick.AddListener(Rename);
            _popupBox.SetSubject(Localization.Get("Connection.Error.Subject"));
            var _message = string.Format(Localization.Get("Connection.Error.Message"), _error);
            _popupBox.SetMessage(_message);
        }

        /// <summary>
        /// Both coroutines are stopped by name before starting DoShow. Stopping by string only
        /// works for coroutines started by string, which is why DoShow and DoHide are started that
        /// way.
        /// </summary>
        public void Show()
        {
            this.StopCoroutine("DoShow");
            this.StopCoroutine("DoHide");
            this.StartCoroutine("DoShow");
        }

        /// <summary>
        /// Timeline after the first frame: a 0.5 s fade with fragments starting 0.1 s apart, a 1 s
        /// pause, a 1 s logo slide while credit and version fade in, then the pulse starts and
        /// input is enabled, about 2.3 s in all.
        /// </summary>
        private IEnumerator DoShow()
        {
            RectTransform _rect = transforms["Logo"] as RectTransform;
            _rect.anchoredPosition = new Vector2(0.0f, 0.0f);
            for (int i = 0; i < 3; ++i)
            {
                fragments[i].CrossFadeAlpha(0.0f, 0.0f, false);
                // Starting at y 360 and adding -360 spins each fragment one full turn and ends it
                // at its normal angle.
                fragments[i].rectTransform.eulerAngles = new Vector3(0.0f, 360f, 0.0f);
            }
            credit.CrossFadeAlpha(0.0f, 0.0f, false);
            version.CrossFadeAlpha(0.0f, 0.0f, false);
            // The alpha is set through color because Flick drives color alpha; CrossFadeAlpha
            // would change a separate renderer alpha that multiplies with it.
            tapToStart.color = new Color(tapToStart.color.r, tapToStart.color.g, tapToStart.color.b, 0.0f);
            canvasGroup.interactable = false;
            yield return new WaitForEndOfFrame();
            // iTween calls OnFade by name with each value, so the method name must match the
            // "onupdate" string.
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "Fade",
                "from", 0.0f,
                "to", 1f,
                "time", 0.5f,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnFade"));
            for (int i = 0; i < 3; ++i)
            {
                fragments[i].CrossFadeAlpha(1f, 0.5f, false);
                iTween.RotateAdd(fragments[i].gameObject, iTween.Hash("y", -360f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(1f);
            Vector2 _from = _rect.anchoredPosition;
            // The logo slides from the centre to y 360 through OnLogoTranslate.
            Vector2 _to = new Vector2(0f, 360f);
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "Logo.Translate",
                "from", _from,
                "to", _to,
                "time", 1f,
                "easetype", iTween.EaseType.easeOutQuad,
                "onupdate", "OnLogoTranslate"));
            credit.CrossFadeAlpha(1f, 1f, false);
            version.CrossFadeAlpha(1f, 1f, false);
            yield return new WaitForSeconds(1f);
            this.StartCoroutine(Flick(this.tapToStart));
            canvasGroup.interactable = true;
        }

        /// <summary>
        /// Alpha is |sin(t·π/2)| with t in seconds: 0 at t=0, 1 at t=1, 0 at t=2, so the text
        /// pulses with a 2-second period until the coroutine is stopped.
        /// </summary>
        private IEnumerator Flick(Graphic _graphic)
        {
            float _value = 0f;
            while (true)
            {
                float _alpha = Mathf.Sin(_value * Mathf.PI / 2.0f);
                _alpha = Mathf.Abs(_alpha);
                _graphic.color = new Color(_graphic.color.r, _graphic.color.g, _graphic.color.b, _alpha);
                _value += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        public void Hide()
        {
            this.StopCoroutine("DoShow");
            this.StopCoroutine("DoHide");
            this.StartCoroutine("DoHide");
        }

        /// <summary>
        /// The canvas fade here lasts 1 s, while the fragments fade and spin back the other way
        /// over 0.5 s each, started 0.1 s apart.
        /// </summary>
        private IEnumerator DoHide()
        {
            canvasGroup.interactable = false;
            yield return new WaitForEndOfFrame();
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", "Fade",
                "from", 1f,
                "to", 0.0f,
                "time", 1f,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnFade"));
            for (int i = 0; i < 3; ++i)
            {
                fragments[i].CrossFadeAlpha(0.0f, 0.5f, false);
                iTween.RotateAdd(fragments[i].gameObject, iTween.Hash("y", 360f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
                yield return new WaitForSeconds(0.1f);
            }
        }

        private void OnFade(float _value)
        {
            this.canvasGroup.alpha = _value;
        }

        private void OnLogoTranslate(Vector2 _value)
        {
            RectTransform _logo = transforms["Logo"] as RectTransform;
            _logo.anchoredPosition = _value;
        }

        /// <summary>
        /// Terminate is invoked by name after 1 s, which matches the length of the fade in DoHide.
        /// </summary>
        public override void Eliminate()
        {
            this.Hide();
            this.Invoke("Terminate", 1.0f);
        }
    }
}
