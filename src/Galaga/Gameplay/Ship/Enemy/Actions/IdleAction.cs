/*
 * Does nothing and never completes; the ship rests on it until replaced.
 */
namespace Pelsara.Galaga.Gameplay.Ship.Enemy.Actions
{
	public class IdleAction : EnemyShipBaseAction
	{
		public override void Execute()
		{
		}
	}
}
