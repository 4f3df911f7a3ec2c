/*
 * A bullet that turns any hit, or the end of its lifetime, into an explosion. It spawns an
 * ExplosionDamage of explosionType at explosionCenter, explodes it with explosionRadius, plays a
 * sound and removes itself. The hit object takes no direct damage; damage comes only from the
 * explosion's sphere query.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Damage
{
    public class ExplosiveBullet : BaseBullet
    {
        [SerializeField]
        private GameplayPoolType explosionType;

        [SerializeField]
        private float explosionRadius;
        [SerializeField]
        private Transform explosionCenter;


        [SerializeField, Tooltip("If this audiogroup not assigned, explosionSound will be used")]
        private AudioGroup explosionSounds;
        [SerializeField]
        private AudioContext explosionSound;

        private ServiceReference<IAudioService> audioService;


        public float ExplosionRadius
        {
            get { return explosionRadius; }
        }

        public override void OnDoDamage(IDamageable damageable)
        {
            // The damageable argument is ignored, which is why callers pass null; explosionCenter
            // is dereferenced without a check.
            ExplosionDamage explosionDamage = SimplePool.SpawnType(explosionType, explosionCenter.position, default(Quaternion)).GetComponent<ExplosionDamage>();
            explosionDamage.Explode(explosionRadius);            
            PlayExplosionSound();
            Remove();
        }

        protected override void OnLifeTimeEnd()
        {
            OnDoDamage(null);
        }

        private void PlayExplosionSound()
        {
            AudioContext audioContext;
            // With no audio group assigned, the single explosionSound is played.
            if (explosionSounds == null)
            {
                audioContext = explosionSound;
            }
            else
            {
                audioContext = explosionSounds.GetRandomContext();
            }

            audioService.Reference.PlaySound(audioContext);
        }

        private void OnDrawGizmos()
        {
            Color oldColor = Gizmos.color;
            Gizmos.color = Color.yellow;
            
            // The gizmo falls back to the bullet's position when no center is set.
            Vector3 gizmoPosition = (explosionCenter != null) ? explosionCenter.position : transform.position;

            Gizmos.DrawWireSphere(gizmoPosition, explosionRadius);
            Gizmos.color = oldColor;

        }

        /// <summary>
        /// Changes the radius for this instance's later explosions, overwriting the serialized
        /// value.
        /// </summary>
        public void OverrideRadius(float radius)
        {
            explosionRadius = radius;
        }

    }


}
