using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Framework.Audio
{
    /// <summary>
    /// Plays AudioContexts on a pool of child AudioSources, created as needed up to maxSources.
    /// Honours the AudioOption flags: Looping loops the clip; Persistent sounds survive
    /// StopAllSounds(false); SingleInstance returns the sound of that context already playing
    /// instead of starting another; UniqueSource keeps one such sound per source object;
    /// Tracking follows the source object; Sound_2D plays without position; AllowOverflow may
    /// grow the pool past maxSources, other sounds are dropped (null) when it is full.
    /// </summary>
    public class AudioManager : MonoBehaviour, IAudioService
    {
        #region Serialized Fields
        [SerializeField]
        private int maxSources = 24;
        #endregion

        #region Fields
        private readonly List<AudioSource> sources = new List<AudioSource>();
        private readonly List<AudioPlayer> players = new List<AudioPlayer>();
        #endregion

        #region Methods
        public AudioPlayer PlaySound(AudioContext context, double delay = 0)
        {
            return PlaySound(null, context, delay);
        }

        /// <summary>
        /// Starts the context at dspTime + delay (seconds, on the unscaled DSP clock). Returns null
        /// when there is no context or no free source.
        /// </summary>
        public AudioPlayer PlaySound(GameObject source, AudioContext context, double delay = 0)
        {
            if (context == null)
            {
                return null;
            }

            ReleaseFinishedPlayers();
            if (context.HasOption(AudioOption.SingleInstance))
            {
                AudioPlayer playing = players.Find(player => player.Context == context);
                if (playing != null)
                {
                    return playing;
                }
            }

            if (source != null && context.HasOption(AudioOption.UniqueSource))
            {
                StopPlayers(player => player.Source == source && player.Context.HasOption(AudioOption.UniqueSource));
            }

            AudioSource audioSource = GetFreeSource(context.HasOption(AudioOption.AllowOverflow));
            if (audioSource == null)
            {
                return null;
            }

            audioSource.clip = context.GetRandomClip();
            audioSource.volume = context.Volume;
            audioSource.pitch = context.Pitch;
            audioSource.loop = context.HasOption(AudioOption.Looping);
            audioSource.outputAudioMixerGroup = context.MixerGroup;
            audioSource.spatialBlend = context.HasOption(AudioOption.Sound_2D) || source == null ? 0f : 1f;
            audioSource.transform.position = source != null ? source.transform.position : transform.position;
            audioSource.PlayScheduled(AudioSettings.dspTime + delay);

            var audioPlayer = new AudioPlayer(audioSource, context, source);
            players.Add(audioPlayer);
            return audioPlayer;
        }

        public void StopAllSounds(bool includePersistentSounds)
        {
            StopPlayers(player => includePersistentSounds || !player.Context.HasOption(AudioOption.Persistent));
        }

        private void Update()
        {
            ReleaseFinishedPlayers();
            foreach (AudioPlayer player in players)
            {
                if (player.Source != null && player.Context.HasOption(AudioOption.Tracking))
                {
                    player.AudioSource.transform.position = player.Source.transform.position;
                }
            }
        }

        private void StopPlayers(System.Predicate<AudioPlayer> match)
        {
            foreach (AudioPlayer player in players.FindAll(match))
            {
                player.Stop();
            }

            ReleaseFinishedPlayers();
        }

        /// <summary>
        /// Drops the handles of sounds that ended, so their sources can be reused.
        /// </summary>
        private void ReleaseFinishedPlayers()
        {
            for (int i = players.Count - 1; i >= 0; i--)
            {
                if (!players[i].IsPlaying)
                {
                    players[i].Stop();
                    players.RemoveAt(i);
                }
            }
        }

        private AudioSource GetFreeSource(bool allowOverflow)
        {
            sources.RemoveAll(source => source == null);
            AudioSource free = sources.Find(source => !players.Exists(player => player.AudioSource == source));
            if (free != null || (sources.Count >= maxSources && !allowOverflow))
            {
                return free;
            }

            var sourceObject = new GameObject("AudioSource " + sources.Count);
            sourceObject.transform.SetParent(transform, false);
            free = sourceObject.AddComponent<AudioSource>();
            free.playOnAwake = false;
            sources.Add(free);
            return free;
        }
        #endregion
    }
}
