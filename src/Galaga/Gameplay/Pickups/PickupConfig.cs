/*
 * Per-pickup tuning values: tier, chance per dead enemy, cooldown and simultaneous maximum.
 */
namespace Pelsara.Galaga.Gameplay.Pickups
{
    public struct PickupConfig
    {
        public int tier;
        public int chancePerDeadEnemy;
        public float coolDown;
        public int maxSimultaneous;
    }
}
