/*
 * Serves as an abstract base for abilities that act on colliders in a trigger volume, with a
 * damage value set in the inspector. Start routes both the enter and already-contained events to
 * one virtual handler. OnDestroy unsubscribes them and clears the volume's list of contained
 * colliders.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.Assertions;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public abstract class TriggerVolumeAbility : BaseAbility
    {
        [SerializeField]
        protected float damage;

        [SerializeField]
        protected TriggerVolume triggerVolume;

        protected TriggerVolumeAbility()
        {
        }

        private void Start()
        {
            triggerVolume.OnTriggerEnterEvent += OnCollideWithTarget;
            // Routing this event too lets a collider already inside the volume reach the handler,
            // not only fresh entries.
            triggerVolume.OnTriggerEnterWhenAlreadyContainedEvent += OnCollideWithTarget;
        }

        private void OnDestroy()
        {
            triggerVolume.OnTriggerEnterEvent -= OnCollideWithTarget;
            triggerVolume.OnTriggerEnterWhenAlreadyContainedEvent -= OnCollideWithTarget;
            triggerVolume.ClearContainingList();
        }

        protected override void OnDeactivate()
        {
            // Clearing on deactivation keeps colliders from one activation out of the volume's
            // list for the next.
            triggerVolume.ClearContainingList();
        }

        protected virtual void OnCollideWithTarget(TriggerVolume volume, Collider collider)
        {
            CheckForBulletsTargets(collider);
        }

        private void CheckForBulletsTargets(Collider collider)
        {
        }
    }
}
