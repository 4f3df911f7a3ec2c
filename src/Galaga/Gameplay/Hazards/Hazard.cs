/*
 * Passes a trigger hit on to every IHitByHazard component found on the entering collider's object
 * and its children. It subscribes to the trigger volume on spawn and unsubscribes on despawn, so
 * pooled instances do not stack handlers. Start looks up the TriggerVolume when none was assigned
 * in the inspector.
 */
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Hazards
{
    public class Hazard : MonoBehaviour, IOnDespawn, IOnSpawn
    {
        [SerializeField] private TriggerVolume triggerVolume;

        public void Start()
        {
            if (triggerVolume == null)
            {
                triggerVolume = GetComponent<TriggerVolume>();
            }
        }

        public void OnSpawn()
        {
            triggerVolume.OnTriggerEnterEvent += OnTriggerEnterEvent;
        }

        private void OnTriggerEnterEvent(TriggerVolume volume, Collider collider)
        {
            // A single collider can reach several receivers, and each one gets its own HitByHazard
            // call.
            var targets = collider.GetComponentsInChildren<IHitByHazard>();
            foreach (var hitByHazard in targets)
            {
                hitByHazard.HitByHazard(this);
            }
        }

        public void OnDespawn()
        {
            triggerVolume.OnTriggerEnterEvent -= OnTriggerEnterEvent;
        }
    }
}
