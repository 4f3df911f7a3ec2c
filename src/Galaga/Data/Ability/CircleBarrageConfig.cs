/*
 * Ability asset reporting the CircleBarrage type. Each upgrade slot adds a wave count and a bullet
 * speed multiplier, and both default to 1 on new slot entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "CircleBarrageConfig", menuName = "ScriptableObject/Galaga/Config/Ability/CircleBarrageConfig")]
    public class CircleBarrageConfig : AbilityConfig<CircleBarrageSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.CircleBarrage;
        }
    }

    [Serializable]
    public class CircleBarrageSlotConfig : AbilitySlotConfig
    {
        public int waves = 1;
        public float bulletSpeedMultiplier = 1f;
    }
}
