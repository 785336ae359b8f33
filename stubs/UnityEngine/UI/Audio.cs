// Stand-in for UnityEngine.Audio (AudioMixer, AudioMixerGroup): headless; the mixer keeps its exposed
// float parameters and hands out groups named by the path asked for, created on first request.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> _groups = new Dictionary<string, AudioMixerGroup>();

        public bool SetFloat(string name, float value) { _floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (!_groups.TryGetValue(subPath, out AudioMixerGroup group))
                _groups[subPath] = group = new AudioMixerGroup { name = subPath.Substring(subPath.LastIndexOf('/') + 1) };
            return new[] { group };
        }
    }

    public class AudioMixerGroup : Object { }
}
