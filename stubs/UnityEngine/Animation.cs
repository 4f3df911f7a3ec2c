// Stand-in for Unity's legacy UnityEngine.Animation, AnimationState and AnimationClip (the engine is not on these
// machines). Clips carry only a name, a length and a wrap mode; states keep time, speed and weight, advance by
// Time.deltaTime * speed after Update, and stop when a non-looping clip passes its length. Nothing is sampled.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class AnimationClip : Object
    {
        // Stand-in: Unity computes the length from the clip's curves; here the host (or an asset) sets it.
        public float length;
        public WrapMode wrapMode;
        public float frameRate = 60f;
        /// <summary>
        /// Nothing in this stub reads the legacy flag, so a clip with it set to false still plays,
        /// whereas Unity's Animation component refuses to play a clip that is not marked as legacy.
        /// </summary>
        public bool legacy = true;

        public bool isLooping
        {
            get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; }
        }

        // No curves to apply: sampling leaves the object as it is.
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    public sealed class AnimationState
    {
        internal readonly Animation owner;
        internal float fadeRate; // weight change per second while cross-fading; 0 when not fading
        internal float fadeTarget = 1f;

        internal AnimationState(Animation owner, string name, AnimationClip clip)
        {
            this.owner = owner;
            this.name = name;
            this.clip = clip;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public float normalizedSpeed
        {
            get { return length > 0f ? speed / length : 0f; }
            set { speed = value * length; }
        }

        internal WrapMode EffectiveWrapMode
        {
            get { return wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode; }
        }

        internal void Start()
        {
            if (!enabled)
            {
                time = 0f;
            }

            enabled = true;
        }

        internal void Halt()
        {
            enabled = false;
            time = 0f;
            fadeRate = 0f;
            fadeTarget = 1f;
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private AnimationClip defaultClip;
        [SerializeField] private List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] private List<string> clipNames = new List<string>();
        [SerializeField] private bool playAutomaticallyValue = true;
        [SerializeField] private WrapMode wrapModeValue = WrapMode.Default;

        private List<AnimationState> states;
        private bool seenActive;
        private bool touched;

        static Animation()
        {
            Engine.PostUpdate += AdvanceAll;
        }

        public AnimationClip clip
        {
            get { return defaultClip; }
            set { defaultClip = value; }
        }

        public bool playAutomatically
        {
            get { return playAutomaticallyValue; }
            set { playAutomaticallyValue = value; }
        }

        public WrapMode wrapMode
        {
            get { return wrapModeValue; }
            set { wrapModeValue = value; }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in States)
                {
                    if (state.enabled)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public AnimationState this[string name]
        {
            get { return Find(name); }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(States).GetEnumerator();
        }

        public int GetClipCount()
        {
            return States.Count;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = Find(name);
            return state != null ? state.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || string.IsNullOrEmpty(newName))
            {
                return;
            }

            int index = clipNames.IndexOf(newName);
            if (index >= 0)
            {
                clips[index] = clip;
            }
            else
            {
                clipNames.Add(newName);
                clips.Add(clip);
            }

            AnimationState state = Find(newName);
            if (state != null)
            {
                state.clip = clip;
            }
            else
            {
                States.Add(new AnimationState(this, newName, clip));
            }
        }

        public void RemoveClip(string clipName)
        {
            int index = clipNames.IndexOf(clipName);
            if (index >= 0)
            {
                clipNames.RemoveAt(index);
                clips.RemoveAt(index);
            }

            States.RemoveAll(s => s.name == clipName);
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        public bool Play(PlayMode mode)
        {
            if (defaultClip == null)
            {
                return false;
            }

            AnimationState state = Find(defaultClip.name);
            if (state == null)
            {
                state = new AnimationState(this, defaultClip.name, defaultClip);
                States.Add(state);
            }

            return Play(state.name, mode);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        public bool Play(string animation, PlayMode mode)
        {
            touched = true;
            AnimationState target = Find(animation);
            if (!Runtime.IsActive(this))
            {
                return false; // as in Unity, an inactive Animation does not play
            }

            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }

            foreach (AnimationState state in States)
            {
                if (state != target && (mode == PlayMode.StopAll || state.layer == target.layer))
                {
                    state.Halt();
                }
            }

            target.Start();
            target.weight = 1f;
            target.fadeRate = 0f;
            target.fadeTarget = 1f;
            return true;
        }

        public void CrossFade(string animation)
        {
            CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState target = Find(animation);
            if (target == null || fadeLength <= 0f || !Runtime.IsActive(this))
            {
                Play(animation, mode);
                return;
            }

            touched = true;
            float rate = 1f / fadeLength;
            foreach (AnimationState state in States)
            {
                if (state != target && state.enabled && (mode == PlayMode.StopAll || state.layer == target.layer))
                {
                    state.fadeTarget = 0f;
                    state.fadeRate = rate;
                }
            }

            if (!target.enabled)
            {
                target.weight = 0f;
            }

            target.Start();
            target.fadeTarget = 1f;
            target.fadeRate = rate;
        }

        public void Stop()
        {
            touched = true;
            foreach (AnimationState state in States)
            {
                state.Halt();
            }
        }

        public void Stop(string name)
        {
            touched = true;
            Find(name)?.Halt();
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = Find(name);
            return state != null && state.enabled;
        }

        public void Rewind()
        {
            foreach (AnimationState state in States)
            {
                state.time = 0f;
            }
        }

        public void Rewind(string name)
        {
            AnimationState state = Find(name);
            if (state != null)
            {
                state.time = 0f;
            }
        }

        // No curves to apply: sampling leaves the object as it is.
        public void Sample()
        {
        }

        private List<AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new List<AnimationState>();
                    for (int i = 0; i < clips.Count && i < clipNames.Count; i++)
                    {
                        if (Find(clipNames[i]) == null)
                        {
                            states.Add(new AnimationState(this, clipNames[i], clips[i]));
                        }
                    }
                }

                return states;
            }
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState state in States)
            {
                if (state.name == name)
                {
                    return state;
                }
            }

            return null;
        }

        private void Advance(float deltaTime)
        {
            foreach (AnimationState state in States.ToArray())
            {
                if (!state.enabled)
                {
                    continue;
                }

                if (state.fadeRate > 0f)
                {
                    state.weight = Mathf.MoveTowards(state.weight, state.fadeTarget, state.fadeRate * deltaTime);
                    if (state.weight == state.fadeTarget)
                    {
                        state.fadeRate = 0f;
                        if (state.fadeTarget <= 0f)
                        {
                            state.Halt();
                            continue;
                        }
                    }
                }

                // Only time, weight and enabled change here: clips carry no AnimationEvents, so no
                // event function is ever called when a state passes a point in its clip, as
                // Unity's Animation would do.
                state.time += deltaTime * state.speed;
                WrapMode mode = state.EffectiveWrapMode;
                bool ended = state.speed >= 0f ? state.time >= state.length : state.time <= 0f;
                if (ended && (mode == WrapMode.Default || mode == WrapMode.Once))
                {
                    state.Halt();
                }
            }
        }

        private static void AdvanceAll()
        {
            float deltaTime = Time.deltaTime;
            foreach (Animation animation in Runtime.Live<Animation>())
            {
                if (!Runtime.IsActive(animation))
                {
                    // Deactivating resets the states, as Unity does; the next activation may play again.
                    if (animation.seenActive)
                    {
                        animation.seenActive = false;
                        animation.Stop();
                    }

                    animation.touched = false;
                    continue;
                }

                if (!animation.seenActive)
                {
                    animation.seenActive = true;
                    // Stand-in for playAutomatically on enable, unless the scripts already played or stopped it.
                    if (animation.playAutomaticallyValue && !animation.touched && animation.defaultClip != null)
                    {
                        animation.Play();
                    }
                }

                animation.Advance(deltaTime);
            }
        }
    }
}
