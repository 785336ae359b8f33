/*
 * Runs a two-page theme gallery. An overview page and a component purchase page sit side by side
 * in one grid, and the view slides the grid horizontally between them. Initialize builds both
 * pages as children, makes each grid cell as wide as the canvas and enters the Overview phase.
 * MoveTo then hides the old page, shows the new one and slides the grid so the new page's cell is
 * in view. Fades and button slides run as coroutines stored in a dictionary by name, so starting
 * one cancels the earlier run under the same name. Purchases go through popups whose confirm
 * button calls the web client, and user data from a successful response is synchronised into
 * Preferences.
 */
using B2Engine;
using Oblarel.Triangle.Common.UI;
using Oblarel.Triangle.General.UI.Shared;
using Oblarel.Triangle.Models;
using Oblarel.Triangle.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Transform = UnityEngine.Transform;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Oblarel.Triangle.General.UI.ThemeGallery
{
  using Theme = Oblarel.Triangle.Models.Theme;
  public class MainGalleryView : ViewBackup
  {
    /// <summary>
    /// Holds the root CanvasGroup under the key "Root@CanvasGroup"; both Fade overloads read it
    /// from here.
    /// </summary>
    private Dictionary<string, Component> _components;
    /// <summary>
    /// Running coroutines keyed "Reveal", "Conceal", "Fade" and "Flip", so each can be stopped
    /// before a new one with the same key is started.
    /// </summary>
    private Dictionary<string, IEnumerator> _routines;
    /// <summary>
    /// Current page; MoveTo reads it to know which page to hide before overwriting it.
    /// </summary>
    public Phase phase;
    public GalleryOverview overview;
    public CanvasGroup canvasGroup;
    public Image background;
    public ThemeInventory themeInventory;
    public Dictionary<string, Button> buttons;
    public Dictionary<string, LayoutGroup> layoutGroups;
    public bool isModified;
    /// <summary>
    /// Set by SetSelectedComponent and handed to the inventory's Refresh when MoveTo enters the
    /// Purchase phase.
    /// </summary>
    private CustomComponent currentCustomComponent;

    public Home home
    {
      get
      {
        // Resolves to null when the parent is not a Home; program, the purchase popups and
        // Eliminate all go through this property.
        return this.parent as Home;
      }
    }

    public Program program
    {
      get
      {
        return this.home.program;
      }
    }

    public string SelectedComponentId { get; private set; }

    public string SelectedComponentName { get; private set; }

    public int SelectedComponentCost { get; private set; }

    /// <summary>
    /// Caches the root CanvasGroup, finds the content grid and the buttons, and localises the two
    /// button labels. These lookups must be done before Initialize, which reads
    /// layoutGroups["Content"].
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      this._components = new Dictionary<string, Component>();
      this._components.Add("Root@CanvasGroup", this.gameObject.GetComponent<CanvasGroup>());
      this._routines = new Dictionary<string, IEnumerator>();
      this.background = this.transform.Find<Image>("Background");
      this.FindLayoutGroups();
      this.FindButtons();
      this.transform.Find<Text>("Back/Label").text = Localization.Get("Common.Back");
      this.transform.Find<Text>("Customize/Label").text = Localization.Get("Home.Customize");
    }

    /// <summary>
    /// Copies the id, subject and cost for the purchase popup and keeps the whole component for the
    /// inventory page. Call it before MoveTo(Phase.Purchase) so the inventory shows this component.
    /// </summary>
    public void SetSelectedComponent(CustomComponent _component)
    {
      this.SelectedComponentId = _component.id;
      this.SelectedComponentName = _component.subject;
      this.SelectedComponentCost = _component.cost;
      this.currentCustomComponent = _component;
    }

    public void AddThemeSet(string _id, string _name)
    {
      Debug.LogFormat("Theme: {0} - ID: {1}", _name, _id);
    }

    private void FindLayoutGroups()
    {
      this.layoutGroups = new Dictionary<string, LayoutGroup>();
      GridLayoutGroup component = this.transform.Find<GridLayoutGroup>("Content");
      this.layoutGroups.Add("Content", component);
    }

    private void FindButtons()
    {
      // The "Back" and "Customize" keys are also read by Revealer and Concealer to move these two
      // buttons.
      this.buttons = new Dictionary<string, Button>();
      Button backButton = this.transform.Find<Button>("Back");
      backButton.onClick.AddListener(this.OnBackClicked);
      this.buttons.Add("Back", backButton);
      Button customizeButton = this.transform.Find<Button>("Customize");
      customizeButton.onClick.AddListener(this.OnCustomizeClicked);
      this.buttons.Add("Customize", customizeButton);
    }

    /// <summary>
    /// Opens a yes/no popup whose text depends on the phase. The affirmative button gets the buy
    /// handler only when something is left to buy; otherwise the popup just reports ownership.
    /// </summary>
    private void OnBuyClicked()
    {
      PopupBox child = this.home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
      child.type = PopupBox.Type.Polar;
      child.Initialize();
      switch (this.phase)
      {
        case Phase.Overview:
          // A theme counts as owned only when every one of its components is found in Preferences,
          // so a theme with no components counts as owned and shows the "already own" message.
          bool flag = true;
          // Locates the theme the overview has selected, by id, to get its component list.
          int index = this.overview.themes.FindIndex((Predicate<Theme>) (t => t.Id == this.overview.SelectedThemeId));
          foreach (CustomComponent customComponent in this.overview.themes[index].components)
          {
            if (Preferences.Instance.FindCustomComponent(customComponent.id) == null)
            {
              flag = false;
              break;
            }
          }
          if (!flag)
          {
            child.affirmative.onClick.AddListener(new UnityAction(this.BuyThemePress));
            child.SetSubject("Buy Theme");
            child.SetMessage(string.Format("Would you like to buy theme {0} for {1} Triangle Points?", (object) this.overview.SelectedThemeName, (object) this.overview.SelectedThemeCost));
            break;
          }
          child.SetSubject("Buy Theme");
          child.SetMessage("You already own this theme!");
          break;
        case Phase.Purchase:
          // In the Purchase phase ownership is checked for the single selected component instead.
          if (Preferences.Instance.FindCustomComponent(this.SelectedComponentId) == null)
          {
            child.affirmative.onClick.AddListener(new UnityAction(this.BuyComponentPress));
            child.SetSubject("Buy Component");
            child.SetMessage(string.Format("Would you like to buy component {0} for {1} Triangle Points?", (object) this.SelectedComponentName, (object) this.SelectedComponentCost));
            break;
          }
          child.SetSubject("Buy Component");
          child.SetMessage("You already own this component!");
          break;
      }
    }

    private void BuyThemePress()
    {
      Debug.Log((object) "Buying theme");
      // On success a confirmation popup is shown and then the returned user data is passed to
      // Preferences.Synchronize. On failure the error string becomes the popup message and
      // Preferences are not touched.
      WebClient.Instance.BuyTheme(this.overview.SelectedThemeId, (Action<UserData>) (_userData =>
      {
        PopupBox child = this.home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
        child.type = PopupBox.Type.Confirm;
        child.Initialize();
        child.SetSubject("Purchasing");
        child.SetMessage("Theme purchased successfully!");
        Preferences.Instance.Synchronize(_userData);
      }), (Action<string>) (_err =>
      {
        PopupBox child = this.home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
        child.type = PopupBox.Type.Confirm;
        child.Initialize();
        child.SetSubject("Purchasing error");
        child.SetMessage(_err);
      }));
    }

    private void BuyComponentPress()
    {
      Debug.Log((object) "Buy Component press");
      // Same flow as BuyThemePress, but for the component id stored by SetSelectedComponent.
      WebClient.Instance.BuyComponent(this.SelectedComponentId, (Action<UserData>) (_userData =>
      {
        PopupBox child = this.home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
        child.type = PopupBox.Type.Confirm;
        child.Initialize();
        child.SetSubject("Purchasing");
        child.SetMessage("Component purchased successfully!");
        Preferences.Instance.Synchronize(_userData);
      }), (Action<string>) (_err =>
      {
        PopupBox child = this.home.AddChild<PopupBox>(Resources.Load("Layouts/Common/popupBox"));
        child.type = PopupBox.Type.Confirm;
        child.Initialize();
        child.SetSubject("Purchasing error");
        child.SetMessage(_err);
      }));
    }

    private void OnBackClicked()
    {
      Debug.Log("[Gallery] OnBackClicked");
      // From the overview, Back reloads Preferences and closes the gallery; from any other phase
      // it returns to the overview instead of closing.
      switch (this.phase)
      {
        case Phase.Overview:
          Preferences.Instance.Load();
          this.Eliminate();
          break;
        default:
          this.MoveTo(Phase.Overview);
          break;
      }
    }

    private void OnCustomizeClicked()
    {
      Debug.Log("[Gallery] OnCustomizeClicked");
      // The redirect key is written before Eliminate, so it is already stored when Eliminate calls
      // home.Return.
      PlayerPrefs.SetString("AutoRedirect", "Customize");
      this.Eliminate();
    }

    /// <summary>
    /// Order matters here. The cell size is set before the pages are parented. The overview is
    /// added before the inventory, so it takes the first grid cell and the inventory the second.
    /// Alpha is forced to 0 so Show fades in from fully transparent.
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();
      this.SetupLayoutGroups();
      this.CreateOverview();
      this.CreateThemeInventory();
      this.Fade(0.0f);
      this.Show();
      this.MoveTo(Phase.Overview);
    }

    private void SetupLayoutGroups()
    {
      Canvas canvas = Program.GetCanvas(RenderMode.ScreenSpaceCamera);
      // Converts the camera canvas size from pixels to canvas units so each cell is one screen
      // wide; a 2160-pixel-wide canvas at scale factor 2 gives 1080-wide cells, each with a fixed
      // height of 1920.
      Vector2 area = new Vector2(canvas.pixelRect.width, canvas.pixelRect.height) / canvas.scaleFactor;
      (this.layoutGroups["Content"] as GridLayoutGroup).cellSize = new Vector2(area.x, 1920f);
    }

    private void CreateOverview()
    {
      Transform content = this.layoutGroups["Content"].transform;
      GalleryOverview child = this.AddChild<GalleryOverview>(Resources.Load("Layouts/General/ThemeGallery/themeOverview"));
      child.transform.SetParent(content, false);
      child.Initialize();
      this.overview = child;
    }

    private void CreateThemeInventory()
    {
      Transform content = this.layoutGroups["Content"].transform;
      ThemeInventory child = this.AddChild<ThemeInventory>(Resources.Load("Layouts/General/ThemeGallery/themeInventory"));
      child.transform.SetParent(content, false);
      child.Initialize();
      this.themeInventory = child;
    }

    public void Show()
    {
      // Stopping both Reveal and Conceal first keeps the two slides from fighting over the button
      // positions.
      string[] keys = new string[2]
      {
        "Reveal",
        "Conceal"
      };
      foreach (string key in keys)
      {
        if (this._routines.ContainsKey(key))
        {
          this.StopCoroutine(this._routines[key]);
          this._routines.Remove(key);
        }
      }
      this._routines.Add("Reveal", this.Revealer());
      this.StartCoroutine(this._routines["Reveal"]);
    }

    /// <summary>
    /// Fades the whole view in over 0.5 s and, at the same time, eases the Back button from its
    /// current x to 0 each frame.
    /// </summary>
    private IEnumerator Revealer()
    {
      this.Fade(1f, 0.5f);
      RectTransform rect = this.buttons["Back"].transform as RectTransform;
      // Only Back's start position is read. Customize is placed at Back's position reflected about
      // the vertical axis, so (x, y) becomes (-x, y): Back at x = -300 puts Customize at x = 300,
      // and both reach x = 0 together.
      Vector2 from = rect.anchoredPosition;
      Vector2 to = new Vector2(0.0f, from.y);
      float duration = 0.5f;
      float time = 0.0f;
      while (time <= duration)
      {
        time += Time.deltaTime;
        (this.buttons["Back"].transform as RectTransform).anchoredPosition = B2Engine.Math.EaseOutQuad(time, from, to, duration);
        (this.buttons["Customize"].transform as RectTransform).anchoredPosition = Vector2.Reflect(B2Engine.Math.EaseOutQuad(time, from, to, duration), Vector2.right);
        yield return new WaitForEndOfFrame();
      }
    }

    public void Hide()
    {
      string[] keys = new string[2]
      {
        "Reveal",
        "Conceal"
      };
      foreach (string key in keys)
      {
        if (this._routines.ContainsKey(key))
        {
          this.StopCoroutine(this._routines[key]);
          this._routines.Remove(key);
        }
      }
      this._routines.Add("Conceal", this.Concealer());
      this.StartCoroutine(this._routines["Conceal"]);
    }

    private IEnumerator Concealer()
    {
      this.Fade(0.0f, 0.5f);
      RectTransform rect = this.buttons["Back"].transform as RectTransform;
      Vector2 from = rect.anchoredPosition;
      // The hide target pushes Back left by its own width, and through the reflection Customize
      // moves right by the same amount; a 300-wide button ends at x = -300 and Customize at x =
      // 300.
      Vector2 to = new Vector2(-rect.sizeDelta.x, from.y);
      float duration = 0.5f;
      float time = 0.0f;
      while (time <= duration)
      {
        time += Time.deltaTime;
        (this.buttons["Back"].transform as RectTransform).anchoredPosition = B2Engine.Math.EaseOutQuad(time, from, to, duration);
        (this.buttons["Customize"].transform as RectTransform).anchoredPosition = Vector2.Reflect(B2Engine.Math.EaseOutQuad(time, from, to, duration), Vector2.right);
        yield return new WaitForEndOfFrame();
      }
    }

    /// <summary>
    /// Sets alpha directly with no animation; Fader calls it every frame.
    /// </summary>
    private void Fade(float value)
    {
      (this._components["Root@CanvasGroup"] as CanvasGroup).alpha = value;
    }

    /// <summary>
    /// Restarts the fade from whatever alpha is current, so a fade started part-way picks up from
    /// there instead of jumping.
    /// </summary>
    private void Fade(float value, float duration)
    {
      if (this._routines.ContainsKey("Fade"))
      {
        this.StopCoroutine(this._routines["Fade"]);
        this._routines.Remove("Fade");
      }
      this._routines.Add("Fade", this.Fader(value, duration));
      this.StartCoroutine(this._routines["Fade"]);
    }

    private IEnumerator Fader(float value, float duration)
    {
      CanvasGroup canvasGroup = this._components["Root@CanvasGroup"] as CanvasGroup;
      // The start alpha is read once, when the coroutine first runs. After that, each frame passes
      // the elapsed time, start, target and duration to Math.Linear.
      float from = canvasGroup.alpha;
      float to = value;
      float time = 0.0f;
      while (time <= duration)
      {
        time += Time.deltaTime;
        this.Fade(B2Engine.Math.Linear(time, from, to, duration));
        yield return new WaitForEndOfFrame();
      }
    }

    public void Refresh()
    {
    }

    /// <summary>
    /// Hides the view, returns control to Home at once and invokes Terminate by name one second
    /// later, after the 0.5 s fade and slides have had time to finish.
    /// </summary>
    public override void Eliminate()
    {
      this.Hide();
      this.home.Return();
      this.Invoke("Terminate", 1f);
    }

    public void MoveTo(Phase phase)
    {
      // The page of the phase being left is hidden first, while this.phase still holds the old
      // value.
      switch (this.phase)
      {
        case Phase.Overview:
          this.overview.Hide();
          break;
        case Phase.Purchase:
          this.themeInventory.Hide();
          break;
      }
      this.phase = phase;
      switch (this.phase)
      {
        case Phase.Overview:
          // Entering the overview clears the selected id and name but leaves SelectedComponentCost
          // unchanged.
          this.SelectedComponentId = string.Empty;
          this.SelectedComponentName = string.Empty;
          this.overview.Show();
          this.overview.Refresh();
          break;
        case Phase.Purchase:
          this.themeInventory.Show();
          // The inventory is refreshed with the component last passed to SetSelectedComponent,
          // which is null if that method was never called.
          this.themeInventory.Refresh(this.currentCustomComponent);
          break;
      }
      // Slides the grid to the new phase's cell, even when the phase did not change.
      this.Flip(phase);
    }

    public void Flip(Phase phase)
    {
      // Cancels any running slide so the new one starts from the grid's current position.
      if (this._routines.ContainsKey("Flip"))
      {
        this.StopCoroutine(this._routines["Flip"]);
        this._routines.Remove("Flip");
      }
      this._routines.Add("Flip", this.Flipper(phase));
      this.StartCoroutine(this._routines["Flip"]);
    }

    private IEnumerator Flipper(Phase _phase)
    {
      int _index = (int) _phase;
      GridLayoutGroup _layoutGroup = this.layoutGroups["Content"] as GridLayoutGroup;
      RectTransform _rect = this.layoutGroups["Content"].transform as RectTransform;
      Vector2 _from = _rect.anchoredPosition;
      // The grid offset is the phase's integer value times minus the cell width; with 1080-wide
      // cells, value 1 targets x = -1080 to show the second cell, and value 0 targets x = 0.
      Vector2 _to = new Vector2(_index * -_layoutGroup.cellSize.x, _from.y);
      float _duration = 0.5f;
      float _time = 0.0f;
      while (_time < _duration)
      {
        _time += Time.deltaTime;
        _rect.anchoredPosition = B2Engine.Math.EaseOutQuad(_time, _from, _to, _duration);
        yield return null;
      }
    }
  }
}
