/*
 * Claims a grid slot for the enemy ship, parents the ship to it and moves it along a Catmull-Rom
 * path into the slot. On arrival it slows the animator and resets the rotation. Setup must run
 * before Execute, because Setup caches the movement component.
 */
using DG.Tweening;
using Pelsara.Galaga.Gameplay.GridSystem;
using UnityEngine;
namespace Pelsara.Galaga.Gameplay.Ship.Enemy.Actions
{
    public class AttachToTheGridAction : EnemyShipBaseAction
    {
        private GridSlot attachedSlot;
        private EnemyShipMovement shipMovement;
        private Grid grid;
        private float speed;

        public AttachToTheGridAction(Grid targetGrid, float targetSpeed)
        {
            this.speed = targetSpeed;
            this.grid = targetGrid;
        }

        public override void Execute()
        {
            attachedSlot = grid.AttachEnemyToSlot(enemyShip);

            // SetParent keeps the world position, so localPosition below is relative to the slot.
            enemyShip.transform.SetParent(attachedSlot.transform);

            // A position offset of 20 units toward -z, used as a way point.
            Vector3 approachOffset = new Vector3(0, 0, -20f);
            // For a ship at local (5, 0, 30), the points are (5, 0, 50), (0, 0, -20) and the slot
            // origin.
            Vector3[] path = new Vector3[]
            {
                enemyShip.transform.localPosition-approachOffset,
                approachOffset,
                new Vector3(0,0,0)
            };

            shipMovement.MoveTo(path, speed, true, PathType.CatmullRom, OnComplete);
        }

        protected override void OnComplete()
        {
            enemyShip.Animator.speed = 0.1f;
            enemyShip.transform.rotation = Quaternion.identity;
            base.OnComplete();
        }

        public override void Setup(EnemyShipActionController enemyShipActionController)
        {
            base.Setup(enemyShipActionController);
            shipMovement = enemyShip.EnemyShipMovement;
        }

        public override void Stop()
        {
            // Halts movement without calling OnComplete.
            shipMovement.StopCurrentMovement();
        }

    }

}
