using Pelsara.Framework.Time;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Audio;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Gameplay.Damage;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    /// <summary>
    /// Fires one radial wave per second, faster with the fire rate boost; Duration is sized from the
    /// wave count.
    /// </summary>
    public class CircleBarrageAbility : CannonAbility<CircleBarrageSlotConfig>
    {
        [SerializeField]
        private float duration;

        [SerializeField]
        private float damage = 1;

        public override AbilityType AbilityType { get { return AbilityType.CircleBarrage; } }
        protected override bool AutoDeactivate { get { return true; } }
        protected override bool AutoFire { get { return true; } }
        protected override float FireRate { get { return 1; } }
        protected override GameplayPoolType BulletType { get { return GameplayPoolType.BarrageBullet; } }
        protected override float Damage { get { return damage; } }
        /// <summary>
        /// Example: 5 waves 1 s apart give 4 * 1 + 0.3 = 4.3 s, the last wave firing just before
        /// the timer ends.
        /// </summary>
        protected override float Duration { get { return (AbilitySlotConfig.waves-1) * TimeBetweenShots + 0.3f; } }

        protected override void OnActivate()
        {
            base.OnActivate();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            // Resets facing so the next pooled use starts pointing forward.
            transform.forward = Vector3.forward;
        }

        protected override void BeforeFiring(BaseBullet bullet)
        {
            bullet.OverwriteSpeedMultiplier(AbilitySlotConfig.bulletSpeedMultiplier);
        }
    }
}
