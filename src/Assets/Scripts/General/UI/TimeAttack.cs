/*
 * Drives the time-attack menu, whose singleplayer, multiplayer and back buttons raise C# events
 * for the owner to handle. Create instantiates the prefab and attaches the component; Awake wires
 * the buttons, and Start fades the menu in and slides the Back button into place. Animations run
 * as coroutines stored in a dictionary by name, so a new show, hide or fade cancels the one it
 * replaces. Close disables input, plays the hide animation and invokes Dispose after one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using B2Engine;

namespace Oblarel.Triangle.General.UI
{
  public class TimeAttack : View
  {
    /// <summary>
    /// Running coroutines under "Expand", "Collapse" and "Fade", at most one per key.
    /// </summary>
    private Dictionary<string, IEnumerator> _routines;

    public event EventHandler OnSingleplayerButtonClicked;
    public event EventHandler OnMultiplayerButtonClicked;
    public event EventHandler OnBackButtonClicked;

    /// <summary>
    /// When the instantiated object is active, Awake runs inside AddComponent, so the returned
    /// instance is already wired and callers can subscribe to its events straight away.
    /// </summary>
    public static TimeAttack Create()
    {
      UnityEngine.Object obj = Resources.Load("Layouts/General/TimeAttack");

      GameObject gameObject = Instantiate(obj) as GameObject;
      gameObject.name = "TimeAttack";

      return gameObject.AddComponent<TimeAttack>();
    }

    void Awake()
    {
      components = new Dictionary<string, Component>();
      _routines = new Dictionary<string, IEnumerator>();

      components.Add("Root@CanvasGroup", gameObject.GetComponent<CanvasGroup>());
      components.Add("Options.Singleplayer@Button", transform.Find("Options/Singleplayer").GetComponent<Button>());
      components.Add("Options.Multiplayer@Button", transform.Find("Options/Multiplayer").GetComponent<Button>());
      components.Add("Back@Button", transform.Find("Back").GetComponent<Button>());

      // The click sound is subscribed first, so it plays before any handler a caller adds later.
      OnSingleplayerButtonClicked += (sender, e) => { AudioPlayer.Play("SFX.Click"); };
      OnMultiplayerButtonClicked  += (sender, e) => { AudioPlayer.Play("SFX.Click"); };
      OnBackButtonClicked         += (sender, e) => { AudioPlayer.Play("SFX.Click"); };

      (components["Options.Singleplayer@Button"] as Button).onClick.AddListener(() => 
      { 
        // Each raise checks for null, although every event already carries the sound handler from
        // above.
        if (OnSingleplayerButtonClicked != null)
          OnSingleplayerButtonClicked(this, EventArgs.Empty);
      });

      (components["Options.Multiplayer@Button"] as Button).onClick.AddListener(() => 
      { 
        if (OnMultiplayerButtonClicked != null)
          OnMultiplayerButtonClicked(this, EventArgs.Empty);
      });

      (components["Back@Button"] as Button).onClick.AddListener(() => 
      { 
        if (OnBackButtonClicked != null)
          OnBackButtonClicked(this, EventArgs.Empty);
      });

      transform.Find("Options/Singleplayer/Label").GetComponent<Text>().text = Localization.Get("Home.Singleplayer");
      transform.Find("Options/Multiplayer/Label").GetComponent<Text>().text = Localization.Get("Home.Multiplayer");
      transform.Find("Back/Label").GetComponent<Text>().text = Localization.Get("Common.Back");
    }

    void Start()
    {
      // Alpha is forced to 0 before Show so the fade-in starts from fully transparent.
      Fade(0f);
      Show();
    }

    public void Show()
    {
      string[] keys = new string[]
      {
        "Expand",
        "Collapse"
      };

      // Both slide routines are stopped so Expand and Collapse never move the Back button at the
      // same time.
      for (int i = 0, j = keys.Length; i < j; ++i)
      {
        string key = keys[i];

        if (!_routines.ContainsKey(key)) continue;

        StopCoroutine(_routines[key]);
        _routines.Remove(key);
      }

      _routines.Add("Expand", Expand());
      StartCoroutine(_routines["Expand"]);
    }

    IEnumerator Expand()
    {
      // Waits one frame before starting the fade and the slide.
      yield return null;

      Fade(1f, 0.5f);

      RectTransform rect = (components["Back@Button"] as Button).transform as RectTransform;
      Vector2 from = rect.anchoredPosition;
      // Only Back slides, from its current x to 0, keeping its y.
      Vector2 to = new Vector2(0f, from.y);
      float time = 0f;
      float duration = 0.5f;

      while (time <= duration)
      {
        time += Time.deltaTime;

        rect.anchoredPosition = B2Engine.Math.EaseOutQuad(time, from, to, duration);

        yield return new WaitForEndOfFrame();
      }
    }

    public void Hide()
    {
      string[] keys = new string[]
      {
        "Expand",
        "Collapse"
      };

      for (int i = 0, j = keys.Length; i < j; ++i)
      {
        string key = keys[i];

        if (!_routines.ContainsKey(key)) continue;

        StopCoroutine(_routines[key]);
        _routines.Remove(key);
      }

      _routines.Add("Collapse", Collapse());
      StartCoroutine(_routines["Collapse"]);
    }

    IEnumerator Collapse()
    {
      yield return null;

      Fade(0f, 0.5f);

      RectTransform rect = (components["Back@Button"] as Button).transform as RectTransform;
      Vector2 from = rect.anchoredPosition;
      // Collapse moves Back to a fixed x of -480 rather than to an offset taken from the button's
      // size.
      Vector2 to = new Vector2(-480f, from.y);
      float time = 0f;
      float duration = 0.5f;

      while (time <= duration)
      {
        time += Time.deltaTime;

        rect.anchoredPosition = B2Engine.Math.EaseOutQuad(time, from, to, duration);

        yield return new WaitForEndOfFrame();
      }
    }
            
    public void Fade(float value)
    {
      CanvasGroup canvasGroup = components["Root@CanvasGroup"] as CanvasGroup;
      canvasGroup.alpha = value;
    }

    public void Fade(float value, float duration)
    {
      // Stops any running fade so the new one starts from the current alpha.
      string[] keys = new string[]
      {
        "Fade"
      };

      for (int i = 0, j = keys.Length; i < j; ++i)
      {
        string key = keys[i];

        if (!_routines.ContainsKey(key)) continue;

        StopCoroutine(_routines[key]);
        _routines.Remove(key);
      }

      _routines.Add("Fade", Fader(value, duration));
      StartCoroutine(_routines["Fade"]);
    }

    IEnumerator Fader(float value, float duration)
    {
      CanvasGroup canvasGroup = components["Root@CanvasGroup"] as CanvasGroup;
      // The start alpha is read once, when the coroutine first runs; each frame then sets the
      // alpha from Math.Linear of the elapsed time.
      float from = canvasGroup.alpha;
      float to = value;
      float time = 0f;

      while (time <= duration)
      {
        time += Time.deltaTime;

        Fade(B2Engine.Math.Linear(time, from, to, duration));

        yield return new WaitForEndOfFrame();
      }
    }

    /// <summary>
    /// Input is disabled before hiding so the menu takes no further clicks, and Dispose is invoked
    /// one second later, after the 0.5 s animations.
    /// </summary>
    public override void Close()
    {
      (components["Root@CanvasGroup"] as CanvasGroup).interactable = false;

      Hide();
      Invoke("Dispose", 1f);
    }

    public override void Dispose()
    {
      base.Dispose();
    }
  }
}
