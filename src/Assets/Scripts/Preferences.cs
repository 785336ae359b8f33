using UnityEngine;
using System.Collections.Generic;

using Oblarel.Triangle.Models;
using Oblarel.Triangle.Data.Json;

namespace Oblarel.Triangle
{
    public class Preferences : MonoBehaviour
    {
    	//==========STATIC==========

        private static Preferences _instance;

    	//==========PLAYER PREFS==========
    	
    	//Trait Levels
        private Dictionary<Trait.Type, int> _traitLevels;
        public  int GetTraitLevel(Trait.Type _type)
        {
            if(!_traitLevels.ContainsKey(_type))
            {
                var warn = string.Format("Trait.{0} is not existed in Preferences!", _type.ToString());
                Debug.LogWarning(warn);
                return -1;
            }
            return _traitLevels[_type];
        }
        public  void SetTraitLevel(Trait.Type _type, int _level)
        {
            if(!_traitLevels.ContainsKey(_type))
            {
                var warn = string.Format("Trait.{0} is not existed in Preferences!", _type.ToString());
                Debug.LogWarning(warn);
                return;
            }
            _traitLevels[_type] = _level;
        }
        public static int TotalLevelOfTraits
        {
            get
            {
                var list = new Trait.Type[] {
                    Trait.Type.ExtraTime, Trait.Type.BonusDuration, Trait.Type.BonusChance,
                    Trait.Type.KillerChance, Trait.Type.WildChance, Trait.Type.TrianglePointMultiplier
                };

                var total = 0;
                foreach(var trait in list)
                {
                    total += Instance._traitLevels[trait];

                }
                return total;
            }
        }
        public static int MaxLevelOfTraits
        {
            get 
            {
                var max = 20;
                max += Instance.prestige * 5;
                max *= 6;

                return max;
            }
        }
        //Owned Items
        private List<CustomComponent> _owned;
        public bool          HasCustomComponent(string id)
        {
            return _owned.Exists(c => c.id == id);
        }
        public CustomComponent FindCustomComponent(string id)
        {
            var component = _owned.Find(_c => _c.id == id);
            if(component == null)
            {
                var warn = string.Format("{0} (Models.CustomComponent) is not existed in Preferences!", id);
                Debug.LogWarning(warn);
                return null;
            }
            return component;
        }
        public List<CustomComponent> FindCustomComponents(CustomComponent.Type type)
        {
            var _type = (int)type;
            var components = _owned.FindAll(_c => _c.type == _type);
            if(components.Count == 0)
            {
                var warn = string.Format("{0} (Models.CustomComponent) is not existed in Preferences!", type);
                Debug.LogWarning(warn);
            }
            return components;
        }
        
        //Customized Data
        private List<CustomizedSet> _customizedSets;
        private CustomizedSet _equipped
        {
            get { return _customizedSets[selectedIndex]; }
        }
        public  CustomComponent FindEquippedCustomComponent(CustomComponent.Type _type)
        {            
            var id = _equipped[_type];
            return FindCustomComponent(id);
        }
        public void EquipCustomComponent(CustomComponent.Type _type, string _id)
        {
            if(!_equipped.Contains(_type))
            {
                var warn = string.Format("CustomComponent.{0} is not existed in Preferences!", _type.ToString());
                Debug.LogWarning(warn);
                return;
            }
            _equipped[_type] = _id;
        }

        public int  selectedIndex;
        public int  prestige;

        public int  bestScore;
        public int  numOfTriangles;
        public int  trianglePoint;
    	public static Preferences Instance 
    	{
            get
            {
                if (_instance == null)
                {
                    var prefs = new GameObject("Preferences (Singleton)");
                    _instance = prefs.AddComponent<Preferences>();
                }
                return _instance;
            }
        }
        public ControlMode controlMode;
        public bool sfxEnabled;
        public bool bgmEnabled;
        public int  language;
        public float dotSizeRatio;
        
        void Awake()
        {
            Initialize();
        }

