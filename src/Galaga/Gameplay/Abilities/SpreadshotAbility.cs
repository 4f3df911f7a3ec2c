/*
 * Sets up a cannon ability that fires a fan of bullets on its own. The bullet count and duration
 * come from the slot config, and the spread angle, damage, rate and bullet type come from
 * inspector fields. Each activation rebuilds one fire point transform per bullet under this
 * object. Each point is turned about the Y axis so the fan is centred on the forward direction.
 */
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Damage;
using Pelsara.Galaga.Pooling;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class SpreadshotAbility : CannonAbility<SpreadshotSlotConfig>
    {
        [SerializeField]
        private GameplayPoolType bulletType;

        [SerializeField]
        private float damage;

        [SerializeField]
        private float firerate = 5.0f;

        /// <summary>
        /// Degrees between neighbouring fire points in the fan.
        /// </summary>
        [SerializeField]
        private float bulletAngle = 15.0f;

        public override AbilityType AbilityType { get { return AbilityType.Spreadshot; } }
        
        protected override bool AutoDeactivate { get { return true; } }
        
        protected override bool AutoFire { get { return true; } }
        
        protected override float FireRate { get { return firerate; } }
        
        protected override bool DoesUseFireRateBoost { get { return false; } }
        
        protected override GameplayPoolType BulletType { get { return bulletType; } }

        protected override float Damage { get { return damage; } }

        protected override float Duration { get { return AbilitySlotConfig.duration; } }

        protected override void OnActivate()
        {
            base.OnActivate();

            int bulletAmount = AbilitySlotConfig.bulletAmount;
            // The fan is centred on zero: for 3 bullets at 15 degrees, startAngle is -15 and the
            // points face -15, 0 and 15. A single bullet gets angle 0.
            float startAngle = (bulletAmount - 1) * bulletAngle * -0.5f;
            // Fire points are rebuilt on every activation from the slot config, so the bullet
            // count can differ between pickups; the previous ones are destroyed first.
            if (firePoints != null)
            {
                for (int i = 0; i < firePoints.Length; i++)
                {
                    Destroy(firePoints[i].gameObject);
                }
            }
            firePoints = new Transform[bulletAmount];

            for (int i = 0; i < FirePoints.Length; i++)
            {
                firePoints[i] = new GameObject().transform;
                // Passing false keeps a zero local offset, so every fire point sits at this
                // object's origin and differs only in rotation.
                firePoints[i].transform.SetParent(this.transform, false);
                // Rotation is set in world space, not locally.
                firePoints[i].transform.rotation = Quaternion.Euler(0, startAngle + bulletAngle * i, 0.0f);
            }
        }
    }
}
