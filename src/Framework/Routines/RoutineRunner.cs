using UnityEngine;

namespace Pelsara.Framework.Routines
{
    /// <summary>
    /// The hidden, scene-independent MonoBehaviour that Routine creates on demand to run its
    /// coroutines; each frame it stops the routines whose owner is gone.
    /// </summary>
    [DefaultExecutionOrder(-10000)]
    internal sealed class RoutineRunner : MonoBehaviour
    {
        private void Update()
        {
            Routine.StopRoutinesOfLostOwners();
        }
    }
}
