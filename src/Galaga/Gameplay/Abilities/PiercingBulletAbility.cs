/*
 * Auto-fires piercing bullets whose fire rate, duration and pierce limit all come from the slot
 * config, while damage is a serialized field. Each PiercingBullet is given the config's maximum
 * pierce count before launch; bullets of other types keep their own limit.
 */
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class PiercingBulletAbility : CannonAbility<PiercingBulletSlotConfig>
    {
        [SerializeField]
        private float damage = 1;

        public override AbilityType AbilityType { get { return AbilityType.PiercingBullets; } }
        protected override bool AutoDeactivate { get { return true; } }
        protected override bool AutoFire { get { return true; } }
        protected override GameplayPoolType BulletType { get { return GameplayPoolType.PiercingBullet; } }
        protected override float Damage { get { return damage; } }
        protected override float FireRate { get { return AbilitySlotConfig.fireRate; } }
        protected override float Duration { get { return AbilitySlotConfig.duration; } }

        protected override void BeforeFiring(BaseBullet bullet)
        {
            var piercingBullet = bullet as PiercingBullet;
            if (piercingBullet == null)
            {
                return;
            }

            piercingBullet.OverrideMaxPierces(AbilitySlotConfig.maxPierces);
        }
    }
}
