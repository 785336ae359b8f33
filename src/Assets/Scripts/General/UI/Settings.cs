/*
 * Runs the settings screen by editing the shared `Preferences.Instance` live, then either saving
 * those edits or reloading the stored values. `Awake` finds the controls, wires their handlers and
 * sets the localized labels. Each handler writes straight into `Preferences` and sets
 * `isModified`. Save goes through `Confirm`, which persists the values. Back closes at once when
 * nothing changed, and otherwise offers `Cancel`, which reloads the stored values and closes.
 * `Refresh` paints every control from `Preferences` and clears `isModified`. `Show`/`Hide` drive
 * iTween fades and button slides, and a confirmed language change sets `isRestartRequired` so that
 * saving offers a restart.
 */
using B2Engine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Oblarel.Triangle.Common.UI;

namespace Oblarel.Triangle.General.UI
{
    public class Settings : ViewBackup
    {
        public CanvasGroup canvasGroup;
        public Image background;
        public Dropdown language;
        public Slider dotSizeRatioSlider;
        public Text dotSizeCurrentRatio;

        /// <summary>
        /// Holds "ModeA", "ModeB", "SFX", "BGM", "Language", "Back" and "Save", filled by
        /// `FindButtons`. Later code casts ModeA/ModeB to `TextualButton` and reads SFX/BGM
        /// `targetGraphic` as `Text`, so those objects must keep those types.
        /// </summary>
        public Dictionary<string, Button> buttons;

        /// <summary>
        /// Counts taps on the language label and is never reset, so the tenth tap and every tap
        /// after it opens the popup.
        /// </summary>
        private int _numOfClicks;
        /// <summary>
        /// Decides whether Save and Back prompt. Any control handler sets it; `Refresh`, `Cancel`
        /// and `Confirm` clear it.
        /// </summary>
        public bool isModified;
        /// <summary>
        /// Set only when a language change is accepted and cleared only by `Cancel`. `Confirm`
        /// leaves it set, so each later save from this screen offers the restart again.
        /// </summary>
        public bool isRestartRequired;

        /// <summary>
        /// Evaluates to null when `parent` is not a `Home`, and every popup and the `Return` call
        /// go through it.
        /// </summary>
        public Home home => parent as Home;
 
        protected override void Awake()
        {
            base.Awake();
            // The `CanvasGroup` is on this object itself; `OnFade` drives its alpha for the whole
            // screen.
            canvasGroup = transform.GetComponent<CanvasGroup>();
            background = transform.Find<Image>("Background");
            language = transform.Find<Dropdown>("Language/Dropdown");
            language.onValueChanged.AddListener((int _value) => OnLanguageValueChanged(_value));
            dotSizeRatioSlider = transform.Find<Slider>("DotSizeRatio/Slider");
            dotSizeRatioSlider.onValueChanged.AddListener((float _value) => OnDotSizeRatioValueChanged(_value));
            dotSizeCurrentRatio = transform.Find<Text>("DotSizeRatio/Current");
            // `buttons` is filled here, and `Refresh`, `SetSFX`, `SetBGM` and the slide callbacks
            // all index into it.
            FindButtons();

            // These texts are assigned only here, so changing the language preference does not
            // relabel this screen while it is open.
            transform.Find<Text>("ScrollControl/Subject").text = Localization.Get("Settings.ScrollControl.Subject");
            transform.Find<Text>("ScrollControl/Options/ModeA/Text").text = Localization.Get("Settings.ScrollControl.ModeA");
            transform.Find<Text>("ScrollControl/Options/ModeB/Text").text = Localization.Get("Settings.ScrollControl.ModeB");
            transform.Find<Text>("SFX/Subject").text = Localization.Get("Settings.SFX.Subject");
            transform.Find<Text>("BGM/Subject").text = Localization.Get("Settings.BGM.Subject");
            transform.Find<Text>("Language/Subject").text = Localization.Get("Settings.Language.Subject");
            transform.Find<Text>("DotSizeRatio/Subject").text = Localization.Get("Settings.DotSizeRatio.Subject");

            transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");
            transform.Find<Text>("Save/Label").text = Localization.Get("Common.Save");
        }

