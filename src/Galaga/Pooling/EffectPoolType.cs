/*
 * Keys for pooled visual effects; None takes value 0, so default(EffectPoolType) is None and later
 * members count up from it.
 */
namespace Pelsara.Galaga.Pooling
{
    public enum EffectPoolType
    {
        None,
        CoinPickupSparkle,
        AbilityPickupSparkle,
        FireRatePickupSparkle,
        TransformSparkle,
        PiercingBulletHitEffect,
        EyeDamageHitEffect,
        EnemyShipTrailExplosion,
        ExplosionTrail
    }
}
