using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Ship.Player;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy
{
    /// <summary>
    /// An enemy's cannon: fires one bullet at the nearest player ship, off by a random angle of up
    /// to the sector's shoot inaccuracy.
    /// </summary>
    public class EnemyShipCannon : BaseShipCannon
    {
        /// <summary>
        /// Degrees either side of the straight line to the target; set from the sector balance.
        /// </summary>
        private float shootInaccuracy;

        private ServiceReference<GameplayController> gameplayService = new ServiceReference<GameplayController>();

        /// <summary>
        /// Does nothing while the cannon cools down or when no player ship is there to aim at.
        /// </summary>
        public void Shoot()
        {
            if (IsOnCooldown())
            {
                return;
            }

            PlayerShip target = GetClosestPlayerShip();
            if (target == null)
            {
                return;
            }

            // Aims on the flat play field, then turns the aim about Y by the random error.
            Vector3 direction = target.transform.position - transform.position;
            direction.y = 0;
            float error = Random.Range(-shootInaccuracy, shootInaccuracy);
            Shoot(Quaternion.AngleAxis(error, Vector3.up) * direction.normalized, 1);
        }

        /// <summary>
        /// Makes the cannon ready to fire again, so a pooled ship does not keep an old cooldown.
        /// </summary>
        public virtual void CancelShooting()
        {
            cooldown = float.MinValue;
        }

        public void SetBulletSpeedMultiplier(float bulletSpeedMultiplier)
        {
            this.bulletSpeedMultiplier = bulletSpeedMultiplier;
        }

        public void SetShootInaccuracy(float shootInaccuracy)
        {
            this.shootInaccuracy = shootInaccuracy;
        }

        private PlayerShip GetClosestPlayerShip()
        {
            PlayerShip closest = null;
            float closestDistance = float.MaxValue;
            foreach (PlayerShip playerShip in gameplayService.Reference.Player.PlayerShips)
            {
                float distance = (playerShip.transform.position - transform.position).sqrMagnitude;
                if (distance < closestDistance)
                {
                    closest = playerShip;
                    closestDistance = distance;
                }
            }

            return closest;
        }
    }
}
