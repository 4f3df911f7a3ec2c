/*
 * Restarts every particle system under its GameObject each time the object is enabled, so a reused
 * instance never shows leftover particles.
 */
using Pelsara.Framework;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay
{
    public class PoolableParticle : MonoBehaviour
    {
        protected ParticleSystem[] particleSystems;        

        protected virtual void Awake()
        {
            // Passing true includes inactive children. Awake runs before the first OnEnable, so
            // the array is ready there.
            particleSystems = GetComponentsInChildren<ParticleSystem>(true);
        }

        private void OnEnable()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                ParticleSystem particleSystem = particleSystems[i];
                particleSystem.Clear();
                // Simulate restarts each system, children included, and advances it 0.1 seconds,
                // so the effect appears already under way rather than from an empty first frame.
                particleSystem.Simulate(0.1f, true);
                particleSystem.Play(true);
            }
        }
    }
}
