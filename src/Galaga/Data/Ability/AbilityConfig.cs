/*
 * Defines the abstract asset base for an ability: its display sprites and texts, plus abstract
 * access to its type and its per-slot upgrade values. The generic subclass supplies slots from one
 * serialized base entry and a list. Slot 0 is the base values, and slot n is list element n minus
 * 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Data.Ability
{
    public abstract class AbilityConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private Sprite abilitySprite;
        [SerializeField]
        private Sprite abilityButtonSprite;
        [SerializeField]
        private string abilityName = string.Empty;
        [SerializeField]
        private string abilityDescription = string.Empty;
        [SerializeField]
        private string activationText = string.Empty;
        #endregion

        public Sprite AbilitySprite
        {
            get { return abilitySprite; }
        }

        public Sprite AbilityButtonSprite
        {
            get { return abilityButtonSprite; }
        }

        public string AbilityName
        {
            get { return abilityName; }
        }

        public string AbilityDescription
        {
            get { return abilityDescription; }
        }

        public string ActivationText
        {
            get { return activationText; }
        }

        #region Methods
        public abstract Gameplay.Abilities.AbilityType GetAbilityType();
        public abstract int GetSlotAmount();
        public abstract AbilitySlotConfig GetSlotConfig(int slotNumber);
        #endregion
    }

    public abstract class AbilityConfig<TAbilitySlotConfig> : AbilityConfig where TAbilitySlotConfig : AbilitySlotConfig
    {
        #region Serialized Fields
        [SerializeField]
        private TAbilitySlotConfig baseValues;
        [SerializeField]
        private List<TAbilitySlotConfig> slotConfigList;
        #endregion
        #region Methods
        /// <summary>
        /// Counts only the list entries, not the base values, so valid slot numbers run from 0 up
        /// to this count, inclusive.
        /// </summary>
        public override int GetSlotAmount()
        {
            return slotConfigList.Count;
        }

        /// <summary>
        /// Example with three list entries: slot 0 returns baseValues, and slot 3 returns
        /// slotConfigList[2]. Slot 4, or any negative slot, reaches the list indexer out of range
        /// and throws.
        /// </summary>
        public override AbilitySlotConfig GetSlotConfig(int slotNumber)
        {
            if (slotNumber == 0)
            {
                return baseValues;
            }

            return slotConfigList[slotNumber - 1];
        }
        #endregion
    }

}
