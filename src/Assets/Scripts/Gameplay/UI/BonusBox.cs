/*
 * Drives the bonus triangle and its fragment particles. Awake finds the triangle image and gives
 * it a material on the "UI.BonusBox" queue. Initialize creates the fragment system and then
 * applies the customised sprite and colour. SetTimer eases the triangle toward a height set by its
 * input and keeps the particles at its position, and Show and Hide fade both in or out.
 */
using UnityEngine;
using UnityEngine.UI;
using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class BonusBox : ViewBackup
	{
		public Image triangle;

		private ParticleSystem fragment;

		public System.Action onTerminate;

		protected override void Awake()
		{
			base.Awake();
			FindTriangle();
		}

		void FindTriangle()
		{
			var image = transform.Find<Image>("Triangle");
			image.material = ResourceManager.Instance.GetOrInsert<Material>("UI.BonusBox.Triangle@Material", Instantiate(Resources.Load("Materials/Sprites-Default")));
			image.material.renderQueue = RenderQueue.Get("UI.BonusBox");
			triangle = image;
		}

		public override void Initialize ()
		{
			base.Initialize ();
			CreateFragment();

			// Reform sets fragment.startColor, so it must run after CreateFragment.
			Reform();
		}

		void CreateFragment()
		{
			var prefab = Resources.Load("ParticleSystems/fragment");
			var _go = Instantiate(prefab) as GameObject;
			_go.name = string.Format("Fragment ({0})", _go.GetHashCode());
			_go.transform.SetParent(this.transform, false);
			var _pSys = _go.GetComponent<ParticleSystem>();
			var _pRe = _pSys.GetComponent<ParticleSystemRenderer>();
			_pRe.material = ResourceManager.Instance.GetOrInsert<Material>("VFX.Fragment@Material", Instantiate(Resources.Load("Materials/Particles-AlphaBlended")));
			_pRe.material.renderQueue = RenderQueue.Get("VFX.Fragment");
			var _graph = Customization.GetGraphical("VFX.Fragment");
			_pRe.material.mainTexture = _graph.texture;

			fragment = _pSys;
		}

		public void SetTimer(float _value)
		{
			var rt = triangle.rectTransform;
			var target = rt.anchoredPosition;
			// Moves toward the target at 5× the remaining offset per second and spins 10° per
			// second for each unit of vertical offset. Example: from y 0 with _value 0.5 the
			// target is 960, so a 0.02 s frame moves 96 units and rotates 192°.
			target.y = _value * 1920f;
			var offset = target - rt.anchoredPosition;
			var velocity = offset * 5f;
			rt.anchoredPosition += velocity * Time.deltaTime;
			var angularVelocity = offset.y * 10f;
			rt.Rotate(Vector3.forward, angularVelocity * Time.deltaTime);
			fragment.transform.position = rt.position;
		}

		public void Show()
		{
			triangle.CrossFadeAlpha(1f, 0.5f, false);
			fragment.Play();
		}

		public void Hide()
		{
			triangle.CrossFadeAlpha(0f, 0.5f, false);
			fragment.Stop();
			var rt = triangle.rectTransform;
			// Puts the triangle back at the origin so the next SetTimer starts from there. The
			// particles are moved to match.
			rt.anchoredPosition = new Vector2(0f, 0f);
			fragment.transform.position = rt.position;
		}

		// 重玩后部分更改Layout的执行
		public virtual void Reform()
		{
			var gra = Customization.GetGraphical("BonusBox.Triangle") as ImageData;
			triangle.sprite = gra.sprite;
			triangle.color = gra.color;

			fragment.startColor = triangle.color;
		}

		// 取消
		public override void Terminate()
		{
			base.Terminate();
			// Calls the handler and then clears it, so a later Terminate won't call it again
			// unless it is reassigned.
			if (onTerminate != null) {
				onTerminate();
				onTerminate = null;
			}
		}
	}
}
