/*
 * A slide-in dashboard panel of widgets on the home screen, and the rewarded-video flow started
 * from it. Awake stores the root RectTransform, the CanvasGroup and eight child widgets by name,
 * and Start parks the panel off to the left. Show and Hide tween it sideways and switch input on
 * or off. A rewarded-video click opens a confirmation popup that leads to PeriodicalVideo, which
 * enforces a ten-minute cooldown saved in PlayerPrefs. A finished ad deposits 250 points, uploads
 * them, and shows a reward popup once the upload succeeds. The Everyplay handler is subscribed in
 * Awake and unsubscribed in OnDestroy.
 */
using B2Engine;
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.Net;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Convert = System.Convert;

namespace Oblarel.Triangle.General.UI
{
    public class Dashboard : View
    {
        /// <summary>
        /// Keyed by the child object names looked up in Awake; Widgets hands out this same
        /// dictionary, so changes made through it affect the dashboard.
        /// </summary>
        private Dictionary<string, Widget> _widgets;

        /// <summary>
        /// Must hold a Home for the home property to work; otherwise home is null and the handlers
        /// that call Redirect or AddChild on it throw.
        /// </summary>
        public MonoBehaviour parent;

        public Dictionary<string, Widget> Widgets { get { return this._widgets; } }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Dashboard"/> is interactable.
        /// If set to false, the controls cannot be used.
        /// </summary>
        /// <value><c>true</c> if interactable; otherwise, <c>false</c>.</value>
        public bool interactable
        {
            // Depends on the "Root@CanvasGroup" entry added in Awake, so it cannot be used before
            // Awake has run.
            get { return (this.components["Root@CanvasGroup"] as CanvasGroup).interactable; }
            set { (this.components["Root@CanvasGroup"] as CanvasGroup).interactable = value; }
        }

        /// <summary>
        /// Uses an "as" cast, so a parent that is not a Home yields null rather than an exception.
        /// </summary>
        public Home home { get { return this.parent as Home; } }

        /// <summary>
        /// Loads and instantiates the dashboard prefab, then attaches this component at runtime. If
        /// the new object is active, Unity runs Awake inside AddComponent, so the lookups are
        /// filled by the time Create returns.
        /// </summary>
        public static Dashboard Create()
        {
            Object _prefab = Resources.Load("Layouts/General/Dashboard");
            GameObject _gameObject = Instantiate(_prefab) as GameObject;
            _gameObject.name = "Dashboard";
            return _gameObject.AddComponent<Dashboard>();
        }

        /// <summary>
        /// Paired with the subscription in Awake so the static Everyplay event stops calling into a
        /// destroyed instance.
        /// </summary>
        void OnDestroy()
        {
            // Event Listener Removal
            Everyplay.ReadyForRecording -= OnReadyForRecording;
        }

        void Awake()
        {
            this.components = new Dictionary<string, Component>();
            this.components.Add("Root@RectTransform", this.gameObject.GetComponent<RectTransform>());
            this.components.Add("Root@CanvasGroup", this.gameObject.GetComponent<CanvasGroup>());

            _widgets = new Dictionary<string, Widget>();
            // Find returns null for a missing child, which makes GetComponent throw here; a
            // repeated key would make Add throw.
            _widgets.Add("News", this.transform.Find("News").GetComponent<Widget>());
            _widgets.Add("Inbox", this.transform.Find("Inbox").GetComponent<Widget>());
            _widgets.Add("Gift", this.transform.Find("Gift").GetComponent<Widget>());
            _widgets.Add("Recorder", this.transform.Find("Recorder").GetComponent<Widget>());
            _widgets.Add("Trials", this.transform.Find("Trials").GetComponent<Widget>());
            _widgets.Add("Settings", this.transform.Find("Settings").GetComponent<Widget>());
            _widgets.Add("Premium", this.transform.Find("Premium").GetComponent<Widget>());
            _widgets.Add("Everyplay", this.transform.Find("Everyplay").GetComponent<Widget>());

            // Event Listener Registration
            Everyplay.ReadyForRecording += OnReadyForRecording;
        }

