// Stand-in for Unity's UnityEngine.ParticleSystem (the engine is not on these machines). No particles are drawn:
// a system keeps its settings and a clock. It plays until its duration ends (unless looping), its last particles live
// startLifetime seconds longer, it advances by Time.deltaTime * simulationSpeed after Update (or unscaled time when
// main.useUnscaledTime), and it plays when its object becomes active if main.playOnAwake.
using System;
using StandIn;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;
            public float curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constantMax = constant;
                curveMultiplier = 1f;
                curve = null;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
                curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                mode = ParticleSystemCurveMode.Curve;
                constantMin = constantMax = 0f;
                curveMultiplier = multiplier;
                this.curve = curve;
            }

            public float constant
            {
                get { return constantMax; }
                set { constantMax = value; }
            }

            // The largest value this curve can give (Constant, TwoConstants; curves count as their multiplier).
            internal float Max
            {
                get
                {
                    switch (mode)
                    {
                        case ParticleSystemCurveMode.Constant: return constantMax;
                        case ParticleSystemCurveMode.TwoConstants: return Mathf.Max(constantMin, constantMax);
                        default: return curveMultiplier;
                    }
                }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color)
            {
                mode = ParticleSystemGradientMode.Color;
                colorMin = colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
            }

            public Color color
            {
                get { return colorMax; }
                set { colorMax = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        // Modules are views onto their system, as in Unity: setting a member through a copy changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get { return system.durationValue; } set { system.durationValue = Mathf.Max(0.05f, value); } }
            public bool loop { get { return system.loopValue; } set { system.loopValue = value; } }
            /// <summary>
            /// prewarm is stored but read nowhere in this stub, so a system never starts partway
            /// through a cycle, unlike Unity, where a looping system with prewarm starts as if it
            /// had already played one full cycle.
            /// </summary>
            public bool prewarm { get { return system.prewarmValue; } set { system.prewarmValue = value; } }
            public bool playOnAwake { get { return system.playOnAwakeValue; } set { system.playOnAwakeValue = value; } }
            public bool useUnscaledTime { get { return system.useUnscaledTimeValue; } set { system.useUnscaledTimeValue = value; } }
            public float simulationSpeed { get { return system.simulationSpeedValue; } set { system.simulationSpeedValue = value; } }
            /// <summary>
            /// startDelay is stored but unused here: Play starts emission at once, unlike Unity,
            /// which holds emission back for the start delay.
            /// </summary>
            public MinMaxCurve startDelay { get { return system.startDelayValue; } set { system.startDelayValue = value; } }
            public MinMaxCurve startLifetime { get { return system.startLifetimeValue; } set { system.startLifetimeValue = value; } }
            public MinMaxCurve startSpeed { get { return system.startSpeedValue; } set { system.startSpeedValue = value; } }
            public MinMaxCurve startSize { get { return system.startSizeValue; } set { system.startSizeValue = value; } }
            public MinMaxGradient startColor { get { return system.startColorValue; } set { system.startColorValue = value; } }
            public int maxParticles { get { return system.maxParticlesValue; } set { system.maxParticlesValue = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return system.rateOverTimeValue; } set { system.rateOverTimeValue = value; } }
            /// <summary>
            /// The setter here replaces rateOverTime with a single constant and drops any curve or
            /// two-constant mode, while in Unity it sets only the multiplier and keeps the curve's
            /// mode.
            /// </summary>
            public float rateOverTimeMultiplier { get { return system.rateOverTimeValue.Max; } set { system.rateOverTimeValue = value; } }
            public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } } // Unity 5.x name
        }

        [SerializeField] private float durationValue = 5f;
        [SerializeField] private bool loopValue = true;
        [SerializeField] private bool prewarmValue;
        [SerializeField] private bool playOnAwakeValue = true;
        [SerializeField] private bool useUnscaledTimeValue;
        [SerializeField] private float simulationSpeedValue = 1f;
        [SerializeField] private MinMaxCurve startDelayValue = new MinMaxCurve(0f);
        [SerializeField] private MinMaxCurve startLifetimeValue = new MinMaxCurve(5f);
        [SerializeField] private MinMaxCurve startSpeedValue = new MinMaxCurve(5f);
        [SerializeField] private MinMaxCurve startSizeValue = new MinMaxCurve(1f);
        [SerializeField] private MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
        [SerializeField] private int maxParticlesValue = 1000;
        [SerializeField] private bool emissionEnabled = true;
        [SerializeField] private MinMaxCurve rateOverTimeValue = new MinMaxCurve(10f);

        private enum State { Stopped, Playing, Paused }

        private State state = State.Stopped;
        private bool emitting;
        private float timeValue;
        private float particlesLeft; // seconds until the last emitted particle dies, once emission has ended
        private bool hasParticles;
        private bool seenActive;
        private bool touched;

        static ParticleSystem()
        {
            Engine.PostUpdate += AdvanceAll;
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // Unity 5.x members on the system itself.
        public float duration { get { return durationValue; } }
        public bool loop { get { return loopValue; } set { loopValue = value; } }
        public bool playOnAwake { get { return playOnAwakeValue; } set { playOnAwakeValue = value; } }
        public float playbackSpeed { get { return simulationSpeedValue; } set { simulationSpeedValue = value; } }
        public float startDelay { get { return startDelayValue.Max; } set { startDelayValue = value; } }
        public float startLifetime { get { return startLifetimeValue.Max; } set { startLifetimeValue = value; } }
        public float startSpeed { get { return startSpeedValue.Max; } set { startSpeedValue = value; } }
        public float startSize { get { return startSizeValue.Max; } set { startSizeValue = value; } }
        public Color startColor { get { return startColorValue.color; } set { startColorValue = value; } }
        public int maxParticles { get { return maxParticlesValue; } set { maxParticlesValue = value; } }
        public float emissionRate { get { return rateOverTimeValue.Max; } set { rateOverTimeValue = value; } }

        public bool isPlaying { get { return state == State.Playing; } }
        public bool isPaused { get { return state == State.Paused; } }
        public bool isStopped { get { return state == State.Stopped; } }
        public bool isEmitting { get { return state == State.Playing && emitting && emissionEnabled; } }

        public float time
        {
            get { return timeValue; }
            set { timeValue = Mathf.Max(0f, value); }
        }

        // A rough count: the rate times the time particles have been emitted for, up to one lifetime and maxParticles.
        public int particleCount
        {
            get
            {
                if (!hasParticles || !emissionEnabled)
                {
                    return 0;
                }

                // Once emission has ended, timeValue stays at the duration, so the count holds its
                // last value until the particles are gone instead of shrinking as they die; Unity
                // counts the particles alive. Example: rate 10, duration 5 and lifetime 5 give 50
                // until particlesLeft runs out, then 0.
                float span = Mathf.Min(timeValue, startLifetime);
                return Mathf.Clamp(Mathf.CeilToInt(rateOverTimeValue.Max * span), 0, maxParticlesValue);
            }
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.state != State.Stopped || system.hasParticles)
                {
                    return true;
                }
            }

            return false;
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.touched = true;
                if (system.state == State.Playing)
                {
                    continue;
                }

                if (system.state == State.Stopped)
                {
                    system.timeValue = 0f;
                }

                system.state = State.Playing;
                system.emitting = system.timeValue < system.durationValue || system.loopValue;
                system.hasParticles = true;
                system.particlesLeft = system.startLifetime;
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.touched = true;
                if (system.state == State.Playing)
                {
                    system.state = State.Paused;
                }
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.touched = true;
                if (system.state != State.Stopped && system.emitting)
                {
                    system.particlesLeft = system.startLifetime;
                }

                system.state = State.Stopped;
                system.emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    system.hasParticles = false;
                }
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.hasParticles = system.state == State.Playing && system.emitting;
                system.particlesLeft = system.startLifetime;
            }
        }

        public void Simulate(float t)
        {
            Simulate(t, true, true, true);
        }

        public void Simulate(float t, bool withChildren)
        {
            Simulate(t, withChildren, true, true);
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            Simulate(t, withChildren, restart, true);
        }

        // Fast-forwards by t seconds and leaves the system paused, as Unity does.
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.touched = true;
                if (restart || system.state == State.Stopped)
                {
                    system.timeValue = 0f;
                    system.emitting = true;
                    system.hasParticles = true;
                    system.particlesLeft = system.startLifetime;
                }

                // fixedTimeStep is ignored and the stub advances by t in one step, while Unity,
                // when it is true, updates the system at intervals of Time.fixedDeltaTime.
                system.Advance(t);
                system.state = State.Paused;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        private void Advance(float dt)
        {
            if (dt <= 0f)
            {
                return;
            }

            if (emitting)
            {
                timeValue += dt;
                if (timeValue >= durationValue)
                {
                    if (loopValue)
                    {
                        timeValue = Mathf.Repeat(timeValue, durationValue);
                    }
                    else
                    {
                        // Emission ends with the duration; the system stops once its last particles have died.
                        dt = timeValue - durationValue;
                        timeValue = durationValue;
                        emitting = false;
                        particlesLeft = startLifetime;
                    }
                }
            }

            if (!emitting && hasParticles)
            {
                particlesLeft -= dt;
                if (particlesLeft <= 0f)
                {
                    hasParticles = false;
                    particlesLeft = 0f;
                }
            }
        }

        private static void AdvanceAll()
        {
            foreach (ParticleSystem system in Runtime.Live<ParticleSystem>())
            {
                if (!Runtime.IsActive(system))
                {
                    system.seenActive = false;
                    system.touched = false;
                    continue;
                }

                if (!system.seenActive)
                {
                    system.seenActive = true;
                    // Stand-in for playOnAwake when the object becomes active, unless a script already drove it.
                    if (system.playOnAwakeValue && !system.touched)
                    {
                        system.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                        system.Play(false);
                    }
                }

                if (system.state == State.Paused)
                {
                    continue;
                }

                float dt = (system.useUnscaledTimeValue ? Time.unscaledDeltaTime : Time.deltaTime) * system.simulationSpeedValue;
                system.Advance(dt);
                // A non-looping system is marked Stopped in the frame its emission ends, with only
                // IsAlive staying true until particlesLeft runs out; in Unity, isPlaying stays
                // true until the last particle has died.
                if (system.state == State.Playing && !system.emitting)
                {
                    system.state = State.Stopped;
                }
            }
        }
    }
}
