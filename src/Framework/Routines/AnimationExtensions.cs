using System;
using System.Collections;
using UnityEngine;

namespace Pelsara.Framework.Routines
{
    /// <summary>
    /// Plays legacy Animation clips from routines and coroutines.
    /// </summary>
    public static class AnimationExtensions
    {
        /// <summary>
        /// Plays the clip at once and returns an enumerator that lasts one run of the clip and then
        /// calls onComplete. With useTimeScale false the clip is driven by real time, so it plays while
        /// the time scale is 0. A clip that cannot play, or is stopped by another, ends the wait early.
        /// </summary>
        public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, Action onComplete)
        {
            AnimationState state = animation.Play(clipName) ? animation[clipName] : null;
            return WaitForClip(animation, state, useTimeScale, onComplete);
        }

        private static IEnumerator WaitForClip(Animation animation, AnimationState state, bool useTimeScale, Action onComplete)
        {
            float time = 0f;
            while (state != null && state.enabled && time < state.length)
            {
                yield return null;
                time += (useTimeScale ? UnityEngine.Time.deltaTime : UnityEngine.Time.unscaledDeltaTime) * state.speed;
                if (!useTimeScale)
                {
                    state.time = time;
                    animation.Sample();
                }
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
