/*
 * Damages IDamageable objects whose collider enters the attached InFieldTriggerVolume, filtered by
 * the targets list and the overridable CanHitTarget. OnPool must run before OnSpawn because it
 * caches the volume. OnSpawn hooks the volume events, clears the volume and registers with the
 * DamageTriggerController, and OnDespawn clears and unhooks. Remove despawns the object and then
 * raises the removed event, which the controller uses to drop the trigger from its lists.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Gameplay.Triggers;
using Pelsara.Galaga.Pooling;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    [RequireComponent(typeof(InFieldTriggerVolume))]
    public class DamageTrigger : MonoBehaviour, IOnDespawn, IOnPool, IOnSpawn
    {
        public delegate void OnDamageTriggerRemovedDelegate(DamageTrigger damageTrigger);
        /// <summary>
        /// Raised by Remove; the controller subscribes when the trigger is added to the field.
        /// </summary>
        public event OnDamageTriggerRemovedDelegate OnDamageTriggerRemovedEvent;
        
        [SerializeField]
        private List<DamageableType> targets = new List<DamageableType>();
        [SerializeField]
        protected float damage = 1;

        protected InFieldTriggerVolume inFieldTriggerVolume;


        protected ServiceReference<GameplayController> gameplayService;

        public List<DamageableType> Targets
        {
            get { return targets; }
        }

        protected float Damage
        {
            get { return damage; }
        }


        public virtual void OnPool()
        {
            inFieldTriggerVolume = GetComponent<InFieldTriggerVolume>();
        }

        public virtual void OnSpawn()
        {
            inFieldTriggerVolume.OnTriggerEnterEvent += OnTriggerEnterEvent;
            // Entering while already contained goes to the same handler, so such a re-entry can
            // hit again.
            inFieldTriggerVolume.OnTriggerEnterWhenAlreadyContainedEvent += OnTriggerEnterEvent;

            // Clearing before registration starts the pooled volume empty on each spawn.
            inFieldTriggerVolume.Clear();

            gameplayService.Reference.DamageTriggerController.AddDamageTriggerToField(this);
        }

        public virtual void OnDespawn()
        {
            inFieldTriggerVolume.Clear();

            inFieldTriggerVolume.OnTriggerEnterEvent -= OnTriggerEnterEvent;
            inFieldTriggerVolume.OnTriggerEnterWhenAlreadyContainedEvent -= OnTriggerEnterEvent;
        }

        /// <summary>
        /// The volume argument is unused, which lets ExplosionDamage pass null; colliders with no
        /// IDamageable or with a type not in targets are ignored.
        /// </summary>
        protected void OnTriggerEnterEvent(TriggerVolume volume, Collider collider)
        {
            IDamageable damageable = collider.GetComponent<IDamageable>();
            if (damageable != null)
            {
                if(targets.Contains(damageable.DamageableType))
                {
                    OnCollisionWithTarget(damageable);
                }
            }
        }

        /// <summary>
        /// Subclasses override this to refuse some hits; the base accepts every target.
        /// </summary>
        protected virtual bool CanHitTarget(IDamageable targetDamageable)
        {
            return true;
        }

        protected void OnCollisionWithTarget(IDamageable targetDamageable)
        {
            if (CanHitTarget(targetDamageable))
            {
                OnDoDamage(targetDamageable);
            }
        }

        public virtual void OnDoDamage(IDamageable damageable)
        {
            damageable.OnReceiveDamage(damage);
        }

        public virtual void Remove()
        {
            SimplePool.Despawn(this.gameObject);
            DispatchDamageTriggerRemovedEvent();
        }

        protected void DispatchDamageTriggerRemovedEvent()
        {
            if(OnDamageTriggerRemovedEvent != null)
            {
                OnDamageTriggerRemovedEvent(this);
            }
        }
    }
}
