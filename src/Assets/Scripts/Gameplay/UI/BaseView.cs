/*
 * Builds the gameplay HUD under this view and hands out pooled floating labels. Awake creates an
 * "Indicators" container, registers the master and "Rec" canvas groups and sets render queue
 * slots. It then instantiates the radar, combo box, bonus box and score chart prefabs, two
 * particle effects and an editor panel, all parented here. ShowScore and Belaud reuse an Indicator
 * or Laud whose reusable flag is set, or create a new one, and place it by turning a viewport
 * point into canvas units. Reform passes the layout refresh on to the combo box.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;
using B2Engine;

namespace Oblarel.Triangle.Gameplay.UI
{
	public class BaseView : View
	{
		/// <summary>
		/// Named child transforms. Awake adds "Indicators", which CreateIndicator uses as the
		/// parent of every indicator.
		/// </summary>
		public Dictionary<string, Transform> transforms;
		/// <summary>
		/// Components stored under "Object@Type" keys and filled in Awake, so interactable cannot
		/// be used until Awake has run.
		/// </summary>
		private Dictionary<string, Component> _components;

		public Radar radar;
		public ComboBox comboBox;
		public BonusBox bonusBox;
		public ScoreChart scoreChart;

		public List<Indicator> indicators;
		public List<Laud> lauds;

		/// <summary>
		/// Reads and writes the interactable flag of this object's own CanvasGroup, stored under
		/// "Master@CanvasGroup".
		/// </summary>
		public bool interactable
		{
			get
			{
				return (_components["Master@CanvasGroup"] as CanvasGroup).interactable;
			}
			set
			{
				(_components["Master@CanvasGroup"] as CanvasGroup).interactable = value;
			}
		}

		private EditorPanel _editorPanel;
		public EditorPanel EditorPanel
		{
			get
			{
				return _editorPanel;
			}
		}

		public BaseArena Arena
		{
			get
			{
				return Program.Arena;
			}
		}

		public Dictionary<string, ParticleSystem> particles;

		protected virtual void Awake()
		{
			transforms = new Dictionary<string, Transform>();
			// The empty delegate gives the += below a starting value, so invoking it runs the
			// empty body and then the container setup.
			System.Action action = delegate
			{

			};
			action += ()=>{
				var indicatorsObject = new GameObject();
				indicatorsObject.transform.SetParent(this.transform, false);
				var indicatorsRect = indicatorsObject.AddComponent<RectTransform>();
				indicatorsRect.name = string.Format("Indicators ({0})", indicatorsRect.GetHashCode());
				indicatorsRect.SetAnchor(B2Engine.Anchor.FULL);
				indicatorsRect.SetMargin(0f, 0f, 0f, 0f);
				// Add throws on a duplicate key, so this block must not run twice on the same
				// dictionary.
				this.transforms.Add("Indicators", indicatorsRect);
			};
			action();

			_components = new Dictionary<string, Component>();
			_components.Add("Master@CanvasGroup", GetComponent<CanvasGroup>());

			indicators = new List<Indicator>();
			lauds = new List<Laud>();

			// Created before CreateSpeedLine and CreateFocusLine, which add their systems to it.
			particles = new Dictionary<string, ParticleSystem>();

			_components.Add("Rec@CanvasGroup", transform.Find<CanvasGroup>("Rec"));

			// GetInt returns 0 when the key is absent, so the "Rec" child stays hidden unless the
			// stored value is exactly 1.
			if(PlayerPrefs.GetInt("Everyplay.Recording.Enabled") == 1)
			{
				transform.Find("Rec").gameObject.SetActive(true);
			}
			else
			{
				transform.Find("Rec").gameObject.SetActive(false);
			}

			// Must come before the Create calls. The particle effects read their queue slots, and
			// AddComponent runs the new BonusBox's Awake at once on an active object, which reads
			// "UI.BonusBox".
			SetupRenderQueues();

			CreateRadar();
			CreateComboBox();
			CreateBonusBox();
			CreateScoreChart();
			CreateSpeedLine();
			CreateFocusLine();

			_editorPanel = Oblarel.Triangle.Gameplay.UI.EditorPanel.Create();
			_editorPanel.transform.SetParent(this.transform, false);
		}

		protected virtual void Start()
		{
		}

		/// <summary>
		/// Virtual so a subclass can register more slots. The names here are the keys that later
		/// RenderQueue.Get calls look up.
		/// </summary>
		protected virtual void SetupRenderQueues()
		{
			RenderQueue.Insert("UI.Watermark", 1003);
			RenderQueue.Insert("VFX.SpeedLine", 1004);
			RenderQueue.Insert("VFX.FocusLine", 1005);
			RenderQueue.Insert("VFX.Fragment", 2009);
			RenderQueue.Insert("UI.BonusBox", 2010);
		}

		/// <summary>
		/// Instantiates the layout prefab and parents it with worldPositionStays false, so it keeps
		/// its authored local layout. It then attaches the Radar component, with no Initialize
		/// call.
		/// </summary>
		void CreateRadar()
		{
			var prefab = Resources.Load("Layouts/Gameplay/radar");
			var ro = Instantiate(prefab) as GameObject;
			ro.name = "Radar";
			ro.transform.SetParent(transform, false);
			var component = ro.AddComponent<Radar>();
			radar = component;
		}

		/// <summary>
		/// Same pattern as CreateRadar plus Initialize. ComboBox.Initialize applies its customised
		/// sprites and fonts through Reform.
		/// </summary>
		void CreateComboBox()
		{
			var prefab = Resources.Load("Layouts/Gameplay/comboBox");
			var ro = Instantiate(prefab) as GameObject;
			ro.name = "ComboBox";
			ro.transform.SetParent(transform, false);
			var component = ro.AddComponent<ComboBox>();
			component.Initialize();
			comboBox = component;
		}

		void CreateBonusBox()
		{
			var prefab = Resources.Load("Layouts/Gameplay/bonusBox");
			var ro = Instantiate(prefab) as GameObject;
			ro.name = "BonusBox";
			ro.transform.SetParent(transform, false);
			var component = ro.AddComponent<BonusBox>();
			component.Initialize();
			bonusBox = component;
		}

		void CreateScoreChart()
		{
			var prefab = Resources.Load("Layouts/Gameplay/scoreChart");
			var ro = Instantiate(prefab) as GameObject;
			ro.name = "ScoreChart";
			ro.transform.SetParent(transform, false);
			var component = ro.AddComponent<ScoreChart>();
			component.Initialize();
			scoreChart = component;
		}

		protected void CreateSpeedLine()
		{
			var prefab = Resources.Load("ParticleSystems/speedLine");
			var _go = Instantiate(prefab) as GameObject;
			_go.name = string.Format("SpeedLine ({0})", _go.GetHashCode());
			_go.transform.SetParent(this.transform, false);
			var _pRef = _go.GetComponent<ParticleSystem>();
			var _pr = _pRef.GetComponent<ParticleSystemRenderer>();
			// GetOrInsert looks the material up by the given key. The render queue and texture are
			// then set on whatever material it returns.
			_pr.material = ResourceManager.Instance.GetOrInsert<Material>("VFX.SpeedLine@Material", Instantiate(Resources.Load("Materials/Particles-AlphaBlended")));
			_pr.material.renderQueue = RenderQueue.Get("VFX.SpeedLine");
			var _graph = Customization.GetGraphical("VFX.SpeedLine");
			_pr.material.mainTexture = _graph.texture;

			// Add throws on a duplicate key, so CreateSpeedLine cannot run twice on one view.
			particles.Add("SpeedLine", _pRef);
		}

		void CreateFocusLine()
		{
			var prefab = Resources.Load("ParticleSystems/focusLine");
			var _go = Instantiate(prefab) as GameObject;
			_go.name = string.Format("FocusLine ({0})", _go.GetHashCode());
			_go.transform.SetParent(this.transform, false);
			var _pSys = _go.GetComponent<ParticleSystem>();
			var _pRe = _pSys.GetComponent<ParticleSystemRenderer>();
			_pRe.material = ResourceManager.Instance.GetOrInsert<Material>("VFX.FocusLine@Material", Instantiate(Resources.Load("Materials/Particles-AlphaBlended")));
			_pRe.material.renderQueue = RenderQueue.Get("VFX.FocusLine");
			var _graph = Customization.GetGraphical("VFX.FocusLine");
			_pRe.material.mainTexture = _graph.texture;

			particles.Add("FocusLine", _pSys);
		}

		/// <summary>
		/// Builds a 200×100 indicator under the "Indicators" container. The caller adds it to the
		/// pool list, as ShowScore does.
		/// </summary>
		public Indicator CreateIndicator()
		{
			var go_ = new GameObject();
			go_.transform.SetParent(transforms["Indicators"], false);
			var r = go_.AddComponent<RectTransform>();
			r.name = string.Format("Indicator ({0})", r.GetHashCode());
			r.SetAnchor(Anchor.CENTER);
			r.SetWidth(200f);
			r.SetHeight(100f);
			var c = r.gameObject.AddComponent<Indicator>();
			c.parent = this;
			c.Initialize();
			return c;
		}

		public void ShowScore(Vector2 _viewportPoint, float _value)
		{
			// The first indicator flagged reusable is recycled through Reuse. A new one is created
			// and kept only when none is free, so the list never shrinks.
			var _found = indicators.Find(_i=>_i.reusable);
			if(_found == null)
			{
				_found = CreateIndicator();
				this.indicators.Add(_found);
			}
			else
			{
				_found.Reuse();
			}

			var _canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
			// Converts the pixel size to canvas units. Example: a 1080×1920 pixel rect at
			// scaleFactor 1.5 gives 720×1280, so viewport point (0.5, 0.25) becomes anchored
			// position (360, 320).
			var _pixelRect = new Vector2(_canvas.pixelRect.width, _canvas.pixelRect.height) / _canvas.scaleFactor;
			var _position = Vector2.zero;
			_position.x = (_viewportPoint.x * _pixelRect.x);
			_position.y = (_viewportPoint.y * _pixelRect.y);
			_found.rectTransform.anchoredPosition = _position;
			// The "0" format rounds to a whole number, so 12.6 shows as 13.
			_found.score.text = _value.ToString("0");
			_found.Play();
		}

		/// <summary>
		/// Same as CreateIndicator but sized 640×80 and parented directly to this view, not to the
		/// Indicators container.
		/// </summary>
		public Laud CreateLaud()
		{
			var go_ = new GameObject();
			go_.transform.SetParent(transform, false);
			var r = go_.AddComponent<RectTransform>();
			r.name = string.Format("Laud ({0})", r.GetHashCode());
			r.SetAnchor(Anchor.CENTER);
			r.SetWidth(640f);
			r.SetHeight(80f);
			var c = r.gameObject.AddComponent<Laud>();
			c.parent = this;
			c.Initialize();
			return c;
		}

		public void Belaud(Vector2 _viewportPoint, string _text, Color _color)
		{
			// Same pooling and viewport-to-canvas conversion as ShowScore, but it sets the laud's
			// text and colour instead of a score.
			var _found = lauds.Find(l=>l.reusable);
			if(_found == null)
			{
				_found = CreateLaud();
				this.lauds.Add(_found);
			}
			else
			{
				_found.Reuse();
			}

			var _canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
			var _pixelWidth = _canvas.pixelRect.width / _canvas.scaleFactor;
			var _pixelHeight = _canvas.pixelRect.height / _canvas.scaleFactor;
			var _position = Vector2.zero;
			_position.x = (_viewportPoint.x * _pixelWidth);
			_position.y = (_viewportPoint.y * _pixelHeight);

			_found.rectTransform.anchoredPosition = _position;
			_found.label.text = _text;
			_found.SetColor(_color);
			_found.Play();
		}

		// 重玩后部分更改Layout的执行
		public virtual void Reform()
		{
			// Only the combo box is refreshed here. The other children keep their current look.
			comboBox.Reform();
		}
	}
}
