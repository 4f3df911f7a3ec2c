// Stand-in for Unity's UnityEngine.Audio.AudioMixer and AudioMixerGroup (the engine is not on
// these machines). Nothing is mixed: a mixer keeps the values set on its exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // Stand-in: Unity's exposed parameters are defined in the editor; here any name may be set, and a
        // parameter reads back the last value set on it.
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name ?? string.Empty, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
