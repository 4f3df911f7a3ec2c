using UnityEngine;
using UnityEngine.Audio;

namespace Pelsara.Framework.Audio
{
    /// <summary>
    /// One playable sound: a clip picked at random from its clips, with volume, pitch, output
    /// mixer group and the AudioOption flags that tell AudioManager how to play it.
    /// </summary>
    [CreateAssetMenu(fileName = "AudioContext", menuName = "ScriptableObject/Framework/Audio/AudioContext")]
    public class AudioContext : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private AudioClip[] clips;
        [SerializeField]
        private float volume = 1f;
        [SerializeField]
        private float pitch = 1f;
        [SerializeField]
        private AudioOption options;
        [SerializeField]
        private AudioMixerGroup mixerGroup;
        #endregion

        public float Volume
        {
            get { return volume; }
        }

        public float Pitch
        {
            get { return pitch; }
        }

        public AudioMixerGroup MixerGroup
        {
            get { return mixerGroup; }
        }

        public bool HasOption(AudioOption option)
        {
            return (options & option) == option;
        }

        /// <summary>
        /// A random clip of the context, or null when it has none.
        /// </summary>
        public AudioClip GetRandomClip()
        {
            return clips == null || clips.Length == 0 ? null : clips[Random.Range(0, clips.Length)];
        }
    }
}
