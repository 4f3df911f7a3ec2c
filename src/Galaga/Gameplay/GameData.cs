/*
 * A serializable accessor for the player's chosen ship. Reading looks up the ship type stored in
 * the save data in the ship config each time, and setting writes the new type to the save data and
 * saves it immediately.
 */
using System;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship.Player;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay
{
    [Serializable]
    public class GameData
    {
        private ServiceReference<ConfigService> configService;
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;

        public PlayerShipConfig SelectedPlayerShip
        {
            get
            {
                // Not cached, so each read reflects the latest selection in the save data.
                PlayerShipType selectedPlayerShip = playerSaveDataService.Reference.GetPlayerSaveData().SelectedPlayerShip;
                return configService.Reference.Config.PlayerShipsConfig.GetPlayerShipConfig(selectedPlayerShip);
            }
        }

        public void SetSelectedPlayerShip(PlayerShipType playerShipType)
        {
            playerSaveDataService.Reference.GetPlayerSaveData().SelectedPlayerShip = playerShipType;
            // Saving at once keeps the choice even if the game ends before any other save.
            playerSaveDataService.Reference.Save();
        }
    }
}
