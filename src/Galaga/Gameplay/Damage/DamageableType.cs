/*
 * Kinds of damageable object; None is -1 and Player is 0.
 */
namespace Pelsara.Galaga.Gameplay.Damage
{
    public enum DamageableType
    {
        None = -1,
        Player = 0,
        Enemy = 1,
        PlayerBullet = 2,
        EnemyBullet = 4
    }
}
