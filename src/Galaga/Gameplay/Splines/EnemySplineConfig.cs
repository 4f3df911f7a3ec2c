/*
 * Groups an array of spline settings under one Ship.Enemy.Enemy.Type value.
 */
namespace Pelsara.Galaga.Gameplay.Splines
{
    public struct EnemySplineConfig
    {
        public Ship.Enemy.Enemy.Type type;
        public EnemySplineSettings[] splines;
    }
}