        void OnReadyForRecording(bool _enabled)
        {
            Debug.LogFormat("[Dashboard] OnReadyForRecording({0})", _enabled);
        }

        void OnNewsClicked()
        {
            Debug.Log("[Home] OnNewsClicked");

            home.Redirect(Subsite.BulletinBoard);
        }

        void OnInboxClicked()
        {
            Debug.Log("[Home] OnInboxClicked");
        }


        void OnRewardedVideoClicked()
        {
            Debug.Log("[Home] OnRewardedVideoClicked");

            // Get Canvas and Instantiate PopupBox
            Canvas _canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
            // The popup is parented under the screen-space camera canvas, not under this panel.
            Transform _transform = _canvas.transform.AddChild(Resources.Load("Layouts/Common/popupBox"), "PopupBox");
            PopupBox _popupBox = _transform.gameObject.AddComponent<PopupBox>();
            _popupBox.type = PopupBox.Type.Polar;
            _popupBox.Initialize();
            _popupBox.SetSubject(Localization.Get("Advertisement.Periodical.AskForWatchingAds.Subject"));
            _popupBox.SetMessage(Localization.Get("Advertisement.Periodical.AskForWatchingAds.Message"));
            // The ad starts only if the player confirms the popup; closing it any other way does
            // nothing.
            _popupBox.affirmative.onClick.AddListener(() =>
            {
                PeriodicalVideo();
            });

            AudioPlayer.Play("SFX.Click");
        }

        /// <summary>
        /// Cooldown check, for example: saved 12:00 and now 12:07 gives a difference of 7, which is
        /// at most 10, so it logs 3 minutes left and returns. At 12:11 the difference of 11 passes
        /// and the ad plays. A clock set back makes the difference negative, which also blocks.
        /// With no saved time the ad plays at once.
        /// </summary>
        void PeriodicalVideo()
        {
            // If DateTime already exists:
            if (PlayerPrefs.HasKey("PeriodicalVideo.DateTime"))
            {
                DateTime _now = DateTime.Now;
                // Parses the same invariant-culture text that HandleShowResult writes, so the
                // round trip does not depend on the device locale.
                DateTime _cached = Convert.ToDateTime(PlayerPrefs.GetString("PeriodicalVideo.DateTime"), CultureInfo.InvariantCulture);
                double _cooldown = 10;
                double _diffInMinutes = _now.Subtract(_cached).TotalMinutes;

                // No widget violation allowed!
                if (_diffInMinutes <= _cooldown)
                {
                    Debug.LogFormat("No Periodical Video. Cooldown left: {0} min(s)", _cooldown - _diffInMinutes);

                    return;
                }
            }

            // Else if DateTime not exists, Watch the video as usual.
            ShowOptions _opts = new ShowOptions();
            _opts.resultCallback = HandleShowResult;
            // The outcome arrives through HandleShowResult, set on the options above.
            Advertisement.Show(null, _opts);
        }

