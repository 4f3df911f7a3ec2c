// Stands in for DOTween (Demigiant's DG.Tweening), a Unity plug-in that cannot be had here: the DOTween manager,
// its delegates and enums. Every live tween is advanced once a frame on StandIn.Engine's PostUpdate, by scaled time
// (unscaled after SetUpdate(true)) times the tween's and DOTween's timeScale; a tween whose target is a destroyed
// UnityEngine.Object is killed without callbacks (DOTween's safe mode). Engine.Reset forgets every tween.
using System.Collections.Generic;
using DG.Tweening.Core;
using StandIn;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Linear, OutQuad, InOutQuad, InCirc, OutCirc, OutBack, InBounce, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Ignore, Full3D, TopDown2D, Sideways2D }

    public static class DOTween
    {
        public static float timeScale = 1f;

        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.PostUpdate += Update;
            Engine.Resetting += () =>
            {
                tweens.Clear();
                timeScale = 1f;
            };
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new ValueTweener<int>(null, () => getter(), v => setter(v), endValue, duration, Values.Lerp, (a, b) => a + b);
        }

        /// <summary>Kills the tweens whose target is targetOrId (no tween has an id here, so an int kills nothing).</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && targetOrId != null && ReferenceEquals(tween.target, targetOrId))
                {
                    tween.Kill(complete);
                    killed++;
                }
            }

            return killed;
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        private static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }

                if (tween.target is Object unityObject && !unityObject)
                {
                    tween.active = false;
                    continue;
                }

                tween.Advance((tween.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * tween.timeScale * timeScale);
            }

            tweens.RemoveAll(t => !t.active);
        }
    }
}
