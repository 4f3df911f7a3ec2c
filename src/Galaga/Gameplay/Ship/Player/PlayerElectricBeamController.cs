/*
 * Keeps one pooled electric beam under the player and shows it only while exactly two ships are in
 * formation, stretched between their facing connector points. The constructor spawns the beam,
 * hides it and subscribes to formation changes. A later change to one ship hides the beam, and a
 * change to two ships shows it and reattaches its ends.
 */
using Pelsara.Galaga.Gameplay.Effect;
using SpawnPool = Pelsara.Galaga.Pooling.SimplePool;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    public class PlayerElectricBeamController
    {
        private ElectricBeam electricBeamInstantiated;

        public PlayerElectricBeamController(Player player, ElectricBeam electricBeamPrefab)
        {
            player.OnPlayerShipFormationChangeEvent += OnPlayerShipFormationChange;

            GameObject electricBeamObject = SpawnPool.Spawn(electricBeamPrefab.gameObject, new Vector3(), new Quaternion());

            electricBeamInstantiated = electricBeamObject.GetComponent<ElectricBeam>();
            electricBeamInstantiated.transform.SetParent(player.transform);
            electricBeamInstantiated.gameObject.SetActive(false);
        }

        private void OnPlayerShipFormationChange(List<PlayerShip> playerShips)
        {
            // Counts other than one or two, such as zero or three, leave the beam as it was.
            if (playerShips.Count == 1)
            {
                DisableConnectorBeam();
            }
            if (playerShips.Count == 2)
            {
                EnableConnectorBeam(playerShips);
            }
        }

        private void DisableConnectorBeam()
        {
            if (electricBeamInstantiated.gameObject.activeSelf)
            {
                electricBeamInstantiated.gameObject.SetActive(false);
            }
        }

        private void EnableConnectorBeam(List<PlayerShip> playerShips)
        {
            electricBeamInstantiated.gameObject.SetActive(true);

            // Ship 0's right point connects to ship 1's left point, which matches the
            // left-to-right order used by PlayerShipFormation.
            Transform rightPoint = playerShips[0].BeamConnectorPointRight;
            Transform leftPoint = playerShips[1].BeamConnectorPointLeft;

            electricBeamInstantiated.SetTransforms(rightPoint, leftPoint);
        }
    }
}
