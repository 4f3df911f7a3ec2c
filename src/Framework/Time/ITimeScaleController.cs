namespace Pelsara.Framework.Time
{
    using UnityEngine;

    /// <summary>
    /// Three scales are kept apart. NormalTimeScale is what ResetTimeScale goes back to,
    /// PreviousTimeScale is the earlier value, and CurrentTimeScale is the live one. SetTimeScale
    /// only attempts the change, so read CurrentTimeScale or listen to OnTimeScaleChangedEvent
    /// rather than assuming the passed value took effect. CurrentTimeScale is rounded to 4 digits,
    /// so setting 1/3 reads back as 0.3333; compare with a tolerance.
    /// </summary>
    public interface ITimeScaleController
    {
        /// <summary>
        ///    Occurs when the time scale changes value.
        /// </summary>
        event TimeScaleChangedDelegate OnTimeScaleChangedEvent;

        /// <summary>
        ///    Gets the current setting time scale, rounded to 4 digits for clenliness.
        /// </summary>
        float CurrentTimeScale { get; }

        /// <summary>
        ///    Gets the normal time scale.
        /// </summary>
        float NormalTimeScale { get; }

        /// <summary>
        ///    Gets the previous time scale.
        /// </summary>
        float PreviousTimeScale { get; }

        /// <summary>
        ///    Gets a value indicating whether this instance is paused.
        /// </summary>
        /// <value> <c>true</c> if is paused; otherwise, <c>false</c> . </value>
        bool IsPaused { get; }

        /// <summary>
        ///    Attempts to set the time scale to the given value
        /// </summary>
        /// <param name="newTimeScale"> New time scale. </param>
        void SetTimeScale(float newTimeScale);

        /// <summary>
        ///    Pauses the game.
        /// </summary>
        void PauseGame();

        /// <summary>
        ///    Resumes paused game.
        /// </summary>
        void ResumeGame();

        /// <summary>
        ///    Resets the time scale back to normal
        /// </summary>
        void ResetTimeScale();

        /// <summary>
        ///    Smoothly lerps between the given scales.
        /// </summary>
        /// <param name="from"> The from value. </param>
        /// <param name="to"> The to value. </param>
        /// <param name="lerpDuration"> Duration. </param>
        void LerpTimeScale(float from, float to, float lerpDuration);

        /// <summary>
        ///    Smoothly lerps to the given scale.
        /// </summary>
        /// <param name="to"> The to value. </param>
        /// <param name="lerpDuration"> Duration. </param>
        void LerpCurrentTimeScaleTo(float to, float lerpDuration);

        /// <summary>
        ///    Processes an AnimationCurve to dictate the time scale over a fixed duration set by the animation curve.
        /// </summary>
        /// <param name="animation"> The animation. </param>
        void AnimateTimeScale(AnimationCurve animation);
    }
}
