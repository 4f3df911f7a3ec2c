/*
 * Builds a player ship from a config. It spawns the prefab from the pool, sets the ship's health
 * and config, then sets its swing axis and cannon to match whether the game is in hyperspace.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using SpawnPool = Pelsara.Galaga.Pooling.SimplePool;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    public class PlayerShipFactory
    {
        /// <summary>
        /// Health given to every ship this factory spawns.
        /// </summary>
        private const float DEFAULT_HEALTH = 1;

        // Services
        private ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();

        public PlayerShip GetPlayerShip(PlayerShipConfig playerShipData)
        {
            GameObject playerShipObject = SpawnPool.Spawn(playerShipData.Prefab, new Vector3(), new Quaternion());
            var playerShip = playerShipObject.GetComponent<PlayerShip>();

            playerShip.Health.ChangeHealth(DEFAULT_HEALTH);
            playerShip.SetConfigData(playerShipData);

            // In hyperspace the ship swings about Y and cannot fire; otherwise it swings about Z
            // with the cannon on. Both branches set the cannon state, so a reused ship never keeps
            // its previous setting.
            if (gameplayController.Reference.IsInHyperspace())
            {
                playerShip.SetShipSwingAxis(ShipSwing.SwingAxis.Y);
                playerShip.Cannon.enabled = false;
            }
            else
            {
                playerShip.SetShipSwingAxis(ShipSwing.SwingAxis.Z);
                playerShip.Cannon.enabled = true;
            }

            return playerShip;
        }
    }
}
