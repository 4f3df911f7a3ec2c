using System;
using Pelsara.Framework.Routines;
using UnityEngine;

namespace Pelsara.Framework.Time
{
    /// <summary>
    /// Counts a duration down in scaled time from the moment it is started. The optional callback
    /// runs once, in the frame the time is up and never inside StartTimer, unless the timer is
    /// cancelled first. A cancelled timer counts as finished.
    /// </summary>
    public class Timer
    {
        private readonly float duration;
        private readonly float startTime;
        private readonly float endTime;
        private Routine completeRoutine;
        private bool cancelled;

        private Timer(float duration)
        {
            this.duration = duration;
            startTime = UnityEngine.Time.time;
            endTime = startTime + duration;
        }

        public float Duration
        {
            get { return duration; }
        }

        public bool IsFinished
        {
            get { return cancelled || UnityEngine.Time.time >= endTime; }
        }

        /// <summary>
        /// Runs from 0 at the start to 1 at the end.
        /// </summary>
        public float NormalizedTime
        {
            get { return duration > 0 ? Mathf.Clamp01((UnityEngine.Time.time - startTime) / duration) : 1f; }
        }

        public float RemainingTime
        {
            get { return IsFinished ? 0f : endTime - UnityEngine.Time.time; }
        }

        public static Timer StartTimer(float duration, Action onComplete = null)
        {
            var timer = new Timer(duration);
            if (onComplete != null)
            {
                timer.completeRoutine = Routine.WaitForSeconds(duration, onComplete);
            }
            return timer;
        }

        /// <summary>
        /// Finishes the timer without calling its callback.
        /// </summary>
        public void Cancel()
        {
            cancelled = true;
            if (completeRoutine != null)
            {
                completeRoutine.Stop();
            }
        }
    }
}
