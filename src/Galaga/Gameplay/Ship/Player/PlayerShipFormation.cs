/*
 * Lines the ships up along local X, centered on the player and SHIP_SIZE apart, on every formation
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    public class PlayerShipFormation
    {
        private const float SHIP_SIZE = 20f;

        public PlayerShipFormation(Player player)
        {
            player.OnPlayerShipFormationChangeEvent += OnPlayerShipFormationChange;
        }

        private void OnPlayerShipFormationChange(List<PlayerShip> playerShips)
        {
            int numShips = playerShips.Count;
            // Example: three ships give -20, so the positions are -20, 0 and 20; two ships give
            // -10 and 10; one ship sits at 0.
            float firstShipPosition = -(numShips - 1) / 2f * SHIP_SIZE;

            Vector3 nextShipPosition = new Vector3(firstShipPosition, 0, 0);

            for (int i = 0; i < playerShips.Count; i++)
            {
                playerShips[i].transform.localPosition = nextShipPosition;
                nextShipPosition.x += SHIP_SIZE;
            }
        }
    }
}
