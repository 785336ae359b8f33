/*
 * Shows the component purchase page of the gallery, fading it in and out through iTween and
 * listing the component passed to Refresh. It reaches the gallery overview through its
 * MainGalleryView parent, so the catalog can be labelled with the overview's selected type.
 * Component boxes are kept in a list and recycled across refreshes instead of being destroyed.
 */
using B2Engine;
using Oblarel.Triangle.General.UI.Shared;
using Oblarel.Triangle.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Transform = UnityEngine.Transform;
using UnityEngine.UI;

namespace Oblarel.Triangle.General.UI.ThemeGallery
{
  public class ThemeInventory : ViewBackup
  {
    public CanvasGroup canvasGroup;
    public Text catalog;
    public Dictionary<string, ScrollRect> scrollRects;
    public Dictionary<string, LayoutGroup> layoutGroups;
    public Dictionary<string, Button> buttons;
    public List<CustomComponentBox> customComponentBoxes;

    public MainGalleryView mainView
    {
      get
      {
        // Null when the parent is not a MainGalleryView; overview and program both go through it.
        return this.parent as MainGalleryView;
      }
    }

    public GalleryOverview overview
    {
      get
      {
        return this.mainView.overview;
      }
    }

    public Program program
    {
      get
      {
        return this.mainView.program;
      }
    }

    /// <summary>
    /// The catalog grid is found through the ScrollRect's content, so FindScrollRects must run
    /// before FindLayoutGroups.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      this.canvasGroup = this.transform.GetComponent<CanvasGroup>();
      this.catalog = this.transform.Find<Text>("Catalog/Label/Text");
      this.customComponentBoxes = new List<CustomComponentBox>();
      this.FindScrollRects();
      this.FindLayoutGroups();
      this.FindButtons();
    }

    private void FindScrollRects()
    {
      this.scrollRects = new Dictionary<string, ScrollRect>();
      ScrollRect component = this.transform.Find<ScrollRect>("Catalog/ScrollView");
      this.scrollRects.Add("Catalog", component);
    }

    private void FindLayoutGroups()
    {
      this.layoutGroups = new Dictionary<string, LayoutGroup>();
      GridLayoutGroup component = this.scrollRects["Catalog"].content.GetComponent<GridLayoutGroup>();
      this.layoutGroups.Add("Catalog.Content", component);
    }

    private void FindButtons()
    {
      this.buttons = new Dictionary<string, Button>();
    }

    public override void Initialize()
    {
      base.Initialize();
      // Starts fully transparent; the input flags keep their prefab values until DoShow or DoHide
      // changes them.
      this.OnFade(0.0f);
    }

    public void Show()
    {
      // Coroutines started by name can be stopped by name, so stopping both before starting keeps
      // only one of show and hide running.
      this.StopCoroutine("DoShow");
      this.StopCoroutine("DoHide");
      this.StartCoroutine("DoShow");
    }

    private IEnumerator DoShow()
    {
      // Stops the running alpha tween and waits one frame before starting a new one from the
      // current alpha, with OnFade called on every update.
      iTween.StopByName(this.gameObject, "Alpha");
      yield return null;
      iTween.ValueTo(this.gameObject, iTween.Hash("name", "Alpha", "from", this.canvasGroup.alpha, "to", 1f, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "OnFade"));
      // Input is enabled only after the 0.5 s tween time has passed, so the page cannot be clicked
      // while it is still fading in.
      yield return new WaitForSeconds(0.5f);
      this.canvasGroup.blocksRaycasts = true;
      this.canvasGroup.interactable = true;
    }

    public void Hide()
    {
      this.StopCoroutine("DoShow");
      this.StopCoroutine("DoHide");
      this.StartCoroutine("DoHide");
    }

    private IEnumerator DoHide()
    {
      // Input is disabled at once, before the fade-out, so the page stops taking clicks as soon as
      // hiding starts.
      this.canvasGroup.blocksRaycasts = false;
      this.canvasGroup.interactable = false;
      iTween.StopByName(this.gameObject, "Alpha");
      yield return null;
      iTween.ValueTo(this.gameObject, iTween.Hash("name", "Alpha", "from", this.canvasGroup.alpha, "to", 0.0f, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "OnFade"));
    }

    private void OnFade(float _value)
    {
      this.canvasGroup.alpha = _value;
    }

    public void Refresh(CustomComponent _component)
    {
      this.catalog.text = this.overview.selectedType.ToString();
      // All existing boxes are recycled first. Then the first box marked reusable is overwritten
      // with the component and reused; a new box is created and added to the list only if no box
      // is reusable.
      int count = this.customComponentBoxes.Count;
      for (int index = 0; index < count; ++index)
        this.customComponentBoxes[index].Recycle();
      Transform content = this.layoutGroups["Catalog.Content"].transform;
      CustomComponentBox customComponentBox = this.customComponentBoxes.Find(_c => _c.reusable);
      if (customComponentBox == null)
      {
        CustomComponentBox _box = this.CreateCustomComponentBox(_component);
        _box.transform.SetParent(content, false);
        this.customComponentBoxes.Add(_box);
      }
      else
      {
        customComponentBox.Overwrite(_component);
        customComponentBox.Reuse();
      }
    }

    private CustomComponentBox CreateCustomComponentBox(CustomComponent _model)
    {
      CustomComponent.Type type = (CustomComponent.Type) _model.type;
      // The box is named after its component type and the object's hash code and parented here;
      // Refresh then moves it into the catalog grid. Initialize runs before Overwrite loads the
      // model.
      GameObject _gameObject = UnityEngine.Object.Instantiate(Resources.Load("Layouts/General/Shared/customComponentBox")) as GameObject;
      _gameObject.name = string.Format("CustomPartBox[{0}] ({1})", type.ToString(), _gameObject.GetHashCode());
      _gameObject.transform.SetParent(this.transform, false);
      CustomComponentBox _box = _gameObject.AddComponent<CustomComponentBox>();
      _box.parent = this;
      _box.Initialize();
      _box.Overwrite(_model);
      return _box;
    }

    public override void Eliminate()
    {
      this.Hide();
      this.Invoke("Terminate", 1f);
    }
  }
}
