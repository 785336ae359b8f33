/*
 * A booster button with a four-state lifecycle. Start puts it in Standby and wires the hitbox. A
 * click in Standby moves it to Activated, disables the hitbox, plays a sound and raises OnClicked,
 * while a click in any other state only pulses and logs. Cooldown runs a coroutine that shows the
 * remaining time in the fill image and returns to Standby when it ends. Reform picks the icon
 * sprite and colour by booster type before the base refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using B2Engine;
using Oblarel.Triangle.Models;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class BoosterBox : ProgressBox
	{
		public enum State
		{
			Standby,
			Activated,
			Cooldown,
			Inactive,
		}

		public Booster.Type type;
		public State state;
		public event System.EventHandler OnClicked;

		public static BoosterBox Create()
		{
			var prefab = Resources.Load("Layouts/Gameplay/BoosterBox");
			var _go = Instantiate(prefab) as GameObject;
			_go.name = "BoosterBox";
			return _go.AddComponent<BoosterBox>();
		}

		public bool IsStandby
		{
			get
			{
				return this.state == State.Standby;
			}
		}

		public bool IsActivated
		{
			get
			{
				return this.state == State.Activated;
			}
		}

		public Image Icon
		{
			get
			{
				return _components["Icon@Image"] as Image;
			}
		}

		public Button Hitbox
		{
			get
			{
				return _components["Hitbox@Button"] as Button;
			}
		}

		public bool interactable
		{
			get
			{
				return Hitbox.interactable;
			}
			set
			{
				Hitbox.interactable = value;
				// Reads the value back from the button. It then fades the icon and wheel over 0.25
				// s, to half alpha when disabled or full alpha when enabled.
				bool interactable = this.interactable;
				if(!interactable)
				{
					Icon.CrossFadeAlpha(0.5f, 0.25f, false);
					Wheel.CrossFadeAlpha(0.5f, 0.25f, false);
				}
				else if(interactable)
				{
					Icon.CrossFadeAlpha(1f, 0.25f, false);
					Wheel.CrossFadeAlpha(1f, 0.25f, false);
				}
			}
		}

		public BaseArena Arena
		{
			get
			{
				return Program.Arena;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			_components.Add("Icon@Image", transform.Find("Icon").GetComponent<Image>());
			_components.Add("Hitbox@Button", transform.Find("Hitbox").GetComponent<Button>());
		}

		protected override void Start()
		{
			base.Start();
			this.state = State.Standby;
			Hitbox.onClick.AddListener(OnClick);

			Reform();
		}

		private void OnClick()
		{
			// Pulses on every click, even when the booster is unavailable.
			Beat();

			if(state != State.Standby)
			{
				var message = string.Format("Booster[{0}] is not avaliable right now!", type.ToString());
				Debug.Log(message);
				return;
			}

			var _message = string.Format("OnClick ({0})", this.name);
			Debug.Log(_message);
			this.state = State.Activated;
			this.interactable = false;

			switch(this.type)
			{
			case Booster.Type.ExtraStep:
				AudioPlayer.Play("SFX.Booster.Sandglass");
				break;
			default:
				AudioPlayer.Play("SFX.Booster.Activitate");
				break;
			}

			if(OnClicked != null)
				OnClicked(this, System.EventArgs.Empty);
		}

		public void Beat()
		{
            // Applies each value the tween reports as a uniform scale.
            var tween_ = Tween.Create(gameObject, Easing.EaseOutCubic, 1.25f, 1f, 0.25f);
            tween_.onValueChanged += (value) => {
                transform.localScale = Vector3.one * (float)value;
            };
		}

		IEnumerator DoBeat()
		{
			// Stops any iTweens running on this object and waits for the end of the frame. It then
			// eases the scale back to 1 over 0.25 s.
			iTween.Stop(this.gameObject);
			yield return new WaitForEndOfFrame();
			iTween.ScaleTo(this.gameObject, iTween.Hash(
				"scale", Vector3.one,
				"time", 0.25f,
				"easetype", iTween.EaseType.linear
				));
		}

        public void Cooldown(float _duration)
        {
            // Only starts from Standby. Any other state logs a warning and returns without
            // changing state.
            if (state != State.Standby)
            {
                var message = string.Format("Booster[{0}] is not avaliable right now!", type.ToString());
                Debug.LogWarning(message);
                return;
            }

            StartCoroutine(CooldownProcedure(_duration));
        }

		IEnumerator CooldownProcedure(float _duration)
		{
			var _counter = _duration;
			var _message = string.Format("Cooldown Start. ({0})", this.name);
			Debug.Log(_message);
			this.state = State.Cooldown;

			// Starts full at 1 and counts down.
			this.Fill.fillAmount = _counter / _duration;

			while(_counter > 0f)
			{
				// Time passes only while the arena is playing and not scouting, scaled by
				// timeScale. Example: a 10 s cooldown at timeScale 2 is half drained (fill 0.5)
				// after 2.5 s of play. Both casts expect the arena to be a TimeArena.
				if(Arena.IsPlaying && !(Arena as TimeArena).IsScout)
				{
					_counter -= Time.deltaTime * (Arena as TimeArena).timeScale;
					this.Fill.fillAmount = _counter / _duration;
				}
				yield return null;
			}

			_message = string.Format("Cooldown Over. ({0})", this.name);
			Debug.Log(_message);
			// Standby comes back only once the counter has reached zero or below.
			this.state = State.Standby;
		}

		// 重玩后部分更改Layout的执行
		public override void Reform()
		{
			System.Action _reformIcon = (()=>{
				string key;
				ImageData _graphicData;
				switch(this.type)
				{
				case Booster.Type.ExtraStep:
				case Booster.Type.Undo:
					// The format has no placeholder, so ExtraStep and Undo both take their colour
					// from the fixed key "Booster.Sandglass". Their sprite is loaded from a
					// Resources path named after the type.
					key = string.Format("Booster.Sandglass", this.type.ToString());
					_graphicData = Customization.GetGraphical(key) as ImageData;
					this.Icon.sprite = Resources.Load<Sprite>(string.Format("Textures/Gameplay/Classic/UI/Boosters/{0}", this.type));
					this.Icon.color = _graphicData.color;
					break;
				default:
					key = string.Format("Booster.{0}", this.type.ToString());
					_graphicData = Customization.GetGraphical(key) as ImageData;
					this.Icon.sprite = _graphicData.sprite;
					this.Icon.color = _graphicData.color;
					break;
				}
			});
			_reformIcon();

			base.Reform();
		}
	}
}
