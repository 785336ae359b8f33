/*
 * Loads theme assets for five component types from JSON configs and serves them by key, falling
 * back to the default situation. Customization is a singleton MonoBehaviour, created on first use,
 * whose Awake builds three dictionaries for graphical, textual and auditory entries. Reload
 * dispatches by component type to a loader. Each loader reads the node 'Customize.{Type}.Config'
 * from JsonManager, walks the default, bonus and slow sections, starts an asset load per entry and
 * inserts a data object keyed '{Situation}.{key}'. The Get methods look a key up under the current
 * Situation and then under Default, and IsReady reports whether every config is registered and
 * every inserted entry has its asset. CustomizedSet holds one id string per component type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using B2Engine;
using SimpleJSON;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.Data.Json;
using Oblarel.Triangle.Models;

namespace Oblarel.Triangle
{
  public class Customization : MonoBehaviour {
#region Members
    /// <summary>
    /// Current situation, used by the Get methods as the first lookup prefix; Default is also the
    /// fallback prefix.
    /// </summary>
    private Situation _situation = Situation.Default;
    /// <summary>
    /// Keyed '{Situation}.{key}'. It holds GraphicalData and the DotData and ImageData entries that
    /// the dot and user-interface loaders add to the same dictionary.
    /// </summary>
    private Dictionary<string, GraphicalData> _graphicals = null;
    private Dictionary<string, TextualData> _textuals = null;
    private Dictionary<string, AuditoryData> _auditories = null;
#endregion
#region Properties
    /// <summary>
    /// Reads and writes go through Instance, so touching Situation creates the singleton if it does
    /// not exist yet.
    /// </summary>
    public static Situation Situation {
      get {
        return Instance._situation;
      }
      set {
        Instance._situation = value;
      }
    }
    /// <summary>
    /// True only when all five config nodes are in JsonManager and every entry inserted so far has
    /// its texture, font or clip. With the configs present and nothing loaded, it returns true.
    /// </summary>
    public static bool IsReady {
      get {
        CustomComponent.Type[] _typeArray = new CustomComponent.Type[] {
          CustomComponent.Type.Illustration,
          CustomComponent.Type.Dot,
          CustomComponent.Type.UserInterface,
          CustomComponent.Type.BGM,
          CustomComponent.Type.SFX
        };
        foreach (CustomComponent.Type _type in _typeArray) {
          // E.g. Type.BGM gives 'Customize.BGM.Config', the key that the BGM loader reads.
          string _key = string.Format("Customize.{0}.Config", _type);
          if (!(JsonManager.Instance.Contains(_key))) {
            return false;
          }
        }
        // Logs and stops at the first entry whose asset has not been set yet.
        foreach (KeyValuePair<string, GraphicalData> _pair in Instance._graphicals) {
          string _key = _pair.Key;
          GraphicalData _data = _pair.Value;
          if ((_data.texture == null)) {
            Debug.LogFormat("{0} is NOT ready", _key);
            return false;
          }
        }
        foreach (KeyValuePair<string, TextualData> _pair in Instance._textuals) {
          string _key = _pair.Key;
          TextualData _data = _pair.Value;
          if ((_data.font == null)) {
            Debug.LogFormat("{0} is NOT ready", _key);
            return false;
          }
        }
        foreach (KeyValuePair<string, AuditoryData> _pair in Instance._auditories) {
          string _key = _pair.Key;
          AuditoryData _data = _pair.Value;
          if ((_data.clip == null)) {
            Debug.LogFormat("{0} is NOT ready", _key);
            return false;
          }
        }
        return true;
      }
    }
    /// <summary>
    /// Created on first access with a new GameObject. AddComponent runs Awake at once, so the
    /// dictionaries exist before any caller reaches them.
    /// </summary>
    public static Customization Instance {
      get {
        if ((_instance == null)) {
          GameObject _object = new GameObject("Customization (Singleton)");
          _instance = _object.AddComponent<Customization>();
        }
        return _instance;
      }
    }
#endregion
#region Methods Of MonoBehaviour
    private void Awake() {
      _graphicals = new Dictionary<string, GraphicalData>();
      _textuals = new Dictionary<string, TextualData>();
      _auditories = new Dictionary<string, AuditoryData>();
    }
#endregion
#region Methods
    /// <summary>
    /// Each element of 'graphicals' needs 'key', 'texture' and 'color32'. The asset load is started
    /// with callbacks, but the entry is added to the dictionary right away and gets its texture
    /// only when the success callback runs.
    /// </summary>
    protected void ReloadIllustration() {
      Situation[] _situations = new Situation[] { Situation.Default, Situation.Bonus, Situation.Slow };
      foreach (Situation _situation in _situations) {
        // Section names are lowercase, e.g. Situation.Bonus reads the 'bonus' section of the
        // config.
        string _situationKey = _situation.ToString().ToLower();
        // Throws if the config node was never inserted into JsonManager, because the indexer then
        // returns null and is indexed again.
        JSONNode _resourceObject = JsonManager.Instance["Customize.Illustration.Config"][_situationKey];
        JSONArray _graphicals = _resourceObject["graphicals"].AsArray;
        int _graphicalCount = _graphicals.Count;
        for (int i = 0; (i < _graphicalCount); i = (i + 1)) {
          GraphicalData _data = new GraphicalData();
          // Resource-manager key, e.g. 'Customize.Bonus.Graphical.bg@Texture' for situation Bonus
          // and entry key 'bg'.
          string _key = string.Format("Customize.{0}.Graphical.{1}@Texture", _situation, _graphicals[i]["key"].Value);
          Assets.Load<Texture>(_graphicals[i]["texture"].Value, delegate (Texture _texture) {
            // Stores the loaded texture in ResourceManager and reads the stored object back into
            // the entry.
            ResourceManager.Instance.Replace(_key, _texture);
            _data.texture = ResourceManager.Instance.Get<Texture>(_key);
          }, delegate (string _error) {
            // A failed load is only logged, so the entry keeps a null texture and IsReady reports
            // false.
            Debug.LogError(_error);
          });
          _data.color32 = B2Engine.Convert.ToColor32(_graphicals[i]["color32"].Value);
          // Dictionary key, e.g. 'Bonus.bg', which is the form the Get methods build from
          // Situation and the caller's key.
          _key = string.Format("{0}.{1}", _situation, _graphicals[i]["key"].Value);
          // Dictionary.Add throws ArgumentException on a duplicate key, so reloading the same
          // component needs Clear first.
          this._graphicals.Add(_key, _data);
          string _log = string.Format("{0} is inserted into Customization.", _key);
          Debug.Log(_log);
        }
      }
    }
    /// <summary>
    /// Same flow as the illustration loader, applied to the dot config. Each entry also gets
    /// 'code', cast to the dot code enum, and 'tint32', and is stored in the graphical dictionary.
    /// </summary>
    protected void ReloadDot() {
      Situation[] _situations = new Situation[] { Situation.Default, Situation.Bonus, Situation.Slow };
      foreach (Situation _situation in _situations) {
        string _situationKey = _situation.ToString().ToLower();
        JSONNode _resourceObject = JsonManager.Instance["Customize.Dot.Config"][_situationKey];
        JSONArray _graphicals = _resourceObject["graphicals"].AsArray;
        int _graphicalCount = _graphicals.Count;
        for (int i = 0; (i < _graphicalCount); i = (i + 1)) {
          Gameplay.Dynamic.DotData _data = new Gameplay.Dynamic.DotData();
          _data.code = ((Gameplay.Dynamic.Dot.Code)(_graphicals[i]["code"].AsInt));
          string _key = string.Format("Customize.{0}.Graphical.{1}@Texture", _situation, _graphicals[i]["key"].Value);
          Assets.Load<Texture>(_graphicals[i]["texture"].Value, delegate (Texture _texture) {
            ResourceManager.Instance.Replace(_key, _texture);
            _data.texture = ResourceManager.Instance.Get<Texture>(_key);
          }, delegate (string _error) {
            Debug.LogError(_error);
          });
          _data.tint32 = B2Engine.Convert.ToColor32(_graphicals[i]["tint32"].Value);
          _data.color32 = B2Engine.Convert.ToColor32(_graphicals[i]["color32"].Value);
          _key = string.Format("{0}.{1}", _situation, _graphicals[i]["key"].Value);
          this._graphicals.Add(_key, _data);
          string _log = string.Format("{0} is inserted into Customization.", _key);
          Debug.Log(_log);
        }
      }
    }
    /// <summary>
    /// Per situation, loads 'graphicals' as sprite entries into the graphical dictionary, then
    /// 'textuals' as font entries into the textual dictionary.
    /// </summary>
    protected void ReloadUserInterface() {
      Situation[] _situations = new Situation[] { Situation.Default, Situation.Bonus, Situation.Slow };
      foreach (Situation _situation in _situations) {
        string _situationKey = _situation.ToString().ToLower();
        JSONNode _resourceObject = JsonManager.Instance["Customize.UserInterface.Config"][_situationKey];
        JSONArray _graphicals = _resourceObject["graphicals"].AsArray;
        int _graphicalCount = _graphicals.Count;
        for (int i = 0; (i < _graphicalCount); i = (i + 1)) {
          ImageData _data = new ImageData();
          string _key = string.Format("Customize.{0}.Graphical.{1}@Sprite", _situation, _graphicals[i]["key"].Value);
          Assets.Load<Sprite>(_graphicals[i]["texture"].Value, delegate (Sprite _sprite) {
            ResourceManager.Instance.Replace(_key, _sprite);
            _data.sprite = ResourceManager.Instance.Get<Sprite>(_key);
          }, delegate (string _error) {
            Debug.LogError(_error);
          });
          _data.color32 = B2Engine.Convert.ToColor32(_graphicals[i]["color32"].Value);
          _key = string.Format("{0}.{1}", _situation, _graphicals[i]["key"].Value);
          this._graphicals.Add(_key, _data);
          string _log = string.Format("{0} is inserted into Customization.", _key);
          Debug.Log(_log);
        }
        JSONArray _textuals = _resourceObject["textuals"].AsArray;
        int _textualCount = _textuals.Count;
        for (int i = 0; (i < _textualCount); i = (i + 1)) {
          TextualData _data = new TextualData();
          string _key = string.Format("Customize.{0}.Textual.{1}@Font", _situation, _textuals[i]["key"].Value);
          Assets.Load<Font>(_textuals[i]["font"].Value, delegate (Font _font) {
            ResourceManager.Instance.Replace(_key, _font);
            _data.font = ResourceManager.Instance.Get<Font>(_key);
          }, delegate (string _error) {
            Debug.LogError(_error);
          });
          // Enum.Parse takes a case-sensitive FontStyle member name such as 'Bold' and throws on
          // an unknown name.
          _data.fontStyle = ((FontStyle)(Enum.Parse(typeof(FontStyle), _textuals[i]["fontStyle"].Value)));
          _data.color32 = B2Engine.Convert.ToColor32(_textuals[i]["color32"].Value);
          _key = string.Format("{0}.{1}", _situation, _textuals[i]["key"].Value);
          this._textuals.Add(_key, _data);
          string _log = string.Format("{0} is inserted into Customization.", _key);
          Debug.Log(_log);
        }
      }
    }
    /// <summary>
    /// Loads the BGM config's 'auditories', each with 'key' and 'clip'. The SFX loader fills the
    /// same auditory dictionary, so BGM and SFX keys must not collide within a situation.
    /// </summary>
    protected void ReloadBGM() {
      Situation[] _situations = new Situation[] { Situation.Default, Situation.Bonus, Situation.Slow };
      foreach (Situation _situation in _situations) {
        string _situationKey = _situation.ToString().ToLower();
        JSONNode _resourceObject = JsonManager.Instance["Customize.BGM.Config"][_situationKey];
        JSONArray _auditories = _resourceObject["auditories"].AsArray;
        int _auditoryCount = _auditories.Count;
        for (int i = 0; (i < _auditoryCount); i = (i + 1)) {
          AuditoryData _data = new AuditoryData();
          string _key = string.Format("Customize.{0}.Auditory.{1}@AudioClip", _situation, _auditories[i]["key"].Value);
          Assets.Load<AudioClip>(_auditories[i]["clip"].Value, delegate (AudioClip _clip) {
            ResourceManager.Instance.Replace(_key, _clip);
            _data.clip = ResourceManager.Instance.Get<AudioClip>(_key);
          }, delegate (string _error) {
            Debug.LogError(_error);
          });
          _key = string.Format("{0}.{1}", _situation, _auditories[i]["key"].Value);
          this._auditories.Add(_key, _data);
          string _log = string.Format("{0} is inserted into Customization.", _key);
          Debug.Log(_log);
        }
      }
    }
    /// <summary>
    /// Same steps as the BGM loader, applied to 'Customize.SFX.Config'.
    /// </summary>
    protected void ReloadSFX() {
      Situation[] _situations = new Situation[] { Situation.Default, Situation.Bonus, Situation.Slow };
      foreach (Situation _situation in _situations) {
        string _situationKey = _situation.ToString().ToLower();
        JSONNode _resourceObject = JsonManager.Instance["Customize.SFX.Config"][_situationKey];
        JSONArray _auditories = _resourceObject["auditories"].AsArray;
        int _auditoryCount = _auditories.Count;
        for (int i = 0; (i < _auditoryCount); i = (i + 1)) {
          AuditoryData _data = new AuditoryData();
          string _key = string.Format("Customize.{0}.Auditory.{1}@AudioClip", _situation, _auditories[i]["key"].Value);
          Assets.Load<AudioClip>(_auditories[i]["clip"].Value, delegate (AudioClip _clip) {
            ResourceManager.Instance.Replace(_key, _clip);
            _data.clip = ResourceManager.Instance.Get<AudioClip>(_key);
          }, delegate (string _error) {
            Debug.LogError(_error);
          });
          _key = string.Format("{0}.{1}", _situation, _auditories[i]["key"].Value);
          this._auditories.Add(_key, _data);
          string _log = string.Format("{0} is inserted into Customization.", _key);
          Debug.Log(_log);
        }
      }
    }
#endregion
#region Methods Of CustomComponent
    /// <summary>
    /// 테마의 구성 요소를 로드합니다
    /// </summary>
    public void Reload(CustomComponent.Type _type) {
      // Types without a case here are ignored, and nothing loaded earlier is cleared.
      switch (_type) {
        case CustomComponent.Type.Illustration:
          this.ReloadIllustration();
          break;
        case CustomComponent.Type.UserInterface:
          this.ReloadUserInterface();
          break;
        case CustomComponent.Type.Dot:
          this.ReloadDot();
          break;
        case CustomComponent.Type.BGM:
          this.ReloadBGM();
          break;
        case CustomComponent.Type.SFX:
          this.ReloadSFX();
          break;
        default:
          break;
      }
    }
    /// <summary>
    /// 테마의 구성 요소를 완전히 파기합니다
    /// </summary>
    public void Clear() {
      // Only the dictionaries are emptied; assets already stored in ResourceManager stay there.
      Debug.Log("[Customization] Data has been cleared off.");
      _graphicals.Clear();
      _textuals.Clear();
      _auditories.Clear();
    }
#endregion
#region Methods Of Resources
    /// <summary>
    /// 특정한 키에 매칭되는 텍스처를 가져옵니다. 만약 찾지 못하였다면 NULL을 반환합니다
    /// </summary>
    public static GraphicalData GetGraphical(string key) {
      // Lookup order is the current Situation, then Default unless the current one already is
      // Default, so Default is never tried twice.
      List<Situation> _situations = new List<Situation>();
      _situations.Add(Situation);
      if ((Situation != Situation.Default)) {
        _situations.Add(Situation.Default);
      }
      while ((_situations.Count > 0)) {
        Situation _situation = _situations.First();
        _situations.RemoveAt(0);
        // E.g. with Situation Bonus and key 'bg', 'Bonus.bg' is tried first; the prefix is then
        // stripped back to 'bg' and 'Default.bg' is tried.
        key = string.Format("{0}.{1}", _situation.ToString(), key);
        if (Instance._graphicals.ContainsKey(key)) {
          return Instance._graphicals[key];
        }
        // Removes only the situation prefix added above, so keys that themselves contain dots stay
        // intact.
        int _index = (key.IndexOf('.') + 1);
        key = key.Substring(_index);
      }
      // After the loop the key is back to the caller's value, so the warning names it without a
      // prefix.
      string _log = string.Format("{0} (GraphicalData) is not existed in Theme!", key);
      Debug.LogWarning(_log);
      return null;
    }
    /// <summary>
    /// 특정한 키에 매칭되는 폰트을 가져옵니다. 만약 찾지 못하였다면 NULL을 반환합니다
    /// </summary>
    public static TextualData GetTextual(string key) {
      // Same two-step situation fallback as GetGraphical, applied to the textual dictionary.
      List<Situation> _situations = new List<Situation>();
      _situations.Add(Situation);
      if ((Situation != Situation.Default)) {
        _situations.Add(Situation.Default);
      }
      while ((_situations.Count > 0)) {
        Situation _situation = _situations.First();
        _situations.RemoveAt(0);
        key = string.Format("{0}.{1}", _situation.ToString(), key);
        if (Instance._textuals.ContainsKey(key)) {
          return Instance._textuals[key];
        }
        int _index = (key.IndexOf('.') + 1);
        key = key.Substring(_index);
      }
      string _log = string.Format("{0} (TextualData) is not existed in Theme!", key);
      Debug.LogWarning(_log);
      return null;
    }
    /// <summary>
    /// 특정한 키에 매칭되는 오디오 클립을 가져옵니다. 만약 찾지 못하였다면 NULL을 반환합니다
    /// </summary>
    public static AuditoryData GetAuditory(string key) {
      // Same two-step situation fallback as GetGraphical, applied to the auditory dictionary.
      List<Situation> _situations = new List<Situation>();
      _situations.Add(Situation);
      if ((Situation != Situation.Default)) {
        _situations.Add(Situation.Default);
      }
      while ((_situations.Count > 0)) {
        Situation _situation = _situations.First();
        _situations.RemoveAt(0);
        key = string.Format("{0}.{1}", _situation.ToString(), key);
        if (Instance._auditories.ContainsKey(key)) {
          return Instance._auditories[key];
        }
        int _index = (key.IndexOf('.') + 1);
        key = key.Substring(_index);
      }
      string _log = string.Format("{0} (AuditoryData) is not existed in Theme!", key);
      Debug.LogWarning(_log);
      return null;
    }
#endregion
#region Statics
    /// <summary>
    /// 인스턴스화 합니다
    /// </summary>
    public static void Initialize() {
      // Sets the situation back to Default, which also creates the singleton on the first call.
      Situation = Situation.Default;
    }
    /// <summary>
    /// 싱글턴 인스턴스
    /// </summary>
    private static Customization _instance = null;
#endregion
  }

  /// <summary>
  /// Holds the chosen id for each component type, starting with one preset id for each of the five
  /// types.
  /// </summary>
  public class CustomizedSet {
#region Members
    private Dictionary<CustomComponent.Type, string> _ids = null;
#endregion
    public CustomizedSet() {
      _ids = new Dictionary<CustomComponent.Type, string>();
      _ids.Add(CustomComponent.Type.Illustration, "ILL000001");
      _ids.Add(CustomComponent.Type.Dot, "DOT000001");
      _ids.Add(CustomComponent.Type.UserInterface, "USR000001");
      _ids.Add(CustomComponent.Type.BGM, "BGM000001");
      _ids.Add(CustomComponent.Type.SFX, "SFX000001");
    }
#region Properties
    /// <summary>
    /// Getting a type with no entry throws KeyNotFoundException; setting a type adds it or
    /// overwrites it.
    /// </summary>
    public string this[CustomComponent.Type _type] {
      get {
        return _ids[_type];
      }
      set {
        _ids[_type] = value;
      }
    }
#endregion
#region Methods
    public bool Contains(CustomComponent.Type _type) {
      return _ids.ContainsKey(_type);
    }
#endregion
  }
}
