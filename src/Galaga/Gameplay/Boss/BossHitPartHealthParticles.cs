/*
 * Turns on more particle groups as the sibling BossHitPart loses health, and turns them off again
 * if health rises. This keeps every group from 1 up to the current damage index playing.
 */
using System.Collections.Generic;
using UnityEngine;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Framework.Extensions;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Ship;

namespace Pelsara.Galaga.Gameplay.Boss
{
    [System.Serializable]
    public class ParticleList
    {
        public List<ParticleSystem> particleList;
    }
    
    [RequireComponent(typeof(BossHitPart))]
    public class BossHitPartHealthParticles : MonoBehaviour
    {
        [SerializeField]
        private List<ParticleList> healthParticles;
        private BossHitPart bossHitPart;

        /// <summary>
        /// Starts at 0, so this component never plays or stops group 0.
        /// </summary>
        private int previousIndex = 0;

        private void Awake()
        {
            bossHitPart = GetComponent<BossHitPart>();
            bossHitPart.Health.HealthChangedEvent += OnHealthChange;
        }

        private void OnHealthChange(float previousHealth, float currentHealth)
        {
            // The index grows as health falls. With 4 groups, NormalizedHealth 0.6 gives floor(0.4
            // * 4) = 1, and 0 gives 4, which the clamp lowers to 3.
            int particleIndex = Mathf.FloorToInt((1 - bossHitPart.Health.NormalizedHealth) * healthParticles.Count);
            particleIndex = Mathf.Clamp(particleIndex, 0, healthParticles.Count - 1);

            // Only the groups crossed since the last change are touched. Rising from 1 to 3 plays
            // groups 2 and 3, and falling from 3 to 1 stops groups 3 and 2.
            if (previousIndex < particleIndex)
            {
                for (int i = previousIndex + 1; i <= particleIndex; i++)
                {
                    ParticleList particleList = healthParticles[i];
                    for (int j = 0; j < particleList.particleList.Count; j++)
                    {
                        particleList.particleList[j].Play();
                    }
                }
            }
            else if (previousIndex > particleIndex)
            {
                for (int i = previousIndex; i > particleIndex; i--)
                {
                    ParticleList particleList = healthParticles[i];
                    for (int j = 0; j < particleList.particleList.Count; j++)
                    {
                        particleList.particleList[j].Stop();
                    }
                }
            }

            previousIndex = particleIndex;
        }
    }
}
