/*
 * Places an enemy ship straight at a fixed position and rotation, stopping its movement, and
 * completes within the same call.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Enemy.Actions
{
    public class AssignPositionAction : EnemyShipBaseAction
    {
        private Vector3 position;
        private Vector3 rotation;

        public AssignPositionAction(Vector3 targetPosition, Vector3 targetRotation)
        {
            position = targetPosition;
            rotation = targetRotation;
        }

        public override void Execute()
        {
            enemyShip.EnemyShipMovement.StopCurrentMovement();
            enemyShip.transform.position = position;
            enemyShip.transform.eulerAngles = rotation;
            // After the world rotation is set, local z is zeroed, so the ship keeps no roll
            // relative to its parent.
            Vector3 localEulerAngles = enemyShip.transform.localEulerAngles;
            localEulerAngles.z = 0;
            enemyShip.transform.localEulerAngles = localEulerAngles;
            OnComplete();
        }
    }

}
