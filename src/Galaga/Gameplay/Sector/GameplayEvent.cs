/*
 * Gameplay event kinds, with None at -1 before Stage at 0.
 */
namespace Pelsara.Galaga.Gameplay.Sector
{
    public enum GameplayEvent
    {
        None = -1,
        Stage = 0,
        Boss = 1,
        Hyperspace = 2
    }
}
