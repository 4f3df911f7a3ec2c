/*
 * Ability asset reporting the Trail type. Each upgrade slot adds a duration and a node count,
 * which default to 20 and 15 on new entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "TrailConfig", menuName = "ScriptableObject/Galaga/Config/Ability/TrailConfig")]
    public class TrailConfig : AbilityConfig<TrailSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.Trail;
        }
    }

    [Serializable]
    public class TrailSlotConfig : AbilitySlotConfig
    {
        public float duration = 20f;
        public int numberOfNodes = 15;
    }
}
