/*
 * Ability asset reporting the Spreadshot type. Each upgrade slot adds a duration and a bullet
 * amount, which default to 0.5 and 6 on newly created entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "SpreadshotConfig", menuName = "ScriptableObject/Galaga/Config/Ability/SpreadshotConfig")]
    public class SpreadshotConfig : AbilityConfig<SpreadshotSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.Spreadshot;
        }
    }

    [Serializable]
    public class SpreadshotSlotConfig : AbilitySlotConfig
    {
        public float duration = 0.5f;
        public int bulletAmount = 6;
    }
}
