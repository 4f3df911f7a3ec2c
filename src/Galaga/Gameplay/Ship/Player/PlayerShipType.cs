/*
 * Player ship kinds, numbered explicitly from 0 to 3.
 */
namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    public enum PlayerShipType
    {
        Galaga = 0,
        Galaxian = 1,
        Starblade = 2,
        Xevius = 3
    }
}
