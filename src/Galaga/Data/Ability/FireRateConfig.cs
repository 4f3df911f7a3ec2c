/*
 * Ability asset reporting the FireRate type. Each upgrade slot adds a pick-up duration and a fire
 * rate multiplier.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "FireRateConfig", menuName = "ScriptableObject/Galaga/Config/Ability/FireRateConfig")]
    public class FireRateConfig : AbilityConfig<FireRateSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.FireRate;
        }
    }

    [Serializable]
    public class FireRateSlotConfig : AbilitySlotConfig
    {
        public float fireRatePickUpDuration = 1f;
        /// <summary>
        /// Values saved under the old field name fireRate still load into this field.
        /// </summary>
        [FormerlySerializedAs("fireRate")]
        public float fireRateMultiplier = 1f;
    }
}
