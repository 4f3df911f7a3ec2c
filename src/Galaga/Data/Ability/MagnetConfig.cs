/*
 * Ability asset reporting the SAMagnet type, whose name differs from the class name. Each upgrade
 * slot adds a duration and a radius, both defaulting to 1.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "MagnetConfig", menuName = "ScriptableObject/Galaga/Config/Ability/MagnetConfig")]
    public class MagnetConfig : AbilityConfig<MagnetSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.SAMagnet;
        }
    }

    [Serializable]
    public class MagnetSlotConfig : AbilitySlotConfig
    {
        public float duration = 1f;
        public float radius = 1f;
    }
}
