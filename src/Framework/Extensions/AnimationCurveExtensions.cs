using System;
using System.Collections;
using Pelsara.Framework.Time;
using UnityEngine;

namespace Pelsara.Framework.Extensions
{
    /// <summary>
    /// Enumerators that play an AnimationCurve over the time of its last key, in scaled time, to be
    /// run as a routine. Each frame the step gets the timer and the curve's value; at least one frame
    /// passes before the end.
    /// </summary>
    public static class AnimationCurveExtensions
    {
        /// <summary>
        /// Plays the curve once, steps with the final value and then calls onComplete.
        /// </summary>
        public static IEnumerator GetAnimationEnumerator(this AnimationCurve curve, Action<Timer, float> onStep, Action onComplete)
        {
            float duration = GetDuration(curve);
            Timer timer = Timer.StartTimer(duration);
            do
            {
                onStep(timer, curve.Evaluate(timer.NormalizedTime * duration));
                yield return null;
            }
            while (!timer.IsFinished);

            onStep(timer, curve.Evaluate(duration));
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Plays the curve over and over until the routine running it is stopped.
        /// </summary>
        public static IEnumerator GetLoopingAnimationEnumerator(this AnimationCurve curve, Action<Timer, float> onStep)
        {
            float duration = GetDuration(curve);
            while (true)
            {
                Timer timer = Timer.StartTimer(duration);
                do
                {
                    onStep(timer, curve.Evaluate(timer.NormalizedTime * duration));
                    yield return null;
                }
                while (!timer.IsFinished);
            }
        }

        private static float GetDuration(AnimationCurve curve)
        {
            return curve.length > 0 ? curve[curve.length - 1].time : 0f;
        }
    }
}
