/*
 * Callback for an object struck by a Hazard, which is passed in.
 */
namespace Pelsara.Galaga.Gameplay.Hazards
{
    public interface IHitByHazard
    {
        void HitByHazard(Hazard hazard);
    }
}