        /// <summary>
        /// The first time a different language is picked, this asks through a yes/no popup. Yes
        /// commits the pick and flags a restart. No puts the dropdown back to the stored language,
        /// which raises this callback again with a matching value. Once a restart is flagged, later
        /// picks apply without asking.
        /// </summary>
        private void OnLanguageValueChanged(int _value)
        {
            // Picking the stored language does nothing. This also absorbs the callbacks raised
            // when `Refresh` or the popup's negative button writes `language.value` back.
            if(language.value == Preferences.Instance.language)
            {
                // Do nothing
            }
            else
            {
                if(isRestartRequired is false)
                {
                    var popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
                    popupBox.type = PopupBox.Type.Polar;
                    popupBox.Initialize();
                    popupBox.SetSubject(Localization.Get("Settings.RestartReminder.Subject"));
                    popupBox.SetMessage(Localization.Get("Settings.RestartReminder.Message"));
                    popupBox.affirmative.onClick.AddListener(() => 
                    {
                        isModified = true;
                        isRestartRequired = true;
                        // `_value` is the pick that opened this popup, captured by the lambda.
                        Preferences.Instance.language = _value;
                    });
                    popupBox.negative.onClick.AddListener(() => 
                    {
                        language.value = Preferences.Instance.language;
                    });
                }
                else
                {
                    isModified = true;
                    isRestartRequired = true;
                    Preferences.Instance.language = _value;
                }
            }
        }

        /// <summary>
        /// The raw `_value` is ignored; `normalizedValue` (0 to 1) is mapped to a ratio of 0.5 to
        /// 1.5, so the slider's own min and max don't matter. For example, normalized 0.25 gives
        /// 0.75, shown as "75%".
        /// </summary>
        private void OnDotSizeRatioValueChanged(float _value)
        {
            isModified = true;
            Preferences.Instance.dotSizeRatio = dotSizeRatioSlider.normalizedValue + 0.5f;
            var ratio = Preferences.Instance.dotSizeRatio * 100;
            // "0" rounds to a whole percent: a ratio of 1.234 gives 123.4, shown as "123%".
            dotSizeCurrentRatio.text = string.Format("{0}%", ratio.ToString("0"));
        }

        /// <summary>
        /// Each button is found by child path, gets its click handler and is stored under a fixed
        /// key. ModeA and ModeB are looked up as `TextualButton` even though they are stored as
        /// `Button`. The "Language" entry is the subject label, not the dropdown.
        /// </summary>
        private void FindButtons()
        {
            buttons = new Dictionary<string, Button>();
            Button button = transform.Find<TextualButton>("ScrollControl/Options/ModeA");
            button.onClick.AddListener(() => OnModeAClicked());
            buttons.Add("ModeA", button);
            button = transform.Find<TextualButton>("ScrollControl/Options/ModeB");
            button.onClick.AddListener(() => OnModeBClicked());
            buttons.Add("ModeB", button);
            button = transform.Find<Button>("SFX");
            button.onClick.AddListener(() => OnSFXClicked());
            buttons.Add("SFX", button);
            button = transform.Find<Button>("BGM");
            button.onClick.AddListener(() => OnBGMClicked());
            buttons.Add("BGM", button);
            button = transform.Find<Button>("Language/Subject");
            button.onClick.AddListener(() => OnLanguageClicked());
            buttons.Add("Language", button);
            button = transform.Find<Button>("Back");
            button.onClick.AddListener(() => OnBackClicked());
            buttons.Add("Back", button);
            button = transform.Find<Button>("Save");
            button.onClick.AddListener(() => OnSaveClicked());
            buttons.Add("Save", button);
        }

        /// <summary>
        /// `Refresh` also calls this to paint the current mode, which is why `Refresh` stops this
        /// sound right away and clears `isModified` afterwards. The selected mode's text turns
        /// orange and the other turns grey.
        /// </summary>
        private void OnModeAClicked()
        {
            var log = string.Format("OnModeAClicked ({0})", name);
            Debug.Log(log);
            isModified = true;
            Preferences.Instance.controlMode = ControlMode.A;
            (buttons["ModeA"] as TextualButton).text.color = new Color32(255, 128, 0, 255);
            (buttons["ModeB"] as TextualButton).text.color = new Color32(192, 192, 192, 255);
            AudioPlayer.Play("SFX.CatchUp_01");
        }

