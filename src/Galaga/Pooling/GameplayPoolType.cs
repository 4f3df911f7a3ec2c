/*
 * Keys for pooled gameplay objects such as bullets, hazards and trails; None is 0, so
 * default(GameplayPoolType) is None.
 */
namespace Pelsara.Galaga.Pooling
{
    public enum GameplayPoolType
    {
        None,
        HyperspaceAstroid,
        Mine,
        ExplosionDamage,
        PlayerBullet,
        JumboBullet,
        JumboBulletDamage,
        GhostReemergenceDamage,
        ExplosiveBullet,
        RicochetBullet,
        PiercingBullet,
        BarrageBullet,
        HomingBullet,
        TrailNode,
        RocketTrail,
        AbilitySlotsParticles,
        DebrisHazard,
        RedPlayerBullet,
        EnemyBullet,
        EnemyJumboBulletDamage,
        /// <summary>
        /// Values run implicitly from None at 0 to BossBullet at 20, so inserting a member shifts
        /// every later value.
        /// </summary>
        BossBullet
    }
}
