/*
 * Ability asset reporting the TwinZapper type. Each upgrade slot adds a duration and a fire rate,
 * and both default to 5 on newly created slot entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "TwinZapperConfig", menuName = "ScriptableObject/Galaga/Config/Ability/TwinZapperConfig")]
    public class TwinZapperConfig : AbilityConfig<TwinZapperSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.TwinZapper;
        }
    }

    [Serializable]
    public class TwinZapperSlotConfig : AbilitySlotConfig
    {
        public float duration = 5f;
        public float fireRate = 5f;
    }
}
