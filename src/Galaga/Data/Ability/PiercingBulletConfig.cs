/*
 * Ability asset reporting the PiercingBullets type. Each upgrade slot adds a duration (default 5),
 * a fire rate (default 1) and a maximum pierce count (default 2).
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "PiercingBulletConfig", menuName = "ScriptableObject/Galaga/Config/Ability/PiercingBulletConfig")]
    public class PiercingBulletConfig : AbilityConfig<PiercingBulletSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.PiercingBullets;
        }
    }

    [Serializable]
    public class PiercingBulletSlotConfig : AbilitySlotConfig
    {
        public float duration = 5f;
        public float fireRate = 1f;
        public int maxPierces = 2;
    }
}
