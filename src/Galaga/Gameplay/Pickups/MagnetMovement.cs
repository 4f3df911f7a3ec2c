/*
 * A pickup movement that homes the pickup onto the player ship at 300 units per second and keeps
 * the movement it replaced. When the pickup becomes inactive or the ship dies, it hands control
 * back to that earlier movement.
 */
using Pelsara.Galaga.Gameplay.Ship.Player;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Pickups
{
    public class MagnetMovement : PickUpMovement
    {
        private PlayerShip playerShip;
        private PickUpMovement originalMovement;
        
        private float attractionSpeed = 300f;
        /// <summary>
        /// A distance budget taken at construction. Once it runs out, the pickup is snapped onto
        /// the ship, even if the ship has moved away in the meantime.
        /// </summary>
        private float remainingDistance;
        
        
        public MagnetMovement(PickUp pickUp, PlayerShip playerShip, PickUpMovement originalMovement) : base(pickUp)
        {
            this.playerShip = playerShip;
            this.originalMovement = originalMovement;
            remainingDistance = (playerShip.transform.position-pickUp.transform.position).magnitude;
        }

        public override void UpdateVelocity()
        {
            if (pickUp.Active && !playerShip.Health.IsDead)
            {

                // Example: starting 30 units away, the budget runs out after 0.1 seconds of
                // frames, and the pickup is then placed on the ship.
                remainingDistance -= attractionSpeed * Time.deltaTime;
                if (remainingDistance > 0)
                {
                    var diff = playerShip.transform.position - pickUp.transform.position;
                    float sqrDistance = diff.sqrMagnitude;
                
                    // Within about 0.32 units of the ship the direction is not recomputed, so the
                    // previous velocity is kept and there is no division by a near-zero length.
                    if (sqrDistance > 0.1f)
                    {
                        // Normalizes the offset and scales it, so the speed is always
                        // attractionSpeed whatever the distance.
                        velocity = diff / Mathf.Sqrt(sqrDistance) * attractionSpeed;
                    }
                }
                else
                {
                    pickUp.transform.position = playerShip.transform.position;
                    velocity = Vector3.zero;
                }

            }
            else
            {
                // Hands the pickup back to the movement it had before the magnet took over.
                pickUp.PickUpMovement = originalMovement;
            }
        }
    }
}
