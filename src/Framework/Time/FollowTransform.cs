using UnityEngine;

namespace Pelsara.Framework.Time
{
    /// <summary>
    /// Moves this object to the target's position at the end of every frame, after the target has
    /// moved. Without a target, or once the target is destroyed, the object stays where it is.
    /// </summary>
    public class FollowTransform : MonoBehaviour
    {
        private Transform target;

        public Transform Target
        {
            set { target = value; }
        }

        private void LateUpdate()
        {
            if (target != null)
            {
                transform.position = target.position;
            }
        }
    }
}
