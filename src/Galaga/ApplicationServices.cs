using System;
using UnityEngine;

namespace Pelsara.Galaga
{
    /// <summary>
    /// Passes application-wide Unity messages on to plain services. The service locator builds it on its own
    /// GameObject, kept across scene loads.
    /// </summary>
    public class ApplicationServices : MonoBehaviour
    {
        /// <summary>
        /// Raised with true when the app is paused and false when it resumes.
        /// </summary>
        public event Action<bool> OnApplicationPauseEvent;

        private void OnApplicationPause(bool paused)
        {
            if (OnApplicationPauseEvent != null)
            {
                OnApplicationPauseEvent(paused);
            }
        }
    }
}
