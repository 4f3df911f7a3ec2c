/*
 * Places an aiming cannon turret in front of the player ship for the slot config's duration, and
 * sets each explosive bullet's blast radius from the same config. The main cannon stays enabled. A
 * flicker object is turned on at activation and toggled by the flicker show and hide calls.
 */
using Pelsara.Framework.Audio;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Boss;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class TurretAbility : AimingCannonAbility<TurretSlotConfig>
    {
        private const float SPAWN_POSITION_OFFSET = 30.0f;

        private const float AVOID_CLIPPING_WITH_SHIP_Y_OFFSET = 10.0f;

        [SerializeField]
        private GameObject flickerGameObject;

        public override AbilityType AbilityType { get { return AbilityType.Turret; } }

        protected override float Duration { get { return AbilitySlotConfig.duration; } }

        protected override float ActiveRadius { get { return AbilitySlotConfig.explosionRadius; } }

        protected override bool DisableMainCannon { get { return false; } }

        protected override void OnActivate()
        {
            base.OnActivate();

            // With the ship at (0, 0, 0), the turret lands at (0, -10, 30): 30 units ahead on Z
            // and 10 units lower on Y.
            Vector3 spawnPoint = playerShip.transform.position + Vector3.forward * SPAWN_POSITION_OFFSET;
            spawnPoint.y -= AVOID_CLIPPING_WITH_SHIP_Y_OFFSET;
            transform.position = spawnPoint;

            flickerGameObject.SetActive(true);
        }

        protected override void BeforeFiring(BaseBullet bullet)
        {
            // Only ExplosiveBullet instances take the radius; any other bullet is fired unchanged
            // after a warning.
            ExplosiveBullet explosiveBullet = bullet as ExplosiveBullet;

            if (explosiveBullet == null)
            {
                Debug.LogWarning("Explosion radius for turret has no effect as chosen projectile is not an explosive bullet");
                return;
            }

            explosiveBullet.OverrideRadius(AbilitySlotConfig.explosionRadius);
        }

        protected override void OnFlickerShow()
        {
            flickerGameObject.SetActive(true);
        }

        protected override void OnFlickerHide()
        {
            flickerGameObject.SetActive(false);
        }
    }
}
