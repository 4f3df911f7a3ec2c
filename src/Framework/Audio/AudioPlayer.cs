using UnityEngine;

namespace Pelsara.Framework.Audio
{
    /// <summary>
    /// Handle to one sound started by AudioManager. Once stopped or finished it lets go of its
    /// pooled AudioSource, so a later Stop never touches a sound that reuses that source.
    /// </summary>
    public class AudioPlayer
    {
        private readonly AudioSource audioSource;
        private bool released;

        internal AudioPlayer(AudioSource audioSource, AudioContext context, GameObject source)
        {
            this.audioSource = audioSource;
            Context = context;
            Source = source;
        }

        public AudioContext Context { get; private set; }

        /// <summary>
        /// The object the sound was played for; null for sounds played without one.
        /// </summary>
        public GameObject Source { get; private set; }

        internal AudioSource AudioSource
        {
            get { return released ? null : audioSource; }
        }

        /// <summary>
        /// True from the call to PlaySound, also while a delayed start is pending, until the sound
        /// ends or is stopped.
        /// </summary>
        public bool IsPlaying
        {
            get { return !released && audioSource != null && audioSource.isPlaying; }
        }

        /// <summary>
        /// Harmless when called again or after the sound has ended.
        /// </summary>
        public void Stop()
        {
            if (released)
            {
                return;
            }

            released = true;
            if (audioSource != null)
            {
                audioSource.Stop();
            }
        }
    }
}
