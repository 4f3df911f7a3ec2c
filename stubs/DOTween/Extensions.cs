// Stands in for DOTween (Demigiant's DG.Tweening), a Unity plug-in that cannot be had here: the settings chained on
// a tween, the control calls (null-safe, as DOTween's extension methods are) and the shortcuts on Transform,
// RectTransform and Text that the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onUpdate = action;
            return t;
        }

        /// <summary>Called with each waypoint index a path tween passes (0 is where it started).</summary>
        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            if (t != null && t.active) t.onWaypointChange = action;
            return t;
        }

        /// <summary>The object DOTween.Kill(target) finds the tween by.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active) t.target = target;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null && t.active && !t.started)
            {
                t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }

            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.started) t.delay = delay;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && t.active && !t.started) t.relative = isRelative;
            return t;
        }

        /// <summary>true: runs on unscaled time, so it goes on while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.independentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>The duration given becomes a speed in units per second (path tweens).</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            if (t != null && t.active && !t.started) t.speedBased = isSpeedBased;
            return t;
        }

        /// <summary>Turns a path tween's transform towards the point lookAhead (0..1 of the path) further on.</summary>
        public static Tweener SetLookAt(this Tweener t, float lookAhead)
        {
            if (t is PathTweener path && path.active) path.lookAhead = lookAhead;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>complete: jumps to the end value and calls OnComplete first.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.Kill(complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.paused = true;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.paused = false;
            return t;
        }

        public static void TogglePause(this Tween t)
        {
            if (t != null && t.active) t.paused = !t.paused;
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && !t.paused;
        }

        /// <summary>Sends the tween to a time (loops included, delay skipped); it stays paused unless andPlay.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.active) return;
            t.SkipDelay();
            t.MoveTo(Math.Max(0f, to));
            t.paused = !andPlay;
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            return (float)(includeLoops || t.duration <= 0f ? t.position : t.position % t.duration);
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            return includeLoops ? (float)t.FullDuration : t.duration;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Values.Lerp, (a, b) => a + b);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Values.Lerp, (a, b) => a + b);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration);
        }

        /// <summary>Moves the world position by byValue, adding only each frame's change, so other moves blend in.</summary>
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            Vector3 applied = Vector3.zero;
            return new ValueTweener<Vector3>(target, () => Vector3.zero, v =>
            {
                target.position += v - applied;
                applied = v;
            }, byValue, duration, Values.Lerp, (a, b) => a + b);
        }

        /// <summary>Shakes the local position; it ends back where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return new ShakeTweener(target, () => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        /// <summary>Moves along path (world positions) from the current position; see SetLookAt, SetSpeedBased, OnWaypointChange.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // gizmoColor is ignored here. DOTween uses it only to draw the path as a gizmo while
            // the tween runs, so the movement is the same either way.
            return new PathTweener(target, false, path, duration, pathType, pathMode, resolution);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return new PathTweener(target, true, path, duration, pathType, pathMode, resolution);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new ValueTweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Values.Lerp, (a, b) => a + b);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return new ShakeTweener(target, () => target.anchoredPosition, v => target.anchoredPosition = v, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a =>
            {
                Color color = target.color;
                color.a = a;
                target.color = color;
            }, endValue, duration);
        }

        private static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(target, getter, setter, endValue, duration, Values.Lerp, (a, b) => a + b);
        }
    }
}