        private void HandleShowResult(ShowResult _result)
        {
            Debug.LogFormat("[Advertisement] {0}", _result);
            switch (_result)
            {
                // Only a finished view grants the reward and starts the cooldown; skipped and
                // failed views store no time, so the player can try again at once.
                case ShowResult.Finished:
                    _widgets["Gift"].interactable = false;
                    _widgets["Gift"].Incaution();
                    Bank.Deposit(Currency.TrianglePoint, 250);
                    Bank.Sync(SyncDirection.UploadOnly);
                    // OnTransactionSucceed removes this listener itself after showing its popup.
                    Bank.AddEventListener(Bank.EventType.Upload_Success, OnTransactionSucceed);
                    // This timestamp is what PeriodicalVideo reads for the ten-minute cooldown.
                    PlayerPrefs.SetString("PeriodicalVideo.DateTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
                    break;
                case ShowResult.Skipped:
                    break;
                case ShowResult.Failed:
                    break;
            }
        }

        void Reward()
        {
        }

        void OnTransactionSucceed()
        {
            PopupBox _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
            _popupBox.SetSubject(Localization.Get("Advertisement.Periodical.Rewarded.Subject"));
            // The two arguments repeat the 250-point deposit and the 10-minute cooldown, so they
            // must change together with those values.
            _popupBox.SetMessage(string.Format(Localization.Get("Advertisement.Periodical.Rewarded.Message"), 250, 10));

            Bank.RemoveEventListener(Bank.EventType.Upload_Success, OnTransactionSucceed);
        }

        /// <summary>
        /// Shows a Confirm popup whose message is filled with the given error text; its button
        /// listener does nothing, so the popup only informs.
        /// </summary>
        void OnRewardErrored(string _error)
        {
            Debug.Log("Reward Errored.");

            PopupBox _popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
            _popupBox.type = PopupBox.Type.Confirm;
            _popupBox.Initialize();
            _popupBox.affirmative.onClick.AddListener(() =>
            {
                // Nothing to do.
            });
            _popupBox.SetSubject(Localization.Get("Connection.Error.Subject"));
            string _message = string.Format(Localization.Get("Connection.Error.Message"), _error);
            _popupBox.SetMessage(_message);
        }

        void OnRecorderClicked()
        {
            // GetInt returns 0 for a missing key, so recording starts disabled. Each click inverts
            // the flag, shows or hides the Recorder checkmark to match, and saves it as 1 or 0.
            bool _isEnabled = PlayerPrefs.GetInt("Everyplay.Recording.Enabled") == 1;
            Transform _transform = this._widgets["Recorder"].transform.Find("Checkmark");
            _isEnabled = !_isEnabled;
            _transform.gameObject.SetActive(_isEnabled);
            PlayerPrefs.SetInt("Everyplay.Recording.Enabled", _isEnabled ? 1 : 0);
            Debug.LogFormat("[PlayerPrefs] Everyplay.Recording.Enabled: {0}", _isEnabled ? "1 (TRUE)" : "0 (FALSE)");
        }

        void OnEveryplayClicked()
        {
            Debug.Log("[Home] OnEveryplayClicked");
            Everyplay.Show();
        }

        /// <summary>
        /// Sets the starting position at x -160, y -320; Show and Hide keep this y and only move x.
        /// </summary>
        void Start()
        {
            (this.components["Root@RectTransform"] as RectTransform).anchoredPosition = new Vector2(-160.0f, -320.0f);
        }

        /// <summary>
        /// Show this instance by moving it to the right.
        /// </summary>
        [ContextMenu("Show")]
        public void Show()
        {
            interactable = true;

            Tween _tweener;
            Vector2 _from = (this.components["Root@RectTransform"] as RectTransform).anchoredPosition;
            // Slides to x 40 over 0.5 seconds with an OutBack ease, which overshoots a little
            // before settling. Input is turned on at once, before the slide ends.
            Vector2 _destination = new Vector2(40.0f, _from.y);
            _tweener = Tween.Create(this.gameObject, Easing.OutBack, _from, _destination, 0.5f);
            _tweener.onValueChanged += (ValueType value) =>
            {
                (this.components["Root@RectTransform"] as RectTransform).anchoredPosition = (Vector2)value;
            };
        }

        /// <summary>
        /// Hide this instance by moving back left.
        /// </summary>
        [ContextMenu("Hide")]
        public void Hide()
        {
            interactable = false;

            Tween _tweener;
            Vector2 _from = (this.components["Root@RectTransform"] as RectTransform).anchoredPosition;
            // Input is turned off first, so taps during the slide back to x -200 are ignored. Both
            // tweens start from the current position, so a Hide started partway through a Show
            // begins where the panel is.
            Vector2 _destination = new Vector2(-200.0f, _from.y);
            _tweener = Tween.Create(this.gameObject, Easing.OutBack, _from, _destination, 0.5f);
            _tweener.onValueChanged += (ValueType value) =>
            {
                (this.components["Root@RectTransform"] as RectTransform).anchoredPosition = (Vector2)value;
            };
        }
    }
}
