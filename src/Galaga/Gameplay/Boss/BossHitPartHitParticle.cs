/*
 * Spawns a pooled effect at effectLocation's position and rotation whenever the sibling
 * BossHitPart's health changes, passing effectDuration to the pool.
 */
using UnityEngine;
using Pelsara.Framework.Extensions;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Pooling;

namespace Pelsara.Galaga.Gameplay.Boss
{
    [RequireComponent(typeof(BossHitPart))]
    public class BossHitPartHitParticle : MonoBehaviour
    {
        [SerializeField]
        private EffectPoolType effectType;

        [SerializeField]
        private Transform effectLocation;

        [SerializeField]
        private float effectDuration;
        
        private BossHitPart bossHitPart;

        private void Awake()
        {
            bossHitPart = GetComponent<BossHitPart>();
            bossHitPart.Health.HealthChangedEvent += OnHealthChange;
        }

        private void OnHealthChange(float previousHealth, float currentHealth)
        {
            // Fires on every health change regardless of direction or amount, so a health increase
            // spawns the effect too.
            SimplePool.SpawnType<EffectPoolType>(effectType, effectLocation.position, effectLocation.rotation, effectDuration);
        }
    }
}
