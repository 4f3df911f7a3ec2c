/*
 * Ability asset reporting the PlasmaBarrier type. Each upgrade slot adds a duration and a width,
 * which default to 20 and 30 for newly created entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "PlasmaBarrierConfig", menuName = "ScriptableObject/Galaga/Config/Ability/PlasmaBarrierConfig")]
    public class PlasmaBarrierConfig : AbilityConfig<PlasmaBarrierSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.PlasmaBarrier;
        }
    }

    [Serializable]
    public class PlasmaBarrierSlotConfig : AbilitySlotConfig
    {
        public float duration = 20f;
        public float width = 30f;
    }
}
