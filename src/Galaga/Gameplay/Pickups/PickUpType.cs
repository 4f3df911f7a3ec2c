/*
 * Pickup kinds, numbered explicitly from 1 to 7, so the default value 0 matches no member.
 */
namespace Pelsara.Galaga.Gameplay.Pickups
{
    public enum PickUpType
    {
        Ability = 1,
        CloneShip = 2,
        Coins = 3,
        FireRate = 4,
        Score = 5,
        HyperSpaceCoins = 6,
        WarpCapsule = 7
    }
}
