/*
 * Swaps the renderer's main texture to match how damaged the sibling BossHitPart is, stepping
 * through healthTextures from least to most damaged.
 */
using UnityEngine;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Framework.Extensions;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Ship;

namespace Pelsara.Galaga.Gameplay.Boss
{
    [RequireComponent(typeof(Renderer))]
    [RequireComponent(typeof(BossHitPart))]
    public class BossHitPartTextureSwap : MonoBehaviour
    {
        [SerializeField]
        private Texture2D[] healthTextures;

        private BossHitPart bossHitPart;

        private Material material;

        private void Awake()
        {
            bossHitPart = GetComponent<BossHitPart>();
            bossHitPart.Health.HealthChangedEvent += OnHealthChange;
            material = GetComponent<Renderer>().material;
        }

        private void OnHealthChange(float previousHealth, float currentHealth)
        {
            // With 3 textures, NormalizedHealth 1 gives index 0, 0.5 gives floor(1.5) = 1, and 0
            // gives 3, which is clamped to the last index, 2.
            int textureIndex = Mathf.FloorToInt((1 - bossHitPart.Health.NormalizedHealth) * healthTextures.Length);
            textureIndex = Mathf.Clamp(textureIndex, 0, healthTextures.Length - 1);
            material.mainTexture = healthTextures[textureIndex];
        }

    }
}
