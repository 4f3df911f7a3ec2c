/*
 * Ability asset reporting the RicochetBullets type. Each upgrade slot adds a maximum ricochet
 * count that defaults to 3 and a bullet size that defaults to 1.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "RicochetBulletConfig", menuName = "ScriptableObject/Galaga/Config/Ability/RicochetBulletConfig")]
    public class RicochetBulletConfig : AbilityConfig<RicochetBulletSlotConfig>
    {
        public override Gameplay.Abilities.AbilityType GetAbilityType()
        {
            return Gameplay.Abilities.AbilityType.RicochetBullets;
        }
    }

    [Serializable]
    public class RicochetBulletSlotConfig : AbilitySlotConfig
    {
        public int maxRicochets = 3;
        public float bulletSize = 1f;
    }
}
