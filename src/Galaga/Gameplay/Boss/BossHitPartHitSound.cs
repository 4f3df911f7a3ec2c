/*
 * Plays a random sound from hitSounds through the audio service each time the sibling
 * BossHitPart's health changes.
 */
using UnityEngine;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Ship;

namespace Pelsara.Galaga.Gameplay.Boss
{
    [RequireComponent(typeof(BossHitPart))]
    public class BossHitPartHitSound : MonoBehaviour
    {
        [SerializeField]
        private AudioGroup hitSounds;

        private ServiceReference<IAudioService> audioService = new ServiceReference<IAudioService>();
        private BossHitPart bossHitPart;

        private void Awake()
        {
            bossHitPart = GetComponent<BossHitPart>();
            bossHitPart.Health.HealthChangedEvent += OnHealthChange;
        }

        private void OnHealthChange(float previousHealth, float currentHealth)
        {
            audioService.Reference.PlaySound(hitSounds.GetRandomContext());
        }

        private void OnDestroy()
        {
            // Removes the handler added in Awake, so Health stops calling this component once it
            // is destroyed.
            bossHitPart.Health.HealthChangedEvent -= OnHealthChange;
        }
    }
}
