/*
 * Builds AbilityUpgrade objects that pair an ability's configuration with the save-data slot the
 * ship keeps for it, and answers shop questions across all of a ship's abilities. Config and save
 * data are read once in the constructor, so the config and save-data services must already be in
 * the locator when it is created. Each query resolves the ship config again and creates new
 * AbilityUpgrade wrappers. Abilities in numbered slots map to UpgradeSlots, and the ship's general
 * upgrade ability maps to GeneralSlot.
 */
using System;
using System.Collections.Generic;

using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship.Player;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class AbilityUpgradeFactory
    { 
        private ServiceReference<ConfigService> configService;
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;
        private ServiceReference<GameDataController> gameDataController;

        private readonly PlayerShipsConfig playerShipsConfig;
        private readonly AbilitiesConfig abilitiesConfig;
        private readonly PlayerSaveData playerSaveData;

        public AbilityUpgradeFactory()
        {
            playerShipsConfig = configService.Reference.Config.PlayerShipsConfig;
            abilitiesConfig = configService.Reference.Config.AbilitiesConfig;
            playerSaveData = playerSaveDataService.Reference.GetPlayerSaveData();
        }

        /// <summary>
        /// Returns one upgrade per entry of the ship's AbilityTypes, in the same order.
        /// </summary>
        public AbilityUpgrade[] GetAbilities(PlayerShipType playerShipType)
        {
            var config = playerShipsConfig.GetPlayerShipConfig(playerShipType);
            var shipUpgradeData = playerSaveData.GetShipUpgradeData(playerShipType);
            var result = new List<AbilityUpgrade>();

            foreach (var abilityType in config.AbilityTypes)
            {
                var slotNumber = config.GetSlotNumberOfAbility(abilityType);
                SlotUpgradeData slotUpgradeData;

                // A slot number of -1 means the ability has no numbered slot. The ship's general
                // upgrade ability is the only one allowed there; any other ability throws.
                if (slotNumber == -1)
                {
                    if (abilityType != config.GeneralUpgradeAbility)
                    {
                        throw new Exception(string.Format("Ability {0} not found on ship {1}", abilityType, playerShipType));
                    }

                    slotUpgradeData = shipUpgradeData.GeneralSlot;
                }
                else
                {
                    // The slot number indexes UpgradeSlots directly, so the save data must hold an
                    // entry for every numbered slot in the ship config.
                    slotUpgradeData = shipUpgradeData.UpgradeSlots[slotNumber];
                }

                var abilityConfig = abilitiesConfig.GetAbilityConfig(abilityType);
                result.Add(new AbilityUpgrade(abilityConfig, slotUpgradeData));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Uses the same slot lookup as GetAbilities for a single ability, including the exception
        /// for an ability the ship does not have.
        /// </summary>
        public AbilityUpgrade GetAbility(PlayerShipType playerShipType, AbilityType abilityType)
        {
            var config = playerShipsConfig.GetPlayerShipConfig(playerShipType);
            var slotNumber = config.GetSlotNumberOfAbility(abilityType);
            var shipUpgradeData = playerSaveData.GetShipUpgradeData(playerShipType);

            SlotUpgradeData slotUpgradeData;

            if (slotNumber == -1)
            {
                if (abilityType != config.GeneralUpgradeAbility)
                {
                    throw new Exception(string.Format("Ability {0} not found on ship {1}", abilityType, playerShipType));
                }

                slotUpgradeData = shipUpgradeData.GeneralSlot;
            }
            else
            {
                slotUpgradeData = shipUpgradeData.UpgradeSlots[slotNumber];
            }

            var abilityConfig = abilitiesConfig.GetAbilityConfig(abilityType);
            return new AbilityUpgrade(abilityConfig, slotUpgradeData);
        }

        /// <summary>
        /// Uses the ship currently selected in the game data, not a ship passed in.
        /// </summary>
        public AbilityConfig GetAbilityConfig(AbilityType abilityType)
        {
            var currentShip = gameDataController.Reference.GameData.SelectedPlayerShip;
            var ability = GetAbility(currentShip.PlayerShipType, abilityType);
            return ability.AbilityConfig;
        }

        /// <summary>
        /// The general upgrade ability is checked separately after the list, so it is covered even
        /// when it is not listed in AbilityTypes.
        /// </summary>
        public bool IsPerformingAnyUpgradeOnShip(PlayerShipType playerShipType)
        {
            var config = playerShipsConfig.GetPlayerShipConfig(playerShipType);
            
            AbilityUpgrade ability = null;
            
            for(var i = 0; i < config.AbilityTypes.Length; ++i)
            {
                var abilityType = config.AbilityTypes[i];
                
                ability = GetAbility(playerShipType, abilityType);

                if (ability.IsUpgrading())
                {
                    return true;
                }
            }

            ability = GetAbility(playerShipType, config.GeneralUpgradeAbility);

            if (ability.IsUpgrading())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only abilities in AbilityTypes count, and a maxed-out ability still contributes the cost
        /// of its last slot. With no listed abilities the result stays Int32.MaxValue.
        /// </summary>
        public int GetCheapestUpgradePrice(PlayerShipType playerShipType)
        {
            var cheapestUpgradePrice = Int32.MaxValue;
            var playerShipConfig = playerShipsConfig.GetPlayerShipConfig(playerShipType);

            for(var i = 0; i < playerShipConfig.AbilityTypes.Length; ++i)
            {
                var abilityType = playerShipConfig.AbilityTypes[i];
                var ability = GetAbility(playerShipType, abilityType);
              
                cheapestUpgradePrice = Math.Min(ability.GetCost(), cheapestUpgradePrice);
            }

            return cheapestUpgradePrice;
        }
    }
}
