/*
 * Something that reports its DamageableType and takes damage as a float amount.
 */
namespace Pelsara.Galaga.Gameplay.Damage
{
    public interface IDamageable
    {
        DamageableType DamageableType { get; }
        void OnReceiveDamage(float damage);
    }
}
