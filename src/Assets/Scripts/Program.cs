/*
 * Sets up the scene's root. Awake builds the camera holder and one canvas per render mode, and
 * Start loads the audio, initializes the services, starts the reskin coroutine and boots. Launch
 * opens the language selection or the splash. After that, Redirect clears every child and builds
 * the home or an arena. Instance, Arena and the canvases are shared statically, so GetCanvas works
 * only after Awake. Restart clears and boots again without rerunning Start.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Audio;
using Oblarel;
using Oblarel.Triangle;
using Oblarel.Triangle.Capture;
using Oblarel.Triangle.Data.Json;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.General.UI;
using Oblarel.Triangle.Net;
using CustomComponent = Oblarel.Triangle.Models.CustomComponent;

// The first scene's root: starts the game, switches sites and restarts
public class Program : ViewBackup
{
    public static string version = "3.0.1";
    public static Program Instance { get; private set; }
    public static GameObject Stage;
    public static BaseArena Arena;

    public Dictionary<string, MonoBehaviour> elements;
    public Cameraman cameraman;
    private Dictionary<RenderMode, Canvas> _canvases;

    private static readonly string[] Clips = {
        "BGM.Title", "BGM.Home",
        "SFX.Click", "SFX.Confirm", "SFX.Cancel", "SFX.Pop", "SFX.PopupExpand", "SFX.PopupCollapse",
        "SFX.CatchUp_01", "SFX.CatchUp_02", "SFX.GameStart", "SFX.Prestige", "SFX.Incorrect",
        "SFX.Alarm", "SFX.Booster.Activitate", "SFX.Booster.Sandglass", "SFX.Heartbeat", "SFX.Interchange", "SFX.Tick",
        "SFX.Drip", "SFX.Explosion_01", "SFX.Explosion_02", "SFX.Explosion_03", "SFX.Explosion_04"
    };

    protected override void Awake()
    {
        base.Awake();
        // This is set before anything else runs, since the static helpers all go through Instance.
        Instance = this;
        elements = new Dictionary<string, MonoBehaviour>();

        cameraman = new GameObject("Cameraman").AddComponent<Cameraman>();
        cameraman.Initialize();

        _canvases = new Dictionary<RenderMode, Canvas>();
        // Both canvases render through the cameraman's camera; Unity ignores worldCamera on the
        // overlay canvas.
        foreach (var mode in new[] { RenderMode.ScreenSpaceCamera, RenderMode.ScreenSpaceOverlay })
        {
            var canvas = new GameObject(string.Format("Canvas ({0})", mode)).AddComponent<Canvas>();
            canvas.renderMode = mode;
            canvas.worldCamera = cameraman.camera;
            _canvases.Add(mode, canvas);
        }
    }

    // Once at start: audio and the services
    private void Start()
    {
        AudioPlayer.Mixer = Resources.Load<AudioMixer>("Audio/Mixer");
        foreach (var key in Clips)
            AudioPlayer.Insert(key, Resources.Load<AudioClip>("Audio/" + key), key.Substring(0, 3), true);

        Bank.Initialize();
        PII.Initialize();
        Customization.Initialize();
        // It runs as a coroutine, so Start goes on to Boot while the reskin waits for
        // authentication.
        StartCoroutine(Reskin());
        AdMob.Instance.Initialize();

        Boot();
    }

    // After login (owned components synced): loads the configs of the five equipped components; again after Customize
    private IEnumerator Reskin()
    {
        // Polls once per frame; without authentication, nothing below ever runs.
        while (!WebClient.Instance.IsAuthenticated)
            yield return null;
        Customization.Instance.Clear();
        // Walks the type values by number from Illustration to SFX, so it depends on the enum's
        // order.
        for (var type = CustomComponent.Type.Illustration; type <= CustomComponent.Type.SFX; type++)
        {
            var key = string.Format("Customize.{0}.Config", type);
            // A copy for the callback: a for-loop variable is shared across iterations and will
            // have moved on by then.
            var t = type;
            Assets.Load<TextAsset>(Preferences.Instance.FindEquippedCustomComponent(type).config, config =>
            {
                var json = JsonManager.Instance;
                // Any earlier config under this key is removed first, so a second reskin replaces
                // it.
                if (json.Contains(key))
                    json.Remove(key);
                json.Insert(key, JSON.Parse(config.text));
                Customization.Instance.Reload(t);
                // A sound skin: the audio player plays its clips for the keys it holds.
                var auditories = json[key]["default"]["auditories"].AsArray;
                for (var i = 0; i < auditories.Count; i++)
                    if (AudioPlayer.Contains(auditories[i]["key"].Value))
                        AudioPlayer.Instance.Replace(auditories[i]["key"].Value, Customization.GetAuditory(auditories[i]["key"].Value).clip);
            }, Debug.LogError);
        }
        Debug.LogFormat("[Program] Customization ready: {0}", Customization.IsReady);
    }

    // Each start (restarts too): account and settings, then the first screen
    private void Boot()
    {
        WebClient.Instance.Initialize();
        Preferences.Instance.LoadFromOldVersion();
        Preferences.Instance.Load();
        PlayerPrefs.SetInt("NoticeBoard.DontShowUntilQuit", 0);

        Launch();
    }

    // The language selection on the first run, else the title
    private void Launch()
    {
        // The language selection shows whenever the IsFirstPlay key is absent; its value is never
        // read.
        if (!PlayerPrefs.HasKey("IsFirstPlay"))
        {
            AddChild<LanguageSelection>(Resources.Load("Layouts/General/languageSelection")).Initialize();
            return;
        }
        PlayerPrefs.SetString("AutoRedirect", "Title");
        AddChild<Splash>(Resources.Load("Layouts/General/splash")).Initialize();
    }

    public static Canvas GetCanvas()
    {
        return GetCanvas(RenderMode.ScreenSpaceCamera);
    }

    public static Canvas GetCanvas(RenderMode renderMode)
    {
        // Throws KeyNotFoundException for any mode besides the two made in Awake, e.g. WorldSpace.
        return Instance._canvases[renderMode];
    }

    public static void Redirect(Site site)
    {
        Debug.LogFormat("[Program] Redirect: {0}", site);
        // Every screen and arena goes before the new site is built, and elements is emptied.
        Instance.Clear();
        switch (site)
        {
            case Site.Home:
                var home = Instance.AddChild<Home>(Resources.Load("Layouts/General/home"));
                var complex = Instance.AddChild<Complex>(Resources.Load("Layouts/General/complex"));
                Instance.elements["Home"] = home;
                Instance.elements["Complex"] = complex;
                complex.Initialize();
                break;
            case Site.Gameplay_TimeAttack:
                Instance.AddArena<TimeArena>();
                break;
            case Site.Gameplay_PuzzleMania:
                Instance.AddArena<PuzzleArena>();
                break;
            case Site.Gameplay_Tutorial:
                Instance.AddArena<TutorialArena>();
                break;
        }
    }

    // Makes the arena, public as Arena, and starts the game
    private void AddArena<T>() where T : BaseArena
    {
        // The object is named after its type, e.g. "TimeArena", and keeps its local position under
        // the root.
        var arena = new GameObject(typeof(T).Name).AddComponent<T>();
        arena.transform.SetParent(transform, false);
        Arena = arena;
        arena.Initialize();
    }

    public void Restart()
    {
        Debug.Log("[Program] Restart");
        Clear();
        Boot();
    }

    private void Clear()
    {
        Clear(transform);
        foreach (var canvas in _canvases.Values)
            Clear(canvas.transform);
        // children is inherited; it is emptied here because its objects were just destroyed.
        children.Clear();
        elements.Clear();
    }

    private static void Clear(Transform parent)
    {
        // Destroy waits until the end of the frame, so childCount doesn't shrink mid-loop and the
        // index reaches every child.
        for (var i = 0; i < parent.childCount; i++)
            Destroy(parent.GetChild(i).gameObject);
    }
}
