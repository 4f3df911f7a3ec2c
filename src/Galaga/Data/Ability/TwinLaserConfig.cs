/*
 * Ability asset reporting the TwinLaser type. Each upgrade slot adds a duration and a laser
 * length, which default to 5 and 50 on newly created entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "TwinLaserConfig", menuName = "ScriptableObject/Galaga/Config/Ability/TwinLaserConfig")]
    public class TwinLaserConfig : AbilityConfig<TwinLaserSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.TwinLaser;
        }
    }

    [Serializable]
    public class TwinLaserSlotConfig : AbilitySlotConfig
    {
        public float duration = 5f;
        public float laserLength = 50f;
    }
}
