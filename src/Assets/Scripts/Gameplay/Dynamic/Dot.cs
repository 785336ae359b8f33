/*
 * A dot's kind, its life cycle and its grow and shrink animation. A dead, pooled dot goes to Idle
 * via Reuse and to Alive via Play, which grows it in. While a connection holds it, it moves
 * between Linked and Alive, and it can then be Doomed. Eliminate takes it through Dying to Dead,
 * shrinking it and deactivating it so it can be reused. Special kinds are traced on the arena's
 * radar from Play until Eliminate. DotData holds a kind's themed texture and tint.
 */
using System.Collections;
using UnityEngine;

namespace Oblarel.Triangle.Gameplay.Dynamic
{
	public class Dot : MonoBehaviour
	{
		public enum Code
		{
			None = -1,
			Regular_A,
			Regular_B,
			Regular_C,
			Regular_D,
			Regular_E,
			Bonus,
			Killer,
			Wild
		}

		public enum State
		{
			Idle,
			Alive,
			Linked,
			Doomed,
			Dying,
			Dead
		}

		// Diameter in world units (a room is 1)
		public const float size = 0.5f;

		public string id;
		public Code code;
		public State state;

		private Renderer _renderer;

		public bool IsRegular
		{
			// Relies on Regular_A to Regular_E being consecutive, so a kind inserted between them
			// would count as regular.
			get { return code >= Code.Regular_A && code <= Code.Regular_E; }
		}

		public bool IsSpecial
		{
			get { return code == Code.Bonus || code == Code.Killer || code == Code.Wild; }
		}

		public bool IsReusable
		{
			get { return state == State.Dead; }
		}

		// A booster can turn it into a killer or a wild dot
		public bool IsInterchangeable
		{
			get { return state == State.Alive && IsRegular; }
		}

		public bool IsLinkable
		{
			// Bonus and Killer dots are never linkable, and Wild dots are linkable but not
			// interchangeable.
			get { return state == State.Alive && (IsRegular || code == Code.Wild); }
		}

		public bool IsSwallowable
		{
			get { return state == State.Alive; }
		}

		private float Scale
		{
			// The scale actually applied: with a ratio of 1.2, a dot is 0.5 × 1.2 = 0.6 units
			// across.
			get { return size * Preferences.Instance.dotSizeRatio; }
		}

		private UI.Radar Radar
		{
			get { return Program.Arena.View.radar; }
		}

		private void Awake()
		{
			_renderer = GetComponent<Renderer>();
			// Each dot gets its own copy of the material, so the texture set in Reform changes
			// only this dot.
			_renderer.material = Instantiate(Resources.Load<Material>("Materials/Sprites-Default"));
		}

		public void Reform()
		{
			name = string.Format("Dot [{0}]", code);

			// The key is built from the enum name, for example "Dot.Wild". The as-cast gives null
			// for an entry that is not DotData.
			DotData _data = Customization.GetGraphical(string.Format("Dot.{0}", code)) as DotData;
			_renderer.material.mainTexture = _data.texture;
		}

		public void Reuse()
		{
			gameObject.SetActive(true);
			state = State.Idle;

			Reform();
		}

		public void Play()
		{
			// Ends any resize still running, so two coroutines never write localScale at once.
			StopAllCoroutines();
			state = State.Alive;
			StartCoroutine(Resize(0.0f, Scale, 0.25f));

			if (IsSpecial)
				Radar.Trace(this);
		}

		public void Link()
		{
			state = State.Linked;
			// A linked dot shows a quarter larger. Unlink puts back Scale only from Linked, so a
			// doomed or dying dot keeps its size.
			transform.localScale = Vector3.one * Scale * 1.25f;
		}

		public void Unlink()
		{
			if (state != State.Linked)
				return;

			state = State.Alive;
			transform.localScale = Vector3.one * Scale;
		}

		// Swallowed or blown up, waiting to vanish
		public void Doom()
		{
			state = State.Doomed;
		}

		public void Eliminate()
		{
			// Makes repeat calls harmless: the radar is untraced once and the vanish is not
			// restarted.
			if (state == State.Dying || state == State.Dead)
				return;

			if (IsSpecial)
				Radar.UnTrace(this);

			StopAllCoroutines();
			state = State.Dying;
			StartCoroutine(Vanish());
		}

		private IEnumerator Vanish()
		{
			// Shrinks from the current scale, which may be the enlarged linked size or a
			// half-grown one.
			yield return StartCoroutine(Resize(transform.localScale.x, 0.0f, 0.25f));

			state = State.Dead;
			// Once inactive and Dead, IsReusable lets the arena pick this dot again.
			gameObject.SetActive(false);
		}

		private IEnumerator Resize(float _from, float _to, float _time)
		{
			// At 30 fps a 0.25 s run takes 8 frames (t goes 0 to 7/30), so t / _time never reaches
			// 1 and the line after the loop snaps to the exact target.
			for (float t = 0.0f; t < _time; t += Time.deltaTime)
			{
				transform.localScale = Vector3.one * Mathf.Lerp(_from, _to, t / _time);
				yield return null;
			}

			transform.localScale = Vector3.one * _to;
		}
	}

	// A dot's look in the theme
	public class DotData : GraphicalData
	{
		public Dot.Code code;
		public Color32 tint32;
	}
}
