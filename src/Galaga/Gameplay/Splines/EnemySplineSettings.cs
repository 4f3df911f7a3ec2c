/*
 * A named spline with flags for mirrored use on the left and right.
 */
namespace Pelsara.Galaga.Gameplay.Splines
{
    public struct EnemySplineSettings
    {
        public string Name;
        public bool mirroredOnLeft;
        public bool mirroredOnRight;
    }
}