        /// <summary>
        /// Mirror of `OnModeAClicked` for mode B, with its own sound, which `Refresh` stops the
        /// same way.
        /// </summary>
        private void OnModeBClicked()
        {
            var log = string.Format("OnModeBClicked ({0})", name);
            Debug.Log(log);
            isModified = true;
            Preferences.Instance.controlMode = ControlMode.B;
            (buttons["ModeA"] as TextualButton).text.color = new Color32(192, 192, 192, 255);
            (buttons["ModeB"] as TextualButton).text.color = new Color32(255, 128, 0, 255);
            AudioPlayer.Play("SFX.CatchUp_02");
        }

        /// <summary>
        /// Flips the stored flag first, then repaints the button from the new value.
        /// </summary>
        private void OnSFXClicked()
        {
            var log = string.Format("OnSFXClicked ({0})", name);
            Debug.Log(log);
            isModified = true;
            Preferences.Instance.sfxEnabled = !Preferences.Instance.sfxEnabled;
            SetSFX(Preferences.Instance.sfxEnabled);
            AudioPlayer.Play("SFX.Click");
        }

        /// <summary>
        /// The switch covers both bool values: Off is grey and On is orange, with localized text on
        /// the button's `Text` graphic.
        /// </summary>
        private void SetSFX(bool _enabled)
        {
            const bool ENABLED = true;
            switch(_enabled)
            {
                case false:
                    (buttons["SFX"].targetGraphic as Text).text = Localization.Get("Common.Off");
                    (buttons["SFX"].targetGraphic as Text).color = new Color32(192, 192, 192, 255);
                    break;
                case ENABLED:
                    (buttons["SFX"].targetGraphic as Text).text = Localization.Get("Common.On");
                    (buttons["SFX"].targetGraphic as Text).color = new Color32(255, 128, 0, 255);
                    break;
            }
        }

        /// <summary>
        /// Same toggle-then-repaint pattern as `OnSFXClicked`, for the BGM flag.
        /// </summary>
        private void OnBGMClicked()
        {
            var log = string.Format("OnBGMClicked ({0})", name);
            Debug.Log(log);
            isModified = true;
            Preferences.Instance.bgmEnabled = !Preferences.Instance.bgmEnabled;
            SetBGM(Preferences.Instance.bgmEnabled);
            AudioPlayer.Play("SFX.Click");
        }

        private void SetBGM(bool _enabled)
        {
            const bool ENABLED = true;
            switch(_enabled)
            {
                case false:
                    (buttons["BGM"].targetGraphic as Text).text = Localization.Get("Common.Off");
                    (buttons["BGM"].targetGraphic as Text).color = new Color32(192, 192, 192, 255);
                    break;
                case ENABLED:
                    (buttons["BGM"].targetGraphic as Text).text = Localization.Get("Common.On");
                    (buttons["BGM"].targetGraphic as Text).color = new Color32(255, 128, 0, 255);
                    break;
            }
        }

        /// <summary>
        /// Below ten taps this only counts.
        /// </summary>
        private void OnLanguageClicked()
        {
            _numOfClicks++;
            if(_numOfClicks < 10)
            {
                return;
            }
            var popupBox = home.AddChild<PopupBox>("EasterEgg", Resources.Load("Layouts/Common/easterEgg_02"));
            popupBox.type = PopupBox.Type.Confirm;
            popupBox.Initialize();
        }

        /// <summary>
        /// When something changed, the popup only informs: `Confirm` runs at once, not on a button
        /// press. When nothing changed, only the click sound plays. The screen stays open in both
        /// cases.
        /// </summary>
        private void OnSaveClicked()
        {
            var log = string.Format("OnSaveClicked ({0})", name);
            Debug.Log(log);
            if(isModified)
            {
                var popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
                popupBox.type = PopupBox.Type.Confirm;
                popupBox.Initialize();
                popupBox.SetSubject(Localization.Get("Settings.Confirm.Subject"));
                popupBox.SetMessage(Localization.Get("Settings.Confirm.Message"));
                Confirm();
            }
            AudioPlayer.Play("SFX.Click");
        }

