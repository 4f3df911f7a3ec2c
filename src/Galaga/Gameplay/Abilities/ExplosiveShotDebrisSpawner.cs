/*
 * Scatters a ring of debris hazards when the pooled bullet's trigger volume reports an entry. The
 * pool hooks cache the volume once, subscribe the handler on each spawn and unsubscribe it on
 * despawn, so a reused instance never stacks handlers. Count, lifetime and spread radius are
 * write-only and keep their defaults until an ability sets them.
 */
using Pelsara.Framework.Gameplay;
using Pelsara.Framework.Time;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Triggers;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using DG.Tweening;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class ExplosiveShotDebrisSpawner : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
    {
        private InFieldTriggerVolume inFieldTriggerVolume;

        private int numberOfPieces = 10;
        public int NumberOfPieces { set { numberOfPieces = value; }}
        private float duration = 10;
        public float Duration { set { duration = value; }}
        private float radius = 30;
        public float Radius { set { radius = value; }}

        public void OnPool()
        {
            inFieldTriggerVolume = GetComponent<InFieldTriggerVolume>();
        }

        public void OnSpawn()
        {
            // Both a first entry and a re-entry by a collider already inside call the same
            // handler, so each one spawns a full ring.
            inFieldTriggerVolume.OnTriggerEnterEvent += OnTriggerEnterEvent;
            inFieldTriggerVolume.OnTriggerEnterWhenAlreadyContainedEvent += OnTriggerEnterEvent;
            inFieldTriggerVolume.Clear();
        }

        public void OnDespawn()
        {
            inFieldTriggerVolume.Clear();

            inFieldTriggerVolume.OnTriggerEnterEvent -= OnTriggerEnterEvent;
            inFieldTriggerVolume.OnTriggerEnterWhenAlreadyContainedEvent -= OnTriggerEnterEvent;
        }

        protected void OnTriggerEnterEvent(TriggerVolume volume, Collider collider)
        {
            // Example: 10 pieces are 36 degrees apart. Distance is random between min(10, radius -
            // 2) and radius: radius 30 gives 10 to 30, and radius 8 gives 6 to 8.
            var increments = 360.0f / numberOfPieces;
            for (int i = 0; i < numberOfPieces; i++)
            {
                var rotation = Quaternion.Euler(0, increments * i, 0);
                var movement = rotation * Vector3.forward * UnityEngine.Random.Range(Mathf.Min(10, radius-2), radius);
                var trigger = SimplePool.SpawnType<GameplayPoolType>(GameplayPoolType.DebrisHazard, transform.position, UnityEngine.Random.rotation).GetComponent<OnHitDamageTrigger>();
                trigger.SetAutoDeactivation(duration);
                // Each hazard glides to its offset over 1 s and deactivates after duration.
                trigger.transform.DOBlendableMoveBy(movement, 1);
            }
        }
    }
}
