// Stand-in for Unity's UnityEngine.AudioClip, AudioSource, AudioListener and AudioSettings (the engine is not on these
// machines). Nothing is heard: a clip is a name and a length, and a source keeps a play position that runs on the
// DSP clock (AudioSettings.dspTime, which follows unscaled time and ignores Time.timeScale). A source plays until
// its clip ends unless it loops; PlayScheduled/PlayDelayed start it when the DSP clock reaches the given time.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Stand-in: the host (or an asset) makes a silent clip of a length by setting this field, or with Create.
        public float length;
        [SerializeField] private int frequencyValue = 44100;
        [SerializeField] private int channelsValue = 1;

        public int frequency { get { return frequencyValue; } }
        public int channels { get { return channelsValue; } }
        public int samples { get { return (int)Math.Round(length * frequencyValue); } }
        public bool loadInBackground { get { return false; } }

        /// <summary>
        /// The stream argument is ignored and no samples are kept, only a length. A frequency below
        /// 1 is raised to 1, so the length division never has a zero divisor.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip { name = name, frequencyValue = Math.Max(1, frequency), channelsValue = channels };
            clip.length = lengthSamples / (float)clip.frequencyValue;
            return clip;
        }

        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public static class AudioSettings
    {
        public static double dspTime
        {
            get { return Time.realtimeSinceStartup; }
        }

        public static int outputSampleRate
        {
            // This is a fixed rate, where Unity reports the rate of the output device.
            get { return 44100; }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float volumeValue = 1f;
        private static bool pauseValue;

        static AudioListener()
        {
            Engine.Resetting += () => { volumeValue = 1f; pauseValue = false; };
        }

        public static float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        /// <summary>
        /// Pause is only stored and no source reads it, so pausing the listener leaves every source
        /// advancing, while in Unity it pauses all sources except those with ignoreListenerPause.
        /// </summary>
        public static bool pause { get { return pauseValue; } set { pauseValue = value; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip clipValue;
        [SerializeField] private Audio.AudioMixerGroup outputGroup;
        [SerializeField] private float volumeValue = 1f;
        [SerializeField] private float pitchValue = 1f;
        [SerializeField] private bool loopValue;
        [SerializeField] private bool muteValue;
        [SerializeField] private bool playOnAwakeValue = true;
        [SerializeField] private bool ignoreListenerPauseValue;
        [SerializeField] private float spatialBlendValue;
        [SerializeField] private int priorityValue = 128;

        private bool playing;          // the clip is started or scheduled
        private bool paused;
        private double startDsp;       // DSP time the clip starts (or started) at
        private double endDsp = double.MaxValue; // SetScheduledEndTime
        private double lastDsp;        // DSP time the position was last advanced to
        private float position;        // seconds into the clip
        private readonly List<float> oneShotsLeft = new List<float>(); // seconds left of each PlayOneShot
        private bool seenActive;
        private bool touched;

        static AudioSource()
        {
            Engine.PostUpdate += AdvanceAll;
        }

        public AudioClip clip { get { return clipValue; } set { clipValue = value; } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get { return outputGroup; } set { outputGroup = value; } }
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public float pitch { get { return pitchValue; } set { pitchValue = value; } }
        public bool loop { get { return loopValue; } set { loopValue = value; } }
        public bool mute { get { return muteValue; } set { muteValue = value; } }
        public bool playOnAwake { get { return playOnAwakeValue; } set { playOnAwakeValue = value; } }
        public bool ignoreListenerPause { get { return ignoreListenerPauseValue; } set { ignoreListenerPauseValue = value; } }
        public float spatialBlend { get { return spatialBlendValue; } set { spatialBlendValue = Mathf.Clamp01(value); } }
        public int priority { get { return priorityValue; } set { priorityValue = Mathf.Clamp(value, 0, 256); } }

        // True from Play/PlayScheduled until the clip ends (never while looping), and while a PlayOneShot sounds.
        public bool isPlaying
        {
            get { return (playing && !paused) || oneShotsLeft.Count > 0; }
        }

        public float time
        {
            get { return playing ? position : 0f; }
            set { position = Mathf.Max(0f, value); }
        }

        public int timeSamples
        {
            get { return clipValue != null ? (int)(time * clipValue.frequency) : 0; }
            set { time = clipValue != null ? value / (float)clipValue.frequency : 0f; }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayDelayed(float delay)
        {
            PlayScheduled(AudioSettings.dspTime + Math.Max(0f, delay));
        }

        public void PlayScheduled(double time)
        {
            touched = true;
            if (!Runtime.IsActive(this))
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }

            if (clipValue == null)
            {
                return;
            }

            playing = true;
            paused = false;
            position = 0f;
            startDsp = time;
            endDsp = double.MaxValue;
            lastDsp = Math.Max(AudioSettings.dspTime, time);
        }

        public void SetScheduledStartTime(double time)
        {
            if (playing && AudioSettings.dspTime < startDsp)
            {
                startDsp = time;
                lastDsp = Math.Max(AudioSettings.dspTime, time);
            }
        }

        public void SetScheduledEndTime(double time)
        {
            if (playing)
            {
                endDsp = time;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            touched = true;
            if (clip != null && Runtime.IsActive(this))
            {
                // volumeScale is ignored, and only the one-shot's duration is kept as a countdown.
                oneShotsLeft.Add(clip.length / Math.Max(0.01f, Math.Abs(pitchValue)));
            }
        }

        public void Stop()
        {
            touched = true;
            playing = false;
            paused = false;
            position = 0f;
            oneShotsLeft.Clear();
        }

        public void Pause()
        {
            touched = true;
            if (playing)
            {
                paused = true;
            }
        }

        public void UnPause()
        {
            touched = true;
            if (playing && paused)
            {
                paused = false;
                lastDsp = Math.Max(AudioSettings.dspTime, startDsp);
            }
        }

        private void Advance(double now, float unscaledDelta)
        {
            for (int i = oneShotsLeft.Count - 1; i >= 0; i--)
            {
                oneShotsLeft[i] -= unscaledDelta;
                if (oneShotsLeft[i] <= 0f)
                {
                    oneShotsLeft.RemoveAt(i);
                }
            }

            if (!playing || paused || now < startDsp)
            {
                return;
            }

            double until = Math.Min(now, endDsp);
            if (until > lastDsp)
            {
                position += (float)((until - lastDsp) * Math.Abs(pitchValue));
                lastDsp = until;
            }

            float length = clipValue != null ? clipValue.length : 0f;
            if (now >= endDsp)
            {
                playing = false;
                position = 0f;
            }
            else if (position >= length)
            {
                if (loopValue && length > 0f)
                {
                    position = Mathf.Repeat(position, length);
                }
                else
                {
                    playing = false;
                    position = 0f;
                }
            }
        }

        private static void AdvanceAll()
        {
            double now = AudioSettings.dspTime;
            float unscaledDelta = Time.unscaledDeltaTime;
            foreach (AudioSource source in Runtime.Live<AudioSource>())
            {
                if (!Runtime.IsActive(source))
                {
                    // A disabled or deactivated source stops, as in Unity.
                    if (source.seenActive)
                    {
                        source.Stop();
                    }

                    source.seenActive = false;
                    source.touched = false;
                    continue;
                }

                if (!source.seenActive)
                {
                    source.seenActive = true;
                    // Stand-in for playOnAwake when the source becomes active, unless a script already drove it.
                    if (source.playOnAwakeValue && !source.touched && source.clipValue != null)
                    {
                        // This starts the clip at the first PostUpdate after the source becomes
                        // active, so earlier in that frame isPlaying is still false, whereas
                        // Unity's playOnAwake starts it as the source is enabled.
                        source.Play();
                    }
                }

                source.Advance(now, unscaledDelta);
            }
        }
    }
}
