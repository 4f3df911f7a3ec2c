using UnityEngine;

namespace Pelsara.Framework.Routines
{
    /// <summary>
    /// Waits the given seconds of real time from its creation, so it also ends while the time scale
    /// is 0.
    /// </summary>
    public class WaitForRealSeconds : CustomYieldInstruction
    {
        private readonly float endTime;

        public WaitForRealSeconds(float seconds)
        {
            endTime = UnityEngine.Time.realtimeSinceStartup + seconds;
        }

        public override bool keepWaiting
        {
            get { return UnityEngine.Time.realtimeSinceStartup < endTime; }
        }
    }
}
