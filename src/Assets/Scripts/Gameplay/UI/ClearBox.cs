/*
 * Plays a short "Clear" banner. Initialize builds two texts, one upright and one flipped, starting
 * 1024 units left and right of centre. It styles them through Reform, starts the slide coroutine
 * and schedules Terminate after 2 s. The coroutine slides both texts to the centre, then one
 * second later sends the upright one up and the flipped one down while they fade. Terminate
 * invokes onTerminated.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class ClearBox : ViewBackup
	{
		public Text noumenon;
		public Text replicate;

		public System.Action onTerminated;

		/// <summary>
		/// Each of these properties chains through the previous one, from parent to view to its
		/// Arena to that arena's program.
		/// </summary>
		public BaseView view
		{
			get
			{
				return parent as BaseView;
			}
		}

		public BaseArena arena
		{
			get
			{
				return view.Arena;
			}
		}

		public Program program
		{
			get
			{
				return arena.program;
			}
		}

		/// <summary>
		/// Empty override, so the base Awake does not run for this box. Everything is built in
		/// Initialize.
		/// </summary>
		protected override void Awake()
		{
		}

		public override void Initialize()
		{
			noumenon = CreateNoumenon();
			replicate = CreateReplicate();
			
			// Must come after both Create calls, since it restyles their fonts and colours.
			Reform();
			StartCoroutine(Inbetweening());

			Invoke("Terminate", 2f);//0.5 + 1.0 + 0.5 = 2.0s
		}

		Text CreateNoumenon()
		{
			var go_ = new GameObject();
			go_.transform.SetParent(this.transform, false);
			var r = go_.AddComponent<RectTransform>();
			r.name = string.Format("Noumenon ({0})", r.GetHashCode());
			r.SetAnchor(Anchor.MIDDLE_CENTER);
			r.SetWidth(512f);
			r.SetHeight(128f);
			r.SetPivot(Pivot.MIDDLE_CENTER);
			r.anchoredPosition = new Vector2(-1024f, 0f);
			r.transform.localScale = new Vector3(1f, 1f, 1f);
			var text = r.gameObject.AddComponent<Text>();
			text.text = "Clear";
			text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
			text.fontSize = 96;
			text.alignment = TextAnchor.MiddleCenter;
			text.color = Color.white;
			return text;
		}

		Text CreateReplicate()
		{
			var go_ = new GameObject();
			go_.transform.SetParent(this.transform, false);
			var r = go_.AddComponent<RectTransform>();
			r.name = string.Format("Replicate ({0})", r.GetHashCode());
			r.SetAnchor(Anchor.MIDDLE_CENTER);
			r.SetWidth(512f);
			r.SetHeight(128f);
			r.SetPivot(Pivot.MIDDLE_CENTER);
			r.anchoredPosition = new Vector2(1024f, 0f);
			// A y scale of -1 mirrors this copy vertically.
			r.transform.localScale = new Vector3(1f, -1f, 1f);
			var text = r.gameObject.AddComponent<Text>();
			text.text = "Clear";
			text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
			text.fontSize = 96;
			text.alignment = TextAnchor.MiddleCenter;
			text.color = Color.white;
			return text;
		}

		IEnumerator Inbetweening()
		{
			var _from = noumenon.rectTransform.anchoredPosition;
			var _to = Vector2.zero;
			// iTween calls back by method name, so renaming OnNoumenonSlideTo or
			// OnReplicateSlideTo stops the movement.
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", _from,
				"to", _to,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnNoumenonSlideTo"
				));

			_from = replicate.rectTransform.anchoredPosition;
			_to = Vector2.zero;
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", _from,
				"to", _to,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnReplicateSlideTo"
				));

			// The wait starts as the 0.5 s slide-in starts, so the texts rest at the centre for
			// 0.5 s and the exit slides end at 1.5 s.
			yield return new WaitForSeconds(1f);

			_from = noumenon.rectTransform.anchoredPosition;
			_to = new Vector2(0f, 512f);
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", _from,
				"to", _to,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnNoumenonSlideTo"
				));

			// The 0.25 s fade finishes halfway through the 0.5 s exit slide.
			noumenon.CrossFadeAlpha(0f, 0.25f, false);

			_from = replicate.rectTransform.anchoredPosition;
			_to = new Vector2(0f, -512f);
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", _from,
				"to", _to,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"onupdate", "OnReplicateSlideTo"
				));

			replicate.CrossFadeAlpha(0f, 0.25f, false);
		}

		void OnNoumenonSlideTo(Vector2 _value)
		{
			noumenon.rectTransform.anchoredPosition = _value;
		}

		void OnReplicateSlideTo(Vector2 _value)
		{
			replicate.rectTransform.anchoredPosition = _value;
		}

		// 重玩后部分更改Layout的执行
		public virtual void Reform()
		{
			// Takes its fonts and colours from the "ReadyBox" text styles.
			var _textualData = Customization.GetTextual("ReadyBox.Noumenon");
			noumenon.font = _textualData.font;
			noumenon.color = _textualData.color;

			_textualData = Customization.GetTextual("ReadyBox.Replicate");
			replicate.font = _textualData.font;
			replicate.color = _textualData.color;
		}

		public override void Eliminate()
		{

		}

		public override void Terminate()
		{
			base.Terminate();
			// The handler is not cleared after the call.
			if (onTerminated != null)
				onTerminated();
		}
	}
}