        /// <summary>
        /// With no changes the screen closes at once. With changes, only the affirmative button
        /// gets a listener (`Cancel`). Any other dismissal leaves the screen open with the edits
        /// still held in `Preferences.Instance`.
        /// </summary>
        private void OnBackClicked()
        {
            var log = string.Format("OnBackClicked ({0})", name);
            Debug.Log(log);
            if(isModified)
            {
                var popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
                popupBox.type = PopupBox.Type.Polar;
                popupBox.Initialize();
                popupBox.affirmative.onClick.AddListener(Cancel);
                popupBox.SetSubject(Localization.Get("Settings.Cancel.Subject"));
                popupBox.SetMessage(Localization.Get("Settings.Cancel.Message"));
            }
            else
            {
                Eliminate();
            }
            AudioPlayer.Play("SFX.Click");
        }

        /// <summary>
        /// Discards the live edits. `Load` must come before `Refresh`, or the controls would be
        /// repainted from the values being discarded.
        /// </summary>
        private void Cancel()
        {
            isModified = false;
            isRestartRequired = false;
            Preferences.Instance.Load();
            Refresh();
            Eliminate();
            AudioPlayer.Play("SFX.Cancel");
        }

        /// <summary>
        /// Persists the live values. `Refresh` repaints the controls and clears `isModified` again.
        /// When a language change is pending, a second popup offers `Program.Instance.Restart`.
        /// </summary>
        private void Confirm()
        {
            isModified = false;
            Preferences.Instance.Save();
            Refresh();
            if(isRestartRequired)
            {
                var popupBox = home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
                popupBox.type = PopupBox.Type.Confirm;
                popupBox.Initialize();
                popupBox.SetSubject(Localization.Get("Settings.Restart.Subject"));
                popupBox.SetMessage(Localization.Get("Settings.Restart.Message"));
                popupBox.affirmative.onClick.AddListener(Program.Instance.Restart);
            }
            AudioPlayer.Play("SFX.Confirm");
        }

        /// <summary>
        /// Controls are painted from `Preferences` and the alpha is forced to 0 before `Show`, so
        /// the screen fades in from transparent with correct values.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Refresh();
            OnFade(0f);
            Show();
        }

        /// <summary>
        /// Both coroutines are started by string name, so stopping them by string works. This keeps
        /// a pending `DoHide` from starting its tweens after this show.
        /// </summary>
        public void Show()
        {
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");
            StartCoroutine("DoShow");
        }

        /// <summary>
        /// The old named tweens are stopped and the new ones start one frame later. The fade starts
        /// from the current alpha, so reversing mid-hide continues from where it is. Back and Save
        /// slide to x = 0 and keep their y.
        /// </summary>
        private IEnumerator DoShow()
        {
            iTween.StopByName(gameObject, "Alpha");
            iTween.StopByName(gameObject, "Save.Slide");
            iTween.StopByName(gameObject, "Back.Slide");
            yield return null;
            // iTween calls the method named in "onupdate" on this GameObject with each
            // interpolated value, so renaming `OnFade`, `OnBackSlide` or `OnSaveSlide` breaks the
            // animation without a compile error.
            iTween.ValueTo(gameObject, iTween.Hash("name", "Alpha",
                                                   "from", canvasGroup.alpha,
                                                   "to", 1f,
                                                   "time", 0.5f,
                                                   "easetype", iTween.EaseType.linear,
                                                   "onupdate", "OnFade"));
            var _rect = buttons["Back"].transform as RectTransform;
            var _from = _rect.anchoredPosition;
            var _to = new Vector2(0f, _from.y);
            iTween.ValueTo(gameObject, iTween.Hash("name", "Back.Slide",
                                                   "from", _from,
                                                   "to", _to,
                                                   "time", 0.5f,
                                                   "easetype", iTween.EaseType.easeOutQuad,
                                                   "onupdate", "OnBackSlide"));
            _rect = buttons["Save"].transform as RectTransform;
            _from = _rect.anchoredPosition;
            _to = new Vector2(0f, _from.y);
            iTween.ValueTo(gameObject, iTween.Hash("name", "Save.Slide",
                                                   "from", _from,
                                                   "to", _to,
                                                   "time", 0.5f,
                                                   "easetype", iTween.EaseType.easeOutQuad,
                                                   "onupdate", "OnSaveSlide"));
        }

