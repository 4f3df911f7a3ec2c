/*
 * Ability asset reporting the Ghost type. Each upgrade slot adds a duration and a reemergence
 * radius, and both default to 1 on newly created entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "GhostConfig", menuName = "ScriptableObject/Galaga/Config/Ability/GhostConfig")]
    public class GhostConfig : AbilityConfig<GhostSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.Ghost;
        }
    }

    [Serializable]
    public class GhostSlotConfig : AbilitySlotConfig
    {
        public float duration = 1f;
        public float reemergenceRadius = 1f;
    }
}
