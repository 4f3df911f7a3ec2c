/*
 * Boost kinds; Firerate is the only member, with value 0.
 */
namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    public enum BoostType
    {
        Firerate
    }
}
