// Stands in for DOTween (Demigiant's DG.Tweening), a Unity plug-in that cannot be had here: Tween and Tweener, and
// the tweeners behind DOTween.To and the shortcuts (value, shake and path tweens) with the ease curves they use.
// A tween reads its start value when it first runs, after its delay; with SetRelative the end value is added to it.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object target;
        internal bool active = true, paused, started, independentUpdate, relative, speedBased;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal TweenCallback<int> onWaypointChange;
        internal double position;
        private double delayElapsed;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal double FullDuration
        {
            get { return loops < 0 ? double.PositiveInfinity : (double)duration * loops; }
        }

        /// <summary>Reads the start value (and, for speed-based tweens, the length the speed covers).</summary>
        internal abstract void Startup();

        internal virtual float Length
        {
            get { return -1f; }
        }

        /// <summary>Sets the target to the eased fraction of the way from start to end.</summary>
        internal abstract void Apply(float eased);

        internal void Advance(float dt)
        {
            if (paused)
            {
                return;
            }

            double step = dt;
            if (delayElapsed < delay)
            {
                delayElapsed += step;
                if (delayElapsed < delay)
                {
                    return;
                }

                step = delayElapsed - delay;
            }

            MoveTo(position + step);
        }

        internal void SkipDelay()
        {
            delayElapsed = delay;
        }

        /// <summary>Goes to a time within the whole tween (loops included), rendering it and calling back.</summary>
        internal void MoveTo(double to)
        {
            if (!started)
            {
                started = true;
                if (!Safely(Startup))
                {
                    return;
                }

                if (speedBased)
                {
                    // Only a path tween has a length here, so any other tween made speed based
                    // gets a duration of 0 and jumps to its end on its first step. DOTween turns
                    // the duration into a speed for any tweener, such as a move or a scale.
                    duration = Length >= 0f && duration > 0f ? Length / duration : 0f;
                }
            }

            bool done = to >= FullDuration - 1e-6;
            position = done ? FullDuration : Math.Max(0d, to);
            int loop;
            double local;
            if (done)
            {
                loop = loops - 1;
                local = 1d;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                local = 1d;
            }
            else
            {
                loop = (int)Math.Floor(position / duration);
                local = position / duration - loop;
            }

            float fraction = (float)(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1d - local : local);
            if (!Safely(() => Apply(Easing.Evaluate(ease, fraction))))
            {
                return;
            }

            Call(onUpdate);
            if (done && active)
            {
                active = false;
                Call(onComplete);
            }
        }

        internal void Kill(bool complete)
        {
            if (!active)
            {
                return;
            }

            if (complete)
            {
                SkipDelay();
                MoveTo(loops < 0 ? duration : FullDuration);
            }

            active = false;
        }

        internal void WaypointReached(int index)
        {
            if (onWaypointChange != null)
            {
                try
                {
                    onWaypointChange(index);
                }
                catch (Exception exception)
                {
                    Runtime.Report(exception);
                }
            }
        }

        private bool Safely(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception exception)
            {
                Runtime.Report(exception);
                active = false;
                return false;
            }
        }

        private static void Call(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception exception)
            {
                Runtime.Report(exception);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(object target, float duration) : base(target, duration)
        {
        }
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private T start, end;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
            : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.lerp = lerp;
            this.add = add;
        }

        internal override void Startup()
        {
            start = getter();
            if (relative)
            {
                end = add(start, end);
            }
        }

        internal override void Apply(float eased)
        {
            setter(lerp(start, end, eased));
        }
    }

    /// <summary>Random offsets of fading strength around the start value, back at the start value at the end.</summary>
    internal sealed class ShakeTweener : Tweener
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Vector3 strength;
        private readonly int vibrato;
        private readonly float randomness;
        private readonly bool snapping, fadeOut;
        private Vector3 origin;
        private Vector3[] offsets;

        internal ShakeTweener(object target, Func<Vector3> getter, Action<Vector3> setter, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
            : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
            this.snapping = snapping;
            this.fadeOut = fadeOut;
        }

        internal override void Startup()
        {
            origin = getter();
            int count = Math.Max(2, (int)(vibrato * duration));
            offsets = new Vector3[count + 1];
            bool flat = strength.z == 0f;
            Vector3 direction = Random.onUnitSphere;
            for (int i = 1; i < count; i++)
            {
                direction = Quaternion.Euler(Random.Range(-randomness, randomness), Random.Range(-randomness, randomness), Random.Range(-randomness, randomness)) * -direction;
                if (flat)
                {
                    direction.z = 0f;
                }

                direction = direction.sqrMagnitude < 1e-6f ? Vector3.right : direction.normalized;
                offsets[i] = Vector3.Scale(direction, strength) * (fadeOut ? (count - i) / (float)count : 1f);
            }
        }

        internal override void Apply(float eased)
        {
            int segments = offsets.Length - 1;
            float at = Mathf.Clamp01(eased) * segments;
            int index = Math.Min((int)at, segments - 1);
            Vector3 value = origin + Vector3.LerpUnclamped(offsets[index], offsets[index + 1], at - index);
            setter(snapping ? new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z)) : value);
        }
    }

    /// <summary>
    /// Moves a transform along waypoints from where it stands, at even speed along the curve (Catmull-Rom or straight
    /// lines). Waypoint 0 is the start; waypoint i + 1 is path[i]; OnWaypointChange gets each index passed.
    /// </summary>
    internal sealed class PathTweener : Tweener
    {
        private readonly Transform transform;
        private readonly bool local;
        private readonly Vector3[] path;
        private readonly PathType pathType;
        private readonly PathMode pathMode;
        private readonly int resolution;
        private readonly List<Vector3> samples = new List<Vector3>();
        private readonly List<float> distances = new List<float>();
        private float[] waypointDistances;
        private int lastWaypoint;
        internal float lookAhead = -1f;

        internal PathTweener(Transform transform, bool local, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
            : base(transform, duration)
        {
            this.transform = transform;
            this.local = local;
            this.path = (Vector3[])path.Clone();
            this.pathType = pathType;
            this.pathMode = pathMode;
            this.resolution = Math.Max(1, resolution);
        }

        internal override float Length
        {
            get { return distances[distances.Count - 1]; }
        }

        internal override void Startup()
        {
            var points = new List<Vector3> { local ? transform.localPosition : transform.position };
            points.AddRange(path);
            waypointDistances = new float[points.Count];
            samples.Add(points[0]);
            distances.Add(0f);
            int steps = pathType == PathType.CatmullRom ? resolution * 2 : 1;
            for (int segment = 0; segment + 1 < points.Count; segment++)
            {
                // A missing or repeated neighbour is mirrored, so a point repeated at the start adds no backward dip.
                Vector3 p1 = points[segment], p2 = points[segment + 1];
                Vector3 p0 = segment > 0 && points[segment - 1] != p1 ? points[segment - 1] : 2f * p1 - p2;
                Vector3 p3 = segment + 2 < points.Count && points[segment + 2] != p2 ? points[segment + 2] : 2f * p2 - p1;
                for (int step = 1; step <= steps; step++)
                {
                    float t = step / (float)steps;
                    Vector3 point = pathType == PathType.CatmullRom && p1 != p2 ? CatmullRom(p0, p1, p2, p3, t) : Vector3.LerpUnclamped(p1, p2, t);
                    distances.Add(distances[distances.Count - 1] + Vector3.Distance(samples[samples.Count - 1], point));
                    samples.Add(point);
                }

                waypointDistances[segment + 1] = distances[distances.Count - 1];
            }

            lastWaypoint = -1;
        }

        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        private Vector3 PointAt(float distance)
        {
            int high = distances.BinarySearch(distance);
            if (high >= 0)
            {
                return samples[high];
            }

            high = ~high;
            if (high >= samples.Count)
            {
                return samples[samples.Count - 1];
            }

            if (high == 0)
            {
                return samples[0];
            }

            float span = distances[high] - distances[high - 1];
            return Vector3.LerpUnclamped(samples[high - 1], samples[high], span > 0f ? (distance - distances[high - 1]) / span : 1f);
        }

        internal override void Apply(float eased)
        {
            float length = Length;
            float distance = Mathf.Clamp(eased * length, 0f, length);
            Vector3 point = PointAt(distance);
            if (local)
            {
                transform.localPosition = point;
            }
            else
            {
                transform.position = point;
            }

            int waypoint = 0;
            while (waypoint + 1 < waypointDistances.Length && waypointDistances[waypoint + 1] <= distance + 1e-4f)
            {
                waypoint++;
            }

            if (waypoint != lastWaypoint)
            {
                int from = waypoint > lastWaypoint ? lastWaypoint + 1 : waypoint;
                lastWaypoint = waypoint;
                for (int i = from; i <= waypoint && active; i++)
                {
                    WaypointReached(i);
                }
            }

            if (lookAhead >= 0f && pathMode != PathMode.Ignore && length > 0f)
            {
                float ahead = Math.Max(lookAhead, 0.0001f) * length;
                Vector3 direction = PointAt(Math.Min(distance + ahead, length)) - point;
                if (direction.sqrMagnitude < 1e-8f)
                {
                    direction = point - PointAt(Math.Max(distance - ahead, 0f));
                }

                if (pathMode == PathMode.TopDown2D)
                {
                    direction.y = 0f;
                }
                else if (pathMode == PathMode.Sideways2D)
                {
                    direction.z = 0f;
                }

                if (local && transform.parent != null)
                {
                    direction = transform.parent.TransformDirection(direction);
                }

                if (direction.sqrMagnitude > 1e-8f)
                {
                    transform.rotation = Quaternion.LookRotation(direction);
                }
            }
        }
    }

    internal static class Values
    {
        internal static int Lerp(int a, int b, float t) => (int)Math.Round(a + (b - a) * (double)t);
        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => Vector2.LerpUnclamped(a, b, t);
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);
    }

    /// <summary>The standard easing curves (Penner's formulas), fraction in, eased fraction out.</summary>
    internal static class Easing
    {
        private const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.OutBack: return 1f + (Back + 1f) * (t - 1f) * (t - 1f) * (t - 1f) + Back * (t - 1f) * (t - 1f);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                // Any ease not listed here, such as InSine or OutElastic, runs linearly in this
                // stub. DOTween gives each of its eases its own curve.
                default: return t;
            }
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}
