/*
 * Auto-fires enlarged explosive bullets for the configured duration. Each ExplosiveBullet is
 * scaled by bulletSize, and its explosion radius is scaled from a base radius captured from the
 * first such bullet.
 */
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class JumboShotAbility : CannonAbility<JumboShotSlotConfig>
    {
        [SerializeField]
        private AbilityType abilityType;
        [SerializeField]
        private GameplayPoolType bulletType;
        [SerializeField]
        private float fireRate = 1;
        [SerializeField]
        private float damage = 1;

        /// <summary>
        /// -1 marks the base radius as not yet read; it is captured once and kept for the life of
        /// this instance.
        /// </summary>
        private float originalRadius = -1;

        override public AbilityType AbilityType { get { return abilityType; } }
        override protected bool AutoFire { get { return true; } }
        override protected bool AutoDeactivate { get { return true; } }
        override protected float Duration { get { return AbilitySlotConfig.duration; } }
        override protected GameplayPoolType BulletType { get { return bulletType; } }
        override protected float FireRate { get { return fireRate; } }
        override protected float Damage { get { return damage; } }

        protected override void BeforeFiring(BaseBullet bullet)
        {
            var explosiveBullet = bullet as ExplosiveBullet;
            if (explosiveBullet == null)
            {
                return;
            }

            // Scaling from the stored base instead of the bullet's current radius stops pooled
            // bullets from compounding: base 5 and bulletSize 2 give 10 every time, not 10 and
            // then 20.
            if (originalRadius < 0)
            {
                originalRadius = explosiveBullet.ExplosionRadius;
            }

            explosiveBullet.transform.localScale = Vector3.one * AbilitySlotConfig.bulletSize;
            explosiveBullet.OverrideRadius(originalRadius * AbilitySlotConfig.bulletSize);
        }
    }
}
