/*
 * Auto-fires ricochet bullets at fireRate, 4 by default, for a duration taken from the serialized
 * field rather than the slot config. Each RicochetBullet is scaled to the config's bulletSize and
 * given its ricochet limit.
 */
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class RicochetBulletAbility : CannonAbility<RicochetBulletSlotConfig>
    {
        [SerializeField]
        private float duration;

        [SerializeField]
        private float damage = 1;

        [SerializeField]
        private float fireRate = 4;

        public override AbilityType AbilityType { get { return AbilityType.RicochetBullets; } }
        protected override bool AutoDeactivate { get { return true; } }
        protected override bool AutoFire { get { return true; } }
        protected override GameplayPoolType BulletType { get { return GameplayPoolType.RicochetBullet; } }
        protected override float Damage { get { return damage; } }
        protected override float FireRate { get { return fireRate; } }
        protected override float Duration { get { return duration; } }

        protected override void BeforeFiring(BaseBullet bullet)
        {
            // Bullets of other types skip both overrides, including the size change.
            var ricochetBullet = bullet as RicochetBullet;
            if (ricochetBullet == null)
            {
                return;
            }

            // The scale is uniform: a bulletSize of 1.5 sets the local scale to 1.5 on every axis.
            bullet.transform.localScale = Vector3.one * AbilitySlotConfig.bulletSize;
            ricochetBullet.OverrideMaxRicochets(AbilitySlotConfig.maxRicochets);
        }
    }
}
