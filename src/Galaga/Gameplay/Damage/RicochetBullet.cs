/*
 * A bullet that changes direction when it leaves the screen or kills a ship, up to maxRicochets
 * times. It is removed when it hits a surviving ship or any non-ship, or when StagePlayState
 * exits. Each ricochet plays a random sound and turns the bullet a random amount toward one side.
 * The count resets on every spawn.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.StateMachine.Play;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class RicochetBullet : BaseBullet
    {
        private ServiceReference<IAudioService> audioService;


        /// <summary>
        /// Upper bound in degrees of the random turn on a screen-edge bounce; enemyDeflectionAngle
        /// is the same bound for kills.
        /// </summary>
        [Range(0, 180)]
        [SerializeField]
        private float screenBoundsDeflectionAngle;

        [Range(0, 180)]
        [SerializeField]
        private float enemyDeflectionAngle;

        [SerializeField]
        private int maxRicochets;
        private int ricochets;
        
        [SerializeField]
        private AudioGroup ricochetSounds;

        public int MaxRicochets
        {
            get { return maxRicochets; }
        }

        public override void OnSpawn()
        {
            base.OnSpawn();

            ricochets = 0;

            gameplayService.Reference.PlayStateMachine.GetState<StagePlayState>().OnExitEvent += OnStagePlayExit;
        }

        public override void OnDespawn()
        {
            base.OnDespawn();

            gameplayService.Reference.PlayStateMachine.GetState<StagePlayState>().OnExitEvent -= OnStagePlayExit;
        }

        private void OnStagePlayExit()
        {
            Remove();
        }


        public override void OnDoDamage(IDamageable damageable)
        {
            // Damage is dealt first, so the IsDead check below sees the result of this hit.
            damageable.OnReceiveDamage(damage);

            BaseShip ship = damageable as BaseShip;


            if (ship == null)
            {
                Remove();
                return;
            }

            if (!ship.Health.IsDead)
            {
                Remove();
                return;
            }

            // A kill keeps the bullet alive and deflects its current heading.
            Ricochet(enemyDeflectionAngle);
        }

        protected override void ShootUpdate()
        {
            base.ShootUpdate();

            Vector3 forwardDirection = transform.forward;
            if (!IsBulletOutOfScreenAndBounce(ref forwardDirection))
            {
                return;
            }

            Ricochet(forwardDirection, screenBoundsDeflectionAngle);
        }

        private bool IsBulletOutOfScreenAndBounce(ref Vector3 forwardDirection)
        {
            // Viewport coordinates run from 0 to 1 across the main camera's view; anything outside
            // counts as off screen.
            Vector3 viewportPosition = Camera.main.WorldToViewportPoint(transform.position);

            bool isOutOfScreen = false;

            //Check X extremes
            if (viewportPosition.x < 0f || viewportPosition.x > 1f)
            {
                forwardDirection.x = -forwardDirection.x;
                isOutOfScreen = true;
            }

            //Check Y extremes
            if (viewportPosition.y < 0f || viewportPosition.y > 1f)
            {
                // Screen vertical is treated as world z, so this bounce flips the heading's z.
                forwardDirection.z = -forwardDirection.z;
                isOutOfScreen = true;
            }

            return isOutOfScreen;
        }

        private void Ricochet(float maxDeflectionAngle)
        {
            Ricochet(transform.forward, maxDeflectionAngle);
        }

        private void Ricochet(Vector3 direction, float maxDeflectionAngle)
        {
            // The counter rises before the check, so with maxRicochets 3 the fourth attempt is
            // ignored and the heading is kept.
            ricochets++;

            if (ricochets > maxRicochets)
            {
                return;
            }

            PlayRicochetSound();

            // The heading's two horizontal perpendiculars in the XZ plane.
            Vector3 leftNormal = new Vector3(-direction.z, 0, direction.x);
            Vector3 rightNormal = new Vector3(direction.z, 0, -direction.x);

            // One random draw picks the side and another the blend, with t up to angle / 180. With
            // an angle of 90 and a draw of 0.5, t is 0.25, giving about 18 degrees; even t = 1
            // gives only the perpendicular, 90 degrees.
            direction = Vector3.Lerp(direction,
                ((Random.value > 0.5f) ? leftNormal : rightNormal), Random.value * (maxDeflectionAngle / 180f));

            transform.forward = direction;
        }

        private void PlayRicochetSound()
        {
            // There is no single-sound fallback here, so ricochetSounds must be assigned.
            audioService.Reference.PlaySound(ricochetSounds.GetRandomContext());
        }
       

        public void OverrideMaxRicochets(int max)
        {
            maxRicochets = max;
        }
   
    }

}
