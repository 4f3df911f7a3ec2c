/*
 * Counts collected pickups toward an ability and tracks whether that ability is switched on. Every
 * change raises an event so listeners can refresh, and the slot reads as filled once pickups reach
 * the serialized threshold.
 */
using System;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    [Serializable]
    public class AbilitySlot
    {
        [UnityEngine.SerializeField]
        private int activationPickupAmount = 2;

        private bool active;
        private int pickups;
        
        public event Action<int> OnPickupCountChangedEvent;
        public event Action<bool> OnActivationChangedEvent;
        
        public bool Active { get { return active; } }
        public int Pickups { get { return pickups; } }
        /// <summary>
        /// With the default threshold of 2, the slot reads filled after the second AddPickup and
        /// stays filled for any further pickups until Reset.
        /// </summary>
        public bool IsFilled { get { return pickups >= activationPickupAmount; } }
        
        public void AddPickup()
        {
            ++pickups;
            DispatchOnPickupCountChangedEvent();
        }
        
        public void Activate(bool active)
        {
            this.active = active;
            DispatchOnActivateChangedEvent();
        }
        
        /// <summary>
        /// Only the pickup count is cleared here; the Active flag keeps its value.
        /// </summary>
        public void Reset()
        {
            pickups = 0;
            DispatchOnPickupCountChangedEvent();
        }
        
        private void DispatchOnActivateChangedEvent()
        {
            if (OnActivationChangedEvent != null)
            {
                OnActivationChangedEvent(active);
            }
        }

        private void DispatchOnPickupCountChangedEvent()
        {
            if (OnPickupCountChangedEvent != null)
            {
                OnPickupCountChangedEvent(pickups);
            }
        }
    }
}
