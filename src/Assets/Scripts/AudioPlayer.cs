/*
 * Plays named sound clips through a lazily created singleton that owns one AudioSource per key.
 * Insert gives each clip a child GameObject with an AudioSource, optionally routed to a mixer
 * group, and stores that source under its key. Play, Stop, IsPlaying, Replace and Remove look the
 * source up by key and log a warning when it is missing. Clear removes every source except keys
 * registered through DontDestroyOnClear.
 */
using System;

using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace Oblarel.Triangle
{
	public class AudioPlayer : MonoBehaviour
	{
		private AudioMixer _mixer;
		
		private static AudioPlayer _instance;

		private Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();

		/// <summary>
		/// Keys listed here survive Clear; Remove does not take a key off this list, so a key
		/// reinserted under the same name stays protected.
		/// </summary>
		private List<string> _dontDestroyOnClear = new List<string>();

		public static AudioMixer Mixer { get { return Instance._mixer; } set { Instance._mixer = value; } }

		/// <summary>
		/// Takes the first matching group, so when a mixer is set the group name passed to Insert
		/// must match at least one group or indexing the empty result throws.
		/// </summary>
		private AudioMixerGroup FindGroup(string subpath)
		{
			return _mixer.FindMatchingGroups(subpath)[0];
		}

		public static AudioPlayer Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject _go = new GameObject("AudioPlayer (Singleton)");
					_instance = _go.AddComponent<AudioPlayer>();
				}

				return _instance;
			}
		}

		public static void Play(string key)
		{
			Play(key, false);
		}
		public static void Play(string key, bool loop)
		{
			if (!Contains(key))
			{
				Debug.LogWarningFormat("[Audio Player] {0} is not existed!", key);
				return;
			}
			// loop is reassigned on every call, so Play(key) after Play(key, true) turns looping
			// off.
			Instance._sources[key].loop = loop; 
			Instance._sources[key].Play();
		}

		public static bool IsPlaying(string key)
		{
			if (!Contains(key))
			{
				Debug.LogWarningFormat("[Audio Player] {0} is not existed!", key);
				return false;
			}
			return Instance._sources[key].isPlaying;
		}

		public static void Stop(string key)
		{
			if (!Contains(key))
			{
				Debug.LogWarningFormat("[Audio Player] {0} is not existed!", key);
				return;
			}
			Instance._sources[key].Stop();
		}

		public static bool Contains(string key)
		{
			return Instance._sources.ContainsKey(key);
		}

		public static void Insert(string key, AudioClip clip)
		{
			Insert(key, clip, "Master", false);
		}
		public static void Insert(string key, AudioClip clip, string group)
		{
			Insert(key, clip, group, false);
		}
		public static void Insert(string key, AudioClip clip, bool dontDestroyOnClear)
		{
			Insert(key, clip, "Master", dontDestroyOnClear);
		}
		public static void Insert(string key, AudioClip clip, string group, bool dontDestroyOnClear)
		{
			if (Contains(key))
			{
				Debug.LogWarningFormat("[Audio Player] {0} is already existed!", key);
				return;
			}
			GameObject _child = new GameObject();
			_child.transform.SetParent(Instance.transform, false);
			_child.name = string.Format("{0} ({1})", key, _child.GetHashCode());
			
			AudioSource _source = _child.AddComponent<AudioSource>();
			_source.clip = clip;
			// Without a mixer the source keeps no output group; with one, group ("Master" by
			// default) chooses it.
			_source.outputAudioMixerGroup = Instance._mixer == null ? null : Instance.FindGroup(group);

			Instance._sources.Add(key, _source);

			if (!dontDestroyOnClear)
				return;
			DontDestroyOnClear(key);
		}
		
		public static void Remove(string key)
		{
			if (!Contains(key))
			{
				Debug.LogWarningFormat("[Audio Player] {0} is not existed!", key);
				return;
			}
			Destroy(Instance._sources[key].gameObject);

			Instance._sources.Remove(key);
		}

		public void Replace(string key, AudioClip clip)
		{
			if (!Contains(key))
			{
				Debug.LogWarningFormat("[Audio Player] {0} is not existed!", key);
				return;
			}
			_sources[key].clip = clip;
		}

		public static void Clear()
		{
			// The keys are copied first because Remove deletes from _sources, and changing a
			// Dictionary while enumerating it throws.
			List<string> _keys = new List<string>(Instance._sources.Keys);
			foreach (string _key in _keys)
			{
				if (Instance._dontDestroyOnClear.Contains(_key))
					continue;
				Remove(_key);
			}
		}

		public static void DontDestroyOnClear(string key)
		{
			Instance._dontDestroyOnClear.Add(key);
		}
	}


	public class AuditoryData
	{
		public AudioClip clip = null;

		public AuditoryData() { clip = null; }
		public AuditoryData(AudioClip _clip) { clip = _clip; }

		/// <summary>
		/// The clone refers to the same AudioClip object; only the wrapper is new.
		/// </summary>
		public virtual object Clone()
		{
			return new AuditoryData(clip);
		}
	}
}
