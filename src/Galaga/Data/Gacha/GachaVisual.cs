/*
 * Chest looks for a gacha entry, numbered explicitly from 0 to 2.
 */
namespace Pelsara.Galaga.Data.Gacha
{
    public enum GachaVisual
    {
        DefaultChest = 0,
        SilverChest = 1,
        GoldChest = 2
    }
}