        public void Initialize()
        {
            var TraitList = new Trait.Type[] {
                Trait.Type.ExtraTime, Trait.Type.BonusDuration, Trait.Type.BonusChance,
                Trait.Type.KillerChance, Trait.Type.WildChance, Trait.Type.TriangleScaleUp,
                Trait.Type.TrianglePointMultiplier
            };
            _traitLevels = new Dictionary<Trait.Type, int>();
            foreach(var type in TraitList)
            {
                _traitLevels.Add(type, -1);

            }

            _owned = new List<CustomComponent>();
            _customizedSets = new List<CustomizedSet>();
            selectedIndex = 0;
            for(var i=0; i<3; i++)
            {
                var newSet = new CustomizedSet();
                _customizedSets.Add(newSet);
            }

            bestScore = -1;
            numOfTriangles = -1;        

            controlMode   = ControlMode.A;
            sfxEnabled    = true;
            bgmEnabled    = true;
            language  = -1;
        }
        public void LoadFromOldVersion()
        {
            var key = string.Empty;
            var replaced = string.Empty;
            
            var levelups = new Trait.Type[] {
                Trait.Type.ExtraTime, Trait.Type.BonusDuration, Trait.Type.BonusChance,
                Trait.Type.KillerChance, Trait.Type.WildChance, Trait.Type.TriangleScaleUp,
                Trait.Type.TrianglePointMultiplier
            };
            foreach(var trait in levelups)
            {
                switch(trait)
                {
                    case Trait.Type.ExtraTime:
                        key = "levelup_1"; break;
                    case Trait.Type.BonusDuration:
                        key = "levelup_2"; break;
                    case Trait.Type.BonusChance:
                        key = "levelup_3"; break;
                    case Trait.Type.KillerChance:
                        key = "levelup_4"; break;
                    case Trait.Type.WildChance:
                        key = "levelup_6"; break;
                    case Trait.Type.TriangleScaleUp:
                        key = "levelup_7"; break;
                    case Trait.Type.TrianglePointMultiplier:
                        key = "levelup_8"; break;
                    default:
                        key = string.Empty; break;
                }
                if(PlayerPrefs.HasKey(key))
                {
                    var json = PlayerPrefs.GetString(key);
                    var node = SimpleJSON.JSON.Parse(json);

                    replaced = string.Format("Trait.{0}", trait.ToString());
                    var level = node["level"].AsInt;
                    PlayerPrefs.SetInt(replaced, level);

                    replaced = string.Format("Prestige", trait.ToString());
                    var pres = Mathf.FloorToInt(node["prestige"].AsInt / 5);
                    PlayerPrefs.SetInt(replaced, pres);

                    PlayerPrefs.DeleteKey(key);
                }
            }

            key = "highscore";
            replaced = "BestScore";
            if(PlayerPrefs.HasKey(key))
            {
                var score = PlayerPrefs.GetInt(key);
                PlayerPrefs.SetInt(replaced, score);

                PlayerPrefs.DeleteKey(key);
            }
            key = "triangle_point";
            replaced = "TrianglePoint";
            if(PlayerPrefs.HasKey(key))
            {
                var point = PlayerPrefs.GetInt(key);
                PlayerPrefs.SetInt(replaced, point);

                PlayerPrefs.DeleteKey(key);

            }
        }

        public void Synchronize(UserData userData)
        {
            ///////
            //  Points
            bestScore = userData.point;
            numOfTriangles = userData.numOfTriangles;

            ///////
            //  Traits
            foreach(var kv in userData.traits)
            {
                var type  = kv.Key;
                var level = kv.Value;

                SetTraitLevel(type, level);
            }
            prestige = userData.prestige;

            ///////
            //  CustomComponents
            _owned.Clear();

            var _length = 0;

            var defaults = UnityEngine.JsonUtility.FromJson<Array<CustomComponent>>(Resources.Load<TextAsset>("Data/Json/default_owned").text);
            _length = defaults.Length;
            for(var i=0; i<_length; i++)
            {
                var e = defaults[i];
                _owned.Add(e);
            }

            _length = userData.ownedComponents.Count;
            for(var i=0; i<_length; i++)
            {
                var e = userData.ownedComponents[i];
                _owned.Add(e);
            }
        }

