/*
 * Product identifiers for in-app purchases, grouped by kind.
 */
namespace Pelsara.Implementation.InAppPurchases
{
    public static class Products
    {
        /// <summary>
        /// Non-consumable products; calling ToString on a member gives its name, such as
        /// extra_ship_01.
        /// </summary>
        public enum NonConsumables
        {
            extra_ship_01,
            extra_ship_02,
            extra_ship_03,
            starter_pack,
            coin_doubler,
            Free
        }
    }
}
