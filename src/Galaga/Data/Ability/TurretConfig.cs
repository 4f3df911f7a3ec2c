/*
 * Ability asset reporting the Turret type. Each upgrade slot adds a duration and an explosion
 * radius, and both default to 1.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "TurretConfig", menuName = "ScriptableObject/Galaga/Config/Ability/TurretConfig")]
    public class TurretConfig : AbilityConfig<TurretSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.Turret;
        }
    }

    [Serializable]
    public class TurretSlotConfig : AbilitySlotConfig
    {
        public float duration = 1f;
        /// <summary>
        /// Values saved under the old field name radius still load into this field.
        /// </summary>
        [FormerlySerializedAs("radius")]
        public float explosionRadius = 1f;
    }
}
