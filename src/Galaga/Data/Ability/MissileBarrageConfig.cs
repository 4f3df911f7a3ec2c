/*
 * Ability asset reporting the MissileBarrage type. Each upgrade slot adds an explosion radius that
 * defaults to 100 and a duration that defaults to 10 on new entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "MissileBarrageConfig", menuName = "ScriptableObject/Galaga/Config/Ability/MissileBarrageConfig")]
    public class MissileBarrageConfig : AbilityConfig<MissileBarrageSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.MissileBarrage;
        }
    }

    [Serializable]
    public class MissileBarrageSlotConfig : AbilitySlotConfig
    {
        public float explosionRadius = 100f;
        public float duration = 10f;

    }
}
