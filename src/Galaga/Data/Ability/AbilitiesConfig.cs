/*
 * Holds the list of ability configs and finds one by ability type with a linear scan, returning
 * the first entry whose GetAbilityType matches. When no entry matches, it throws
 * KeyNotFoundException rather than returning null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    [CreateAssetMenu(fileName = "AbilitiesConfig", menuName = "ScriptableObject/Galaga/Config/AbilitiesConfig")]
    public class AbilitiesConfig : ScriptableObject
    {
        #region Fields
        [SerializeField]
        private List<AbilityConfig> abilities = new List<AbilityConfig>();
        #endregion
        #region Methods
        public AbilityConfig GetAbilityConfig(Gameplay.Abilities.AbilityType abilityType)
        {
            foreach (var ability in abilities)
            {
                if (ability.GetAbilityType() == abilityType)
                {
                    return ability;
                }
            }

            throw new KeyNotFoundException(string.Format("Ability type {0} could not be found in config", abilityType));
        }
        #endregion
    }
}
