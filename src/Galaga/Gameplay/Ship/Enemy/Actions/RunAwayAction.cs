/*
 * Makes the ship leave the field and completes at once.
 */
namespace Pelsara.Galaga.Gameplay.Ship.Enemy.Actions
{
	public class RunAwayAction : EnemyShipBaseAction
	{
		public override void Execute()
		{
			this.enemyShip.RunAway();

			this.OnComplete();
		}
	}
}
