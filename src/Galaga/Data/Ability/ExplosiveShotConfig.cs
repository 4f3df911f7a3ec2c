/*
 * Ability asset reporting the ExplosiveShot type. Each upgrade slot adds a duration (default 10),
 * an explosion radius (default 1) and a count of debris pieces (default 10).
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "ExplosiveShotConfig", menuName = "ScriptableObject/Galaga/Config/Ability/ExplosiveShotConfig")]
    public class ExplosiveShotConfig : AbilityConfig<ExplosiveShotSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.ExplosiveShot;
        }
    }

    [Serializable]
    public class ExplosiveShotSlotConfig : AbilitySlotConfig
    {
        public float duration = 10f;
        public float explosionRadius = 1f;
        public int numberOfDebrisPieces = 10;
    }
}
