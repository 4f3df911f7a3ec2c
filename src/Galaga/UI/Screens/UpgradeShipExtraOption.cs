/*
 * Decides whether the ship-upgrade extra option is offered and, when clicked, opens the "Upgrades"
 * screen through the inherited gameOverScreen. The option is displayable only while the player's
 * coins cover the cost of at least one ability upgrade of the currently selected ship.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;
using DeltaDNA;

namespace Pelsara.Galaga.UI.Screens
{
    /// <summary>
    ///     This option is only displayed if the player can indeed upgrade his ship.
    /// </summary>
    public class UpgradeShipExtraOption
        : ExtraOption
    {
        ServiceReference<AbilityUpgradeFactory> abilityUpgradeFactory = new ServiceReference<AbilityUpgradeFactory>();
        ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();
        ServiceReference<GameDataController> gameDataController = new ServiceReference<GameDataController>();

        public override bool CanBeDisplayed
        {
            get
            {
                return CanUpgradeShip();
            }
        }

        /// <summary>
        /// Returns true at the first upgrade whose cost the coins cover. It returns false when none
        /// is affordable, including when the selected ship has no upgrades.
        /// </summary>
        private bool CanUpgradeShip()
        {
            // Get the upgrades of the ship.
            var playerSaveData = playerSaveDataService.Reference.GetPlayerSaveData();
            var shipInformation = gameDataController.Reference.GameData.SelectedPlayerShip;

            foreach( var upgrade in abilityUpgradeFactory.Reference.GetAbilities( shipInformation.PlayerShipType ) )
            {
                if( playerSaveData.Coins.HasAmount( upgrade.GetCost() ) )
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnClickOnButton()
        {
            base.OnClickOnButton();

            this.gameOverScreen.TransitionTo( "Upgrades" );

            // Clearing before adding leaves "Menu" as the only stacked screen, so no earlier
            // screens stay beneath it.
            this.uiManagerService.Reference.ClearScreenStack();
            this.uiManagerService.Reference.AddScreenToStack( "Menu" );
        }
    }
}
