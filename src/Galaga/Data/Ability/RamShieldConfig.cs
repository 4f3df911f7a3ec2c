/*
 * Ability asset reporting the RamShield type. Each upgrade slot adds a duration and a movement
 * speed, and both default to 1 on newly created entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "RamShieldConfig", menuName = "ScriptableObject/Galaga/Config/Ability/RamShieldConfig")]
    public class RamShieldConfig : AbilityConfig<RamShieldSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.RamShield;
        }
    }

    [Serializable]
    public class RamShieldSlotConfig : AbilitySlotConfig
    {
        public float duration = 1f;
        public float movementSpeed = 1f;
    }
}
