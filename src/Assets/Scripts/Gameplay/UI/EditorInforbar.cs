/*
 * Extends the infobar with a TimerBox and a Scoreboard, both created in Awake, and drives their
 * text. SetRemainingTime shows whole seconds and turns a wheel, and SetScore counts the shown
 * number toward a new value. Create loads the shared Infobar layout and adds this component, so
 * base Awake caches the background and hitbox before the children are appended. Start sorts the
 * hitbox back on top and reforms the background and both children.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Oblarel.Triangle.Gameplay.UI
{
    public class EditorInforbar : Infobar
    {
        /// <summary>
        /// Hides Infobar's creation path so callers of EditorInforbar.Create get this subclass on
        /// the same prefab.
        /// </summary>
        static new public EditorInforbar Create()
        {
            UnityEngine.Object _src = Resources.Load("Layouts/Gameplay/Infobar");

            GameObject _object = UnityEngine.Object.Instantiate(_src) as GameObject;
            _object.name = "Infobar";

            return _object.AddComponent<EditorInforbar>();
        }

        /// ---------------------------------------------------------------

        // - Controlled -

        TimerBox _timerBox;

        Scoreboard _scoreboard;

        /// ---------------------------------------------------------------

        // - Unity Structure -

        override protected void Awake()
        {
            base.Awake();

            // Creates all essential components.
            // 
            _timerBox = TimerBox.Create();
            // Passing false keeps the child's prefab-local layout values instead of preserving its
            // world position.
            _timerBox.transform.SetParent(transform, false);
            _scoreboard = Scoreboard.Create();
            _scoreboard.transform.SetParent(transform, false);

            // Makes sure the hitbox is always on top.
            // 
            Hitbox.transform.SetAsLastSibling();
        }

        override protected void Start()
        {
            base.Start();

            // base.Start resolves its Reform call to Infobar.Reform, because this Reform is
            // declared `new`; the call below is what reforms the timer box and scoreboard.
            Sort();
            Reform();
        }

        /// ---------------------------------------------------------------

        // - Controller -

        public void SetRemainingTime(float value, bool animated = true)
        {
            // Flooring makes 9.7 show "9" and 0.4 show "0"; -0.2 floors to -1 and shows "--"
            // without animating.
            value = Mathf.Floor(value);

            if (value < 0f)
            {
                _timerBox.Time.text = "--";
                return;
            }
            _timerBox.Time.text = value.ToString("0");

            if (!animated) return;

            // Stops any running wheel tween before adding another -45° over 0.25 s, so rapid calls
            // restart from the wheel's current angle instead of stacking.
            iTween.Stop(_timerBox.Wheel.gameObject);
            {
                iTween.RotateAdd(_timerBox.Wheel.gameObject, iTween.Hash(
                    "z", -45f, 
                    "time", 0.25f, 
                    "easetype", iTween.EaseType.easeOutBack));
            }
        }

        public void SetScore(int value, bool animated = true)
        {
            if (value < 0)
            {
                _scoreboard.Score.text = "--";
                return;
            }

            int _src;
            // The start value is read back from the shown text; if it shows "--", TryParse fails
            // and the count starts from 0.
            int.TryParse(_scoreboard.Score.text, out _src);
            int _dst = value;

            if (!animated)
            {
                OnScoreUpdate(_dst);
                return;
            }

            // Stopping by name ends only the previous score tween on this object, so a new call
            // restarts from the number currently shown.
            iTween.StopByName(this.gameObject, "Score.ValueTo");
            {
                iTween.ValueTo(gameObject, iTween.Hash(
                    "name", "Score.ValueTo", 
                    "from", _src, 
                    "to", _dst, 
                    "time", 0.5f, 
                    "easetype", iTween.EaseType.easeOutQuad, 
                    "onupdate", "OnScoreUpdate"));
            }
        }

        void OnScoreUpdate(int _value)
        {
            _scoreboard.Score.text = _value.ToString("0");
        }
        
        /// ---------------------------------------------------------------
        
        // - Events -

        void OnClick()
        {
            string _msg = string.Format("OnClick ({0})", name);
            Debug.Log(_msg);
            
            AudioPlayer.Play("SFX.Click");
        }

        /// ---------------------------------------------------------------

        // - Reformator -

        new virtual public void Reform()
        {
            ImageData _imageData = null;

            _imageData = Customization.GetGraphical("Infobar.Background") as ImageData;

            this.Background.sprite = _imageData.sprite;
            this.Background.color = _imageData.color;

            // The children are reformed after the background so each applies its own Customization
            // style.
            _timerBox.Reform();
            _scoreboard.Reform();
        }
    }
}
