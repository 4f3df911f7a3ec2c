/*
 * Ability asset reporting the JumboShot type. Each upgrade slot adds a duration and a bullet size,
 * and both default to 1 for newly created slot entries.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "JumboShotConfig", menuName = "ScriptableObject/Galaga/Config/Ability/JumboShotConfig")]
    public class JumboShotConfig : AbilityConfig<JumboShotSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.JumboShot;
        }
    }

    [Serializable]
    public class JumboShotSlotConfig : AbilitySlotConfig
    {
        public float duration = 1f;
        public float bulletSize = 1f;
    }
}
