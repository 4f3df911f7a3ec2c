/*
 * Ability asset reporting the Mines type. Each upgrade slot carries a MineAbilityGrid, plus a
 * trigger radius and an explosion radius that both default to 1.
 */
using Pelsara.Galaga.Gameplay.Abilities;
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "MineConfig", menuName = "ScriptableObject/Galaga/Config/Ability/MineConfig")]
    public class MineConfig : AbilityConfig<MineSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.Mines;
        }
    }

    [Serializable]
    public class MineSlotConfig : AbilitySlotConfig
    {
        public MineAbilityGrid mineGrid;
        public float triggerRadius = 1f;
        public float explosionRadius = 1f;
    }
}
