namespace Pelsara.Galaga.Gameplay.Ship
{
    using Pelsara.Galaga.Gameplay.Ship.Enemy;

    /// <summary>
    ///    Reaction to player ship being hit by enemy ship.
    /// </summary>
    public interface IHitByEnemyShip
    {
        /// <summary>
        ///    Hit by enemy ship.
        /// </summary>
        /// <param name="enemyShip"> The enemy ship hitting this ship. </param>
        void HitByEnemyShip( EnemyShip enemyShip );
    }
}
