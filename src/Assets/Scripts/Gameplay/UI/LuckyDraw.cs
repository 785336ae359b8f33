/*
 * Runs a prize-reveal screen. Awake caches child components under "Child@Type" keys, creates a
 * Portrait just below the Overlay, starts a looping bob on the TapMe prompt, and spawns Twinkle
 * and Meteor effects just above the Background. Start hides Overlay, Glow and Slot until Draw runs
 * the timed Drawer sequence, which reveals the prize stored in PlayerPrefs and ends in a confirm
 * popup whose button calls Close. Close disables interaction and then disposes the screen through
 * a deferred Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using B2Engine;
using Oblarel.Triangle.Common.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
    public class LuckyDraw : View
    {
        /// <summary>
        /// The cooldown time between free gacha.
        /// </summary>
        public const float FREE_GACHA_COOLDOWN = 10f;

        /// ---------------------------------------------------------------
        
        static public LuckyDraw Create()
        {
            UnityEngine.Object _src = Resources.Load("Layouts/Gameplay/LuckyDraw");

            GameObject _object = UnityEngine.Object.Instantiate(_src) as GameObject;
            _object.name = "LuckyDraw";

            return _object.AddComponent<LuckyDraw>();
        }

        /// ---------------------------------------------------------------

        private Portrait _portrait;

        /// ---------------------------------------------------------------

        public event EventHandler OnPortraitClicked;

        /// ---------------------------------------------------------------

        // - Accessers -

        public Portrait Portrait
        {
            get
            {
                return _portrait;
            }
        }

        /// ---------------------------------------------------------------

        // - Unity Structure -

        virtual protected void Awake()
        {
            // List of the bound asset's needs.
            components = new Dictionary<string, Component>();

            // Maintains all components here.
            // 
            components.Add("Root@CanvasGroup"       , gameObject.GetComponent<CanvasGroup>());
            components.Add("Background@Image"       , transform.Find("Background").GetComponent<Image>());
            components.Add("Glow@Image"             , transform.Find("Glow").GetComponent<Image>());
            components.Add("Slot@RectTransform"     , transform.Find("Slot").GetComponent<RectTransform>());
            components.Add("Slot.Icon@Image"        , transform.Find("Slot/Icon").GetComponent<Image>());
            components.Add("TapMe@RectTransform"    , transform.Find("TapMe").GetComponent<RectTransform>());
            components.Add("Overlay@Image"          , transform.Find("Overlay").GetComponent<Image>());

            // Creates all essential components.
            // 
            _portrait = Portrait.Create();
            _portrait.transform.SetParent(transform, false);
            // Inserting at the Overlay's index pushes the Overlay up one, so the portrait draws
            // just beneath the white flash.
            _portrait.transform.SetSiblingIndex(components["Overlay@Image"].transform.GetSiblingIndex());

            {
                Action _blink = delegate {
                    RectTransform _tapMe = components["TapMe@RectTransform"] as RectTransform;

                    Vector2 _src = _tapMe.anchoredPosition;
                    Vector2 _dst = _src + new Vector2(0f, 40f);

                    // Moves between the start position and 40 units above it over 1 s, and
                    // PingPong makes it bob up and back.
                    Tween _tween = Tween.Create(_tapMe.gameObject, Easing.Punpun, _src, _dst, 1f);

                    // Loop this animation while the gameobject
                    // hasn't eliminate yet.
                    _tween.Loop = WrapMode.PingPong;

                    _tween.onValueChanged = delegate (ValueType value) {
                        // The tween reports values boxed as ValueType, so each callback casts back
                        // to Vector2.
                        _tapMe.anchoredPosition = (Vector2)value;
                    };
                };
                _blink();
            }

            {
                Action _sparkle = delegate {
                    UnityEngine.Object _src = Resources.Load("Predefined/Twinkle");

                    GameObject _object = Instantiate(_src) as GameObject;
                    _object.name = "Twinkle";

                    _object.transform.SetParent(transform, false);
                    // Both effects are inserted at Background's index + 1; Meteor, added second,
                    // pushes Twinkle up, so the order is Background, Meteor, Twinkle.
                    _object.transform.SetSiblingIndex(components["Background@Image"].transform.GetSiblingIndex() + 1);
                };
                _sparkle();
            }

            {
                Action _meteor = delegate {
                    UnityEngine.Object _src = Resources.Load("Predefined/Meteor");

                    GameObject _object = Instantiate(_src) as GameObject;
                    _object.name = "Meteor";

                    _object.transform.SetParent(transform, false);
                    _object.transform.SetSiblingIndex(components["Background@Image"].transform.GetSiblingIndex() + 1);
                };
                _meteor();
            }
        }

        void Start()
        {
            // Components preset

            components["Overlay@Image"].gameObject.SetActive(false);
            // These are hidden until Drawer shows them.
            components["Glow@Image"].gameObject.SetActive(false);
            components["Slot@RectTransform"].gameObject.SetActive(false);
        }

        /// ---------------------------------------------------------------

        // - Manipulator -

        public void Draw()
        {
            StartCoroutine(Drawer());
        }

        /// <summary>
        /// Timeline from Draw: portrait pop 0.5 s, slot pop 0.25 s, spin 2 s, white flash 1 s,
        /// fade-out 0.5 s, hold 3 s, so the popup appears after about 7.25 s.
        /// </summary>
        IEnumerator Drawer()
        {
            components["TapMe@RectTransform"].gameObject.SetActive(false);
            
            // Pop up effect
            // 
            Action pop = delegate {

                // Shrinks the portrait from 1.2 to 1.0 over 0.5 s, matching the wait that follows.
                Tween _twn = Tween.Create(_portrait.gameObject, Easing.Quadratic, 1.2f, 1.0f, 0.5f);
                _twn.onValueChanged += delegate (ValueType value) {
                    _portrait.transform.localScale = Vector3.one * (float)value;
                };
            };
            pop();
            yield return new WaitForSeconds(0.5f);

            components["Slot@RectTransform"].gameObject.SetActive(true);
            // Zero scale is set in the same frame as activation, so the slot never shows at full
            // size before popping.
            components["Slot@RectTransform"].transform.localScale = Vector3.zero;

            // Pop up effect
            // 
            Action popSlot = delegate {
                RectTransform _rect = components["Slot@RectTransform"] as RectTransform;

                Tween _twn = Tween.Create(_rect.gameObject, Easing.Quadratic, 0.0f, 1.0f, 0.5f);
                _twn.onValueChanged += delegate (ValueType value) {
                    _rect.transform.localScale = Vector3.one * (float)value;
                };
            };
            popSlot();
            // Only 0.25 s of the 0.5 s slot pop passes before the spin starts, so the two overlap.
            yield return new WaitForSeconds(0.25f);

            // Whirlwind effect
            // 
            Action whirl = delegate {
                RectTransform _rect = components["Slot@RectTransform"] as RectTransform;

                // Rotates about Y to 10800° (30 full turns) over 4 s; assigning the Vector2 to
                // localEulerAngles sets z to 0, and the overlay appears at the 2 s mark.
                Tween _twn = Tween.Create(_rect.gameObject, Easing.Quadratic, Vector2.zero, new Vector2(0f, 10800f), 4f);
                _twn.onValueChanged += delegate (ValueType value) {
                    _rect.transform.localEulerAngles = (Vector2)value;
                };
            };
            whirl();
            yield return new WaitForSeconds(2f);

            components["Overlay@Image"].gameObject.SetActive(true);

            // White flash effect, for first
            // coming.
            Action flash = null;
            flash = delegate {
                Image _image = components["Overlay@Image"] as Image;
                // Alpha is set to 0 instantly, then raised to 1 over 0.5 s; the 1 s wait keeps the
                // screen fully white for 0.5 s while the glow and icon change behind it.
                _image.CrossFadeAlpha(0f, 0f, false);
                _image.CrossFadeAlpha(1f, 0.5f, false);
            };
            flash();
            yield return new WaitForSeconds(1);

            components["Glow@Image"].gameObject.SetActive(true);

            // PlayerPrefs.GetInt returns 0 for a missing key, so the prize falls back to enum
            // value 0; the icon path uses the enum name, and Resources.Load returns null for a
            // missing sprite.
            Prize _prize = (Prize)PlayerPrefs.GetInt("LuckyDraw.Prize");
            (components["Slot.Icon@Image"] as Image).sprite = Resources.Load<Sprite>(string.Format("Textures/Gameplay/Classic/UI/LuckyDraw/Prizes/{0}", _prize));
            _portrait.Rejoice();
            
            // Rotating loop
            //
            Action roll = null;
            roll = delegate {
                Image _image = components["Glow@Image"] as Image;

                // Spins from 0 to -360 over 20 s and loops, 18° per second clockwise; only z is
                // overwritten, keeping x and y.
                Tween _twn = Tween.Create(_image.gameObject, Easing.Linear, 0.0f, -360.0f, 20f);
                _twn.Loop = WrapMode.Loop;

                _twn.onValueChanged += delegate (ValueType value) {
                    Vector3 _rotation = _image.transform.localEulerAngles;

                    _rotation.z = (float)value;
                    _image.transform.localEulerAngles = _rotation;
                };
            };
            roll();
            
            // Reassigns flash to fade the overlay out over 0.5 s; it is deactivated once that wait
            // ends.
            flash = delegate {
                Image _image = components["Overlay@Image"] as Image;
                _image.CrossFadeAlpha(0f, 0.5f, false);
            };
            flash();
            yield return new WaitForSeconds(0.5f);
            components["Overlay@Image"].gameObject.SetActive(false);

            // Holds the revealed prize on screen for 3 s before the popup.
            yield return new WaitForSeconds(3f);

            PopupBox _popupBox = PopupBox.Create();
            // The popup goes on the overlay canvas, so it renders above this screen.
            _popupBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceOverlay).transform, false);
            {
                _popupBox.type = PopupBox.Type.Confirm;
                _popupBox.confirm.onClick.AddListener(Close);
                _popupBox.SetSubject(Localization.Get("LuckyDraw.Congratulation.Subject"));
                // The localized message receives the localized prize name, looked up under
                // "LuckyDraw.Prizes." plus the enum name.
                _popupBox.SetMessage(string.Format(Localization.Get("LuckyDraw.Congratulation.Message"), Localization.Get(string.Format("LuckyDraw.Prizes.{0}", _prize))));
            }
        }

        /// ---------------------------------------------------------------

        // - Eliminator -

        override public void Close()
        {
            (components["Root@CanvasGroup"] as CanvasGroup).interactable = false;
            // Interaction is turned off first so no taps reach the screen before the deferred
            // Dispose runs.
            Invoke("Dispose", 0f);
        }

        override public void Dispose()
        {
            base.Dispose();
        }
    }
}