        public void Hide()
        {
            StopCoroutine("DoShow");
            StopCoroutine("DoHide");
            StartCoroutine("DoHide");
        }

        /// <summary>
        /// The reverse of `DoShow`: fades to 0 and slides Save to x = 512 and Back to x = -512,
        /// which puts them on opposite sides, over 0.5 s.
        /// </summary>
        private IEnumerator DoHide()
        {
            iTween.StopByName(gameObject, "Alpha");
            iTween.StopByName(gameObject, "Save.Slide");
            iTween.StopByName(gameObject, "Back.Slide");
            yield return null;
            iTween.ValueTo(gameObject, iTween.Hash("name", "Alpha",
                                                   "from", canvasGroup.alpha,
                                                   "to", 0f,
                                                   "time", 0.5f,
                                                   "easetype", iTween.EaseType.linear,
                                                   "onupdate", "OnFade"));
            var _rect = buttons["Save"].transform as RectTransform;
            var _from = _rect.anchoredPosition;
            var _to = new Vector2(512f, _from.y);
            iTween.ValueTo(gameObject, iTween.Hash("name", "Save.Slide",
                                                   "from", _from,
                                                   "to", _to,
                                                   "time", 0.5f,
                                                   "easetype", iTween.EaseType.easeOutQuad,
                                                   "onupdate", "OnSaveSlide"));
            _rect = buttons["Back"].transform as RectTransform;
            _from = _rect.anchoredPosition;
            _to = new Vector2(-512f, _from.y);
            iTween.ValueTo(gameObject, iTween.Hash("name", "Back.Slide",
                                                   "from", _from,
                                                   "to", _to,
                                                   "time", 0.5f,
                                                   "easetype", iTween.EaseType.easeOutQuad,
                                                   "onupdate", "OnBackSlide"));
        }

        /// <summary>
        /// Tween callback; its value goes from the start alpha to 0 or 1.
        /// </summary>
        private void OnFade(float _value)
        {
            canvasGroup.alpha = _value;
        }

        /// <summary>
        /// Tween callback that places the Back button; it reads the button from `buttons` on each
        /// update.
        /// </summary>
        private void OnBackSlide(Vector2 _value)
        {
            var _rect = buttons["Back"].transform as RectTransform;
            _rect.anchoredPosition = _value;
        }

        private void OnSaveSlide(Vector2 _value)
        {
            var _rect = buttons["Save"].transform as RectTransform;
            _rect.anchoredPosition = _value;
        }

        /// <summary>
        /// Pushes every stored preference into the controls. Mode values other than A and B leave
        /// the mode buttons unchanged.
        /// </summary>
        public void Refresh()
        {
            switch(Preferences.Instance.controlMode)
            {
                case ControlMode.A:
                    OnModeAClicked();
                    AudioPlayer.Stop("SFX.CatchUp_01");
                    break;
                case ControlMode.B:
                    OnModeBClicked();
                    AudioPlayer.Stop("SFX.CatchUp_02");
                    break;
            }
            SetSFX(Preferences.Instance.sfxEnabled);
            SetBGM(Preferences.Instance.bgmEnabled);
            // Raises `OnLanguageValueChanged` only when the value differs, and then the handler
            // sees a match and does nothing.
            language.value = Preferences.Instance.language;
            // The inverse of the slider handler: a stored ratio of 1.2 gives a normalized value of
            // 0.7. Setting it can raise `OnDotSizeRatioValueChanged`, which writes back the same
            // ratio but sets `isModified`.
            dotSizeRatioSlider.normalizedValue = Preferences.Instance.dotSizeRatio - 0.5f;
            var ratio = Preferences.Instance.dotSizeRatio * 100;
            dotSizeCurrentRatio.text = string.Format("{0}%", ratio.ToString("0"));
            // Must stay last, because the mode calls and slider callbacks above set `isModified`.
            isModified = false;
        }

        /// <summary>
        /// Buttons are disabled first so that no click lands during the 0.5 s hide. `Terminate` is
        /// invoked by name after one second, once the tweens have finished.
        /// </summary>
        public override void Eliminate()
        {
            foreach(var button in buttons.Values)
            {
                button.interactable = false;
            }
            Hide();
            home.Return();
            Invoke("Terminate", 1f);
        }
    }
}
