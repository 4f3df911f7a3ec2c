/*
 * Sets up a cannon ability that fires on its own, taking the bullet type for each fire point from
 * firePointBullets instead of one shared type. Fire rate and duration come from the slot config,
 * and damage defaults to 1.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class TwinZapperAbility : CannonAbility<TwinZapperSlotConfig>
    {
        [SerializeField]
        private GameplayPoolType[] firePointBullets;

        [SerializeField]
        private float damage = 1f;

        public override AbilityType AbilityType
        {
            get { return AbilityType.TwinZapper; }
        }

        protected override bool AutoDeactivate
        {
            get { return true; }
        }

        protected override bool AutoFire
        {
            get { return true; }
        }

        /// <summary>
        /// Returns None; the per-fire-point array below carries the bullet types.
        /// </summary>
        protected override GameplayPoolType BulletType { get { return GameplayPoolType.None; } }

        protected override float Damage { get { return damage; } }

        protected override GameplayPoolType[] BulletTypePerFirePoint { get { return firePointBullets; } }

        protected override float FireRate { get { return AbilitySlotConfig.fireRate; } }

        protected override float Duration { get { return AbilitySlotConfig.duration; } }
    }
}
