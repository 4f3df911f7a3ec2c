/*
 * Auto-fires homing bullets for the configured duration at fireRate volleys per second, 4 by
 * default, which is one every 0.25 s before any boost. Each HomingBullet gets its radius from the
 * slot config.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class MissileBarrageAbility : CannonAbility<MissileBarrageSlotConfig>
    {
        [SerializeField]
        private float damage = 1;

        [SerializeField]
        private float fireRate = 4;

        public override AbilityType AbilityType { get { return AbilityType.MissileBarrage; } }
        protected override bool AutoDeactivate { get { return true; } }
        protected override bool AutoFire { get { return true; } }
        protected override GameplayPoolType BulletType { get { return GameplayPoolType.HomingBullet; } }
        protected override float Damage { get { return damage; } }
        protected override float FireRate { get { return fireRate; } }
        protected override float Duration { get { return AbilitySlotConfig.duration; } }

        /// <summary>
        /// Bullets of any other type are launched without the radius override.
        /// </summary>
        protected override void BeforeFiring(BaseBullet bullet)
        {
            var homingBullet = bullet as HomingBullet;
            if (homingBullet == null)
            {
                return;
            }

            homingBullet.OverrideRadius(AbilitySlotConfig.explosionRadius);
        }
    }
}
