using System.Collections;
using Pelsara.Framework.Routines;
using UnityEngine;

namespace Pelsara.Galaga.Animations
{
    /// <summary>
    /// Small code-driven animations, run as routines.
    /// </summary>
    public static class SimpleAnimation
    {
        /// <summary>
        /// Hides and shows the target flickerCount times, evenly over duration scaled seconds, and
        /// leaves it shown. The routine belongs to owner, so the target must not be the owner's own
        /// GameObject or one of its parents.
        /// </summary>
        public static Routine FlickerGameObject(MonoBehaviour owner, GameObject target, int flickerCount, float duration)
        {
            return Routine.Start(FlickerEnumerator(target, flickerCount, duration / (flickerCount * 2)), owner);
        }

        private static IEnumerator FlickerEnumerator(GameObject target, int flickerCount, float halfFlickerDuration)
        {
            for (int i = 0; i < flickerCount; i++)
            {
                target.SetActive(false);
                yield return new WaitForSeconds(halfFlickerDuration);
                target.SetActive(true);
                yield return new WaitForSeconds(halfFlickerDuration);
            }
        }
    }
}
