/*
 * In-game message kinds, from Points at 0 to BigDoubleLineMessage at 4.
 */
namespace Pelsara.Galaga.UI.InGame
{
    public enum MessageType
    {
        Points,
        DoubleLine,
        ShipUpgrades,
        StraightMessage,
        BigDoubleLineMessage
    }
}
