using System;
using System.Collections;
using Pelsara.Framework.Routines;
using UnityEngine;

namespace Pelsara.Framework.Time
{
    /// <summary>
    /// Scene service that owns UnityEngine.Time.timeScale. While the game is paused the scale stays
    /// 0 and any scale set meanwhile is kept for ResumeGame. Lerps and curve animations run in real
    /// time; a new change of scale ends the one running.
    /// </summary>
    public class TimeScaleController : MonoBehaviour, ITimeScaleController
    {
        #region Serialized Fields
        [SerializeField]
        private float normalTimeScale = 1f;
        #endregion

        private float previousTimeScale = 1f;
        private float resumeTimeScale = 1f;
        private bool isPaused;
        private Routine timeScaleRoutine;

        public event TimeScaleChangedDelegate OnTimeScaleChangedEvent;

        public float CurrentTimeScale
        {
            get { return (float)Math.Round(UnityEngine.Time.timeScale, 4); }
        }

        public float NormalTimeScale
        {
            get { return normalTimeScale; }
        }

        public float PreviousTimeScale
        {
            get { return previousTimeScale; }
        }

        public bool IsPaused
        {
            get { return isPaused; }
        }

        public void SetTimeScale(float newTimeScale)
        {
            StopTimeScaleRoutine();
            ApplyTimeScale(newTimeScale);
        }

        /// <summary>
        /// Sets the scale to 0 until ResumeGame; harmless while already paused.
        /// </summary>
        public void PauseGame()
        {
            if (isPaused)
            {
                return;
            }

            resumeTimeScale = UnityEngine.Time.timeScale;
            ChangeTimeScale(0f);
            isPaused = true;
        }

        /// <summary>
        /// Restores the scale from before the pause, or the one set during it; harmless while not
        /// paused.
        /// </summary>
        public void ResumeGame()
        {
            if (!isPaused)
            {
                return;
            }

            isPaused = false;
            ChangeTimeScale(resumeTimeScale);
        }

        public void ResetTimeScale()
        {
            SetTimeScale(normalTimeScale);
        }

        public void LerpTimeScale(float from, float to, float lerpDuration)
        {
            StopTimeScaleRoutine();
            timeScaleRoutine = Routine.Start(AnimateEnumerator(lerpDuration, t => Mathf.Lerp(from, to, lerpDuration > 0 ? t / lerpDuration : 1f)), this);
        }

        public void LerpCurrentTimeScaleTo(float to, float lerpDuration)
        {
            LerpTimeScale(isPaused ? resumeTimeScale : UnityEngine.Time.timeScale, to, lerpDuration);
        }

        /// <summary>
        /// Follows the curve from its first to its last key, in real seconds.
        /// </summary>
        public void AnimateTimeScale(AnimationCurve animation)
        {
            StopTimeScaleRoutine();
            float duration = animation.length > 0 ? animation[animation.length - 1].time : 0f;
            timeScaleRoutine = Routine.Start(AnimateEnumerator(duration, animation.Evaluate), this);
        }

        private IEnumerator AnimateEnumerator(float duration, Func<float, float> timeScaleAt)
        {
            float time = 0f;
            while (time < duration)
            {
                ApplyTimeScale(timeScaleAt(time));
                yield return null;
                time += UnityEngine.Time.unscaledDeltaTime;
            }
            ApplyTimeScale(timeScaleAt(duration));
        }

        private void StopTimeScaleRoutine()
        {
            if (timeScaleRoutine != null)
            {
                timeScaleRoutine.Stop();
            }
        }

        private void ApplyTimeScale(float timeScale)
        {
            // Unity accepts scales from 0 to 100 only.
            timeScale = Mathf.Clamp(timeScale, 0f, 100f);
            if (isPaused)
            {
                resumeTimeScale = timeScale;
                return;
            }

            ChangeTimeScale(timeScale);
        }

        private void ChangeTimeScale(float timeScale)
        {
            if (timeScale == UnityEngine.Time.timeScale)
            {
                return;
            }

            previousTimeScale = UnityEngine.Time.timeScale;
            UnityEngine.Time.timeScale = timeScale;
            OnTimeScaleChangedEvent?.Invoke(this, CurrentTimeScale);
        }
    }
}