        public void Load()
        {
            var key = string.Empty;

            ///////
            //  Customizes
            var _types = new CustomComponent.Type[] {
                CustomComponent.Type.Illustration,
                CustomComponent.Type.Dot,
                CustomComponent.Type.UserInterface,
                CustomComponent.Type.BGM,
                CustomComponent.Type.SFX
            };

            key = "Customize.SelectedIndex";
            if(!PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.SetInt(key, selectedIndex);
            }
            selectedIndex = PlayerPrefs.GetInt(key);

            for(var i=0; i<3; i++)
            {
                var set = _customizedSets[i];
                var tag = (char)(65 + i);

                foreach(var _type in _types)
                {
                    key = string.Format("Customize.Set{0}.{1}", tag, _type);
                    if(!PlayerPrefs.HasKey(key))
                    {
                        PlayerPrefs.SetString(key, set[_type]);
                    }

                    var component_id = PlayerPrefs.GetString(key);
                    set[_type] = component_id;
                }
            }

            ///////
            //  Control Mode
            key = "Settings.ControlMode";
            if(!PlayerPrefs.HasKey(key))
            {
#if UNITY_ANDROID || UNITY_IOS
                PlayerPrefs.SetInt(key, ((int)ControlMode.A));
#else   //  Standalone, Web, ...
                PlayerPrefs.SetInt(key, ((int)ControlMode.Z));
#endif
            }
            controlMode = (ControlMode)PlayerPrefs.GetInt(key);

			key = "Settings.SFX";
			if(!PlayerPrefs.HasKey(key))
			{
            	PlayerPrefs.SetInt(key, 1);
            }
            sfxEnabled = (PlayerPrefs.GetInt(key) == 1);

            key = "Settings.BGM";
            if(!PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.SetInt(key, 1);
            }
            bgmEnabled = (PlayerPrefs.GetInt(key) == 1);

            ///////
            //  Language
            key = "Settings.Language";
            if(!PlayerPrefs.HasKey(key))
            {
                var system_language = Application.systemLanguage;
                switch(system_language)
                {
                    case SystemLanguage.Chinese:
                        PlayerPrefs.SetInt(key, (int)Language.Chinese);
                        break;
                    default:
                        PlayerPrefs.SetInt(key, (int)Language.English);
                        break;
                }
            }

            language = PlayerPrefs.GetInt(key);

			///////
			//	Dot Size Ratio
			key = "Settings.DotSizeRatio";
			if(!PlayerPrefs.HasKey(key))
			{
				PlayerPrefs.SetFloat(key, 1.0f);
			}
			dotSizeRatio = PlayerPrefs.GetFloat(key);
            
            ///////
            //  Finished
            Debug.Log("Preferences Loaded.");
        }
        public void Save()
        {
            var key = string.Empty;

			///////
			//	Customizes
        	var _types = new CustomComponent.Type[] {
                CustomComponent.Type.Illustration, CustomComponent.Type.UserInterface,
                CustomComponent.Type.Dot,
                CustomComponent.Type.BGM, CustomComponent.Type.SFX
            };
			for(var i=0; i<3; i++)
			{
				var set = _customizedSets[i];
				var tag = (char)(65 + i);

				foreach(var _type in _types)
				{
					key = string.Format("Customize.Set{0}.{1}", tag, _type);
					var component_id = set[_type];
					PlayerPrefs.SetString(key, component_id);
				}
			}
            
            key = "Customize.SelectedIndex";
            PlayerPrefs.SetInt(key, selectedIndex);

            ///////
            //  Control Mode
            key = "Settings.ControlMode";
            PlayerPrefs.SetInt(key, ((int)controlMode));

            key = "Settings.SFX";
            PlayerPrefs.SetInt(key, (sfxEnabled ? 1 : 0));
            var sfx_vol = ((sfxEnabled) ? 7.5f : -80.0f);
            AudioPlayer.Mixer.SetFloat("SFX", sfx_vol);

            key = "Settings.BGM";
            PlayerPrefs.SetInt(key, (bgmEnabled ? 1 : 0));
            var bgm_vol = ((bgmEnabled) ? 0f : -80.0f);
            AudioPlayer.Mixer.SetFloat("BGM", bgm_vol);
                        
            ///////
            //  Language
            key = "Settings.Language";
            PlayerPrefs.SetInt(key, language);

			///////
			//	Dot Size Ratio
			key = "Settings.DotSizeRatio";
			PlayerPrefs.SetFloat(key, dotSizeRatio);
            
            ///////
            //  Finished
            Debug.Log("Preferences Saved.");
        }
    }
}
