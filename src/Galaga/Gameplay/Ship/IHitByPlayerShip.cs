namespace Pelsara.Galaga.Gameplay.Ship
{
    using Pelsara.Galaga.Gameplay.Ship.Player;

    /// <summary>
    ///    Reaction to enemy ship being hit by player ship.
    /// </summary>
    public interface IHitByPlayerShip
    {
        /// <summary>
        ///    Hit by player ship.
        /// </summary>
        /// <param name="playerShip"> The player ship hitting this ship. </param>
        void HitByPlayerShip( PlayerShip playerShip );
    }
}
