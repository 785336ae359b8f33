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

/// <summary>
/// 程式進入點：第一個場景的根物件，負責啟動、站點切換與重新啟動。
/// </summary>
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
        Instance = this;
        elements = new Dictionary<string, MonoBehaviour>();

        cameraman = new GameObject("Cameraman").AddComponent<Cameraman>();
        cameraman.Initialize();

        _canvases = new Dictionary<RenderMode, Canvas>();
        foreach (var mode in new[] { RenderMode.ScreenSpaceCamera, RenderMode.ScreenSpaceOverlay })
        {
            var canvas = new GameObject(string.Format("Canvas ({0})", mode)).AddComponent<Canvas>();
            canvas.renderMode = mode;
            canvas.worldCamera = cameraman.camera;
            _canvases.Add(mode, canvas);
        }
    }

    /// <summary>
    /// 程式啟動時只做一次：音效與各項服務。
    /// </summary>
    private void Start()
    {
        AudioPlayer.Mixer = Resources.Load<AudioMixer>("Audio/Mixer");
        foreach (var key in Clips)
            AudioPlayer.Insert(key, Resources.Load<AudioClip>("Audio/" + key), key.Substring(0, 3), true);

        Bank.Initialize();
        PII.Initialize();
        Customization.Initialize();
        StartCoroutine(Reskin());
        AdMob.Instance.Initialize();

        Boot();
    }

    /// <summary>
    /// 主題：登入後 (擁有的組件隨帳號同步) 載入裝備中五個組件的設定 (config 是設定檔的資源路徑)；自訂變更後再執行一次。
    /// </summary>
    private IEnumerator Reskin()
    {
        while (!WebClient.Instance.IsAuthenticated)
            yield return null;
        Customization.Instance.Clear();
        for (var type = CustomComponent.Type.Illustration; type <= CustomComponent.Type.SFX; type++)
        {
            var key = string.Format("Customize.{0}.Config", type);
            var t = type;
            Assets.Load<TextAsset>(Preferences.Instance.FindEquippedCustomComponent(type).config, config =>
            {
                var json = JsonManager.Instance;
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

    /// <summary>
    /// 每次啟動 (含重新啟動)：讀取帳號與設定，再進入第一個畫面。
    /// </summary>
    private void Boot()
    {
        WebClient.Instance.Initialize();
        Preferences.Instance.LoadFromOldVersion();
        Preferences.Instance.Load();
        PlayerPrefs.SetInt("NoticeBoard.DontShowUntilQuit", 0);

        Launch();
    }

    /// <summary>
    /// 首次遊玩先選擇語系，之後都從開場畫面開始。
    /// </summary>
    private void Launch()
    {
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
        return Instance._canvases[renderMode];
    }

    /// <summary>
    /// 切換站點：清除目前的畫面，建立新站點。
    /// </summary>
    public static void Redirect(Site site)
    {
        Debug.LogFormat("[Program] Redirect: {0}", site);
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

    /// <summary>
    /// 建立遊戲場，公開為 Arena，並開始遊戲。
    /// </summary>
    private void AddArena<T>() where T : BaseArena
    {
        var arena = new GameObject(typeof(T).Name).AddComponent<T>();
        arena.transform.SetParent(transform, false);
        Arena = arena;
        arena.Initialize();
    }

    /// <summary>
    /// 放棄目前進度，重新啟動。
    /// </summary>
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
        children.Clear();
        elements.Clear();
    }

    private static void Clear(Transform parent)
    {
        for (var i = 0; i < parent.childCount; i++)
            Destroy(parent.GetChild(i).gameObject);
    }
}
