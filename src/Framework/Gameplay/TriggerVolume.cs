using System.Collections.Generic;
using Pelsara.Framework.Extensions;
using UnityEngine;

namespace Pelsara.Framework.Gameplay
{
    /// <summary>
    /// Turns the trigger messages of the collider on this object into events, keeping the set of
    /// colliders inside. Colliders outside collisionMask are ignored. No exit arrives for a
    /// collider that is disabled or pooled while inside, so when it enters again it is still
    /// contained and OnTriggerEnterWhenAlreadyContainedEvent fires instead of OnTriggerEnterEvent.
    /// </summary>
    public class TriggerVolume : MonoBehaviour
    {
        public delegate void TriggerVolumeDelegate(TriggerVolume volume, Collider collider);

        public event TriggerVolumeDelegate OnTriggerEnterEvent;
        public event TriggerVolumeDelegate OnTriggerEnterWhenAlreadyContainedEvent;
        public event TriggerVolumeDelegate OnTriggerExitEvent;

        [SerializeField]
        protected LayerMask collisionMask = ~0;

        /// <summary>
        /// Colliders that entered validly and have not exited since.
        /// </summary>
        protected readonly HashSet<Collider> containing = new HashSet<Collider>();

        public virtual void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.IsInLayerMask(collisionMask))
            {
                ValidTriggerEnter(other);
            }
        }

        public virtual void OnTriggerExit(Collider other)
        {
            if (containing.Remove(other) && OnTriggerExitEvent != null)
            {
                OnTriggerExitEvent(this, other);
            }
        }

        /// <summary>
        /// A collider that overlaps but is not contained (the list was cleared, or a subclass held
        /// its enter back) is offered to OnTriggerEnter again on every physics step, so it counts
        /// as soon as it qualifies.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (enabled && !containing.Contains(other))
            {
                OnTriggerEnter(other);
            }
        }

        /// <summary>
        /// Counts the collider as inside and raises the enter event, or the already-contained event
        /// when it is inside already.
        /// </summary>
        protected void ValidTriggerEnter(Collider other)
        {
            var handler = containing.Add(other) ? OnTriggerEnterEvent : OnTriggerEnterWhenAlreadyContainedEvent;
            if (handler != null)
            {
                handler(this, other);
            }
        }

        /// <summary>
        /// Forgets every contained collider without raising exit events.
        /// </summary>
        public void ClearContainingList()
        {
            containing.Clear();
        }

        /// <summary>
        /// Switches the volume and its collider on or off. Turning it off forgets what it contains,
        /// since no exit messages arrive while the collider is off.
        /// </summary>
        public void EnableVolume(bool enable)
        {
            enabled = enable;
            var volumeCollider = GetComponent<Collider>();
            if (volumeCollider != null)
            {
                volumeCollider.enabled = enable;
            }

            if (!enable)
            {
                ClearContainingList();
            }
        }
    }
}
